/*
 * Sets the integrity choice. The values 0, 0x01 and 0x0A are the same ones PORSecurity gives its
 * first three members.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum IntegrityMode
	{
		[Description("No Security")]
		NoSecurity = 0,                      // 00000
		[Description("Redundancy Check")]
		RedundancyCheck = 0x01,                    // 00001
		[Description("Cryptographic Checksum")]
		CryptographicChecksum = 0x0A                 // 01010
	}
}
