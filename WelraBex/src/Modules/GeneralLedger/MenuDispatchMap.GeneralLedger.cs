using Galteza.Data.Tables;
using WelraBex.Modules.GeneralLedger;

namespace WelraBex.Common;

public static partial class MenuDispatchMap
{
    /// <summary>The general ledger windows of the main menu (MENU MAP, GL).</summary>
    static partial void AddGeneralLedger(Dictionary<MenuId, MenuTarget> map)
    {
        // Each entry pairs a menu id with a window named through nameof, so renaming a window
        // class keeps its entry in step. The indexer overwrites a repeated id rather than throwing
        // as Add would, so a duplicate id keeps only its last window.
        map[MenuId.GeneralLedgerPost] = Window(nameof(GeneralLedgerPostWindow));
        map[MenuId.AccountMaintenance] = Window(nameof(AccountsWindow));
        map[MenuId.SourceOfEntryMaintenance] = Window(nameof(SoeWindow));
        map[MenuId.StateTrunklineBudgetMaintenance] = Window(nameof(StateTrunklineBudgetItemsWindow));
        map[MenuId.JobTypesMaintenance] = Window(nameof(JobTypesWindow));
        map[MenuId.PostBalancesForward] = Window(nameof(PostBalancesForwardWindow));
        map[MenuId.PositivePay] = Window(nameof(PositivePayWindow));
        // The bank reconciliation window refreshes its security rights with this same menu id when
        // it loads.
        map[MenuId.BankReconciliation] = Window(nameof(BankReconciliationWindow));
        map[MenuId.CostOfRoads] = Window(nameof(CorsWindow));
        map[MenuId.FringeSpread] = Window(nameof(FringeBenefitSpreadWindow));
        map[MenuId.FinancialStatements] = Window(nameof(FinancialStatementWindow));
        map[MenuId.ChangeJournalEffectiveDate] = Window(nameof(ChangeJournalEffectiveDateWindow));
        map[MenuId.ChangeAccountNumber] = Window(nameof(AccountChangeWindow));
        map[MenuId.CreateEmptyBudgetJournal] = Window(nameof(EmptyBudgetJournalWindow));
        map[MenuId.SqueezeJournalNumbers] = Window(nameof(SqueezeJournalNumbersWindow));
        map[MenuId.ManageFunds] = Window(nameof(FundsWindow));
        map[MenuId.MakeDeposit] = Window(nameof(MakeDepositWindow));
        map[MenuId.ManageBankAccounts] = Window(nameof(FinancialInstitutionsWindow));
        map[MenuId.UndoDeposits] = Window(nameof(UndoDepositsWindow));
        map[MenuId.FinancialsLoad] = Window(nameof(FinancialLoadWindow));
        map[MenuId.Act51] = Window(nameof(Act51Window));
        map[MenuId.AccountUtilities] = Window(nameof(AccountUtilitiesWindow));
        map[MenuId.FinancialStatementsMunicipal] = Window(nameof(FinancialStatementMunicipalWindow));
        map[MenuId.FinancialLoadMunicipal] = Window(nameof(FinancialLoadMunicipalWindow));
        map[MenuId.NewStateTrunkline] = Window(nameof(StateTrunklineWindow));
        map[MenuId.NewStateTrunklineAdjustment] = Window(nameof(StateTrunklineAdjustmentWindow));
    }
}
