/*
 * Enumerates sixteen KIC key index choices. Each Description holds the two-digit hex text, 00
 * through 0F.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum KICkeyIndex
	{
		[Description("00")]
		_0 = 0,        // 0000
		[Description("01")]
		_1 = 1,        // 0001
		/// <summary>
		/// From here on each value is a decimal number whose digits copy the binary pattern in its
		/// trailing comment, so _2 converts to the integer 10, not 2, and _F to 1111.
		/// </summary>
		[Description("02")]
		_2 = 10,       // 0010
		[Description("03")]
		_3 = 11,       // 0011
		[Description("04")]
		_4 = 100,      // 0100
		[Description("05")]
		_5 = 101,      // 0101
		[Description("06")]
		_6 = 110,      // 0110
		[Description("07")]
		_7 = 111,      // 0111

		[Description("08")]
		_8 = 1000,     // 1000
		[Description("09")]
		_9 = 1001,     // 1001
		[Description("0A")]
		_A = 1010,     // 1010
		[Description("0B")]
		_B = 1011,     // 1011
		[Description("0C")]
		_C = 1100,     // 1100
		[Description("0D")]
		_D = 1101,     // 1101
		[Description("0E")]
		_E = 1110,     // 1110
		[Description("0F")]
		_F = 1111,     // 1111
	}
}
