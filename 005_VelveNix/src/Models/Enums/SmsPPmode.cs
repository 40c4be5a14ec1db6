/*
 * Picks Single (0, the default) or Concatenated mode.
 */
namespace VelveNix.Models.Enums
{
	public enum SmsPPmode
	{
		Single,
		Concatenated
	}
}
