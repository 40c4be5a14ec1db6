/*
 * Sets how the PCD to PICC maximum bit rate applies: None is zero, 1 leaves it free, and 2 forbids
 * exceeding it.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum Type_Byte1
	{
		[Description("None")]
		None = 0x00,
		[Description("The Maximum bit rate in the PCD to PICC direction is not influent - 00")]
		PCD_PICC_Not_Influent = 0x01,
		[Description("The indicated Maximum bit rate in the PCD to PICC direction must not exceed - FF")]
		PCD_PICC_Not_Exceed = 0x02
	}
}
