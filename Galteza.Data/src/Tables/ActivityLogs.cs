namespace Galteza.Data.Tables;

using WahooORM;

/// <summary>
/// Same columns as ReadActivityLog apart from ActivityDate.
/// </summary>
public class WriteActivityLog : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int ActivityId { get; set; }
    public int UserId { get; set; }
    public int Activity { get; set; }
    public int ActivityType { get; set; }
}

public class ReadActivityLog : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int ActivityId { get; set; }
    public int UserId { get; set; }
    public DateTime ActivityDate { get; set; }
    public int Activity { get; set; }
    public int ActivityType { get; set; }
}

public class CustomerActivityLogs : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int ActivityId { get; set; }
    public int CustomerId { get; set; }
    public DateTime ActivityDate { get; set; }
    public int Activity { get; set; } 
    public int ActivityType { get; set; }
    public int UserId { get; set; }
}
