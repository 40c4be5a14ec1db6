/*
 * Sets how FWI and SFGI limits apply. Each member carries a Description string; None is zero and
 * the four real choices take 1 to 4.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum FWI_SFGI_Mask
	{
		[Description("None")]
		None = 0x00,
		[Description("(00) FWI and SFGI are not influent")]
		FWI_SFGI_Not_Influent = 0x01,
		[Description("(F0)) FWI must not exceed the specified value. SFGI is not influent")]
		FWI_Not_Exceed_SFGI_Not_Influent = 0x02,
		[Description("(FF)) FWI SFGI must not exceed their specified values.")]
		FWI_SFGI_Not_Exceed = 0x03,
		[Description("(0F)) SFGI must not exceed the specified value. FWI is not influent")]
		SFGI_Not_Exceed_FWI_Not_Influent = 0x04
	}
}
