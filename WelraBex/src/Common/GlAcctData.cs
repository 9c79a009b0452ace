/*
 * Loads the general-ledger account rows and builds an in-memory tree of up to eight segment
 * levels, with lookups by ID, by level, by scanner code and by segment path. LoadDataAsync clears
 * the shared indexes and reads rows sorted by all eight segments. InitializeGlAcctTree then walks
 * those rows in order, keeping the current node at each level to link parents and children, and
 * inserts placeholder parents where a level is missing. GetAccountId turns a segment path into an
 * ID by walking down from RootList, and ReinitializeAccount and UpdateIndices use it to relink and
 * reindex one edited account. Static helpers filter account lists, build SQL that renames segments
 * across related tables, and save missing parent accounts. CreateDuplicateAccounts and
 * BackfillAccounts prepare copied rows under new segment values, along with the ancestors those
 * rows need.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using SharedCode;
using System.Collections.ObjectModel;
using System.Windows;
using WahooORM;

namespace WelraBex.Common;

public class GlAcctData
{
    private readonly ILogger<GlAcctData> _logger;
    /// <summary>
    /// Keyed by AutoIncrementID. The tree build adds with TryAdd, so the first row seen with an ID
    /// wins, while UpdateIndices overwrites the entry. Placeholder parents made during a load are
    /// stored here too, under IDs counting down from int.MaxValue minus one.
    /// </summary>
    public readonly SortedList<int, GLAccts> AccountIndex = [];
    /// <summary>
    /// Maps a level number from 1 to 8 to the accounts at that level, in the order the tree build
    /// or UpdateIndices added them. ReinitializeAccount reads the entry for the next deeper level
    /// to find an account's children, and GetAccountFromContent reads the entry for the requested
    /// level.
    /// </summary>
    public readonly SortedList<int, List<GLAccts>> AccountLevelIndex = [];
    /// <summary>
    /// Maps a scanner code to its account. Accounts with a null or empty ScannerCode never get an
    /// entry, and during a load the first account with a given code keeps it.
    /// </summary>
    public readonly SortedList<string, GLAccts> ScanCodeIndex = [];
    /// <summary>
    /// Holds only level-1 accounts, in table order. GetAccountId starts every lookup here and walks
    /// down through ChildAccountList. It is filled once, after the whole tree has been linked.
    /// </summary>
    public readonly ObservableCollection<GLAccts> RootList = [];
    /// <summary>
    /// Holds the rows read by LoadDataAsync. The tree build edits this collection in place: it
    /// drops rows whose eight segments are all empty and inserts placeholder parent rows where a
    /// level is missing, so Rows can differ from what the query returned.
    /// </summary>
    public readonly WahooTable<GLAccts> AccountTable = [];
    public readonly AccountControlSettings AccountCtrlSettings = new();
    /// <summary>
    /// Time of the last successful load; MinValue makes the first call read. It is not set when a
    /// load fails, so the next call tries again.
    /// </summary>
    private DateTime _lastReadTime = DateTime.MinValue;

    /// <summary>
    /// Hands the same collection instances to AccountCtrlSettings. Every reload clears and refills
    /// these readonly collections instead of replacing them, so the settings keep seeing current
    /// data without being reassigned.
    /// </summary>
    public GlAcctData(ILogger<GlAcctData> logger)
    {
        _logger = logger;
        AccountCtrlSettings.AccountLevelIndex = AccountLevelIndex;
        AccountCtrlSettings.AccountListIndex = AccountIndex;
        AccountCtrlSettings.ScanCodeIndex = ScanCodeIndex;
        AccountCtrlSettings.AccountTreeRoots = RootList;
        AccountCtrlSettings.AccountList = AccountTable.Rows;
    }

    /// <summary>
    /// Reloads the account table, rebuilds the tree and indexes, and copies the account display and
    /// search settings from AppSettings into AccountCtrlSettings. A reload happens only when more
    /// than one minute has passed since the last successful load or forceRefresh is true; otherwise
    /// the call returns and the current data stays in place. Failures are logged and shown to the
    /// user, never thrown to the caller.
    /// </summary>
    public async Task LoadDataAsync(ISqlInterfaceCalls wahooInterfaceCalls, bool forceRefresh = false)
    {
        try
        {
            // Example: a call 30 seconds after a successful load skips everything unless
            // forceRefresh is set, while a call 90 seconds after it reloads.
            if ((DateTime.Now - _lastReadTime).TotalMinutes > 1 | forceRefresh)
            {
                AccountTable.PortalInterfaceCalls = wahooInterfaceCalls;
                AccountTable.UserId = StaticData.GaltezaUserId;
                // Change notifications are turned off for the bulk read and turned back on before
                // InitializeGlAcctTree runs, so the tree build's removals and placeholder inserts
                // run with notifications enabled.
                AccountTable.Rows.SuppressChangeNotifications = true;
                // The indexes are cleared before the rebuild because the tree build only adds.
                // Without this, a reload would append every account a second time to the level
                // lists and keep stale entries in the other indexes.
                AccountIndex.Clear();
                AccountLevelIndex.Clear();
                ScanCodeIndex.Clear();
                RootList.Clear();
                // The query and the tree build run on a thread-pool thread. The await means the
                // settings below are copied only after the tree is complete.
                await Task.Run(async () =>
                {
                    // The tree build depends on this ordering by all eight segments: it expects
                    // each parent row to come before its children, and all rows sharing a segment
                    // prefix to be contiguous.
                    await AccountTable.PrepareWahooQueryAndReadResults(@"select * from GLAccts order by acct1,acct2,acct3,acct4,acct5,acct6,acct7,acct8");
                    AccountTable.Rows.SuppressChangeNotifications = false;
                    InitializeGlAcctTree(AccountTable.Rows);
                });
                // The segment lengths, titles, delimiter and search options are refreshed from
                // AppSettings on every reload, not only on the first.
                AccountCtrlSettings.Account1Length = AppSettings.SysAcct1Length;
                AccountCtrlSettings.Account2Length = AppSettings.SysAcct2Length;
                AccountCtrlSettings.Account3Length = AppSettings.SysAcct3Length;
                AccountCtrlSettings.Account4Length = AppSettings.SysAcct4Length;
                AccountCtrlSettings.Account5Length = AppSettings.SysAcct5Length;
                AccountCtrlSettings.Account6Length = AppSettings.SysAcct6Length;
                AccountCtrlSettings.Account7Length = AppSettings.SysAcct7Length;
                AccountCtrlSettings.Account8Length = AppSettings.SysAcct8Length;
                AccountCtrlSettings.AccountLevelsUsed = AppSettings.SysNumberOfAccountLevelsUsed;
                AccountCtrlSettings.Acct1Title = AppSettings.SysAcct1Name;
                AccountCtrlSettings.Acct2Title = AppSettings.SysAcct2Name;
                AccountCtrlSettings.Acct3Title = AppSettings.SysAcct3Name;
                AccountCtrlSettings.Acct4Title = AppSettings.SysAcct4Name;
                AccountCtrlSettings.Acct5Title = AppSettings.SysAcct5Name;
                AccountCtrlSettings.Acct6Title = AppSettings.SysAcct6Name;
                AccountCtrlSettings.Acct7Title = AppSettings.SysAcct7Name;
                AccountCtrlSettings.Acct8Title = AppSettings.SysAcct8Name;
                AccountCtrlSettings.DelimeterChar = AppSettings.UsrAccountDelimiterChar;
                AccountCtrlSettings.UseDelimiter = AppSettings.UsrUseAccountDelimiter;
                AccountCtrlSettings.UseBoxMode = AppSettings.UsrUseBoxEditAccountMode;
                // A missing specific search segment falls back to 0.
                AccountCtrlSettings.StartSearchLevel = AppSettings.UsrAccountSearchSpecificSegment ?? 0;
                AccountCtrlSettings.SearchType = AppSettings.UsrAccountSearchMode;
                _lastReadTime = DateTime.Now;
            }
        }
        catch (Exception ex)
        {
            // Any failure in the read or the tree build lands here. The error is logged and shown
            // in a message box with the exception attached, and the method returns normally with
            // whatever partial state the indexes hold.
            _logger.LogError(ex, "Cannot read the data for Accounts.");
            WpfMessageBox.Show(Application.Current.MainWindow, "Cannot read the data for Accounts.", "Error Reading", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Collects, depth first, the descendants of glAcct whose AcctLevel equals level and appends
    /// them to level7s in child-list order. A matching child is added and not searched further; a
    /// non-matching child is searched recursively. findfirst stops only the loop over glAcct's own
    /// children after the first direct match. The recursive call passes no findfirst, so any
    /// subtree searched below collects all of its matches. A null account, or one without children,
    /// adds nothing.
    /// </summary>
    public void GetLevelChildren(GLAccts glAcct, int level, ref List<GLAccts> level7s, bool findfirst = false)
    {
        if (glAcct?.ChildAccountList == null || glAcct.ChildAccountList.Count == 0)
        {
            return;
        }

        foreach (var acct in glAcct.ChildAccountList)
        {
            if (acct.AcctLevel == level)
            {
                level7s.Add(acct);
                if (findfirst)
                {
                    break;
                }
            }
            else
            {
                // Descends through a child that is not at the target level. For example, searching
                // for level 4 from a level-2 account goes through each level-3 child to its
                // level-4 children.
                GetLevelChildren(acct, level, ref level7s);
            }
        }
    }

    /// <summary>
    /// Recomputes one account's level, parent and children from its segment values against the
    /// current tree, then refreshes its index entries. Only the parent's child list, this account's
    /// own child list and the children it adopts are changed.
    /// </summary>
    public void ReinitializeAccount(GLAccts acct)
    {
        if (acct == null)
        {
            return;
        }

        string[] acctNumArray =
        [
            acct.Acct1,
            acct.Acct2,
            acct.Acct3,
            acct.Acct4,
            acct.Acct5,
            acct.Acct6,
            acct.Acct7,
            acct.Acct8,
        ];

        // Scans from segment 8 down to the last non-empty segment, sets the level to its position,
        // and blanks that segment to leave the parent's key. Example: 10-200-300 with segments 4
        // to 8 empty gives level 3 and the parent key 10-200. If every segment is empty, the loop
        // finds nothing and AcctLevel keeps its old value.
        for (var i = acctNumArray.Length - 1; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(acctNumArray[i]))
            {
                acctNumArray[i] = null;
                acct.AcctLevel = i + 1;
                break;
            }
        }

        // GetAccountId resolves the parent key through RootList and the child lists. It returns
        // null when any segment of the key has no matching node, and Parent is then null as well.
        acct.ParentId = GetAccountId(acctNumArray[0], acctNumArray[1], acctNumArray[2], acctNumArray[3], acctNumArray[4], acctNumArray[5], acctNumArray[6], acctNumArray[7]);
        acct.Parent = GetGlAcctsFromId(acct.ParentId);

        // Add this account to parent's children list
        if (acct.Parent != null)
        {
            // Any entry with the same AutoIncrementID is removed before the add, so the parent
            // lists this account once and points at the current object. The account ends up at the
            // end of the parent's list rather than in its sorted place.
            if (acct.Parent.ChildAccountList != null)
            {
                var dupe = acct.Parent.ChildAccountList.FirstOrDefault(fd =>
                    fd.AutoIncrementID == acct.AutoIncrementID);
                if (dupe != null)
                {
                    acct.Parent.ChildAccountList.Remove(dupe);
                }
            }
            else
            {
                // A parent with no child list gets an empty one here before the account is added.
                acct.Parent.ChildAccountList = [];
            }

            acct.Parent.ChildAccountList.Add(acct);
        }

        // Rebuild this account's own children list
        acct.ChildAccountList ??= [];
        // The account's own children are rebuilt from scratch, so entries from before the edit do
        // not remain.
        acct.ChildAccountList.Clear();

        // Find children: accounts one level deeper whose parent is this account
        if (AccountLevelIndex.ContainsKey(acct.AcctLevel + 1))
        {
            // Candidates come only from the level one deeper in AccountLevelIndex, so a child must
            // already be indexed to be found. When no account is indexed at that level, the child
            // list stays empty.
            foreach (var child in AccountLevelIndex[acct.AcctLevel + 1])
            {
                // A child that already has a Parent is adopted only when that parent's
                // AutoIncrementID equals this account's, and the child's Parent reference is not
                // changed.
                if (child.Parent != null)
                {
                    // Parent reference already established, just use it
                    if (child.Parent.AutoIncrementID == acct.AutoIncrementID)
                    {
                        acct.ChildAccountList.Add(child);
                    }
                }
                else
                {
                    // Derive parent from the child's account string components
                    string[] childNum =
                    [
                        child.Acct1, child.Acct2, child.Acct3, child.Acct4,
                        child.Acct5, child.Acct6, child.Acct7, child.Acct8,
                    ];
                    // The same blanking as above turns the child's segments into its parent key.
                    // Example: child 10-200-300 gives 10-200, which must resolve to this account's
                    // ID for the child to be adopted.
                    for (var i = childNum.Length - 1; i >= 0; i--)
                    {
                        if (!string.IsNullOrEmpty(childNum[i]))
                        {
                            childNum[i] = null;
                            break;
                        }
                    }

                    var derivedParentId = GetAccountId(childNum[0], childNum[1], childNum[2], childNum[3], childNum[4], childNum[5], childNum[6], childNum[7]);
                    if (derivedParentId == acct.AutoIncrementID)
                    {
                        // The adopted child's Parent is set here, so later calls take the branch
                        // above for it.
                        child.Parent = acct;
                        acct.ChildAccountList.Add(child);
                    }
                }
            }
        }

        // The indexes are refreshed last, so they hold the account with its newly computed level.
        UpdateIndices(acct);
    }

    /// <summary>
    /// Puts one account into the three indexes, replacing any earlier entry for the same
    /// AutoIncrementID or scanner code. A null account is ignored.
    /// </summary>
    public void UpdateIndices(GLAccts acct)
    {
        if (acct == null)
        {
            return;
        }

        // The indexer overwrites an existing entry, unlike the TryAdd used during the tree build.
        AccountIndex[acct.AutoIncrementID] = acct;

        // In the level list, the old entry with the same ID is removed and the account is
        // appended, so the list holds it once. Only the list for the account's current level is
        // touched.
        if (AccountLevelIndex.TryGetValue(acct.AcctLevel, out var levelAccts))
        {
            var existing = levelAccts.FirstOrDefault(fd =>
                fd.AutoIncrementID == acct.AutoIncrementID);
            if (existing != null)
            {
                AccountLevelIndex[acct.AcctLevel].Remove(existing);
            }

            levelAccts.Add(acct);
        }
        else
        {
            AccountLevelIndex.Add(acct.AcctLevel, [acct]);
        }

        // Empty scanner codes are not indexed. A code already held by another account is
        // reassigned to this one.
        if (!string.IsNullOrEmpty(acct.ScannerCode))
        {
            ScanCodeIndex[acct.ScannerCode] = acct;
        }
    }

    /// <summary>
    /// Returns the first account in currentAccts whose AccountLevelValue equals acctLookup,
    /// ignoring case. Returns null when there is no such account or when the collection is null.
    /// </summary>
    private static GLAccts FindAcctLevel(string? acctLookup, ObservableCollection<GLAccts>? currentAccts)
    {
        if (currentAccts == null)
        {
            return null;
        }

        return currentAccts.FirstOrDefault(acct => string.Equals(acctLookup, acct.AccountLevelValue, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Looks an account up by AutoIncrementID. Null and 0 both mean no account and return null
    /// without a lookup.
    /// </summary>
    public GLAccts GetGlAcctsFromId(int? glindex)
    {
        var accountId = glindex ?? 0;
        if (accountId == 0)
        {
            return null;
        }

        try
        {
            // A missing key makes the indexer throw, and the catch turns that into null, so
            // unknown IDs also return null.
            return AccountIndex[accountId];

        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Turns a segment path into an account ID by walking down from RootList. Segment 1 must match
    /// a root, and each following non-empty segment must match a child of the node found so far.
    /// The walk stops at the first empty segment and returns the ID of the node reached, so any
    /// later segments are ignored. Example: (10, 200, empty, ...) returns the ID of node 200 under
    /// root 10, while (10, 999, ...) returns null if root 10 has no child 999.
    /// </summary>
    public int? GetAccountId(string acct1, string acct2, string acct3, string acct4, string acct5, string acct6, string acct7, string acct8)
    {
        var current = FindAcctLevel(acct1, RootList);
        if (current == null)
        {
            return null;
        }

        // Each level below repeats this step: an empty segment ends the walk at the current node,
        // and a segment with no matching child returns null.
        if (!string.IsNullOrEmpty(acct2))
        {
            var child = FindAcctLevel(acct2, current.ChildAccountList);
            if (child == null)
            {
                return null;
            }
            current = child;
        }
        else
        {
            return current.AutoIncrementID;
        }

        if (!string.IsNullOrEmpty(acct3))
        {
            var child = FindAcctLevel(acct3, current.ChildAccountList);
            if (child == null)
            {
                return null;
            }
            current = child;
        }
        else
        {
            return current.AutoIncrementID;
        }

        if (!string.IsNullOrEmpty(acct4))
        {
            var child = FindAcctLevel(acct4, current.ChildAccountList);
            if (child == null)
            {
                return null;
            }
            current = child;
        }
        else
        {
            return current.AutoIncrementID;
        }

        if (!string.IsNullOrEmpty(acct5))
        {
            var child = FindAcctLevel(acct5, current.ChildAccountList);
            if (child == null)
            {
                return null;
            }
            current = child;
        }
        else
        {
            return current.AutoIncrementID;
        }

        if (!string.IsNullOrEmpty(acct6))
        {
            var child = FindAcctLevel(acct6, current.ChildAccountList);
            if (child == null)
            {
                return null;
            }
            current = child;
        }
        else
        {
            return current.AutoIncrementID;
        }

        if (!string.IsNullOrEmpty(acct7))
        {
            var child = FindAcctLevel(acct7, current.ChildAccountList);
            if (child == null)
            {
                return null;
            }
            current = child;
        }
        else
        {
            return current.AutoIncrementID;
        }

        // Segment 8 is the last step, and a missing match here yields null through the
        // null-conditional.
        if (!string.IsNullOrEmpty(acct8))
        {
            var child = FindAcctLevel(acct8, current.ChildAccountList);
            return child?.AutoIncrementID;
        }
        else
        {
            return current.AutoIncrementID;
        }
    }

    /// <summary>
    /// Builds the account tree in one pass over rows sorted by all eight segments. Eight cursors
    /// hold the most recent node at each level. A row whose segment at some level differs from that
    /// cursor starts a new branch there and clears every deeper cursor. A row at exactly that level
    /// becomes the node, is linked to the cursor one level up, and is indexed. A deeper row with no
    /// node yet at that level gets a placeholder parent inserted in front of it, and the loop steps
    /// back to process the placeholder first.
    /// </summary>
    private void InitializeGlAcctTree(SynchronizedObservableCollection<GLAccts> accts)
    {
        GLAccts currentLevel1 = null;
        GLAccts currentLevel2 = null;
        GLAccts currentLevel3 = null;
        GLAccts currentLevel4 = null;
        GLAccts currentLevel5 = null;
        GLAccts currentLevel6 = null;
        GLAccts currentLevel7 = null;
        GLAccts currentLevel8 = null;

        // Placeholder IDs start at int.MaxValue minus one and count down by one per inserted
        // placeholder, so the first two get 2147483646 and 2147483645. They go into the indexes
        // like real IDs, so GetAccountId and GetGlAcctsFromId can return them.
        var placeholderId = int.MaxValue;
        placeholderId--;

        // Level-1 nodes are gathered here and copied into RootList after the loop finishes.
        var levelOnes = new ObservableCollection<GLAccts>();

        for (var i = 0; i < accts.Count; i++)
        {
            var currentAcct = accts[i];

            // Each row's child list is created if needed and then emptied, so its only children
            // are those linked in this pass.
            currentAcct.ChildAccountList ??= [];

            currentAcct.ChildAccountList.Clear();

            // The nested checks set the level to the position of the last non-empty segment, with
            // gaps counted as part of the path. Example: segments 10, empty, 300 and nothing after
            // give level 3, not level 1.
            currentAcct.AcctLevel = 8;
            if (string.IsNullOrEmpty(currentAcct.Acct8))
            {
                currentAcct.AcctLevel = 7;
                if (string.IsNullOrEmpty(currentAcct.Acct7))
                {
                    currentAcct.AcctLevel = 6;
                    if (string.IsNullOrEmpty(currentAcct.Acct6))
                    {
                        currentAcct.AcctLevel = 5;
                        if (string.IsNullOrEmpty(currentAcct.Acct5))
                        {
                            currentAcct.AcctLevel = 4;
                            if (string.IsNullOrEmpty(currentAcct.Acct4))
                            {
                                currentAcct.AcctLevel = 3;
                                if (string.IsNullOrEmpty(currentAcct.Acct3))
                                {
                                    currentAcct.AcctLevel = 2;
                                    if (string.IsNullOrEmpty(currentAcct.Acct2))
                                    {
                                        currentAcct.AcctLevel = 1;
                                        if (string.IsNullOrEmpty(currentAcct.Acct1))
                                        {
                                            currentAcct.AcctLevel = 0;
                                            // A row with all eight segments empty is dropped from
                                            // the collection. The index steps back because the
                                            // next row has shifted into position i.
                                            accts.RemoveAt(i);
                                            i--;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A row whose first segment differs from the current level-1 node, compared without
            // case, starts a new top-level branch and resets every deeper cursor.
            if (currentLevel1 == null || !string.Equals(currentAcct.Acct1, currentLevel1.Acct1, StringComparison.OrdinalIgnoreCase))
            {
                currentLevel1 = currentAcct;
                currentLevel2 = null;
                currentLevel3 = null;
                currentLevel4 = null;
                currentLevel5 = null;
                currentLevel6 = null;
                currentLevel7 = null;
                currentLevel8 = null;
                if (currentAcct.AcctLevel == 1)
                {
                    levelOnes.Add(currentAcct);
                    // TryAdd keeps the first account seen with a given ID or scanner code, so a
                    // later duplicate is left out of those indexes.
                    AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                    if (!AccountLevelIndex.ContainsKey(currentAcct.AcctLevel))
                    {
                        AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                    }
                    else if (!AccountLevelIndex[currentAcct.AcctLevel].Contains(currentAcct))
                    {
                        AccountLevelIndex[currentAcct.AcctLevel].Add(currentAcct);
                    }

                    if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                    {
                        ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                    }
                }
                else
                {
                    // The branch has no level-1 row of its own, so a placeholder named Auto Added
                    // with the same first segment is inserted before this row. Stepping i back and
                    // clearing the level-1 cursor makes the next iteration process the placeholder
                    // as the new level-1 node, and then this row again under it. Example: if the
                    // first row is 10-200, placeholder 10 is inserted and becomes a root, and
                    // 10-200 then attaches to it as a level-2 child.
                    var newacct = new GLAccts() { Acct1 = currentAcct.Acct1, AcctName = "Auto Added", AutoIncrementID = placeholderId-- };
                    accts.Insert(i, newacct);
                    i--;
                    currentLevel1 = null;
                }
            }
            else
            {
                // Within the same top-level branch, each level from 2 to 7 repeats one step. It
                // compares the row's segment with that level's cursor, then links the row or
                // inserts a placeholder, then falls through to the next level.
                if (currentAcct.AcctLevel >= 2)
                {
                    if (currentLevel2 == null || !string.Equals(currentAcct.Acct2, currentLevel2.Acct2, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel2 = currentAcct;
                        currentLevel3 = null;
                        currentLevel4 = null;
                        currentLevel5 = null;
                        currentLevel6 = null;
                        currentLevel7 = null;
                        currentLevel8 = null;
                        if (currentAcct.AcctLevel == 2)
                        {
                            // The level-2 node is linked to the current level-1 node in both
                            // directions and then indexed.
                            currentAcct.Parent = currentLevel1;
                            currentLevel1.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(currentAcct.Acct2))
                            {
                                // An empty segment in the middle of a deeper path is replaced with
                                // the literal text NULL on the row itself, so the placeholder and
                                // the row share a comparable segment value. Example: 10, empty,
                                // 300 becomes 10, NULL, 300 under a new placeholder 10-NULL.
                                currentAcct.Acct2 = "NULL";
                            }
                            // The placeholder copies the segments above it from the current
                            // cursors and takes the name of the node one level up. The continue
                            // skips the deeper checks, so the placeholder is handled on the next
                            // iteration.
                            var newacct = new GLAccts() { Acct1 = currentLevel1.Acct1, Acct2 = currentAcct.Acct2, AcctName = currentLevel1.AcctName, AutoIncrementID = placeholderId-- };
                            accts.Insert(i, newacct);
                            i--;
                            currentLevel2 = null;
                            continue;
                        }
                    }
                }

                if (currentAcct.AcctLevel >= 3)
                {
                    if (currentLevel3 == null || !string.Equals(currentAcct.Acct3, currentLevel3.Acct3, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel3 = currentAcct;
                        currentLevel4 = null;
                        currentLevel5 = null;
                        currentLevel6 = null;
                        currentLevel7 = null;
                        currentLevel8 = null;
                        if (currentAcct.AcctLevel == 3)
                        {
                            currentAcct.Parent = currentLevel2;
                            currentLevel2?.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(currentAcct.Acct3))
                            {
                                currentAcct.Acct3 = "NULL";
                            }
                            var newacct = new GLAccts() { Acct1 = currentLevel1.Acct1, Acct2 = currentLevel2?.Acct2, Acct3 = currentAcct.Acct3, AcctName = currentLevel2?.AcctName, AutoIncrementID = placeholderId-- };
                            accts.Insert(i, newacct);
                            i--;
                            currentLevel3 = null;
                            continue;
                        }
                    }
                }

                if (currentAcct.AcctLevel >= 4)
                {
                    if (currentLevel4 == null || !string.Equals(currentAcct.Acct4, currentLevel4.Acct4, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel4 = currentAcct;
                        currentLevel5 = null;
                        currentLevel6 = null;
                        currentLevel7 = null;
                        currentLevel8 = null;
                        if (currentAcct.AcctLevel == 4)
                        {
                            currentAcct.Parent = currentLevel3;
                            currentLevel3?.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(currentAcct.Acct4))
                            {
                                currentAcct.Acct4 = "NULL";
                            }
                            var newacct = new GLAccts()
                            {
                                Acct1 = currentLevel1.Acct1,
                                Acct2 = currentLevel2?.Acct2,
                                Acct3 = currentLevel3?.Acct3,
                                Acct4 = currentAcct.Acct4,
                                AcctName = currentLevel3?.AcctName,
                                AutoIncrementID = placeholderId--
                            };
                            accts.Insert(i, newacct);
                            i--;
                            currentLevel4 = null;
                            continue;
                        }
                    }
                }

                if (currentAcct.AcctLevel >= 5)
                {
                    if (currentLevel5 == null || !string.Equals(currentAcct.Acct5, currentLevel5.Acct5, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel5 = currentAcct;
                        currentLevel6 = null;
                        currentLevel7 = null;
                        currentLevel8 = null;
                        if (currentAcct.AcctLevel == 5)
                        {
                            currentAcct.Parent = currentLevel4;
                            currentLevel4?.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(currentAcct.Acct5))
                            {
                                currentAcct.Acct5 = "NULL";
                            }
                            var newacct = new GLAccts()
                            {
                                Acct1 = currentLevel1.Acct1,
                                Acct2 = currentLevel2?.Acct2,
                                Acct3 = currentLevel3?.Acct3,
                                Acct4 = currentLevel4?.Acct4,
                                Acct5 = currentAcct.Acct5,
                                AcctName = currentLevel4?.AcctName,
                                AutoIncrementID = placeholderId--
                            };
                            accts.Insert(i, newacct);
                            i--;
                            currentLevel5 = null;
                            continue;
                        }
                    }
                }

                if (currentAcct.AcctLevel >= 6)
                {
                    if (currentLevel6 == null || !string.Equals(currentAcct.Acct6, currentLevel6.Acct6, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel6 = currentAcct;
                        currentLevel7 = null;
                        currentLevel8 = null;
                        if (currentAcct.AcctLevel == 6)
                        {
                            currentAcct.Parent = currentLevel5;
                            currentLevel5?.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(currentAcct.Acct6))
                            {
                                currentAcct.Acct6 = "NULL";
                            }
                            var newacct = new GLAccts()
                            {
                                Acct1 = currentLevel1.Acct1,
                                Acct2 = currentLevel2?.Acct2,
                                Acct3 = currentLevel3?.Acct3,
                                Acct4 = currentLevel4?.Acct4,
                                Acct5 = currentLevel5?.Acct5,
                                Acct6 = currentAcct.Acct6,
                                AcctName = currentLevel5?.AcctName,
                                AutoIncrementID = placeholderId--
                            };
                            accts.Insert(i, newacct);
                            i--;
                            currentLevel6 = null;
                            continue;
                        }
                    }
                }

                if (currentAcct.AcctLevel >= 7)
                {
                    if (currentLevel7 == null || !string.Equals(currentAcct.Acct7, currentLevel7.Acct7, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel7 = currentAcct;
                        currentLevel8 = null;
                        if (currentAcct.AcctLevel == 7)
                        {
                            currentAcct.Parent = currentLevel6;
                            currentLevel6?.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(currentAcct.Acct7))
                            {
                                currentAcct.Acct7 = "NULL";
                            }
                            var newacct = new GLAccts()
                            {
                                Acct1 = currentLevel1.Acct1,
                                Acct2 = currentLevel2?.Acct2,
                                Acct3 = currentLevel3?.Acct3,
                                Acct4 = currentLevel4?.Acct4,
                                Acct5 = currentLevel5?.Acct5,
                                Acct6 = currentLevel6?.Acct6,
                                Acct7 = currentAcct.Acct7,
                                AcctName = currentLevel6?.AcctName,
                                AutoIncrementID = placeholderId--
                            };
                            accts.Insert(i, newacct);
                            i--;
                            currentLevel7 = null;
                            continue;
                        }
                    }
                }

                // A level-8 row is always a leaf. A row that repeats the segments of the current
                // level-8 node, ignoring case, is skipped and gets no parent and no index entries.
                // The same holds at every level for a row equal to the node already there.
                if (currentAcct.AcctLevel == 8)
                {
                    if (currentLevel8 == null || !string.Equals(currentAcct.Acct8, currentLevel8.Acct8, StringComparison.OrdinalIgnoreCase))
                    {
                        currentLevel8 = currentAcct;
                        if (currentAcct.AcctLevel == 8)
                        {
                            currentAcct.Parent = currentLevel7;
                            currentLevel7?.ChildAccountList?.Add(currentAcct);
                            AccountIndex.TryAdd(currentAcct.AutoIncrementID, currentAcct);
                            if (!AccountLevelIndex.TryGetValue(currentAcct.AcctLevel, out List<GLAccts> alist))
                            {
                                AccountLevelIndex.Add(currentAcct.AcctLevel, [currentAcct]);
                            }
                            else
                            {
                                alist.Add(currentAcct);
                            }

                            if (!string.IsNullOrEmpty(currentAcct.ScannerCode))
                            {
                                ScanCodeIndex.TryAdd(currentAcct.ScannerCode, currentAcct);
                            }
                        }
                        else
                        {
                            WpfMessageBox.Show(currentAcct.DisplayAccount, "error");
                        }
                    }
                }
            }
        }

        // The roots are added to RootList only after every row is linked, so each root is added
        // with its branch already complete.
        foreach (var t in levelOnes)
        {
            RootList.Add(t);
        }
    }

    /// <summary>
    /// Returns a new list of the accounts that pass the filters, in input order. A null list gives
    /// an empty list, and null filters give an unfiltered copy.
    /// </summary>
    public static List<GLAccts> FilterAccounts(IEnumerable<GLAccts> unfilteredList, int level, int accountLevelsUsed, FilterSettings filters)
    {
        if (unfilteredList == null)
        {
            return [];
        }

        if (filters == null)
        {
            return unfilteredList.ToList();
        }

        var returnlist = new List<GLAccts>();
        foreach (var account in unfilteredList)
        {
            // Retired accounts are dropped only when ExcludeRetired is set, and a null
            // RetiredAccount counts as not retired.
            if (filters.ExcludeRetired)
            {
                if (account.RetiredAccount.GetValueOrDefault())
                {
                    continue;
                }
            }

            // The account-type check applies only at the level equal to accountLevelsUsed minus
            // one. With 4 levels used, only calls with level 3 perform it.
            if (level == accountLevelsUsed - 1 && !string.IsNullOrEmpty(filters.ValidAccountTypes))
            {
                // ValidAccountTypes is searched as text, so any account type that occurs in it
                // passes. Example: with EL, types E and L pass and X is dropped. A null type
                // becomes the empty string, which every string contains, so accounts without a
                // type pass.
                if (!filters.ValidAccountTypes.Contains(account.AcctType ?? string.Empty))
                {
                    continue;
                }
            }

            // A null ValidFund lets every first segment through; otherwise the account's first
            // segment must be contained in it.
            if (filters.ValidFund == null || filters.ValidFund.Contains(account.Acct1))
            {
                returnlist.Add(account);
            }
        }

        return returnlist;
    }

    /// <summary>
    /// Builds one batch of UPDATE statements that renames account segments from origAcctNumArray to
    /// newAcctNumArray, in GLAccts and in the account columns of related tables. Both arrays are
    /// read at indexes 0 to 7. Each statement matches rows by the original segments up to the first
    /// empty one, so it reaches the account and every row beneath it. Each statement sets only the
    /// segments 2 to 8 that changed; segment 1 is matched but never set.
    /// </summary>
    public static string GetAccountSqlUpdateString(string[] origAcctNumArray, string[] newAcctNumArray)
    {
        // Example: original 10, 200, 300 and new 10, 250 give UPDATE GLAccts SET Acct2 = '250'
        // WHERE Acct1='10' AND Acct2='200' AND Acct3='300'. A row 10-200-300-400 also matches and
        // keeps its fourth segment.
        var sql = $@"UPDATE GLAccts SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql += GetWhereString(origAcctNumArray, "Acct");
        sql += "; ";
        // Only the GLTrans update stamps ChangedDate and ChangedBy. The date is formatted in the
        // invariant sortable (s) form.
        var sql2 = $@"UPDATE GLTrans SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")}, ChangedDate='{DateTime.Now:s}', ChangedBy='MT:{EscapeSql(StaticData.GaltezaUserName)}' WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql2 += GetWhereString(origAcctNumArray, "Acct");
        sql2 += "; ";
        // BillingCodes holds two sets of account columns, so it gets one statement for the DRAcct
        // columns and one for the CRAcct columns.
        var sql3 = $@"UPDATE BillingCodes SET {GetSetString(origAcctNumArray, newAcctNumArray, "DRAcct")} WHERE DRAcct1='{EscapeSql(origAcctNumArray[0])}'";
        sql3 += GetWhereString(origAcctNumArray, "DRAcct");
        sql3 += "; ";
        sql3 += $@"UPDATE BillingCodes SET {GetSetString(origAcctNumArray, newAcctNumArray, "CRAcct")} WHERE CRAcct1='{EscapeSql(origAcctNumArray[0])}'";
        sql3 += GetWhereString(origAcctNumArray, "CRAcct");
        sql3 += "; ";
        var sql4 = $@"UPDATE Customers SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql4 += GetWhereString(origAcctNumArray, "Acct");
        sql4 += "; ";
        // FixedAss is updated for both its DebitAcct and CreditAcct columns, while Inventor below
        // is updated only for CreditAcct.
        var sql5 = $@"UPDATE FixedAss SET {GetSetString(origAcctNumArray, newAcctNumArray, "DebitAcct")} WHERE DebitAcct1='{EscapeSql(origAcctNumArray[0])}'";
        sql5 += GetWhereString(origAcctNumArray, "DebitAcct");
        sql5 += "; ";
        sql5 += $@"UPDATE FixedAss SET {GetSetString(origAcctNumArray, newAcctNumArray, "CreditAcct")} WHERE CreditAcct1='{EscapeSql(origAcctNumArray[0])}'";
        sql5 += GetWhereString(origAcctNumArray, "CreditAcct");
        sql5 += "; ";
        var sql6 = $@"UPDATE Inventor SET {GetSetString(origAcctNumArray, newAcctNumArray, "CreditAcct")} WHERE CreditAcct1='{EscapeSql(origAcctNumArray[0])}'";
        sql6 += GetWhereString(origAcctNumArray, "CreditAcct");
        sql6 += "; ";
        var sql7 = $@"UPDATE PRTypes SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql7 += GetWhereString(origAcctNumArray, "Acct");
        sql7 += "; ";
        var sql8 = $@"UPDATE VendFile SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql8 += GetWhereString(origAcctNumArray, "Acct");
        sql8 += "; ";
        var sql9 = $@"UPDATE APPay SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql9 += GetWhereString(origAcctNumArray, "Acct");
        sql9 += "; ";
        var sql10 = $@"UPDATE APPrepay SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql10 += GetWhereString(origAcctNumArray, "Acct");
        sql10 += "; ";
        var sql11 = $@"UPDATE BnkTypes SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql11 += GetWhereString(origAcctNumArray, "Acct");
        sql11 += "; ";
        var sql12 = $@"UPDATE Post SET {GetSetString(origAcctNumArray, newAcctNumArray, "Acct")} WHERE Acct1='{EscapeSql(origAcctNumArray[0])}'";
        sql12 += GetWhereString(origAcctNumArray, "Acct");
        sql12 += "; ";
        // The statements are returned as one semicolon-separated string; running them is left to
        // the caller.
        return sql + sql2 + sql3 + sql4 + sql5 + sql6 + sql7 + sql8 + sql9 + sql10 + sql11 + sql12;
    }

    /// <summary>
    /// Reads GLAccts afresh into its own table, finds every level whose parent row is missing, and
    /// saves a new parent row for each in one transaction. It walks the rows with the same eight
    /// cursors as InitializeGlAcctTree but only records placeholders; nothing is linked or indexed.
    /// When no parent is missing, nothing is written.
    /// </summary>
    public static async Task UpdateAccounts(ISqlInterfaceCalls wahooConnection)
    {
        var acctTable = new WahooTable<GLAccts>() { PortalInterfaceCalls = wahooConnection, UserId = StaticData.GaltezaUserId };
        acctTable.Rows.SuppressChangeNotifications = true;
        // This read uses its own table and does not touch AccountTable or the indexes.
        await acctTable.PrepareWahooQueryAndReadResults(@"SELECT * FROM GLAccts ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8");
        acctTable.Rows.SuppressChangeNotifications = false;
        GLAccts currentLevel1 = null;
        GLAccts currentLevel2 = null;
        GLAccts currentLevel3 = null;
        GLAccts currentLevel4 = null;
        GLAccts currentLevel5 = null;
        GLAccts currentLevel6 = null;
        GLAccts currentLevel7 = null;
        GLAccts currentLevel8 = null;

        var accountList = new List<GLAccts>();

        for (var i = 0; i < acctTable.Rows.Count; i++)
        {
            var currentAcct = acctTable.Rows[i];

            // The level is set exactly as in InitializeGlAcctTree, and rows with every segment
            // empty are removed from the in-memory rows.
            currentAcct.AcctLevel = 8;
            if (string.IsNullOrEmpty(currentAcct.Acct8))
            {
                currentAcct.AcctLevel = 7;
                if (string.IsNullOrEmpty(currentAcct.Acct7))
                {
                    currentAcct.AcctLevel = 6;
                    if (string.IsNullOrEmpty(currentAcct.Acct6))
                    {
                        currentAcct.AcctLevel = 5;
                        if (string.IsNullOrEmpty(currentAcct.Acct5))
                        {
                            currentAcct.AcctLevel = 4;
                            if (string.IsNullOrEmpty(currentAcct.Acct4))
                            {
                                currentAcct.AcctLevel = 3;
                                if (string.IsNullOrEmpty(currentAcct.Acct3))
                                {
                                    currentAcct.AcctLevel = 2;
                                    if (string.IsNullOrEmpty(currentAcct.Acct2))
                                    {
                                        currentAcct.AcctLevel = 1;
                                        if (string.IsNullOrEmpty(currentAcct.Acct1))
                                        {
                                            currentAcct.AcctLevel = 0;
                                            acctTable.Rows.RemoveAt(i);
                                            i--;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When the first segment is new, the row is either a level-1 row that needs nothing
            // more, or it lacks its root. In the second case, a placeholder with ParentId 0 is
            // queued for saving, and the loop steps back to process it before this row.
            if (currentLevel1 == null || !string.Equals(currentAcct.Acct1, currentLevel1.Acct1, StringComparison.OrdinalIgnoreCase))
            {
                currentLevel1 = currentAcct;
                currentLevel2 = null;
                currentLevel3 = null;
                currentLevel4 = null;
                currentLevel5 = null;
                currentLevel6 = null;
                currentLevel7 = null;
                currentLevel8 = null;
                if (currentAcct.AcctLevel != 1)
                {
                    var newacct = new GLAccts() { Acct1 = currentAcct.Acct1, AcctName = "Auto Added", ParentId = 0 };
                    acctTable.Rows.Insert(i, newacct);
                    accountList.Add(newacct);
                    i--;
                    currentLevel1 = null;
                }

                // Every row that opens a new top-level branch stops here, so nothing below runs
                // for it.
                continue;
            }

            if (currentAcct.AcctLevel >= 2)
            {
                if (currentLevel2 == null || !string.Equals(currentAcct.Acct2, currentLevel2.Acct2, StringComparison.OrdinalIgnoreCase))
                {
                    currentLevel2 = currentAcct;
                    currentLevel3 = null;
                    currentLevel4 = null;
                    currentLevel5 = null;
                    currentLevel6 = null;
                    currentLevel7 = null;
                    currentLevel8 = null;
                    if (currentAcct.AcctLevel == 2)
                    {
                        // A row at exactly the level it just opened already exists and needs no
                        // placeholder.
                        continue;
                    }

                    // An empty segment here is normalized to null rather than "NULL" and needs no
                    // placeholder, so the row falls through to the deeper levels.
                    if (string.IsNullOrEmpty(currentAcct.Acct2))
                    {
                        currentAcct.Acct2 = null;
                    }
                    else
                    {
                        // The placeholder for a missing level-2 row takes the current level-1
                        // node's name, and that node's AutoIncrementID as ParentId. Deeper levels
                        // do the same with the node one level up.
                        var newacct = new GLAccts() { Acct1 = currentLevel1.Acct1, Acct2 = currentAcct.Acct2, AcctName = currentLevel1.AcctName, ParentId = currentLevel1.AutoIncrementID };
                        acctTable.Rows.Insert(i, newacct);
                        accountList.Add(newacct);
                        i--;
                        currentLevel2 = null;
                        continue;
                    }
                }
            }

            if (currentAcct.AcctLevel >= 3)
            {
                if (currentLevel3 == null || !string.Equals(currentAcct.Acct3, currentLevel3.Acct3, StringComparison.OrdinalIgnoreCase))
                {
                    currentLevel3 = currentAcct;
                    currentLevel4 = null;
                    currentLevel5 = null;
                    currentLevel6 = null;
                    currentLevel7 = null;
                    currentLevel8 = null;
                    if (currentAcct.AcctLevel == 3)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(currentAcct.Acct3))
                    {
                        currentAcct.Acct3 = null;
                    }
                    else
                    {
                        var newacct = new GLAccts() { Acct1 = currentLevel1.Acct1, Acct2 = currentLevel2?.Acct2, Acct3 = currentAcct.Acct3, AcctName = currentLevel2?.AcctName, ParentId = currentLevel2?.AutoIncrementID };
                        acctTable.Rows.Insert(i, newacct);
                        accountList.Add(newacct);
                        i--;
                        currentLevel3 = null;
                        continue;
                    }
                }
            }

            if (currentAcct.AcctLevel >= 4)
            {
                if (currentLevel4 == null || !string.Equals(currentAcct.Acct4, currentLevel4.Acct4, StringComparison.OrdinalIgnoreCase))
                {
                    currentLevel4 = currentAcct;
                    currentLevel5 = null;
                    currentLevel6 = null;
                    currentLevel7 = null;
                    currentLevel8 = null;

                    if (currentAcct.AcctLevel == 4)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(currentAcct.Acct4))
                    {
                        currentAcct.Acct4 = null;
                    }
                    else
                    {
                        var newacct = new GLAccts()
                        {
                            Acct1 = currentLevel1.Acct1,
                            Acct2 = currentLevel2?.Acct2,
                            Acct3 = currentLevel3?.Acct3,
                            Acct4 = currentAcct.Acct4,
                            AcctName = currentLevel3?.AcctName,
                            ParentId = currentLevel3?.AutoIncrementID
                        };
                        acctTable.Rows.Insert(i, newacct);
                        accountList.Add(newacct);
                        i--;
                        currentLevel4 = null;
                        continue;
                    }
                }
            }

            if (currentAcct.AcctLevel >= 5)
            {
                if (currentLevel5 == null || !string.Equals(currentAcct.Acct5, currentLevel5.Acct5, StringComparison.OrdinalIgnoreCase))
                {
                    currentLevel5 = currentAcct;
                    currentLevel6 = null;
                    currentLevel7 = null;
                    currentLevel8 = null;
                    if (currentAcct.AcctLevel == 5)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(currentAcct.Acct5))
                    {
                        currentAcct.Acct5 = null;
                    }
                    else
                    {
                        var newacct = new GLAccts()
                        {
                            Acct1 = currentLevel1.Acct1,
                            Acct2 = currentLevel2?.Acct2,
                            Acct3 = currentLevel3?.Acct3,
                            Acct4 = currentLevel4?.Acct4,
                            Acct5 = currentAcct.Acct5,
                            AcctName = currentLevel4?.AcctName,
                            ParentId = currentLevel4?.AutoIncrementID
                        };
                        acctTable.Rows.Insert(i, newacct);
                        accountList.Add(newacct);
                        i--;
                        currentLevel5 = null;
                        continue;
                    }
                }
            }

            if (currentAcct.AcctLevel >= 6)
            {
                if (currentLevel6 == null || !string.Equals(currentAcct.Acct6, currentLevel6.Acct6, StringComparison.OrdinalIgnoreCase))
                {
                    currentLevel6 = currentAcct;
                    currentLevel7 = null;
                    currentLevel8 = null;
                    if (currentAcct.AcctLevel == 6)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(currentAcct.Acct6))
                    {
                        currentAcct.Acct6 = null;
                    }
                    else
                    {
                        var newacct = new GLAccts()
                        {
                            Acct1 = currentLevel1.Acct1,
                            Acct2 = currentLevel2?.Acct2,
                            Acct3 = currentLevel3?.Acct3,
                            Acct4 = currentLevel4?.Acct4,
                            Acct5 = currentLevel5?.Acct5,
                            Acct6 = currentAcct.Acct6,
                            AcctName = currentLevel5?.AcctName,
                            ParentId = currentLevel5?.AutoIncrementID
                        };
                        acctTable.Rows.Insert(i, newacct);
                        accountList.Add(newacct);
                        i--;
                        currentLevel6 = null;
                        continue;
                    }
                }
            }

            if (currentAcct.AcctLevel >= 7)
            {
                if (currentLevel7 == null || !string.Equals(currentAcct.Acct7, currentLevel7.Acct7, StringComparison.OrdinalIgnoreCase))
                {
                    currentLevel7 = currentAcct;
                    currentLevel8 = null;
                    if (currentAcct.AcctLevel == 7)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(currentAcct.Acct7))
                    {
                        currentAcct.Acct7 = null;
                    }
                    else
                    {
                        var newacct = new GLAccts()
                        {
                            Acct1 = currentLevel1.Acct1,
                            Acct2 = currentLevel2?.Acct2,
                            Acct3 = currentLevel3?.Acct3,
                            Acct4 = currentLevel4?.Acct4,
                            Acct5 = currentLevel5?.Acct5,
                            Acct6 = currentLevel6?.Acct6,
                            Acct7 = currentAcct.Acct7,
                            AcctName = currentLevel6?.AcctName,
                            ParentId = currentLevel6?.AutoIncrementID
                        };
                        acctTable.Rows.Insert(i, newacct);
                        accountList.Add(newacct);
                        i--;
                        currentLevel7 = null;
                        continue;
                    }
                }
            }

            // Past level 7, only level-8 rows remain to be tracked, and a repeated level-8 row is
            // skipped.
            if (currentAcct.AcctLevel != 8)
            {
                continue;
            }

            if (currentLevel8 != null && string.Equals(currentAcct.Acct8, currentLevel8.Acct8, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            currentLevel8 = currentAcct;
            if (currentAcct.AcctLevel != 8)
            {
                WpfMessageBox.Show(currentAcct.DisplayAccount, "error");
            }
        }

        // No missing parents means no write and no transaction.
        if (accountList.Count == 0)
        {
            return;
        }

        // The read rows are cleared so that the new rows created below are the table's only rows
        // when it is saved. Each queued placeholder is copied field by field into a row from
        // NewRow and marked not retired.
        acctTable.Rows.Clear();
        foreach (var acct in accountList)
        {
            var copyAcct = acctTable.NewRow(true);
            copyAcct.Acct1 = acct.Acct1;
            copyAcct.Acct2 = acct.Acct2;
            copyAcct.Acct3 = acct.Acct3;
            copyAcct.Acct4 = acct.Acct4;
            copyAcct.Acct5 = acct.Acct5;
            copyAcct.Acct6 = acct.Acct6;
            copyAcct.Acct7 = acct.Acct7;
            copyAcct.Acct8 = acct.Acct8;
            copyAcct.AcctName = acct.AcctName;
            copyAcct.ParentId = acct.ParentId;
            copyAcct.RetiredAccount = false;
        }

        // The save runs inside a transaction. A failure rolls it back and is rethrown, wrapped in
        // a new exception with the original as its inner exception, so a failed save leaves none
        // of the new rows committed.
        var transId = await acctTable.PortalInterfaceCalls.TransactionMaintAsync(0, TransactionActionEnum.Start);
        try
        {
            await acctTable.UpdateAsync(transId);
            await acctTable.PortalInterfaceCalls.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
        }
        catch (Exception err)
        {
            await acctTable.PortalInterfaceCalls.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
            throw new Exception("There was an issue saving the missing accounts.", err);
        }
    }

    /// <summary>
    /// Rewrites the segment values of every row in acctsToCopyTable for a copy. Each position where
    /// newAccountNumbers is non-empty and differs from origAccountLevels, ignoring case, gets the
    /// new value, and the row becomes a new insert with AutoIncrementID -1 and the Insert and Dirty
    /// flags. Positions left empty or unchanged keep the row's own value. Both arrays are read at
    /// indexes 0 to 7. Example: original 10, 200 and new 20, 200 set segment 1 of every row to 20
    /// and leave the rest.
    /// </summary>
    public void CreateDuplicateAccounts(WahooTable<GLAccts> acctsToCopyTable, string[] origAccountLevels, ObservableCollection<string> newAccountNumbers)
    {
        foreach (var newAcct in acctsToCopyTable.Rows)
        {
            for (var i = 0; i < 8; i++)
            {
                // The test does not depend on the row, so when no position differs, no row is
                // changed or marked as an insert.
                if (string.IsNullOrEmpty(newAccountNumbers[i]) || string.Equals(newAccountNumbers[i], origAccountLevels[i], StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                switch (i)
                {
                    case 0:
                        newAcct.Acct1 = newAccountNumbers[0];
                        // The ID -1 and the Insert and Dirty flags are set for each changed
                        // position, and setting them more than once for one row gives the same
                        // result.
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 1:
                        newAcct.Acct2 = newAccountNumbers[1];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 2:
                        newAcct.Acct3 = newAccountNumbers[2];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 3:
                        newAcct.Acct4 = newAccountNumbers[3];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 4:
                        newAcct.Acct5 = newAccountNumbers[4];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 5:
                        newAcct.Acct6 = newAccountNumbers[5];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 6:
                        newAcct.Acct7 = newAccountNumbers[6];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                    case 7:
                        newAcct.Acct8 = newAccountNumbers[7];
                        newAcct.AutoIncrementID = -1;
                        newAcct.WahooModified = WahooRecordStatus.Insert | WahooRecordStatus.Dirty;
                        break;
                }
            }
        }


    }

    /// <summary>
    /// Finds a leaf account from a level value and a content value. Among accounts at the given
    /// level whose AccountLevelValue equals lookupvalue, ignoring case, it keeps those that are, or
    /// sit below, an account whose AcctContent equals acccontent. It returns the first descendant
    /// of those accounts at the deepest level in use. Empty inputs, or a level deeper than the
    /// levels in use, return null. Example: with 8 levels in use and level 6, a matching level-6
    /// account under the right content returns its first level-8 descendant.
    /// </summary>
    public GLAccts GetAccountFromContent(string acccontent, string lookupvalue, int level = 6)
    {
        if (string.IsNullOrEmpty(acccontent))
        {
            return null;
        }
        if (string.IsNullOrEmpty(lookupvalue))
        {
            return null;
        }

        if (AppSettings.SysNumberOfAccountLevelsUsed < level)
        {
            return null;
        }
        var acctList = AccountLevelIndex[level].Where(wh => string.Compare(wh.AccountLevelValue, lookupvalue, true) == 0);

        foreach (var acct in acctList)
        {
            if (acct == null)
            {
                continue;
            }
            // The content test walks up from the candidate itself, so a match on the candidate's
            // own AcctContent also counts.
            if (!GetParentAcctContent(acct, acccontent))
            {
                continue;
            }

            var levelChildren = new List<GLAccts>();
            // A candidate with no descendant at the deepest level is passed over, and the next
            // candidate is tried. When level equals the number of levels in use, the candidates
            // are already at the deepest level and have no descendants there, so the result is
            // null.
            GetLevelChildren(acct, AppSettings.SysNumberOfAccountLevelsUsed, ref levelChildren, true);
            if (levelChildren.Count > 0)
            {
                return levelChildren[0];
            }
        }

        return null;
    }

    /// <summary>
    /// Walks up the Parent chain from gla, including gla itself, and returns true at the first
    /// account whose AcctContent equals content without regard to case. Reaching a null parent
    /// returns false.
    /// </summary>
    private bool GetParentAcctContent(GLAccts gla, string content)
    {
        if (gla == null)
        {
            return false;
        }
        if (string.Compare(gla.AcctContent, content, true) == 0)
        {
            return true;
        }
        return GetParentAcctContent(gla.Parent, content);
    }

    /// <summary>
    /// Adds to acctsToCopyTable a new row for each ancestor of origAcct that has no counterpart
    /// under the new segment values, starting with the direct parent and moving up. An ancestor at
    /// level L maps to the first L values of newAccountNumbers. The walk stops at the first
    /// ancestor whose counterpart already exists, either in the loaded tree through GetAccountId or
    /// among the rows of acctsToCopyTable, and does not look further up.
    /// </summary>
    public void BackfillAccounts(WahooTable<GLAccts> acctsToCopyTable, GLAccts origAcct, ObservableCollection<string> newAccountNumbers)
    {


        var nextParent = origAcct.Parent;
        // i is the zero-based index of the deepest segment the current ancestor's counterpart
        // uses, and it drops by one for each step up the Parent chain. Example: origAcct at level
        // 4 with new values 20, 200, 300, 400 first checks 20-200-300 for the level-3 parent, then
        // 20-200 for the level-2 grandparent. An account without a parent starts at -1 and adds
        // nothing.
        for (var i = (nextParent?.AcctLevel ?? 0) - 1; i >= 0; i--)
        {
            if (nextParent == null)
            {
                break;
            }

            var newAccountLevels = new string[8];

            // Only the leading i + 1 new values are copied, and the rest of the key stays null.
            for (var j = 0; j <= i; j++)
            {
                newAccountLevels[j] = newAccountNumbers[j];
            }

            var newacctId = GetAccountId(newAccountLevels[0], newAccountLevels[1], newAccountLevels[2], newAccountLevels[3], newAccountLevels[4], newAccountLevels[5], newAccountLevels[6], newAccountLevels[7]);
            // A counterpart that is not in the loaded tree may still be a row already in the copy
            // table, added by CreateDuplicateAccounts or by an earlier call of this method. All
            // eight segments must match without regard to case, and null matches null.
            var hardId = newacctId ?? acctsToCopyTable.Rows.FirstOrDefault(fd =>
                            string.Equals(fd.Acct1, newAccountLevels[0], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct2, newAccountLevels[1], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct3, newAccountLevels[2], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct4, newAccountLevels[3], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct5, newAccountLevels[4], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct6, newAccountLevels[5], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct7, newAccountLevels[6], StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(fd.Acct8, newAccountLevels[7], StringComparison.OrdinalIgnoreCase))?.AutoIncrementID;

            if (hardId != null)
            {
                break;
            }

            // The new row takes the counterpart's segments, storing a null first segment as an
            // empty string, and copies the ancestor's name, type, content, misc fields, retirement
            // fields and other descriptive fields.
            var newparent = acctsToCopyTable.NewRow(true);
            newparent.Acct1 = newAccountLevels[0]??string.Empty;
            newparent.Acct2 = newAccountLevels[1];
            newparent.Acct3 = newAccountLevels[2];
            newparent.Acct4 = newAccountLevels[3];
            newparent.Acct5 = newAccountLevels[4];
            newparent.Acct6 = newAccountLevels[5];
            newparent.Acct7 = newAccountLevels[6];
            newparent.Acct8 = newAccountLevels[7];
            newparent.AcctName = nextParent.AcctName;
            newparent.AcctType = nextParent.AcctType;
            newparent.AcctContent = nextParent.AcctContent;
            newparent.MiscCode = nextParent.MiscCode;
            newparent.MiscDescription = nextParent.MiscDescription;
            newparent.MiscNumber = nextParent.MiscNumber;
            newparent.RetiredAccount = nextParent.RetiredAccount;
            newparent.RetiredDate = nextParent.RetiredDate;
            newparent.AccountLevel = nextParent.AccountLevel;
            newparent.Act51LineId = nextParent.Act51LineId;
            newparent.Act51Category = nextParent.Act51Category;

            // Moving to the grandparent pairs with i dropping by one, so each Parent is taken to
            // sit exactly one level above its child, as the tree build links them.
            nextParent = nextParent.Parent;
        }


    }

    /// <summary>
    /// Builds the SET list for segments 2 to 8 only, using columnStub plus the segment number as
    /// the column name. A segment is set when its new value is non-empty and differs from the
    /// original without regard to case. Example: original 10, 200, 300 and new 10, 250, 350 with
    /// stub Acct give Acct2 = '250', Acct3 = '350'.
    /// </summary>
    private static string GetSetString(string[] origAcctNumArray, string[] newAcctNumArray, string columnStub)
    {
        var setString = string.Empty;

        for (var i = 1; i < 8; i++)
        {
            if (!string.IsNullOrEmpty(newAcctNumArray[i]) && !string.Equals(newAcctNumArray[i], origAcctNumArray[i], StringComparison.OrdinalIgnoreCase))
            {
                setString += columnStub + (i + 1) + $" = '{EscapeSql(newAcctNumArray[i])}', ";
            }
        }

        if (setString != string.Empty)
        {
            // The comma and space after the last pair are cut off. When nothing changed, the
            // result is an empty string.
            setString = setString[..^2];
        }

        return setString;
    }

    /// <summary>
    /// Builds the AND conditions from the original values for segments 2 onward, stopping at the
    /// first empty one; the caller matches segment 1. Example: original 10, 200, empty, 400 gives
    /// only AND Acct2='200', so segment 4 plays no part.
    /// </summary>
    private static string GetWhereString(string[] origAcctNumArray, string columnStub)
    {
        var whereString = string.Empty;
        for (var i = 1; i < 8; i++)
        {
            if (string.IsNullOrEmpty(origAcctNumArray[i]))
            {
                break;
            }
            whereString += $" AND {columnStub}{i + 1}='{EscapeSql(origAcctNumArray[i])}'";
        }

        return whereString;
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example a'b
    /// becomes a''b. Null stays null, which string interpolation renders as nothing.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value?.Replace("'", "''");
    }
}
