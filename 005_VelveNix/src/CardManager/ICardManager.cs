using VelveNix.Common;
using System;

namespace VelveNix.CardManager
{
    /// <summary>
    /// Apart from InstallForExtradite, every operation returns void. Command, response and
    /// free-memory values reach listeners as strings through the three events.
    /// </summary>
    interface ICardManager
    {
        #region Events

        /// <summary>
        /// Raised on sending any apdu command to card
        /// </summary>
        event EventHandler<GenericEventArgs<string>> ApduCommandSent;

        /// <summary>
        /// Raised on getting response sent by card
        /// </summary>
        event EventHandler<GenericEventArgs<string>> ApduResponseReceived;

        /// <summary>
        /// Raised when available memory is updated
        /// </summary>
        event EventHandler<GenericEventArgs<String>> UpdateFreeMemory;

        #endregion

        #region Public Functions

        /// <summary>
        /// To get the list of security domains, packages and applets 
        /// on card and arrange them in hierarchical view
        /// </summary>
        void ScanCard();

        /// <summary>
        /// To load CAP file with or without applet on Card
        /// </summary>
        void LoadPackage();

        /// <summary>
        /// To delete package and it's applets from Card
        /// </summary>
        void DeletePackage();

        /// <summary>
        /// To load CAP file with applet
        /// </summary>
        void LoadApplet();

        /// <summary>
        /// To install applet on card
        /// </summary>
        void InstallApplet();

        /// <summary>
        /// To delete applet from Card
        /// </summary>
        /// <param name="token"></param>
        void DeleteApplet(string token);

        /// <summary>
        /// Make applet selectable
        /// </summary>
        /// <param name="Aid"></param>
        void InstallForMakeSelectable(string Aid, string token);

        /// <summary>
        /// Assign applet with security domain
        /// </summary>
        bool InstallForExtradite(string SecurityDomain,string token, string AppletID);

        #endregion
    }
}
