/*
 * Picks the loader file kind: IJC or CAP, Java files, or class files.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
	public enum LoaderFileType
	{
		[Description("IJC/CAP")]
		IJC_CAP = 0x00,
		[Description("JAVA Files")]
		JAVAFiles = 0x01,
		[Description("Class Files")]
		ClassFiles = 0x02
	}
}
