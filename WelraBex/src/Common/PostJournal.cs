/*
 * Edits one general-ledger journal through three tables on a single connection. The Post table
 * holds the working copy, the GLTrans table holds the committed lines, and JrnlDscr holds the
 * journal header. LoadJournalAsync locks the journal, reads all three tables and, if no working
 * copy exists yet, seeds Post rows from the GLTrans rows. CommitJournalAsync reconciles GLTrans
 * with the Post rows by TransactionId and saves the header. UnloadAsync unlocks the journal and
 * removes the working copy. The loaded rows, JournalDescription and JournalNbr are shared state
 * that the save and commit methods expect LoadJournalAsync or the caller to have set.
 */
using WahooORM;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using static System.String;

namespace WelraBex.Common
{
    public class PostJournal : IDisposable
    {
        private bool _disposed;

        public JrnlDscr? JournalDescription { get; set; }

        /// <summary>
        /// Created on the same connection and message owner, so lock calls share the connection the
        /// tables use.
        /// </summary>
        public readonly JournalLock JournalLock;
        public readonly WahooTable<GLTrans> GlTransJournalTable;
        public WahooTable<Post> PostJournalTable { get; }
        public readonly WahooTable<JrnlDscr> JournalDescriptionTable;

        /// <summary>
        /// -1 means no journal number yet. LoadJournalAsync sets it from the lock result, and
        /// SaveGlTransJournal allocates a new one when it is 0 or less.
        /// </summary>
        public int JournalNbr { get; set; } = -1;

        private readonly ISqlInterfaceCalls _wahooConnection;
        private readonly MenuId _menuItem;
        private readonly Window? _msgOwner;

        /// <summary>
        /// All three tables are given the same connection and user id.
        /// </summary>
        public PostJournal(int pUserId, ISqlInterfaceCalls pWahooConnection, Window? msgOwner = null, MenuId menuItem = MenuId.None)
        {
            _wahooConnection = pWahooConnection;
            JournalLock = new JournalLock(_wahooConnection, msgOwner, menuItem);
            GlTransJournalTable = new WahooTable<GLTrans>(_wahooConnection)
            {
                UserId = pUserId
            };
            JournalDescriptionTable = new WahooTable<JrnlDscr>(_wahooConnection)
            {
                UserId = pUserId
            };
            PostJournalTable = new WahooTable<Post>(_wahooConnection)
            {
                UserId = pUserId
            };
            _menuItem = menuItem;
            _msgOwner = msgOwner;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing also disposes the connection passed to the constructor, so this instance takes
        /// ownership of it. A second call returns early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                JournalDescription = null;
                GlTransJournalTable.Dispose();
                PostJournalTable.Dispose();
                JournalDescriptionTable.Dispose();
                _wahooConnection.Dispose();
            }
            _disposed = true;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; O'Neil
        /// becomes O''Neil. A null value stays null.
        /// </summary>
        private static string? EscapeSql(string? value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Assumes LoadJournalAsync or DuplicateJournalAsync has filled both tables. GLTrans rows
        /// are updated, deleted or added to match the Post rows, then the header is saved, all
        /// under transId.
        /// </summary>
        public async Task CommitJournalAsync(int transId, int journalNumber, string descriptionString, string soe, int? payrollId)
        {
            // the gltrans journal is being created or updated with data from the postjournal
            // so first delete any gltrans rows that no longer exist in postjournal
            foreach (var glRow in GlTransJournalTable.Rows)
            {
                // find the post row
                if (!PostJournalTable.Rows.All(po => po.TransactionId != glRow.TransactionId))
                {
                    continue;
                }
                GlTransJournalTable.DeleteRow(glRow);
            }
            // then copy the data from postjournal to gltrans journal and delete the post table
            foreach (var post in PostJournalTable.Rows)
            {
                // The post row already has a gltrans row. Copy the post row onto the gltrans row
                if (post.TransactionId is not null 
                    && post.TransactionId != 0)
                {
                    // find the gltrans row
                    var glRow = GlTransJournalTable.Rows.FirstOrDefault(tr => tr.TransactionId == post.TransactionId);
                    if (glRow == null)
                    {
                        // don't do anything if we can't find the corresponding glrow. It was deleted in LoadJournalAsync
                        continue;
                    }
                    CopyTransaction(post, glRow);
                    glRow.WahooModified = WahooRecordStatus.Updated;
                    continue;
                }
                // The post row doesn't have a gltrans row, so create one from the post row data
                post.TransactionId = 0;
                post.WahooModified = WahooRecordStatus.Deleted;
                var newRow = GlTransJournalTable.NewRow();
                CopyTransaction(post, newRow);
                newRow.WahooModified = WahooRecordStatus.New;
            }
            // GLTrans is saved before the header, and both use the same transId.
            await GlTransJournalTable.UpdateAsync(transId);
            if (JournalDescription != null)
            {
                JournalDescription.JrnlDescription = descriptionString;
                await JournalDescriptionTable.UpdateAsync(JournalDescription, transId);
            }
            else
            {
                var journalDescriptionRow = JournalDescriptionTable.NewRow();
                journalDescriptionRow.JrnlNbr = journalNumber;
                journalDescriptionRow.JrnlDescription = descriptionString;
                journalDescriptionRow.SOE = soe;
                journalDescriptionRow.PayrollID = payrollId;
                await JournalDescriptionTable.UpdateAsync(journalDescriptionRow, transId);
            }
        }

        /// <summary>
        /// Inserts an audit row into DeletedJournals first: today's date as yyyyMMdd, the user
        /// name, the number, the description, the SOE and the reason. It then deletes the journal's
        /// Post, GLTrans and description rows by SOE and number, all under transId. In-memory rows
        /// and the lock are not changed.
        /// </summary>
        public async Task DeleteJournalAsync(int transId, int journalNumber, string journalDescription, string soe, string deleteReason)
        {
            string sql = $"INSERT INTO DeletedJournals VALUES ('{DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}', '{EscapeSql(StaticData.GaltezaUserName)}', {journalNumber}, '{EscapeSql(journalDescription)}', '{EscapeSql(soe)}', '{EscapeSql(deleteReason)}')";
            await _wahooConnection.ExecuteNonQueryAsync(sql, transId, false);
            sql = $"DELETE FROM {PostJournalTable.TableName} WHERE SOE = '{EscapeSql(soe)}' AND JrnlNbr = {journalNumber}";
            await _wahooConnection.ExecuteNonQueryAsync(sql, transId, false);
            sql = $"DELETE FROM {GlTransJournalTable.TableName} WHERE SOE = '{EscapeSql(soe)}' AND JrnlNbr = {journalNumber}";
            await _wahooConnection.ExecuteNonQueryAsync(sql, transId, false);
            sql = $"DELETE FROM {JournalDescriptionTable.TableName} WHERE SOE = '{EscapeSql(soe)}' AND JrnlNbr = {journalNumber}";
            await _wahooConnection.ExecuteNonQueryAsync(sql, transId, false);
        }

        public async Task<bool> LoadJournalAsync(int journalNbr, string soe, bool isPending, int transId = 0)
        {
            // Every query below uses the number returned by the lock call, not the journalNbr
            // argument. The rows load even when the lock is not obtained, and that outcome is the
            // return value.
            var (locked, jrnlNbr) = await JournalLock.LockAsync(soe, journalNbr, true);

            // load the complete post journal table for this transaction
            var query = "SELECT * " +
                        $"FROM {PostJournalTable.TableName} " +
                        "WHERE SOE = '" + EscapeSql(soe) + "' AND " +
                        "JrnlNbr = " + jrnlNbr;
            await PostJournalTable.PrepareWahooQueryAndReadResults(query, transId);

            // load the complete gltrans table for this transaction
            var glTransQuery = "SELECT * " +
                               $"FROM {GlTransJournalTable.TableName} " +
                               "WHERE SOE='" + EscapeSql(soe) + "' AND " +
                               "JrnlNbr=" + jrnlNbr;
            await GlTransJournalTable.PrepareWahooQueryAndReadResults(glTransQuery, transId);

            // Seeding happens only when no working copy exists. Each seeded row keeps its GLTrans
            // TransactionId, so CommitJournalAsync can match it back to its source row.
            if (PostJournalTable.Rows.Count == 0)
            {
                foreach (var glRow in GlTransJournalTable.Rows)
                {
                    var postRow = PostJournalTable.NewRow();
                    CopyTransaction(glRow, postRow);
                    postRow.WahooModified = WahooRecordStatus.New;
                    postRow.TransactionId = glRow.TransactionId;
                }
            }
        
            #region Process Description

            var descriptionquery = "SELECT * " +
                                   $"FROM {JournalDescriptionTable.TableName} WHERE " +
                                   "SOE = '" + EscapeSql(soe) + "' AND " +
                                   "JrnlNbr = " + jrnlNbr;
            await JournalDescriptionTable.PrepareWahooQueryAndReadResults(descriptionquery, transId);
            // Null when the journal has no header row, which makes CommitJournalAsync and
            // SaveGlTransJournal create one.
            JournalDescription = JournalDescriptionTable.Rows.FirstOrDefault();
            #endregion
            JournalNbr = jrnlNbr;
            return locked;
        }

        /// <summary>
        /// Adds a copy of another journal's GLTrans lines to the Post table in memory only. Nothing
        /// is saved until a commit.
        /// </summary>
        public async Task<bool> DuplicateJournalAsync(int origJournalNbr, string soe, DateTime effDate, int transId = 0)
        {
            // check to see if original journal is locked
            // if it is, we can't duplicate it, we don't want to unintentionally wipe out the lock
            var journalLockTable = new JournalLock(_wahooConnection, _msgOwner, _menuItem);
            var journalLocks = await journalLockTable.ListLocksAsync(false, soe, origJournalNbr, false);
            // Any lock on the original, whoever holds it, stops the copy and returns false.
            if (journalLocks.Any())
            {
                return false;
            }

            var origJournalTrans = new WahooTable<GLTrans>(_wahooConnection)
            {
                UserId = GlTransJournalTable.UserId
            };
            var glTransQuery = "SELECT * " + 
                               $"FROM {GlTransJournalTable.TableName} " +
                               "WHERE SOE='" + EscapeSql(soe) + "' AND " +
                               "JrnlNbr=" + origJournalNbr;
            await origJournalTrans.PrepareWahooQueryAndReadResults(glTransQuery, transId);

            foreach (var glRow in origJournalTrans.Rows)
            {
                var postRow = PostJournalTable.NewRow();
                CopyTransaction(glRow, postRow);
                postRow.CheckCleared = null;
                postRow.TimecardTransId = null;
                // The copies take the current JournalNbr, which is -1 until a journal is loaded or
                // numbered.
                postRow.JrnlNbr = JournalNbr;
                postRow.EffDate = effDate;
                postRow.PostDate = DateTime.Today;
                postRow.PostBy = StaticData.GaltezaUserName;
                postRow.ChangedDate = DateTime.Today;
                postRow.ChangedBy = StaticData.GaltezaUserName;
                postRow.WahooModified = WahooRecordStatus.New;
                // Set after CopyTransaction, which would otherwise leave the source id or 0. The
                // null makes CommitJournalAsync treat each copy as a new GLTrans row.
                postRow.TransactionId = null;
            }
            return true;
        }
        /// <summary>
        /// The lock is released only when isPending is false. Post rows are deleted and saved,
        /// which removes the working copy from the database. After that all in-memory rows and the
        /// header are cleared.
        /// </summary>
        public async Task UnloadAsync(int transId = 0, bool isPending = false)
        {
            if (!isPending)
            {
                await JournalLock.UnlockAsync();
            }

            foreach (var row in PostJournalTable.Rows)
            {
                PostJournalTable.DeleteRow(row);
            }

            await PostJournalTable.UpdateAsync(transId);
            PostJournalTable.Rows.Clear();
            GlTransJournalTable.Rows.Clear();
            JournalDescriptionTable.Rows.Clear();
            JournalDescription = null;
        }

        /// <summary>
        /// Returns 0 if journal is balanced
        /// Returns 1 if journal is not balanced
        /// Returns 2 if there is a fund that is not balanced
        /// </summary>
        /// <returns></returns>
        public int VerifyPostJournalBalance()
        {
            // Returns 1 when the lines do not sum to zero overall. Otherwise it returns 2 when any
            // Acct1 group, compared case-insensitively, does not sum to zero, and 0 when every
            // group balances. For example, amounts of 100 and -100 on two different accounts total
            // 0 but return 2.
            var totalAmount = PostJournalTable.Rows.Sum(trans => trans.Amount);
            if (totalAmount != 0)
            {
                // post journal not in balance
                return 1;
            }
            var fundQuery = PostJournalTable.Rows
                .GroupBy(row => row.Acct1, StringComparer.OrdinalIgnoreCase)
                .Select(postGroup => new
                {
                    Account = postGroup.Key,
                    Balance = postGroup.Sum(trans => trans.Amount)
                });
            foreach (var fundItem in fundQuery)
            {
                if (fundItem.Balance != 0)
                {
                    // this fund is not in balance
                    return 2;
                }
            }
            return 0;
        }

        public async Task MoveGlTransToPost()
        {
            if (GlTransJournalTable.Rows.Count > 0)
            {
                foreach (var glRow in GlTransJournalTable.Rows)
                {
                    // The copies keep the status NewRow gave them, because CopyTransData skips
                    // WahooModified.
                    var postRow = PostJournalTable.NewRow();
                    CopyTransaction(glRow, postRow);
                    // the post table won't save correctly if we leave the modified flag as New
                    // Leave the WahooRecordStatus as Unchanged
                }
            }
        }

        public async Task MovePostToGlTrans()
        {
        }

        public async Task<bool> LockJournal(string soe, int jrnlnbr)
        {
            // The third argument is false here and true in LoadJournalAsync. Only the success flag
            // is returned, and the journal number from the lock is discarded.
            var result = await JournalLock.LockAsync(soe, jrnlnbr, false);
            return result.success;
        }

        public async Task LoadGlTransTableAsync(string query, int transactionId = 0)
        {
            await GlTransJournalTable.PrepareWahooQueryAndReadResults(query, transactionId);
        }

        /// <summary>
        /// Balance is checked on the Post rows, and an imbalance throws before anything is saved.
        /// It then numbers and saves the GLTrans rows and the header under transactionId. It always
        /// returns -1 when it completes.
        /// </summary>
        public async Task<int> SaveGlTransJournal(string Description, int PayrollId, string soe, int transactionId = 0)
        {
            switch (VerifyPostJournalBalance())
            {
                case 1:
                    throw new Exception("Out of balance");
                case 2:
                    throw new Exception("Fund out of balance");
            }
            if (JournalNbr <= 0)
            {
                // increment the cogmsdb next jrnlnbr
                JournalNbr = await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(GlTransJournalTable.PortalInterfaceCalls, soe, transactionId);
            }
            var jrnlline = 1;
            foreach (var glRow in GlTransJournalTable.Rows)
            {
                // Lines are renumbered in table order from 1, so three rows become 1, 2 and 3
                // whatever they held before.
                glRow.JrnlLine = jrnlline++;
                glRow.SOE = soe;
                glRow.JrnlNbr = JournalNbr;
            }

            await GlTransJournalTable.UpdateAsync(transactionId);
            if (JournalDescription != null)
            {
                JournalDescription.JrnlDescription = Description;
                JournalDescription.PayrollID = PayrollId;
                // When no GLTrans lines remain, the existing header row is deleted instead of
                // kept.
                if (GlTransJournalTable.Rows.Count == 0)
                {
                    JournalDescriptionTable.DeleteRow(0);
                }
            }
            else
            {
                var newRow = JournalDescriptionTable.NewRow();
                newRow.SOE = soe;
                newRow.JrnlDescription = Description;
                newRow.PayrollID = PayrollId;
                newRow.JrnlNbr = JournalNbr;
            }
            await JournalDescriptionTable.UpdateAsync(transactionId);
            return -1;
        }

        public enum JournalLockAction
        {
            Active,
            Pending
        }

        public enum JournalLockStatus
        {
            Unlocked,
            Locked
        }


        /// <summary>
        /// Throws NullCopySourceException or NullCopyDestinationException on a null argument. After
        /// the shared fields are copied, TransactionId is copied by reflection when both runtime
        /// types declare it. A null id becomes 0.
        /// </summary>
        public static void CopyTransaction(TransData source, TransData destination)
        {
            if (source is null)
            {
                throw new NullCopySourceException(nameof(source) + " cannot be null.");
            }

            if (destination is null)
            {
                throw new NullCopyDestinationException(nameof(destination) + " cannot be null.");
            }

            var destPropInfo = destination.GetType().GetProperty("TransactionId");
            var sourcePropInfo = source.GetType().GetProperty("TransactionId");
            CopyTransData(source, destination);
            if (destPropInfo != null && sourcePropInfo != null)
            {
                var transId = sourcePropInfo.GetValue(source);
                destPropInfo.SetValue(destination, transId ?? 0);
            }
        }

        /// <summary>
        /// Only properties declared on TransData with both a getter and a setter are copied.
        /// WahooOrigdata and WahooModified are skipped, so the destination keeps its own record
        /// status, and callers set WahooModified themselves after copying.
        /// </summary>
        public static void CopyTransData(TransData source, TransData destination)
        {
            var tdprops = typeof(TransData).GetProperties();
            foreach (var dprop in typeof(TransData).GetProperties())
            {
                // copy only read/write properties
                if (!dprop.CanWrite || !dprop.CanRead) continue;

                foreach (var sprop in tdprops)
                {
                    if (sprop.Name != dprop.Name || !sprop.PropertyType.IsAssignableFrom(dprop.PropertyType)) continue;
                    switch (sprop.Name)
                    {
                        // don't copy these properties
                        case nameof(source.WahooOrigdata):
                        case nameof(source.WahooModified):
                            break;
                        default:
                            sprop.SetValue(destination, dprop.GetValue(source));
                            break;
                    }
                    // Stops at the first property with the same name, so each property is copied
                    // at most once.
                    break;
                }
            }
        }
    }
}
