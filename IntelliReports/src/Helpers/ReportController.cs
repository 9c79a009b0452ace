/*
 * Turns the variables in a Stimulsoft report's dictionary into table and parameter definitions,
 * then builds and runs one SQL statement per table to fill the report's data.
 * ParseReportTablesAndParameters runs first: it reads the "t_" and "p_"/"v_" variables, adds
 * helper variables and render scripts, and either compiles the report or, for a "000" report,
 * starts a process for each image report that needs refreshing. LoadTablesData takes the two lists
 * it returns, builds SQL from them, and registers the results with the report. Both methods read
 * the static IsDesignMode flag. The remaining methods map include/exclude and compare settings to
 * SQL operator text, format literal values, and split names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using IntelliReports.Model;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Events;
using WahooORM;
using SharedCode;

namespace IntelliReports.Helpers;

public class ReportController
{
    /// <summary>
    /// Static, so every call shares this one list; ParseReportTablesAndParameters clears it each
    /// time it runs.
    /// </summary>
    private static readonly List<string> XrefRptLines = [];

    /// <summary>
    /// When true, the design-only keys (designspparameters, designwhere, designlitvalue) are read
    /// and the account-level filter on parameters is skipped. LoadTablesData reads this flag too,
    /// separately from its own designmode argument.
    /// </summary>
    public static bool IsDesignMode { get; set; } = false;

    /// <summary>
    /// Set to the current time at the start of each ParseReportTablesAndParameters call.
    /// </summary>
    public static DateTime ReportStartDateTime{ get; set; }

    /// <summary>
    /// Works in a fixed order: table definitions from "t_" variables, then helper variables and
    /// scripts, then a possible re-save of the file under a numeric id, then either compiling the
    /// report or launching image refreshes, and last the parameter definitions from "p_"/"v_"
    /// variables. Note that reportToParse can be replaced partway through by a freshly loaded copy,
    /// so the later steps work on that copy.
    /// </summary>
    public static async Task <(List<ReportTableDefinition> tableList, List<ReportParameterDefinition> parameterList)> ParseReportTablesAndParameters(StiReport reportToParse)
    {
        
        //Collect the individual definitions from each table (prefix t_) and each parameter (prefix p_)
        //for the specified report. Everything is stored in Stimulsoft Variables that are displayed on the
        //'Dictionary' tab in the Stimulsoft Designer.
        ReportStartDateTime = DateTime.Now;
        List<ReportTableDefinition> tableList = [];
        List<ReportParameterDefinition> parameterList = [];
     
        // Only variables whose name starts with "t_" (any case) and is longer than two characters
        // become tables. For example, "t_Summary" becomes table "SUMMARY", and a bare "t_" is
        // skipped.
        foreach (StiVariable lprm in reportToParse.Dictionary.Variables)
        {
            if (lprm.Name.StartsWith("t_", StringComparison.OrdinalIgnoreCase) && (lprm.Name.Length > 2))
            {
                string tblName=lprm.Name.Substring(2);
                ReportTableDefinition? rptTable=null;
                // Keys come back lower-cased, so the lookups below use lower-case names however
                // the report author typed them.
                Dictionary<string,string> stiDic = BuildStiDictionary(lprm.Value);
                // using an SqlStoredProcedureName is the preferred way of doing anything complicated
                if (stiDic.TryGetValue("sqlstoredprocedure", out string sqlstoredprocedure))
                {
                    // When sqlstoredprocedure is present, this branch wins: any sqltable, select,
                    // where, groupby, having or orderby keys on the same variable are ignored.
                    rptTable = new ReportTableDefinition
                    {
                        SqlStoredProcedureName = sqlstoredprocedure,
                        TableName = tblName.ToUpper()
                    };
                    // Stored as raw comma-separated text. LoadTablesData splits it into entries
                    // such as "SpVoucher_01", each with an order number.
                    if (stiDic.TryGetValue("spparameters", out string? spparameters))
                    {
                        rptTable.SqlSpParameters = spparameters;
                    }
                    // The design parameters are read only when the flag is already set at parse
                    // time; outside design mode they never reach the definition.
                    if (IsDesignMode)
                    {
                        if (stiDic.TryGetValue("designspparameters", out string? spparametersdesign))
                        {
                            rptTable.SqlDesignSpParameters = spparametersdesign;
                        }
                    }
                }
                else
                {
                    // sqltable and select MUST have something. where can be missing.
                    if (stiDic.TryGetValue("sqltable", out string sqltable) && stiDic.TryGetValue("select", out string sqlselect))
                    {
                        // A variable missing either sqltable or select leaves rptTable null, so it
                        // is dropped without any message.
                        rptTable = new ReportTableDefinition
                        {
                            SqlTableName = sqltable,
                            TableName = tblName.ToUpper(),
                            SqlSelectStatement = sqlselect
                        };
                        // Optional. LoadTablesData combines it with the parameter criteria,
                        // putting this base text first.
                        if (stiDic.TryGetValue("where", out string sqlwhere))
                        {
                            rptTable.SqlWhereStatement = sqlwhere;
                        }
                        if (IsDesignMode)
                        {
                            //This can be used in doing a join of 2 or more tables or extra criteria
                            if (stiDic.TryGetValue("designwhere", out string? wheredesign))
                            {
                                rptTable.SqlDesignWhereStatement = wheredesign;
                            }
                        }
                        
                        // The groupby, having and orderby values are kept as written.
                        // LoadTablesData appends them in that order after the where clause.
                        if (stiDic.TryGetValue("groupby", out string groupby))
                        {
                            rptTable.SqlGroupbyStatement = groupby;
                        }
                        if (stiDic.TryGetValue("having", out string having))
                        {
                            rptTable.SqlHavingStatement = having;
                        }
                        if (stiDic.TryGetValue("orderby", out string orderby))
                        {
                            rptTable.SqlOrderbyStatement = orderby;
                        }
                    }
                }
                    // Reached for both branches. A "t_" variable that produced no definition adds
                    // nothing to tableList.
                    if (rptTable != null)
                    {
                        tableList.Add(rptTable);
                    }


            }
        }

        // Takes the text before the first underscore in the last backslash-separated segment. For
        // example, "C:\Reports\123_Sales.mrt" gives "123". A name with no underscore gives the
        // whole file name, e.g. "Sales.mrt".
        string selectedReportNbr = reportToParse.ReportFile.Split('\\')[^1].Split('_')[0];

        // These names are referenced by the click script and the render scripts below.
        // LoadTablesData also appends to SQLScripts by name, so these must exist before data is
        // loaded.
        reportToParse.Dictionary.Variables.Add("AllUserParams",string.Empty);
        reportToParse.Dictionary.Variables.Add("DrillDownExe", string.Empty);
        reportToParse.Dictionary.Variables.Add("SQLScripts", string.Empty);

        // The original file name is kept here because reportToParse.ReportFile may be renamed
        // below. The history-report and JPG checks further on need the name as it was loaded.
        string[]  segments = reportToParse.ReportFile.Split('\\');  // Split the path into segments
        string origFileName = segments[segments.Length - 1]; // file name is the last segment

        // Finds the variable just added and sets it to the entry assembly's location. This is null
        // when there is no entry assembly.
        IEnumerable<StiVariable> drillDownExeVariables = reportToParse.Dictionary.Variables.ToList().Where(lb => lb.Name.Equals("DrillDownExe"));
        StiVariable? drillDownExe = drillDownExeVariables.FirstOrDefault();
        if (drillDownExe != null)
        {
            drillDownExe.Value = Assembly.GetEntryAssembly()?.Location;
        }

         // Assumes the first component on the first page is a container. If it is not, or the
         // first page is empty, the cast or the index throws and the empty catch leaves the report
         // without the click script.
         try
         {
             StiComponent sc = reportToParse.Dictionary.Report.Pages[0].Components[0];
             var comps =((StiContainer)sc).Components;
             int AllUserParamsOffset = -1;
             // Scans for the first plain text component whose text is exactly "{AllUserParams}".
             // Other component types give null through the "as" cast, so they never match.
             for (var c=0; c<comps.Count; c++)
             {
                 try
                 {
                     if ((comps[c] as StiSimpleText)?.Text == "{AllUserParams}")
                     {
                         AllUserParamsOffset= c;
                         break;
                     }
                 }
                 catch
                 {
                 }
             }

             // When found, double-clicking that text in the viewer copies report details, the user
             // parameters and the SQLScripts log to the clipboard. The text prints only on the
             // first page.
             if (AllUserParamsOffset != -1)
             {
                 ((StiSimpleText)comps[AllUserParamsOffset]).DoubleClickEvent.Script =
                     "{System.Windows.Forms.Clipboard.SetText(\r\n" +
                     "System.Environment.NewLine +\r\n" +
                     "ReportName + System.Environment.NewLine +\r\n" +
                     "ReportDescription + System.Environment.NewLine +\r\n" +
                     "\"Created on: \" + ReportCreated + System.Environment.NewLine +\r\n" +
                     "\"Modified on: \" + ReportChanged + System.Environment.NewLine +\r\n" +
                     "\"Report Location: \" + ReportFile + System.Environment.NewLine +\r\n" +
                     "\"Report Run Date & Time: \" + Time + System.Environment.NewLine +\r\n" +
                     "\"Total Pages: \" + RenderedPages.Count + System.Environment.NewLine +\r\n" +
                     "System.Environment.NewLine +\r\n" +
                     "\"_____________________________________________________\" + System.Environment.NewLine +\r\n" +
                     "\"All User Parameters\" + System.Environment.NewLine +\r\n" +
                     "\"_____________________________________________________\" + System.Environment.NewLine +\r\n" +
                     "AllUserParams + System.Environment.NewLine +\r\n" +
                     "System.Environment.NewLine +\r\n" +
                     "System.Environment.NewLine +\r\n" +
                     "\"_____________________________________________________\" + System.Environment.NewLine +\r\n" +
                     "\"SQL Scripts\" + System.Environment.NewLine +\r\n" +
                     "\"_____________________________________________________\" + System.Environment.NewLine +\r\n" +
                     "SQLScripts +\r\n" +
                     "System.Environment.NewLine +\r\n" +
                     "System.Environment.NewLine);}";
                 ((StiSimpleText)comps[AllUserParamsOffset]).CanGrow = true;
                 ((StiSimpleText)comps[AllUserParamsOffset]).WordWrap = true;
                 ((StiSimpleText)comps[AllUserParamsOffset]).PrintOn = StiPrintOnType.OnlyFirstPage;
                 ((StiSimpleText)comps[AllUserParamsOffset]).CanGrow = true;
                 ((StiSimpleText)comps[AllUserParamsOffset]).HorAlignment = StiTextHorAlignment.Center;
             }
         }
         catch
         {

         }

        #region page events
        // At render start, SQLScripts is rebuilt as the current timestamp, four spaces, a start
        // stamp, and then the SQL already logged by LoadTablesData. The timestamp therefore sits
        // at index 0, where the end script expects it. The padding lets a shorter timestamp still
        // supply 22 characters; for example, 18 characters plus 4 spaces gives exactly 22.
        reportToParse.BeginRenderEvent.Script = "{SQLScripts = DateTime.Now.ToString() + \"    \" + (System.Environment.NewLine + System.Environment.NewLine + \"Start Rendering: \" + DateTime.Now.ToString(\"HH:mm:ss\"))\r\n" +
                                                "+ System.Environment.NewLine + System.Environment.NewLine\r\n" + 
                                                "+ SQLScripts + System.Environment.NewLine;} // extra spaces are to pad the Convert.ToDateTime in EndRendering event\r\n";
        // Parses the first 22 characters of SQLScripts back into the start time and appends the
        // stop time and elapsed render time. It relies on the begin script having run first in the
        // same render.
        reportToParse.EndRenderEvent.Script = "{SQLScripts += (\r\n    (System.Environment.NewLine + System.Environment.NewLine + \"Stop Rendering: \" + DateTime.Now.ToString(\"HH:mm:ss\") + System.Environment.NewLine) +\r\n    \"Render Time: \" + \r\n    (DateTime.Now - DateTime.Parse(SQLScripts.Substring(0, 22))).ToString()\r\n);}\r\n";
        #endregion //page events
        
        string retText = string.Empty;
        int jpgNbr = 0;
        string directoryname = Path.GetDirectoryName(reportToParse.ReportFile);
        
        // Cleared on each call because the list is static and would otherwise keep lines from an
        // earlier report.
        XrefRptLines.Clear();
        List<string> jpgCmdStrList = [];

        // The ReportDetail table in this XML maps report names to numeric report ids. It is used
        // below only when the file name does not start with a number.
        DataSet? ds = new DataSet("ReportData");
        ds.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath);
        DataTable? dtRptDetail = ds.Tables["ReportDetail"];

        if (dtRptDetail != null && !string.IsNullOrEmpty(reportToParse.ReportFile))
        {
            // 1) Pull out the base name (no path) 
            var baseName = Path.GetFileNameWithoutExtension(reportToParse.ReportFile);
            // Split on underscores so that parts[0] is the candidate numeric id, e.g. "123_Sales"
            // gives "123".
            var parts = baseName.Split('_');

            // 2) If we can't parse an existing ID, try to match on the report name itself
            try
            {
                // Used only as a check. "123_Sales" parses and nothing more happens, while "Sales
                // Summary" throws and falls through to matching by name.
                Convert.ToInt32(parts[0]);    // OK if no exception
            }
            catch
            {
                // Loads a separate copy from disk; this copy is the one that gets renamed and
                // saved.
                var editor = new StiReport();
                editor.Load(reportToParse.ReportFile);
                var rptName = editor.ReportName;

                string dir = Path.GetDirectoryName(reportToParse.ReportFile);
                string fname = Path.GetFileName(reportToParse.ReportFile);

                int foundId = 0;
                int bestLen = 0;
                int matchCount = 0;
                
                // An exact, case-sensitive name match takes that row's id and stops the loop,
                // overriding any earlier prefix match.
                foreach (var row in Galteza.Data.Extensions.CollectionExtensions.EnumerateRows<ReportDetail>(dtRptDetail))
                {
                    if (row.ReportName == baseName)
                    {
                        foundId = row.ReportId;
                        fname = Path.GetFileName(reportToParse.ReportFile);
                        break;
                    }
                    // The file name may start with a ReportName followed by extra text.
                    // With multiple matches the one with the longest ReportName wins.
                    if (baseName.StartsWith(row.ReportName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Picks the longest case-insensitive prefix. For the base name "Sales
                        // Summary Q1", the rows "Sales" (id 4) and "Sales Summary" (id 9) both
                        // match, and 9 wins. An empty ReportName never wins, because its length 0
                        // is not greater than bestLen.
                        if (row.ReportName.Length > bestLen)
                        {
                            foundId = row.ReportId;
                            bestLen = row.ReportName.Length;
                            foundId = row.ReportId;
                        }
                        matchCount++;
                    }
                }

                // An id of 0 means no match. A row whose ReportId is 0 is therefore treated the
                // same as no match.
                if (foundId != 0)
                {
                    // we found the matching report id, so save the report under a file name prefixed with it
                    var newName = $"{foundId}_{fname}";
                    // The copy is saved next to the original with the id prefixed, e.g. "9_Sales
                    // Summary Q1.mrt". The original file is not deleted.
                    var newPath = dir + "\\" + newName;

                    // The saved report takes the old base name as its ReportName.
                    // selectedReportNbr is then set to the found id, so the "000" test below uses
                    // the new number.
                    editor.ReportName = baseName;
                    editor.Save(newPath);

                    // point at the newly-named file:
                    reportToParse = editor;
                    reportToParse.ReportFile = newPath;

                    // record the new ID so further re-routing can happen elsewhere:
                    selectedReportNbr = foundId.ToString();                   
                }
            }
        }

        // Any report numbered other than "000" is compiled for normal viewing. The one named
        // history report is also compiled despite its "000" prefix. Every other "000" report takes
        // the else branch and acts as a launcher for image reports.
        if (selectedReportNbr != "000" || origFileName == "000_Dravelor Report History.mrt") //this report is for the graph data only
        {
            jpgNbr++;
            MemoryStream rptDS=new();

            try
            {
                // The compile must succeed before the report can render.
                await reportToParse.CompileAsync();
            }
            catch (Exception ex)
            {
                // A compile failure is fatal: after the message box, the whole process exits with
                // code 1 and never returns to the caller.
                WpfMessageBox.Show("Error in Processing Report" + Environment.NewLine + ex.Message, "IntelliReports", MessageBoxButton.OK, MessageBoxImage.Error, 0);
                Environment.Exit(1);
            }
        }
        else
        {

            //Look for any jpg type reports and start a process for each one that needs to be refreshed.
            int cnt=0;
            // Scans a single folder under the common application data path for report templates
            // and existing images.
            string reportPath=GaltezaLocalFilePaths.CommonAppDataPath+"\\Report";
            string[] mrFiles = Directory.GetFiles(reportPath, "*.mrt");
            string[] jpgFiles = Directory.GetFiles(reportPath, "*.jpg");

            foreach (string mrFilePath in mrFiles)
            {
                try
                {
                    // The file's number is the text before its first underscore, e.g.
                    // "42_Chart.mrt" gives "42".
                    var parts = Path.GetFileNameWithoutExtension(mrFilePath).Split('_');
                    string nbrString = parts[0];

                    // Other "000" files are launchers like this one, so they are not processed.
                    if (nbrString == "000") //We already did this one
                        continue;
                    string cmdString = string.Empty;

                    //We need to do this for only those JPG reports, not all reports.
                    if (origFileName.Contains("Dravelor JPG"))
                    {
                            //Open the report to grab the variable CogJPGCmd. This should have been added during publish.
                            var tmpRpt = new StiReport();
                            // The command line is read from the report's own CogJPGCmd variable. A
                            // report without it, or with an empty value, is skipped entirely by
                            // the continue below.
                            tmpRpt.Load(mrFilePath);
                            var jpgCmdVariables = tmpRpt.Dictionary.Variables.Cast<StiVariable>()
                                .Where(lb => lb.Name.Equals("CogJPGCmd"));
                            StiVariable? jpgCmdVariable = jpgCmdVariables.FirstOrDefault();
                            if (jpgCmdVariable != null)
                            {
                                jpgCmdStrList.Add(jpgCmdVariable.Value);
                                cmdString = jpgCmdVariable.Value;
                            }

                            if (string.IsNullOrEmpty(cmdString))
                                continue;

                            // Finds the first image whose number prefix equals this report's
                            // number, e.g. "42_Chart.jpg" for "42_Chart.mrt". The result is -1
                            // when none exists.
                            int resFileNbr = Array.FindIndex(jpgFiles, s => Path.GetFileNameWithoutExtension(s).Split('_')[0] == nbrString);

                            // Starts a new IntelliReports.Exe process by its file name, using the
                            // report's command as arguments. Process.Start returns at once without
                            // waiting for the image to be produced.
                            ProcessStartInfo start = new ProcessStartInfo { FileName = @"IntelliReports.Exe", };

                            // With no image yet, the report is always launched.
                            if (resFileNbr == -1) //no matches found 
                            {
                                    start.Arguments = cmdString;

                                Process.Start(start);
                                cnt++;
                            }
                            else //There may be a jpg file in place with an older date than this report so, delete it and process the report
                                //If we find a matching file, but it is more recent than the mrt file then ignore this report.
                            {
                                // With an image present, its last write time decides. If the
                                // template was written after the image, the image is deleted and
                                // regenerated; if the image is newer, the report is skipped.
                                DateTime reportWriteTime = File.GetLastWriteTime(mrFilePath);
                                DateTime imageWriteTime = File.GetLastWriteTime(jpgFiles[resFileNbr]);
                                if (reportWriteTime > imageWriteTime)
                                {
                                        File.Delete(jpgFiles[resFileNbr]);
                                        start.Arguments = cmdString;

                                    Process.Start(start);
                                    cnt++;
                                }
                                else
                                    continue;
                            }
                    }

                    // Load the mrt
                    var report = new StiReport();
                    // Every file that reaches this point is loaded. A load failure, like any other
                    // exception in this loop body, lands in the empty catch, and the loop goes on
                    // to the next file.
                    report.Load(mrFilePath);

                    if (drillDownExe != null)  //just skip this if we are in jpg mode
                    {
                        // retText collects one path line per processed file, but it is reset to
                        // empty before the parameter loop.
                        string exeLine = Assembly.GetEntryAssembly()?.Location + Environment.NewLine;
                        drillDownExe.Value = exeLine;
                        retText += exeLine;
                    }

                    // Counts files processed in the launcher loop. It is also incremented once in
                    // the compile branch.
                    jpgNbr++;
                }
                catch
                {
                }
            }
        }

        SortedListOfStrings(XrefRptLines);

        // Gives the collected JPG commands sorted, one per line, or an empty string when none were
        // collected.
        string JpgCmdListOfStrings=SortedListOfStrings(jpgCmdStrList);
        
        // Only a report with a non-"000" number gets these variables added to its dictionary here.
        if (selectedReportNbr != "000")
        {
            if (drillDownExe != null)
            {
                drillDownExe.Value = Assembly.GetEntryAssembly()?.Location;
                reportToParse.Dictionary.Variables.Add("DrillDownExe", drillDownExe.Value);
            }

            if (origFileName.Contains("Dravelor JPG"))
            {
                reportToParse.Dictionary.Variables.Add("CogJPGCmd", JpgCmdListOfStrings);
            }
        }

        // Cleared before the parameter loop.
        retText = string.Empty;

        //Get the parameters for this report
        foreach (StiVariable prm in reportToParse.Dictionary.Variables)
        {
            // Parameters come from variables named "p_..." (table parameters) or "v_..." (literal
            // values), in any case.
            if (prm.Name.StartsWith("p_", StringComparison.OrdinalIgnoreCase)
                || prm.Name.StartsWith("v_", StringComparison.OrdinalIgnoreCase))
            {
                Dictionary<string, string> itemDic = BuildStiDictionary(prm.Value);
                // Outside design mode, a parameter whose acctlevel exceeds the number of account
                // levels in use is skipped. For example, acctlevel=4 is dropped when 3 are in use.
                // A non-numeric acctlevel is ignored and the parameter is kept.
                if (!IsDesignMode && itemDic.TryGetValue("acctlevel", out string acctlevel) && int.TryParse(acctlevel, out int acctLevel))
                {
                    // parameters for more account levels than are in use are skipped
                    if (acctLevel > AppSettings.SysNumberOfAccountLevelsUsed)
                        continue;
                }

                // entrytype, datatype and prompt are all required; a variable missing any of them
                // is dropped. In the initializer below, entrytype and datatype are matched after
                // lower-casing, and unknown values fall back to Single and String.
                if (itemDic.TryGetValue("entrytype", out var entry) &&
                    itemDic.TryGetValue("datatype", out var datatype) &&
                    itemDic.TryGetValue("prompt", out var prompt))
                {
                    string? table = null;
                    string? spp = null;
                    string? field = null;

                    // a "p_" parameter needs a table and either a spparameter or a field
                    if (prm.Name.StartsWith("p_"))
                    {
                        // A "p_" parameter without a table is dropped.
                        if (!itemDic.TryGetValue("table", out table))
                            continue;

                        // The non-short-circuit & runs both lookups, so spp and field are both
                        // filled when present. The parameter is skipped only when neither key
                        // exists.
                        if (!itemDic.TryGetValue("spparameter", out spp) &
                            !itemDic.TryGetValue("field", out field))
                            continue;
                    }
                    else //it's v_ (literal)
                    {
                        // A "v_" parameter never has a table, so its TableName becomes an empty
                        // string, and LoadTablesData never matches it to a table.
                        if (IsDesignMode) //"Local_" parameter values can only change in design mode.
                        {
                            // In design mode, the design literal value is copied into the matching
                            // "l_" variable. For example, "v_Region" updates "l_Region", matched
                            // in any case.
                            StiVariable? literalVariable = reportToParse.Dictionary.Variables.Cast<StiVariable>()
                                .Where(lb => lb.Name.Equals(String.Concat("l_".AsSpan(), prm.Name.AsSpan(2)), StringComparison.OrdinalIgnoreCase))
                                .FirstOrDefault();  //change the value of "l_<same name>" to the user's selection
                            if (literalVariable != null && itemDic.TryGetValue("designlitvalue", out string designv))
                            {
                                literalVariable.Value = designv;
                            }
                        }
                    }

                    //Entry types are Single,Range,MultiSingle or MultiRange
                    //acceptable inputs for all are s,r,ms or mr (Single, Range, Multi-Single or Multi-Range)
                    var mrp = new ReportParameterDefinition
                    {
                        TableName = table?.ToUpper() ?? string.Empty,
                        SpParameter = spp,
                        FieldName = field,
                        PromptText = prompt,
                        ParamName = prm.Name,      //"p___9999" or "v___9999"
                        ParamEntryType = entry.ToLower() switch
                        {
                            "s" => ReportParameterDefinition.EntryType.Single,
                            "r" => ReportParameterDefinition.EntryType.Range,
                            "ms" => ReportParameterDefinition.EntryType.MultiSingle,
                            "mr" => ReportParameterDefinition.EntryType.MultiRange,
                            _ => ReportParameterDefinition.EntryType.Single
                        },
                        DataType = datatype.ToLower() switch
                        {
                            "string" => ReportParameterDefinition.DataTypeKind.StringParameter,
                            "currency" => ReportParameterDefinition.DataTypeKind.CurrencyParameter,
                            "boolean" => ReportParameterDefinition.DataTypeKind.BooleanParameter,
                            "date" => ReportParameterDefinition.DataTypeKind.DateParameter,
                            "datetime" => ReportParameterDefinition.DataTypeKind.DateTimeParameter,
                            "time" => ReportParameterDefinition.DataTypeKind.TimeParameter,
                            "number" => ReportParameterDefinition.DataTypeKind.NumberParameter,
                            "integer" => ReportParameterDefinition.DataTypeKind.IntegerParameter,
                            "long" => ReportParameterDefinition.DataTypeKind.LongParameter,
                            _ => ReportParameterDefinition.DataTypeKind.StringParameter
                        },
                        ParamIncludeOrExclude = ReportParameterDefinition.IncludeOrExclude.Include
                    };
                    
                    // Reading excl[0] is always possible, because BuildStiDictionary drops keys
                    // with empty values. "Exclude", "excl" or "E" all switch to Exclude.
                    if (itemDic.TryGetValue("exclude", out var excl) && (Char.ToLowerInvariant(excl[0]) == 'e'))
                    {
                        mrp.ParamIncludeOrExclude = ReportParameterDefinition.IncludeOrExclude.Exclude;
                    }

                    // AND is the default. Only the value "or" (any case) switches to OR; any other
                    // value leaves AND.
                    mrp.ParamAddToOperator = ReportParameterDefinition.AddToOperator.AND;

                    if (itemDic.TryGetValue("addtooperator", out var addtoOper))
                    {
                        if (string.Equals(addtoOper,"or", StringComparison.OrdinalIgnoreCase))
                            mrp.ParamAddToOperator = ReportParameterDefinition.AddToOperator.OR;
                    }

                    // the compare operator can be =,<>,>,<,>=,<=
                    
                    mrp.ParamCompareOperator = ReportParameterDefinition.CompareOperator.Equal;

                    if (itemDic.TryGetValue("compareoperator", out var compare))
                    {
                        // Unlike entrytype and datatype, this value is matched exactly against the
                        // six symbols. Anything else, including extra spaces, gives Equal.
                        mrp.ParamCompareOperator=compare switch
                        {
                            "<"  => ReportParameterDefinition.CompareOperator.LessThan,
                            "<=" => ReportParameterDefinition.CompareOperator.LessThanOrEqualTo,
                            "<>"  => ReportParameterDefinition.CompareOperator.NotEqual,
                            "="  => ReportParameterDefinition.CompareOperator.Equal,
                            ">=" => ReportParameterDefinition.CompareOperator.GreaterThanOrEqualTo,
                            ">"  => ReportParameterDefinition.CompareOperator.GreaterThan,
                            _   => ReportParameterDefinition.CompareOperator.Equal
                        };
                    }

                    // A pick list needs both listsql and listkey; with only one of them, no list
                    // is set.
                    if (itemDic.TryGetValue("listsql", out var listSqlStatement) &&
                        itemDic.TryGetValue("listkey", out var listkey))
                    {
                        mrp.ListSqlStatement = listSqlStatement;
                        mrp.ListSqlKey = listkey;
                        mrp.ShowListSqlKey = true;//default for when showlistkey is missing. Only necessary in combos
                        if (itemDic.TryGetValue("showlistkey", out var showListKey))
                        {
                            // Only a first character of 'y' or 'Y' keeps the key shown; "no",
                            // "false" or "x" hide it.
                            mrp.ShowListSqlKey =  Char.ToLowerInvariant(showListKey[0]) == 'y';
                        }
                    }

                    // Editable unless iscomboeditable starts with something other than 'y'.
                    mrp.IsComboEditable = true;

                    if (itemDic.TryGetValue("iscomboeditable", out var isComboEdit))
                        mrp.IsComboEditable = Char.ToLowerInvariant(isComboEdit[0]) == 'y';

                    // Optional unless req starts with 'y' (any case).
                    mrp.Required = false;

                    if (itemDic.TryGetValue("req", out var required))
                        mrp.Required = Char.ToLowerInvariant(required[0]) == 'y';

                    // The default value is stored as the raw text from the variable.
                    if (itemDic.TryGetValue("default", out var Default)) 
                        mrp.DefaultValue = Default;

                    // A taborder that is missing or not an integer leaves 99, so such parameters
                    // sort after any that have a smaller number.
                    mrp.DisplayOrder = 99; //default order if taborder is missing or bad

                    if (itemDic.TryGetValue("taborder", out var tabOrder) && int.TryParse(tabOrder,out var taborderint)) 
                        mrp.DisplayOrder = taborderint;

                    // The variable's Description in the Stimulsoft dictionary becomes the tooltip.
                    mrp.ToolTip = prm.Description;
                    parameterList.Add(mrp);
                }
            }
        }

        // Tables keep the order of their "t_" variables, and parameters keep the order of their
        // "p_"/"v_" variables.
        return (tableList, parameterList);
    }

    // The Variables.Value string holds key=value pairs separated by '\n' characters.
    // Each line is trimmed; lines without a key or without a value are skipped.
    // Keys are lower-cased; a repeated key gets its value appended to the existing one.
    // For example, a value of
    //
    //     sqltable=GlPeriod_2024\nselect=FiscalGroup,FromDate,ToDate\nwhere=Fiscalgroup='2024FY'
    //
    // gives:
    //   sqltable -> "GlPeriod_2024"
    //   select   -> "FiscalGroup,FromDate,ToDate"
    //   where    -> "Fiscalgroup='2024FY'"
    static Dictionary<string, string> BuildStiDictionary(string stiValue)
    {
        // Only the first '=' on a line splits it, so "where=x=1" gives the key "where" and the
        // value "x=1". Repeated keys are joined with no separator, so "select=A,B" followed by
        // "select=,C" gives "A,B,C". A null input gives an empty span and so an empty dictionary.
        var dict = new Dictionary<string, string>();
        ReadOnlySpan<char> text = stiValue.AsSpan();

        // Split on '\n'. Although we could choose to split on '=' for individual key-value pairs,
        // we keep it line-based because we want blank lines or partial values to be skipped cleanly.
        foreach (var range in text.Split('\n'))
        {
            // Slice off this line and trim any '\r' or whitespace from both ends
            ReadOnlySpan<char> line = text[range].Trim();

            if (line.Length == 0)
                continue; // skip empty lines

            // Find the first '=' in this line (if any).
            // If none found, or if '=' is the very last character, skip it (no valid value).
            int equalIndex = line.IndexOf('=');

            // The line is already trimmed, so a trailing '=' here really means the value is empty.
            if (equalIndex == -1 || equalIndex == (line.Length - 1))  // no '=' or '=' as last character
                continue;

            // Extract the key portion and trim any trailing whitespace
            ReadOnlySpan<char> keySpan = line[..equalIndex];
            keySpan = keySpan.TrimEnd();

            if (keySpan.IsEmpty)
                continue; // skip if there was no real key

            // Extract the value portion and trim leading whitespace
            ReadOnlySpan<char> valueSpan = line[(equalIndex + 1)..];
            // The value's end was already trimmed with the line, so after TrimStart it has no
            // outer whitespace. Every stored value is therefore non-empty, which callers rely on
            // when they read value[0].
            valueSpan = valueSpan.TrimStart();

            if (valueSpan.IsEmpty)
                continue; // skip if there was no real value

            // Lower-case the key for a simple lookup
            string key = new string(keySpan).ToLowerInvariant();

            //before we add to the dictionary see if it exists already with a value, if so we append the new value
            if (dict.TryGetValue(key, out var existingValue))
            {
                //combine the old value and the new value
                dict[key] = string.Concat(existingValue.AsSpan(), valueSpan);
            }
            else
            {
                //add the key and value to the dictionary
                dict[key] = new string(valueSpan);
            }
        }

        // Values never contain line breaks, because the input was split on '\n' and '\r' was
        // trimmed from each line.
        return dict;
    }

    #region utility/helper functions

    /// <summary>
    /// Joins the elements with no separator, so ["a","b"] gives "ab" and an empty array gives "". A
    /// null array gives null rather than an empty string.
    /// </summary>
    public static string? ConvertStringArrayToString(string[]? array)
    {
        // Guard clause: return null if the input array is null.
        if (array == null)
        {
            return null;
        }

        // Use StringBuilder for efficient string concatenation.
        StringBuilder builder = new StringBuilder();

        // Iterate through each string in this array.
        foreach (string str in array)
        {
            // Append the string to the StringBuilder.
            builder.Append(str);
        }

        // Convert the StringBuilder to a String and return it.
        return builder.ToString();
    }

    /// <summary>
    /// For each table, builds one SQL statement from its definition and from the parameters that
    /// name it, then runs it. The result is loaded into a DataTable named after the table, and
    /// everything is registered with the report as one DataSet. parameterList must already carry
    /// each parameter's where-clause fragments and stored-procedure arguments.
    /// </summary>
    public static async Task LoadTablesData(List<ReportTableDefinition> tableList
        , List<ReportParameterDefinition> parameterList, StiReport report, bool designmode=false)
    {
        // The wait cursor stays for the whole method and is restored when waitCursor is disposed
        // at the end.
        using var waitCursor = new OverrideCursor(Cursors.Wait);

        DataSet reportDataSet= new DataSet();
        string sqlds = string.Empty;

        // With no tables, an empty DataSet is still registered below.
        if (tableList.Count > 0)  // one of these for each report table
        {

            //for better performance, put the BeginInit() / EndInit() before and after the loop
            reportDataSet.BeginInit();

            // One connection serves all tables in this call.
            ISqlInterfaceCalls wahooPortal = await StaticData.CreateWahooConnection();

            {
                foreach (var tbl in tableList)
                {
                    // Tables with no name, or named GRAPHICDATA, get no query and no DataTable. A
                    // parameter applies to a table when its comma-separated TableName list
                    // contains this name exactly. The list is split without trimming, so
                    // "SUMMARY,DETAIL" matches both tables but "SUMMARY, DETAIL" does not match
                    // DETAIL.
                    if (string.IsNullOrEmpty(tbl.TableName) || tbl.TableName == "GRAPHICDATA")
                        continue;

                    //the parameters that apply to this table
                    var tableParameters = parameterList.Where(lb =>
                            !string.IsNullOrEmpty(lb.TableName) && lb.TableName.Split(',')
                                .Contains(tbl.TableName))
                        .ToList();



                    sqlds = string.Empty;

                    if (!string.IsNullOrEmpty(tbl.SqlStoredProcedureName))
                    {
                        Dictionary<int, string?> spparamlist = new Dictionary<int, string?>();

                        // Stored-procedure calls are built as "EXEC name" followed by the
                        // arguments sorted by order number.
                        sqlds = "EXEC " + tbl.SqlStoredProcedureName;

                        string orderedSpString = string.Empty;

                        if (!string.IsNullOrEmpty(tbl.SqlSpParameters))
                        {
                            foreach (string spp in tbl.SqlSpParameters.Split(','))
                            {
                                // "@Year_01" gives ("@YEAR", 1). Entries that share an order
                                // number are joined with ", " in the order they appear.
                                var (SpParameter, orderNbr) = GetSpAndParamOrderValues(spp);

                                //Could be more than 1 passed parameter with same orderNbr
                                if (spparamlist.TryGetValue(orderNbr, out string? val) && !string.IsNullOrEmpty(val))
                                {
                                    spparamlist[orderNbr] = val + ", " + SpParameter;
                                }
                                else
                                {
                                    spparamlist[orderNbr] = SpParameter;
                                }
                            }
                        }
                        // Design arguments are merged after the normal ones, so at an equal order
                        // number they come later.
                        if (IsDesignMode)
                        {
                            if (!string.IsNullOrEmpty(tbl.SqlDesignSpParameters))
                            {
                                foreach (string? spp in tbl.SqlDesignSpParameters.Split(','))
                                {
                                    var (SpParameter, orderNbr) = GetSpAndParamOrderValues(spp);

                                    //Could be more than 1 passed parameter with same orderNbr
                                    if (spparamlist.TryGetValue(orderNbr, out string? val) && !string.IsNullOrEmpty(val))
                                    {
                                        spparamlist[orderNbr] = val + ", " + SpParameter;
                                    }
                                    else
                                    {
                                        spparamlist[orderNbr] = SpParameter;
                                    }
                                }
                            }
                        }

                        // Only Single parameters of any type except Time, and Range parameters of
                        // any type except Time and Long, add arguments. Multi entry types add
                        // nothing to a procedure call.
                        foreach (ReportParameterDefinition rp in tableParameters)
                        {
                            if( ((rp.DataType is
                                    ReportParameterDefinition.DataTypeKind.BooleanParameter or
                                    ReportParameterDefinition.DataTypeKind.CurrencyParameter or
                                    ReportParameterDefinition.DataTypeKind.NumberParameter or
                                    ReportParameterDefinition.DataTypeKind.StringParameter or 
                                    ReportParameterDefinition.DataTypeKind.DateParameter or
                                    ReportParameterDefinition.DataTypeKind.DateTimeParameter or
                                    ReportParameterDefinition.DataTypeKind.IntegerParameter or
                                    ReportParameterDefinition.DataTypeKind.LongParameter)
                                && rp.ParamEntryType==ReportParameterDefinition.EntryType.Single)
                                ||
                                ((rp.DataType is
                                    ReportParameterDefinition.DataTypeKind.BooleanParameter or
                                    ReportParameterDefinition.DataTypeKind.CurrencyParameter or
                                    ReportParameterDefinition.DataTypeKind.NumberParameter or
                                    ReportParameterDefinition.DataTypeKind.StringParameter or
                                    ReportParameterDefinition.DataTypeKind.DateParameter or
                                    ReportParameterDefinition.DataTypeKind.DateTimeParameter or
                                    ReportParameterDefinition.DataTypeKind.IntegerParameter) 
                                && rp.ParamEntryType == ReportParameterDefinition.EntryType.Range))
                            {
                                // Arguments listed under this table's name are merged first, then
                                // those under the empty key, which apply to every table.
                                if (!string.IsNullOrEmpty(tbl.TableName) && rp.SpParamList.TryGetValue(tbl.TableName, out Dictionary<int, string?>? dic))
                                {
                                    foreach (KeyValuePair<int, string> prm in dic)
                                    {
                                        if (spparamlist.TryGetValue(prm.Key, out string? val) && !string.IsNullOrEmpty(val))
                                        {
                                            spparamlist[prm.Key] = val + ", " + prm.Value;
                                        }
                                        else
                                        {
                                            spparamlist[prm.Key] = prm.Value;
                                        }
                                    }
                                }

                                if (rp.SpParamList.TryGetValue(string.Empty, out Dictionary<int, string?>? dic2))
                                {
                                    foreach (KeyValuePair<int, string> prm in dic2)
                                    {
                                        if (spparamlist.TryGetValue(prm.Key, out string? val) && !string.IsNullOrEmpty(val))
                                        {
                                            spparamlist[prm.Key] = val + ", " + prm.Value;
                                        }
                                        else
                                        {
                                            spparamlist[prm.Key] = prm.Value;
                                        }
                                    }
                                }
                            }
                        }

                        // Sorted by order number and joined. For example, {2:"@B", 1:"@A"} gives
                        // "EXEC proc @A, @B", and the semicolon is added below.
                        foreach (KeyValuePair<int, string> entry in spparamlist.OrderBy(entry => entry.Key))
                        {
                            if (string.IsNullOrEmpty(orderedSpString))
                            {
                                orderedSpString = entry.Value;
                            }
                            else
                            {
                                orderedSpString = orderedSpString + ", " + entry.Value;
                            }
                        }

                        if (!string.IsNullOrEmpty(orderedSpString))
                        {
                            sqlds = sqlds +" " +  orderedSpString;
                        }
                    }
                    else
                    {

                        // Plain queries start as "select <select> from <sqltable>"; the clauses
                        // are then appended in SQL order.
                        sqlds = "select " + tbl.SqlSelectStatement + " from " + tbl.SqlTableName;    // build the Sql statement
                        
                        // The fixed where text from the report always comes first; parameter
                        // criteria are joined after it.
                        string wherecriteriaAll = tbl.SqlWhereStatement;
                        string? wherecriteriaLocal=tbl.SqlDesignWhereStatement;

                        // wherecrit starts empty for each parameter, so the table-specific
                        // fragment and the all-tables fragment of that one parameter are joined
                        // with " and ".
                        foreach (ReportParameterDefinition rp in tableParameters) //iterate through parameters....
                        {
                            string wherecrit = string.Empty;

                            // Single and Range parameters qualify for every type except Time.
                            // Multi entry types qualify only for Boolean, Currency, Number, String
                            // and Integer.
                            if (((rp.DataType is
                                    ReportParameterDefinition.DataTypeKind.BooleanParameter or
                                    ReportParameterDefinition.DataTypeKind.CurrencyParameter or
                                    ReportParameterDefinition.DataTypeKind.NumberParameter or
                                    ReportParameterDefinition.DataTypeKind.StringParameter or
                                    ReportParameterDefinition.DataTypeKind.DateParameter or
                                    ReportParameterDefinition.DataTypeKind.DateTimeParameter or
                                    ReportParameterDefinition.DataTypeKind.IntegerParameter or
                                    ReportParameterDefinition.DataTypeKind.LongParameter) 
                                && rp.ParamEntryType is ReportParameterDefinition.EntryType.Single or ReportParameterDefinition.EntryType.Range)
                                ||
                                ((rp.DataType is
                                    ReportParameterDefinition.DataTypeKind.BooleanParameter or
                                    ReportParameterDefinition.DataTypeKind.CurrencyParameter or
                                    ReportParameterDefinition.DataTypeKind.NumberParameter or
                                    ReportParameterDefinition.DataTypeKind.StringParameter or
                                    ReportParameterDefinition.DataTypeKind.IntegerParameter)
                                && rp.ParamEntryType is ReportParameterDefinition.EntryType.MultiSingle or ReportParameterDefinition.EntryType.MultiRange))
                            {
                                // These are the criteria matching the report table names in sqlselect of the report
                                if (!string.IsNullOrEmpty(tbl.TableName) && rp.ParamWhereList.ContainsKey(tbl.TableName))
                                {
                                    if (string.IsNullOrEmpty(wherecrit))
                                    {
                                        wherecrit = rp.ParamWhereList[tbl.TableName];
                                    }
                                    else //second time through here
                                    {
                                        wherecrit = wherecrit + " and " + rp.ParamWhereList[tbl.TableName];
                                    }
                                }

                                if (rp.ParamWhereList.ContainsKey(string.Empty) )
                                {
                                    if (string.IsNullOrEmpty(wherecrit))
                                    {
                                        wherecrit = rp.ParamWhereList[string.Empty];
                                    }
                                    else //second time through here
                                    {
                                        wherecrit = wherecrit + " and " + rp.ParamWhereList[string.Empty];
                                    }
                                }
                            }
                          
                            // Each parameter's criteria are joined with that parameter's own
                            // operator, and no parentheses are added. For example, base "A=1",
                            // then AND "B=2", then OR "C=3" gives "A=1 AND B=2 OR C=3", which SQL
                            // reads as (A=1 AND B=2) OR C=3.
                            if (!string.IsNullOrEmpty(wherecrit))
                            {
                                if (string.IsNullOrEmpty(wherecriteriaAll))
                                {
                                    wherecriteriaAll = wherecrit;
                                }
                                else
                                {
                                    wherecriteriaAll+=$" {rp.ParamAddToOperator} {wherecrit}";
                                }
                            }
                        }

                        // In design mode, the design where text is added with " and " after the
                        // other criteria, or alone when there are none.
                        if (!string.IsNullOrEmpty(wherecriteriaAll))
                        {
                            sqlds = sqlds +" where "+ wherecriteriaAll;
                            if (IsDesignMode)
                            {
                                if (!string.IsNullOrEmpty(wherecriteriaLocal))
                                {
                                    sqlds += " and " + wherecriteriaLocal;
                                }
                            }
                        }
                        else if (IsDesignMode && !string.IsNullOrEmpty(wherecriteriaLocal))
                        {
                            sqlds = sqlds + " where " + wherecriteriaLocal;
                        }

                        // Appended in the fixed order group by, having, order by, each only when
                        // present.
                        if (!string.IsNullOrEmpty(tbl.SqlGroupbyStatement))
                        {
                            sqlds = sqlds + " group by " + tbl.SqlGroupbyStatement ;
                        }

                        if (!string.IsNullOrEmpty(tbl.SqlHavingStatement))
                        {
                            sqlds = sqlds + " having " + tbl.SqlHavingStatement ;
                        }
                        if (!string.IsNullOrEmpty(tbl.SqlOrderbyStatement))
                        {
                            sqlds = sqlds + " order by " + tbl.SqlOrderbyStatement;
                        }
                        
                    }

                    // add the trailing semicolon to end the statement
                    if (!string.IsNullOrEmpty(sqlds))
                    {
                        // An empty statement is left without the semicolon.
                        sqlds += ";";
                    }
                   
                    //We're going to try to add the SQL statements to the report but just once....
                    StiVariable? lprm = report.Dictionary.Variables["SQLScripts"];
                    if (!designmode)
                    {
                        // In the log, each run of single quotes becomes one space, so "x = 'ab'"
                        // is shown as "x =  ab ". Only the logged copy changes; the statement that
                        // runs keeps its quotes.
                        string sqlds1 = Regex.Replace(sqlds, @"'+"," ");//remove the single quotes
                        lprm!.Value += Environment.NewLine + Environment.NewLine + sqlds1 + Environment.NewLine;
                    }

                    // Timed from before the query, so the elapsed time in the log includes running
                    // it and reading every block.
                    DateTime starttime = DateTime.Now;

                    CogSqlResults wahooReader = await wahooPortal.ExecuteReaderAsync(sqlds, 0, false);

                    // If the query fails, this table gets no DataTable and nothing about it is
                    // logged here.
                    if (wahooReader is { Error: false })
                    {
                        DataTable dtable = new DataTable(tbl.TableName);
                        // begin the init before we load the schema
                        
                        dtable.BeginInit();
                        foreach (var col in wahooReader.Schema)
                        {
                            // Column types are resolved case-insensitively as "System." plus the
                            // reported name, e.g. "Int32" gives System.Int32. A name that does not
                            // resolve leaves that column out of the table.
                            var t = Type.GetType("System." + col.DataType, false, true);
                            if (t != null)
                            {
                                // typed Add
                                dtable.Columns
                                    .Add(col.Name, t)
                                    .AllowDBNull = col.AllowNulls;
                            }
                        }

                        dtable.EndInit();

                        // The table is added even when the query returns no rows, so the report
                        // still finds it by name.
                        reportDataSet.Tables.Add(dtable);
                        
                        //Populate the records for each table
                        if (wahooReader.HasRows)
                        {
                            dtable.BeginLoadData();
                            CogSqlDataSet dSet=new CogSqlDataSet{Finished = false};
                            // Blocks are read until the reader says it is finished, or a block
                            // comes back null or with an error. Rows already loaded are kept in
                            // either case.
                            while (!dSet.Finished)
                            {
                                // read in a block of data
                                dSet = await wahooPortal.ReadAsync(wahooReader.ReadPort, 90000);
                                if (dSet == null || dSet.Error) //Errors are possible as well
                                    break;
                                if (dSet.Data != null)
                                {
                                    // Reads RowCount rows from the block one at a time.
                                    for (int Ix = 0; Ix < dSet.RowCount; Ix++)
                                    {
                                        object[]? rw = dSet.Read();
                                        if (rw != null)
                                        {
                                            // String cells are trimmed before loading, so "ABC   "
                                            // is stored as "ABC".
                                            for (int i = 0; i < rw.Length; i++)
                                            {
                                                // trim the string values
                                                if (rw[i].GetRealType() == typeof(string) && rw[i] != null)
                                                    rw[i] = ((string)rw[i])?.Trim();
                                            }
                                            // Values are placed by position, so the row's order
                                            // must match the columns added from the schema.
                                            dtable.Rows.Add(rw);
                                        }
                                    }
                                }
                            }

                            // Pairs with BeginLoadData above.
                            dtable.EndLoadData();
                            
                            //We're going to try to add the SQL statements to the report but just once....
                            if (lprm != null && !designmode)
                            {
                                // write out these last reports statistics to the SQLScripts report var.
                                TimeSpan time_taken = DateTime.Now - starttime;
                                // Logged only for queries that returned rows. The row count uses
                                // N0 grouping (e.g. "12,345" in an English culture) and the time
                                // is rounded to two decimals.
                                lprm.Value += $"     Records for {tbl.TableName}: {dtable.Rows.Count:N0}{Environment.NewLine}" +
                                              $"     Elapsed Time: {Math.Round(time_taken.TotalSeconds, 2)} seconds {Environment.NewLine}";
                            }
                        }
                    }
                }
            }

            // Pairs with reportDataSet.BeginInit before the table loop.
            reportDataSet.EndInit();
        }

        #region REPORT
        // This is a global Stimulsoft option, so setting it here affects every report in the
        // process from this point on.
        StiOptions.Dictionary.UseAllowDBNullProperty = true;
        // Every table is registered under the data source name "d", so report expressions refer to
        // them through that name.
        report.RegData("d", "d", reportDataSet, false);
        #endregion //REPORT
    }

    /// <summary>
    /// Returns the first page's margins, or null for a report with no pages.
    /// </summary>
    public static StiMargins? GetReportMargins(StiReport report)
    {
        //Allow report file to decide which margins to use
        if (report.Pages.Count >= 1)
        {
            return report.Pages[0].Margins;
        }

        return null;
    }
    /// <summary>
    /// Changes margins only when the report has exactly one page; a multi-page report is left as it
    /// is.
    /// </summary>
    public static void SetReportMargins(StiReport report, StiMargins marginsToApply)
    {
        if (report.Pages.Count == 1)
        {
            report.Pages[0].Margins = marginsToApply;
        }
    }

    /// <summary>
    /// Flattens SQL text for display: line breaks and quote runs become spaces, and all whitespace
    /// runs collapse to one space. The text is then wrapped at about 130 characters, and every
    /// piece except the last ends with "..." followed by a new line and an indent. Null gives an
    /// empty string.
    /// </summary>
    public static string ShrinkString(string? theString)
    {
        //break up the SQL string into part and put line ends onto the resulting "lines" less than length
        int len = 130;

        //remove all the \r and \n 
        theString = (theString?.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ")) ?? string.Empty;
        // remove single quotes in select criteria
        theString = Regex.Replace(theString, @"'+"," ");

        // Substitute single spaces for any tabs, spaces, or newlines
        theString = System.Text.RegularExpressions.Regex.Replace(theString, @"\s+", " ");

        string str = theString;
        string? str2 = theString;
        string retS = string.Empty;

        // Only text longer than len is cut; a string of 130 characters or fewer is returned whole.
        while (str.Length > len)
        {
            int i = len - 1;
            // Scans back for a space at positions 79 to 128, and the cut falls just after it. For
            // example, if the last space in that range is at position 100, the piece holds 101
            // characters.
            while (str[i - 1] != ' ')
            {
                i--;
                // With no space in that range, the loop stops at i = 79, so the piece is a hard
                // cut of 79 characters.
                if (i < 80) 
                    break;
            }
            
            var placeholder = str.SafeSubstring(0, i);
            retS = retS + placeholder  + "..." + Environment.NewLine + "                                 ";
            // Continues with the text after the piece, which becomes the next str to wrap.
            str = str.SafeSubstring(placeholder.Length, theString.Length);
            str2 = str;
        }

        // str2 holds the last, short remainder, which is appended without a trailing "...".
        return retS + str2;
    }

    /// <summary>
    /// Returns the strings sorted, each followed by a line break, so ["b","a"] gives "a", break,
    /// "b", break. An empty list gives an empty string.
    /// </summary>
    public static string SortedListOfStrings(List<string> lstOfStrings)
    {
        if (lstOfStrings.Count ==0)
            return string.Empty;
        
        StringBuilder sortedList = new();

        // Sorted with the default string comparer.
        IOrderedEnumerable<string> mrlist = lstOfStrings.Order();
        foreach (var item in mrlist)
        {
            sortedList.AppendLine(item);
        }

        return sortedList.ToString();
    }

    /// <summary>
    /// Include gives "=", and any other value gives "&lt;&gt;".
    /// </summary>
    public static string ResolveParamIncludeOrExclude(ReportParameterDefinition.IncludeOrExclude includeOrExclude)
    {
        if (includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include)
            return "=";
        else
            return "<>";
    }

    /// <summary>
    /// Exclude gives the logical opposite of the compare operator. For example, LessThan gives
    /// "&lt;" for Include and "&gt;=" for Exclude, so excluding "&lt; 5" keeps values of 5 or more.
    /// </summary>
    public static string ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameterDefinition.IncludeOrExclude includeOrExclude
        , ReportParameterDefinition.CompareOperator compareOperator)
    {
        return compareOperator switch
        {
            ReportParameterDefinition.CompareOperator.LessThan => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? "<" : ">=",
            ReportParameterDefinition.CompareOperator.LessThanOrEqualTo => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? "<=" : ">",
            ReportParameterDefinition.CompareOperator.NotEqual => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? "<>" : "=",
            ReportParameterDefinition.CompareOperator.Equal => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? "=" : "<>",
            ReportParameterDefinition.CompareOperator.GreaterThanOrEqualTo => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? ">=" : "<",
            ReportParameterDefinition.CompareOperator.GreaterThan => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? ">" : "<=",
            _ => includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include ? "=" : "<>"
        };
    }

    /// <summary>
    /// Operator for a list test: Include gives "IN", and any other value gives "NOT IN".
    /// </summary>
    public static string ResolveParamIncludeOrExcludeForSet(ReportParameterDefinition.IncludeOrExclude includeOrExclude)
    {
        if (includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include)
            return "IN";
        else
            return "NOT IN";
    }

    /// <summary>
    /// Operator for a two-sided range: Include gives "BETWEEN", and any other value gives "NOT
    /// BETWEEN".
    /// </summary>
    public static string ResolveParamIncludeOrExcludeForRange(ReportParameterDefinition.IncludeOrExclude includeOrExclude)
    {
        if (includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include)
            return "BETWEEN";
        else
            return "NOT BETWEEN";
    }
    /// <summary>
    /// Connector for several ranges: Include gives "OR", and any other value gives "AND". Joining
    /// NOT BETWEEN tests with AND keeps only values outside every range.
    /// </summary>
    public static string ResolveParamIncludeOrExcludeForRangeMulti(ReportParameterDefinition.IncludeOrExclude includeOrExclude)
    {
        if (includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include)
            return "OR";
        else
            return "AND";
    }

    /// <summary>
    /// Any lowerUpper other than "lower" (any case) is treated as the upper bound.
    /// </summary>
    public static string ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameterDefinition.IncludeOrExclude includeOrExclude, string lowerUpper)
    {
        if (includeOrExclude == ReportParameterDefinition.IncludeOrExclude.Include)
        {
            if (lowerUpper.Equals("lower", StringComparison.OrdinalIgnoreCase))
                return ">=";
            else
                return "<=";
        }
        else
        {
            // Exclude gives the strict opposite, so excluding ">= 10" on the lower side becomes "<
            // 10".
            if (lowerUpper.Equals("lower", StringComparison.OrdinalIgnoreCase))
                return "<";
            else
                return ">";
        }
    }

    /// <summary>
    /// Formats a value as SQL literal text. Boolean gives "1" when the value starts with '1' or 't'
    /// (any case), else "0", so "True" gives "1" and "yes" gives "0". Text, date and time kinds are
    /// quoted with single quotes doubled, so O'Brien becomes 'O''Brien', and a null value gives ''.
    /// Numeric kinds go through NumericLiteral.
    /// </summary>
    public static string ResolveDataType(ReportParameterDefinition.DataTypeKind dataType, string parameterValue)
    {
        return dataType switch {
            // An empty value is returned as is, as for the numeric kinds (its first character
            // can't be read).
            ReportParameterDefinition.DataTypeKind.BooleanParameter => string.IsNullOrEmpty(parameterValue) ? parameterValue : Char.ToLowerInvariant(parameterValue[0]) is '1' or 't' ? "1" : "0",
            ReportParameterDefinition.DataTypeKind.CurrencyParameter => NumericLiteral(parameterValue),
            ReportParameterDefinition.DataTypeKind.NumberParameter => NumericLiteral(parameterValue),
            ReportParameterDefinition.DataTypeKind.StringParameter => "'" + parameterValue?.Replace("'", "''") + "'",
            ReportParameterDefinition.DataTypeKind.DateParameter => "'" + parameterValue?.Replace("'", "''") + "'",
            ReportParameterDefinition.DataTypeKind.DateTimeParameter => "'" + parameterValue?.Replace("'", "''") + "'",
            ReportParameterDefinition.DataTypeKind.IntegerParameter => NumericLiteral(parameterValue),
            ReportParameterDefinition.DataTypeKind.LongParameter => NumericLiteral(parameterValue),
            ReportParameterDefinition.DataTypeKind.TimeParameter => "'" + parameterValue?.Replace("'", "''") + "'",
            _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
        };
    }

    // A numeric value is written as is; anything that is not a number is written as a quoted literal
    private static string NumericLiteral(string parameterValue)
    {
        // Float style with the invariant culture accepts a sign, a '.' decimal point and an
        // exponent. So "12.5" and "1e3" are written as they are, and null or blank input is
        // returned unchanged.
        if (string.IsNullOrWhiteSpace(parameterValue)
            || decimal.TryParse(parameterValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            return parameterValue;

        // Text that is not a number, including "1,000" because Float allows no thousands
        // separator, is quoted like a string.
        return "'" + parameterValue.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Parses a string containing a tablename and fieldname separated by an underscore
    /// </summary>
    /// <param name="fld"></param>
    /// <returns></returns>
    /// <remarks>
    /// 1) If there is no underscore, the table is empty and the trimmed input is the field,
    ///    i.e. `OfficeName` returns ( tbl = `` and fld = `OfficeName` )
    /// 2) Otherwise the text before the first underscore is the table and the rest is the field,
    ///    i.e. `Summary_BookingDate` returns ( tbl = `SUMMARY` and fld = `BookingDate` )
    /// 3) Text on either side of the underscore is trimmed of whitespace
    /// 4) tbl is forced to upper case
    /// </remarks>
    public static (string tbl, string fld) GetTableAndFieldValues( string fld)
    {
        // Only the first underscore splits, so "Summary_Booking_Date" gives ("SUMMARY",
        // "Booking_Date").
        int fldLoc = fld.IndexOf('_');

        if (fldLoc == -1)
        {
            return (string.Empty, fld.Trim());
        }

        return (fld.AsSpan(0, fldLoc).Trim().ToString().ToUpper(), fld.AsSpan(fldLoc + 1).Trim().ToString());
    }

    /// <summary>
    /// Splits an argument entry into its name and order number. For example, "SpVoucher_01" gives
    /// ("SPVOUCHER", 1).
    /// </summary>
    public static (string spp, int orderNbr) GetSpAndParamOrderValues(string spp)
    {
        // param will be like SpVoucher_01
        int fldLoc = spp.IndexOf('_');

        string tbl;

        if (fldLoc != -1)
        {
            tbl= spp.AsSpan(0, fldLoc).Trim().ToString();
        }
        else
        {
            tbl = string.Empty;
        }
        // Without an underscore, fldLoc is -1, so the whole string is parsed from index 0: "5"
        // gives ("", 5). A part that is not an integer gives order 0, e.g. "SpVoucher_x" or
        // "A_B_1", since only the first underscore splits.
        int.TryParse(spp.AsSpan(fldLoc+1).Trim(),out int spporderNbr);
        return (tbl.ToUpper(), spporderNbr);
    }
    #endregion
}
