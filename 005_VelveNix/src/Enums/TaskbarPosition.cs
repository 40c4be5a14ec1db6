/*
 * Gives a taskbar edge. Unknown is -1, so Left through Bottom count up as 0 to 3.
 */
namespace VelveNix.Enums
{
	public enum TaskbarPosition
	{
		Unknown = -1,
		Left,
		Top,
		Right,
		Bottom,
	}
}
