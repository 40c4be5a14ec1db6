/*
 * Builds outgoing TLS application-data records for a pre-shared-key session. The constructor
 * derives session keys through the key generator from the client and server random values held in
 * Utility. It then copies those keys into static fields. SendApplicationData wraps the payload in
 * an HTTP response header and cuts it into pieces. Each piece is framed, MACed, optionally padded
 * and CBC-encrypted, then framed again as a record. The static key and IV fields are shared by
 * every caller: Utility's client-finished check reads clientWriteKey and clientIv from here right
 * after constructing an instance, and current_ServerIv carries the CBC chaining value from one
 * encrypted record to the next.
 */
using System;
using System.Collections.Generic;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;
using System.Text;
using System.Security.Cryptography;
using VelveNix.Common;
using VelveNix.AlgoManager;

namespace VelveNix.SecurityProtocolManager.SCP81SupportedClasses
{
    public class ApplicationData
    {
        /// <summary>
        /// Key generator for this instance, created in the constructor and used for the master key,
        /// the record MAC and the finished and PRF values.
        /// </summary>
        TLS.SessionKeyGenerator jCode;

        /// <summary>
        /// Hex key material copied from the generator by SetSessionKeyValues; because these fields
        /// are static, each new instance overwrites the values that all other code reads.
        /// </summary>
        public static string clientIv = string.Empty;
        public static string clientMac = string.Empty;
        public static string clientWriteKey = string.Empty;
        public static string serverIv = string.Empty;
        public static string serverMac = string.Empty;
        public static string serverWriteKey = string.Empty;
        public static int MAC_KEY_LENGTH = 0;
        /// <summary>
        /// CBC chaining values for the next record in each direction, replaced after each
        /// encryption or decryption by the last ciphertext block (32 hex chars for AES, 16 for
        /// 3DES).
        /// </summary>
        public static string current_ClientIv;
        public static string current_ServerIv;

        Utility Util = new Utility();

        /// <summary>
        /// This constructor is used to initialise all properties for handling application data and applying digital signatures.
        /// </summary>
        /// <param name="CommunicationWay"></param>
        /// <param name="pskTlsKey"></param>
        public ApplicationData(string CommunicationWay, string pskTlsKey)
        {
            // The generator is built from the version and suite already negotiated into Constants,
            // so this must run after the client hello has been validated.
            jCode = new TLS.SessionKeyGenerator(Constants.TlsVersionString, Constants.CipherSuiteHex,CommunicationWay);
            // Both random values must already be set: the client value when client hello is
            // parsed, the server value when PrepareCommands builds server hello.
            jCode.Master_Key_Genration(Utility.clientRandomNo, Utility.serverRandomNo, pskTlsKey);
            // Runs after the master key derivation, since the values it copies come from that
            // step.
            SetSessionKeyValues();
        }


        /// <summary>
        /// This method will prepare Commands after applying digital signatures.
        /// </summary>
        /// <param name="dataToBeTransfer"></param>
        /// <param name="commandType"></param>
        /// <param name="targetApplicationAID"></param>
        /// <returns></returns>
        public string SendApplicationData(string dataToBeTransfer, string commandType, string targetApplicationAID = "")
        {
            string wholeCommandToSend1 = string.Empty;
            string wholeCommandToSend2 = string.Empty;

            // The payload is first wrapped in a hex-encoded 200 OK HTTP response header; record
            // splitting applies to header plus payload.
            string responseMsg = Util.GetHttpHeader("200 OK", dataToBeTransfer,
                                commandType, targetApplicationAID);
            List<string> eachBlock = new List<string>();
            // Cuts the hex string into pieces of 1024 hex characters (512 bytes); when fewer than
            // 1024 remain, Substring throws and the remainder becomes the last piece, e.g. 2500
            // characters give 1024, 1024 and 452.
            while (!responseMsg.Equals(""))
            {
                try
                {
                    eachBlock.Add(responseMsg.Substring(0, 1024));
                    responseMsg = responseMsg.Substring(1024);
                }
                catch (Exception)
                {
                    eachBlock.Add(responseMsg);
                    responseMsg = "";
                }
            }

            StringBuilder finalCommandToSend = new StringBuilder();
            foreach (string block in eachBlock)
            {
                // The piece is framed as an application-data record before applyDigitalSignature,
                // whose result replaces it.
                wholeCommandToSend2 = Util.PrepareCommands(block, "Application Data");
                
                // Apply digital signature to the application data
                wholeCommandToSend2 = jCode.applyDigitalSignature(wholeCommandToSend2);
                //Apply encryption for application data
                string encryptedData = string.Empty;
                // A null or empty algoToBeApply marks a NULL cipher suite (see
                // Utility.SetVariablesAccordingToAppliedAlgo), so the MACed record goes out
                // unencrypted.
                if (!string.IsNullOrEmpty(Constants.algoToBeApply))
                {
                    // Only 008C and 00AE take the AES path with its 16-byte block; every other
                    // suite that reaches here takes the 3DES path.
                    if ((Constants.CipherSuiteHex == "008C") || (Constants.CipherSuiteHex == "00AE"))
                        //TLS_PSK_WITH_AES_128_CBC_SHA, TLS_PSK_WITH_AES_128_CBC_SHA256
                    {
                        // Padding is computed on the MACed record before any explicit IV is
                        // prepended, and encryption runs with PaddingMode.None, so the padded hex
                        // must already be a block multiple.
                        string paddedByte = AES.GetPadding(wholeCommandToSend2);
                        // TLS 1.0 relies on the IV chained from the previous record only; TLS 1.1
                        // and 1.2 prepend one random block of the cipher's block size, which
                        // becomes the explicit IV in CBC.
                        if (Constants.TlsVersionString == "TLS_1_0")
                            wholeCommandToSend2 += paddedByte;
                        else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2") //Build the appdata with IV
                            wholeCommandToSend2 = GetRandomBlock(16) + wholeCommandToSend2 + paddedByte;

                        encryptedData = HexStringConverter.FromByteArray(AES.Encrypt(HexStringConverter.ToByteArray(serverWriteKey, HexStringConverter.HexSeparator.None),
                                                                                        HexStringConverter.ToByteArray(current_ServerIv, HexStringConverter.HexSeparator.None),
                                                                                        HexStringConverter.ToByteArray(wholeCommandToSend2, HexStringConverter.HexSeparator.None),
                                                                                        System.Security.Cryptography.CipherMode.CBC,
                                                                                        System.Security.Cryptography.PaddingMode.None),
                                                                                        HexStringConverter.HexSeparator.None);
                        // The last 16 bytes of ciphertext (32 hex chars) become the IV for the
                        // next record sent.
                        current_ServerIv = encryptedData.Substring(encryptedData.Length - 32);
                    }
                    else  //TLS_PSK_WITH_3DES_EDE_CBC_SHA, 
                    {
                        // Same steps with the 8-byte 3DES block: an 8-byte random block for TLS
                        // 1.1 and 1.2, and the last 16 hex chars kept as the next IV.
                        string paddedByte = TrippleDES.GetPadding(wholeCommandToSend2);
                       
                        if (Constants.TlsVersionString == "TLS_1_0")
                            wholeCommandToSend2 += paddedByte;
                        else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2") //Build the appdata with IV
                            wholeCommandToSend2 = GetRandomBlock(8) + wholeCommandToSend2 + paddedByte;

                        encryptedData = HexStringConverter.FromByteArray(TrippleDES.Encrypt(HexStringConverter.ToByteArray(serverWriteKey, HexStringConverter.HexSeparator.None),
                                                                                            HexStringConverter.ToByteArray(current_ServerIv, HexStringConverter.HexSeparator.None),
                                                                                            HexStringConverter.ToByteArray(wholeCommandToSend2, HexStringConverter.HexSeparator.None),
                                                                                            System.Security.Cryptography.CipherMode.CBC,
                                                                                            System.Security.Cryptography.PaddingMode.None),
                                                                                            HexStringConverter.HexSeparator.None);
                        current_ServerIv = encryptedData.Substring(encryptedData.Length - 16);
                    }
                    wholeCommandToSend2 = encryptedData;
                }


                // Frames the ciphertext, or the unencrypted MACed record, as the record actually
                // sent; all records are concatenated into one hex string.
                wholeCommandToSend2 = Util.PrepareCommands(wholeCommandToSend2, "Application Data");
                finalCommandToSend.Append(wholeCommandToSend2);
            }
            return finalCommandToSend.ToString();
        }

        /// <summary>
        /// Pass-through to the generator; Utility calls it with the concatenated handshake messages
        /// and the expected finished-record prefix.
        /// </summary>
        public string GetFinshedMsg(string handshakeMsg, string startingData)
        {
           return jCode.GetFinshedMsg(handshakeMsg, startingData);
        }

        public string GetPrf(string handshakeMsg)
        {
            return jCode.GetPrf(handshakeMsg);
        }

        public string ApplyDigitalSignature(string dataToBeEncrypt)
        {
           return jCode.applyDigitalSignature(dataToBeEncrypt);
        }

        /// <summary>
        /// Publishes the derived keys through the static fields that Utility reads during finished
        /// verification.
        /// </summary>
        private void SetSessionKeyValues()
        {
            clientIv = jCode.cLientIv;
            clientMac = jCode.clientMAC;
            clientWriteKey = jCode.clientWriteKey;
            serverIv = jCode.serverIv;
            serverMac = jCode.serverMac;
            serverWriteKey = jCode.serverWriteKey;
            MAC_KEY_LENGTH = jCode.MAC_KEY_LENGTH;
        }

        /// <summary>
        /// Returns length bytes from the cryptographic RNG as hex, 2 × length characters, e.g. 16
        /// bytes give 32 characters; used as the explicit IV block.
        /// </summary>
        private static string GetRandomBlock(int length)
        {
            byte[] block = new byte[length];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(block);
            }
            return HexStringConverter.FromByteArray(block, HexStringConverter.HexSeparator.None);
        }


    }
}
