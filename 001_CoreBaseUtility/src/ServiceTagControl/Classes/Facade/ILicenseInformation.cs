namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    #region

    using System;

    #endregion

    /// <summary>
    /// A certificate of the current user.
    /// </summary>
    public interface ILicenseInformation
    {
        #region Public Properties

        /// <summary>
        /// Gets Subject.
        /// </summary>
        string Subject { get; }

        /// <summary>
        /// Gets Issuer.
        /// </summary>
        string Issuer { get; }

        /// <summary>
        /// Gets NotAfter.
        /// </summary>
        DateTime NotAfter { get; }

        /// <summary>
        /// Gets NotBefore.
        /// </summary>
        DateTime NotBefore { get; }

        #endregion
    }
}
