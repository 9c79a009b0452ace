// Data-model names the payables and inventory screens (WelraBex Modules/Payables, Modules/Inventory) use.
namespace Galteza.Data.Enums
{
    /// <summary>
    /// BankAccountInfo.AccountType: 1 a checking account, 2 a savings account (a savings account
    /// takes the savings debit transaction code in an ACH file).
    /// </summary>
    public enum InstructionAccountType
    {
        CheckingAccount = 1,
        SavingsAccount = 2,
    }
}

namespace Galteza.Data
{
    /// <summary>
    /// Stored procedures called by name (nameof) when a record's code is changed.
    /// </summary>
    public enum GaltezaStoredProcedures
    {
        /// <summary>Moves every reference of a vendor code to its new code.</summary>
        ChangeVendorCode,
    }
}
