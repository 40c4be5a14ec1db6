/*
 * Selects SIM (0) or UMTS (1) operation.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum OperationMode
	{
		[Description("SIM")]
		SIM = 0,
		[Description("UMTS")]
		UMTS = 1
	}
}
