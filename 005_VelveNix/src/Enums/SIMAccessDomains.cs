/*
 * Lists SIM access domain choices. Each value is set explicitly rather than in sequence: full
 * access is zero and no access is 0xFF.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum SIMAccessDomains
	{
		[Description("Full Access")]
		FullAccess = 0,						// 000000000
		[Description("No access")]
		NoAccess = 0xFF,           // 011111111
		[Description("Proprietary mechanism")]
		ProprietaryMechanism = 0x80,       // 010000000
		[Description("APDU mechanism")]
		APDUMechanism = 0x01				// 0000000001
	}
}
