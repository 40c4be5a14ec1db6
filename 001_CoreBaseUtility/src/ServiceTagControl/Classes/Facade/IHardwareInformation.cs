namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    /// <summary>
    /// Marks the classes that describe the PC's hardware.
    /// </summary>
    public interface IHardwareInformation
    {
    }
}
