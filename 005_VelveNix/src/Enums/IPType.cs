/*
 * Picks the IP address kind; Blank, at zero, means not required.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum IPType
	{
		[Description("Not Required")]
		Blank = 0x00,
		[Description("Ipv4 address")]
		Ipv4 = 0x15,
		[Description("Ipv6 address")]
		Ipv6 = 0x39
	}
}
