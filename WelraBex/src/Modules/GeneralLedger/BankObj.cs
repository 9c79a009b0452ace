/*
 * Plain holder of four nullable strings naming a fund, type, account and group.
 */
namespace WelraBex.Modules.GeneralLedger
{
    public class BankObj
    {
        public string? TheFund { get; set; }
        public string? TheType { get; set; }
        public string? TheAccount { get; set; }
        public string? TheGroup { get; set; }
    }
}
