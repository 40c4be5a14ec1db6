/*
 * Sets how an ATS historical bytes length limit applies: None is zero, 1 ignores the length, and 2
 * asks that it stay under a maximum.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum LV_ATS_Length_Mask
	{
		[Description("None")]
		None = 0x00,
		[Description("Application does not care about ATS historical bytes Length - 00")]
		Application_Not_Care_ATS_Length = 0x01,
		[Description("Application requests that ATS historical bytes does not exceed a maximum - FF")]
		Application_Care_ATS_Maximum = 0x02
	}
}
