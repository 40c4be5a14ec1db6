/*
 * Sets how the UID length applies: None is zero, 1 ignores the length, and 2 means it matters.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum LV_UID_Length_Mask
	{
		[Description("None")]
		None = 0x00,
		[Description("Application does not care about UID Length - 00")]
		Application_Not_Care_UID_Length = 0x01,
		[Description("Application does care about UID Length - FF")]
		Application_Care_UID_Length = 0x02
	}
}
