/*
 * Five transaction kinds numbered 0 to 4; Charge, at 0, is the default.
 */
namespace Galteza.Data.Tables
{
    public enum BarCodeTransType
    {
        Charge = 0,
        Receive = 1,
        Physical = 2,
        MeterReading = 3,
        ScanMapping = 4
    }
}
