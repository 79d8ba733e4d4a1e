/*
 * Choice lists shared by device interfaces and settings: trigger modes, electrometer model and
 * gain, and the laser sensor's measuring options.
 */
namespace JalviRel.ScanDevices
{
    /// <summary>
    /// Off comes first, so a positioner that was never given a mode moves without triggers.
    /// </summary>
    public enum ETriggerMode
    {
        Off,
        None,
        External,
        Start,
        Duration,
        Regular,
        Complex,
        Triggered,
        Stepped
    }

    public enum EElectrometerModel
    {
        None,
        HighSpeed,
        Standard,
        Error,
        Unknown
    }

    public enum EElectrometerGain
    {
        /// <summary>
        /// Each gain is ten times the one before, so x1000 sits at position 3.
        /// </summary>
        x1,
        x10,
        x100,
        x1000,
        x10000
    }

    public enum ELaserMeasureMode
    {
        Diffuse,
        TransparentTop,
        TransparentBottom,
        Intensity,
        Thickness
    }

    public enum ELaserReflectionMode
    {
        Diffuse,
        Mirror
    }

    public enum ELaserPeakCalc
    {
        /// <summary>
        /// Single peaks first, then the six distinct pairs in ascending order.
        /// </summary>
        Peak_1,
        Peak_2,
        Peak_3,
        Peak_4,
        Peak_1_2,
        Peak_1_3,
        Peak_1_4,
        Peak_2_3,
        Peak_2_4,
        Peak_3_4
    }

    public enum ELaserFilerLength
    {
        /// <summary>
        /// Each length is four times the one before, so _256 sits at position 4.
        /// </summary>
        _1,
        _4,
        _16,
        _64,
        _256,
        _1024,
        _4096,
        _16384,
        _65536,
        _262144
    }
}
