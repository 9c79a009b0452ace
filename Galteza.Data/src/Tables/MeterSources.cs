namespace Galteza.Data.Tables
{
    /// <summary>
    /// Stored as a byte, so values run from 0 to 255.
    /// </summary>
    public enum MeterSources : byte
    {
        Convert = 0,
        Manual = 1,
        Samsara = 2,
        FuelImport = 3,
        WorkOrder = 4,
        MeterImport = 5,
        Barcode = 6,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        BarcodeGun = Barcode,
        FuelOilChange = FuelImport,
        Import = Samsara,
        ImportMeterReadings = MeterImport,
        WO = WorkOrder,
    }
}
