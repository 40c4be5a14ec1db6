/*
 * Lists POR request choices. The values are 0, 0x01 and 0x0A, not a dense range from 0 to 2.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum PORStatus
	{
		[Description("No POR")]
		NoPOR = 0x00,
		[Description("POR Required")]
		PORRequired = 0x01,
		[Description("POR Required If Error")]
		PORRequiredIfError = 0x0A

	}
}
