using System;
using System.ComponentModel;
using MahApps.Metro.Controls;
using MEL.Locale;

namespace MEL.Logger
{
    /// <summary>
    /// Lists what the launcher does, as it happens.
    /// </summary>
    public partial class LoggerWindow : MetroWindow
    {
        public LoggerWindow()
        {
            InitializeComponent();
            this.Title = Titles.Load(MEL.Settings.Settings.Language).GetTitle("MELauncher/LoggerWindow");
        }

        /// <summary>
        /// Adds a time-stamped line to the log.
        /// </summary>
        /// <param name="text">Text to log.</param>
        public void WriteToLog(string text)
        {
            lbLog.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + text);
            lbLog.ScrollIntoView(lbLog.Items[lbLog.Items.Count - 1]);
        }

        /// <summary>
        /// Closing hides the window, so that it can be shown again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
