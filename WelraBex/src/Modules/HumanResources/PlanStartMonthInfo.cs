/*
 * Pairs a month's display name with its code, both settable strings.
 */
namespace WelraBex.Modules.HumanResources;

public class PlanStartMonthInfo
{
    public string DisplayName { get; set; }

    public string MonthCode { get; set; }
}
