/*
 * Selects SCP02 (0) or SCP03 (1) as the security protocol.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum SecurityProtocol
	{
		[Description("Shows the SCP 02 Protocol")]
		SCP02 = 0,
		[Description("Shows the SCP 03 Protocol")]
		SCP03 = 1
	}
}
