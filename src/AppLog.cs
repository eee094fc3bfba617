/*
 * Sends diagnostics to two places: overloads that append a timestamped entry to a text file, and
 * overloads that append a timestamped line to a WinForms TextBox. The file writers reopen the file
 * in append mode on every call and show their own failures in an error dialog instead of throwing.
 * The TextBox writers format and append inside Control.Invoke, so worker threads can call them,
 * and the caller waits until the UI thread has finished.
 */
using Custom.DemoSF.Config;
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Custom.DemoSF
{
    public static class AppLog
    {
        #region write on file

        public static void LogMessageOnFile(string message)
        {
            try
            {
                // The relative name puts the log in the process's current working directory, and
                // true appends to the file instead of overwriting it.
                StreamWriter wr = new StreamWriter("DemoSFLog.txt", true);

                // The timestamp is day/month/year, then hour.minute.second, where hh is a 12-hour
                // clock hour.
                wr.WriteLine(DateTime.Now.ToString("dd/MM/yyyy hh.mm.ss"));
                wr.WriteLine(message);
                // A blank line separates entries; the exception overload writes no such line.
                wr.WriteLine("");
                wr.Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public static void LogMessageOnFile(Exception exc)
        {
            try
            {
                StreamWriter wr = new StreamWriter("DemoSFLog.txt", true);

                wr.WriteLine(DateTime.Now.ToString("dd/MM/yyyy hh.mm.ss"));
                wr.WriteLine(exc.Message);
                // Only one level of inner exception is written, and no stack trace.
                if (exc.InnerException != null)
                {
                    wr.WriteLine(exc.InnerException.Message);
                }
                wr.Close();
            }
            catch (Exception eExc)
            {
                MessageBox.Show(eExc.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        /// <summary>
        /// Display the message o the control.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="ctrl">The control.</param>
        [STAThread]
        public static void DisplayMessage(string step, string msg, TextBox ctrl)
        {
            // Invoke runs the delegate on the thread that owns the control and blocks until it
            // finishes, so the timestamp is taken on the UI thread.
            ctrl.Invoke(new EventHandler(delegate
            {
                string newMsg = string.Format("{0} - {1} - {2}\r\n",
                                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fffff")
                                            , step
                                            , msg);
                ctrl.AppendText(newMsg);
                // Keeps the newest line in view.
                ctrl.ScrollToCaret();
            }
            )
            );
        }

        [STAThread]
        public static void DisplayMessage(string step, byte[] stream, TextBox ctrl)
        {
            // Bytes are turned into space-separated decimals before the UI call, e.g. {2, 48, 3}
            // becomes "2 48 3 " with a trailing space.
            StringBuilder sbVal = new StringBuilder();
            for (int i = 0; i < stream.Length; i++)
            {
                sbVal.Append(stream[i].ToString() + " ");
            }
            ctrl.Invoke(new EventHandler(delegate
            {
                string newMsg = string.Format("{0} - {1} - {2}\r\n",
                                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fffff")
                                            , step
                                            , sbVal.ToString());
                ctrl.AppendText(newMsg);
                ctrl.ScrollToCaret();
            }
            )
            );
        }
        [STAThread]
        public static void DisplayLogData(string step, PortDataResponse msg, TextBox ctrl)
        {
            // Only the response's Value, the decimal byte text, is shown; VerboseMessage is not.
            ctrl.Invoke(new EventHandler(delegate
            {
                string newMsg = string.Format("{0} - {1} - {2}\r\n",
                                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fffff")
                                            , step
                                            , msg.Value);
                ctrl.AppendText(newMsg);
                ctrl.ScrollToCaret();
            }
            )
            );
        }
    }
}
