using System;
using WahooORM;

namespace Galteza.Data.Tables;

public class WriteLoginHistory :WahooRecord
{
    [PrimaryKey,AutoGen]
    public int LoginId { get; set; }
    /// <summary>
    /// Nullable, so an entry may carry no user id.
    /// </summary>
    public int? UserId { get; set; }
    public int Activity { get; set; }
    public string Username { get; set; }
    public string PasswordHash { get; set; }

}
public class ReadLoginHistory :WahooRecord
{
    [PrimaryKey, AutoGen]
    public int LoginId { get; set; }
    public DateTime LoginDate { get; set; }
    public int? UserId { get; set; }
    public int Activity { get; set; }
    public string Username { get; set; }
    public string PasswordHash { get; set; }


}
