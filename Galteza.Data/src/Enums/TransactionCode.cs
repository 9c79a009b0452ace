namespace Galteza.Data.Enums
{
    /// <summary>
    /// Members carry ACH transaction codes; prenote codes are one higher than the live code of the
    /// same kind.
    /// </summary>
    public enum TransactionCode
    {
        CheckingCredit = 22,
        CheckingDebit = 27,
        CheckingCreditPrenote = 23,
        CheckingDebitPrenote = 28,
        SavingCredit = 32,
        SavingDebit = 37,
        SavingCreditPrenote = 33,
        SavingDebitPrenote = 38,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        CentralSingleCheckingRegular = CheckingCredit,
        CheckingAccountCredit = CheckingCredit,
        CheckingCreditConsumer = CheckingCredit,
        CheckingDebitConsumer = CheckingDebit,
        CheckingPrenoteCredit = CheckingCreditPrenote,
        SavingsCredit = SavingCredit,
        SavingsCreditConsumer = SavingCredit,
        SavingsDebit = SavingDebit,
        SavingsDebitConsumer = SavingDebit,
        SavingsAccountDebit = SavingDebit,
        SavingsPrenoteCredit = SavingCreditPrenote,
    }
}
