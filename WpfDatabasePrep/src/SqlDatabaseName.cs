/*
 * Wraps one database name string, settable through the constructor or the property.
 */
namespace WpfDatabasePrep;

public class SqlDatabaseName
{
    public string DatabaseName { get; set; } = string.Empty;

    public SqlDatabaseName(string dataBaseName) : this()
    {
        DatabaseName = dataBaseName;
    }
    /// <summary>
    /// The parameterless constructor leaves the name as an empty string.
    /// </summary>
    public SqlDatabaseName() { }
}
