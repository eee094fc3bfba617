/*
 * Event data for port status changes: it carries one read-only status, Opened or Closed, set at
 * construction.
 */
using System;

namespace Custom.DemoSF
{
    /// <summary>
    /// The PortStatusEventHandler delegate
    /// </summary>
    /// <param name="sender">Sender component</param>
    /// <param name="e">Parameters of the event</param>
    public delegate void PortStatusEventHandler(object sender, PortStatusEventArgs e);

    public class PortStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Closed is declared first, so it is the enum's default value 0.
        /// </summary>
        public enum StatusType
        {
            Closed,
            Opened
        }

        private PortStatusEventArgs.StatusType status;

        public PortStatusEventArgs(StatusType newStatus)
        {
            status = newStatus;
        }

        public StatusType Status
        {
            get { return status; }
        }
    }
}
