/*
 * Prints a TLS 1.2 PSK key block and the server-side keys taken from it, then a PRF output over
 * fixed handshake bytes.
 */
namespace Example
{
    using System;
    using TLS;

    public static partial class Program
    {
        /// <summary>
        /// Derives the TLS 1.2 PSK key block for TLS_PSK_WITH_AES_128_CBC_SHA256 (00AE) as SCP81 does.
        /// </summary>
        static void ShowTls()
        {
            Console.WriteLine("== 003 TLS ==");
            var session = new SessionKeyGenerator("TLS_1_2", "00AE", "ServerToClient");
            // The session fields printed below are read only after this call has run.
            string keyBlock = session.Master_Key_Genration(
                "0E0063CCD8667A428CAB526C110BE0D9F48D875010EAF0CA9DBFDE41714AF1A2",
                "5BCC28DA2B0676AF41203901F39751516E116C193242E23DF8073D9026A4748F",
                "000102030405060708090A0B0C0D0E0F");
            Console.WriteLine("Key block:        " + keyBlock);
            Console.WriteLine("Server MAC key:   " + session.serverMac);
            Console.WriteLine("Server write key: " + session.serverWriteKey + ", IV " + session.serverIv);
            // The hex passed to GetPrf is a fixed literal, not bytes taken from a live handshake.
            Console.WriteLine("Finished verify:  " + session.GetPrf("0100002E030100000000000000000200002A03011111111111111111"));
        }
    }
}
