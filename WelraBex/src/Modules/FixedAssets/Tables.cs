namespace WelraBex.Modules.FixedAssets;

/// <summary>
/// Table names for the SQL the fixed asset screens build themselves (the mapped record class
/// names).
/// </summary>
internal static class Tables
{
    public const string GLTrans = nameof(Galteza.Data.Tables.GLTrans);
}
