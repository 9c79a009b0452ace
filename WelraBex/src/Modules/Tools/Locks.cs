/*
 * Plain data record for one lock entry, holding its machine, journal number, control id and name,
 * lock type and date.
 */
namespace WelraBex.Modules.Tools;

public class Locks
{
    public string? Soe {get;set;}
    public string? Machine { get; set; }
    public int? JrnlNbr { get; set; }
    public int CntrlId { get; set; }
    public string? CntrlName { get; set; }
    public string? LockType { get; set; }
    public DateTime? LockDate { get; set; }
}
