namespace Galteza.Data.Common;

/// <summary>
/// How a vendor is paid (VendFile.PaymentSource): by printed check (the default) or by ACH.
/// </summary>
public enum PaymentSourceTypes : byte
{
    Check = 1,
    ACH = 2,
}
