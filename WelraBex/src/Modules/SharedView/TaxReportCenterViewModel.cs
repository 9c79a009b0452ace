/*
 * Prepares IRS tax forms for a chosen year and quarter and shows them as one merged PDF.
 * OnLoadedAsync takes a (form type, year, quarter) tuple and sets the year, the form type and the
 * matching quarter flag, and each flag's change handler turns year and quarter into
 * QuarterBeginDate. BuildIrsForms reads that date to generate the 941 and/or Schedule B files,
 * collects them in IrsPdfFormList and appends them to SelectedForms. ViewReport then merges the
 * PdfForm entries of SelectedForms and opens the result in a viewer.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using WahooORM;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace WelraBex.Modules.SharedView;

public partial class TaxReportCenterViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Holds the load parameter: Item1 is the form type, Item2 the report year and Item3 the
    /// quarter number, 1 to 4.
    /// </summary>
    private Tuple<PdfFormType, int, int> _passedTaxReportParamsTuple;
    private readonly ILogger<TaxReportCenterViewModel>? _logger;

    [ObservableProperty]
    private string _selectedReportYear;

    [ObservableProperty]
    private PdfFormType _taxReportEnumList;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Is941Selected))]
    private PdfFormType _selectedFormType;

    [ObservableProperty]
    private DateTime _quarterBeginDate;  // Generating 941 Form

    [ObservableProperty]
    private int _irs941NbrEmployees;  // Generating 941 Form

    [ObservableProperty]
    private bool _print941Voucher;  // 941 Form

    [ObservableProperty]
    private bool _useScheduleB;  // 941 Form

    [ObservableProperty]
    private bool _quarter1;  // Generating 941 Form

    [ObservableProperty]
    private bool _quarter2;  // Generating 941 Form

    [ObservableProperty]
    private bool _quarter3;  // Generating 941 Form

    [ObservableProperty]
    private bool _quarter4;  // Generating 941 Form

    [ObservableProperty]
    private ObservableCollection<object> _selectedForms;  // Selecting Form to preview


    [ObservableProperty]
    private bool _printInstructions = true;

    public SynchronizedObservableCollection<PdfForm> IrsPdfFormList { get; } = new();

    public TaxReportCenterViewModel()
    {

    }

    /// <summary>
    /// True for both the 941 and its Schedule B, the two types BuildIrsForms actually generates.
    /// </summary>
    public bool Is941Selected => SelectedFormType is PdfFormType.F941 or PdfFormType.F941ScheduleB;

    /// <summary>
    /// Without this constructor _logger stays null and every log call is skipped by the
    /// null-conditional.
    /// </summary>
    public TaxReportCenterViewModel(ILogger<TaxReportCenterViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void ViewReport()
    {
        try
        {
            if (SelectedForms?.Any() == true)
            {
                var pdfFormList = new List<PdfForm>();
                // Entries that are not PdfForm are skipped, so only generated forms reach the
                // merge.
                foreach (var form in SelectedForms)
                {
                    if (form is PdfForm pdfForm)
                    {
                        pdfFormList.Add(pdfForm);
                    }
                }
                
                // The forms are merged into one file that the viewer opens, titled with the
                // selected form type converted to text by the enum's type converter.
                var pdfFormFileName = PdfFormBuilderBase.MergePdfFiles(pdfFormList);
                var pdfWindow = new StartCogPdfViewer(pdfFormFileName, null,
                    TypeDescriptor.GetConverter(typeof(PdfFormType)).ConvertToString(SelectedFormType));

                pdfWindow.DisplayPdf();
            }
            else
            {
                WpfMessageBox.Show(WpfWindow,
                    "Please select at least one form to print.",
                    "No forms selected for printing",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }
        catch (Exception exception)
        {
            // Any failure while merging or opening the viewer is logged and shown instead of
            // escaping the command.
            _logger?.LogError(exception, "There was an issue with loading the form to preview.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with loading form to preview. Please try again.",
                "Preview Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
        }
    }

    [RelayCommand]
    private async Task BuildIrsForms()
    {
        // Clearing first keeps forms from an earlier build from being appended to SelectedForms
        // again.
        IrsPdfFormList.Clear();

        switch (SelectedFormType)
        {
            case PdfFormType.F941:
                await Generate941();
                break;

            case PdfFormType.F941ScheduleB:
                var schedule941BBuilder = new Irs941ScheduleBFormBuilder();
                var schedule941BFileName = await schedule941BBuilder.Generate941ScheduleB(QuarterBeginDate, WahooConnection);
                // The employer id falls back to an empty string when the setting is null.
                IrsPdfFormList.Add(PdfFormBuilderBase.GetPdfFormFromDocument(AppSettings.OrgEmployerIdNumber ?? string.Empty, PdfFormType.F941ScheduleB, QuarterBeginDate, schedule941BFileName));
                break;

            // These types generate nothing here, so SelectedForms is left unchanged; form types
            // not named in any case throw.
            case PdfFormType.F1095C:
            case PdfFormType.F1095B:
            case PdfFormType.F1094C:
            case PdfFormType.Fw24Up:
            case PdfFormType.Fw3:
            case PdfFormType.Fw2CopyA:
            case PdfFormType.None:
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        // Send Irs Form to Tax Report Center
        if (SelectedForms != null)
        {
            // Forms are appended rather than replacing the selection, so each build adds to what
            // is already selected.
            foreach (var pdfForm in IrsPdfFormList)
            {
                SelectedForms.Add(pdfForm);
            }
        }
    }

    private async Task Generate941()
    {
        // 941 Form generation
        var form941Builder = new Irs941FormBuilder();
        var pdfFilePath = await form941Builder.Generate941Form(QuarterBeginDate, Irs941NbrEmployees, UseScheduleB, WahooConnection, Print941Voucher);

        // The 941 is always added first; Schedule B follows only when UseScheduleB is set, for the
        // same QuarterBeginDate.
        var pdfForm941 = PdfFormBuilderBase.GetPdfFormFromDocument(AppSettings.OrgEmployerIdNumber ?? string.Empty, PdfFormType.F941, this.QuarterBeginDate, pdfFilePath);
        this.IrsPdfFormList.Add(pdfForm941);

        if (UseScheduleB)
        {
            // 941 Schedule B Form generation
            var scheduleBFormBuilder = new Irs941ScheduleBFormBuilder();
            var scheduleBFileName = await scheduleBFormBuilder.Generate941ScheduleB(QuarterBeginDate, WahooConnection);

            var pdfFormScheduleB = PdfFormBuilderBase.GetPdfFormFromDocument(AppSettings.OrgEmployerIdNumber ?? string.Empty, PdfFormType.F941ScheduleB, QuarterBeginDate, scheduleBFileName);
            IrsPdfFormList.Add(pdfFormScheduleB);
        }
    }

    private static DateTime GetQuarterBeginDate(int year, int quarter)
    {
        // Maps a quarter to its first day; for example, quarter 3 of year Y gives July 1 of Y, and
        // any quarter outside 1 to 4 gives DateTime.MinValue.
        return quarter switch
        {
            1 => new DateTime(year, 01, 01),
            2 => new DateTime(year, 04, 01),
            3 => new DateTime(year, 07, 01),
            4 => new DateTime(year, 10, 01),
            _ => DateTime.MinValue
        };
    }
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            // The as cast leaves the field null for any other argument type, so nothing is preset.
            _passedTaxReportParamsTuple = passed as Tuple<PdfFormType, int, int>;

            if (_passedTaxReportParamsTuple != null)
            {
                // The year is set before the quarter flag because the flag's change handler parses
                // SelectedReportYear.
                SelectedReportYear = _passedTaxReportParamsTuple.Item2.ToString();
                SelectedFormType = _passedTaxReportParamsTuple.Item1;

                // A quarter outside 1 to 4 sets no flag, leaving QuarterBeginDate at its default
                // value.
                switch (_passedTaxReportParamsTuple.Item3)
                {
                    case 1:
                        Quarter1 = true;
                        break;
                    case 2:
                        Quarter2 = true;
                        break;
                    case 3:
                        Quarter3 = true;
                        break;
                    case 4:
                        Quarter4 = true;
                        break;
                }
            }
        }
        catch (Exception exception)
        {
            // Failures here include the base load and the quarter handlers converting the year;
            // the window is marked loaded and then closed.
            _logger?.LogError(exception, "Unable to load Tax Report Center.");
            WpfMessageBox.Show(WpfWindow,
                "Unable to load Tax Report Center.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    // OnChanged Event Handlers for ObservableProperty source code generator attributes
    partial void OnQuarter1Changed(bool value)
    {
        // Only a flag turning true recomputes the date; clearing it keeps the previous
        // QuarterBeginDate, and the generated setter calls this only when the value actually
        // changes.
        if (value)
        {
            // Convert.ToInt32 throws on a non-numeric year string and yields 0 for null, which the
            // DateTime constructor rejects.
            QuarterBeginDate = GetQuarterBeginDate(Convert.ToInt32(SelectedReportYear), 1);
        }
    }

    partial void OnQuarter2Changed(bool value)
    {
        if (value)
        {
            QuarterBeginDate = GetQuarterBeginDate(Convert.ToInt32(SelectedReportYear), 2);
        }
    }

    partial void OnQuarter3Changed(bool value)
    {
        if (value)
        {
            QuarterBeginDate = GetQuarterBeginDate(Convert.ToInt32(SelectedReportYear), 3);
        }
    }

    partial void OnQuarter4Changed(bool value)
    {
        if (value)
        {
            QuarterBeginDate = GetQuarterBeginDate(Convert.ToInt32(SelectedReportYear), 4);
        }
    }
}
