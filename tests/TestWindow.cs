/*
 * Lets tests drive MainForm from outside its thread. The constructor starts the window on an STA
 * thread with its own message loop and waits for it to show; Get finds controls by name, Do runs
 * work on that thread through Invoke, and Dispose closes the window. Parallel tests are turned off
 * because the working directory and the code page are process-wide.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Custom.DemoSF.Tests
{
    /// <summary>
    /// Runs the program's window on a UI thread of its own, in a new empty working directory.
    /// </summary>
    internal sealed class TestWindow : IDisposable
    {
        private MainForm _form;
        private readonly Thread _thread;

        public static void UseNewWorkingDirectory()
        {
            // Each test gets a fresh temp folder, so the ini and log files the form reads and
            // writes never carry over.
            string dir = Path.Combine(Path.GetTempPath(), "DemoSF.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        public TestWindow()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            _thread = new Thread(delegate()
            {
                _form = new MainForm();
                _form.Shown += delegate { shown.Set(); };
                Application.Run(_form);
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            // This waits up to 30 s for Shown. After that, _form is set and its handle exists, so
            // Invoke can be used.
            Assert.True(shown.WaitOne(30000), "the window did not open");
        }

        public T Get<T>(string name) where T : Control
        {
            // Searches child controls recursively and takes the first match. A missing name makes
            // the index throw.
            return (T)_form.Controls.Find(name, true)[0];
        }

        public T Do<T>(Func<T> action)
        {
            return (T)_form.Invoke(action);
        }

        public void Do(Action action)
        {
            _form.Invoke(action);
        }

        /// <summary>
        /// Waits until the log box holds the text; returns the log box's text.
        /// </summary>
        public string WaitForLog(string text)
        {
            TextBox log = Get<TextBox>("txtLog");
            DateTime end = DateTime.Now.AddSeconds(20);
            string shown = Do(() => log.Text);
            // Polls every 100 ms for up to 20 s and returns the text even if the wanted text never
            // appeared, leaving the check to the caller.
            while (!shown.Contains(text) && DateTime.Now < end)
            {
                Thread.Sleep(100);
                shown = Do(() => log.Text);
            }
            return shown;
        }

        public void Dispose()
        {
            // Closing the form ends Application.Run, which lets the thread be joined.
            Do(new Action(_form.Close));
            _thread.Join();
        }
    }
}
