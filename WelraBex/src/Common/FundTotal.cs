/*
 * Pairs a fund identifier string with a decimal total.
 */
namespace WelraBex.Common;

public class FundTotal
{
    public string Fund { get; set; }
    public decimal Total { get; set; }
}
