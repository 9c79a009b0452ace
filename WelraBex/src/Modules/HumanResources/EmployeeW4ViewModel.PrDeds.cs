#region

using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using WahooORM;

#endregion

namespace WelraBex.Modules.HumanResources
{
    public partial class EmployeeW4ViewModel
    {
        /// <summary>
        /// Fills the employee's PrDedsList with all of the employee's deduction rows, so
        /// UpdateTaxForms can pick the W row out of them. The employee number goes to the
        /// database as a parameter.
        /// </summary>
        private async Task LoadPrDedsAsync(PrFile emp)
        {
            var table = emp.PrDedsList;
            // A null deduction list returns before any query is run.
            if (table is null) return;

            const string sql = "SELECT * FROM [PrDeds] WHERE [EmpNbr] = @p0";
            // A null employee number is sent as an empty string rather than as a null parameter.
            var results = await WahooConnection.ExecuteParameterizedReaderAsync(sql, new object[] { emp.EmpNbr ?? string.Empty });
            if (results is null || results.Error)
                throw new WahooReadException(results?.Message ?? "The deduction query returned no result.");

            // Map data is built from the result before the old rows are cleared.
            table.BuildMapData(results, sql, nameof(PrDeds));
            table.Rows.SuppressChangeNotifications = true;
            table.Rows.Clear();
            if (results.HasRows)
            {
                // Properties are matched to columns once per load, ignoring case. A column with no
                // matching property gets a null entry, which SetColumn skips.
                var schema = results.Schema.ToArray();
                var props = new PropertyInfo?[schema.Length];
                for (var i = 0; i < schema.Length; i++)
                    props[i] = typeof(PrDeds).GetProperty(schema[i].Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                // Blocks are read until the port returns null or a block reports Finished. An
                // error block throws partway through the load.
                while (true)
                {
                    var block = await WahooConnection.ReadAsync(results.ReadPort);
                    if (block is null) break;
                    if (block.Error) throw new WahooReadException(block.ErrorMsg);

                    object[] values;
                    while ((values = block.Read()) is not null)
                    {
                        var row = new PrDeds();
                        // Bounded by both lengths, so a row whose value count differs from the
                        // column count does not throw.
                        for (var i = 0; i < props.Length && i < values.Length; i++)
                            SetColumn(row, props[i], values[i]);
                        table.Rows.Add(row);
                    }

                    if (block.Finished) break;
                }
            }
            table.Rows.SuppressChangeNotifications = false;
        }

        /// <summary>
        /// Null and DBNull leave the property at its default. A value of the target type is set
        /// directly, and an enum is built from its underlying number. Any other IConvertible is
        /// converted with the invariant culture, which throws if the value cannot be converted. A
        /// value that is none of these is skipped.
        /// </summary>
        private static void SetColumn(PrDeds row, PropertyInfo? prop, object? value)
        {
            if (prop is null || !prop.CanWrite || value is null || value is DBNull) return;
            var target = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
            if (target.IsInstanceOfType(value))
                prop.SetValue(row, value);
            else if (target.IsEnum)
                prop.SetValue(row, Enum.ToObject(target, value));
            else if (value is IConvertible)
                prop.SetValue(row, Convert.ChangeType(value, target, CultureInfo.InvariantCulture));
        }
    }
}
