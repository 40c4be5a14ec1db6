/*
 * Lists KIC key lengths. The values are the same as KeyLengthKEKMode's, and none equals its byte
 * count.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum KeyLengthKICMode
	{
		[Description("8 Bytes")]
		EightBytes = 0x17,     // 00010111
		[Description("16 Bytes")]
		SixteenBytes = 0x2F,     // 00101111
		[Description("24 Bytes")]
		TwentyFourBytes = 0x47,     // 01000111
		[Description("32 Bytes")]
		ThirtytwoBytes = 0x5F       // 01011111
	}
}
