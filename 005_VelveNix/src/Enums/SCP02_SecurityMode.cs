/*
 * Lists SCP02 security levels. ENC & MAC, at 0x03, contains the 0x01 bit that MAC alone uses.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum SCP02_SecurityMode
	{
		[Description("None")]
		None = 0,      // 0 00000
		[Description("MAC")]
		MAC = 0x01,    // 0 00001
		[Description("ENC & MAC")]
		CencMac = 0x03       // 0 00011
	}
}
