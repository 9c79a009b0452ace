namespace WahooORM;

/// <summary>The member is not a column: WahooTable neither reads nor writes it.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public sealed class WahooIgnoreAttribute : Attribute
{
}

/// <summary>The member is (part of) the table's primary key; updates and deletes find the row by it.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public sealed class PrimaryKeyAttribute : Attribute
{
}

/// <summary>The column is filled by the database (identity); it is not inserted and is read back after an insert.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public sealed class AutoGenAttribute : Attribute
{
}

/// <summary>Names the database table of a record class when it differs from the class name.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class WahooTableAttribute : Attribute
{
    public string TableName { get; }

    public WahooTableAttribute(string tableName)
    {
        TableName = tableName;
    }
}

/// <summary>Marks a member that holds a child Wahoo table of the record; it is not a column.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public sealed class WahooOrmTableAttribute : Attribute
{
}
