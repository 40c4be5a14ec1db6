/*
 * Card dispositions as int values, from Leave 0 to Eject 3.
 */
namespace GALVENIX.IO.SmartCard.EnumTypes
{
    public enum Disposition : int
    {
        Leave = 0,

        Reset = 1,

        Unpower = 2,

        Eject = 3
    }
}
