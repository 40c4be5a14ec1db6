/*
 * Lists POR security choices. Each ciphering variant is 0x64 plus a plain value, so 0x65 is 0x64 +
 * 0x01 and 0x6E is 0x64 + 0x0A.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum PORSecurity
	{
		[Description("No Security")]
		NoSecurity = 0,                                   // 000000
		[Description("Redundancy Check")]
		RedundancyCheck = 0x01,                                 // 000001
		[Description("Cryptographic Checksum")]
		CryptographicChecksum = 0x0A,                              // 001010
		[Description("Ciphering")]
		Ciphering = 0x64,
		[Description("Redundancy Check + Ciphering")]
		RedundancyCheckWithCiphering = 0x65,
		[Description("Cryptographic Checksum + Ciphering")]
		CryptographicChecksumWithCiphering = 0x6E
	}
}
