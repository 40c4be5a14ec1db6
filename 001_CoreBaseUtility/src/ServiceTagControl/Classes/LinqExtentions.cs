namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System.Collections;

    #endregion

    /// <summary>
    /// Linq-like helpers for the non-generic collections that WMI returns.
    /// </summary>
    public static class LinqExtentions
    {
        #region Public Methods

        /// <summary>
        /// The first element of a non-generic sequence, or null when it is empty.
        /// </summary>
        /// <param name="source">
        /// The sequence.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public static object FirstOrDefault(IEnumerable source)
        {
            foreach (object item in source)
            {
                return item;
            }

            return null;
        }

        #endregion
    }
}
