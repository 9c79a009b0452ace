/*
 * Carries the outcome of a journal lock request, with the holder's details and any error text.
 */
using System;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// It has no primary key, unlike the other records here.
/// </summary>
public class JrnlLockResults :WahooRecord
{
    public int Success { get; set; }
    /// <summary>
    /// JrnlNbr and JrnlStatus default to -1 until set.
    /// </summary>
    public int JrnlNbr { get; set; }= -1;
    public int JrnlStatus { get; set; }= -1;
    public DateTime? LockDate { get; set; }
    public int MenuId { get; set; }
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string ErrorMessage { get; set; }


}
