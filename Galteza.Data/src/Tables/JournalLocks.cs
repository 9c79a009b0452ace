/*
 * Plain record for a lock on a journal number, storing user, menu, machine and lock time, without
 * change notifications.
 */
using System;
using WahooORM;

namespace Galteza.Data.Tables;

public class JournalLocks :WahooRecord
{
    [PrimaryKey, AutoGen] public int LockId { get; set; }
    public int JrnlNbr { get; set; }
    public int JrnlStatus { get; set; }
    public int MenuId { get; set; }
    public int UserId { get; set; }
    public DateTime LockDate { get; set; }
    public string Soe { get; set; } = string.Empty;
    public string MachineName { get; set; } = string.Empty;

}
