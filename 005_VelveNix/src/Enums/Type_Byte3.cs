/*
 * Sets whether byte 3 of Data Rate Max must be respected: None is zero, 1 ignores it, and 2 asks
 * that it be respected.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum Type_Byte3
	{
		[Description("None")]
		None = 0x00,
		[Description("Application does not care about this parameter - 00")]
		PCD_PICC_Not_Influent = 0x01,
		[Description("Application requests the value of Byte 3 of Data Rate Max is respected - FF")]
		PCD_PICC_Not_Exceed = 0x02
	}
}
