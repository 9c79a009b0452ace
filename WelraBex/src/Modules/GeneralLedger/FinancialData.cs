/*
 * Loads and saves one financial statement's balance-sheet lines and budget rows, both selected by
 * the same financial id. Loading reads each line's stored XML list of account ids and turns it
 * into line items. It keeps only accounts whose leaf-level accounts fit the line's category.
 * Budget rows for expense or revenue accounts are then given their account, name and display type.
 * Saving reverses the XML step, updates both tables under one transaction id, then nulls zero
 * amounts on the budget rows. The leaf level everywhere is
 * AppSettings.SysNumberOfAccountLevelsUsed.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public class FinancialData : ObservableObject
    {
        /// <summary>
        /// Filters both load queries; it is fixed for the object's lifetime.
        /// </summary>
        private readonly int _financialId;

        public WahooTable<FdBalanceSheetLine> BalanceSheetTable { get; }
        public WahooTable<FdBudget> BudgetTable { get; }

        public FinancialData(ISqlInterfaceCalls wahooConn, int financialId)
        {
            _financialId = financialId;
            BalanceSheetTable = new WahooTable<FdBalanceSheetLine>(wahooConn) { UserId = StaticData.GaltezaUserId };
            BudgetTable = new WahooTable<FdBudget>(wahooConn) { UserId = StaticData.GaltezaUserId };
        }
        public async Task LoadFinancialData(GlAcctData glAcctData)
        {
            // Notifications are off only while rows stream in, then restored, so the read does not
            // raise one event per row.
            BalanceSheetTable.Rows.SuppressChangeNotifications = true;
            await BalanceSheetTable.PrepareWahooQueryAndReadResults(
                $"select * from {nameof(BalanceSheetLines)} where FinancialId={_financialId}",
                nameof(BalanceSheetLines));
            BalanceSheetTable.Rows.SuppressChangeNotifications = false;

            var xs = new XmlSerializer(typeof(System.Collections.Generic.List<int>));
            foreach (var line in BalanceSheetTable.Rows)
            {
                // Reset before any skip, so a line with empty or unreadable XML ends with no
                // items, never stale ones.
                line.LineItems = [];
                if (string.IsNullOrEmpty(line.GlAcctsXml))
                    continue;

                using TextReader reader = new StringReader(line.GlAcctsXml);
                using var xml = XmlReader.Create(reader);
                // XML that does not deserialize to a List<int> leaves the line with no items.
                if (xs.Deserialize(xml) is not System.Collections.Generic.List<int> accountIds)
                    continue;

                // Expense (E) or fixed asset (F) lines also accept expense (E) and fixed asset (F) accounts.
                var allowsExpenseOrFixedAsset = line.LineCategory.Equals("E", StringComparison.OrdinalIgnoreCase)
                                                || line.LineCategory.Equals("F", StringComparison.OrdinalIgnoreCase);

                foreach (var accountId in accountIds)
                {
                    var lineItem = new FdBalanceSheetLineItem
                    {
                        GlAcctId = accountId
                    };

                    // With no glAcctData every lookup is null, so every line loads empty.
                    var acct = glAcctData?.GetGlAcctsFromId(accountId);
                    if (acct == null) continue;
    
                    // Each IsAnyType call is true only if a leaf-level account in the subtree has
                    // that type, so a parent holding only revenue leaves is dropped.
                    if (IsAnyType(acct, "L") || IsAnyType(acct,"E") || IsAnyType(acct, "A") || IsAnyType(acct, "F"))
                    {
                        lineItem.LineItemName = acct.AcctName;
    
                        Boolean ok = false;
                        var subs = new System.Collections.Generic.List<GLAccts>();
                        // A leaf account must match the line category itself. On E or F lines
                        // either of those types is accepted. For example, a leaf of type E on an F
                        // line passes, and on an A line it fails.
                        if (acct.AcctLevel == AppSettings.SysNumberOfAccountLevelsUsed)
                        {
                            if (string.Equals(acct.AcctType, line.LineCategory, StringComparison.OrdinalIgnoreCase) ||
                                   (allowsExpenseOrFixedAsset && (string.Equals(acct.AcctType, "E", StringComparison.OrdinalIgnoreCase) ||
                                                                  string.Equals(acct.AcctType, "F", StringComparison.OrdinalIgnoreCase))))
                            {
                                ok = true;
                            }
                        }
                        else
                        {
                            // A non-leaf account passes if any descendant collected at the leaf
                            // level meets the same type rule.
                            glAcctData.GetLevelChildren(acct, AppSettings.SysNumberOfAccountLevelsUsed, ref subs, false);
                            foreach (var child in subs)
                            {
                                if (child != null && (string.Equals(child.AcctType, line.LineCategory, StringComparison.OrdinalIgnoreCase) ||
                                          (allowsExpenseOrFixedAsset && (string.Equals(child.AcctType, "E", StringComparison.OrdinalIgnoreCase) ||
                                                                         string.Equals(child.AcctType, "F", StringComparison.OrdinalIgnoreCase)))))
                                {
                                    ok = true;
                                    break;
                                } 
                            }
                        }
                        // Rejected accounts are skipped without an error, and the saved XML will
                        // no longer contain them.
                        if (ok == true) line.LineItems.Add(lineItem);
                    }
                }
            }

            // LineNum ordering sets the row order consumers see.
            BudgetTable.Rows.SuppressChangeNotifications = true;
            await BudgetTable.PrepareWahooQueryAndReadResults(
                $"select * from {nameof(Budget)} where financialId={_financialId} order by LineNum",
                nameof(Budget));
            BudgetTable.Rows.SuppressChangeNotifications = false;

            foreach (var budget in BudgetTable.Rows)
            {
                var account = glAcctData?.GetGlAcctsFromId(budget.GlAcctId);
                if (account == null)
                    continue;

                // Rows whose account has no leaf of type X or R stay in the table but keep a null
                // Account, Name and DisplayType.
                if (!IsAnyType(account, "X") && !IsAnyType(account, "R"))
                    continue;

                budget.DisplayAccount = account.DisplayAccount;
                budget.Account = account;

                budget.Name = account.AcctName;
                // An empty name falls back through at most three ancestors. For example, an
                // unnamed leaf under an unnamed parent takes the grandparent's name, and if all
                // four are empty, Name keeps the account's own value.
                if (string.IsNullOrEmpty(account.AcctName))
                {
                    var p = account.Parent;
                    if (p != null)
                    {
                        if (!string.IsNullOrEmpty(p.AcctName))
                            budget.Name = p.AcctName;
                        else
                        {
                            var gp = p.Parent;
                            if (gp != null)
                            {
                                if (!string.IsNullOrEmpty(gp.AcctName))
                                    budget.Name = gp.AcctName;
                                else
                                {
                                    var ggp = gp.Parent;
                                    if (ggp != null && !string.IsNullOrEmpty(ggp.AcctName))
                                        budget.Name = ggp.AcctName;
                                }
                            }
                        }
                    }
                }

                // Depends only on the row's IsExpense flag, not on the X/R check above.
                budget.DisplayType = budget.IsExpense ? "X" : "R";
            }
        }

        public async Task SaveFinancialData(int transactionId = 0)
        {
            // Uses int? elements because line item ids are nullable.
            var xs = new XmlSerializer(typeof(System.Collections.Generic.List<int?>));
            foreach (var row in BalanceSheetTable.Rows)
            {
                // Lines already disposed (LineItems null) keep their previous XML unchanged.
                if (row.LineItems == null) continue;

                var accountIds = row.LineItems.Select(glAcct => glAcct.GlAcctId).ToList();
                System.Text.StringBuilder sb = new();
                var xmlWriterSettings = new XmlWriterSettings { Async = true };
                // The writer is closed at the end of this block, which completes the XML in sb
                // before it is read below.
                await using (var xw = XmlWriter.Create(sb, xmlWriterSettings))
                {
                    xs.Serialize(xw, accountIds);
                }

                row.GlAcctsXml = sb.ToString().Trim();
            }

            // Both updates share the caller's transaction id; the default 0 is passed through
            // unchanged.
            await BalanceSheetTable.UpdateAsync(transactionId);
            await BudgetTable.UpdateAsync(transactionId);

            // This runs after the updates, so it changes only the in-memory rows, not what this
            // call just wrote.
            foreach (var row in BudgetTable.Rows)
            {
                if (row.LaborAmt == 0) row.LaborAmt = null;
                if (row.EquipAmt == 0) row.EquipAmt = null;
                if (row.VchAmt == 0) row.VchAmt = null;
                if (row.MiscAmt == 0) row.MiscAmt = null;
                if (row.MatAmt == 0) row.MatAmt = null;
                if (row.BudgetAmt == 0) row.BudgetAmt = null;
            }
        }

        /// <summary>
        /// Recursive and case-insensitive. An account counts only at the leaf level, so a non-leaf
        /// with a matching type but no matching leaf returns false. A null child list ends that
        /// branch.
        /// </summary>
        private static bool IsAnyType(GLAccts pgla, string pAcctType)
        {
            if (pgla.AcctLevel == AppSettings.SysNumberOfAccountLevelsUsed &&
                string.Equals(pgla.AcctType, pAcctType, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return pgla.ChildAccountList != null && pgla.ChildAccountList.Any(item => IsAnyType(item, pAcctType));
        }
    }

    public partial class FdBalanceSheetLineItem : ObservableObject
    {
        [ObservableProperty] private string? _lineItemName;
        [ObservableProperty] private string? _accountDisplay;
        /// <summary>
        /// Loading fills only this id and LineItemName; AccountDisplay is not set in this code.
        /// </summary>
        [ObservableProperty] private int? _glAcctId;
    }

    public partial class FdBalanceSheetLine : BalanceSheetLines, IDisposable
    {
        /// <summary>
        /// Stored through GlAcctsXml, which SaveFinancialData rebuilds from these items.
        /// </summary>
        [ObservableProperty] [WahooIgnore] private ObservableCollection<FdBalanceSheetLineItem>? _lineItems;

        public FdBalanceSheetLine()
        {
            LineItems = [];
            LineItems.CollectionChanged += LineItems_CollectionChanged;
        }

        private void LineItems_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or clear flags the record with RightModified.
            WahooModified |= WahooRecordStatus.RightModified;
        }

        public void Dispose()
        {
            if (LineItems == null) return;
            // Unsubscribing before Clear keeps the clear from flagging the record as modified.
            LineItems.CollectionChanged -= LineItems_CollectionChanged;
            LineItems.Clear();
            // After this, SaveFinancialData skips the line.
            LineItems = null;
        }
    }

    public partial class FdBudget : Budget
    {
        /// <summary>
        /// Set during load only for accounts with expense or revenue leaves; null otherwise.
        /// </summary>
        public GLAccts? Account { get; set; }
        [ObservableProperty][WahooIgnore] private string? _name;
        [ObservableProperty][WahooIgnore] private string? _displayAccount;
        [ObservableProperty] [WahooIgnore] private string? _displayType;
        /// <summary>
        /// Not assigned in this file.
        /// </summary>
        [ObservableProperty][WahooIgnore] private decimal? _totalWithAdj;
    }
}
