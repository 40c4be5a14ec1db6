/*
 * Stores a value of type T as XML encrypted with Triple DES in CBC mode and reads it back through
 * a decrypting stream. Before each read, RemoveNodesFromXml decrypts the same file. When the root
 * is ArrayOfSCP80, it drops every SCP80 entry whose KIC or KID algorithm mode is DESInCBCMode or
 * DESInECBMode, rebuilds the rest into SCP80 objects keyed by Name, and writes them back through a
 * List<SCP80> instance of this class. ReadFile then deserializes the filtered file. Writing and
 * reading only match when both use the same path and the key and IV held in tplDES.
 */
using VelveNix.Common;
using VelveNix.Common.Controls;
using VelveNix.Exceptions;
using VelveNix.AlgoManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Xml;
using VelveNix.Enums;
using VelveNix.Models.Configurations;
using CipherMode = VelveNix.Enums.CipherMode;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// T must be a type XmlSerializer can handle, because ReadFile and WriteFile both build their
    /// serializer from typeof(T).
    /// </summary>
    public class SerializerDeserializer<T>
    {
        /// <summary>
        /// Path of the encrypted file; its folder also receives the temporary output.xml during
        /// filtering.
        /// </summary>
        private string filePath;
        /// <summary>
        /// One Triple DES provider per instance; the Key and IV set in the constructor feed
        /// LoadFile, CreateFileStream and the TrippleDES.Decrypt call in RemoveNodesFromXml alike.
        /// </summary>
        TripleDESCryptoServiceProvider tplDES = new TripleDESCryptoServiceProvider();
        public SerializerDeserializer(string filePath)
        {
            this.filePath = filePath;
            //Key for decrypting the .scp file
            tplDES.Key = new byte[]{ 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f,
  0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
            // The IV length follows the cipher's block size: 64 bits / 8 gives 8 bytes.
            tplDES.IV = new byte[(tplDES.BlockSize) / 8];
        }

        /// <summary>
        /// Reading and decrypting happen before the try, so a missing file or undecryptable content
        /// throws to the caller; any error after that is caught and ignored, and the original file
        /// is rewritten only if parsing and rebuilding all succeed.
        /// </summary>
        public void RemoveNodesFromXml()
        {
            SecureChannel80DialogViewModel secureChannel80DialogViewModel = new SecureChannel80DialogViewModel();
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // decrypted text.
            doc.XmlResolver = null;
            Dictionary<string, SCP80> configList = new Dictionary<string, SCP80>();
            string decryptedXML = string.Empty;
            string filepath = Path.GetDirectoryName(this.filePath);
            byte[] file = File.ReadAllBytes(this.filePath);
            // The decrypted bytes become dash-separated hex (bytes 3C 41 give "3C-41"), the dashes
            // are stripped ("3C41"), and HexStringConverter.ConvertHexStringToASCII turns the hex
            // back into the text that is parsed.
            decryptedXML = BitConverter.ToString(TrippleDES.Decrypt(tplDES.Key, tplDES.IV, file, System.Security.Cryptography.CipherMode.CBC, PaddingMode.PKCS7));
            decryptedXML = decryptedXML.Replace("-", "");
            decryptedXML = HexStringConverter.ConvertHexStringToASCII(decryptedXML);

            try
            {
                doc.LoadXml(decryptedXML);
                // Only an ArrayOfSCP80 root is filtered; for any other root the file stays as it
                // is and ReadFile deserializes it unchanged.
                if (doc.DocumentElement.Name != "ArrayOfSCP80")
                    return;
                string nnodePath = "/ArrayOfSCP80/SCP80";

                foreach (XmlNode node in doc.SelectNodes(nnodePath))
                {
                    // parent node
                    foreach (XmlNode childNode in node)
                    {
                        // Only the KICAlgoMode and KIDAlgoMode children decide removal; a match on
                        // either one is enough.
                        if (childNode.Name != "KICAlgoMode" && childNode.Name != "KIDAlgoMode")
                        {
                            continue;
                        }

                        if (childNode.InnerText != "DESInCBCMode" && childNode.InnerText != "DESInECBMode")
                        {
                            continue;
                        }
                        // The whole SCP80 entry is removed, and the break stops checking the
                        // children of a node that is no longer in the document.
                        node.ParentNode.RemoveChild(node);
                        filepath = Path.GetDirectoryName(this.filePath);
                        break;
                    }
                }
                // The filtered document goes to a temporary output.xml in the file's folder and is
                // loaded back from there before being rebuilt.
                doc.Save(filepath + @"\output.xml");
                List<SCP80> configurations = new List<SCP80>();
                //read the file
                string xmlString = File.ReadAllText(filepath + @"\output.xml");

                //load XML
                doc.Load(filepath + @"\output.xml");

                //read nodes from xml file
                foreach (XmlNode node in doc.SelectNodes(nnodePath))
                {
                    // Each SCP80 node is rebuilt field by field: child element names are matched
                    // to property names through nameof, and unknown children fall to the default
                    // branch.
                    SCP80 scp80fromxml = new SCP80();

                    foreach (XmlNode childNode in node)
                    {
                        switch (childNode.Name)
                        {
                            case nameof(scp80fromxml.Name):
                                scp80fromxml.Name = childNode.InnerText;
                                break;
                            case nameof(scp80fromxml.CounterMode):
                                // Enum values parse case-insensitively because the third argument
                                // is true. Text that names no member throws, which ends the
                                // rewrite through the outer catch.
                                scp80fromxml.CounterMode = (CounterMode)Enum.Parse(typeof(CounterMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.PORStatus):
                                scp80fromxml.PORStatus = (PORStatus)Enum.Parse(typeof(PORStatus), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.PORSecurity):
                                scp80fromxml.PORSecurity = (PORSecurity)Enum.Parse(typeof(PORSecurity), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.PORResponseMessageTypeDeliver):
                                // Any text other than TRUE, in any letter case, gives false; this
                                // includes an empty element.
                                if (childNode.InnerText.ToUpper() == "TRUE")
                                {
                                    scp80fromxml.PORResponseMessageTypeDeliver = true;
                                }
                                else
                                {
                                    scp80fromxml.PORResponseMessageTypeDeliver = false;
                                }
                                break;
                            case nameof(scp80fromxml.PORResponseMessageType):
                                scp80fromxml.PORResponseMessageType = (PORResponseMessageType)Enum.Parse(typeof(PORResponseMessageType), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.CipherMode):
                                scp80fromxml.CipherMode = (CipherMode)Enum.Parse(typeof(CipherMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KICAlgoMode):
                                scp80fromxml.KICAlgoMode = (KICAlgoMode)Enum.Parse(typeof(KICAlgoMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KICAlgoKeyIndex):
                                scp80fromxml.KICAlgoKeyIndex = (KICkeyIndex)Enum.Parse(typeof(KICkeyIndex), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.IntegrityMode):
                                scp80fromxml.IntegrityMode = (IntegrityMode)Enum.Parse(typeof(IntegrityMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KIDAlgoMode):
                                scp80fromxml.KIDAlgoMode = (KIDAlgoMode)Enum.Parse(typeof(KIDAlgoMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KIDAlgokeyIndex):
                                scp80fromxml.KIDAlgokeyIndex = (KIDkeyIndex)Enum.Parse(typeof(KIDkeyIndex), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.MACLengthMode):
                                scp80fromxml.MACLengthMode = (MACLengthMode)Enum.Parse(typeof(MACLengthMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.CRCMode):
                                scp80fromxml.CRCMode = (CRCMode)Enum.Parse(typeof(CRCMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KeyLengthKIC):
                                scp80fromxml.KeyLengthKIC = (KeyLengthKICMode)Enum.Parse(typeof(KeyLengthKICMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KeyLengthKID):
                                scp80fromxml.KeyLengthKID = (KeyLengthKIDMode)Enum.Parse(typeof(KeyLengthKIDMode), childNode.InnerText, true);
                                break;
                            case nameof(scp80fromxml.KeyKIC):
                                scp80fromxml.KeyKIC = (childNode.InnerText);
                                break;
                            case nameof(scp80fromxml.KeyKID):
                                scp80fromxml.KeyKID = (childNode.InnerText);
                                break;
                            case nameof(scp80fromxml.TAR):
                                scp80fromxml.TAR = (childNode.InnerText);
                                break;
                            case nameof(scp80fromxml.TxtKICLength):
                                // Convert.ToInt32 throws on empty or non-numeric text, which also
                                // abandons the rewrite.
                                scp80fromxml.TxtKICLength = Convert.ToInt32(childNode.InnerText);
                                break;
                            case nameof(scp80fromxml.TxtKIDLength):
                                scp80fromxml.TxtKIDLength = Convert.ToInt32(childNode.InnerText);
                                break;
                            case nameof(scp80fromxml.SPI):
                                scp80fromxml.SPI = childNode.InnerText;
                                break;
                            case nameof(scp80fromxml.KIC):
                                scp80fromxml.KIC = childNode.InnerText;
                                break;
                            case nameof(scp80fromxml.KID):
                                scp80fromxml.KID = childNode.InnerText;
                                break;
                            case nameof(scp80fromxml.CommandDataFormat):
                                scp80fromxml.CommandDataFormat = (CommandDataFormat)Enum.Parse(typeof(CommandDataFormat), childNode.InnerText, true);
                                break;
                            default:
                                break;
                        }
                    }
                    // Dictionary.Add throws on a duplicate or null Name, so such a list is never
                    // written back.
                    configList.Add(scp80fromxml.Name, scp80fromxml);
                }
                List<SCP80> configurationss = configList.Values.ToList();
                if (configurationss != null)
                {
                    // A second instance over the same path re-encrypts the kept entries and
                    // overwrites the original file with them.
                    SerializerDeserializer<List<SCP80>> serializerDeserializer = new SerializerDeserializer<List<SCP80>>(filePath);
                    serializerDeserializer.WriteFile(configurationss);
                }

                File.Delete(filepath + @"\output.xml");
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, including after the delete above; File.Delete does not throw
                // when the file is already gone.
                File.Delete(filepath + @"\output.xml");
            }
        }

        /// <summary>
        /// If the file is absent, returnValue stays null, so a reference T comes back as null.
        /// Exceptions other than FileNotFoundException are rethrown as
        /// SerializeDeserializeException; this includes decryption failures inside
        /// RemoveNodesFromXml.
        /// </summary>
        public T ReadFile()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            bool fileExist = File.Exists(filePath);
            object returnValue = null;
  
            try
            {
                if (fileExist)
                {
                    string wayToUnZippedFiles = string.Empty;
                    // Filtering must finish before the read stream opens, because it may rewrite
                    // this same file.
                    RemoveNodesFromXml();
                    using (Stream stream = LoadFile(filePath))
                    {
                        returnValue = serializer.Deserialize(stream);
                        stream.Close();
                    }
                }
                return (T)returnValue;
            }
            catch (FileNotFoundException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new SerializeDeserializeException();
            }
        }

        /// <summary>
        /// Serializes the configurations straight into the encrypting file stream. Closing that
        /// stream lets CryptoStream flush its final padded block, and any failure is turned into
        /// SerializeDeserializeException.
        /// </summary>
        public void WriteFile(T configurations)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding();
                settings.Indent = true;
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, settings))
                    {
                        Stream stream = CreateFileStream(filePath);
                        serializer.Serialize(stream, configurations);
                        stream.Close();
                    }
                }
            }
            catch (Exception)
            {
                throw new SerializeDeserializeException();
            }
        }
        /// <summary>
        /// The caller owns the returned stream; disposing the CryptoStream also closes the
        /// FileStream beneath it.
        /// </summary>
        private Stream LoadFile(string fileName)
        {
            CryptoStream cs = new CryptoStream(new FileStream(fileName, FileMode.Open, FileAccess.Read), tplDES.CreateDecryptor(), CryptoStreamMode.Read);
            return cs;
        }
        private Stream CreateFileStream(string fileName)
        {
            // The keyset folder under the local application data is made on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            // FileMode.Create truncates any existing file before the encrypted XML is written.
            return (new CryptoStream(new FileStream(fileName, FileMode.Create, FileAccess.Write), tplDES.CreateEncryptor(), CryptoStreamMode.Write));
        }
    }
}
