/*
 * Carries one employee event record for display; every property is required, so object
 * initializers must set each one.
 */
using System;

namespace WelraBex.Modules.Payroll;

public class DisplayEvents
{
    public required string EventName { get; set; }
    /// <summary>
    /// Nullable yet required: initializers must assign it, but null is allowed.
    /// </summary>
    public required DateTime? EventDate { get; set; }
    public required string FirstName { get; set; }
    public required string LastName { get; set; }
    public required string EmpNbr { get; set; }
    public required string Type { get; set; }
    public required string ActiveStatus { get; set; }
}
