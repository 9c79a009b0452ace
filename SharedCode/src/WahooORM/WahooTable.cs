using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using SharedCode;

namespace WahooORM;

/// <summary>
/// Rows of one database table (or query) held in memory.
/// PrepareWahooQueryAndReadResults runs a full SELECT and fills Rows, matching result columns to the
/// row class's properties by name; values as read are kept per row so changes can be found.
/// NewRow/DeleteRow/edits are written back by UpdateAsync: INSERT for new rows (AutoGen keys read back
/// into the row), UPDATE by primary key for changed rows, DELETE for rows staged in DelRows, all with
/// parameters, inside the caller's transaction when a transaction id is given.
/// Works with WahooRecord rows (which track their own change state) and with plain classes.
/// </summary>
public class WahooTable<T> : IEnumerable<T>, IDisposable where T : new()
{
    private sealed class RowState
    {
        public WahooRecordStatus Status = WahooRecordStatus.New;
        public object[] Orig;
    }

    // state of rows that are not WahooRecords, kept with the row object (rows move between tables with AddRange)
    private static readonly ConditionalWeakTable<object, RowState> _plainRowStates = new();
    private string _lastSql;
    private string _tableColumnsFor;
    private HashSet<string> _tableColumns;
    private CogSqlResults _pendingReader;
    private int _pendingTransactionId;
    private T _blankRow;

    public WahooTable()
    {
        Rows = new SynchronizedObservableCollection<T>();
        Rows.ItemAdded = OnRowAdded;
        Rows.ItemRemoved = OnRowRemoved;
        TableName = WahooMapper.TableNameOf(typeof(T));
    }

    public WahooTable(ISqlInterfaceCalls portalInterfaceCalls) : this()
    {
        PortalInterfaceCalls = portalInterfaceCalls;
    }

    /// <summary>The rows held.</summary>
    public SynchronizedObservableCollection<T> Rows { get; }

    /// <summary>Rows removed with DeleteRow that still have to be deleted from the database.</summary>
    public List<T> DelRows { get; } = new();

    /// <summary>Result (schema, reader id) of the last query.</summary>
    public CogSqlResults SqlResults { get; private set; }

    /// <summary>Columns of the last query's result.</summary>
    public SqlColumn[] SqlSchema { get; private set; } = Array.Empty<SqlColumn>();

    /// <summary>The connection used for reads and writes.</summary>
    public ISqlInterfaceCalls PortalInterfaceCalls { get; set; }

    public int UserId { get; set; }

    /// <summary>The table written by UpdateAsync: [WahooTable] of the row class, its class name, or the name given with the query.</summary>
    public string TableName { get; set; }

    /// <summary>Re-read the last query after UpdateAsync.</summary>
    public bool AutoRefresh { get; set; }

    public bool SuppressChangeNotificationsForRowsCollection
    {
        get => Rows.SuppressChangeNotifications;
        set => Rows.SuppressChangeNotifications = value;
    }

    /// <summary>Raised when a property of a row changes: (row, previous value holder - the same row, this table).</summary>
    public event Func<T, T, object, Task> RowPropertyChanged;

    #region Reading

    public Task PrepareWahooQueryAndReadResults(string tableSql = null, int transactionId = 0, bool admin = false,
        int timeoutseconds = 0, string selectQuery = null)
        => ReadAsync(tableSql ?? selectQuery, null, transactionId, admin);

    public Task PrepareWahooQueryAndReadResults(string tableSql, string tableName, int transactionId = 0)
        => ReadAsync(tableSql, tableName, transactionId, false);

    /// <summary>Reads rows of the table's row type; the type argument names the row class the query is for.</summary>
    public Task PrepareWahooQueryAndReadResults<TRow>(string tableSql, int transactionId = 0) where TRow : new()
        => ReadAsync(tableSql, null, transactionId, false);

    /// <summary>Runs the query for its schema only (no rows are kept), so NewRow and UpdateAsync know the columns.</summary>
    public Task PrepareWahooQueryOnly(string tableSql, int transactionId = 0)
        => QueryOnlyAsync(tableSql, null, transactionId);

    public Task PrepareWahooQueryOnly(string tableSql, string tableName, int transactionId = 0)
        => QueryOnlyAsync(tableSql, tableName, transactionId);

    /// <summary>First step of a two-step read: runs the query. False when it failed.</summary>
    public async Task<bool> PrepareReadAsync(string sql, string tableName, int transactionId = 0)
    {
        try
        {
            await StartQueryAsync(sql, tableName, transactionId, false);
            return true;
        }
        catch (WahooException)
        {
            return false;
        }
    }

    /// <summary>Second step of a two-step read: reads all rows of the query run by PrepareReadAsync into Rows.</summary>
    public async Task ReadAllAsync()
    {
        var rows = await ReadPendingRowsAsync();
        ReplaceRows(rows);
    }

    /// <summary>Re-runs the last query (or the one given), replacing the rows.</summary>
    public async Task RefreshTable(string sql = null)
    {
        sql ??= _lastSql;
        if (string.IsNullOrWhiteSpace(sql))
        {
            return;
        }

        await ReadAsync(sql, null, 0, false);
    }

    /// <summary>
    /// Starts re-reading the last query (or SELECT * FROM the named table/view when none was run yet)
    /// without waiting for it.
    /// </summary>
    public void ReloadTable(int transactionId = 0, string tableName = null)
    {
        var sql = _lastSql;
        if (string.IsNullOrWhiteSpace(sql))
        {
            var name = tableName ?? TableName;
            if (string.IsNullOrWhiteSpace(name) || PortalInterfaceCalls is null)
            {
                return;
            }

            sql = $"SELECT * FROM {Quote(name)}";
        }

        _ = ReloadQuietlyAsync(sql, transactionId);
    }

    private async Task ReloadQuietlyAsync(string sql, int transactionId)
    {
        try
        {
            await ReadAsync(sql, null, transactionId, false);
        }
        catch (WahooException)
        {
            // a background reload that fails leaves the rows as they were
        }
    }

    /// <summary>Takes the column map from another read's results instead of querying; rows are then added by the caller.</summary>
    public void BuildMapData(CogSqlResults results, string sql, string tableName)
    {
        SqlResults = results;
        SqlSchema = results?.Schema?.ToArray() ?? Array.Empty<SqlColumn>();
        _lastSql = sql;
        if (!string.IsNullOrWhiteSpace(tableName))
        {
            TableName = tableName;
        }
    }

    /// <summary>
    /// Reloads one row in place: the base SELECT gets the row's primary key as a condition.
    /// Throws WahooReadIndexNotFoundException when the row is no longer in the database.
    /// </summary>
    public async Task RefreshRow(T row, string baseSelect, int transactionId = 0)
    {
        var conn = Connection();
        var keys = KeyColumns();
        var parameters = new List<object>();
        var where = KeyCondition(row, keys, parameters);
        var sql = AddCondition(baseSelect, where);

        var results = await conn.ExecuteParameterizedReaderAsync(sql, parameters.ToArray(), transactionId);
        if (results.Error)
        {
            throw new WahooReadException(results.Message);
        }

        var rows = await ReadRowsAsync(results, transactionId);
        if (rows.Count == 0)
        {
            throw new WahooReadIndexNotFoundException($"The {TableName} row was not found; it may have been deleted by another user.");
        }

        var schema = results.Schema.ToArray();
        var fresh = rows[0];
        Fill(row, schema, fresh.Values);
        SetOrig(row, OrigFromSchema(schema, fresh.Values));
        SetStatus(row, WahooRecordStatus.Unchanged);
    }

    private async Task ReadAsync(string sql, string tableName, int transactionId, bool admin)
    {
        await StartQueryAsync(sql, tableName, transactionId, admin);
        var rows = await ReadPendingRowsAsync();
        ReplaceRows(rows);
    }

    private async Task QueryOnlyAsync(string sql, string tableName, int transactionId)
    {
        await StartQueryAsync(sql, tableName, transactionId, false);
        await ReadPendingRowsAsync();
        DelRows.Clear();
        Rows.Clear();
    }

    private async Task StartQueryAsync(string sql, string tableName, int transactionId, bool admin)
    {
        if (string.IsNullOrWhiteSpace(sql))
        {
            throw new WahooReadException("No query given.");
        }

        var conn = Connection();
        var results = await conn.ExecuteReaderAsync(sql, transactionId, admin);
        if (results is null || results.Error)
        {
            throw new WahooReadException(results?.Message ?? "The query returned no result.");
        }

        _lastSql = sql;
        if (!string.IsNullOrWhiteSpace(tableName))
        {
            TableName = tableName;
        }

        SqlResults = results;
        SqlSchema = results.Schema.ToArray();
        _pendingReader = results;
        _pendingTransactionId = transactionId;
    }

    private async Task<List<T>> ReadPendingRowsAsync()
    {
        var results = _pendingReader;
        _pendingReader = null;
        if (results is null)
        {
            return new List<T>();
        }

        var raw = await ReadRowsAsync(results, _pendingTransactionId);
        var schema = results.Schema.ToArray();
        var list = new List<T>(raw.Count);
        foreach (var r in raw)
        {
            var row = new T();
            Fill(row, schema, r.Values);
            SetOrig(row, OrigFromSchema(schema, r.Values));
            SetStatus(row, WahooRecordStatus.Unchanged);
            list.Add(row);
        }

        return list;
    }

    private sealed record RawRow(object[] Values);

    private async Task<List<RawRow>> ReadRowsAsync(CogSqlResults results, int transactionId)
    {
        var list = new List<RawRow>();
        // a reader without rows outside a transaction is already closed by the connection
        if (!results.HasRows && transactionId == 0)
        {
            return list;
        }

        var conn = Connection();
        while (true)
        {
            var block = await conn.ReadAsync(results.ReadPort, 90000);
            if (block is null)
            {
                break;
            }

            if (block.Error)
            {
                throw new WahooReadException(block.ErrorMsg);
            }

            object[] values;
            while ((values = block.Read()) is not null)
            {
                list.Add(new RawRow(values));
            }

            if (block.Finished)
            {
                break;
            }
        }

        return list;
    }

    private void ReplaceRows(List<T> rows)
    {
        DelRows.Clear();
        var suppressed = Rows.SuppressChangeNotifications;
        Rows.SuppressChangeNotifications = true;
        Rows.Clear();
        Rows.AddRange(rows);
        Rows.SuppressChangeNotifications = suppressed;
    }

    private sealed record SchemaMap(SqlColumn[] Schema, WahooColumn[] Columns);

    private static SchemaMap _lastMap;

    /// <summary>The row class's column property for each result column (null where the class has none).</summary>
    private static WahooColumn[] MapFor(SqlColumn[] schema)
    {
        var last = _lastMap;
        if (last is not null && ReferenceEquals(last.Schema, schema))
        {
            return last.Columns;
        }

        var map = schema.Select(c => WahooMapper.Find(typeof(T), c.Name)).ToArray();
        _lastMap = new SchemaMap(schema, map);
        return map;
    }

    private static void Fill(T row, SqlColumn[] schema, object[] values)
    {
        var map = MapFor(schema);
        var record = row as WahooRecord;
        record?.SuspendTracking();
        try
        {
            for (var i = 0; i < schema.Length && i < values.Length; i++)
            {
                var col = map[i];
                if (col is null)
                {
                    continue;
                }

                try
                {
                    col.SetValue(row, values[i]);
                }
                catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
                {
                    throw new WahooReadException($"Column {schema[i].Name} of {typeof(T).Name} could not take the value read: {ex.Message}", ex);
                }
            }

            if (record is not null)
            {
                record.Wahoo_LastModified = DateTime.Now;
            }
        }
        finally
        {
            record?.ResumeTracking();
        }
    }

    private static object[] OrigFromSchema(SqlColumn[] schema, object[] values)
    {
        var orig = new object[schema.Length];
        for (var i = 0; i < schema.Length && i < values.Length; i++)
        {
            orig[i] = values[i] is DBNull ? null : values[i];
        }

        return orig;
    }

    #endregion

    #region Rows

    /// <summary>
    /// A new row, flagged New and added to Rows. All flags ask for the same: a row that counts as new
    /// (IsNewRecord) until it is saved; addToRowCollection: false leaves it out of Rows.
    /// </summary>
    public T NewRow(bool forceNewRecord = false, bool setPrimaryKey = false, bool createdFromNew = false, bool fireUi = false,
        bool addToRowCollection = true, bool generateTempPrimaryKeyValue = false, bool executeEvents = false)
    {
        var row = new T();
        SetOrig(row, null);
        SetStatus(row, WahooRecordStatus.New);
        if (addToRowCollection)
        {
            Rows.Add(row);
        }

        return row;
    }

    /// <summary>Removes the row from Rows and stages its deletion for UpdateAsync/DeleteRecords; a never-saved row just goes.</summary>
    public void DeleteRow(T row)
    {
        if (row is null)
        {
            return;
        }

        Rows.Remove(row);
        if (!IsNew(row) && !DelRows.Contains(row))
        {
            DelRows.Add(row);
        }

        SetStatus(row, GetStatus(row) | WahooRecordStatus.Deleted);
    }

    /// <summary>Deletes the row at the index of Rows.</summary>
    public void DeleteRow(int index)
    {
        if (index >= 0 && index < Rows.Count)
        {
            DeleteRow(Rows[index]);
        }
    }

    public void DeleteRows(IEnumerable<T> rows)
    {
        if (rows is null)
        {
            return;
        }

        foreach (var row in rows.ToList())
        {
            DeleteRow(row);
        }
    }

    /// <summary>The value of the column as it was read from the database (null for a new row).</summary>
    public object GetColumnOriginalValue(T row, string column)
    {
        var orig = GetOrig(row);
        var index = SchemaIndex(column);
        if (orig is null || index < 0 || index >= orig.Length)
        {
            return null;
        }

        var col = WahooMapper.Find(typeof(T), column);
        if (col is null)
        {
            return orig[index];
        }

        try
        {
            return WahooMapper.ConvertTo(orig[index], col.Property.PropertyType);
        }
        catch
        {
            return orig[index];
        }
    }

    /// <summary>Puts back the values as read from the database and marks the row unchanged.</summary>
    public T UndoRow(T row)
    {
        var orig = GetOrig(row);
        if (row is null || orig is null)
        {
            return row;
        }

        Fill(row, SqlSchema, orig);
        SetStatus(row, WahooRecordStatus.Unchanged);
        return row;
    }

    private void OnRowAdded(T row)
    {
        if (row is INotifyPropertyChanged npc)
        {
            npc.PropertyChanged -= Row_PropertyChanged;
            npc.PropertyChanged += Row_PropertyChanged;
        }
    }

    private void OnRowRemoved(T row)
    {
        if (row is INotifyPropertyChanged npc)
        {
            npc.PropertyChanged -= Row_PropertyChanged;
        }
    }

    private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is not T row)
        {
            return;
        }

        if (row is not WahooRecord && e.PropertyName is not null && WahooMapper.IsColumn(typeof(T), e.PropertyName)
            && (GetStatus(row) & WahooRecordStatus.New) == 0)
        {
            SetStatus(row, GetStatus(row) | WahooRecordStatus.Modified);
        }

        _ = RowPropertyChanged?.Invoke(row, row, this);
    }

    #endregion

    #region Writing

    /// <summary>Writes new, changed and deleted rows (see the class summary). True when all was written.</summary>
    public async Task<bool> UpdateAsync(int transactionId = 0, int timeout = 0)
    {
        await WriteDeletesAsync(transactionId);
        foreach (var row in Rows.ToList())
        {
            await WriteRowAsync(row, transactionId);
        }

        if (AutoRefresh)
        {
            await RefreshTable();
        }

        return true;
    }

    /// <summary>As UpdateAsync(); with includeDeletes false the staged deletes are left for later.</summary>
    public async Task<bool> UpdateAsync(bool includeDeletes, int transactionId = 0)
    {
        if (includeDeletes)
        {
            return await UpdateAsync(transactionId);
        }

        foreach (var row in Rows.ToList())
        {
            await WriteRowAsync(row, transactionId);
        }

        return true;
    }

    /// <summary>Writes one row (insert, update, or its staged delete).</summary>
    public async Task<bool> UpdateAsync(T row, int transactionId = 0)
    {
        if (row is null)
        {
            return false;
        }

        if (DelRows.Contains(row))
        {
            await DeleteOneAsync(row, transactionId);
            DelRows.Remove(row);
            return true;
        }

        await WriteRowAsync(row, transactionId);
        return true;
    }

    /// <summary>Writes the staged deletes (DelRows) to the database.</summary>
    public Task DeleteRecords(int transactionId = 0) => WriteDeletesAsync(transactionId);

    private async Task WriteDeletesAsync(int transactionId)
    {
        foreach (var row in DelRows.ToList())
        {
            await DeleteOneAsync(row, transactionId);
            DelRows.Remove(row);
        }
    }

    private async Task DeleteOneAsync(T row, int transactionId)
    {
        var conn = Connection();
        var parameters = new List<object>();
        var where = KeyCondition(row, KeyColumns(), parameters);
        await conn.ExecuteParameterizedNonQueryAsync($"DELETE FROM {Quote(TableName)} WHERE {where}", parameters.ToArray(), transactionId);
    }

    private async Task WriteRowAsync(T row, int transactionId)
    {
        var status = GetStatus(row);
        if (status.HasFlag(WahooRecordStatus.UnassignedJump))
        {
            return;
        }

        if (status.HasFlag(WahooRecordStatus.Deleted))
        {
            // a row flagged Deleted but still held: deleted from the database (when it was ever saved) and let go
            if (!IsNew(row))
            {
                await DeleteOneAsync(row, transactionId);
            }

            Rows.Remove(row);
            return;
        }

        var columns = await WriteColumnsAsync(transactionId);
        if (IsNew(row) || HasUnsetAutoKey(row, columns))
        {
            await InsertAsync(row, columns, transactionId);
        }
        else
        {
            await UpdateRowAsync(row, columns, status, transactionId);
        }
    }

    private async Task InsertAsync(T row, WahooColumn[] columns, int transactionId)
    {
        var conn = Connection();
        var insertCols = columns.Where(c => !c.IsAutoGen).ToList();
        var parameters = insertCols.Select(c => WahooMapper.ToParameter(c.GetValue(row))).ToArray();
        var sql = new StringBuilder($"INSERT INTO {Quote(TableName)} ");
        if (insertCols.Count == 0)
        {
            sql.Append("DEFAULT VALUES");
        }
        else
        {
            sql.Append('(').Append(string.Join(", ", insertCols.Select(c => Quote(c.Name)))).Append(") VALUES (")
               .Append(string.Join(", ", insertCols.Select((_, i) => $"@p{i}"))).Append(')');
        }

        var autoGen = columns.FirstOrDefault(c => c.IsAutoGen);
        if (autoGen is null)
        {
            await conn.ExecuteParameterizedNonQueryAsync(sql.ToString(), parameters, transactionId);
        }
        else
        {
            sql.Append("; SELECT SCOPE_IDENTITY();");
            var id = await conn.ExecuteParameterizedScalerAsync(sql.ToString(), parameters, transactionId);
            if (id is not null and not DBNull)
            {
                var record = row as WahooRecord;
                record?.SuspendTracking();
                try
                {
                    autoGen.SetValue(row, id);
                }
                finally
                {
                    record?.ResumeTracking();
                }
            }
        }

        MarkSaved(row, columns);
    }

    private async Task UpdateRowAsync(T row, WahooColumn[] columns, WahooRecordStatus status, int transactionId)
    {
        var orig = GetOrig(row);
        var flagged = (status & (WahooRecordStatus.Modified | WahooRecordStatus.Updated | WahooRecordStatus.KeepForUpdate)) != 0;
        var changed = new List<WahooColumn>();
        foreach (var c in columns.Where(c => !c.IsAutoGen && !c.IsKey))
        {
            var index = SchemaIndex(c.Name);
            if (orig is not null && index >= 0 && index < orig.Length)
            {
                if (!WahooMapper.SameValue(c.GetValue(row), orig[index], c.Property.PropertyType))
                {
                    changed.Add(c);
                }
            }
            // a column the row's query didn't read is written only when the row holds a value it wasn't created with
            else if (flagged && !WahooMapper.SameValue(c.GetValue(row), c.GetValue(_blankRow ??= new T()), c.Property.PropertyType))
            {
                changed.Add(c);
            }
        }

        if (changed.Count == 0)
        {
            SetStatus(row, status & ~(WahooRecordStatus.Modified | WahooRecordStatus.Updated | WahooRecordStatus.KeepForUpdate));
            return;
        }

        var parameters = changed.Select(c => WahooMapper.ToParameter(c.GetValue(row))).ToList();
        var set = string.Join(", ", changed.Select((c, i) => $"{Quote(c.Name)} = @p{i}"));
        var where = KeyCondition(row, KeyColumns(), parameters);
        var count = await Connection().ExecuteParameterizedNonQueryAsync($"UPDATE {Quote(TableName)} SET {set} WHERE {where}",
            parameters.ToArray(), transactionId);
        if (count == 0)
        {
            throw new WahooReadIndexNotFoundException($"The {TableName} row to update was not found; it may have been deleted by another user.");
        }

        MarkSaved(row, columns);
    }

    private void MarkSaved(T row, WahooColumn[] columns)
    {
        var schema = SqlSchema;
        if (schema.Length == 0)
        {
            // nothing was read: the written columns become the schema the original values follow
            schema = columns.Select((c, i) => new SqlColumn { Name = c.Name, Ordinal = i, DataType = c.Property.PropertyType.Name }).ToArray();
            SqlSchema = schema;
        }

        var orig = new object[schema.Length];
        for (var i = 0; i < schema.Length; i++)
        {
            var col = WahooMapper.Find(typeof(T), schema[i].Name);
            orig[i] = col is null ? GetOrig(row)?.ElementAtOrDefault(i) : WahooMapper.ToParameter(col.GetValue(row));
        }

        SetOrig(row, orig);
        SetStatus(row, WahooRecordStatus.Unchanged);
        if (row is WahooRecord record)
        {
            record.Wahoo_LastModified = DateTime.Now;
        }
    }

    /// <summary>A key of 0 (or null) in the AutoGen column marks the row for insert.</summary>
    private bool HasUnsetAutoKey(T row, WahooColumn[] columns)
    {
        var auto = columns.FirstOrDefault(c => c.IsAutoGen && c.IsKey) ?? columns.FirstOrDefault(c => c.IsAutoGen);
        if (auto is null)
        {
            return false;
        }

        // a loaded row whose query left the key out can't tell: it is not taken for new
        if (GetOrig(row) is not null && SchemaIndex(auto.Name) < 0)
        {
            return false;
        }

        var v = auto.GetValue(row);
        return v is null || (v is IConvertible && v is not string && Convert.ToDecimal(v) == 0);
    }

    /// <summary>The row class's columns that the database table has (read once from the table's empty result).</summary>
    private async Task<WahooColumn[]> WriteColumnsAsync(int transactionId)
    {
        var all = WahooMapper.GetColumns(typeof(T));
        if (_tableColumnsFor != TableName)
        {
            _tableColumns = null;
            _tableColumnsFor = TableName;
            try
            {
                var conn = Connection();
                var results = await conn.ExecuteReaderAsync($"SELECT * FROM {Quote(TableName)} WHERE 1 = 0", transactionId);
                if (!results.Error)
                {
                    await ReadRowsAsync(results, transactionId);
                    _tableColumns = new HashSet<string>(results.Schema.Select(s => s.Name), StringComparer.OrdinalIgnoreCase);
                }
            }
            catch (WahooException)
            {
                _tableColumns = null;
            }
        }

        if (_tableColumns is { Count: > 0 })
        {
            return all.Where(c => _tableColumns.Contains(c.Name)).ToArray();
        }

        if (SqlSchema.Length > 0)
        {
            var read = new HashSet<string>(SqlSchema.Select(s => s.Name), StringComparer.OrdinalIgnoreCase);
            return all.Where(c => read.Contains(c.Name)).ToArray();
        }

        return all;
    }

    private WahooColumn[] KeyColumns()
    {
        var all = WahooMapper.GetColumns(typeof(T));
        var keys = all.Where(c => c.IsKey).ToArray();
        if (keys.Length == 0)
        {
            keys = all.Where(c => c.IsAutoGen).ToArray();
        }

        if (keys.Length == 0)
        {
            throw new WahooWriteException($"{typeof(T).Name} has no [PrimaryKey] column, so its rows can't be found in {TableName}.");
        }

        return keys;
    }

    /// <summary>"[Key] = @pN AND ..." with the keys' values as read (or current when the row was never read) added to parameters.</summary>
    private string KeyCondition(T row, WahooColumn[] keys, List<object> parameters)
    {
        var orig = GetOrig(row);
        var parts = new List<string>();
        foreach (var k in keys)
        {
            var index = SchemaIndex(k.Name);
            var value = orig is not null && index >= 0 && index < orig.Length
                ? WahooMapper.ConvertTo(orig[index], k.Property.PropertyType)
                : k.GetValue(row);
            parts.Add($"{Quote(k.Name)} = @p{parameters.Count}");
            parameters.Add(WahooMapper.ToParameter(value));
        }

        return string.Join(" AND ", parts);
    }

    private static string AddCondition(string select, string condition)
    {
        var s = select.TrimEnd().TrimEnd(';');
        var orderAt = s.LastIndexOf(" ORDER BY ", StringComparison.OrdinalIgnoreCase);
        var order = string.Empty;
        if (orderAt > 0 && s.IndexOf(')', orderAt) < 0)
        {
            order = s[orderAt..];
            s = s[..orderAt];
        }

        var hasWhere = s.LastIndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase) > s.LastIndexOf(')');
        return hasWhere ? $"{s} AND ({condition}){order}" : $"{s} WHERE {condition}{order}";
    }

    #endregion

    #region Row state

    private bool IsNew(T row) => GetStatus(row).HasFlag(WahooRecordStatus.New) || GetOrig(row) is null;

    private WahooRecordStatus GetStatus(T row) => row switch
    {
        WahooRecord r => r.WahooModified,
        null => WahooRecordStatus.Unchanged,
        _ when typeof(T).IsValueType => WahooRecordStatus.New,
        _ => _plainRowStates.GetOrCreateValue(row).Status
    };

    private void SetStatus(T row, WahooRecordStatus status)
    {
        switch (row)
        {
            case WahooRecord r:
                r.WahooModified = status;
                break;
            case null:
                break;
            default:
                if (!typeof(T).IsValueType)
                {
                    _plainRowStates.GetOrCreateValue(row).Status = status;
                }

                break;
        }
    }

    private object[] GetOrig(T row) => row switch
    {
        WahooRecord r => r.WahooOrigdata,
        null => null,
        _ when typeof(T).IsValueType => null,
        _ => _plainRowStates.GetOrCreateValue(row).Orig
    };

    private void SetOrig(T row, object[] orig)
    {
        switch (row)
        {
            case WahooRecord r:
                r.WahooOrigdata = orig;
                break;
            case null:
                break;
            default:
                if (!typeof(T).IsValueType)
                {
                    _plainRowStates.GetOrCreateValue(row).Orig = orig;
                }

                break;
        }
    }

    private int SchemaIndex(string column)
    {
        for (var i = 0; i < SqlSchema.Length; i++)
        {
            if (string.Equals(SqlSchema[i].Name, column, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }

        return -1;
    }

    #endregion

    private ISqlInterfaceCalls Connection() =>
        PortalInterfaceCalls ?? throw new WahooConnectionException($"WahooTable<{typeof(T).Name}> has no connection (PortalInterfaceCalls).");

    private static string Quote(string name) =>
        string.Join(".", name.Split('.').Select(part => part.StartsWith('[') ? part : $"[{part.Replace("]", "]]")}]"));

    /// <summary>Adds a row as it is (a row not read from the database counts as new).</summary>
    public void Add(T row) => Rows.Add(row);

    public IEnumerator<T> GetEnumerator() => Rows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Lets go of the reader state and row tracking; Rows stay as they are for whoever still shows them.</summary>
    public void Dispose()
    {
        Rows.ItemAdded = null;
        Rows.ItemRemoved = null;
        foreach (var row in Rows.ToList())
        {
            OnRowRemoved(row);
        }

        _pendingReader = null;
        RowPropertyChanged = null;
        GC.SuppressFinalize(this);
    }
}
