/*
 * Channel codes read from the first byte of each reply header.
 */
namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public enum EChannel
    {
        X = 1,
        Y = 2,
        Z = 3,
        CPU = 0x80,
    };
}
