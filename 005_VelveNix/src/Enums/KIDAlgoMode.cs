/*
 * Lists KID choices, triple DES and AES in CMAC mode, numbered 1 to 5. No member is zero, so
 * default(KIDAlgoMode) matches none of them.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum KIDAlgoMode
	{
		[Description("3 DES in outer CBC mode - 2 keys")]
		TDESInOuterCBCMode2keys = 1,
		[Description("3 DES in outer CBC mode - 3 keys")]
		TDESInOuterCBCMode3keys = 2,
		[Description("AES in CMAC mode - 128 Bit")]
		AESInCMACMode128Bit = 3,
		[Description("AES in CMAC mode - 192 Bit")]
		AESInCMACMode192Bit = 4,
		[Description("AES in CMAC mode - 256 Bit")]
		AESInCMACMode256Bit = 5
	}
}
