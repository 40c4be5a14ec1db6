/*
 * Manages the contents of a smart card over one of several secure-channel protocols. The protocol
 * is chosen from the runtime type name of the configuration object. ScanCard fills a caller-owned
 * collection of card items with the card manager, packages, applets and their parent links, then
 * merges per-AID details read by GET STATUS into those items. DeleteApplet,
 * InstallForMakeSelectable and InstallForExtradite build GlobalPlatform-style APDUs as hex strings
 * and send them through one session manager, whose command, response and message events this class
 * re-raises. SCP02 and SCP03 answers are completed with Get Response and unwrapped, SCP80 answers
 * are fetched through PORHelper's SMS helper, and SCP81 answers with SW1 91 through its HTTP
 * helper. Static state is shared with PORHelper and between instances, so the protocol chosen by
 * the latest constructor call applies to all of them.
 */
using GALVENIX.IO.SmartCard.DataTypes;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.CommandsManager;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.SessionManager;
namespace VelveNix.CardManager
{
    /// <summary>
    /// Each instance is bound for its whole life to the aid and configuration given to the
    /// constructor, because the session manager is created once there and is never rebuilt except
    /// by being dropped in ReleaseSessionManager.
    /// </summary>
    internal class CardManager : ICardManager
    {
        #region "Variables"
        /// <summary>
        /// Kept from the constructor and passed to the session manager; no other method in this
        /// class reads it afterwards.
        /// </summary>
        public string aid;
        /// <summary>
        /// Protocol configuration. Its runtime type name selects every protocol branch. An SCP80
        /// instance also decides, through CheckIfexpandedIdSelectedDataFormat, whether answers are
        /// passed through the expanded-format parser.
        /// </summary>
        private object configuration;
        /// <summary>
        /// Hex length byte of the token last passed to InstallForMakeSelectable. It is written and
        /// read only inside that call.
        /// </summary>
        private string lengthoftoken;
        /// <summary>
        /// Per-AID details parsed by GetSecurityDomainDetail, keyed by the AID in hex without
        /// spaces. The constructor replaces this initial instance with the caller's dictionary, so
        /// parsed details end up in the caller's object.
        /// </summary>
        private Dictionary<string, Dictionary<GetStatusCommandTags, string>> SecurityDomaindetail = new Dictionary<string, Dictionary<GetStatusCommandTags, string>>();
        /// <summary>
        /// ObservableCollection of card items
        /// </summary>
        private ObservableCollection<CardItem> cardItems = new ObservableCollection<CardItem>();
        /// <summary>
        /// AIDs of the checked items in the current delete run, with spaces removed. Each maps to
        /// true once its DELETE returned 9000 or 6101. Delete reads this map to skip children of a
        /// parent already deleted in the same run.
        /// </summary>
        private Dictionary<string, bool> deletedDictionary = new Dictionary<string, bool>();
        /// <summary>
        /// Owns the card connection and the secure channel. ReleaseSessionManager sets it to null,
        /// after which no other member of this instance may be used.
        /// </summary>
        ISessionManager sessionManager;
        /// <summary>
        /// Static, so it is shared by every CardManager: the latest constructor call decides the
        /// branch taken by all instances. Holds the configuration's type name, matched against
        /// SCP02, SCP03, SCP80 and SCP81. Any other name matches no protocol branch in the scans.
        /// </summary>
        private static string crntSelectedProtocol = string.Empty;
        #endregion
        #region "Events"
        /// <summary>
        /// ApduCommandSent and ApduResponseReceived are raised only by re-raising the session
        /// manager's events of the same names.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> ApduCommandSent;
        public event EventHandler<GenericEventArgs<string>> ApduResponseReceived;
        /// <summary>
        /// Raised from GetFreeMemory during a scan when the memory data holds a tag 82 entry, with
        /// text such as 'Free Memory : 4096 Bytes'.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> UpdateFreeMemory;
        /// <summary>
        /// Carries both the session manager's messages and link-scan warnings raised by
        /// ScanLinksPackageToApplets and FillLinksPackageToAppletCardItem.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;



        #endregion
        #region "Constructors"
        /// <summary>
        /// The ref parameters are only read and stored, never reassigned, so the caller's
        /// collection and dictionary objects are shared with this instance and filled in place by
        /// the scans.
        /// </summary>
        public CardManager(string aid, object configuration, ref ObservableCollection<CardItem> cardItems, ref Dictionary<string, Dictionary<GetStatusCommandTags, string>> SecurityDomaindetail)
        {
            this.aid = aid;
            this.configuration = configuration;
            this.cardItems = cardItems;
            this.SecurityDomaindetail = SecurityDomaindetail;
            // Resets a static PORHelper flag that all instances share, before any command is sent
            // by this instance.
            PORHelper.isMoreDataAvailable = false;

            // The session manager is built from the same aid and configuration. Its events are
            // wired here, before any command, so the traffic of the very first exchange is
            // forwarded to this class's subscribers.
            sessionManager = new SessionManager.SessionManager(aid, configuration);
            sessionManager.ApduCommandSent += SessionManager_ApduCommandSent;
            sessionManager.ApduResponseReceived += SessionManager_ApduResponseReceived;
            sessionManager.CustomMessageSent += SessionManager_CustomMessageSent;

            // The configuration class name becomes the protocol key; for example, a configuration
            // object of type SCP80 gives 'SCP80'. Because the field is static, this overwrites the
            // key used by any earlier instance.
            crntSelectedProtocol = this.configuration.GetType().Name;
        }
        #endregion
        #region "Public Methods"
        /// <summary>
        /// Sends one DELETE per checked item in the shared collection. When the token is non-empty,
        /// it is appended to every command. The previous run's map is cleared first, so the parent
        /// checks in Delete see only this run.
        /// </summary>
        public void DeleteApplet(string token)
        {
            deletedDictionary.Clear();

            // A session is opened here only when the reader is released after scanning or the
            // protocol is SCP81; otherwise the current session is used as it is. If opening fails,
            // the method returns without showing a message.
            if (ResourceManager.IsReleaseCardReaderAfterScanning || crntSelectedProtocol.Equals("SCP81"))
            {
                if (!sessionManager.EstablishSession())
                    return;
            }

            int count = 0;
            foreach (CardItem carditem in cardItems)
            {
                if (carditem.IsItemChecked)
                {
                    // Dictionary.Add throws ArgumentException if two checked items share an AID
                    // once spaces are removed. That ends the delete before any command reaches the
                    // card.
                    deletedDictionary.Add(carditem.AID.Replace(" ", ""), false);
                    count++;

                }
            }
            // With nothing checked, only a message is shown and no command is sent.
            if (count == 0)
            {
                ServiceLocator.ShowMessage("Select at least one Applet/Package", null);
                return;
            }
            Delete(token);
        }
        /// <summary>
        /// Walks the collection in its stored order, so a parent that comes before its children is
        /// deleted first and the children are then skipped. Most errors uncheck the failing item
        /// and move on to the next one; a null status word stops the whole run.
        /// </summary>
        private void Delete(string token)
        {
            foreach (CardItem carditem in cardItems)
            {
                if (carditem.IsItemChecked)
                {

                    // Skips an item whose parent's AID is in this run and already marked as
                    // deleted, so no DELETE is sent for it. A parent that is unchecked, or whose
                    // own delete failed, causes no skip.
                    if (carditem.ParentItem != null && deletedDictionary.Keys.Contains(carditem.ParentItem.AID.Replace(" ", "")) && deletedDictionary[carditem.ParentItem.AID.Replace(" ", "")])
                        continue;

                    // The AID is trimmed and stripped of spaces, so 'A0 00 00 01' becomes
                    // 'A0000001' before its length is counted.
                    string Aid = carditem.AID.Trim().Replace(" ", "");

                    // AID length in bytes as two hex digits. A 16-character AID such as
                    // A000000151000000 is 8 bytes, written '08'.
                    string lengthPackageAID = (Aid.Length / 2).ToString("X").PadLeft(2, '0');
                    // Lc counts tag 4F, its length byte and the AID, plus tag 93, its length byte
                    // and the token when a token is given. Example: an 8-byte AID with a 4-byte
                    // token gives 8 + 2 + 4 + 2 = 16, written '10'. A total above 255 would give
                    // three hex digits.
                    string lengthData = ((Aid.Length / 2) + 2 + (!string.IsNullOrEmpty(token) ? ((token.Trim().Replace(" ", "").Length / 2) + 2) : 0)).ToString("X").PadLeft(2, '0');
                    string CLA_INS_P1_P2 = "";

                    // P2 is 80 for a package and 00 for an applet or security domain. In
                    // GlobalPlatform's DELETE, P2 80 also asks the card to delete the objects
                    // related to the package.
                    if (carditem.Type == CardItemType.Package)
                        CLA_INS_P1_P2 = "80E40080"; //80 E4 00 80
                    else if (carditem.Type == CardItemType.Applet || carditem.Type == CardItemType.SecurityDomain)
                        CLA_INS_P1_P2 = "80E40000";//80 E4 00 00

                    string data;
                    // Without a token, the data is only the 4F AID TLV. Example: AID A0000001
                    // gives 80E40000 06 4F 04 A0000001, since 4 + 2 = 6. With a token, a 93 TLV
                    // carrying the token follows the AID.
                    if (string.IsNullOrEmpty(token))
                        data = CLA_INS_P1_P2 + lengthData + "4F" + lengthPackageAID + Aid;
                    else
                    {
                        string lengthtoken = (token.Trim().Replace(" ", "").Length / 2).ToString("X").PadLeft(2, '0');
                        data = CLA_INS_P1_P2 + lengthData + "4F" + lengthPackageAID + Aid + "93" + lengthtoken + token.Trim().Replace(" ", "");
                    }

                    ApduCommand command = new ApduCommand(data);

                    // Sent with wrapping requested, like every command this class builds itself.
                    // Only Get Response follow-ups are sent unwrapped.
                    ApduResponse response = TransmitCommand(command, true);
                    if (response != null)
                    {
                        string Status = response.Sw1Sw2;
                        // Over SCP80 the outer status word is replaced by
                        // PORHelper.StatusWord_LastExecutedCommand, read after the fetch call. The
                        // fetched response itself is not used.
                        if (crntSelectedProtocol.Equals("SCP80"))
                        {
                            ApduResponse finalRsp;
                            PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                            Status = PORHelper.StatusWord_LastExecutedCommand;
                        }
                        else if (crntSelectedProtocol.Equals("SCP81") && response.Sw1_Equals((byte)0x91))
                        {

                            ApduResponse finalRsp = null;
                            PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);
                            Status = finalRsp != null ? finalRsp.Sw1Sw2 : null;
                        }

                        // A null status ends the whole run at once. Later checked items are
                        // neither sent nor unchecked, and stay checked for the next attempt.
                        if (Status == null)
                        {
                            ServiceLocator.ShowError("There is some issue with delete of Security Domain/Package/Applet with AID '" + Aid + "', So can not continue further.", null);
                            carditem.IsItemChecked = false;
                            return;
                        }
                        // 6985 and 6A80 each show an error and uncheck the item. Any other failure
                        // status leaves the item checked, with no message.
                        if (Status.Equals("6985"))
                        {
                            ServiceLocator.ShowError("This Security Domain/Package/Applet with AID '" + Aid + "' can not be deleted.", null);
                            carditem.IsItemChecked = false;
                        }
                        else if (Status.Equals("6A80"))
                        {
                            ServiceLocator.ShowError("Incorrect parameters in the data field, '" + Aid + "' can not be deleted.", null);
                            carditem.IsItemChecked = false;
                        }

                        // 9000 and 6101 both count as success and mark the AID as deleted, so
                        // later children of this item are skipped. The key always exists here,
                        // because DeleteApplet added every checked AID.
                        if (Status.Equals("9000") || Status.Equals("6101"))
                        {
                            deletedDictionary[carditem.AID.Replace(" ", "")] = true;
                        }
                    }
                    else
                    {
                        // A null response from the transport only unchecks this item; the loop
                        // goes on with the next checked item.
                        ServiceLocator.ShowError("Due to some issue Security Domain/Package/Applet with AID '" + Aid + "' can not be deleted.", null);
                        carditem.IsItemChecked = false;
                    }
                }

            }

        }
        /// <summary>
        /// Makes the applet selectable.
        /// </summary>
        /// <param name="AppletID"> Applet ID</param>
        public void InstallForMakeSelectable(string AppletID, string token)
        {

            // Builds INSTALL [for make selectable] as one hex string, header plus Lc plus data,
            // then sends it once. The card's status word is not reported to the user.
            string strCommand;
            // Header 80 E6 08 00: INSTALL with P1 08, the 'make selectable' form in
            // GlobalPlatform.
            string CLA = "80";
            string INS = "E6";
            string P1 = "08";
            string P2 = "00";
            string Lc, Data;
            // The two leading length bytes are both 00, so the fields they introduce are empty and
            // only the applet AID carries a value.
            string lengthofAID = "00";
            string lengthofLoadBlockOffset = "00";

            // Spaces are removed before the length is taken, so 'A0 00 00 01' counts as 4 bytes,
            // written '04'.
            AppletID = AppletID.Trim().Replace(" ", "");
            string lengthofAppletID = (AppletID.Length / 2).ToString("X").PadLeft(2, '0');
            // A one-byte field (length 01) holding 00 follows the AID. The next two 00 bytes end
            // the data when no token is given.
            string lengthofAppParameters = "01";
            string parameters = "00";
            string systemSpecificParameters = "00";
            string lengthProcedureData = "00";

            // Only a null token takes this branch. An empty string goes to the else branch, writes
            // a token length of 00 with no token bytes, and so produces the same bytes as null.
            if (token == null)
            {
                Data = lengthofAID + lengthofLoadBlockOffset + lengthofAppletID + AppletID + lengthofAppParameters + parameters + systemSpecificParameters + lengthProcedureData;
            }
            else
            {
                // The token length is stored in the field before use. Example: token 'AA BB CC'
                // becomes AABBCC, 3 bytes, written '03'.
                lengthoftoken = (token.Trim().Replace(" ", "").Length / 2).ToString("X").PadLeft(2, '0');
                Data = lengthofAID + lengthofLoadBlockOffset + lengthofAppletID + AppletID + lengthofAppParameters + parameters + systemSpecificParameters + lengthoftoken + token.Trim().Replace(" ", "");
            }

            // Lc is half the hex length of Data. With applet AID A0000001 and no token, Data is 00
            // 00 04 A0000001 01 00 00 00, which is 11 bytes, so Lc is 0B and the command is
            // 80E608000B followed by Data.
            Lc = (Data.Trim().Replace(" ", "").Length / 2).ToString("X").PadLeft(2, '0');
            strCommand = CLA + INS + P1 + P2 + Lc + Data;
            // As in DeleteApplet, a session is opened first only when the reader is released after
            // scanning or the protocol is SCP81. A failed open returns without a message.
            if (ResourceManager.IsReleaseCardReaderAfterScanning || crntSelectedProtocol.Equals("SCP81"))
            {
                if (!sessionManager.EstablishSession())
                    return;
            }

            ApduCommand command = new ApduCommand(strCommand);
            ApduResponse response = TransmitCommand(command, true);
            // A null response throws here, unlike Delete, which only unchecks the item.
            if (response == null)
                throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");

            // For SCP80 and SCP81 the inner response is fetched through PORHelper. After that the
            // method returns; no status word produces a message or a result for the caller.
            if (crntSelectedProtocol.Equals("SCP80"))
            {
                ApduResponse finalRsp;
                PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                response = finalRsp;
            }
            else if (crntSelectedProtocol.Equals("SCP81") && response.Sw1_Equals((byte)0x91))
            {

                ApduResponse finalRsp = null;
                PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);
            }
        }
        /// <summary>
        /// Installs for extradite function.
        /// </summary>
        /// <param name="securityDomain">Security Domain ID</param>
        /// <param name="token">Token</param>
        /// <param name="appletID">Applet ID</param>
        public bool InstallForExtradite(string securityDomain, string token, string appletID)
        {

            // Builds INSTALL [for extradition] from arguments that are used as given: they are not
            // trimmed and spaces are not removed, so they must already be plain hex.
            string strCommand;
            string CLA = "80";
            string INS = "E6";
            // Header 80 E6 10 00: INSTALL with P1 10, the extradition form in GlobalPlatform.
            string P1 = "10";
            string P2 = "00";
            string Lc, Data;
            // Length bytes come straight from the argument strings. A 16-digit security domain AID
            // gives '08', and so does a 16-digit applet AID.
            string lengthofSecurityDomain = (securityDomain.Length / 2).ToString("X").PadLeft(2, '0');
            string lengthofLoadFileDataBlockHash = "00";
            string lengthofAppletID = (appletID.Length / 2).ToString("X").PadLeft(2, '0');
            string lengthofAppParameter = "00";
            string lengthProcedureData = "00";
            // token.Length is read here before any check, so a null token throws
            // NullReferenceException.
            string lengthofToken = (token.Length / 2).ToString("X").PadLeft(2, '0');

            // The string '00' is sent as it is and stands for an empty token field, so Data ends
            // with 00 00 00. Any other token gets its own length byte; for example, AABB makes
            // Data end with 00 00 02 AABB.
            if (token == "00")
            {
                Data = lengthofSecurityDomain + securityDomain + lengthofLoadFileDataBlockHash + lengthofAppletID + appletID + lengthofAppParameter + lengthProcedureData + token;
            }
            else
            {
                Data = lengthofSecurityDomain + securityDomain + lengthofLoadFileDataBlockHash + lengthofAppletID + appletID + lengthofAppParameter + lengthProcedureData + lengthofToken + token;
            }
            // Example: security domain A0000001, applet B0000002 and token '00' give Data 04
            // A0000001 00 04 B0000002 00 00 00. That is 14 bytes, so Lc is 0E.
            Lc = (Data.Trim().Replace(" ", "").Length / 2).ToString("X").PadLeft(2, '0');
            strCommand = CLA + INS + P1 + P2 + Lc + Data;
            // A session is opened first only when the reader is released after scanning or the
            // protocol is SCP81. A failed open returns false without a message.
            if (ResourceManager.IsReleaseCardReaderAfterScanning || crntSelectedProtocol.Equals("SCP81"))
            {
                if (!sessionManager.EstablishSession())
                    return false;
            }

            ApduCommand command = new ApduCommand(strCommand);
            ApduResponse response = TransmitCommand(command, true);
            if (response == null)
                throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");

            // Status starts as the direct SW1SW2. For SCP80 it is replaced by PORHelper's
            // last-executed status word. For SCP81 with SW1 91 it is replaced by the fetched inner
            // response's status.
            string Status = response.Sw1Sw2;
            if (crntSelectedProtocol.Equals("SCP80"))
            {
                ApduResponse finalRsp;
                PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                Status = PORHelper.StatusWord_LastExecutedCommand;
            }
            else if (crntSelectedProtocol.Equals("SCP81") && response.Sw1_Equals((byte)0x91))
            {

                ApduResponse finalRsp = null;
                PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);
                Status = finalRsp.Sw1Sw2;
            }
            // Five known error statuses each show their message and return false. 9000 and 6101
            // show the same success message and return true. Any other status returns false with
            // no message.
            if (Status.Equals("6A88"))
            {
                ServiceLocator.ShowError("Reference Data not found.", null);
                return false;
            }
            else if (Status.Equals("6985"))
            {
                ServiceLocator.ShowError("Life Cycle State is not correct.", null);
                return false;
            }
            else if (Status.Equals("6A80"))
            {
                ServiceLocator.ShowError("Incorrect values in command data.", null);
                return false;
            }
            else if (Status.Equals("6A84"))
            {
                ServiceLocator.ShowError("Not enough memory space.", null);
                return false;
            }
            else if (Status.Equals("6581"))
            {
                ServiceLocator.ShowError("Memory failure.", null);
                return false;
            }
            else if (Status.Equals("9000"))
            {
                ServiceLocator.ShowMessage("Extradite successfull.", null);
                return true;
            }
            else if (Status.Equals("6101"))
            {
                ServiceLocator.ShowMessage("Extradite successfull.", null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lets a caller open the session directly; the session manager's result is returned
        /// unchanged.
        /// </summary>
        public bool EstablishSession()
        {
            return sessionManager.EstablishSession();
        }

        /// <summary>
        /// Scans the card for Security Domains, Packages and Applets
        /// </summary>
        /// <exception cref="VelveNixException">when ISD AID is not retrieved</exception>
        /// <exception cref="VelveNixException">when Get Status Card Manager returns the error codes</exception>
        /// <exception cref="VelveNixException">when Get Status List Packages returns the error codes</exception>
        /// <exception cref="VelveNixException">when Get Status List Applets returns the error codes</exception>
        /// <exception cref="VelveNixException">There are some problem occurred while parsing the Expanded response.</exception>
        public void ScanCard()
        {
            // Carries the failure text from the catch block to the finally block, so finally can
            // tell an SCP81 error that starts with 'Alert' apart from other failures.
            string errorMessage = string.Empty;
            try
            {
                // With no card connected the scan returns at once. The finally block still closes
                // and terminates the session.
                if (!sessionManager.IsCardConnected())
                    return;

                // The order matters. ScanCardManager clears the collection first. Packages and
                // applets must be present before links can set their parents.
                // AddAdditionalParameters reads the details that GetSecurityDomainDetail has just
                // filled.
                ScanCardManager();
                ScanPackages();
                ScanApplets();
                ScanLinksPackageToApplets();
                // Any failure while reading security-domain details is swallowed. The scan then
                // goes on with whatever the details dictionary already holds, possibly from an
                // earlier scan.
                try
                {
                    GetSecurityDomainDetail();
                }
                catch (Exception)
                {
                }
                AddAdditionalParameters();
            }
            catch (Exception ex)
            {
                // On failure the session is closed, unless an SCP81 message starts with 'Alert',
                // and the card is disconnected. Only the message is kept in the new
                // VelveNixException. Because finally also runs, a failing scan calls CloseSession
                // a second time, after DisconnectCard.
                errorMessage = ex.Message;
                //IF SCP81 and ErrorMsg Starts With Alert, then Close Session is Not Required
                if (crntSelectedProtocol == "SCP81")
                {
                    if (!ex.Message.StartsWith("Alert"))
                        sessionManager.CloseSession();
                }
                else
                {
                    sessionManager.CloseSession();
                }
                sessionManager.DisconnectCard();
                throw new VelveNixException(ex.Message);
            }
            finally
            {
                //IF SCP81 and ErrorMsg Starts With Alert, then Close Session is Not Required
                if (crntSelectedProtocol == "SCP81")
                {
                    // errorMessage is empty after a successful scan, so StartsWith('Alert') is
                    // false and the SCP81 session is closed.
                    if (!errorMessage.StartsWith("Alert"))
                        sessionManager.CloseSession();
                }
                else
                {
                    sessionManager.CloseSession();
                }
                errorMessage = string.Empty;
                // TerminateSession runs on every exit path, including the early return when no
                // card is connected and the rethrow from the catch block.
                sessionManager.TerminateSession();
            }
        }


        /// <summary>
        /// Disconnects the card and drops the session manager. A second call does nothing because
        /// of the null check. The event handlers stay attached to the dropped session manager.
        /// </summary>
        public void ReleaseSessionManager()
        {
            if (sessionManager != null)
            {
                sessionManager.DisconnectCard();
                sessionManager = null;
            }
        }

        /// <summary>
        /// Not supported here; packages and applets are loaded and installed by the loader
        /// (LoaderExecution).
        /// </summary>
        public void LoadPackage()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported here; packages are deleted with DeleteApplet, which deletes every checked item.
        /// </summary>
        public void DeletePackage()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported here; see LoadPackage.
        /// </summary>
        public void LoadApplet()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported here; see LoadPackage.
        /// </summary>
        public void InstallApplet()
        {
            throw new NotSupportedException();
        }
        #endregion
        #region "Private Methods"
        private void GetSecurityDomainDetail()
        {
            // Three GET STATUS requests share the same data and differ only in P1: 80, 40 and 20,
            // the same P1 values used by ScanCardManager, ScanApplets and ScanPackages. The data
            // lists the tags the switch below handles. RunGetStatusCommand handles the
            // protocol-specific paging for each.
            string details = RunGetStatusCommand("80F280020C4F005C084F9F70C5C4CCCEEA");
            string Keyinformation = RunGetStatusCommand("80F240020C4F005C084F9F70C5C4CCCEEA");
            string ELFDetail = RunGetStatusCommand("80F220020C4F005C084F9F70C5C4CCCEEA");
            // For an expanded-format SCP80 configuration, each answer is first cut down to its
            // E3-tagged part by GetDataFromE3Tag.
            if (CheckIfexpandedIdSelectedDataFormat())
            {
                details = GetDataFromE3Tag(details);
                Keyinformation = GetDataFromE3Tag(Keyinformation);
                ELFDetail = GetDataFromE3Tag(ELFDetail);
            }
            // The three answers are joined in order and split into top-level TLVs. Each TLV is one
            // entry, whose value holds the inner tags parsed below.
            List<string> securityDomainDetail = CommonUtility.SimpleTlv_Parser(details + Keyinformation + ELFDetail);
            foreach (string a in securityDomainDetail)
            {
                Dictionary<GetStatusCommandTags, string> detailDictonary = new Dictionary<GetStatusCommandTags, string>();
                // Substring(4) skips the entry's one-byte tag and one-byte length, leaving only
                // its inner TLVs to be walked.
                string fullString = a.Substring(4);
                while (fullString != string.Empty)
                {
                    // Tags are one byte, except 9F70, which is two. Lengths are one byte, doubled
                    // to count hex characters. Example: 4F08A000000151000000 gives tag 4F, length
                    // 16 and value A000000151000000.
                    string tag = fullString.Substring(0, 2);
                    int length = 2 * HexStringConverter.HexStringToDecimal(fullString.Substring(2, 2));
                    if (fullString.Substring(0, 4) == "9F70")
                    {
                        tag = fullString.Substring(0, 4);
                        length = 2 * HexStringConverter.HexStringToDecimal(fullString.Substring(4, 2));
                    }

                    switch (tag)
                    {
                        case "4F":
                            detailDictonary[GetStatusCommandTags.AID] = fullString.Substring(4, length);
                            break;
                        case "9F70":
                            // For 9F70 the value starts after four tag characters and two length
                            // characters, hence offset 6.
                            detailDictonary[GetStatusCommandTags.LifeCycleState] = fullString.Substring(6, length);
                            break;
                        case "C5":
                            detailDictonary[GetStatusCommandTags.Privilages] = fullString.Substring(4, length);
                            break;
                        case "C4":
                            detailDictonary[GetStatusCommandTags.ExecutableLoadID] = fullString.Substring(4, length);
                            break;
                        case "CC":
                            detailDictonary[GetStatusCommandTags.AssociateSecurityDomain] = fullString.Substring(4, length);
                            break;
                        case "CE":
                            detailDictonary[GetStatusCommandTags.VersionNumber] = fullString.Substring(4, length);
                            break;
                        case "EA":
                            // An EA value is kept to the end of the entry rather than for length
                            // characters. When its length is non-zero, the value starts at offset
                            // 8, skipping the first two bytes inside EA. When its length is 0, the
                            // value is everything after EA00.
                            detailDictonary[GetStatusCommandTags.ToolkitParamater] = length == 0 ? fullString.Substring(4) : fullString.Substring(8);
                            break;
                        default:
                            // All unknown tags share the Tag_None key, so only the last one in an
                            // entry is kept.
                            detailDictonary[GetStatusCommandTags.Tag_None] = fullString.Substring(4, length);
                            break;
                    }
                    // Moves past the value, the length byte and the tag. For 4F08 plus 16 value
                    // characters that is 16 + 2 + 2 = 20 characters. The loop ends when the
                    // entry's text is used up exactly.
                    fullString = fullString.Substring(length + 2 + tag.Length);
                }
                // Keyed by the entry's 4F value. An entry without 4F throws KeyNotFoundException,
                // which ScanCard swallows. A repeated AID overwrites the earlier entry, so the
                // answers of later requests win.
                SecurityDomaindetail[detailDictonary[GetStatusCommandTags.AID]] = detailDictonary;

            }
        }

        private string GetDataFromE3Tag(string Data)
        {
            string DataPart = Data;
            // Keeps the text from the first 'E3' to the end, minus the last four hex characters.
            // Example: '01E3050102039000' gives IndexOf 2 and a tail of 14 characters, so the
            // result is 'E305010203'. Data without 'E3' is returned whole.
            if (Data.Contains("E3"))
            {
                int length = Data.Substring(Data.IndexOf("E3")).Length;

                DataPart = Data.Substring(Data.IndexOf("E3"), length - 4);
            }
            return DataPart;
        }

        /// <summary>
        /// Sends one GET STATUS given as a hex string and returns the response data of all its
        /// pages joined together, fetched the way the current protocol delivers them. It throws on
        /// a null first response.
        /// </summary>
        private string RunGetStatusCommand(string cmd)
        {
            string results = "";
            ApduCommand command = new ApduCommand(cmd);
            ApduResponse response = TransmitCommand(command, true);
            if (response == null)
            {
                throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
            }
            // For SCP02 and SCP03, a 61xx answer is completed by an unwrapped Get Response of xx
            // bytes, and its data is unwrapped. Results collect only data fetched by Get Response.
            if (crntSelectedProtocol.Equals("SCP02") || crntSelectedProtocol.Equals("SCP03"))
            {
                if (response != null && response.Sw1_Equals((byte)0x61))
                {
                    response = TransmitCommand(CommandBuilder.GetResponseCommand(response.Sw2), false);
                    string tmpresult = UnWrapResponseData(response.ResponseData);
                    results += tmpresult;
                }

                if (response != null)
                {
                    // Loops while the last response is 6310. Each round resends the command with
                    // the P2 hex pair, characters 6 and 7 of the string, replaced, then reads the
                    // page with a Get Response whose length is the SW2 of that resend.
                    while (response.Sw1Sw2_Equals("6310"))
                    {
                        // P2 + 1 is written as two hex digits. With P2 00 the repeat sends 01.
                        response = TransmitCommand(new ApduCommand(cmd.Remove(6, 2).Insert(6, (Convert.ToUInt16(command.P2) + 1).ToString("X2"))), true);
                        response = TransmitCommand(CommandBuilder.GetResponseCommand(response.Sw2), false);
                        string tmpresult = UnWrapResponseData(response.ResponseData);
                        results += tmpresult;
                    }
                }

            }
            else if (crntSelectedProtocol.Equals("SCP81"))
            {
                // For SCP81 only an SW1 of 91 leads to data. The first page comes from the HTTP
                // helper, and further pages are requested only while the inner status is 6310.
                if (response != null && response.Sw1_Equals((byte)0x91))
                {
                    ApduResponse finalRsp;
                    results = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);

                    if (finalRsp.Sw1Sw2.Equals("6310"))
                    {
                        while (true)
                        {
                            ApduCommand cmdGetResponse;
                            response = TransmitCommand(new ApduCommand(cmd.Remove(6, 2).Insert(6, (Convert.ToUInt16(command.P2) + 1).ToString("X2"))), true);
                            if (response != null && response.Sw1_Equals((byte)0x91))
                            {
                                string tmpresult = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);
                                results += tmpresult;
                            }

                            // An inner status of 6C is followed by a Get Response sized by the
                            // outer response's SW2. The answer to that Get Response is not added
                            // to results.
                            if (finalRsp.Sw1.Equals((byte)0x6C))
                            {
                                cmdGetResponse = CommandBuilder.GetResponseCommand(response.Sw2);
                                response = TransmitCommand(cmdGetResponse, false);
                            }

                            // The loop ends on an inner 9000 and throws on any other status except
                            // 6310, so paging has to finish with 9000.
                            if (finalRsp.Sw1Sw2.Equals("6310"))
                                continue;
                            else if (finalRsp.Sw1Sw2.Equals("9000"))
                            {
                                break;
                            }
                            else
                            {
                                throw new VelveNixException("Get Response returns the status " + response);

                            }
                        }
                    }
                }
            }
            else if (crntSelectedProtocol.Equals("SCP80"))
            {
                // For SCP80 the SMS helper returns the whole data in one call; no paging is done
                // in this method.
                ApduResponse finalRsp;
                results = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
            }
            // Returns an empty string when nothing was collected, for example a direct 9000 answer
            // over SCP02, or an SCP81 answer whose SW1 is not 91.
            return results;
        }
        /// <summary>
        /// scans the card manager.
        /// </summary>
        private void ScanCardManager()
        {
            // Every scan starts from an empty collection; the scans that follow only append to it.
            cardItems.Clear();
            // GET STATUS with P1 80 and data 4F 00, an empty AID filter, asking for the card
            // manager entry.
            ApduCommand command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x80, 0x00, 0x02, 0x4F, 0x00 });
            // Stored in the static PORHelper.lastCommandRun before sending. Each scan method does
            // this with its first command.
            PORHelper.lastCommandRun = command;
            CardItem cardManagerItem = null;
            ApduResponse response, finalRsp;
            string data = string.Empty;
            switch (crntSelectedProtocol)
            {
                case "SCP02":
                case "SCP03":
                    response = TransmitCommand(command, true);
                    // 6A81 ends this method with nothing added. ScanCard still goes on with the
                    // package, applet and link scans.
                    if (response != null && response.Sw1Sw2.Equals("6A81"))
                        return;
                    if (response != null && !response.Sw1Sw2.Equals("9000"))
                    {
                        // Any first status other than 9000 or 61xx throws. A 61xx is completed
                        // with an unwrapped Get Response of SW2 bytes, as the comments below
                        // explain.
                        if (response.Sw1 != 0x61)
                            throw new VelveNixException("Get Status Card Manager returns the status " + response);
                        //Get Response is required to be sent immediatly after the Get Status Card Manager command as the data returned will not be wrapped in this case.
                        //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                        command = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(command, false);
                    }
                    if (response != null && response.Sw1Sw2 != "9000")
                        throw new VelveNixException("Get Response on Get Status Card Manager returns the status " + response);

                    data = string.Empty;
                    if (response != null)
                    {
                        data = UnWrapResponseData(response.ResponseData);
                        // The unwrapped bytes are handed to CardItem starting at offset 0, marked
                        // as the card manager.
                        cardManagerItem = new CardItem(HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None), 0, CardItemType.CardManager);
                    }

                    #region Version Number
                    // GET DATA for tag FF21. Only an answer of 61xx or 6Cxx leads to a Get
                    // Response. Any other status leaves the item without application count or
                    // memory values.
                    command = new ApduCommand(new byte[] { 0x80, 0xCA, 0xFF, 0x21, 0x00 });
                    response = TransmitCommand(command, true);
                    if (response != null && (response.Sw1 == 0x61 || response.Sw1 == 0x6C))
                    {
                        //Get Response is required to be sent immediatly after the Get Status Card Manager command as the data returned will not be wrapped in this case.
                        //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                        command = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(command, false);
                        if (response != null && response.Sw1Sw2.Equals("9000"))
                        {
                            data = UnWrapResponseData(response.ResponseData);
                            string versionNumber = string.Empty;
                            // Only data that begins with tag FF21 is parsed.
                            if (response != null && data.StartsWith("FF21"))
                            {
                                // Remove(0, 6) drops the FF21 tag and a one-byte length, leaving
                                // the inner TLVs that hold the count and memory values.
                                versionNumber = data.Remove(0, 6);
                                byte[][] value;
                                // SplitTLVArray yields one byte array per TLV. The Add helpers
                                // below read each array with the tag at offset 0, the length at
                                // offset 1 and the value from offset 2.
                                TLVHelper.SplitTLVArray(HexStringConverter.ToByteArray(versionNumber, HexStringConverter.HexSeparator.None), new byte[0], out value);

                                AddInstalledApplicationsCount(cardManagerItem, value);
                                AddNonVolatileMemory(cardManagerItem, value);
                                AddVolatileMemory(cardManagerItem, value);
                                GetFreeMemory(versionNumber);
                            }
                        }
                    }

                    #endregion
                    // Added after the version block, so when the card manager is found it is
                    // always the first item in the collection.
                    cardItems.Add(cardManagerItem);
                    break;
                case "SCP80":
                    // Over SCP80 the card manager entry comes back through the SMS fetch helper,
                    // and the status checked afterwards is the fetched one.
                    response = TransmitCommand(command, true);

                    if (response != null && response.Sw1Sw2_Equals("6A81"))
                    {
                        return;
                    }
                    string results = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                    response = finalRsp;
                    if (response != null && !response.Sw1Sw2_Equals("9000"))
                        throw new VelveNixException("Get Response on Get Status Card Manager returns the status " + response);

                    // With the expanded format, results go through
                    // CommonUtility.ParseExpandedResponse before being parsed as an item. An empty
                    // result then throws, and the remaining scans do not run.
                    if (CheckIfexpandedIdSelectedDataFormat())
                    {
                        results = CommonUtility.ParseExpandedResponse(results);
                    }
                    if (results == "")
                    {
                        throw new VelveNixException("ISD AID not retrieved");
                    }
                    cardManagerItem = new CardItem(HexStringConverter.ToByteArray(results, HexStringConverter.HexSeparator.None), 0, CardItemType.CardManager);

                    #region Version Number
                    command = new ApduCommand(new byte[] { 0x80, 0xCA, 0xFF, 0x21, 0x00 });
                    response = TransmitCommand(command, true);

                    // Over SCP80 a 6Cxx answer gets a Get Response whose data is not parsed.
                    // Counts and memory are set only on the other branch, which searches the
                    // fetched data for FF21 anywhere rather than only at the start.
                    if (response != null && response.Sw1 == 0x6C)
                    {
                        command = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(command, false);
                    }
                    else
                    {
                        results = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                        response = finalRsp;
                        string versionNumber = string.Empty;
                        if (results.Contains("FF21"))
                        {
                            // Example: 'xxFF210A...' is cut so it starts at FF21, then six
                            // characters, the tag and its length byte, are removed.
                            results = results.Substring(results.IndexOf("FF21"));
                            versionNumber = results.Remove(0, 6);
                            byte[][] value;
                            TLVHelper.SplitTLVArray(HexStringConverter.ToByteArray(versionNumber, HexStringConverter.HexSeparator.None), new byte[0], out value);

                            AddInstalledApplicationsCount(cardManagerItem, value);
                            AddNonVolatileMemory(cardManagerItem, value);
                            AddVolatileMemory(cardManagerItem, value);
                            GetFreeMemory(versionNumber);
                        }
                    }
                    #endregion

                    cardItems.Add(cardManagerItem);
                    break;
                case "SCP81":
                    // Over SCP81 the card manager is added only when the first answer has SW1 91
                    // and the fetched status is 9000 with data. Other answers add nothing and
                    // raise no exception.
                    response = TransmitCommand(command, true);

                    #region Get Status Security Domain

                    if (response != null && response.Sw1_Equals((byte)0x91))
                    {

                        ApduResponse gsdResponse = null;
                        string gsd = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out gsdResponse);

                        if (gsdResponse != null && gsdResponse.Sw1Sw2_Equals("9000") && !string.IsNullOrEmpty(gsd))
                        {
                            cardManagerItem = new CardItem(HexStringConverter.ToByteArray(gsd, HexStringConverter.HexSeparator.None), 0, CardItemType.CardManager);
                            #region Version Number
                            // The version request is sent only after the card manager entry was
                            // read, and its data is used only when it starts with FF21.
                            command = new ApduCommand(new byte[] { 0x80, 0xCA, 0xFF, 0x21, 0x00 });

                            response = TransmitCommand(command, true);
                            if (response.Sw1_Equals((byte)0x91))
                            {
                                gsd = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out gsdResponse);
                                if (gsdResponse != null && gsdResponse.Sw1Sw2.Equals("9000") && !string.IsNullOrEmpty(gsd))
                                {
                                    string versionNumber = string.Empty;
                                    if (gsd.StartsWith("FF21"))
                                    {
                                        versionNumber = gsd.Remove(0, 6);
                                        byte[][] value;
                                        TLVHelper.SplitTLVArray(HexStringConverter.ToByteArray(versionNumber, HexStringConverter.HexSeparator.None), new byte[0], out value);

                                        AddInstalledApplicationsCount(cardManagerItem, value);
                                        AddNonVolatileMemory(cardManagerItem, value);
                                        AddVolatileMemory(cardManagerItem, value);
                                        GetFreeMemory(versionNumber);
                                    }

                                }
                            }
                            #endregion

                            cardItems.Add(cardManagerItem);
                        }
                    }
                    #endregion
                    break;
            }
        }
        private void AddInstalledApplicationsCount(CardItem cardItem, byte[][] value)
        {
            // Looks up tag 129 (0x81) and reads its value bytes as one big-endian hex number.
            // Example: buffer 81 02 01 0A gives data 010A and a count of 266. A missing tag leaves
            // the property unchanged.
            int index = TLVHelper.FindTagInTLVArray(value, 129);
            if (index >= 0)
            {
                byte[] buffer = value[index];
                byte[] data = new byte[buffer[1]];
                Array.Copy(buffer, 2, data, 0, buffer[1]);
                cardItem.InstalledApplicationsCount = HexStringConverter.HexStringToDecimal(HexStringConverter.FromByteArray(data, HexStringConverter.HexSeparator.None)).ToString();
            }
        }
        private void AddNonVolatileMemory(CardItem cardItem, byte[][] value)
        {
            // Same layout, with tag 130 (0x82) for free non-volatile memory. Buffer 82 02 10 00
            // gives 4096.
            int index = TLVHelper.FindTagInTLVArray(value, 130);
            if (index >= 0)
            {
                byte[] buffer = value[index];
                byte[] data = new byte[buffer[1]];
                Array.Copy(buffer, 2, data, 0, buffer[1]);
                cardItem.FreeNonVolatileMemory = HexStringConverter.HexStringToDecimal(HexStringConverter.FromByteArray(data, HexStringConverter.HexSeparator.None)).ToString();
            }
        }
        private void AddVolatileMemory(CardItem cardItem, byte[][] value)
        {
            // Same layout, with tag 131 (0x83) for free volatile memory. Buffer 83 01 FF gives
            // 255.
            int index = TLVHelper.FindTagInTLVArray(value, 131);
            if (index >= 0)
            {
                byte[] buffer = value[index];
                byte[] data = new byte[buffer[1]];
                Array.Copy(buffer, 2, data, 0, buffer[1]);
                cardItem.FreeVolatileMemory = HexStringConverter.HexStringToDecimal(HexStringConverter.FromByteArray(data, HexStringConverter.HexSeparator.None)).ToString();
            }
        }
        /// <summary>
        /// scans the packages.
        /// </summary>
        /// <exception cref="VelveNixException">when Get Status List Packages returns the error codes</exception>
        private void ScanPackages()
        {
            // GET STATUS with P1 20, the same P1 as the third request in GetSecurityDomainDetail.
            // Follow-up pages are asked for with P2 01.
            ApduCommand command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x20, 0x00, 0x02, 0x4F, 0x00 });
            PORHelper.lastCommandRun = command;
            ApduResponse response, ApduRspfinal;
            // data holds unwrapped pages for SCP02 and SCP03. Data and Data1 hold fetched pages
            // for SCP80 and SCP81.
            string data, Data = "";
            string Data1 = string.Empty;
            switch (crntSelectedProtocol)
            {
                case "SCP02":
                case "SCP03":
                    response = TransmitCommand(command, true);
                    // 6A88 returns with no packages added, and ScanCard goes on with the applets.
                    if (response != null && response.Sw1Sw2.Equals("6A88"))
                        return;
                    // Only 6310 and 61xx are accepted as the first answer, so a direct 9000 on
                    // this first command also reaches the throw.
                    if (response != null && !response.Sw1Sw2.Equals("6310"))
                    {
                        if (!response.Sw1_Equals((byte)0x61))
                            throw new VelveNixException("Get Status List Packages returns the status " + response);
                        //Get Response is required to be sent immediatly after the Get Status List Packages command as the data returned will not be wrapped in this case.
                        //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                        command = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(command, false);
                    }

                    // The loop below runs while this flag is false, which is whenever the latest
                    // page ended in 6310.
                    bool allEntriesAreYetToBeFetched = true;
                    if (response != null && response.Sw1Sw2.Equals("6310"))
                        allEntriesAreYetToBeFetched = false;
                    else if (response != null && !response.Sw1Sw2.Equals("9000") && !response.Sw1Sw2.Equals("6A88"))
                        throw new VelveNixException("Get Response on Get Status List Packages returns the status " + response);

                    // The first page is always unwrapped and added, including the data of a 6310
                    // answer, which carries its page directly.
                    data = UnWrapResponseData(response.ResponseData);
                    FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));

                    // Each round asks for the next page with P2 01. A 6310 page is unwrapped
                    // directly. A 61xx answer is completed with Get Response. A 9000 answer,
                    // direct or after Get Response, has its data added and then ends the loop.
                    while (!allEntriesAreYetToBeFetched)
                    {
                        command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x20, 0x01, 0x02, 0x4F, 0x00 });
                        response = TransmitCommand(command, true);
                        if (response == null)
                            throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");

                        if (response != null && response.Sw1Sw2.Equals("6310"))
                        {
                            // A page answered with 6310 carries its data directly, as the first page does.
                            allEntriesAreYetToBeFetched = false;
                            data = UnWrapResponseData(response.ResponseData);
                            FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                        }
                        else
                        {
                            if (response != null && !response.Sw1Sw2.Equals("9000"))
                            {
                                if (!response.Sw1_Equals((byte)0x61))
                                    throw new VelveNixException("Get Status List Packages (Suite) returns the status " + response);
                                //Get Response is required to be sent immediatly after the Get Status List Packages command as the data returned will not be wrapped in this case.
                                //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                                command = CommandBuilder.GetResponseCommand(response.Sw2);
                                response = TransmitCommand(command, false);
                                if (response == null)
                                    throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                            }

                            if (response != null && response.Sw1Sw2.Equals("6310"))
                                allEntriesAreYetToBeFetched = false;
                            else
                            {
                                if (response != null && !response.Sw1Sw2.Equals("9000"))
                                    throw new VelveNixException("Get Response on Get Status List Packages (Suite) returns the status " + response);
                                allEntriesAreYetToBeFetched = true;
                            }

                            if (response != null)
                            {
                                data = UnWrapResponseData(response.ResponseData);
                                FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                            }
                        }
                    }
                    break;
                case "SCP80":
                    // Over SCP80 a first answer other than 6310 is fetched through the SMS helper.
                    // A direct 6310 leaves Data1 empty, so the first page adds no items and the
                    // loop collects the data.
                    response = TransmitCommand(command, true);
                    if (response != null && response.Sw1Sw2_Equals("6A88"))
                    {
                        return;
                    }
                    if (response != null && !response.Sw1Sw2_Equals("6310"))
                    {
                        Data1 = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out ApduRspfinal);
                        response = ApduRspfinal;
                    }
                    allEntriesAreYetToBeFetched = true;
                    if (response != null && response.Sw1Sw2_Equals("6310"))
                        allEntriesAreYetToBeFetched = false;

                    else if (response != null && !response.Sw1Sw2_Equals("9000") && !response.Sw1Sw2_Equals("6A88"))
                        throw new VelveNixException("Get Response on Get Status List Packages returns the status " + response);

                    if (CheckIfexpandedIdSelectedDataFormat())
                    {
                        Data1 = CommonUtility.ParseExpandedResponse(Data1);
                    }
                    FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(Data1, HexStringConverter.HexSeparator.None));

                    // Each round first reads the pending data with a Get Response of length 0,
                    // retrying with SW2 on 6Cxx, and adds a 9000 page. It then sends the next-page
                    // command and repeats while 6310 comes back.
                    while (!allEntriesAreYetToBeFetched)
                    {
                        command = CommandBuilder.GetResponseCommand(0);
                        response = TransmitCommand(command, false);
                        if (response == null)
                            throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                        if (response != null && response.Sw1_Equals((byte)0x6C))
                        {
                            command = CommandBuilder.GetResponseCommand(response.Sw2);
                            response = TransmitCommand(command, false);
                        }
                        if (response != null && response.Sw1Sw2_Equals("9000"))
                        {
                            Data = response.ResponseData;
                            try
                            {
                                if (CheckIfexpandedIdSelectedDataFormat())
                                {
                                    Data = CommonUtility.ParseExpandedResponse(Data);
                                }
                            }
                            catch (Exception ex)
                            {

                                // Expanded-format parse failures are rethrown with a
                                // package-specific message that includes the original text.
                                throw new VelveNixException("There is a problem, while parsing the Expanded response for Packages.\n" + ex.Message);
                            }
                            FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(Data, HexStringConverter.HexSeparator.None));
                        }

                        command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x20, 0x01, 0x02, 0x4F, 0x00 });

                        response = TransmitCommand(command, true);
                        if (response == null)
                            throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");

                        if (response != null && response.Sw1Sw2_Equals("6310"))
                            allEntriesAreYetToBeFetched = false;
                        else
                        {
                            if (response != null && !response.Sw1Sw2_Equals("9000"))
                            {
                                Data1 = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out ApduRspfinal);
                                response = ApduRspfinal;
                            }

                            if (response != null && response.Sw1Sw2_Equals("6310"))
                                allEntriesAreYetToBeFetched = false;
                            else
                            {
                                if (response != null && !response.Sw1Sw2_Equals("9000"))
                                    throw new VelveNixException("Get Response on Get Status List Packages (Suite) returns the status " + response);
                                allEntriesAreYetToBeFetched = true;
                            }

                            Data = Data1;
                            try
                            {
                                if (CheckIfexpandedIdSelectedDataFormat())
                                {
                                    Data = CommonUtility.ParseExpandedResponse(Data);
                                }
                            }
                            catch (Exception ex)
                            {

                                throw new VelveNixException("There is a problem, while parsing the Expanded response for Packages.\n" + ex.Message);
                            }
                            FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(Data, HexStringConverter.HexSeparator.None));
                        }
                    }
                    break;
                // Over SCP81, paging is driven by the inner status from the HTTP helper. A first
                // answer without SW1 91 adds nothing and raises no error.
                case "SCP81":
                    response = TransmitCommand(command, true);

                    if (response != null && response.Sw1_Equals((byte)0x91))
                    {

                        Data1 = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out ApduRspfinal);
                        allEntriesAreYetToBeFetched = true;

                        if (ApduRspfinal != null && ApduRspfinal.Sw1Sw2.Equals("6310"))
                        {
                            allEntriesAreYetToBeFetched = false;
                            FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(Data1, HexStringConverter.HexSeparator.None));

                            // This loop ends when a page returns something other than 6310. A
                            // response without SW1 91 ends the scan with an error.
                            while (!allEntriesAreYetToBeFetched)
                            {
                                command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x20, 0x01, 0x02, 0x4F, 0x00 });
                                response = TransmitCommand(command, true);
                                if (response == null)
                                    throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                                if (response != null && response.Sw1_Equals((byte)0x91))
                                {
                                    Data1 = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out ApduRspfinal);

                                    if (ApduRspfinal != null && ApduRspfinal.Sw1Sw2.Equals("6310"))
                                    {
                                        allEntriesAreYetToBeFetched = false;
                                    }
                                    else
                                    {
                                        if (ApduRspfinal != null && !ApduRspfinal.Sw1Sw2.Equals("9000"))
                                        {
                                            throw new VelveNixException("Get Response on Get Status List Packages (Suite) returns the status " + response);
                                        }
                                        allEntriesAreYetToBeFetched = true;
                                    }
                                    FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(Data1, HexStringConverter.HexSeparator.None));
                                }
                                else
                                    throw new VelveNixException("Get Status List Packages (Suite) returns the status " + response);
                            }
                            // This break leaves the switch, skipping the single-page check below.
                            break;
                        }
                        // A single-page answer is added only when its inner status is 9000 and its
                        // data is not empty.
                        if (ApduRspfinal != null && ApduRspfinal.Sw1Sw2_Equals("9000") && !string.IsNullOrEmpty(Data1))
                        {
                            FillCardItems(ref cardItems, CardItemType.Package, HexStringConverter.ToByteArray(Data1, HexStringConverter.HexSeparator.None));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// scans the applets.
        /// </summary>
        /// <exception cref="VelveNixException">Get Status List Applets returns the error codes</exception>
        private void ScanApplets()
        {
            // Follows the same flow as ScanPackages, with P1 40 and CardItemType.Applet, so applet
            // items are appended after all package items.
            ApduCommand command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x40, 0x00, 0x02, 0x4F, 0x00 });
            PORHelper.lastCommandRun = command;
            ApduResponse response, finalRsp;
            string data, Data = "";
            string tmpData = string.Empty;
            switch (crntSelectedProtocol)
            {
                case "SCP02":
                case "SCP03":
                    response = TransmitCommand(command, true);
                    if (response != null && response.Sw1Sw2.Equals("6A88"))
                        return;
                    // As with packages, only 6310 or 61xx are accepted as the first answer;
                    // anything else throws with the applet message.
                    if (response != null && !response.Sw1Sw2.Equals("6310"))
                    {
                        if (response != null && response.Sw1 != 0x61)
                            throw new VelveNixException("Get Status List Applets returns the status " + response);
                        //Get Response is required to be sent immediatly after the Get Status List Applets command as the data returned will not be wrapped in this case.
                        //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                        command = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(command, false);
                    }
                    bool allEntriesAreYetToBeFetched = true;
                    if (response != null && response.Sw1Sw2.Equals("6310"))
                        allEntriesAreYetToBeFetched = false;
                    else if (!response.Sw1Sw2.Equals("9000") && !response.Sw1Sw2.Equals("6A88"))
                        throw new VelveNixException("Get Response on Get Status List Applets returns the status " + response);

                    data = string.Empty;
                    if (response != null)
                    {
                        data = UnWrapResponseData(response.ResponseData);
                        FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                    }

                    // Paging works as in ScanPackages: P2 01 for each next page, 6310 carrying
                    // data directly, and 61xx completed by an unwrapped Get Response.
                    while (!allEntriesAreYetToBeFetched)
                    {
                        command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x40, 0x01, 0x02, 0x4F, 0x00 });
                        response = TransmitCommand(command, true);
                        if (response == null)
                            throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                        if (response != null && response.Sw1Sw2.Equals("6310"))
                        {
                            // A page answered with 6310 carries its data directly, as the first page does.
                            allEntriesAreYetToBeFetched = false;
                            data = UnWrapResponseData(response.ResponseData);
                            FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                        }
                        else
                        {
                            // A last page answered with 9000 carries its data directly.
                            if (!response.Sw1Sw2.Equals("9000"))
                            {
                                if (response != null && !response.Sw1_Equals((byte)0x61))
                                    throw new VelveNixException("Get Status List Applets (Suite) returns the status " + response);
                                //Get Response is required to be sent immediatly after the Get Status List Applets (Suite) command as the data returned will not be wrapped in this case.
                                //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                                command = CommandBuilder.GetResponseCommand(response.Sw2);
                                response = TransmitCommand(command, false);
                                if (response == null)
                                    throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                            }

                            if (response != null && response.Sw1Sw2.Equals("6310"))
                                allEntriesAreYetToBeFetched = false;
                            else
                            {
                                if (response != null && !response.Sw1Sw2.Equals("9000"))
                                    throw new VelveNixException("Get Response on Get Status List Applets (Suite) returns the status " + response);
                                allEntriesAreYetToBeFetched = true;
                            }

                            if (response != null)
                            {
                                data = UnWrapResponseData(response.ResponseData);
                                FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                            }
                        }
                    }
                    break;
                case "SCP80":

                    // The SCP80 path mirrors the package scan: SMS fetch for the first page, then
                    // alternating Get Response and next-page commands while 6310 comes back.
                    response = TransmitCommand(command, true);
                    if (response != null && response.Sw1Sw2_Equals("6A88"))
                    {
                        return;
                    }
                    if (response != null && !response.Sw1Sw2_Equals("6310"))
                    {
                        tmpData = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                        response = finalRsp;
                    }
                    allEntriesAreYetToBeFetched = true;
                    if (response != null && response.Sw1Sw2_Equals("6310"))
                        allEntriesAreYetToBeFetched = false;

                    else if (response != null && !response.Sw1Sw2_Equals("9000") && !response.Sw1Sw2_Equals("6A88"))
                        throw new VelveNixException("Get Response on Get Status List Applets returns the status " + response);
                    if (CheckIfexpandedIdSelectedDataFormat())
                    {
                        tmpData = CommonUtility.ParseExpandedResponse(tmpData);
                    }
                    FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));


                    while (!allEntriesAreYetToBeFetched)
                    {
                        // A Get Response with length 0 reads the pending page. A 6Cxx answer is
                        // retried with the length from SW2.
                        command = CommandBuilder.GetResponseCommand(0);
                        response = TransmitCommand(command, false);
                        if (response == null)
                            throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                        if (response != null)
                        {
                            if (response.Sw1.Equals((byte)0x6C))
                            {
                                command = CommandBuilder.GetResponseCommand(response.Sw2);
                                response = TransmitCommand(command, false);
                            }
                        }
                        if (response != null && response.Sw1Sw2_Equals("9000"))
                        {
                            Data = response.ResponseData;
                            try
                            {
                                if (CheckIfexpandedIdSelectedDataFormat())
                                {
                                    Data = CommonUtility.ParseExpandedResponse(Data);
                                }
                            }
                            catch (Exception ex)
                            {

                                throw new VelveNixException("There are some problem occurred while parsing the Expanded response for Applets.\n" + ex.Message);
                            }
                            FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(Data, HexStringConverter.HexSeparator.None));
                        }
                        command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x40, 0x01, 0x02, 0x4F, 0x00 });
                        response = TransmitCommand(command, true);
                        if (response == null)
                            throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                        if (response != null && response.Sw1Sw2_Equals("6310"))
                        {
                            allEntriesAreYetToBeFetched = false;
                        }
                        else
                        {
                            // Any answer other than a direct 6310 is passed through the SMS
                            // helper, and the fetched status decides whether paging goes on.
                            tmpData = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                            response = finalRsp;
                            if (response != null && response.Sw1Sw2_Equals("6310"))
                                allEntriesAreYetToBeFetched = false;
                            else
                            {
                                if (response != null && !response.Sw1Sw2_Equals("9000"))
                                    throw new VelveNixException("Get Response on Get Status List Applets (Suite) returns the status " + response);
                                allEntriesAreYetToBeFetched = true;
                            }

                            Data = tmpData;
                            try
                            {
                                if (CheckIfexpandedIdSelectedDataFormat())
                                {
                                    Data = CommonUtility.ParseExpandedResponse(Data);
                                }
                            }
                            catch (Exception ex)
                            {

                                throw new VelveNixException("There are some problem occurred while parsing the Expanded response for Applets.\n" + ex.Message);
                            }
                            FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(Data, HexStringConverter.HexSeparator.None));
                        }
                    }
                    break;
                case "SCP81":
                    // The SCP81 path mirrors the package scan: it goes on only after an SW1 91
                    // answer and pages while the inner status is 6310.
                    response = TransmitCommand(command, true);

                    if (response != null && response.Sw1_Equals((byte)0x91))
                    {
                        tmpData = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);
                        allEntriesAreYetToBeFetched = true;

                        if (finalRsp != null && finalRsp.Sw1Sw2_Equals("6310"))
                        {
                            allEntriesAreYetToBeFetched = false;
                            FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));

                            while (!allEntriesAreYetToBeFetched)
                            {
                                command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x40, 0x01, 0x02, 0x4F, 0x00 });
                                response = TransmitCommand(command, true);
                                if (response == null)
                                    throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                                if (response != null && response.Sw1_Equals((byte)0x91))
                                {
                                    tmpData = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);

                                    if (finalRsp != null && finalRsp.Sw1Sw2_Equals("6310"))
                                    {
                                        allEntriesAreYetToBeFetched = false;
                                    }
                                    else
                                    {
                                        if (finalRsp != null && !finalRsp.Sw1Sw2_Equals("9000"))
                                            throw new VelveNixException("Get Response on Get Status List Packages (Suite) returns the status " + response);
                                        allEntriesAreYetToBeFetched = true;
                                    }

                                    FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));
                                }
                                else
                                    throw new VelveNixException("Get Status List Applets (Suite) returns the status " + response);
                            }
                            break;
                        }
                        if (finalRsp != null && finalRsp.Sw1Sw2_Equals("9000") && !string.IsNullOrEmpty(tmpData))
                        {
                            FillCardItems(ref cardItems, CardItemType.Applet, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));
                        }
                    }



                    break;
            }
        }
        /// <summary>
        /// Merges GET STATUS details into the scanned items by matching each item's AID, with
        /// spaces removed, against the detail keys. It then resets parents from executable load
        /// IDs. It runs after all scans, so its values replace any set earlier.
        /// </summary>
        private void AddAdditionalParameters()
        {
            try
            {
                // Toolkit parameters are copied into applet items only. FirstOrDefault over a
                // dictionary returns a default pair with a null Key when nothing matches, which
                // the Key check catches.
                foreach (var appletItem in cardItems.AsEnumerable().Where(x => { return x.Type == CardItemType.Applet; }))
                {
                    var temp = SecurityDomaindetail.AsEnumerable().FirstOrDefault(x => { return x.Key == appletItem.AID.Trim().Replace(" ", ""); });
                    if (temp.Key != null && temp.Value.Keys.Contains(GetStatusCommandTags.ToolkitParamater))
                        appletItem.MenuParameters = temp.Value[GetStatusCommandTags.ToolkitParamater];
                }
                // Privileges and, in the next loop, file versions are copied for every item type,
                // including the card manager and packages.
                foreach (var item in cardItems)
                {
                    var temp = SecurityDomaindetail.AsEnumerable().FirstOrDefault(x => { return x.Key == item.AID.Trim().Replace(" ", ""); });
                    if (temp.Key != null && temp.Value.Keys.Contains(GetStatusCommandTags.Privilages))
                        item.Privilege = temp.Value[GetStatusCommandTags.Privilages];
                }
                foreach (var item in cardItems)
                {
                    var temp = SecurityDomaindetail.AsEnumerable().FirstOrDefault(x => { return x.Key == item.AID.Trim().Replace(" ", ""); });
                    if (temp.Key != null && temp.Value.Keys.Contains(GetStatusCommandTags.VersionNumber))
                        item.FileVersion = temp.Value[GetStatusCommandTags.VersionNumber];
                }
                // A detail entry with an executable load ID makes the item with that AID the
                // parent of the matching applet. This replaces any parent set by the link scan,
                // and sets the parent to null when no item with that AID is in the collection.
                foreach (KeyValuePair<string, System.Collections.Generic.Dictionary<GetStatusCommandTags, string>> detailDictonary in SecurityDomaindetail)
                {
                    if (detailDictonary.Key != null && detailDictonary.Value.Keys.Contains(GetStatusCommandTags.ExecutableLoadID))
                    {
                        foreach (var item in cardItems)
                        {
                            if (item.Type == CardItemType.Applet)
                            {
                                if (detailDictonary.Value[GetStatusCommandTags.AID] == item.AID.Trim().Replace(" ", ""))
                                {
                                    item.ParentItem = cardItems.AsEnumerable().FirstOrDefault(x => { return x.AID.Trim().Replace(" ", "") == detailDictonary.Value[GetStatusCommandTags.ExecutableLoadID]; });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown keeping only its message.
                throw new VelveNixException(ex.Message);
            }
        }
        /// <summary>
        /// Scans the links package to applets.
        /// </summary>
        /// <exception cref="VelveNixException">when Get Status List Packages-Applets returns the error codes</exception>
        private void ScanLinksPackageToApplets()
        {
            // GET STATUS with P1 10. Each answer is parsed by FillLinksPackageToAppletCardItem as
            // package entries followed by their applet AIDs, and those AIDs set the applets'
            // parents.
            ApduCommand command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x10, 0x00, 0x02, 0x4F, 0x00 });
            PORHelper.lastCommandRun = command;
            ApduResponse response, finalRsp;
            string data, Data = "";
            string tmpData = string.Empty;
            // Raises the static PORHelper.isLinkPackage flag for the length of this scan.
            // FillLinksPackageToAppletCardItem checks it. The finally block clears it and the link
            // error message on every exit, including early returns.
            PORHelper.isLinkPackage = true;
            try
            {
                switch (crntSelectedProtocol)
                {
                    case "SCP02":
                    case "SCP03":
                        // The SCP02/SCP03 path pages like ScanPackages, passing each unwrapped
                        // page to the link parser instead of FillCardItems.
                        response = TransmitCommand(command, true);
                        if (response != null && response.Sw1Sw2.Equals("6A88"))
                            return;
                        if (response != null && !response.Sw1Sw2.Equals("6310"))
                        {
                            if (response != null && !response.Sw1_Equals((byte)0x61))
                                throw new VelveNixException("Get Status List Packages-Applets returns the status " + response);
                            //Get Response is required to be sent immediatly after the Get Status List Packages-Applets command as the data returned will not be wrapped in this case.
                            //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                            command = CommandBuilder.GetResponseCommand(response.Sw2);
                            response = TransmitCommand(command, false);
                        }
                        // Unlike the package and applet scans, a 6A88 after the Get Response also
                        // ends the link scan quietly.
                        if (response != null && response.Sw1Sw2.Equals("6A88"))
                            return;
                        bool allEntriesAreYetToBeFetched = true;
                        if (response != null && response.Sw1Sw2.Equals("6310"))
                            allEntriesAreYetToBeFetched = false;
                        else if (response != null && !response.Sw1Sw2.Equals("9000"))
                            throw new VelveNixException("Get Response on Get Status List Packages-Applets returns the status " + response);

                        data = string.Empty;
                        if (response != null)
                        {
                            data = UnWrapResponseData(response.ResponseData);

                            FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                        }
                        while (!allEntriesAreYetToBeFetched)
                        {
                            command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x10, 0x01, 0x02, 0x4F, 0x00 });
                            response = TransmitCommand(command, true);
                            if (response == null)
                                throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                            if (response != null && response.Sw1Sw2.Equals("6310"))
                            {
                                // A page answered with 6310 carries its data directly, as the first page does.
                                allEntriesAreYetToBeFetched = false;
                                data = UnWrapResponseData(response.ResponseData);
                                FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                            }
                            else
                            {
                                // A last page answered with 9000 carries its data directly.
                                if (!response.Sw1Sw2.Equals("9000"))
                                {
                                    if (response != null && !response.Sw1_Equals((byte)0x61))
                                        throw new VelveNixException("Get Status List Packages-Applets (Suite) returns the status " + response);
                                    //Get Response is required to be sent immediatly after the Get Status List Packages-Applets (Suite) command as the data returned will not be wrapped in this case.
                                    //Which means that the second byte in response data is not the length of first entrie in response data which will create problem in parsing.
                                    command = CommandBuilder.GetResponseCommand(response.Sw2);
                                    response = TransmitCommand(command, false);
                                    // A null Get Response here ends the scan quietly instead of
                                    // throwing, keeping the links found so far.
                                    if (response == null)
                                        return;
                                }

                                if (response != null && response.Sw1Sw2.Equals("6310"))
                                    allEntriesAreYetToBeFetched = false;
                                else
                                {
                                    if (response != null && !response.Sw1Sw2.Equals("9000"))
                                        throw new VelveNixException("Get Response on Get Status List Packages-Applets (Suite) returns the status " + response);
                                    allEntriesAreYetToBeFetched = true;
                                }

                                if (response != null)
                                {
                                    data = UnWrapResponseData(response.ResponseData);
                                    FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
                                }
                            }
                        }
                        break;
                    case "SCP80":

                        response = TransmitCommand(command, true);

                        if (response != null && response.Sw1Sw2_Equals("6A88"))
                            return;
                        if (response != null && !response.Sw1Sw2_Equals("6310"))
                        {
                            tmpData = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                            response = finalRsp;
                        }
                        // A non-empty PORHelper.linkPackageErrorMessage after the fetch is raised
                        // once through CustomMessageSent and then cleared.
                        if (!string.IsNullOrEmpty(PORHelper.linkPackageErrorMessage))
                        {
                            this.RaiseCustomMessageSent(new GenericEventArgs<string>(PORHelper.linkPackageErrorMessage));
                            PORHelper.linkPackageErrorMessage = string.Empty;
                        }

                        if (response != null && response.Sw1Sw2_Equals("6A88"))
                        {
                            return;
                        }
                        // Unlike the other SCP80 scans, a first status other than 6310, 9000 or
                        // 6A88 does not throw; the fetched data is parsed anyway.
                        allEntriesAreYetToBeFetched = true;
                        if (response != null && response.Sw1Sw2_Equals("6310"))
                            allEntriesAreYetToBeFetched = false;

                        if (CheckIfexpandedIdSelectedDataFormat())
                        {
                            tmpData = CommonUtility.ParseExpandedResponse(tmpData);
                        }
                        FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));

                        // Each round reads the pending page with a Get Response of length 0, adds
                        // a 9000 page, then asks for the next page with P2 01.
                        while (!allEntriesAreYetToBeFetched)
                        {
                            command = CommandBuilder.GetResponseCommand(0);
                            response = TransmitCommand(command, false);
                            if (response == null)
                                throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                            if (response != null)
                            {
                                if (response.Sw1.Equals((byte)0x6C))
                                {
                                    command = CommandBuilder.GetResponseCommand(response.Sw2);
                                    response = TransmitCommand(command, false);
                                }
                            }
                            if (response != null && response.Sw1Sw2_Equals("9000"))
                            {

                                Data = response.ResponseData;
                                try
                                {
                                    if (CheckIfexpandedIdSelectedDataFormat())
                                    {
                                        Data = CommonUtility.ParseExpandedResponse(Data);
                                    }
                                }
                                catch (Exception ex)
                                {

                                    throw new VelveNixException("There are some problem occurred while parsing the Expanded response for Linked PackagesApplets.\n" + ex.Message);
                                }
                                FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(Data, HexStringConverter.HexSeparator.None));
                            }

                            command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x10, 0x01, 0x02, 0x4F, 0x00 });
                            response = TransmitCommand(command, true);
                            if (response == null)
                                throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");
                            if (response != null && response.Sw1Sw2_Equals("6310"))
                            {
                                allEntriesAreYetToBeFetched = false;
                            }
                            else
                            {
                                // Any answer other than a direct 6310 is passed through the SMS
                                // helper, and its inner status decides whether paging goes on.
                                tmpData = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out finalRsp);
                                response = finalRsp;

                                if (response != null && response.Sw1Sw2_Equals("6310"))
                                    allEntriesAreYetToBeFetched = false;
                                else
                                {
                                    // Over SCP80 an unexpected status is only reported as a
                                    // message, and paging ends as on the last page.
                                    if (response != null && !response.Sw1Sw2_Equals("9000"))
                                        this.RaiseCustomMessageSent(new GenericEventArgs<string>("Get Response on Get Status List Packages-Applets (Suite) returns the status " + response));
                                    allEntriesAreYetToBeFetched = true;

                                }
                                Data = tmpData;
                                try
                                {
                                    if (CheckIfexpandedIdSelectedDataFormat())
                                    {
                                        Data = CommonUtility.ParseExpandedResponse(Data);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new VelveNixException("There are some problem occurred while parsing the Expanded response for Linked PackagesApplets.\n" + ex.Message);
                                }
                                FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(Data, HexStringConverter.HexSeparator.None));
                            }
                        }
                        break;
                    case "SCP81":
                        // The SCP81 path pages while the inner status is 6310 and throws on an
                        // answer without SW1 91 or on an inner status other than 6310 or 9000.
                        response = TransmitCommand(command, true);

                        if (response != null && response.Sw1_Equals((byte)0x91))
                        {
                            tmpData = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);
                            if (finalRsp != null && finalRsp.Sw1Sw2.Equals("6310"))
                            {
                                allEntriesAreYetToBeFetched = false;
                                FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));
                                while (!allEntriesAreYetToBeFetched)
                                {
                                    command = new ApduCommand(new byte[] { 0x80, 0xF2, 0x10, 0x01, 0x02, 0x4F, 0x00 });
                                    response = TransmitCommand(command, true);
                                    if (response == null)
                                        throw new VelveNixException("A communications error with the smart card has been detected. Retry the operation.");

                                    if (response != null && response.Sw1_Equals((byte)0x91))
                                    {
                                        tmpData = PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out finalRsp);

                                        if (finalRsp != null && finalRsp.Sw1Sw2.Equals("6310"))
                                        {
                                            allEntriesAreYetToBeFetched = false;
                                        }
                                        else
                                        {
                                            if (finalRsp != null && !finalRsp.Sw1Sw2.Equals("9000"))
                                                throw new VelveNixException("Get Response on Get Status List Packages (Suite) returns the status " + response);
                                            allEntriesAreYetToBeFetched = true;
                                        }
                                        FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));
                                    }
                                    else
                                        throw new VelveNixException("Get Status List Packages-Applets (Suite) returns the status " + response);
                                }
                                break;
                            }
                            if (finalRsp != null && finalRsp.Sw1Sw2_Equals("9000") && !string.IsNullOrEmpty(tmpData))
                                FillLinksPackageToAppletCardItem(ref cardItems, HexStringConverter.ToByteArray(tmpData, HexStringConverter.HexSeparator.None));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the VelveNixException thrown above, is wrapped again
                // keeping only its message. The finally block still resets the PORHelper state.
                throw new VelveNixException(ex.Message);
            }
            finally
            {
                PORHelper.linkPackageErrorMessage = string.Empty;
                PORHelper.isLinkPackage = false;
            }
        }
        /// <summary>
        /// Send the commands to the card.
        /// </summary>
        /// <param name="command">The command to send.</param>
        private ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            // isWrappingRequired is true for every command this class builds and false for each
            // Get Response. The default is false.
            return sessionManager.TransmitCommand(command, isWrappingRequired);
        }
        /// <summary>
        /// Un-Wrap the response data that has received from the command sent.
        /// </summary>
        /// <param name="dataToBeUnWrapped">The Un-Wrap data.</param>
        /// <returns>returns the Un-Wrap data</returns>
        private string UnWrapResponseData(string dataToBeUnWrapped)
        {
            // Used only on SCP02 and SCP03 data. The SCP80 and SCP81 helpers return data that is
            // parsed without it.
            return sessionManager.UnWrapResponseData(dataToBeUnWrapped);
        }
        /// <summary>
        /// Fills the card items.
        /// </summary>
        /// <param name="cardItems">The card items.</param>
        /// <param name="type">Card item's type.</param>
        /// <param name="content">Card item's content.</param>
        private void FillCardItems(ref ObservableCollection<CardItem> cardItems, CardItemType type, byte[] content)
        {
            int index = 0;
            // A null content adds nothing. An empty array adds nothing either, because the loop
            // never starts.
            if (content != null)
            {
                // Entries are read back to back, and each CardItem is built from the bytes at
                // index. The step reads a one-byte AID length, the AID, then two more bytes.
                // Example: 08 A000000151000000 07 00 is 11 bytes, so index moves from 0 to 11.
                while (index < content.Length)
                {
                    CardItem carditem = new CardItem(content, index, type);
                    cardItems.Add(carditem);
                    index += (content[index] + 3);
                }
            }
        }
        /// <summary>
        /// Fills the links package to applet card item.
        /// </summary>
        /// <param name="cardItems">The card items.</param>
        /// <param name="content">Links Pakage to applet card item's content.</param>
        private void FillLinksPackageToAppletCardItem(ref ObservableCollection<CardItem> cardItems, byte[] content)
        {
            int index = 0;
            // Each record is read as a package AID with a one-byte length and two more bytes, then
            // an applet count and that many length-prefixed applet AIDs. The applet list is read
            // only when at least two bytes remain and the second of them is not A0.
            while (index < content.Length)
            {
                byte[] aid = new byte[content[index]];
                if (content.Length - index - 1 >= aid.Length)
                    Array.Copy(content, index + 1, aid, 0, content[index]);

                // Formatted with a space between bytes, because the comparisons below match it
                // directly against CardItem.AID without removing spaces.
                string packageAID = HexStringConverter.FromByteArray(aid, HexStringConverter.HexSeparator.Space);
                index += (content[index] + 3);//fcp template
                if (index + 1 < content.Length && content[index + 1] != 0xA0)
                {
                    // Example: 02 05 A000000001 05 A000000002 gives two applet AIDs. Index moves
                    // past each length byte and its bytes in turn.
                    int appletsCount = content[index++];
                    List<string> appletsAID = new List<string>();
                    for (int i = 0; i < appletsCount; i++)
                    {
                        byte[] buffer = new byte[content[index]];
                        // When an applet AID would run past the end while the link-scan flag is
                        // set, a warning is raised and the rest of this answer is dropped. Without
                        // the flag, the zero-filled buffer is used.
                        if (content.Length - index - 1 >= buffer.Length)
                            Array.Copy(content, index + 1, buffer, 0, content[index]);
                        else if (PORHelper.isLinkPackage)
                        {
                            RaiseCustomMessageSent(new GenericEventArgs<string>(";Linking of some Packages-Applets not possible."));
                            return;
                        }

                        string aidApplet = HexStringConverter.FromByteArray(buffer, HexStringConverter.HexSeparator.Space);
                        // A zero-length applet AID gives an empty string and is not added to the
                        // list.
                        if (!string.IsNullOrEmpty(aidApplet))
                            appletsAID.Add(aidApplet);
                        index += (content[index] + 1);
                    }
                    // Only the first item whose AID equals the package AID is used as the parent.
                    foreach (var carditem in cardItems)
                    {
                        if (carditem.AID == packageAID)
                        {
                            foreach (var item in appletsAID)
                            {
                                foreach (var citem in cardItems)
                                {
                                    if (citem.Type == CardItemType.Applet)
                                    {
                                        // An applet matches when its AID equals the listed one or
                                        // starts with it, so a listed 'A0 00 00 00 01' also links
                                        // 'A0 00 00 00 01 01'. Only the first matching applet in
                                        // the collection gets the parent.
                                        if (citem.AID == item || (citem.AID.Length > item.Length && citem.AID.Substring(0, item.Length) == item))
                                        {
                                            citem.ParentItem = carditem;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
        private void GetFreeMemory(string memoryData)
        {
            // Only the first TLV with tag 82 raises UpdateFreeMemory. Without one nothing is
            // raised, so the 'Undefined' text is never sent.
            string bytesAvailable = "Free Memory : Undefined";
            if (!string.IsNullOrEmpty(memoryData))
            {
                List<string> securityDomainDetail = CommonUtility.SimpleTlv_Parser(memoryData);
                foreach (var item in securityDomainDetail)
                {
                    if (item.Substring(0, 2) == "82")
                    {
                        // Substring(4) skips the tag and the one-byte length. Example: 82021000
                        // gives 'Free Memory : 4096 Bytes'.
                        bytesAvailable = "Free Memory : " + HexStringConverter.HexStringToDecimal(item.Substring(4)) + " Bytes";
                        RaiseUpdateFreeMemory(new GenericEventArgs<string>(bytesAvailable));
                        return;
                    }
                }
            }
        }
        private bool CheckIfexpandedIdSelectedDataFormat()
        {
            // True only for an SCP80 configuration whose CommandDataFormat is Expanded or
            // Expanded_Indefinite. Every other configuration type gives false.
            bool ExpandFormatSelected = false;
            if (configuration is VelveNix.Models.Configurations.SCP80)
            {
                VelveNix.Models.Configurations.SCP80 config = configuration as VelveNix.Models.Configurations.SCP80;
                if (config.CommandDataFormat == CommandDataFormat.Expanded || config.CommandDataFormat == CommandDataFormat.Expanded_Indefinite)
                {
                    ExpandFormatSelected = true;
                }
            }
            return ExpandFormatSelected;
        }
        /// <summary>
        /// To the Get the POR Description based on the Status code.
        /// </summary>
        /// <param name="statusCode">POR response status code.</param>
        /// <returns>returns the POR Description</returns>
        internal static string GetPorResponseStatusDescription(string statusCode)
        {
            // Codes are matched as uppercase two-digit hex. Values such as '0a' or '1' fall
            // through to the reserved text.
            switch (statusCode)
            {
                case "01":
                    return "RC/CC/DS failed";
                case "02":
                    return "CNTR low";
                case "03":
                    return "CNTR high";
                case "04":
                    return "CNTR blocked";
                case "05":
                    return "Ciphering error";
                case "06":
                    return "Unidentified security error";
                case "07":
                    return "insufficient memory to process incoming message";
                case "08":
                    return "Receiving Entity/Application needs more time to process the command packet";
                case "09":
                    return "TAR unknown";
                case "0A":
                    return "insufficient security level";
                case "0B":
                    return "Actual response data to be sent using SMS-SUBMIT";
                case "0C":
                    return "Actual response data to be sent using a ProcessUnstructuredSS-Request invoke component";
                default:
                    return "Response Status Code is Reserved for future use";
            }
        }
        #endregion
        #region "Raise Events"
        /// <summary>
        /// Each raise helper checks for subscribers first, so an event with no handlers is skipped.
        /// </summary>
        private void RaiseApduCommandSent(GenericEventArgs<string> e)
        {
            if (ApduCommandSent != null)
                ApduCommandSent(this, e);
        }
        private void RaiseApduResponseReceived(GenericEventArgs<string> e)
        {
            if (ApduResponseReceived != null)
                ApduResponseReceived(this, e);
        }
        private void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            if (CustomMessageSent != null)
                CustomMessageSent(this, e);
        }

        /// <summary>
        /// Wired in the constructor. Each handler re-raises the session manager's event with this
        /// instance as sender and the same arguments.
        /// </summary>
        private void SessionManager_ApduResponseReceived(object sender, GenericEventArgs<string> e)
        {
            this.RaiseApduResponseReceived(e);
        }

        private void SessionManager_ApduCommandSent(object sender, GenericEventArgs<string> e)
        {
            this.RaiseApduCommandSent(e);
        }

        private void SessionManager_CustomMessageSent(object sender, GenericEventArgs<string> e)
        {
            this.RaiseCustomMessageSent(e);
        }

        /// <summary>
        /// Raised only from GetFreeMemory, at most once per memory-data string.
        /// </summary>
        private void RaiseUpdateFreeMemory(GenericEventArgs<string> e)
        {
            if (UpdateFreeMemory != null)
                UpdateFreeMemory(this, e);
        }
        #endregion


    }
}
