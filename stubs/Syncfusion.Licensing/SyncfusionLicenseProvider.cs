// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider (Syncfusion.Licensing assembly).
// The registration call is accepted and changes nothing.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    /// <summary>Accepts the key and does nothing with it.</summary>
    public static void RegisterLicense(string licenseKey)
    {
    }
}
