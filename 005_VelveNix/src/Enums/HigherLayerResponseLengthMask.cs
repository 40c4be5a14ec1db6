/*
 * Sets how a higher layer response length limit applies: None is zero, 1 means the length is
 * ignored, and 2 means it must not be exceeded.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum HigherLayerResponseLengthMask
	{
		[Description("None")]
		None = 0x00,
		[Description("Application does not care about Higher Layer Response Length - 00")]
		Application_Not_Care_HigherLayerResponse_Length = 0x01,
		[Description("The Higher Layer Response must not exceed the specified value - FF")]
		HigherLayerResponse_Not_Exceed = 0x02
	}
}
