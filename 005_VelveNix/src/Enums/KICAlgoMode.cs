/*
 * Lists KIC cipher choices, triple DES and AES in CBC mode, numbered 1 to 5. No member is zero, so
 * default(KICAlgoMode) matches none of them.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum KICAlgoMode
	{
		[Description("3 DES in outer CBC mode - 2 keys")]
		TDESInOuterCBCMode2keys = 1,
		[Description("3 DES in outer CBC mode - 3 keys")]
		TDESInOuterCBCMode3Keys = 2,
		[Description("AES in CBC mode - 128 Bit")]
		AESInCBCMode128Bit = 3,
		[Description("AES in CBC mode - 192 Bit")]
		AESInCBCMode192Bit = 4,
		[Description("AES in CBC mode - 256 Bit")]
		AESInCBCMode256Bit = 5
		
	}
}
