/*
 * Lists SCP02 mode values. Each value equals the hex text in its Description, such as 0x55 for 55.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum SCP02_SCPMode
	{
		[Description("15")]
		SCP_Mode_15 = 0x15,     // 00 0 1010 1
		[Description("1A")]
		SCP_Mode_1A = 0x1A,     // 00 0 1101 0
		[Description("55")]
		SCP_Mode_55 = 0x55      // 01 0 1010 1		
	}
}
