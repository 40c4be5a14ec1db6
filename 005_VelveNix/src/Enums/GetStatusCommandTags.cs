/*
 * Names the tags used in get status data. Each enum value is the tag number itself, and each
 * Description says what the tag holds.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum GetStatusCommandTags
	{
		[Description("AID of the current selected item (item can be ISD, SD, package or Applet)")]
		AID = 0x004F,
		/// <summary>
		/// This is the only two-byte tag. Every other member fits in the low byte, including
		/// Tag_None at 0x00FF.
		/// </summary>
		[Description("Life cycle state of current selected item")]
		LifeCycleState = 0x9F70,
		[Description("Privilages")]
		Privilages = 0x00C5,
		[Description("Application executable load file ID")]
		ExecutableLoadID = 0x00C4,
		[Description("Associated security domain")]
		AssociateSecurityDomain = 0x00CC,
		[Description("Executable load file version number (Major and minor version in 2 bytes)")]
		VersionNumber = 0x00CE,
		[Description("Toolkit parameters")]
		ToolkitParamater = 0x00EA,
		[Description("None")]
		Tag_None = 0x00FF
	}
}
