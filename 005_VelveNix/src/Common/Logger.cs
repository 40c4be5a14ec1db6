using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace VelveNix.Common
{
    /// <summary>
    /// Writes log lines into the list a screen's log control shows. The card manager and the
    /// loader raise their messages on a worker thread, so a line is added on the UI thread.
    /// </summary>
    public class Logger
    {
        #region Fields

        /// <summary>
        /// The list the log control is bound to.
        /// </summary>
        private readonly ObservableCollection<object> logList;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        /// <param name="logList">The list the log control is bound to.</param>
        public Logger(ObservableCollection<object> logList)
        {
            this.logList = logList;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a line to the log.
        /// </summary>
        /// <param name="message">The line.</param>
        public void AddLog(string message)
        {
            Application application = Application.Current;
            if (application == null || application.Dispatcher.CheckAccess())
            {
                logList.Add(message);
            }
            else
            {
                application.Dispatcher.Invoke(new Action(() => logList.Add(message)));
            }
        }

        #endregion
    }
}
