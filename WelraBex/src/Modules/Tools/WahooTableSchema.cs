using System.Reflection;
using WahooORM;

namespace WelraBex.Modules.Tools;

/// <summary>
/// The database table a record class is stored in: the name its [WahooTable] attribute gives, or
/// the class name.
/// </summary>
internal static class WahooTableSchema
{
    public static string GetTableNameFor<T>() where T : WahooRecord
        => typeof(T).GetCustomAttribute<WahooTableAttribute>()?.TableName ?? typeof(T).Name;
}
