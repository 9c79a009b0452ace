/*
 * Provides the abstract base for report parameter inputs, plus shared query and formatting
 * helpers. Derived parameters implement loading, saving, focus, dropdown filling and writing their
 * values into a StiReport. The protected static helpers build a lookup query from a compact table
 * spec, run a query into display lists or StringItem display/key pairs, normalise numeric text,
 * and append chosen values to the report's AllUserParams variable. The query helpers show a
 * message box on failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Data.SqlClient;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using Syncfusion.Windows.Tools.Controls;
using WahooORM;
using System.Data;
using System.Windows.Controls;

namespace IntelliReports.Model
{
    public abstract class ReportViewerParameter
    {
        public ReportParameterDefinition ReportParameter { get; set; } = new ReportParameterDefinition();

        public abstract string ParameterName { get; set; }
        public abstract bool SaveCheck { get; set; }

        #region abstract methods

        public abstract RangeParameterItem GetParameterData();

        public abstract void ClearParameterData();

        public abstract void LoadParameter(List<RangeParameterItem> parameterValues);

        public abstract void LoadReportParameter();

        public abstract void SetFocus();

        /// <summary>
        /// this routines should update the StiReport parameters. This has to be abstract because each derived class will need to do this differently.
        /// </summary>
        /// <param name="theRptDocument"></param>
        /// <param name="windowOwner"></param>
        public abstract bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner);

        public abstract void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable,
            int parameterHeaderId);

        public abstract void StartDropDown(string connectionString);

        public abstract void Show(ref ObservableCollection<UserControl> paramControlList);

        public abstract bool CheckForPassedInParameters(IEnumerable<string> passedParams);

        // this function gets value(s) of the parameters selected by the user.
        public abstract List<string> GetValueStrings();


        #endregion

        #region utility functions

        /// <summary>
        /// Returns "0" for null or empty text and for anything Convert.ToDecimal rejects, whether a
        /// bad format or an overflow, parsed with the current culture. Otherwise it rewrites the
        /// value in invariant form with '.' as the decimal point, so "12.50" gives "12.50" and
        /// "abc" gives "0".
        /// </summary>
        protected static string ValidateNbr(string aNbr)
        {
            if (string.IsNullOrEmpty(aNbr))
            {
                return "0";
            }

            decimal myDecimal;
            try
            {
                myDecimal = Convert.ToDecimal(aNbr);
            }
            catch
            {
                return "0";
            }

            return myDecimal.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns a spec like "Customers.Name:Label,Code:Lbl" into a select. The first comma part is
        /// split on '.' into table and column, and each part's text after ':' is dropped. Traced:
        /// table Customers, first column Name (also the sort column), then Code, giving "select
        /// Name, Code from Customers order by Name". Without a '.' in the first part, no column
        /// comes from it and the order by column is empty.
        /// </summary>
        protected static string MakeSql(string tableString)
        {
            var parts = tableString.Split(',');
            var tableAndColumn = parts[0].Split('.');
            var orderColumn = "";
            var selectColumns = "";
            if (tableAndColumn.GetLength(0) > 1)
            {
                var columnAndLabel = tableAndColumn[1].Split(':');
                selectColumns = columnAndLabel[0];
                orderColumn = columnAndLabel[0];
            }

            if (parts.GetLength(0) > 1)
                for (var partIndex = 1; partIndex < parts.GetLength(0); partIndex++)
                {
                    var columnAndLabel = parts[partIndex].Split(':');
                    if (selectColumns != "") selectColumns += ", ";
                    selectColumns += columnAndLabel[0];
                }

            return "select " + selectColumns + " from " + tableAndColumn[0] + " order by " + orderColumn;
        }

        /// <summary>
        /// Runs the query and adds one string per row to cb1, and also to cb2 when cb2 is not null.
        /// Each field is trimmed and followed by a space, with " | " after the first field, so a
        /// row ("A1 ", "Widget") becomes "A1  | Widget ".
        /// </summary>
        protected static void FillCombosFromSql(
            string connectionString,
            string theSql,
            ref ObservableCollection<string> cb1,
            ref ObservableCollection<string> cb2
        )
        {
            try
            {
                var cnn = new SqlConnection(connectionString);
                cnn.Open();
                var reader = new SqlCommand(theSql, cnn).ExecuteReader();
                while (reader.Read())
                {
                    var result = "";
                    for (var x = 0; x < reader.FieldCount; x++)
                    {
                        result += reader[x]?.ToString()?.Trim() + " ";
                        if (x == 0) result += " | ";
                    }

                    cb1.Add(result);
                    if (cb2 != null) cb2.Add(result);
                }

                reader.Close();
                cnn.Close();
            }
            catch
            {
                // Any failure, including a bad connection or bad SQL, ends the loop with a message
                // box showing both strings. Rows added before the failure stay in the lists.
                WpfMessageBox.Show(
                    "Problem with SQL on a parameter. \n" + "Connection String = " + connectionString + "\n" +
                    "SQL Statement = " + theSql, "Quorvex Report Viewer", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Appends a parameter's chosen text to the report variable named AllUserParams, and does
        /// nothing when that variable is absent. The first value is stored as is; later non-empty
        /// values are added on new lines.
        /// </summary>
        protected static void SetAllUserParamsVariable(StiReport theRptDocument, string strSelectedString, string strParamName)
        {
            var allUserParamsVariable =
                theRptDocument.Dictionary.Variables.ToList()
                    .Where(lb => lb.Name.Equals("AllUserParams"))
                    .FirstOrDefault();
            if (allUserParamsVariable != null)
            {
                // Text starting with "Enter " is cut from index 5 through SafeSubstring before it
                // is stored.
                if (strSelectedString.StartsWith("Enter "))
                {
                    strSelectedString = strSelectedString.SafeSubstring(5, 99);
                }

                // Only variables whose name starts with p_ or v_ contribute to AllUserParams.
                if (theRptDocument.Dictionary.Variables[strParamName].Name.StartsWith("p_") ||
                    theRptDocument.Dictionary.Variables[strParamName].Name.StartsWith("v_"))
                {
                    if (string.IsNullOrEmpty(allUserParamsVariable.Value))
                    {
                        allUserParamsVariable.Value = strSelectedString;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strSelectedString))
                            allUserParamsVariable.Value = allUserParamsVariable.Value + Environment.NewLine +
                                                         strSelectedString;
                    }
                }
            }
        }
        /// <summary>
        /// Fills cbitems with one StringItem per row. The display text joins the trimmed fields
        /// with single spaces and leaves out the key column, matched by name ignoring case, unless
        /// showtheListSqlKey is true; the key is that column's value. For example, Id=7 and
        /// Name="Bolt" with key "ID" give display "Bolt" and key "7", or display "7 Bolt" when the
        /// key is shown.
        /// </summary>
        protected static void FillCombosFromSql2(
            string connectionString,
            string theSql,
            string theSqlKey,
            bool showtheListSqlKey,
            ref ObservableCollection<StringItem> cbitems
        )
        {
            try
            {
                var cnn = new SqlConnection(connectionString);
                cnn.Open();
                SqlDataReader reader = new SqlCommand(theSql, cnn).ExecuteReader();
                while (reader.Read())
                {
                    var result = string.Empty;
                    var key = "";
                    // aggregate selected fields into a single listbox entry
                    for (var x = 0; x < reader.FieldCount; x++)
                    {
                        if (showtheListSqlKey ||
                            string.Equals(reader.GetName(x).ToLower(), theSqlKey.ToLower(), StringComparison.Ordinal) ==
                            false)
                        {
                            if (!string.IsNullOrEmpty(result))
                                result += " ";
                            result += reader[x]?.ToString()?.Trim();
                        }
                    }

                    // Reading by name throws if the query has no column named theSqlKey, which
                    // lands in the catch after any earlier rows were added.
                    key = reader[theSqlKey].ToString();

                    var newItem = new StringItem(result?.Trim() ?? string.Empty, key?.Trim() ?? string.Empty);
                    cbitems.Add(newItem);
                }

                reader.Close();
                cnn.Close();
            }
            catch
            {
                WpfMessageBox.Show(
                    "Problem with SQL on a parameter. \n" + "Connection String = " + connectionString + "\n" +
                    "SQL Statement = " + theSql, "Quorvex Report Viewer", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs the text shown in a list with the key value kept for that entry.
    /// </summary>
    public class StringItem(string displayValue, string keyValue)
    {
        public string DisplayValue { get; set; } = displayValue;
        public string KeyValue { get; set; } = keyValue;
    }
}
