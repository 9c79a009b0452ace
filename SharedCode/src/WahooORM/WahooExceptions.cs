namespace WahooORM;

/// <summary>Base of every error the Wahoo data layer raises.</summary>
public class WahooException : Exception
{
    public WahooException() { }
    public WahooException(string message) : base(message) { }
    public WahooException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>A read (query, reader, scalar) failed.</summary>
public class WahooReadException : WahooException
{
    public WahooReadException() { }
    public WahooReadException(string message) : base(message) { }
    public WahooReadException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>A write (insert, update, delete, non-query) failed.</summary>
public class WahooWriteException : WahooException
{
    public WahooWriteException() { }
    public WahooWriteException(string message) : base(message) { }
    public WahooWriteException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>Beginning, committing or rolling back a transaction failed.</summary>
public class WahooTransactionException : WahooException
{
    public WahooTransactionException() { }
    public WahooTransactionException(string message) : base(message) { }
    public WahooTransactionException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>The connection to the database or portal could not be made or was lost.</summary>
public class WahooConnectionException : WahooException
{
    public WahooConnectionException() { }
    public WahooConnectionException(string message) : base(message) { }
    public WahooConnectionException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>The row looked up by its primary key is no longer in the database.</summary>
public class WahooReadIndexNotFoundException : WahooReadException
{
    public WahooReadIndexNotFoundException() { }
    public WahooReadIndexNotFoundException(string message) : base(message) { }
    public WahooReadIndexNotFoundException(string message, Exception inner) : base(message, inner) { }
}
