/*
 * Lists SCP03 security levels, with no secure messaging at zero. Every nonzero value is odd and so
 * shares the 0x01 bit used by the C-MAC-only member.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum SCP03_SecurityLevel
	{
		[Description("C-DECRYPTION, R-ENCRYPTION, C-MAC, and R-MAC")]
		CDecryption_REncryption_CMac_RMac = 0x21,          // 100001
		[Description("C-DECRYPTION, C-MAC, and R-MAC")]
		CDecryption_CMac_RMac = 0x0D,
		[Description("C-MAC and R-MAC")]
		CMac_RMac = 0x0B,
		[Description("C-DECRYPTION and C-MAC")]
		CDecryption_CMac = 0x03,          // 000011
		[Description("C-MAC")]
		CMac = 0x01,          // 000001
		[Description("No secure messaging expected")]
		NoSecurity = 0     // 000000
	}
}
