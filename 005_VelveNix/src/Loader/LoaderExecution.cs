/*
 * Runs a tree of loader items against one smart card session. Execute powers the card on,
 * TraverseTreeItems walks the items depth-first in collection order and hands each enabled item to
 * its handler, and the card is closed and disconnected afterwards even when a handler throws.
 * Communication and security protocol items set Configuration, AID and OverConfiguration on the
 * shared SessionManager before their children run, and those settings decide how the APDU, package
 * and applet handlers send commands and read responses. When a security session sits under SCP80,
 * those handlers only append hex commands to FinalCommand, and the traversal later sends that text
 * as one command. Session-manager traffic and progress text are re-raised through this class's
 * three events, and most failures are reported as a message before an exception ends the run.
 */
#region Using Directives

using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.SessionManager;
using VelveNix.ViewModels;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
#endregion

namespace VelveNix.Loader
{
    /// <summary>
    /// Callers subscribe to the three events to receive command and response text and progress
    /// messages. Execute returns nothing, so a run has succeeded when it ends without an exception.
    /// </summary>
    public class LoaderExecution
    {
        #region Variable/Ctor(s)

        private ISmartCardIO cardIo;
        /// <summary>
        /// Exists only for the length of one Execute call: it is created at the start and set to
        /// null in the finally block. Every handler below reads it without a null check, so they
        /// must only run inside Execute.
        /// </summary>
        private SessionManager.SessionManager sessionManager;

        public LoaderExecution()
        {
        }

        #endregion

        #region Event

        /// <summary>
        /// Raised with the text of each command the session manager reports sending, forwarded by
        /// SessionManager_ApduCommandSent.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> ApduCommandSent;

        /// <summary>
        /// Raised with the text of each response the session manager reports receiving, forwarded
        /// by SessionManager_ApduResponseReceived.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> ApduResponseReceived;

        /// <summary>
        /// Carries this class's progress, mismatch and error text, and also the session manager's
        /// own messages, which are passed on with the same argument object.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        #endregion
        
        /// <summary>
        /// Removing the handlers before adding them keeps each one attached only once, even if this
        /// is called twice with true. With false the handlers are only removed, and a null session
        /// manager makes either call do nothing.
        /// </summary>
        private void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                if (sessionManager != null)
                {
                    sessionManager.ApduCommandSent -= new EventHandler<GenericEventArgs<string>>(this.SessionManager_ApduCommandSent);
                    sessionManager.ApduResponseReceived -= new EventHandler<GenericEventArgs<string>>(this.SessionManager_ApduResponseReceived);
                    sessionManager.CustomMessageSent -= new EventHandler<GenericEventArgs<string>>(this.SessionManager_CustomMessageSent);

                    sessionManager.ApduCommandSent += new EventHandler<GenericEventArgs<string>>(this.SessionManager_ApduCommandSent);
                    sessionManager.ApduResponseReceived += new EventHandler<GenericEventArgs<string>>(this.SessionManager_ApduResponseReceived);
                    sessionManager.CustomMessageSent += new EventHandler<GenericEventArgs<string>>(this.SessionManager_CustomMessageSent);
                }
            }
            else
            {
                if (sessionManager != null)
                {
                    sessionManager.ApduCommandSent -= new EventHandler<GenericEventArgs<string>>(this.SessionManager_ApduCommandSent);
                    sessionManager.ApduResponseReceived -= new EventHandler<GenericEventArgs<string>>(this.SessionManager_ApduResponseReceived);
                    sessionManager.CustomMessageSent -= new EventHandler<GenericEventArgs<string>>(this.SessionManager_CustomMessageSent);
                }
            }
        }

        #region Event Methods

        private void RaiseApduCommandSent(GenericEventArgs<string> e)
        {
            // With no subscribers the null-conditional call does nothing, so raising events never
            // fails for want of listeners.
            ApduCommandSent?.Invoke(this, e);
        }

        private void RaiseApduResponseReceived(GenericEventArgs<string> e)
        {
            ApduResponseReceived?.Invoke(this, e);
        }

        private void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            CustomMessageSent?.Invoke(this, e);
        }

        #endregion

        public static bool IsExtandedDataFormat { get; set; } = false;

        /// <summary>
        /// Collects hex command text while an SCP80 outer configuration is set. ExecuteAPDU,
        /// ExecutePackage, ExecuteAppletCommand and LoadAllDataBlocks append to it instead of
        /// transmitting, and the security-protocol case in TraverseTreeItems reads and clears it.
        /// </summary>
        public string m_FinalCommand;

        public string FinalCommand
        {
            get { return m_FinalCommand; }
            set { m_FinalCommand = value; }
        }

        #region method

        /// <summary>
        /// The collection must hold at least one item, because index 0 is read before any check. If
        /// that first item is not an enabled LoaderItemRoot, the method returns without touching
        /// the card. Exceptions from the traversal reach the caller only after the finally block
        /// has cleaned up.
        /// </summary>
        public void Execute(ObservableCollection<object> loaderItems)
        {
            try
            {
                if (!(loaderItems[0] is LoaderItemRoot) || (loaderItems[0] as LoaderItemRoot).IsItemEnabled == false)
                    return;

                // A new session manager is built for each run, and its events are subscribed
                // straight away so that the power-on traffic is already forwarded to this class's
                // listeners.
                sessionManager = new SessionManager.SessionManager(string.Empty, null); SubscribeEvents(true);

                sessionManager.ConnectCard();
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Power On"));
                RaiseCustomMessageSent(new GenericEventArgs<string>($"ATR : {sessionManager.GetATR()}"));

                // The whole collection is walked with a null parent. The root item's own case then
                // recurses with the root as parent, which is what marks its direct APDU and script
                // children as root-level.
                TraverseTreeItems(loaderItems, null);
                // On the normal path the session is closed and the card disconnected here, before
                // the separator line and the second cleanup in the finally block.
                sessionManager.CloseSession();
                sessionManager.DisconnectCard();
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Power Off"));
            }
            finally
            {
                // The finally block repeats close and disconnect so that the card is also released
                // when a handler throws partway through the tree. It then detaches the handlers
                // and drops the session manager so that the next Execute starts from nothing.
                if (sessionManager != null)
                {
                    RaiseCustomMessageSent(new GenericEventArgs<string>($"--------------------------------------------------------------------------------------------------------------------------------------------------------"));
                    sessionManager.CloseSession();
                    sessionManager.DisconnectCard();
                    SubscribeEvents(false);

                    sessionManager = null;
                }
            }
        }

        /// <summary>
        /// Disabled items are skipped with continue, which also skips all of their children. The
        /// parentItem argument only matters for APDU and script items: when it is a LoaderItemRoot
        /// they use the root-level send path in ExecuteAPDU. Items of type None are ignored.
        /// </summary>
        public void TraverseTreeItems(ObservableCollection<object> m_LoaderItems, object parentItem)
        {
            foreach (var item in m_LoaderItems)
            {
                switch (LoaderHelper.GetLoaderItemType(item))
                {
                    case LoaderItemType.Root:
                        if ((item as LoaderItemRoot).IsItemEnabled == false)
                            continue;

                        TraverseTreeItems((item as LoaderItemRoot).Items, item);
                        break;

                    case LoaderItemType.Reset:
                        if ((item as LoaderItemReset).IsItemEnabled == false)
                            continue;

                        ExecuteReset(item);
                        break;

                    case LoaderItemType.APDU:
                        if ((item as LoaderItemApdu).IsItemEnabled == false)
                            continue;

                        // No expected data is passed, so only the item's own ExpectedData, if it
                        // has any, is compared with the response.
                        ExecuteAPDU(item, "", parentItem is LoaderItemRoot ? true : false);
                        break;

                    case LoaderItemType.Script:
                        if ((item as LoaderItemScript).IsItemEnabled == false)
                            continue;

                        ExecuteScript(item, parentItem is LoaderItemRoot ? true : false);
                        break;

                    case LoaderItemType.CommunicationProtocol:
                        if ((item as LoaderItemCommunicationProtocol).IsItemEnabled == false)
                            continue;

                        // The communication session is established before its children run, and it
                        // is closed once all of them have finished, even if they opened security
                        // sessions of their own.
                        ExecuteCommunicationProtocol(item);

                        TraverseTreeItems((item as LoaderItemCommunicationProtocol).Items, item);
                        sessionManager.CloseSession();
                        break;

                    case LoaderItemType.SecurityProtocol:
                        if ((item as LoaderItemSecurityProtocol).IsItemEnabled == false)
                            continue;

                        // ExecuteSecurityProtocol may set OverConfiguration, and while it is set
                        // every APDU, package and applet child only appends its command text to
                        // FinalCommand instead of sending it.
                        ExecuteSecurityProtocol(item);

                        TraverseTreeItems((item as LoaderItemSecurityProtocol).Items, item);

                        // If the security session sits under SCP80, the children only collected
                        // their commands into FinalCommand. The collected text is sent here as one
                        // secured command and then cleared for the next security item. A failed
                        // send stops the run; otherwise the parent's SCP80 session is opened again
                        // for the siblings that follow.
                        if (sessionManager.OverConfiguration != null)
                        {
                            ApduResponse response = sessionManager.TransmitCommand(new ApduCommand(FinalCommand), true);
                            FinalCommand = string.Empty;
                            // A null response, or one outside 9000 and SW1 0x61, 0x9F or 0x91,
                            // stops the run. The exception leaves OverConfiguration still set, but
                            // Execute's finally block discards the session manager in any case.
                            if (response == null || response.Sw1Sw2 != "9000" && response.Sw1 != 97 && response.Sw1 != 0x9F && response.Sw1 != 0x91)
                            {
                                RaiseCustomMessageSent(new GenericEventArgs<string>($"Command not successful, Response: {response}"));
                                throw new VelveNixException($"Command not successful, Response: {response}");
                            }
                            sessionManager.OverConfiguration = null;
                            ExecuteCommunicationProtocol((item as LoaderItemSecurityProtocol).ItemParent);
                        }
                        break;

                    case LoaderItemType.Package:
                        if ((item as LoaderItemPackage).IsItemEnabled == false)
                            continue;

                        // The package is loaded before its children run, so the applet items under
                        // it are installed from a package that is already on the card.
                        ExecutePackage(item);

                        TraverseTreeItems((item as LoaderItemPackage).Items, item);
                        break;

                    case LoaderItemType.Applet:
                        if ((item as LoaderItemApplet).IsItemEnabled == false)
                            continue;

                        ExecuteApplet(item);
                        break;

                    case LoaderItemType.None:
                        break;
                }
            }
        }

        /// <summary>
        /// Resets the card and returns the ATR that the session manager reports. The item argument
        /// is not read, which is why ExecuteScript can pass in a fresh LoaderItemReset.
        /// </summary>
        private string ExecuteReset(object item)
        {
            var LastATR = sessionManager.ResetCard();
            RaiseCustomMessageSent(new GenericEventArgs<string>($"Reset"));
            RaiseCustomMessageSent(new GenericEventArgs<string>($"ATR : {LastATR}"));
            return LastATR;
        }

        /// <summary>
        /// The expected data is the item's ExpectedData when it has one; otherwise the argument,
        /// which carries the bracketed data of a script command.
        /// </summary>
        private void ExecuteAPDU(object item, string expectedResponse = "", bool isRoolLevel = false)
        {
            var apduItem = item as LoaderItemApdu;
            ApduResponse apduResponse = null;
            string decryptHex = string.Empty;

            if (!string.IsNullOrEmpty(apduItem.ExpectedData))
                expectedResponse = apduItem.ExpectedData;
            // Root-level commands use the single-argument TransmitCommand overload. They are never
            // collected into FinalCommand, and no protocol-specific unwrapping is done on their
            // responses.
            if (isRoolLevel == true)
            {
                apduResponse = sessionManager.TransmitCommand(new ApduCommand(apduItem.ApduCommand));
            }
            else
            {
                if (sessionManager.OverConfiguration != null)
                {
                    // Under an SCP80 outer configuration the command is not sent. It is appended
                    // to FinalCommand, like the package and applet commands.
                    FinalCommand += apduItem.ApduCommand;
                    return;
                }

                // Other commands are sent with the extra true argument, and the response is then
                // read according to the type of the current Configuration. decryptHex ends up
                // holding the plain response data that the expected-data check compares against.
                apduResponse = sessionManager.TransmitCommand(new ApduCommand(apduItem.ApduCommand), true);
                // For SCP80, the data is fetched from the SMS deliver or submit exchange, and the
                // response is replaced by the status word PORHelper recorded for the last executed
                // command. The later status checks therefore see the status of the inner command.
                if (sessionManager.Configuration is SCP80)
                {
                    ApduResponse apduResponseSubProcess = null;
                    decryptHex = PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, apduResponse, out apduResponseSubProcess);
                    apduResponse = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
                }

                else if (sessionManager.Configuration is SCP81)
                {
                    // For SCP81 the response is handled the same way through the HTTP response,
                    // but only when one was returned; a null response falls through to the Invalid
                    // APDU check below.
                    if (apduResponse != null)
                    {
                        ApduResponse apduResponseSubProcess = null;
                        decryptHex = PORHelper.FetchedDataFromHttpResponse(sessionManager, apduResponse, out apduResponseSubProcess);
                        apduResponse = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
                    }
                }
                else if (sessionManager.Configuration is CATTP)
                {
                    if (apduResponse != null)
                    {
                        // CATTP responses are not wrapped, so their data is used as it is.
                        decryptHex = apduResponse.ResponseData;
                    }
                }
                else if (sessionManager.Configuration is SCP03)
                {
                    if (apduResponse != null && !string.IsNullOrEmpty(apduResponse.ResponseData))
                    {
                        // SCP03 response data is unwrapped by the session manager, and only when
                        // there is data to unwrap.
                        decryptHex = sessionManager.UnWrapResponseData(apduResponse.ResponseData);
                    }
                }
                else if (sessionManager.Configuration is SCP02)
                {
                    // Characters 2 and 3 of the hex command are the instruction byte. For example,
                    // "00C0000010" yields "C0", and for that instruction the data is not
                    // unwrapped. A command shorter than four characters makes Substring throw.
                    if (apduResponse != null && !string.IsNullOrEmpty(apduResponse.ResponseData) && apduItem.ApduCommand.Substring(2, 2) != "C0")
                    {
                        decryptHex = sessionManager.UnWrapResponseData(apduResponse.ResponseData);
                    }
                }
            }

            // A null response means nothing came back from the root-level send or the SCP81,
            // CATTP, SCP03 or SCP02 paths, and it ends the run with a VelveNixException.
            if (apduResponse == null)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>("Invalid APDU Command"));
                throw new VelveNixException("Invalid APDU Command");
            }

            // Only 9000 and SW1 values 0x61 (97), 0x9F and 0x91 pass this check. For example, 6A82
            // throws InvalidAPDUResponseException, while 6110 passes and is then compared with the
            // item's expected status word.
            if (apduResponse.Sw1Sw2 != "9000" && apduResponse.Sw1 != 97 && apduResponse.Sw1 != 0x9F && apduResponse.Sw1 != 0x91)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Command not successful, Response: {apduResponse}"));
                throw new InvalidAPDUResponseException($"Command not successful, Response: {apduResponse}", apduResponse);
            }

            // The received status word is masked with the expected pattern before comparison, so
            // wildcard positions always match.
            string receivedStatusWord = GetUpdatedStatusWord(apduResponse.Sw1Sw2, apduItem.StatusWord);
            if (!string.IsNullOrEmpty(expectedResponse))
            {
                // Without decrypted data, for example on the root-level path or with no matching
                // configuration, the raw response data is compared instead.
                if (string.IsNullOrEmpty(decryptHex))
                {
                    decryptHex = apduResponse.ResponseData;
                }
                // The comparison is an exact, case-sensitive string match, so "6f01" does not
                // match a received "6F01".
                if (expectedResponse != decryptHex)
                {
                    RaiseCustomMessageSent(new GenericEventArgs<string>("APDU Response Mismatch"));
                    RaiseCustomMessageSent(new GenericEventArgs<string>($"Expected Data: {expectedResponse}"));
                    RaiseCustomMessageSent(new GenericEventArgs<string>($"Received Data:{decryptHex}"));
                    throw new VelveNixException($"APDU Response Mismatch.{Environment.NewLine}Expected: {expectedResponse}{Environment.NewLine}Received: {decryptHex}");
                }
            }

            // The mismatch message prints the unmasked status word, so a pattern such as "61??" is
            // shown next to the real value, for example "6110".
            if (receivedStatusWord != apduItem.StatusWord)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>($"APDU Status Mismatch"));
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Expected: {apduItem.StatusWord}"));
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Received: {apduResponse.Sw1Sw2}"));
                throw new VelveNixException($"APDU Status Mismatch.{Environment.NewLine}Expected: {apduItem.StatusWord}{Environment.NewLine}Received: {apduResponse.Sw1Sw2}");
            }
        }

        /// <summary>
        /// Copies each '?' position of the expected pattern into the actual status word. For
        /// example, actual "6110" with expected "61??" gives "61??", which equals the pattern, and
        /// "????" accepts any four-character status. The expected pattern must be no longer than
        /// the actual word, or the index write throws.
        /// </summary>
        private string GetUpdatedStatusWord(string actualStatusWord, string expectedStatusWord)
        {
            var actualStatusWordchar = actualStatusWord.ToCharArray();
            for (int i = 0; i < expectedStatusWord.Length; i++)
            {
                if (expectedStatusWord[i].Equals('?'))
                {
                    actualStatusWordchar[i] = '?';
                }
            }
            return new string(actualStatusWordchar);
        }

        /// <summary>
        /// Runs a script file line by line. Lines starting with RST, REM, CMD or INI begin a
        /// command. A command continues over the following lines until the next line contains any
        /// of the four keywords. Lines that are neither a command start nor a continuation are
        /// ignored. A missing file throws after both the message and the file name are reported.
        /// </summary>
        private void ExecuteScript(object item, bool isRootLevel = false)
        {
            var script = item as LoaderItemScript;

            if (File.Exists(script.ScriptFileName))
            {
                var lines = File.ReadAllLines(script.ScriptFileName);

                for (int lineCount = 0; lineCount < lines.Length; lineCount++)
                {
                    // Command starts are found with StartsWith on the trimmed line, but the end of
                    // a multi-line command is found with Contains, so a keyword anywhere in the
                    // next line ends the current command.
                    if (lines[lineCount].Trim().StartsWith("RST"))
                    {
                        StringBuilder expectedATR = new StringBuilder();
                        // The lines of the command are gathered, and lineCount is moved to the
                        // last one used so that the outer loop resumes after them.
                        for (int nr = lineCount; nr < lines.Length; nr++)
                        {
                            expectedATR = expectedATR.Append(lines[nr]);
                            if (nr == lines.Length - 1 || lines[nr + 1].Trim().Contains("RST") || lines[nr + 1].Trim().Contains("REM") || lines[nr + 1].Trim().Contains("CMD") || lines[nr + 1].Trim().Contains("INI"))
                            {
                                lineCount = nr;
                                break;
                            }
                        }
                        // The keyword, tabs, brackets, backslashes and spaces are stripped. For
                        // example, "RST [AA BB]" becomes "AABB".
                        expectedATR = expectedATR.Replace("RST", "").Replace("\t", "").Replace("[", "").Replace("\\", "").Replace("]", "").Replace(" ", "");

                        // The card is always reset. An empty expected ATR accepts whatever ATR
                        // comes back; otherwise the two strings must match exactly.
                        var receivedATR = ExecuteReset(new LoaderItemReset());
                        if (!string.IsNullOrEmpty(expectedATR.ToString()) && expectedATR.ToString() != receivedATR)
                        {
                            RaiseCustomMessageSent(new GenericEventArgs<string>("ATR Mismatch"));
                            RaiseCustomMessageSent(new GenericEventArgs<string>($"Expected : {expectedATR}"));
                            RaiseCustomMessageSent(new GenericEventArgs<string>($"Received : {receivedATR}"));
                            throw new VelveNixException($"ATR Mismatch.{Environment.NewLine}Expected: {expectedATR.ToString()}{Environment.NewLine}Received: {receivedATR}");
                        }
                    }
                    else if (lines[lineCount].Trim().StartsWith("REM"))
                    {
                        // The check compares the untrimmed line, so only a line that is exactly
                        // "REM" stays silent. Every "REM" in the text is replaced, so "REM select"
                        // is shown as "# : select".
                        if (lines[lineCount] != "REM")
                            RaiseCustomMessageSent(new GenericEventArgs<string>(lines[lineCount].Replace("REM", "# :")));
                    }
                    else if (lines[lineCount].Trim().StartsWith("CMD"))
                    {
                        StringBuilder apduCommamd = new StringBuilder();
                        var expectedResponse = string.Empty;
                        var expectedResponseStatusWord = string.Empty;
                        var statusword = string.Empty;
                        for (int nr = lineCount; nr < lines.Length; nr++)
                        {
                            apduCommamd = apduCommamd.Append(lines[nr]);
                            if (nr == lines.Length - 1 || lines[nr + 1].Trim().Contains("CMD") || lines[nr + 1].Trim().Contains("RST") || lines[nr + 1].Trim().Contains("REM") || lines[nr + 1].Trim().Contains("INI"))
                            {
                                lineCount = nr;
                                break;
                            }
                        }
                        // Only the keyword, backslashes, tabs and spaces are removed here. The
                        // square brackets and parentheses are kept for the parsing that follows.
                        apduCommamd = apduCommamd.Replace("CMD", "").Replace("\\", "").Replace("\t", "").Replace(" ", "");




                        // The text before "[" is the command, and the text inside the brackets is
                        // the expected data. For example, "CMD 00A40400 023F00 [AB] (9000)"
                        // becomes "00A40400023F00[AB](9000)", which gives the command
                        // "00A40400023F00" in statusword and the expected data "AB".
                        if (apduCommamd.ToString().Contains("[") && apduCommamd.ToString().Contains("]"))
                        {
                            int StartIndex = apduCommamd.ToString().IndexOf("[");
                            int EndIndex = apduCommamd.ToString().IndexOf("]");
                            statusword = apduCommamd.ToString().Substring(0, StartIndex);
                            expectedResponse = apduCommamd.ToString().Substring(StartIndex + 1, EndIndex - StartIndex - 1);

                        }

                        // The text inside the parentheses is the expected status word. When there
                        // was no bracket part, the command is the text before "(". For example,
                        // "0020000100(6300)" gives the command "0020000100".
                        if (apduCommamd.ToString().Contains("(") && apduCommamd.ToString().Contains(")"))
                        {
                            int StartIndex = apduCommamd.ToString().IndexOf("(") + 1;
                            int EndIndex = apduCommamd.ToString().IndexOf(")");
                            expectedResponseStatusWord = apduCommamd.ToString().Substring(StartIndex, EndIndex - StartIndex);
                            if (string.IsNullOrEmpty(statusword))
                                statusword = apduCommamd.ToString().Substring(0, StartIndex - 1);
                        }
                        // With neither brackets nor parentheses, the whole stripped text is the
                        // command, which is then checked only against the "????" status below.
                        if (string.IsNullOrEmpty(statusword))
                        {
                            statusword = apduCommamd.ToString();
                        }


                        // A missing status part becomes "????", which accepts any status word that
                        // passed ExecuteAPDU's general status check. The isRootLevel flag is
                        // passed on, so a script directly under the root sends its commands
                        // through the root-level path.
                        ExecuteAPDU(new LoaderItemApdu()
                        {

                            ApduCommand = statusword,

                            StatusWord = string.IsNullOrEmpty(expectedResponseStatusWord) ? "????" : expectedResponseStatusWord

                        }, string.IsNullOrEmpty(expectedResponse) ? string.Empty : expectedResponse, isRootLevel);
                    }
                    else if (lines[lineCount].Trim().StartsWith("INI"))
                    {
                        // The INI text without spaces or tabs is passed to the session manager's
                        // start-up flow. A VelveNixException is reported together with the command
                        // and rethrown, while other exception types propagate without these
                        // messages.
                        StringBuilder command = new StringBuilder();
                        try
                        {
                            for (int nr = lineCount; nr < lines.Length; nr++)
                            {
                                command = command.Append(lines[nr]);
                                if (nr == lines.Length - 1 || lines[nr + 1].Trim().Contains("INI") || lines[nr + 1].Trim().Contains("RST") || lines[nr + 1].Trim().Contains("REM") || lines[nr + 1].Trim().Contains("CMD"))
                                {
                                    lineCount = nr;
                                    break;
                                }
                            }
                            command = command.Replace("INI", "").Replace("\t", "").Replace(" ", "");
                            RaiseCustomMessageSent(new GenericEventArgs<string>($"INI : {command.ToString()}"));
                            sessionManager.ExecuteStartUpFlow(command.ToString());
                        }
                        catch (VelveNixException cate)
                        {
                            RaiseCustomMessageSent(new GenericEventArgs<string>(cate.Message));
                            RaiseCustomMessageSent(new GenericEventArgs<string>($"INI : {command.ToString()}"));
                            throw;
                        }
                    }
                }
            }
            else
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>("Script File Not Found"));
                RaiseCustomMessageSent(new GenericEventArgs<string>(script.ScriptFileName));
                throw new VelveNixException($"Script File Not Found.{Environment.NewLine}{script.ScriptFileName}");
            }
        }

        /// <summary>
        /// The keyset of the selected protocol is used. AID is cleared because this session
        /// targets no security domain.
        /// </summary>
        private void ExecuteCommunicationProtocol(object item)
        {
            // Any protocol other than SCP80 or SCP81 takes the CATTP keyset.
            var comProtol = item as LoaderItemCommunicationProtocol;

            object configuration;
            if (comProtol.SelectedProtocol == CommunicationProtocol.SCP80)
                configuration = comProtol.SelectedSCP80Keyset;
            else if (comProtol.SelectedProtocol == CommunicationProtocol.SCP81)
                configuration = comProtol.SelectedSCP81Keyset;
            else
                configuration = comProtol.SelectedCATTPKeyset;

            sessionManager.AID = string.Empty;
            sessionManager.Configuration = configuration;

            // This global flag is rewritten every time a communication session opens, and it keeps
            // its value until the next communication item.
            if (comProtol.SelectedProtocol == CommunicationProtocol.SCP81)
                ServiceLocator.IsSCP81ProtocolSelected = true;
            else
                ServiceLocator.IsSCP81ProtocolSelected = false;

            // A failed establishment throws, which ends the whole run through Execute's finally
            // block.
            if (sessionManager.EstablishSession() == false)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Error during session establishment for {(item as LoaderItemCommunicationProtocol).Name}"));
                throw new VelveNixException("Error during session establishment.");
            }
            RaiseCustomMessageSent(new GenericEventArgs<string>($"Session established for {(item as LoaderItemCommunicationProtocol).Name}"));
        }

        private void ExecuteSecurityProtocol(object item)
        {
            // SCP02 takes the SCP02 keyset and any other selection takes the SCP03 keyset. The
            // session targets the security domain named by SD_AID.
            var securityProtocol = item as LoaderItemSecurityProtocol;

            object configuration;
            if (securityProtocol.SelectedProtocol == SecurityProtocol.SCP02)
                configuration = securityProtocol.SelectedSCP02Keyset;
            else
                configuration = securityProtocol.SelectedSCP03Keyset;

            sessionManager.AID = securityProtocol.SD_AID;
            sessionManager.Configuration = configuration;

            // Only a direct SCP80 communication parent sets the outer configuration. Under an
            // SCP81 or CATTP parent, for example, it is cleared, and the children send their
            // commands one at a time.
            if (securityProtocol.ItemParent is LoaderItemCommunicationProtocol && (securityProtocol.ItemParent as LoaderItemCommunicationProtocol).SelectedProtocol == CommunicationProtocol.SCP80)
                sessionManager.OverConfiguration = (securityProtocol.ItemParent as LoaderItemCommunicationProtocol).SelectedSCP80Keyset;
            else
                sessionManager.OverConfiguration = null;

            if (sessionManager.EstablishSession() == false)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Error during session establishment for {(item as LoaderItemSecurityProtocol).Name}"));
                throw new VelveNixException("Error during session establishment.");
            }
            RaiseCustomMessageSent(new GenericEventArgs<string>($"Session established for {(item as LoaderItemSecurityProtocol).Name}"));
        }

        #endregion

        #region Event Handler(s)

        private void SessionManager_ApduCommandSent(object sender, GenericEventArgs<string> e)
        {
            RaiseApduCommandSent(new GenericEventArgs<string>(e.Argument.ToString()));
        }

        private void SessionManager_ApduResponseReceived(object sender, GenericEventArgs<string> e)
        {
            RaiseApduResponseReceived(new GenericEventArgs<string>(e.Argument.ToString()));
        }

        private void SessionManager_CustomMessageSent(object sender, GenericEventArgs<string> e)
        {
            RaiseCustomMessageSent(e);
        }

        #endregion

        #region Package/Applet

        /// <summary>
        /// Returns true when the ZIP reader accepts the file, as it does for CAP files, which are
        /// ZIP archives. Any exception gives false, and ExecutePackage then reads the file as IJC.
        /// </summary>
        private bool IsCAP_Parsed(string fileName)
        {
            ZipFile zipFile = null;
            try
            {
                using (var fs = File.OpenRead(fileName))
                {
                    zipFile = new ZipFile(fs);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Obtains the load file blocks from an IJC or CAP file, from compiled Java sources or from
        /// class files. It then sends INSTALL [for load] followed by the LOAD blocks, or appends
        /// them to FinalCommand under an outer SCP80 configuration.
        /// </summary>
        private void ExecutePackage(object item)
        {
            var package = item as LoaderItemPackage;

            LoaderPackageViewModel loaderPackageViewModel = new LoaderPackageViewModel(package, null);
            List<byte[]> loadDataBlock = null;
            if (package.LoaderFileType == LoaderFileType.IJC_CAP)
            {
                // The file name is resolved against the configured General InputOutputPath. If
                // IJCFileName is an absolute path, Path.Combine returns it unchanged.
                var ijcFileOrFolerPath = Path.GetFullPath(Path.Combine(ConfigurationManager.GetConfiguration("General", "InputOutputPath").Value, package.IJCFileName));

                if (File.Exists(ijcFileOrFolerPath) == true)
                {
                    loadDataBlock = IsCAP_Parsed(ijcFileOrFolerPath) ? loaderPackageViewModel.Read_CAP_File(ijcFileOrFolerPath) : loaderPackageViewModel.Read_IJC_File(ijcFileOrFolerPath);
                }
                else
                {
                    throw new VelveNixException($"File does not exists{Environment.NewLine}{ijcFileOrFolerPath}");
                }

                // A file that cannot be parsed only shows a warning and returns without an
                // exception, so the traversal goes on to the package's applets without anything
                // being loaded.
                if (loadDataBlock == null)
                {
                    ServiceLocator.ShowWarning("Selected IJC/CAP file cannot be parsed.", null);
                    return;
                }
            }
            else if (package.LoaderFileType == LoaderFileType.JAVAFiles)
            {
                // An empty path from compilation or CAP generation also returns silently, with
                // nothing installed.
                var capFilePath = loaderPackageViewModel.CompileCode();
                if (string.IsNullOrEmpty(capFilePath))
                    return;

                if (File.Exists(capFilePath))
                {
                    loadDataBlock = loaderPackageViewModel.Read_CAP_File(capFilePath);
                }
                else
                {
                    throw new VelveNixException($"File does not exists{Environment.NewLine}{capFilePath}");
                }
            }
            else if (package.LoaderFileType == LoaderFileType.ClassFiles)
            {
                var capFilePath = loaderPackageViewModel.GenerateCap();
                if (string.IsNullOrEmpty(capFilePath))
                    return;

                if (File.Exists(capFilePath))
                {
                    loadDataBlock = loaderPackageViewModel.Read_CAP_File(capFilePath);
                }
                else
                {
                    throw new VelveNixException($"File does not exists{Environment.NewLine}{capFilePath}");
                }
            }

            // A package AID that is blank after trimming skips the install and the load, even
            // though the blocks were already read.
            if (!string.IsNullOrEmpty(package.PackageAID.Trim()))
            {
                try
                {
                    // Each field is a one-byte length followed by its value: package AID, security
                    // domain AID (or zero length), two zero-length fields, then the token (or zero
                    // length). For example, a 3-byte package AID with no SD AID and no token gives
                    // 1+3+1+2+1 = 8 bytes of data.
                    string message = HexStringConverter.DecimalToHexString((package.PackageAID.Replace(" ", "").Length) / 2)
                        + package.PackageAID.Replace(" ", "")
                        + (!string.IsNullOrEmpty(package.SecurityDomainAID) ? HexStringConverter.DecimalToHexString(package.SecurityDomainAID.Replace(" ", "").Length / 2) + package.SecurityDomainAID.Replace(" ", "") : "00")
                        + "0000"
                        + (!string.IsNullOrEmpty(package.Token.Replace(" ", "")) ? HexStringConverter.DecimalToHexString((package.Token.Replace(" ", "").Length) / 2) + package.Token.Replace(" ", "") : "00");

                    // The length of the data is placed after the fixed header as the one-byte Lc.
                    ApduCommand apduCommand = new ApduCommand("80E60200" + HexStringConverter.DecimalToHexString((message.Length) / 2) + message);

                    // Without an outer configuration the command is sent, and for SCP80 and SCP81
                    // the status word of the inner command replaces the transport response, as in
                    // ExecuteAPDU.
                    if (sessionManager.OverConfiguration == null)
                    {
                        ApduResponse response = sessionManager.TransmitCommand(apduCommand, true);
                        if (sessionManager.Configuration is SCP80)
                        {
                            ApduResponse apduResponseSubProcess = null;
                            PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out apduResponseSubProcess);
                            response = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
                        }

                        else if (sessionManager.Configuration is SCP81)
                        {
                            ApduResponse apduResponseSubProcess = null;
                            PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out apduResponseSubProcess);
                            response = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
                        }

                        // Any SW1 other than 0x61 (97) or 0x90 (144) fails. SW1 0x62 (98) is
                        // reported as logically deleted and 6985 as already loaded; any other
                        // value, for example 6A80, gives the generic message with the status
                        // appended.
                        if (response != null && response.Sw1 != 97 && response.Sw1 != 144)
                        {
                            if (response.Sw1 == 98)
                            {
                                RaiseCustomMessageSent(new GenericEventArgs<string>("Install for load - Application has been logically deleted"));
                                throw new VelveNixException("Install for load - Application has been logically deleted." + response.Sw1Sw2);
                            }
                            if (response.Sw1Sw2 == "6985")
                            {
                                RaiseCustomMessageSent(new GenericEventArgs<string>("Install for load - File is already loaded"));
                                throw new VelveNixException("Install for load - File is already loaded." + response.Sw1Sw2);
                            }
                            else
                            {
                                RaiseCustomMessageSent(new GenericEventArgs<string>("Install for load - Command not successful"));
                                throw new VelveNixException("Install for load - Command not successful. " + response.Sw1Sw2);
                            }
                        }
                        // The blocks are loaded only after the install for load has succeeded.
                        if (response != null)
                        {
                            if (response.Sw1 == 97 || response.Sw1 == 144)
                            {
                                LoadAllDataBlocks(loadDataBlock);
                            }
                        }
                        if (response == null)
                        {
                            RaiseCustomMessageSent(new GenericEventArgs<string>("Command not successful"));
                            throw new VelveNixException("Command not successful.");
                        }
                    }
                    else
                    {
                        // Under an outer SCP80 configuration, the install command is only appended
                        // to FinalCommand, and LoadAllDataBlocks appends the load blocks after it.
                        FinalCommand += apduCommand.ToString();
                        LoadAllDataBlocks(loadDataBlock);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure is rethrown as a VelveNixException carrying only the message,
                    // so the original exception type is lost.
                    throw new VelveNixException(ex.Message);
                }
            }
        }

        /// <summary>
        /// This builds the contactless TLVs (A0, A1, B0, 82, 83), each with a one-byte length, for
        /// the fields that are set. The caller puts them in the EF block as they are.
        /// </summary>
        private string EFDataForContactLessContactless(object item)
        {
            var applet = item as LoaderItemApplet;
            string EFToSend = "";
            {
                if (!string.IsNullOrEmpty(applet.ContactlessProtocolParameters))
                {
                    EFToSend = EFToSend + "A0" + HexStringConverter.DecimalToHexString((applet.ContactlessProtocolParameters.Replace(" ", "").Length) / 2)
                        + applet.ContactlessProtocolParameters.Replace(" ", "");
                }
                if (!string.IsNullOrEmpty(applet.UserInteractionPatameters))
                {
                    EFToSend = EFToSend + "A1" + HexStringConverter.DecimalToHexString((applet.UserInteractionPatameters.Replace(" ", "").Length) / 2)
                        + applet.UserInteractionPatameters.Replace(" ", "");
                }
                if (!string.IsNullOrEmpty(applet.ReaderModeParameters))
                {
                    EFToSend = EFToSend + "B0" + HexStringConverter.DecimalToHexString((applet.ReaderModeParameters.Replace(" ", "").Length) / 2)
                        + applet.ReaderModeParameters.Replace(" ", "");
                }
                if (!string.IsNullOrEmpty(applet.CumulativeGrantedVolatileMemory))
                {
                    EFToSend = EFToSend + "82" + HexStringConverter.DecimalToHexString((applet.CumulativeGrantedVolatileMemory.Replace(" ", "").Length) / 2)
                        + applet.CumulativeGrantedVolatileMemory.Replace(" ", "");
                }
                if (!string.IsNullOrEmpty(applet.CumulativeGrantedNonVolatileMemory))
                {
                    EFToSend = EFToSend + "83" + HexStringConverter.DecimalToHexString((applet.CumulativeGrantedNonVolatileMemory.Replace(" ", "").Length) / 2)
                        + applet.CumulativeGrantedNonVolatileMemory.Replace(" ", "");
                }
            }
            return EFToSend;
        }

        /// <summary>
        /// The data must already start with its Lc byte, as ExecuteApplet builds it. MakeSelectable
        /// chooses P1 0C; otherwise P1 04 with P2 02 is used.
        /// </summary>
        public void ExecuteAppletCommand(string data, object item)
        {
            var applet = item as LoaderItemApplet;
            string CommandOfApplet = "";
            
            if (applet.MakeSelectable)
                CommandOfApplet= "80E60C00";
            else
                CommandOfApplet = "80E60402";

            // Under an outer SCP80 configuration, the command is appended to FinalCommand and none
            // of the status checks run.
            if (sessionManager.OverConfiguration != null)
            {
                FinalCommand += CommandOfApplet + data;
                return;
            }

            ApduCommand apduCommand = new ApduCommand(CommandOfApplet + data);
            ApduResponse response = sessionManager.TransmitCommand(apduCommand, true);

            if (sessionManager.Configuration is SCP80)
            {
                ApduResponse apduResponseSubProcess = null;
                PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, response, out apduResponseSubProcess);
                response = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
            }
            else if (sessionManager.Configuration is SCP81)
            {
                ApduResponse apduResponseSubProcess = null;
                PORHelper.FetchedDataFromHttpResponse(sessionManager, response, out apduResponseSubProcess);
                response = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
            }
            // Any SW1 other than 0x61 or 0x90 fails here, except 6985, which the next check
            // reports as an applet already installed.
            if (response == null || (response.Sw1 != 97 && response.Sw1 != 144 && response.Sw1Sw2 != "6985"))
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>("Installing of Applet Failed"));
                throw new VelveNixException("Installing of Applet Failed");
            }
            // A 6985 status is treated as an applet that is already installed: the method reports
            // it and returns without throwing, so the traversal continues.
            if (response == null || response.Sw1Sw2 == "6985")
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>("Applet already Installed"));
                return;
            }

            // A status with SW1 0x61 or 0x90 is reported as installed and ends the method.
            if (response != null)
            {
                if (response.Sw1 == 97 || response.Sw1 == 144)
                {
                    RaiseCustomMessageSent(new GenericEventArgs<string>("Applet Installed"));
                    return;
                }
            }
            if (response.Sw1Sw2 != "9000" && response.Sw1 != 97 && response.Sw1 != 0x9F && response.Sw1 != 0x91)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>($"Installing of Applet Failed, Response: {response}"));
                throw new InvalidAPDUResponseException($"Installing of Applet Failed, Response: {response}", response);
            }
        }

        /// <summary>
        /// This prefixes hex data with a BER length. Up to 127 bytes the length is one byte. From
        /// 128 to 255 it is "81" plus one byte. Above 255 it throws. For example, 100 bytes gives "64",
        /// and 200 bytes gives "81C8".
        /// </summary>
        public string DataLenGreaterThan255(string Data)
        {
            // The byte count is half the hex length without spaces, rounded down by integer
            // division, so "ABC" counts as 1 byte.
            int data = (Data.Replace(" ", "").Length) / 2;
            string BufferString = "";
            if (data < 128)
            {
                BufferString = HexStringConverter.DecimalToHexString(data)
                    + Data.Replace(" ", "");
            }
            else if (data >= 128 && data < 256)
            {
                BufferString = "81" + HexStringConverter.DecimalToHexString(data)
                    + Data.Replace(" ", "");
            }
            else if (data > 255)
            {
                BufferString = "";
                throw new VelveNixException("Install command must not exceed 255 bytes ");
            }
            return BufferString;
        }

        /// <summary>
        /// Builds the INSTALL [for install] data: the AIDs and privileges, then an install
        /// parameters block of C9 followed by EF (and, in the non-SIM case, EA), then a zero-length
        /// token. The whole data gets an Lc prefix before ExecuteAppletCommand sends it.
        /// </summary>
        private void ExecuteApplet(object item)
        {
            var applet = item as LoaderItemApplet;
            string Command = "";
            string Package = "";
            string Tag6FValues = "";
            string TagC9 = "";
            string TagEA = "";

            Command = InstallForInstallComand(item);

            //TagC9 Tag C9 Byte 2 application-specific parameters
            if (!string.IsNullOrEmpty(applet.ApplicationSpecificParameters))
            {
                // Application-specific parameters get tag C9 with a one-byte length. When there
                // are none, "C900" still puts an empty C9 in the block.
                TagC9 = TagC9 + "C9" + HexStringConverter.DecimalToHexString(applet.ApplicationSpecificParameters.Replace(" ", "").Length / 2) + applet.ApplicationSpecificParameters.Replace(" ", "");
            }
            else
            {
                TagC9 = TagC9 + "C900";
            }

            //Tag EF
            //Tag6FEF  Volatile Memory Quota C7 
            if (!string.IsNullOrEmpty(applet.VolatileMemory))
            {
                // Tag6FValues is still empty at this point, so the EF content is built in the
                // order C7, C8, D7, D8, with only the quotas that are set.
                Tag6FValues = "C7" + HexStringConverter.DecimalToHexString((applet.VolatileMemory.Replace(" ", "").Length) / 2)
                    + applet.VolatileMemory.Replace(" ", "") + Tag6FValues;
            }

            //Tag6FEF Non - Volatile Memory Quota C8
            if (!string.IsNullOrEmpty(applet.NonVolatileMemory))
            {
                Tag6FValues = Tag6FValues + "C8" + HexStringConverter.DecimalToHexString((applet.NonVolatileMemory.Replace(" ", "").Length) / 2)
                    + applet.NonVolatileMemory.Replace(" ", "");
            }

            //Tag6FEF D7 Volatile Reserved Memory
            if (!string.IsNullOrEmpty(applet.VolatileReservedMemory))
            {
                Tag6FValues = Tag6FValues + "D7" + HexStringConverter.DecimalToHexString((applet.VolatileReservedMemory.Replace(" ", "").Length) / 2)
                    + applet.VolatileReservedMemory.Replace(" ", "");
            }

            //Tag6FEF D8 Non-Volatile Reserved Memory
            if (!string.IsNullOrEmpty(applet.NonVolatileReservedMemory))
            {
                Tag6FValues = Tag6FValues + "D8" + HexStringConverter.DecimalToHexString((applet.NonVolatileReservedMemory.Replace(" ", "").Length) / 2)
                    + applet.NonVolatileReservedMemory.Replace(" ", "");
            }

            // The toolkit fields are concatenated as stored hex with no lengths of their own, so
            // each must already hold exactly the bytes expected at its position.
            Package = Package + applet.PriorityLevel
                + applet.MaxNumberOfTimer + applet.MaxMenuEntryTextLength
                + applet.MaxNumberOfMenuEntries;

            Package = Package + applet.MenuEntriesParameters.Replace(" ", "")
                + applet.MaxLogicalChannel.Replace(" ", "");

            //MSL values true false
            if (applet.IsMSL == true)
            {
                // When IsMSL is set, "0201" plus the MSL value is added; otherwise the single "00"
                // byte is added.
                Package = Package + "0201" + applet.MSL.Replace(" ", "");
            }
            else if (applet.IsMSL == false)
            {
                Package = Package + "00";
            }

            //TAR values
            if (applet.TARValues.Count > 0)
            {
                // The length counts 3 bytes per TAR. For example, two TARs give a length of 6
                // followed by both values, so each entry must be 3 bytes of hex.
                Package = Package + HexStringConverter.DecimalToHexString(3 * (applet.TARValues.Count));
                foreach (string data in applet.TARValues)
                {
                    Package = Package + data;
                }
            }
            else if (applet.TARValues.Count == 0)
            {
                Package = Package + "00";
            }

            string Tag86 = "";

            // In the SIM case the access domain is mapped to its byte: FullAccess 00, NoAccess FF,
            // ProprietaryMechanism 80, and APDUMechanism 01 followed by the access condition. That
            // value is prefixed with its length and put before the toolkit fields, under tag CA.
            // For FullAccess, this gives a 1-byte length, then 00, then the fields.
            if (applet.IsSIM_Selected)
            {
                Tag86 = applet.SelectedAccessDomain.ToString();
                switch (Tag86)
                {
                    case "FullAccess":
                        Tag86 = "00";
                        break;
                    case "NoAccess":
                        Tag86 = "FF";
                        break;
                    case "ProprietaryMechanism":
                        Tag86 = "80";
                        break;
                    case "APDUMechanism":
                        Tag86 = "01" + applet.AccessCondition;
                        break;
                }

                Package = HexStringConverter.DecimalToHexString((Tag86.Replace(" ", "").Length) / 2) + Tag86.Replace(" ", "") + Package.Replace(" ", "");
                Tag86 = "CA";
            }
            else
            {
                // In the non-SIM case the fields plus the service count are wrapped in tag 80. The
                // access application (81) and admin access application (82) values follow, each
                // with a one-byte length, under tag EA.
                Package += applet.MaxNumberOfServices;

                Package = "80" + HexStringConverter.DecimalToHexString((Package.Replace(" ", "").Length) / 2) + Package.Replace(" ", "");
                Package = Package + "81" + HexStringConverter.DecimalToHexString((applet.AccessApplication.Replace(" ", "").Length) / 2)
                + applet.AccessApplication.Replace(" ", "");

                Package = Package + "82" + HexStringConverter.DecimalToHexString((applet.AdminAccessApplication.Replace(" ", "").Length) / 2)
                + applet.AdminAccessApplication.Replace(" ", "");

                Tag86 = "EA";
            }

            // The outer tag, CA or EA, gets a one-byte length computed from the finished inner
            // text.
            Package = Tag86 + HexStringConverter.DecimalToHexString((Package.Replace(" ", "").Length) / 2)
                + Package.Replace(" ", "");

            //Contactless Configurations 
            if (applet.IsContactlessConfigurations == true)
            {
                // The contactless TLVs are placed inside EF, after any memory quota tags.
                Tag6FValues = Tag6FValues + EFDataForContactLessContactless(item);
            }

            // In the SIM case the CA block goes inside EF, giving C9, then EF with quotas,
            // contactless and CA. In the other case EA follows EF as a sibling, giving C9, then
            // EF, then EA.
            if (applet.IsSIM_Selected)
            {
                Tag6FValues = Tag6FValues + Package.Replace(" ", "");
                Tag6FValues = TagC9 + "EF" + DataLenGreaterThan255(Tag6FValues);
            }
            else
            {
                Tag6FValues = "EF" + DataLenGreaterThan255(Tag6FValues) + (Package);
                Tag6FValues = TagC9 + Tag6FValues;
            }
            // The install parameters get a BER length through DataLenGreaterThan255, so more than
            // 255 bytes throws here. The trailing "00" is the zero-length token.
            Command += DataLenGreaterThan255(Tag6FValues) + "00";

            // The Lc prefix counts everything built so far.
            Command = HexStringConverter.DecimalToHexString((Command.Replace(" ", "").Length) / 2)
                + Command.Replace(" ", "");

            ExecuteAppletCommand(Command, item);
        }

        /// <summary>
        /// Returns the length-prefixed package AID, applet AID and instance AID, followed by the
        /// privileges. Any missing AID throws with a prompt, and empty privileges become "0100": a
        /// length of one and a privilege byte of 00.
        /// </summary>
        public string InstallForInstallComand(object item)
        {
            var applet = item as LoaderItemApplet;
            string Command = "";

            if (!string.IsNullOrEmpty(applet.PackageAID))
            {
                Command = Command + HexStringConverter.DecimalToHexString((applet.PackageAID.Replace(" ", "").Length) / 2)
                    + applet.PackageAID.Replace(" ", "");
            }
            else
            {
                throw new VelveNixException("Please Enter Package AID");
            }

            if (!string.IsNullOrEmpty(applet.AppletAID))
            {
                Command = Command + HexStringConverter.DecimalToHexString((applet.AppletAID.Replace(" ", "").Length) / 2)
                    + applet.AppletAID.Replace(" ", "");
            }
            else
            {
                throw new VelveNixException("Please Enter Applet AID");
            }

            if (!string.IsNullOrEmpty(applet.InstanceAID))
            {
                Command = Command + HexStringConverter.DecimalToHexString((applet.InstanceAID.Replace(" ", "").Length) / 2)
                    + applet.InstanceAID.Replace(" ", "");
            }
            else
            {
                throw new VelveNixException("Please Enter Instance AID");
            }

            if (!string.IsNullOrEmpty(applet.ApplicationPrivileges))
            {
                Command = Command + HexStringConverter.DecimalToHexString((applet.ApplicationPrivileges.Replace(" ", "").Length) / 2)
                    + applet.ApplicationPrivileges.Replace(" ", "");
            }
            else
            {
                Command = Command + "0100";
            }
            return Command;
        }
        #endregion Executer

        /// <summary>
        /// Sends each block as a LOAD command, in list order. Under an outer SCP80 configuration
        /// the commands are appended to FinalCommand instead, and the "Package Loaded" message is
        /// left out.
        /// </summary>
        private void LoadAllDataBlocks(List<byte[]> loadDataBlock)
        {
            RaiseCustomMessageSent(new GenericEventArgs<string>("Start Package Loading..."));
            ApduResponse commandResult = null;
            foreach (byte[] data in loadDataBlock)
            {
                // P1 is 0x80 only for the last block and P2 is the block's index. For example,
                // three blocks give P1 00, 00, 80 and P2 0, 1, 2. Convert.ToByte throws an
                // OverflowException for a block longer than 255 bytes, and the P2 cast wraps after
                // block 255.
                ApduCommand loadCommand = new ApduCommand(
                    0x80,
                    0xE8,
                    (byte)(loadDataBlock.Count - loadDataBlock.IndexOf(data) - 1 == 0 ? 0x80 : 0x00),
                    (byte)(loadDataBlock.IndexOf(data)),
                    Convert.ToByte(data.Length), data);

                // Under an outer SCP80 configuration the LOAD command is not sent. It is appended
                // to FinalCommand, like the install command before it.
                if (sessionManager.OverConfiguration != null)
                {
                    FinalCommand += loadCommand.ToString();
                    continue;
                }

                commandResult = sessionManager.TransmitCommand(loadCommand, true);

                if (sessionManager.Configuration is SCP80)
                {
                    ApduResponse apduResponseSubProcess = null;
                    PORHelper.FetchedDataFromSmsDeliverOrSubmit(sessionManager, commandResult, out apduResponseSubProcess);
                    commandResult = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
                }

                else if (sessionManager.Configuration is SCP81)
                {
                    ApduResponse apduResponseSubProcess = null;
                    PORHelper.FetchedDataFromHttpResponse(sessionManager, commandResult, out apduResponseSubProcess);
                    commandResult = new ApduResponse(PORHelper.StatusWord_LastExecutedCommand);
                }

                // Only SW1 0x61 (97) or 0x90 (144) lets loading continue; any other status or a
                // null response stops the run with "Package Loading Fail".
                if (commandResult == null || commandResult.Sw1 != 97 && commandResult.Sw1 != 144)
                {
                    RaiseCustomMessageSent(new GenericEventArgs<string>("Package Loading Fail"));
                    throw new VelveNixException("Package Loading Fail.");
                }

                if (commandResult.Sw1Sw2 != "9000" && commandResult.Sw1 != 97 && commandResult.Sw1 != 0x9F && commandResult.Sw1 != 0x91)
                {
                    RaiseCustomMessageSent(new GenericEventArgs<string>($"Package Loading Fail, Response: {commandResult}"));
                    throw new InvalidAPDUResponseException($"Package Loading Fail, Response: {commandResult}", commandResult);
                }

                // A 50 ms pause follows each block that was actually sent; collected blocks skip
                // it through the continue above.
                System.Threading.Thread.Sleep(50);
            }

            // The completion message appears only when the blocks were really transmitted and
            // checked.
            if (sessionManager.OverConfiguration == null)
                RaiseCustomMessageSent(new GenericEventArgs<string>("Package Loaded"));
        }
    }
}
