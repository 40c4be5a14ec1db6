namespace Example
{
    using System;
    using GALVENIX.IO.SmartCard;
    using GALVENIX.IO.SmartCard.DataTypes;
    using GALVENIX.IO.SmartCard.EnumTypes;

    public static partial class Program
    {
        /// <summary>
        /// Lists the card readers, connects to the first, prints its ATR and sends one APDU (off Windows
        /// the reader is the stand-in of stubs/winscard, whose card echoes the command's data).
        /// </summary>
        static void ShowSmartCard()
        {
            Console.WriteLine("== 004 GALVENIX.IO.SmartCard ==");
            var readers = SmartCardIO.GetReaderList();
            Console.WriteLine("Readers:  " + string.Join(", ", readers));
            using (var cardIo = new SmartCardIO(readers[0], Protocols.Auto))
            {
                cardIo.CardConnected += (sender, e) => Console.WriteLine("ATR:      " + e.Argument);
                cardIo.ApduCommandSent += (sender, e) => Console.WriteLine("Command:  " + e.Argument);
                cardIo.ConnectCard();
                ApduResponse response = cardIo.SendApdu(new ApduCommand("00A4040007A0000000871002"));
                Console.WriteLine("Response: " + response.ResponseData + " SW " + response.Sw1Sw2);
            }
        }
    }
}
