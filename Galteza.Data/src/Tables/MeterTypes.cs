namespace Galteza.Data.Tables
{
    /// <summary>
    /// None = 0 covers equipment that has no meter.
    /// </summary>
    public enum MeterTypes : byte
    {
        None = 0,
        Miles = 1,
        Hours = 2,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Mile = Miles,
        Mileage = Miles,
        Hour = Hours,
        EngineHours = Hours,
    }
}
