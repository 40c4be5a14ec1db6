/*
 * Scope values stored as int: User 0, Terminal 1, System 2.
 */
namespace GALVENIX.IO.SmartCard.EnumTypes
{
    public enum CardScope : int
    {
        User = 0,
        Terminal = 1,
        System = 2
    }
}
