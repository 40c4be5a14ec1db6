/*
 * Gives the MAC length; each value equals its byte count, 4 or 8.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum MACLengthMode
	{
		[Description("4 Bytes")]
		FourBytes = 4,     // 00000100
		[Description("8 Bytes")]
		EightBytes = 8    // 00001000
	}
}
