// Stand-in for Stimulsoft.Base.StiLicense (Stimulsoft Reports licence registration).
// The key is accepted and changes nothing.
namespace Stimulsoft.Base;

public static class StiLicense
{
    public static string? Key { get; set; }
}
