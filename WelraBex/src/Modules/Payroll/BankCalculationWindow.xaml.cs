/*
 * Holds three payroll pieces: a record pairing an employee number with total hours, a bank row
 * that adds selection, anniversary-date range, extra amount and a description text to BnkTypes,
 * and the window that shows the banks grid. The window takes its view model through the
 * constructor and disposes its grid when it closes.
 */
using WelraBex.Modules.Payroll;

using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.Windows.Tools.Implementation;
using WahooORM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Syncfusion.XlsIO;
using Galteza.Data;
using Syncfusion.SfSkinManager;
namespace WelraBex.Modules.Payroll
{
  /// <summary>
  /// Report on the number of hours worked by the employees
  /// </summary>
  public class HoursByEmployee : WahooRecord
  {
    public string EmpNbr { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, but starts at zero rather than null, so a record built without a value reads as
    /// zero hours.
    /// </summary>
    public decimal? TotalHours { get; set; } = 0.0M;
  } // class HoursByEmployee



  /// <summary>
  /// Just a class for the grid of banks on the BankCalculationWindow
  /// </summary>
  public partial class BnkTypesForCalc : BnkTypes
  {
    /// <summary>
    /// Turns a calc-type code into display text. For example, 3 gives the "Zero the balance…" text.
    /// Codes outside 1 to 5, and null, fall to the default case.
    /// </summary>
    public override void CalcTypeChanged(int? value)
    {
      switch (value)
      {
        case 1:
          CalcTypeDescription = "1-Always add the value in parameter 1";
          break; // case 1

        case 2:
          CalcTypeDescription = "2-Always add the value in parameter 1 based on employee's anniversary date";
          break; // case 2

        case 3:
          CalcTypeDescription = "3-Zero the balance before adding the value in parameter 1";
          break; // case 3

        case 4:
          CalcTypeDescription = "4-Zero the balance before adding the value in parameter 1 based on employee's anniversary date";
          break; // case 4

        case 5:
          CalcTypeDescription = "5-Add the value in parameter 1 based on the hours in paramter 2. Only consider hours from the list of paytypes specified";
          break; // case 5

        default:
          // An empty string, not null, so anything bound to the description never receives null
          // from here.
          CalcTypeDescription = string.Empty;
          break;
      } // switch
    } // CalcTypeChanged()

    /// <summary>
    /// The CommunityToolkit generator turns each of these fields into a public property that raises
    /// change notification. For example, _selectToCalc becomes SelectToCalc.
    /// </summary>
    [ObservableProperty]
    private bool _selectToCalc;

    [ObservableProperty]
    private DateTime? _lowAnniversaryDate;

    [ObservableProperty]
    private DateTime? _highAnniversaryDate;

    [ObservableProperty]
    private decimal? _additionalAmount;

    [ObservableProperty]
    private string _calcTypeDescription;
  }



  /// <summary>
  /// Interaction logic for BankCalculationWindow.xaml
  /// </summary>
  public partial class BankCalculationWindow : CogBaseWindow
  {
    public BankCalculationWindow(BankCalculationViewModel vm) : base(vm)
    {
      // Set before InitializeComponent, so the bindings created while the XAML loads already have
      // the view model as their source.
      DataContext = vm;
      InitializeComponent();
    }

    /// <summary>
    /// Unlike the other constructor, this one assigns no DataContext.
    /// </summary>
    public BankCalculationWindow()
    {
      InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
      // The grid is disposed before the base close handling runs.
      BanksDataGrid.Dispose();
      base.OnClosed(e);
    }
  } // public partial class BankCalculationWindow
} // namespace WelraBex.Modules.Payroll
