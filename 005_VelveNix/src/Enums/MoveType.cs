/*
 * Lists move directions. No values are given explicitly, so First is 0 and Last is 3.
 */
namespace VelveNix.Enums
{
    public enum MoveType
    {        
		First,		
		Up,		
		Down,
		Last,
	}
}
