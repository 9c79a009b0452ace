/*
 * Lets a user pick a saved Excel set, fill in its parameters, turn them into an SQL query, run it
 * through the view model and show the rows in a spreadsheet that can be saved as an Excel file.
 * The ribbon is built in code when it loads. Its tabs decide which of four grids is visible. The
 * view model holds the shared state: SelectedExcelSet, LoadedExcelSet, TextQuery, DataRows and
 * Schema. Load copies the selected set into LoadedExcelSet and builds the parameter controls.
 * Execute then copies the control values into the parameter records, builds the query, awaits the
 * data load and imports the rows into a new worksheet.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Win32;
using WelraBex.Controls.ExportExcelParameters;
using WelraBex.Extensions;
using Galteza.Data.Common;
using Galteza.Data.Converters;
using SharedCode;
using Syncfusion.UI.Xaml.CellGrid.Helpers;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Spreadsheet;
using Syncfusion.UI.Xaml.Spreadsheet.Parsers.Excel;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Tools.Controls;


namespace WelraBex.Modules.Tools
{
    /// <summary>
    /// Interaction logic for ExportToExcelWindow.xaml
    /// </summary>
    public partial class ExportToExcelWindow : CogBaseWindow
    {
        // Constructor
        public ExportToExcelWindow(ExportToExcelViewModel vm) : base(vm)
        {
            // Set before InitializeComponent, so XAML bindings already see the view model when the
            // markup is loaded.
            DataContext = vm;
            Vm = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Vm stays null with this constructor, so the ribbon handler returns early and none of the
        /// custom tabs or buttons are built.
        /// </summary>
        public ExportToExcelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigned only by the view-model constructor; members below check it for null before use.
        /// </summary>
        protected readonly ExportToExcelViewModel Vm;
        /// <summary>
        /// Found in the visual tree when the ribbon loads; null before that, which is why the tab
        /// helpers check it.
        /// </summary>
        private Ribbon MainRibbon { get; set; }
        /// <summary>
        /// Shared by every ribbon button created in code.
        /// </summary>
        private Thickness BaseMargin { get; } = new(2, 0, 2, 0);

        /// <summary>
        /// Sizes the spreadsheet from the loaded rows and schema, builds a typed DataTable whose
        /// columns follow Schema order, and imports it into the first worksheet.
        /// </summary>
        private void CreateWorksheetFromSqlData()
        {
            // Without a schema no worksheet is created and the ribbon is left unchanged.
            if (Vm?.Schema == null) return;
            // One row for the header plus one spare; for example, 10 data rows give 12 default
            // rows, and 4 columns give 5.
            Spreadsheet.DefaultRowCount = Vm.DataRows.Count + 2;
            Spreadsheet.DefaultColumnCount = Vm.Schema.Schema.Count + 1;
            // Creates a workbook with one worksheet, which is then addressed as Worksheets[0].
            Spreadsheet.Create(1);

            var dataTable = new DataTable();
            foreach (var col in Vm.Schema.Schema)
            {
                // Maps the schema's type-name strings to column types. Int16 and Boolean columns
                // are both stored as int, and any other name falls back to object, which accepts
                // any value.
                Type netType = col.DataType switch
                {
                    "String" => typeof(string),
                    "Decimal" => typeof(decimal),
                    "Int32" or "Int16" or "Boolean" => typeof(int),
                    "DateTime" => typeof(DateTime),
                    _ => typeof(object)
                };
                dataTable.Columns.Add(new DataColumn(col.Name, netType));
            }

            // Rows are added in DataRows order, so worksheet rows keep the order in which the view
            // model loaded them.
            foreach (var row in Vm.DataRows) dataTable.Rows.Add(row);

            // Writes the column names as a header row starting at the first cell, with the data
            // rows below it.
            Spreadsheet.Workbook.Worksheets[0].ImportDataTable(dataTable, true, 1, 1, true);
            // Shows the Home, Data and View tabs and selects Home, so the result is visible at
            // once.
            ShowSpreadsheet();
        }

        /// <summary>
        /// The control loads the ribbon control
        /// </summary>
        private void ribbonControl_Loaded(object? sender, RoutedEventArgs e)
        {
            // With no view model the built-in ribbon is left as it is.
            if (Vm == null) return;

            // The ribbon is looked up inside the sender's visual tree rather than taken from the
            // sender itself.
            MainRibbon = WelraBex.Extensions.VisualTreeExtensions.GetVisualChild<Ribbon>((FrameworkElement?)sender);
            if (MainRibbon == null) return;

            // Only the three upper-case captions are rewritten; any other built-in tab keeps its
            // caption.
            foreach (RibbonTab tab in MainRibbon.Items)
                switch (tab.Caption as string)
                {
                    case "HOME":
                        tab.Caption = "Home";
                        break;
                    case "DATA":
                        tab.Caption = "Data";
                        break;
                    case "VIEW":
                        tab.Caption = "View";
                        break;
                }

            // One icon is reused by the Load, Save and Save to Excel buttons.
            var saveIcon = System.Windows.Application.Current.Resources["SaveIcon"] as DrawingImage;

            // Used only by the Export button of the Design Set tab.
            var excelIcon = new BitmapImage(new Uri("pack://Application:,,,/Assets/Images/ViewReport.png"));


            // --- Tab 1: Execute ---
            var executeTab = new RibbonTab { Caption = "Execute" };
            // An empty header and a hidden launcher leave the bar as a plain row of buttons.
            var executeBar = new RibbonBar { Header = string.Empty, IsLauncherButtonVisible = false };

            var btnExecute = new RibbonButton
            {
                Label = "Execute",
                LargeIcon = System.Windows.Application.Current.Resources["CalculatorIcon"] as DrawingImage,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            // Runs the whole build, load and display sequence in BtnRunExcel_Click.
            btnExecute.Click += BtnRunExcel_Click;
            executeBar.Items.Add(btnExecute);

            var btnViewSql = new RibbonButton
            {
                Label = "View SQL",
                LargeIcon = System.Windows.Application.Current.Resources["SearchIcon"] as DrawingImage,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            // This button runs a view-model command instead of a click handler.
            btnViewSql.Command = Vm.ViewSqlTextCommand;
            executeBar.Items.Add(btnViewSql);

            var btnClear = new RibbonButton
            {
                Label = "Clear",
                LargeIcon = System.Windows.Application.Current.Resources["ResetImageIcon"] as DrawingImage,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            // Hides the SQL pane, clears TextQuery and rebuilds the parameter controls from
            // LoadedExcelSet.
            btnClear.Click += BtnParameterClear_Click;
            executeBar.Items.Add(btnClear);

            executeTab.Items.Add(executeBar);

            // --- Tab 2: Select Set ---
            var selectTab = new RibbonTab { Caption = "Select Set" };
            // A small left margin separates this tab from the ribbon's edge.
            selectTab.Margin = new Thickness(5, 0, 0, 0);
            var setBar = new RibbonBar { Header = string.Empty, IsLauncherButtonVisible = false };

            var btnLoadSet = new RibbonButton
            {
                Label = "Load",
                LargeIcon = saveIcon,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            btnLoadSet.Click += BtnLoad_Click;
            setBar.Items.Add(btnLoadSet);

            // Only admins see the Design button; BtnDesign_Click checks the same flag again before
            // acting.
            if (StaticData.GaltezaUserIsAdmin)
            {
                var btnDesign = new RibbonButton
                {
                    Label = "Design",
                    LargeIcon = System.Windows.Application.Current.Resources["EditIcon"] as DrawingImage,
                    SizeForm = SizeForm.Large,
                    Margin = BaseMargin
                };
                // Opens the designer for the selected set, or for a new row if none is selected.
                btnDesign.Click += BtnDesign_Click;
                setBar.Items.Add(btnDesign);
            }

            var btnDuplicate = new RibbonButton
            {
                Label = "Duplicate",
                LargeIcon = new BitmapImage(new Uri("pack://Application:,,,/Assets/Images/EffectCopy.png")),
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            // Duplicating is handled entirely by the view-model command.
            btnDuplicate.Command = Vm.DuplicateCommandCommand;
            setBar.Items.Add(btnDuplicate);

            selectTab.Items.Add(setBar);

            // --- Tab 3: Design Set ---
            var setTab = new RibbonTab { Caption = "Design Set" };
            // Unlike the other bars, this one shows a header.
            var designBar = new RibbonBar { Header = "Set Creation", IsLauncherButtonVisible = false };

            var btnCancel = new RibbonButton
            {
                Label = "Cancel",
                LargeIcon = System.Windows.Application.Current.Resources["CancelIcon"] as DrawingImage,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            // Cancel runs both the view-model command and BtnCancel_Click, which returns the
            // ribbon to the Select Set and Execute tabs.
            btnCancel.Command = Vm.CancelExcelSetCommand;
            btnCancel.Click += BtnCancel_Click;
            designBar.Items.Add(btnCancel);

            var btnDelete = new RibbonButton
            {
                Label = "Delete",
                LargeIcon = System.Windows.Application.Current.Resources["DeleteIcon"] as DrawingImage,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            // Deleting, creating, saving and exporting a set are all left to view-model commands.
            btnDelete.Command = Vm.DeleteExcelSetCommand;
            designBar.Items.Add(btnDelete);

            var btnNew = new RibbonButton
            {
                Label = "New",
                LargeIcon = System.Windows.Application.Current.Resources["AddIcon"] as DrawingImage,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            btnNew.Command = Vm.CreateExcelSetCommand;
            designBar.Items.Add(btnNew);

            var btnSave = new RibbonButton
            {
                Label = "Save",
                LargeIcon = saveIcon,
                SizeForm = SizeForm.Large,
                Margin = BaseMargin
            };
            btnSave.Command = Vm.SaveExcelSetCommand;
            designBar.Items.Add(btnSave);

            var btnExportDataSetToFile = new RibbonButton
            {
                Label = "Export",
                LargeIcon = excelIcon,
                SizeForm = SizeForm.Large,
                ToolTip = "Export the Excel set to a text document",
                Margin = BaseMargin
            };
            // Bound to the view model's export command; its tooltip describes the action as
            // writing the set to a text document.
            btnExportDataSetToFile.Command = Vm.ExportExcelSetCommand;
            designBar.Items.Add(btnExportDataSetToFile);

            setTab.Items.Add(designBar);

            // Add both execute and select pages for user

            MainRibbon.Items.Insert(0, executeTab);
            // Inserting Execute at 0 and then Select Set at 0 gives the order Select Set, Execute,
            // the built-in tabs, and finally Design Set appended at the end. RibbonTabs values are
            // used as item indices, so they depend on this order.
            MainRibbon.Items.Insert(0, selectTab);
            MainRibbon.Items.Add(setTab);

            // The backstage button is collapsed only when the ribbon exposes one.
            if (MainRibbon.BackStageButton != null) MainRibbon.BackStageButton.Visibility = Visibility.Collapsed;

            // Removes the default backstage handling
            MainRibbon.BackStage.Items.RemoveAt(2);
            // Removing from the highest index down keeps the remaining indices valid; removing
            // index 0 first would shift the others and take the wrong items.
            MainRibbon.BackStage.Items.RemoveAt(1);
            MainRibbon.BackStage.Items.RemoveAt(0);

            //Contextual tab handling
            MainRibbon.SelectedIndexChanged += new PropertyChangedCallback(Ribbon1_SelectedIndexChanged);

            //Resets the display in Execute tab
            ResetViewQuery();
            // Starts with only Select Set and Execute visible, with Select Set selected, and with
            // the SQL pane collapsed.
            ShowInitialTabs();

            //Inserts the Save to Excel button to the home Tab
            if (MainRibbon.Items[(int)RibbonTabs.Home] is RibbonTab dataTab)
            {
                var saveDataBar = new RibbonBar { Header = string.Empty, IsLauncherButtonVisible = false };

                var saveDataButton = new RibbonButton
                {
                    Label = "Save to Excel",
                    ToolTip = "Save result to Excel file",
                    LargeIcon = saveIcon,
                    SizeForm = SizeForm.Large,
                    Margin = BaseMargin
                };
                saveDataButton.Click += BtnSaveExcel_Click;
                saveDataBar.Items.Add(saveDataButton);
                dataTab.Items.Insert(0, saveDataBar);
            }
        }

        /// <summary>
        /// Collapses the SQL pane first and then recreates the parameter controls for the loaded
        /// set.
        /// </summary>
        private void BtnParameterClear_Click(object sender, RoutedEventArgs e)
        {
            ResetViewQuery();
            BuildParametersPanel();
        }

        /// <summary>
        /// Rebuilds the parameter controls for LoadedExcelSet. Required parameters come first and
        /// optional ones after, each group keeping its record order. Parameters whose type has no
        /// matching control are skipped.
        /// </summary>
        private void BuildParametersPanel()
        {
            // With no loaded set the method returns before clearing, so any existing controls stay
            // in the panel.
            if (Vm?.LoadedExcelSet == null) return;

            // Cleared before the parameter check, so a set without parameters leaves an empty
            // panel instead of the previous set's controls.
            ParameterPanel.Children.Clear();
            if (Vm.LoadedExcelSet.excelXmlRecord?.Parameters == null) return;

            //build the required field panels at the top of the panel
            foreach (var param in Vm.LoadedExcelSet.excelXmlRecord.Parameters.Where(wh => wh.Required))
            {
                var panel = CreateParameterView(param);
                if (panel != null) ParameterPanel.Children.Add(panel);
            }

            //build the not required field panels at the bottom of the panel
            foreach (var param in Vm.LoadedExcelSet.excelXmlRecord.Parameters.Where(wh => wh.Required == false))
            {
                var panel = CreateParameterView(param);
                if (panel != null) ParameterPanel.Children.Add(panel);
            }
        }

        /// <summary>
        /// Returns the finished SQL text, an empty string when the input is null or a check fails
        /// after showing a message, and null if any exception is thrown. The first loop writes the
        /// panel's values into the parameter records. The second loop reads excelXml.Parameters, so
        /// it sees those values only when the panel was built from this same record; both callers
        /// pass LoadedExcelSet.excelXmlRecord.
        /// </summary>
        public string QueryTextBuilder(ExcelXmlRecord? excelXml)
        {
            if (excelXml == null) return string.Empty;
            try
            {
                // A set with no SQL statement is treated as empty text, so the result can consist
                // of the generated conditions alone.
                var baseXmlText = excelXml.SqlStatment ?? string.Empty;

                //Update the excel parameter values
                foreach (var pNode in ParameterPanel.Children)
                {
                    // Text controls copy their entries as plain strings; numeric and currency
                    // values are compared as numbers later.
                    if (pNode is StringSingle stringSingle && stringSingle.ExcelParameter != null)
                        stringSingle.ExcelParameter.LowValue = stringSingle.ParameterValue;
                    else if (pNode is StringRange stringRange && stringRange.ExcelParameter != null)
                    {
                        stringRange.ExcelParameter.LowValue = stringRange.StartValue;
                        stringRange.ExcelParameter.HighValue = stringRange.EndValue;
                    }
                    else if (pNode is DateSingle dateTypeSingle && dateTypeSingle.ExcelParameter != null)
                    {
                        // A cleared date becomes an empty LowValue. Otherwise it is written in the
                        // sortable invariant form yyyy-MM-ddTHH:mm:ss, so the text does not depend
                        // on the user's culture.
                        if (dateTypeSingle.ParameterValue == null)
                            dateTypeSingle.ExcelParameter.LowValue = string.Empty;
                        else dateTypeSingle.ExcelParameter.LowValue = dateTypeSingle.ParameterValue.Value.ToString("s", CultureInfo.InvariantCulture);
                    }
                    else if (pNode is DateRange dateRange && dateRange.ExcelParameter != null)
                    {
                        DateTime? lowValue = dateRange.StartValue;
                        DateTime? highValue = dateRange.EndValue;
                        // A range with either end missing is blanked entirely, so a half-filled
                        // date range is treated as not entered. Both ends keep only the date part,
                        // so the time becomes midnight.
                        if (lowValue == null || highValue == null)
                        {
                            dateRange.ExcelParameter.LowValue = string.Empty;
                            dateRange.ExcelParameter.HighValue = string.Empty;
                        }
                        else
                        {
                            dateRange.ExcelParameter.LowValue = lowValue.Value.Date.ToString("s", CultureInfo.InvariantCulture);
                            dateRange.ExcelParameter.HighValue = highValue.Value.Date.ToString("s", CultureInfo.InvariantCulture);
                        }
                    }
                }

                // Matches only " where " with a space on each side. For example, "select * from T"
                // needs one, so the first kept condition starts with " where " and the later ones
                // start with " and " or " or ".
                bool needsWhere = !baseXmlText.Contains(" where ", StringComparison.OrdinalIgnoreCase);
                string paramText = string.Empty;
                if (excelXml.Parameters != null)
                    foreach (var p in excelXml.Parameters)
                    {
                        // A blank optional parameter adds no condition at all; a blank required
                        // one stops the whole build.
                        if (string.IsNullOrEmpty(p.LowValue))
                        {
                            //empty value and not required
                            if (p.Required == false) continue;
                            MessageBox.Show("One or more required parameters is blank." + Environment.NewLine +
                                            "Please enter all the required parameters", "Required Parameter Not Found",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return string.Empty;
                        }

                        if (p.ParamEntryType == EntryType.Range)
                        {
                            // A range missing its high end is skipped when optional, even if the
                            // low end is filled, and stops the build when required.
                            if (string.IsNullOrEmpty(p.HighValue))
                                if (p.Required)
                                {
                                    MessageBox.Show("One or more required parameters is blank." + Environment.NewLine +
                                                    "Please enter all the required parameters",
                                        "Required Parameter Not Found",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                    return string.Empty;
                                }
                                else continue;

                            switch (p.DataType)
                            {
                                case DataTypeKind.CurrencyParameter:
                                case DataTypeKind.NumberParameter:
                                    // This could fail if the database column is changed 
                                    decimal? low = SafeConverters.SafeConvertStringToDecimal(p.LowValue);
                                    decimal? high = SafeConverters.SafeConvertStringToDecimal(p.HighValue);
                                    if (low > high)
                                        if (low != null && high != null)
                                        {
                                            MessageBox.Show(
                                                "The low value of parameter " + p.ParamName + Environment.NewLine +
                                                "is greater than the high value", "Invalid Parameter Range",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error);
                                            return string.Empty;
                                        }

                                    break;
                                case DataTypeKind.StringParameter:
                                    //String comparison value between start and end
                                    if (string.Compare(p.LowValue, p.HighValue, StringComparison.OrdinalIgnoreCase) > 0)
                                    {
                                        MessageBox.Show(
                                            "The low value of parameter " + p.ParamName + Environment.NewLine +
                                            "is greater than the high value", "Invalid Parameter Range",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                                        return string.Empty;
                                    }

                                    break;
                                case DataTypeKind.DateParameter:
                                    // This could fail if the database column is changed 
                                    DateTime? lowDate = SafeConverters.SafeConvertStringToDateTime(p.LowValue);
                                    DateTime? highDate = SafeConverters.SafeConvertStringToDateTime(p.HighValue);
                                    if (lowDate > highDate)
                                    {
                                        MessageBox.Show(
                                            "The low value of parameter " + p.ParamName + Environment.NewLine +
                                            "is greater than the high value", "Invalid Parameter Range",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                                        return string.Empty;
                                    }

                                    break;
                                case DataTypeKind.IntegerParameter:
                                    // This could fail if the database column is changed 
                                    int lowNumber = SafeConverters.SafeConvertStringToInt(p.LowValue);
                                    int highNumber = SafeConverters.SafeConvertStringToInt(p.HighValue);
                                    if (lowNumber > highNumber)
                                    {
                                        MessageBox.Show(
                                            "The low value of parameter " + p.ParamName + Environment.NewLine +
                                            "is greater than the high value", "Invalid Parameter Range",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                                        return string.Empty;
                                    }

                                    break;
                            }
                        }

                        // The set's condition template has its {lowvalue} and {highvalue} markers
                        // replaced in any letter case, with single quotes doubled. For example,
                        // name = '{lowvalue}' with O'Brien becomes name = 'O''Brien'.
                        var condition = p.ParameterSqlText ?? string.Empty;
                        condition = condition.Replace("{lowvalue}", p.LowValue?.Replace("'", "''"), StringComparison.OrdinalIgnoreCase);
                        // Single-entry parameters leave any {highvalue} marker in the template as
                        // it is.
                        if (p.ParamEntryType == EntryType.Range)
                            condition = condition.Replace("{highvalue}", p.HighValue?.Replace("'", "''"), StringComparison.OrdinalIgnoreCase);
                        // Only the first kept condition can receive " where ", and only when the
                        // base text had none. Every other condition is joined with " or " when
                        // Operator is true and " and " otherwise.
                        if (needsWhere)
                        {
                            condition = " where " + condition;
                            paramText += condition;
                            needsWhere = false;
                        }
                        else
                        {
                            condition = (p.Operator
                                ? " or "
                                : " and ") + condition;
                            paramText += condition;
                        }
                    }

                // The conditions replace the marker " {parameters} ", spaces included, followed by
                // a single space. Without that marker they are appended to the end of the text.
                if (!string.IsNullOrEmpty(paramText))
                {
                    if (baseXmlText.Contains(" {parameters} ", StringComparison.OrdinalIgnoreCase))
                        baseXmlText = baseXmlText.Replace(" {parameters} ", paramText + " ",
                            StringComparison.OrdinalIgnoreCase);
                    else
                        baseXmlText = baseXmlText + paramText;
                }
                else
                {
                    // With no conditions the marker shrinks to a single space, so the text around
                    // it stays apart.
                    if (baseXmlText.Contains(" {parameters} ", StringComparison.OrdinalIgnoreCase))
                        baseXmlText = baseXmlText.Replace(" {parameters} ", " ", StringComparison.OrdinalIgnoreCase);
                }

                // Handles a template such as "select * from T where {parameters} order by y". The
                // condition " and a = 2" first gives " where and a = 2 order by y", which this
                // step turns into " where a = 2 order by y". A leading " or " is not collapsed.
                if (baseXmlText.Contains(" where and ", StringComparison.OrdinalIgnoreCase))
                    baseXmlText = baseXmlText.Replace(" where and ", " where ", StringComparison.OrdinalIgnoreCase);
                return baseXmlText;
            }
            catch (Exception)
            {
                // Callers test the result with IsNullOrEmpty, so an exception behaves like a
                // failed check, except that no message is shown.
                return null;
            }
        }

        /// <summary>
        /// Writes the built query to TextQuery even when it is empty. Only a non-empty query opens
        /// the pane, at half of ExecuteGrid's current height, with a 7-unit splitter row.
        /// </summary>
        internal void ShowSqlQuery()
        {
            if (Vm?.LoadedExcelSet == null) return;
            Vm.TextQuery = QueryTextBuilder(Vm.LoadedExcelSet.excelXmlRecord);
            if (string.IsNullOrEmpty(Vm.TextQuery)) return;
            QueryTextRow.Height = new GridLength(ExecuteGrid.ActualHeight / 2);
            SplitterRow.Height = new GridLength(7);
        }

        /// <summary>
        /// Zero-height rows hide both the SQL text and its splitter.
        /// </summary>
        internal void ResetViewQuery()
        {
            var empty = new GridLength(0);
            QueryTextRow.Height = empty;
            SplitterRow.Height = empty;
            if (Vm != null)
                Vm.TextQuery = string.Empty;
        }

        /// <summary>
        /// Requires a selected set, yet builds the query from the loaded set's record. When nothing
        /// is loaded, QueryTextBuilder receives null, returns empty, and the run ends here.
        /// </summary>
        private async void BtnRunExcel_Click(object? sender, RoutedEventArgs e)
        {
            ResetViewQuery();
            if (Vm?.SelectedExcelSet == null) return;

            Vm.TextQuery = QueryTextBuilder(Vm.LoadedExcelSet?.excelXmlRecord);
            if (string.IsNullOrEmpty(Vm.TextQuery)) return;
            // Awaited before DataRows and Schema are read below, since both are read right after
            // it.
            await Vm.LoadSqlDataAsync();

            // No rows is reported as an SQL error when the schema reports one, with its message,
            // and otherwise as a plain no-data result.
            if (Vm.DataRows.Count == 0)
            {
                if (Vm.Schema != null && Vm.Schema.Error)
                    MessageBox.Show(this, "There was an error reading the SQL text." + Environment.NewLine +
                                          "The error is: " + Vm.Schema.Message, "SQL Text Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                else
                    MessageBox.Show(this, "No data found." + Environment.NewLine +
                                          "Please confirm the entered query is correct. ", "No Data Found",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The worksheet is rebuilt only after a load that returned rows.
            CreateWorksheetFromSqlData();
            if (MainRibbon != null) MainRibbon.SelectedIndex = (int)RibbonTabs.Home;
            // Forces the active grid to redraw every cell and its visual, so the newly imported
            // data appears.
            Spreadsheet.ActiveGrid.InvalidateCells(true);
            Spreadsheet.ActiveGrid.InvalidateVisual();
        }

        /// <summary>
        /// Helper to easily toggle ribbon tab visibility
        /// </summary>
        /// <param name="tabIndex">selected ribbon item index</param>
        /// <param name="visibility">visibility</param>
        private void SetTabVisibility(RibbonTabs tabIndex, Visibility visibility)
        {
            // When MainRibbon is null the pattern fails and nothing changes.
            if (((MainRibbon?.Items[(int)tabIndex]) is RibbonTab tab))
                tab.Visibility = visibility;
        }

        /// <summary>
        /// Leaves Design Set as the only visible tab and selects it, so its grid appears through
        /// the selection handler.
        /// </summary>
        private void ShowDesigner()
        {
            SetTabVisibility(RibbonTabs.Design, Visibility.Visible);
            SetTabVisibility(RibbonTabs.Selection, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.Execute, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.Home, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.Data, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.View, Visibility.Collapsed);

            if (MainRibbon != null)
                MainRibbon.SelectedIndex = (int)RibbonTabs.Design;
        }

        /// <summary>
        /// Returns to the starting layout: only Select Set and Execute visible, with Select Set
        /// selected.
        /// </summary>
        private void ShowInitialTabs()
        {
            SetTabVisibility(RibbonTabs.Selection, Visibility.Visible);
            SetTabVisibility(RibbonTabs.Execute, Visibility.Visible);

            SetTabVisibility(RibbonTabs.Design, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.Home, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.Data, Visibility.Collapsed);
            SetTabVisibility(RibbonTabs.View, Visibility.Collapsed);

            if (MainRibbon != null)
                MainRibbon.SelectedIndex = (int)RibbonTabs.Selection;
        }

        /// <summary>
        /// Only shows the three spreadsheet tabs; Select Set and Execute keep whatever visibility
        /// they already had.
        /// </summary>
        private void ShowSpreadsheet()
        {
            SetTabVisibility(RibbonTabs.Home, Visibility.Visible);
            SetTabVisibility(RibbonTabs.Data, Visibility.Visible);
            SetTabVisibility(RibbonTabs.View, Visibility.Visible);

            if (MainRibbon != null)
                MainRibbon.SelectedIndex = (int)RibbonTabs.Home;
        }

        /// <summary>
        /// This event handler is for handling the contextual tabs for Ribbon control
        /// </summary>
        private void Ribbon1_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Does nothing before MainRibbon is found or while the ribbon holds fewer than six
            // tabs.
            if (MainRibbon == null) return;
            if (MainRibbon.Items.Count < 6) return;

            // The new selected index is cast straight to RibbonTabs, so a tab reaches its grid
            // only through that enum's values.
            var newTabIndex = (RibbonTabs)e.NewValue;

            // Each listed case shows exactly one of the four grids. An index matching none of them
            // leaves the grids as they are.
            switch (newTabIndex)
            {
                case RibbonTabs.Selection:
                    SelectionGrid.Visibility = Visibility.Visible;
                    SpreadsheetGrid.Visibility = Visibility.Collapsed;
                    ExecuteGrid.Visibility = Visibility.Collapsed;
                    DesignSetGrid.Visibility = Visibility.Collapsed;
                    break;
                case RibbonTabs.Design:
                    SelectionGrid.Visibility = Visibility.Collapsed;
                    SpreadsheetGrid.Visibility = Visibility.Collapsed;
                    ExecuteGrid.Visibility = Visibility.Collapsed;
                    DesignSetGrid.Visibility = Visibility.Visible;
                    break;
                case RibbonTabs.Execute:
                    SelectionGrid.Visibility = Visibility.Collapsed;
                    SpreadsheetGrid.Visibility = Visibility.Collapsed;
                    ExecuteGrid.Visibility = Visibility.Visible;
                    DesignSetGrid.Visibility = Visibility.Collapsed;
                    break;
                case RibbonTabs.Home:
                case RibbonTabs.Data:
                case RibbonTabs.View:
                    SelectionGrid.Visibility = Visibility.Collapsed;
                    SpreadsheetGrid.Visibility = Visibility.Visible;
                    ExecuteGrid.Visibility = Visibility.Collapsed;
                    DesignSetGrid.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Picks a control from the entry type and data type. Currency, number, string and integer
        /// values use text controls, with a flag for the kind of number, while dates use date
        /// pickers. Any other combination returns null, which BuildParametersPanel skips. Every
        /// control keeps a reference to its parameter record, which QueryTextBuilder later fills.
        /// </summary>
        private static ExportExcelParametersBase? CreateParameterView(ExcelXmlParamter pXmlParam)
        {
            return pXmlParam.ParamEntryType switch
            {
                EntryType.Single => pXmlParam.DataType switch
                {
                    DataTypeKind.CurrencyParameter => new StringSingle
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required,
                        IsCurrency = true
                    },
                    DataTypeKind.NumberParameter => new StringSingle
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required,
                        IsNumber = true
                    },
                    DataTypeKind.StringParameter => new StringSingle
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required
                    },
                    DataTypeKind.DateParameter => new DateSingle
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required
                    },
                    DataTypeKind.IntegerParameter => new StringSingle
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required,
                        IsInteger = true
                    },
                    _ => null
                },
                EntryType.Range => pXmlParam.DataType switch
                {
                    DataTypeKind.CurrencyParameter => new StringRange
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required,
                        IsCurrency = true
                    },
                    DataTypeKind.NumberParameter => new StringRange
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required,
                        IsNumber = true
                    },
                    DataTypeKind.StringParameter => new StringRange
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required
                    },
                    DataTypeKind.DateParameter => new DateRange
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required
                    },
                    DataTypeKind.IntegerParameter => new StringRange
                    {
                        ExcelParameter = pXmlParam,
                        ParameterTitle = pXmlParam.PromptText ?? string.Empty,
                        IsRequired = pXmlParam.Required,
                        IsInteger = true
                    },
                    _ => null
                },
                _ => null
            };
        }

        private void BtnSaveExcel_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty name, as when the save dialog is cancelled, ends the method without
            // saving.
            string? strFileToSave = Vm?.GetSaveFileName();
            if (string.IsNullOrEmpty(strFileToSave)) return;
            try
            {
                Spreadsheet.SaveAs(strFileToSave);
            }
            catch (Exception ex)
            {
                // Save failures are reported in a message box that also receives the exception,
                // and the window stays open.
                WpfMessageBox.Show(this, ex.Message, "Unable to save file", MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the Select Set and Execute tabs after Cancel is clicked.
            ShowInitialTabs();
        }

        private void BtnDesign_Click(object sender, RoutedEventArgs e)
        {
            // Checks the admin flag again, because the handler can run only after the button was
            // added for an admin.
            if (Vm == null || !StaticData.GaltezaUserIsAdmin) return;
            if (Vm.SelectedExcelSet == null)
                Vm.SelectedExcelSet = Vm.ExcelSetTable.NewRow(true);

            // The designer edits the same set object that is selected, not a copy made here.
            Vm.LoadedExcelSet = Vm.SelectedExcelSet;
            ShowDesigner();
        }

        private void BtnLoad_Click(object sender, RoutedEventArgs e)
        {
            if (Vm != null)
            {
                // Copies the selection even when it is null; BuildParametersPanel then returns
                // early and keeps the previous controls.
                Vm.LoadedExcelSet = Vm.SelectedExcelSet;
            }

            BuildParametersPanel();
            // Switching to Execute brings the parameter grid into view through the selection
            // handler.
            if (MainRibbon != null)
                MainRibbon.SelectedIndex = (int)RibbonTabs.Execute;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Both grids are disposed before the base close handling runs.
            SqlDataGrid.Dispose();
            ParamGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
