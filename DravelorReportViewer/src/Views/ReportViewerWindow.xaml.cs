using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DravelorReportViewer.Helpers;
using CogUiFramework.Services;
using Galteza.Data.Common;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using System.Windows.Interop;
using Syncfusion.Windows.Tools.Controls;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;


namespace DravelorReportViewer.Views
{
    /// <summary>
    /// Interaction logic for ReportViewerWindow.xaml
    /// </summary>
    public partial class ReportViewerWindow : RibbonWindow, IReportView
    {
        #region PROPERTIES & VARIABLE DECLARATIONS

        readonly bool _abortRun = true;
        private readonly int _reportId;
        private readonly string _databaseName;
        private readonly string _userId;
        private readonly string _password;
        private readonly string _serverName;
        private readonly bool _printOnly;
        private readonly string _passedParameters;
        private readonly bool _immediatelyRunReport;
        private readonly bool _specialPrint;
        private readonly bool _showGroupTree ;
        private readonly bool _noParameterPrint;
        private readonly ViewModel.ReportViewerViewModel _currentViewModel;
        const int AllowedExportFormatFlags = 1583;
        private readonly System.Windows.Threading.DispatcherTimer _dispatcherTimer;
        private int _totalPages;

        #endregion

        #region EVENTS

        /// <summary>
        /// Reads the launch arguments into readonly fields, builds the view model, then loads the
        /// XAML. Arguments are matched by case-insensitive prefix, so any argument that merely
        /// starts with a flag name counts as that flag. When a flag repeats, the last value wins.
        /// </summary>
        public ReportViewerWindow()
        {
            // GlobalUser must exist before the loop, because the PFAUID argument writes its
            // UserId.
            if (GlobalStorage.Instance.GlobalUser == null)
                GlobalStorage.Instance.GlobalUser = new Model.Users();
            
            var args = Environment.GetCommandLineArgs();
            foreach (var sub in args)
            {
                // Only an argument starting with RUN clears _abortRun, so launching without it
                // shows the message below.
                if (sub.StartsWith("RUN", StringComparison.CurrentCultureIgnoreCase)) _abortRun = false;
                // The value is everything after the first '='. For example, "DB=Main=2" yields
                // "Main=2".
                if (sub.StartsWith("DB=", StringComparison.CurrentCultureIgnoreCase)) _databaseName = sub.Substring(sub.IndexOf('=') + 1);
                // Convert.ToInt32 throws a FormatException when the text after '=' is empty or not
                // numeric. This applies to RPTID as well.
                if (sub.StartsWith("PFAUID=", StringComparison.CurrentCultureIgnoreCase)) GlobalStorage.Instance.GlobalUser.UserId = Convert.ToInt32(sub.Substring(sub.IndexOf('=') + 1));
                if (sub.StartsWith("RPTID=", StringComparison.CurrentCultureIgnoreCase)) _reportId = Convert.ToInt32(sub.Substring(sub.IndexOf('=') + 1));
                if (sub.StartsWith("UI=", StringComparison.CurrentCultureIgnoreCase)) _userId = sub.Substring(sub.IndexOf('=') + 1);
                if (sub.StartsWith("PW=", StringComparison.CurrentCultureIgnoreCase)) _password = sub.Substring(sub.IndexOf('=') + 1);
                if (sub.StartsWith("SN=", StringComparison.CurrentCultureIgnoreCase)) _serverName = sub.Substring(sub.IndexOf('=') + 1);
                if (sub.StartsWith("PRN", StringComparison.CurrentCultureIgnoreCase)) _printOnly = true;
                if (sub.StartsWith("Param=", StringComparison.CurrentCultureIgnoreCase)) _passedParameters = sub.Substring(sub.IndexOf('=') + 1);
                if (sub.StartsWith("ExecNow", StringComparison.CurrentCultureIgnoreCase)) _immediatelyRunReport = true;
                if (sub.StartsWith("SPRN", StringComparison.CurrentCultureIgnoreCase)) _specialPrint = true;
                if (sub.StartsWith("SGT", StringComparison.CurrentCultureIgnoreCase)) _showGroupTree = true;
                if (sub.StartsWith("NOP", StringComparison.CurrentCultureIgnoreCase)) _noParameterPrint = true;
            }
            if (_abortRun)
            {
                MessageBox.Show("The Dravelor Report Viewer is not designed to be used as a standalone application and will now close.", "Dravelor Report Viewer", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                Application.Current.Shutdown();
                return;
            }
#if DEBUG
            if (string.IsNullOrEmpty(_userId) && string.IsNullOrEmpty(_password))
            {
                //for debugging only
                _userId = "ReportUser";
                _password = "<password>";
            }
#endif
            GlobalStorage.SetConnection(_userId, _password, _serverName, new IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath));
            // The wait cursor stays up for view-model construction and InitializeComponent, and is
            // restored when the using block ends.
            using (new OverrideCursor(Cursors.Wait))
            {
                var basicMessageBoxService = new BasicMessageBoxService(Dispatcher);

                // The view model is built before InitializeComponent, so DataContext is assigned
                // once the controls exist. The window is passed in for two of its roles.
                _currentViewModel = new ViewModel.ReportViewerViewModel(new WindowService(), this, _reportId, _passedParameters
                                    , _immediatelyRunReport, _printOnly, _specialPrint, _showGroupTree, this, _databaseName, _noParameterPrint)
                { CloseWindow = Close, MessageBoxService = basicMessageBoxService };
                InitializeComponent();
                // This must follow InitializeComponent, because crViewer is created there.
                crViewer.AllowedExportFormats = AllowedExportFormatFlags;
                DataContext = _currentViewModel;
                ShowHelpButton = false;
                // The timer polls every 500 ms for the report to finish loading. It is started
                // only when the Report tab is selected.
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += dispatcherTimer_Tick;
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            }
        }

        /// <summary>
        /// Runs until the report reports IsLoaded, then stops itself and shows the page count. The
        /// page count is not known before loading finishes.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (_currentViewModel.CrystalReport == null || !_currentViewModel.CrystalReport.IsLoaded) return;
            
            _currentViewModel.ReportLoaded = true;
            _dispatcherTimer.Stop();
            _totalPages = _currentViewModel.CrystalReport.ReportRequestStatus.NumberOfPages;
            TotalPageNumberTxt.Text = _totalPages.ToString();
        }

        /// <summary>
        /// After data loads, goes straight to the Report tab if the report runs immediately or has
        /// no parameters. Otherwise it focuses the first parameter. The Count check keeps index 0
        /// from being read on an empty list.
        /// </summary>
        private async void repViewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                await _currentViewModel.LoadData(Tag);
                if (_currentViewModel.CurrentReportDetail?.ImmediateExec == true || _currentViewModel.RvParameterList.Count == 0)
                {
                    SetReportTab(ViewModel.ReportViewerViewModel.TabPageIndex.Report);
                }
                else
                {
                    _currentViewModel.RvParameterList[0].SetFocus();
                }
            }
        }

        private void CrystalPrint_Click(object sender, RoutedEventArgs e)
        {
            // For any viewer view other than the first, printing is left to the viewer's own
            // print.
            if (crViewer.ActiveViewIndex > 0)
            {
                crViewer.PrintReport();
                return;
            }
            popup.IsOpen = false;
            var printDialog = new System.Windows.Forms.PrintDialog
            {
                UseEXDialog = true,
                AllowSomePages = true,
                AllowSelection = false,
                AllowPrintToFile = true,
                AllowCurrentPage = false
            };
            // Seeds the dialog with the report's own printer and page settings, so the defaults
            // match the report.
            _currentViewModel.CrystalReport.PrintOptions.CopyTo(printDialog.PrinterSettings, printDialog.PrinterSettings.DefaultPageSettings);
            printDialog.PrinterSettings.FromPage = 1;
            // The range starts as the whole report, from page 1 to the last page.
            printDialog.PrinterSettings.ToPage = _currentViewModel.CrystalReport.ReportRequestStatus.NumberOfPages;

            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                using (new OverrideCursor(Cursors.Wait))
                {
                    // Current-page printing is disabled in the dialog. Any CurrentPage result is
                    // still mapped to a page range.
                    if (printDialog.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.CurrentPage)
                        printDialog.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.SomePages;
                if(_currentViewModel.CustomMargins.UseSpecialPrint)
                {
                    txtRepProg.Text = "Please wait for print job to complete.";
                    var myXpsPrintJob = new CrystalXpsPrintJob(printDialog.PrinterSettings, printDialog.PrinterSettings.DefaultPageSettings);

                    myXpsPrintJob.Print(_currentViewModel.CrystalReport, _currentViewModel.CurrentReportDetail.ReportName);
                }
                else
                {
                    var printLayoutSettings = new PrintLayoutSettings
                    {
                        FitHorizontalPages = false
                    };
                    // When page size is dissociated from paper size, output may shrink to fit and
                    // is not centered. Otherwise it prints centered at actual size.
                    if (_currentViewModel.CrystalReport.PrintOptions.DissociatePageSizeAndPrinterPaperSize)
                    {
                        printLayoutSettings.Centered = false;
                        printLayoutSettings.Scaling = PrintLayoutSettings.PrintScaling.ShrinkOnly;
                    }
                    else
                    {
                        printLayoutSettings.Centered = true;
                        printLayoutSettings.Scaling = PrintLayoutSettings.PrintScaling.DoNotScale;
                    }
                    _currentViewModel.CrystalReport.PrintToPrinter(printDialog.PrinterSettings, printDialog.PrinterSettings.DefaultPageSettings,
                        false, printLayoutSettings);
                }
            }
            }

            crViewer.Enabled = true;
            txtRepProg.Text = string.Empty;
        }

        private void FitPage_Click(object sender, RoutedEventArgs e)
        {
            crViewer.Zoom(-1);
        }

        private void First_Click(object sender, RoutedEventArgs e)
        {
            crViewer.ShowFirstPage();
            txtCurrentPageIndex.Text = crViewer.GetCurrentPageNumber().ToString();
        }

        private void Last_Click(object sender, RoutedEventArgs e)
        {
            crViewer.ShowLastPage();
            txtCurrentPageIndex.Text = crViewer.GetCurrentPageNumber().ToString();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            crViewer.ShowNextPage();
            txtCurrentPageIndex.Text = crViewer.GetCurrentPageNumber().ToString();
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            crViewer.ShowPreviousPage();
            txtCurrentPageIndex.Text = crViewer.GetCurrentPageNumber().ToString();
        }

        /// <summary>
        /// Ignores free text typed into the editable box that does not match an item. Only listed
        /// items reach int.Parse.
        /// </summary>
        private void ZoomComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(ZoomComboBox.Text) || !ZoomComboBox.Items.Contains(ZoomComboBox.SelectedItem))
                return;
            int zoomValue = int.Parse(((ComboBoxItem)ZoomComboBox.SelectedItem).Content.ToString());
            // CurrentZoomIndex drives ZoomIn/ZoomOut, which step one position in ZoomValues.
            _currentViewModel.CurrentZoomIndex = _currentViewModel.ZoomValues.IndexOf(zoomValue);
            crViewer.Zoom(zoomValue);
            FitWidth.IsEnabled = true;
            FitPage.IsEnabled = true;

            ZoomOut.IsEnabled = zoomValue >= 50;
            ZoomIn.IsEnabled = zoomValue <= 400;
            // The bound checks run last and override the ones above. For example, 50 disables
            // ZoomOut and 400 disables ZoomIn, so the ±1 steps stay inside the list.
            if (!(int.Parse(((ComboBoxItem)ZoomComboBox.SelectedItem).Content.ToString()) > 50))
            {
                ZoomOut.IsEnabled = false;
                ZoomIn.IsEnabled = true;
            }
            if (int.Parse(((ComboBoxItem)ZoomComboBox.SelectedItem).Content.ToString()) >= 400)
            {
                ZoomOut.IsEnabled = true;
                ZoomIn.IsEnabled = false;
            }
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Depends on ZoomOut being disabled at the lowest zoom; at index 0, index - 1 would be
            // out of range.
            ZoomComboBox.Text = _currentViewModel.ZoomValues[_currentViewModel.CurrentZoomIndex - 1].ToString();
        }
        
        private void txtCurrentPageIndex_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null) return;
            if (e.Key != Key.Enter) return;
            GoToPageNumber(textBox);
        }

        private void GoToPageNumber(TextBox pageNumberTextBox)
        {
            var pageNumber = pageNumberTextBox.Text;
            int result;
            // Text that cannot be parsed leaves result at 0. The box is then reset to whatever
            // page the viewer reports.
            int.TryParse(pageNumber, out result);
            crViewer.ShowNthPage(result);
            // Shows the page the viewer actually moved to, which can differ from the text typed.
            pageNumberTextBox.Text = crViewer.GetCurrentPageNumber().ToString();
        }

        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Depends on ZoomIn being disabled at the highest zoom, so index + 1 stays in range.
            ZoomComboBox.Text = _currentViewModel.ZoomValues[_currentViewModel.CurrentZoomIndex + 1].ToString();
        }

        private void FitWidth_Click(object sender, RoutedEventArgs e)
        {
            crViewer.Zoom(-2);
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            crViewer.ExportReport();
        }

        private void FindText_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the search popup. Focus is set only when it opens.
            popup.IsOpen = !popup.IsOpen;
            if (!popup.IsOpen) return;
            txtCurrentPageIndex.Focus();
            searchtextbox.Focus();
        }

        private void searchtextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F3 && e.Key != Key.Enter) return;
            FindTextOnReport();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // Fix for the infamous 'popup doesn't move with parent window' problem
            popup.HorizontalOffset += 1;
            popup.HorizontalOffset -= 1;
            base.OnLocationChanged(e);
        }

        private void FindBtn_Click(object sender, RoutedEventArgs e)
        {
            FindTextOnReport();
        }


        private void FindTextOnReport()
        {
            // SearchForText returns false when no further match exists after the current position.
            if (!crViewer.SearchForText(searchtextbox.Text))
            {
                _currentViewModel.MessageBoxService.ShowWithResult(this, "End of report reached. No additional text found.", "WelraBex", Interfaces.MsgBoxButton.OK, Interfaces.MsgBoxImage.Asterisk);
                txtCurrentPageIndex.Focus();
                searchtextbox.Focus();
            }
            txtCurrentPageIndex.Text = crViewer.GetCurrentPageNumber().ToString();
            txtCurrentPageIndex.Focus();
            searchtextbox.Focus();
        }

        private void txtCurrentPageIndex_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            GoToPageNumber(txtCurrentPageIndex);
        }

        private void crViewer_Navigate(object source, NavigateEventArgs e)
        {
            txtCurrentPageIndex.Text = e.NewPageNumber.ToString();
        }

        /// <summary>
        /// Margins has no ribbon tab of its own, so selecting it leaves the current tab unchanged.
        /// </summary>
        public void SetReportTab(ViewModel.ReportViewerViewModel.TabPageIndex tabIndex)
        {
            switch (tabIndex)
            {
                case ViewModel.ReportViewerViewModel.TabPageIndex.Parameters:
                    MyRibbon.SelectedIndex = (int)ViewModel.ReportViewerViewModel.TabPageIndex.Parameters;
                    break;
                case ViewModel.ReportViewerViewModel.TabPageIndex.Report:
                    MyRibbon.SelectedIndex = (int)ViewModel.ReportViewerViewModel.TabPageIndex.Report;
                    break;
                case ViewModel.ReportViewerViewModel.TabPageIndex.Margins:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("tabIndex", tabIndex, null);
            }
        }

        public int GetReportTab()
        {
            return MyRibbon.SelectedIndex;
        }

        #endregion

        private void MyRibbon_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only index changes with a value are handled.
            if (e.NewValue == null) return;
            // The view model is notified before the panels switch, whichever tab is chosen.
            _currentViewModel.TabSelectionChanged();

            switch (e.NewValue)
            {
                case (int)ViewModel.ReportViewerViewModel.TabPageIndex.Parameters:
                    paramhelpersection.Visibility = Visibility.Visible;
                    if (popup != null) popup.IsOpen = false;
                    reportpagenumbersection.Visibility = Visibility.Collapsed;
                    if(reportgrid!=null) reportgrid.Visibility = Visibility.Collapsed;
                    if (parametergrid != null) parametergrid.Visibility = Visibility.Visible;
                    // Leaving for the Parameters tab marks the report as not loaded, so the timer
                    // has to confirm loading again.
                    _currentViewModel.ReportLoaded = false;
                    break;
                case (int)ViewModel.ReportViewerViewModel.TabPageIndex.Report:
                    // If the report cannot be shown, the selection falls back to Parameters, which
                    // re-enters this handler with index 0.
                    if (!_currentViewModel.CanReportBeDisplayed)
                    {
                        MyRibbon.SelectedIndex = (int)ViewModel.ReportViewerViewModel.TabPageIndex.Parameters;
                        return;
                    }
                    paramhelpersection.Visibility = Visibility.Collapsed;
                    reportpagenumbersection.Visibility = Visibility.Visible;
                    if(reportgrid !=null) reportgrid.Visibility = Visibility.Visible;
                    if (parametergrid != null) parametergrid.Visibility = Visibility.Collapsed;
                    if (showgrouptreechkbox.IsChecked.GetValueOrDefault())
                        crViewer.ToolPanelView = ToolPanelViewType.GroupTree;
                    else
                        crViewer.ToolPanelView = ToolPanelViewType.None;
                    // The timer starts before the source is assigned, so a report that loads
                    // straight away is still detected on the next tick.
                    _dispatcherTimer.Start();
                    crViewer.ReportSource = _currentViewModel.CrystalReport;
                    // Placeholders stay until the timer tick fills in the real page total.
                    txtCurrentPageIndex.Text = "1";
                    TotalPageNumberTxt.Text = "0";
                    break;
            }
        }
    }
}
