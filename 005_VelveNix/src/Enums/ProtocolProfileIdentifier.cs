/*
 * Lists protocol profile identifier bytes. Each member's value is the byte itself, and its name
 * suffix and Description repeat that hex code. None is zero, 0x80 is set aside for EMV, and two
 * blocks of fifteen follow: GP from 0x81 to 0x8F and proprietary from 0x90 to 0x9E.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum ProtocolProfileIdentifier
	{
		/// <summary>
		/// None at zero is also what default(ProtocolProfileIdentifier) returns, so an unset field
		/// reads as None.
		/// </summary>
		[Description("None")]
		None = 0x00,
		/// <summary>
		/// The value matches the name suffix, so (ProtocolProfileIdentifier)0x80 gives
		/// Reserved_EMV_80. Keep the value, name and Description in step when adding members.
		/// </summary>
		[Description("Reserved for use by EMV - 80")]
		Reserved_EMV_80 = 0x80,
		/// <summary>
		/// The GP block starts here and runs one member per value up to 0x8F.
		/// </summary>
		[Description("Reserved for use by GP - 81")]
		Reserved_GP_81 = 0x81,
		[Description("Reserved for use by GP - 82")]
		Reserved_GP_82 = 0x82,
		[Description("Reserved for use by GP - 83")]
		Reserved_GP_83 = 0x83,
		[Description("Reserved for use by GP - 84")]
		Reserved_GP_84 = 0x84,
		[Description("Reserved for use by GP - 85")]
		Reserved_GP_85 = 0x85,
		[Description("Reserved for use by GP - 86")]
		Reserved_GP_86 = 0x86,
		[Description("Reserved for use by GP - 87")]
		Reserved_GP_87 = 0x87,
		[Description("Reserved for use by GP - 88")]
		Reserved_GP_88 = 0x88,
		[Description("Reserved for use by GP - 89")]
		Reserved_GP_89 = 0x89,
		[Description("Reserved for use by GP - 8A")]
		Reserved_GP_8A = 0x8A,
		[Description("Reserved for use by GP - 8B")]
		Reserved_GP_8B = 0x8B,
		[Description("Reserved for use by GP - 8C")]
		Reserved_GP_8C = 0x8C,
		[Description("Reserved for use by GP - 8D")]
		Reserved_GP_8D = 0x8D,
		[Description("Reserved for use by GP - 8E")]
		Reserved_GP_8E = 0x8E,
		[Description("Reserved for use by GP - 8F")]
		Reserved_GP_8F = 0x8F,
		
		
		/// <summary>
		/// The proprietary block starts at 0x90 and ends at 0x9E, the last member of the enum.
		/// </summary>
		[Description("Reserved for proprietary usage - 90")]
		Reserved_Proprietary_90 = 0x90,
		[Description("Reserved for proprietary usage - 91")]
		Reserved_Proprietary_91 = 0x91,
		[Description("Reserved for proprietary usage - 92")]
		Reserved_Proprietary_92 = 0x92,
		[Description("Reserved for proprietary usage - 93")]
		Reserved_Proprietary_93 = 0x93,
		[Description("Reserved for proprietary usage - 94")]
		Reserved_Proprietary_94 = 0x94,
		[Description("Reserved for proprietary usage - 95")]
		Reserved_Proprietary_95 = 0x95,
		[Description("Reserved for proprietary usage - 96")]
		Reserved_Proprietary_96 = 0x96,
		[Description("Reserved for proprietary usage - 97")]
		Reserved_Proprietary_97 = 0x97,
		[Description("Reserved for proprietary usage - 98")]
		Reserved_Proprietary_98 = 0x98,
		[Description("Reserved for proprietary usage - 99")]
		Reserved_Proprietary_99 = 0x99,
		[Description("Reserved for proprietary usage - 9A")]
		Reserved_Proprietary_9A = 0x9A,
		[Description("Reserved for proprietary usage - 9B")]
		Reserved_Proprietary_9B = 0x9B,
		[Description("Reserved for proprietary usage - 9C")]
		Reserved_Proprietary_9C = 0x9C,
		[Description("Reserved for proprietary usage - 9D")]
		Reserved_Proprietary_9D = 0x9D,
		[Description("Reserved for proprietary usage - 9E")]
		Reserved_Proprietary_9E = 0x9E
		
	}
}
