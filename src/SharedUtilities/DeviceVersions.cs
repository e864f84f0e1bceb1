namespace HiProMonitor.SharedUtilities
{
    /// <summary>
    /// The Hi-Pro device versions. Indeterminant, the default, means no preference.
    /// </summary>
    public enum DeviceVersions
    {
        Indeterminant,
        HiPro,
        HiProUsb,
        HiPro2
    }
}
