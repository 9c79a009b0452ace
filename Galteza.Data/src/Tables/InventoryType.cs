/*
 * Five inventory kinds numbered 0 to 4; Part, at 0, is the default.
 */
namespace Galteza.Data.Tables
{
    public enum InventoryType
    {
        Part = 0,
        Road = 1,
        State = 2,
        Fuel = 3,
        Inactive = 4
    }
}
