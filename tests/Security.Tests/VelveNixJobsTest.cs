/*
 * NUnit tests that drive the program's settings, keyset, loader, session and contactless code and
 * compare the exact hex text or log lines each produces. Tests that need the card set
 * ResourceManager.SelectedReader to the virtual reader; a teardown after each test clears it, and
 * the shared SessionManager.cardIo connection is disposed once after the whole fixture. Private
 * loader steps are reached by reflection: a SessionManager with an SCP80 over-configuration is
 * planted in LoaderExecution's sessionManager field, so INSTALL and LOAD commands are collected in
 * FinalCommand instead of being sent. Tests that write the user's configuration or keyset files
 * keep the prior content and write it back in finally blocks.
 */
namespace Security.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using NUnit.Framework;
    using VelveNix.Common;
    using VelveNix.Contactless.Models;
    using VelveNix.Enums;
    using VelveNix.Exceptions;
    using VelveNix.Loader;
    using VelveNix.Models.Configurations;
    using VelveNix.SessionManager;

    /// <summary>
    /// The jobs of the VelveNix program that run without WPF, through its own classes as it joins
    /// them: settings, keysets, the loader run on the stand-in card (stubs/winscard: reader
    /// "Virtual Reader 0", a loopback card with the ATR 3B80800101), the over-the-air session
    /// start and the contactless parameters of an applet.
    /// </summary>
    [TestFixture]
    public class VelveNixJobsTest
    {
        /// <summary>
        /// Reader name that Run and the OTA session test assign to ResourceManager.SelectedReader
        /// before anything connects.
        /// </summary>
        private const string Reader = "Virtual Reader 0";

        [TearDown]
        public void ForgetTheReader()
        {
            // Clearing the selection after each test keeps one test's reader from carrying over
            // into tests that never set it.
            ResourceManager.SelectedReader = null;
        }

        [OneTimeTearDown]
        public void ReleaseTheReader()
        {
            // The program keeps one reader connection (with its card watch) for the whole run.
            if (SessionManager.cardIo != null)
            {
                // The connection is opened by the first test that reaches the card and then reused
                // by the later ones, so it can only be released here, after all of them.
                SessionManager.cardIo.Dispose();
                // Nulling the field leaves it as the check above expects, so running this teardown
                // a second time does nothing.
                SessionManager.cardIo = null;
            }
        }

        [Test]
        public void SettingsAreWrittenToTheFileAndReadBack()
        {
            // Reads the current values of both keys so the finally block can write them back
            // whether or not an assertion fails.
            var original = new List<Configuration>
            {
                new Configuration("General", "OperationMode", ConfigurationManager.GetConfiguration("General", "OperationMode").Value),
                new Configuration("General", "TP", ConfigurationManager.GetConfiguration("General", "TP").Value),
            };
            try
            {
                // TP is written with spaces so the GetTP check below can show how it is read back.
                ConfigurationManager.SaveConfigurations(new List<Configuration>
                {
                    new Configuration("General", "OperationMode", "SIM"),
                    new Configuration("General", "TP", "FF FF 1F"),
                });

                var file = new XmlDocument();
                file.Load(ResourceManager.ConfigurationFilePath);
                // The XPath picks the Configuration element whose Path and Name children match,
                // then its Value child, which proves the save reached the file on disk.
                Assert.AreEqual("SIM", file.SelectSingleNode("/Configurations/Configuration[Path='General' and Name='OperationMode']/Value").InnerText);
                Assert.AreEqual("FF FF 1F", file.SelectSingleNode("/Configurations/Configuration[Path='General' and Name='TP']/Value").InnerText);
                Assert.IsTrue(ResourceManager.IsSIMMode());
                // GetTP drops the spaces, so the stored "FF FF 1F" comes back as "FFFF1F".
                Assert.AreEqual("FFFF1F", ResourceManager.GetTP());

                // Only keys that the file holds are saved.
                var ex = Assert.Throws<ConfigurationNotFoundException>(() => ConfigurationManager.SaveConfigurations(
                    new List<Configuration> { new Configuration("General", "NoSuchKey", "1") }));
                // The exception names the missing key, which lets a caller report which entry was
                // refused.
                Assert.AreEqual("NoSuchKey", ex.Name);
            }
            finally
            {
                // Writes back the values captured before the try, even when an assertion above
                // throws.
                ConfigurationManager.SaveConfigurations(original);
            }

            // Assumes the mode before the test was not SIM; passing shows the restore in the
            // finally block took effect.
            Assert.IsFalse(ResourceManager.IsSIMMode());
        }

        [Test]
        public void KeysetsAreSavedAndExportedEnciphered()
        {
            // Reading them back builds a SecureChannel80DialogViewModel (SerializerDeserializer.
            // RemoveNodesFromXml), which needs WPF: that half runs on Windows only.
            var scp02 = new SCP02ConfigurationManager();
            // Save and Export are passed as method groups, so one generic helper can check both
            // keyset types.
            AssertKeysetSavedEnciphered(
                "SCP02Configurations.xml",
                new SCP02("OTA SD", "404142434445464748494A4B4C4D4E4F", "505152535455565758595A5B5C5D5E5F", "606162636465666768696A6B6C6D6E6F", SCP02_SCPMode.SCP_Mode_55, SCP02_SecurityMode.CencMac, "20"),
                scp02.Save, scp02.Export);

            var scp03 = new SCP03ConfigurationManager();
            AssertKeysetSavedEnciphered(
                "SCP03Configurations.xml",
                new SCP03("ISD", "404142434445464748494A4B4C4D4E4F", "505152535455565758595A5B5C5D5E5F", "606162636465666768696A6B6C6D6E6F", SCP03_SecurityLevel.CDecryption_CMac_RMac, "30"),
                scp03.Save, scp03.Export);
        }

        [Test]
        public void LoaderRunsItsTreeOnTheCard()
        {
            // The script needs a real path because LoaderItemScript reads its lines from a file.
            string script = Path.GetTempFileName();
            // The trailing backslash continues the CMD onto the next line, which is why the
            // command sent is the joined 80DC010403AABBCC; REM becomes a "# :" log line and INI 01
            // 02 is sent as 80100000020102.
            File.WriteAllLines(script, new[]
            {
                "REM update record",
                "INI 01 02",
                "CMD 80DC0104 03 \\",
                "    AABBCC [AABBCC] (9?00)",
                "RST [3B 80 80 01 01]",
            });
            var root = new LoaderItemRoot();
            root.Items.Add(new LoaderItemReset());
            // The loopback card echoes the command data, so the expected data A0000000871002 and
            // status 9000 both match.
            root.Items.Add(new LoaderItemApdu { ApduCommand = "00A4040007A0000000871002", ExpectedData = "A0000000871002", StatusWord = "9000" });
            // A disabled item is skipped, so 00E4000000 is absent from the commands asserted
            // below.
            root.Items.Add(new LoaderItemApdu { ApduCommand = "00E4000000", IsItemEnabled = false });
            root.Items.Add(new LoaderItemScript { ScriptFileName = script });

            List<string> messages, commands, responses;
            try
            {
                Run(root, out messages, out commands, out responses);
            }
            finally
            {
                // Deleting in finally removes the temporary script even when the run throws.
                File.Delete(script);
            }

            CollectionAssert.AreEqual(new[] { "00A4040007A0000000871002", "80100000020102", "80DC010403AABBCC" }, commands);
            CollectionAssert.AreEqual(new[] { "A00000008710029000", "01029000", "AABBCC9000" }, responses);
            // The run starts with Power On and the ATR and ends with Power Off; the last log line
            // is left out of the comparison and not checked.
            CollectionAssert.AreEqual(
                new[] { "Power On", "ATR : 3B80800101", "Reset", "ATR : 3B80800101", "# : update record", "INI : 0102", "Reset", "ATR : 3B80800101", "Power Off" },
                messages.Take(messages.Count - 1));
        }

        [Test]
        public void AppletInstallCarriesItsContactlessParametersInTheEfBlock()
        {
            var applet = new LoaderItemApplet
            {
                PackageAID = "A0000000871002",
                AppletAID = "A000000087100201",
                InstanceAID = "A000000087100201",
                IsContactlessConfigurations = true,
                ContactlessProtocolParameters = "800181",
                UserInteractionPatameters = "A1074F05A000000003",
                ReaderModeParameters = "860101",
                CumulativeGrantedVolatileMemory = "0100",
            };

            // An applet under a secure channel sends INSTALL through SessionManager.TransmitCommand(command, true),
            // which names WPF's Window (ServiceLocator.ShowError) and so can't run under Mono. Inside an SCP02/SCP03
            // session under SCP80 the same INSTALL is collected in FinalCommand instead: run the applet step there.
            var execution = new LoaderExecution();
            // Plants a session whose over-configuration is SCP80, so ExecuteApplet collects the
            // INSTALL in FinalCommand instead of sending it.
            typeof(LoaderExecution).GetField("sessionManager", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(execution, new SessionManager(string.Empty, new SCP03()) { OverConfiguration = new SCP80() });
            // ExecuteApplet is private, so it is invoked by reflection with the applet as its only
            // argument.
            typeof(LoaderExecution).GetMethod("ExecuteApplet", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(execution, new object[] { applet });

            // INSTALL [for install and make selectable]: the EF block holds the contactless TLVs
            // as they are, followed by the toolkit parameters (CA) of a SIM applet.
            Assert.AreEqual(
                "80E60C00" + "48" + "07A0000000871002" + "08A000000087100201" + "08A000000087100201" + "03000000"
                + "28" + "C900" + "EF24" + "A003800181" + "A109A1074F05A000000003" + "B003860101" + "82020100"
                + "CA09000010010000000000" + "00",
                execution.FinalCommand);
        }

        [Test]
        public void PackageUnderScp80CollectsItsLoadBlocks()
        {
            // As for the applet above: under SCP80 the package's LOAD commands follow its INSTALL
            // [for load] into FinalCommand, the last block marked by P1 80, P2 counting the blocks.
            var execution = new LoaderExecution { FinalCommand = "80E60200" };
            typeof(LoaderExecution).GetField("sessionManager", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(execution, new SessionManager(string.Empty, new SCP02()) { OverConfiguration = new SCP80() });
            // Two blocks: C402 and 0102.
            typeof(LoaderExecution).GetMethod("LoadAllDataBlocks", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(execution, new object[] { new List<byte[]> { new byte[] { 0xC4, 0x02 }, new byte[] { 0x01, 0x02 } } });

            // First block: P1 00, P2 00, Lc 02, data C402; the last block gets P1 80 and P2 01,
            // its index counting from zero.
            Assert.AreEqual("80E60200" + "80E8000002C402" + "80E8800102" + "0102", execution.FinalCommand);
        }

        /// <summary>
        /// The loopback card answers A001 9000: the status matches but the data A000 does not,
        /// which gives the response mismatch.
        /// </summary>
        [TestCase("9000", "A000", "APDU Response Mismatch")]
        [TestCase("6A82", "", "APDU Status Mismatch")]
        public void LoaderStopsOnAnUnexpectedAnswer(string statusWord, string expectedData, string message)
        {
            var root = new LoaderItemRoot();
            root.Items.Add(new LoaderItemApdu { ApduCommand = "00A4040002A001", ExpectedData = expectedData, StatusWord = statusWord });
            root.Items.Add(new LoaderItemApdu { ApduCommand = "00A4040002A002" });

            // Assigned null because a lambda may not run, so the compiler would reject reading
            // them after Assert.Throws; responses is never read, so it needs no value.
            List<string> messages = null, commands = null, responses;
            var ex = Assert.Throws<VelveNixException>(() => Run(root, out messages, out commands, out responses));

            StringAssert.StartsWith(message, ex.Message);
            Assert.Contains(message, messages);
            // Only the first command is sent: the loader stops at the mismatch and never reaches
            // the second APDU.
            CollectionAssert.AreEqual(new[] { "00A4040002A001" }, commands);
        }

        [Test]
        public void OtaSessionStartSendsTheTerminalProfileOfTheSettings()
        {
            // SCP80, SCP81 and CAT_TP sessions start with TERMINAL PROFILE (INS 10) holding General/TP.
            ResourceManager.SelectedReader = Reader;
            // Both sessions are created before either connects, so the second one finds the card
            // already held by the first.
            var session = new SessionManager(string.Empty, new SCP80());
            var commands = new List<string>();
            session.ApduCommandSent += (sender, e) => commands.Add(e.Argument);
            // A second session on the card that the first one holds reports its own traffic too.
            var next = new SessionManager(string.Empty, new SCP80());
            var nextCommands = new List<string>();
            next.ApduCommandSent += (sender, e) => nextCommands.Add(e.Argument);
            try
            {
                Assert.IsNotNull(session.ConnectCard());
                // The loopback card returns the command data CAFE followed by 9000.
                Assert.AreEqual("CAFE9000", session.TransmitCommand(new GALVENIX.IO.SmartCard.DataTypes.ApduCommand("80CA00FE02CAFE")).ToString());
                // The TERMINAL PROFILE goes out before the command that was asked for: Lc 20 is 32
                // bytes, all FF, taken from General/TP.
                CollectionAssert.AreEqual(new[] { "8010000020" + string.Concat(Enumerable.Repeat("FF", 32)), "80CA00FE02CAFE" }, commands);

                Assert.IsNotNull(next.ConnectCard());
                // Whatever the second session sent while connecting must also appear, in order, in
                // the first session's list after its two earlier commands; empty lists on both
                // sides also pass.
                CollectionAssert.AreEqual(commands.Skip(2), nextCommands);
            }
            finally
            {
                // The sessions are disconnected in the reverse of the order they connected.
                next.DisconnectCard();
                session.DisconnectCard();
            }
        }

        [Test]
        public void ContactlessParametersOfAnAppletAreEncoded()
        {
            // GlobalPlatform Amendment C: A2 protocol parameters profiles; A1 group authorization
            // list and A3 CREL list of 4F AIDs, the long length form from 128 bytes on.
            var protocolParameters = new ContactlessItemProtocolParameters();
            protocolParameters.Items.Add(new ContactlessItemProtocolProfiles { ContactlessProtocolParametersProfileType = ProtocolProfileType.TypeA, ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_EMV_80, ContactlessProtocolProfileIdentifierName = "0102" });
            protocolParameters.Items.Add(new ContactlessItemProtocolProfiles { ContactlessProtocolParametersProfileType = ProtocolProfileType.TypeB, ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_81, ContactlessProtocolProfileIdentifierName = "AABB" });
            // This profile, with the odd-length name ABC, does not appear in the expected A2
            // structure below.
            protocolParameters.Items.Add(new ContactlessItemProtocolProfiles { ContactlessProtocolParametersProfileType = ProtocolProfileType.TypeB, ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_82, ContactlessProtocolProfileIdentifierName = "ABC" });
            var userInteraction = new ContactlessItemUserInteractionParameters();
            userInteraction.Items.Add(new ContactlessItemGroupAuthorizationList { Group_Authorization_AID = "A0000000031010" });
            // This 4-byte AID does not appear in the expected A1 list below, which holds only the
            // first AID.
            userInteraction.Items.Add(new ContactlessItemGroupAuthorizationList { Group_Authorization_AID = "A0000000" });
            // Fifteen AIDs of 7 bytes, each as 4F07 plus the AID, make 15×9=135=0x87 bytes, past
            // 127, so the length is written in the long form 81 87.
            for (int i = 0; i < 15; i++)
            {
                userInteraction.Items.Add(new ContactlessItemCRELList { CREL_AID = "A00000000310" + i.ToString("X2") });
            }

            var root = new ContactlessItemRoot();
            root.Items.Add(protocolParameters);
            root.Items.Add(userInteraction);
            var items = new ObservableCollection<object> { root };

            // Type A profiles become A0 and type B become A1; each identifier gives the inner tag
            // (80, 81) followed by the name bytes, so A004 and A104 add up to the 0C of A2.
            Assert.AreEqual("A20C" + "A00480020102" + "A1048102AABB", ContactlessHelper.CalculateProtocolParametersProfileStructure(items));
            Assert.AreEqual("A109" + "4F07A0000000031010", ContactlessHelper.Calculate_Group_Authorization_List(items));
            Assert.AreEqual("A38187" + string.Concat(Enumerable.Range(0, 15).Select(i => "4F07A00000000310" + i.ToString("X2"))), ContactlessHelper.Calculate_CREL_List_Data(items));
            // No policy-restricted items were added, so the result is an empty string rather than
            // a bare A3 tag.
            Assert.AreEqual(string.Empty, ContactlessHelper.Calculate_Policy_Restricted_Applications(items));
        }

        [Test]
        public void LoaderTreeWithEveryItemTypeIsCopied()
        {
            // Copy/paste, the .ldr save and the contactless dialog copy trees with ResourceManager.DeepClone.
            var userInteraction = new ContactlessItemUserInteractionParameters();
            userInteraction.Items.Add(new ContactlessItemGroupAuthorizationList { Group_Authorization_AID = "A0000000031010" });
            userInteraction.Items.Add(new ContactlessItemCRELList { CREL_AID = "A0000000041010" });
            userInteraction.Items.Add(new ContactlessItemPolicyRestrictedApplications { Policy_Restricted_Application_AID = "A0000000051010" });
            var protocolParameters = new ContactlessItemProtocolParameters();
            protocolParameters.Items.Add(new ContactlessItemProtocolProfiles());
            var readerMode = new ContactlessItemReaderModeParameters();
            readerMode.Items.Add(new ContactlessItemProtocolParametersTypeA());
            readerMode.Items.Add(new ContactlessItemProtocolParametersTypeB());
            var contactless = new ContactlessItemRoot();
            contactless.Items.Add(protocolParameters);
            contactless.Items.Add(userInteraction);
            contactless.Items.Add(readerMode);

            var package = new LoaderItemPackage();
            package.Items.Add(new LoaderItemApplet { ContactlessItems = new ObservableCollection<object> { contactless } });
            var scp80 = new LoaderItemCommunicationProtocol { SelectedSCP80Keyset = new SCP80 { Name = "sms" } };
            var security = new LoaderItemSecurityProtocol { ItemParent = scp80, SelectedSCP03Keyset = new SCP03(), SD_AID = "A000000151000000" };
            scp80.Items.Add(security);
            security.Items.Add(package);
            var root = new LoaderItemRoot();
            root.Items.Add(new LoaderItemReset());
            root.Items.Add(new LoaderItemApdu { ApduCommand = "00A4040000" });
            root.Items.Add(new LoaderItemScript { ScriptFileName = "update.txt" });
            root.Items.Add(scp80);
            root.Items.Add(new LoaderItemCommunicationProtocol { SelectedProtocol = CommunicationProtocol.SCP81, SelectedSCP81Keyset = new SCP81 { Name = "https" } });
            root.Items.Add(new LoaderItemCommunicationProtocol { SelectedProtocol = CommunicationProtocol.CAT_TP, SelectedCATTPKeyset = new CATTP { Name = "cat_tp" } });

            // Covers every item type, from the loader tree down into the contactless items nested
            // in an applet.
            var copy = ResourceManager.DeepClone(root);

            var copiedSecurity = (LoaderItemSecurityProtocol)((LoaderItemCommunicationProtocol)copy.Items[3]).Items[0];
            Assert.AreEqual("A000000151000000", copiedSecurity.SD_AID);
            // The copied security item's parent must be the copied protocol item, not the
            // original, so parent links inside the copy stay within it.
            Assert.AreSame(copy.Items[3], copiedSecurity.ItemParent);
            var copiedApplet = (LoaderItemApplet)((LoaderItemPackage)copiedSecurity.Items[0]).Items[0];
            var copiedUserInteraction = (ContactlessItemUserInteractionParameters)((ContactlessItemRoot)copiedApplet.ContactlessItems[0]).Items[1];
            Assert.AreEqual("A0000000041010", ((ContactlessItemCRELList)copiedUserInteraction.Items[1]).CREL_AID);
            Assert.AreEqual("https", ((LoaderItemCommunicationProtocol)copy.Items[4]).SelectedSCP81Keyset.Name);
            Assert.AreEqual("cat_tp", ((LoaderItemCommunicationProtocol)copy.Items[5]).SelectedCATTPKeyset.Name);
        }

        /// <summary>
        /// Runs a loader tree on the stand-in card and collects the log lines, commands and responses.
        /// </summary>
        private static void Run(LoaderItemRoot root, out List<string> messages, out List<string> commands, out List<string> responses)
        {
            ResourceManager.SelectedReader = Reader;
            // Lambdas cannot capture out parameters, so each list is also held in a local that the
            // handlers below use.
            var sent = commands = new List<string>();
            var received = responses = new List<string>();
            var log = messages = new List<string>();
            var execution = new LoaderExecution();
            execution.CustomMessageSent += (sender, e) => log.Add(e.Argument);
            execution.ApduCommandSent += (sender, e) => sent.Add(e.Argument);
            execution.ApduResponseReceived += (sender, e) => received.Add(e.Argument);
            // The tree is wrapped in a one-item collection, the form Execute takes.
            execution.Execute(new ObservableCollection<object> { root });
        }

        /// <summary>
        /// Saves a keyset list and exports one keyset as the program does, checks that both files
        /// are enciphered (whole 3DES blocks, no XML to be seen), then puts back what the user had.
        /// </summary>
        private static void AssertKeysetSavedEnciphered<T>(string fileName, T keyset, Action<List<T>> save, Action<string, T> export)
        {
            // The managers write under the local application data folder, as on Windows.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GALVENIX\TCALoader\Resources\Data\" + fileName;
            // Keeps the user's existing keyset file, if there is one, so the finally block can put
            // it back.
            byte[] userFile = File.Exists(file) ? File.ReadAllBytes(file) : null;
            string exported = Path.GetTempFileName();
            try
            {
                save(new List<T> { keyset });
                export(exported, keyset);

                // The saved list and the exported keyset go through the same checks.
                foreach (byte[] written in new[] { File.ReadAllBytes(file), File.ReadAllBytes(exported) })
                {
                    // Enciphered output comes in whole 8-byte 3DES blocks, so any other length
                    // means the data was not enciphered.
                    Assert.AreEqual(0, written.Length % 8, fileName);
                    // Guards against a nearly empty file, which would pass the other checks
                    // trivially.
                    Assert.Greater(written.Length, 100, fileName);
                    // The keyset type name, such as SCP02, would show up in XML written as plain
                    // text.
                    StringAssert.DoesNotContain(typeof(T).Name, Encoding.UTF8.GetString(written), fileName);
                }
            }
            finally
            {
                File.Delete(exported);
                // With no user file before the test, the written one is deleted rather than left
                // behind.
                if (userFile == null)
                {
                    File.Delete(file);
                }
                else
                {
                    File.WriteAllBytes(file, userFile);
                }
            }
        }
    }
}
