using VelveNix.Common;

namespace VelveNix.AlgoManager
{
    /// <summary>
    /// Inside VelveNix.AlgoManager this name hides System.Security.Cryptography.MD5, even in files
    /// that import that namespace.
    /// </summary>
    class MD5
    {
        #region Private Members

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public MD5()
        {

        }

        #endregion

        #region Public Functions

        #endregion
    }
}
