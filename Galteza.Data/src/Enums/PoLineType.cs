/*
 * Four line kinds numbered 0 to 3; Regular, at 0, is the default value.
 */
namespace Galteza.Data.Enums
{
    public enum PoLineType
    {
        Regular = 0,
        Return = 1,
        Discount = 2,
        SalesTax = 3
    }
}
