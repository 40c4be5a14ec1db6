/*
 * Classifies loader items from Root at zero through Applet at 7. None sits last at 8 rather than
 * at zero, so default(LoaderItemType) is Root, not None.
 */
using System.ComponentModel;

namespace VelveNix.Enums
{
    public enum LoaderItemType
    {
        [Description("Root")]
        Root = 0x00,
        [Description("Reset")]
        Reset = 0x01,
        [Description("APDU")]
        APDU = 0x02,
        [Description("Script")]
        Script = 0x03,
        [Description("Communication Protocol")]
        CommunicationProtocol = 0x04,
        [Description("Security Protocol")]
        SecurityProtocol = 0x05,
        [Description("Package")]
        Package = 0x06,
        [Description("Applet")]        
        Applet = 0x07,
        [Description("None")]
        None = 0x08
    }
}
