using System;
namespace VelveNix.Common
{
    /// <summary>
    /// GenericEventArgs
    /// ----------------
    /// This class is used to return and communicate the event parameters.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        #region Private Declarations

        /// <summary>
        /// holds the argument about the event
        /// </summary>
        private readonly T argument;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="argument">holds the argument about the event</param>
        public GenericEventArgs(T argument)
        {
            // The argument is stored as given and never changes after construction, so handlers
            // all see the same value.
            this.argument = argument;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the status information about the event.
        /// </summary>
        public T Argument
        {
            get { return argument; }
        }

        #endregion
    }
}
