/*
 * Picks Deliver (0) or Submit (1) as the POR response message type.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum PORResponseMessageType
	{
		[Description("Deliver")]
		Deliver = 0x00,
		[Description("Submit")]
		Submit = 0x01
	}
}
