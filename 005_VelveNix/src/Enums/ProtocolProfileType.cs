/*
 * Lists protocol profile type bytes. Each member's value is the byte that its name and Description
 * show. None is zero, Type A and Type B take 0xA0 and 0xA1, the GP-reserved members follow from
 * 0xA2, and the proprietary block runs from 0xB0 to 0xBE.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum ProtocolProfileType
	{
		/// <summary>
		/// None at zero is also what default(ProtocolProfileType) returns, so an unset field reads
		/// as None.
		/// </summary>
		[Description("None")]
		None = 0x00,
		/// <summary>
		/// Type A and Type B are the only named profile types; a cast such as
		/// (ProtocolProfileType)0xA1 gives TypeB.
		/// </summary>
		[Description("Type A")]
		TypeA = 0xA0,
		[Description("Type B")]
		TypeB = 0xA1,
		[Description("Reserved for use by GP - A2")]
		Reserved_GP_A2 = 0xA2,
		[Description("Reserved for use by GP - A3")]
		Reserved_GP_A3 = 0xA3,
		[Description("Reserved for use by GP - A4")]
		Reserved_GP_A4 = 0xA4,
		[Description("Reserved for use by GP - A5")]
		Reserved_GP_A5 = 0xA5,
		[Description("Reserved for use by GP - A6")]
		Reserved_GP_A6 = 0xA6,
		[Description("Reserved for use by GP - A7")]
		Reserved_GP_A7 = 0xA7,
		[Description("Reserved for use by GP - A8")]
		Reserved_GP_A8 = 0xA8,
		[Description("Reserved for use by GP - A9")]
		Reserved_GP_A9 = 0xA9,
		[Description("Reserved for use by GP - AA")]
		Reserved_GP_AA = 0xAA,
		[Description("Reserved for use by GP - AB")]
		Reserved_GP_AB = 0xAB,
		[Description("Reserved for use by GP - AC")]
		Reserved_GP_AC = 0xAC,
		[Description("Reserved for use by GP - AD")]
		Reserved_GP_AD = 0xAD,
		[Description("Reserved for use by GP - AF")]
		Reserved_GP_AF = 0xAF,
		
		
		/// <summary>
		/// The proprietary block has fifteen members, 0xB0 to 0xBE, and each Description repeats
		/// its hex value.
		/// </summary>
		[Description("Reserved for proprietary usage - B0")]
		Reserved_Proprietary_B0 = 0xB0,
		[Description("Reserved for proprietary usage - B1")]
		Reserved_Proprietary_B1 = 0xB1,
		[Description("Reserved for proprietary usage - B2")]
		Reserved_Proprietary_B2 = 0xB2,
		[Description("Reserved for proprietary usage - B3")]
		Reserved_Proprietary_B3 = 0xB3,
		[Description("Reserved for proprietary usage - B4")]
		Reserved_Proprietary_B4 = 0xB4,
		[Description("Reserved for proprietary usage - B5")]
		Reserved_Proprietary_B5 = 0xB5,
		[Description("Reserved for proprietary usage - B6")]
		Reserved_Proprietary_B6 = 0xB6,
		[Description("Reserved for proprietary usage - B7")]
		Reserved_Proprietary_B7 = 0xB7,
		[Description("Reserved for proprietary usage - B8")]
		Reserved_Proprietary_B8 = 0xB8,
		[Description("Reserved for proprietary usage - B9")]
		Reserved_Proprietary_B9 = 0xB9,
		[Description("Reserved for proprietary usage - BA")]
		Reserved_Proprietary_BA = 0xBA,
		[Description("Reserved for proprietary usage - BB")]
		Reserved_Proprietary_BB = 0xBB,
		[Description("Reserved for proprietary usage - BC")]
		Reserved_Proprietary_BC = 0xBC,
		[Description("Reserved for proprietary usage - BD")]
		Reserved_Proprietary_BD = 0xBD,
		[Description("Reserved for proprietary usage - BE")]
		Reserved_Proprietary_BE = 0xBE
		
	}
}
