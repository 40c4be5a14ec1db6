/*
 * Tests the service-tag XML writers by calling their static SaveAsXml methods on a ServiceTag root
 * in a fresh document, then comparing the root's XML. The writers get given values, null and empty
 * arrays. For the application snapshot, the test saves a small executable whose Main only calls
 * TakeSnapshot, then runs it in a new AppDomain so that it is the entry assembly there. The XML
 * comes back as a string through that domain's data slot "Snapshot". TakeSnapshot must stay public
 * and static, because the emitted IL looks it up by name with GetMethod.
 */
namespace Security.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Xml;
    using CoreBaseUtility.ServiceTagControl.Classes;
    using CoreBaseUtility.ServiceTagControl.Classes.Facade;
    using NUnit.Framework;

    /// <summary>
    /// 001 CoreBaseUtility: the service-tag XML and the dialog option sets. The WPF log and
    /// service-tag controls, WMI, the registry and user32 run on Windows only.
    /// </summary>
    [TestFixture]
    public class CoreBaseUtilityTest
    {
        /// <summary>
        /// Each call builds its own XmlDocument, so the tests never share nodes. The writers get
        /// the document to create their elements and append them under this root.
        /// </summary>
        private static XmlElement NewRoot()
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("ServiceTag");
            document.AppendChild(root);
            return root;
        }

        [Test]
        public void SaveAsXmlWritesEachPartForGivenValues()
        {
            XmlElement root = NewRoot();
            XmlDocument document = root.OwnerDocument;
            // The expected text joins these DateTimes with string concatenation, which uses the
            // current culture's default format. The assertion therefore holds under any culture,
            // as long as the writer formats the same way.
            var notBefore = new DateTime(2020, 1, 2, 3, 4, 5);
            var notAfter = new DateTime(2030, 6, 7, 8, 9, 10);
            ModuleInformation.SaveAsXml(new ModuleInformation("EncryptionDecryption", "1.2.3.4"), root, document);
            LicenseInformation.SaveAsXml(new LicenseInformation("CN=User", "CN=Issuer", notBefore, notAfter), root, document);
            // The expected XML holds only the name and device id of each reader. The third
            // constructor argument is not written.
            CardReaderInformation.SaveAsXml(
                new ICardReader[]
                    {
                        new CardReaderInformation("Reader A", @"USB\VID_1", @"Reader A , USB\VID_1"),
                        new CardReaderInformation("Reader B", @"USB\VID_2", @"Reader B , USB\VID_2")
                    },
                root,
                document);
            DongleHardwareInformation.SaveAsXml(
                new IDongleInformation[] { new DongleHardwareInformation("Key", @"USB\VID_3", @"Key , USB\VID_3") }, root, document);

            // The comparison is on the exact string, so element order must follow the call order.
            // Attribute order also matters: License lists NotAfter before NotBefore, though the
            // constructor takes notBefore first.
            Assert.AreEqual(
                "<ServiceTag><Module Name=\"EncryptionDecryption\" Version=\"1.2.3.4\" />"
                + "<License Subject=\"CN=User\" Issuer=\"CN=Issuer\" NotAfter=\"" + notAfter + "\" NotBefore=\"" + notBefore + "\" />"
                + "<CardReaderInformation><CardReader CardReaderName=\"Reader A\" CardReaderDeviceId=\"USB\\VID_1\" />"
                + "<CardReader CardReaderName=\"Reader B\" CardReaderDeviceId=\"USB\\VID_2\" /></CardReaderInformation>"
                + "<DongleInformation><Dongle DongleName=\"Key\" DongleDeviceId=\"USB\\VID_3\" /></DongleInformation></ServiceTag>",
                root.OuterXml);
        }

        [Test]
        public void SaveAsXmlKeepsEverySectionWhenNothingIsKnown()
        {
            XmlElement root = NewRoot();
            XmlDocument document = root.OwnerDocument;
            // The casts choose which of the two SaveAsXml overloads runs for the null.
            ApplicationInformation.SaveAsXml((IApplicationInformation)null, root, document);
            ApplicationInformation.SaveAsXml((IEnumerable<IApplicationInformation>)null, root, document);
            ComputerHardwareInformation.SaveAsXml(null, root, document);
            CardReaderInformation.SaveAsXml(new ICardReader[0], root, document);
            DongleHardwareInformation.SaveAsXml(new IDongleInformation[0], root, document);

            // Every section is still written as an empty element. Following the call order, the
            // single null gives Application, the null collection gives AdditionalReferences and
            // ApplicationInformations, and null hardware gives ComputerHardware.
            Assert.AreEqual(
                "<ServiceTag><Application /><AdditionalReferences /><ApplicationInformations /><ComputerHardware />"
                + "<CardReaderInformation /><DongleInformation /></ServiceTag>",
                root.OuterXml);
        }

        /// <summary>
        /// The snapshot reads the entry assembly, which the test runner's domain lacks: a small
        /// saved program "Snapshot" 1.2.3.4 runs <see cref="TakeSnapshot"/> in a domain of its own.
        /// </summary>
        [Test]
        public void ApplicationSnapshotListsTheEntryAssemblyItsReferencesAndTheStartFolder()
        {
            // A folder with a new GUID name, so runs never clash. It is deleted with its contents
            // once the result is read.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var name = new AssemblyName("Snapshot") { Version = new Version(1, 2, 3, 4) };
            // Save access lets the dynamic assembly be written to disk, so another domain can load
            // it as an executable.
            AssemblyBuilder program = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            TypeBuilder type = program.DefineDynamicModule("Snapshot", "Snapshot.exe").DefineType("Snapshot");
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static);
            // Main is a call to TakeSnapshot followed by a return. The new domain must therefore
            // be able to load Security.Tests to run it.
            main.GetILGenerator().Emit(OpCodes.Call, typeof(CoreBaseUtilityTest).GetMethod("TakeSnapshot"));
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            // The entry point is set after the type is created. Save writes Snapshot.exe into the
            // folder given to DefineDynamicAssembly.
            program.SetEntryPoint(main);
            program.Save("Snapshot.exe");

            // The runner's own setup is reused, so the new domain resolves Security.Tests and its
            // references from the same base folder.
            AppDomain domain = AppDomain.CreateDomain("Snapshot", null, AppDomain.CurrentDomain.SetupInformation);
            domain.ExecuteAssembly(Path.Combine(folder, "Snapshot.exe"));
            XmlElement root = NewRoot();
            // Only a string crosses the domains. It is placed under a fresh root so the XPath
            // queries below start from its children.
            root.InnerXml = (string)domain.GetData("Snapshot");
            // The domain is unloaded before the folder is deleted, because the loaded Snapshot.exe
            // would otherwise still be held.
            AppDomain.Unload(domain);
            Directory.Delete(folder, true);

            var application = (XmlElement)root.SelectSingleNode("ApplicationInformations/Application");
            Assert.AreEqual("Snapshot", application.GetAttribute("Name"));
            Assert.AreEqual("1.2.3.4", application.GetAttribute("Version"));
            // Security.Tests must be among the entry assembly's references, since the Snapshot
            // program calls into it.
            List<string> modules = application.SelectNodes("Module").Cast<XmlElement>().Select(e => e.GetAttribute("Name")).ToList();
            CollectionAssert.Contains(modules, "Security.Tests");
            List<string> additional = root.SelectNodes("ApplicationInformations/AdditionalReferences/Module").Cast<XmlElement>()
                .Select(e => e.GetAttribute("Name")).ToList();
            // Additional references may hold no duplicates and nothing already listed under the
            // application.
            CollectionAssert.AllItemsAreUnique(additional);
            CollectionAssert.IsEmpty(additional.Intersect(modules));
        }

        /// <summary>
        /// The saved program's body: the snapshot as XML, handed back through the domain's data.
        /// </summary>
        public static void TakeSnapshot()
        {
            // This runs inside the Snapshot domain. The XML element belongs to a document of this
            // domain, so only its InnerXml is handed back.
            XmlElement root = NewRoot();
            ApplicationInformation.SaveAsXml(new IApplicationInformation[] { new ApplicationInformation() }, root, root.OwnerDocument);
            AppDomain.CurrentDomain.SetData("Snapshot", root.InnerXml);
        }
    }
}
