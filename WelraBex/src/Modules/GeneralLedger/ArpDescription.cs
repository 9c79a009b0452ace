/*
 * Holds a nullable control number together with description and memo text.
 */
namespace WelraBex.Modules.GeneralLedger
{
    public class ArpDescription
    {
        public int?   SOEControlNbr { get; set; }
        public string Description   { get; set; }
        public string Memo          { get; set; }
    }
}
