namespace Galteza.Data.Tables
{
    /// <summary>
    /// None = 0 covers equipment that has no meter.
    /// </summary>
    public enum MeterTypes : byte
    {
        None = 0,
        Miles = 1,
        Hours = 2
    }
}
