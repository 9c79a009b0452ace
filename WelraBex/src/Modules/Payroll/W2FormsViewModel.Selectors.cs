using System;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
namespace WelraBex.Modules.Payroll;

public partial class W2FormsViewModel : GaltezaBaseViewModel
{
  // Left out of the build: hand-written repeats of commands [RelayCommand] generates on CreateW2ElectronicFileAsync, SaveChangesAsync and BackAsync.
#if REPEATED_COPY
  /// <summary>
  /// The command is created on first access and the same instance is returned afterwards.
  /// </summary>
  public IAsyncRelayCommand CreateW2ElectronicFileCommand =>
    createW2ElectronicFileCommand ??= new AsyncRelayCommand(CreateW2ElectronicFileAsync);

  public IAsyncRelayCommand SaveChangesCommand =>
    saveChangesCommand ??= new AsyncRelayCommand(SaveChangesAsync);
  public IAsyncRelayCommand BackCommand => backCommand ??= new AsyncRelayCommand(BackAsync);
#endif

  private static readonly decimal WithholdingVariance = 2M;
  
  public static decimal CalcAdvEic(TaxEmpPayrollEarnings s) => s.SocSecTips;
  public static decimal DependCare(TaxEmpPayrollEarnings s) => s.DepCare;
  public static decimal Tips(TaxEmpPayrollEarnings s) => s.SocSecTips;
  public static decimal Allocated(TaxEmpPayrollEarnings s) => s.AllocTips;

  /// <summary>
  /// A missing total counts as zero, so null rows add nothing to sums.
  /// </summary>
  public static decimal AmountEarned(W2EmployeeDeductionTotals s) => s.TotAmount ?? 0M;

  private static bool IsQ401KElective(Galteza.Data.Tables.DedTypes wh) => wh.CalcType == 1; // 401K

  private static bool IsDependentCare(Galteza.Data.Tables.DedTypes wh) => wh.CalcType == 2;

  private static bool IsQ125Deduction(Galteza.Data.Tables.DedTypes wh) => wh.CalcType == 18; // 125 Deductions

  private static string GroupByW2TaxId(W2EmployeeDeductionTotals gr) => gr.W2TaxId;

  /// <summary>
  /// The code and TaxId come from the first row, which shares the group's W2TaxId key; a null TaxId
  /// becomes an empty string.
  /// </summary>
  private static CodeAmount SumQ125Deductions(IGrouping<string, W2EmployeeDeductionTotals> sl) =>
    new(sl.First().W2TaxId, sl.Sum(sm => sm.TotAmount ?? 0), 0, sl.First().TaxId ?? string.Empty);

  private static bool IsNonQGroupTerm(Galteza.Data.Tables.DedTypes wh) => wh.CalcType == 3;

  private static string GroupByTaxId(W2EmployeeDeductionTotals gr) => gr.TaxId;

  private static CodeAmount SumNonQGroupTermAmount(IGrouping<string, W2EmployeeDeductionTotals> sl) =>
    new(sl.First().TaxId, sl.Sum(sm => sm.TotAmount ?? 0));

  private static bool IsMedicalDeduction(Galteza.Data.Tables.DedTypes wh) => wh.CalcType == 4;

  /// <summary>
  /// The match ignores case, so "FF", "Dd" and "W" also qualify.
  /// </summary>
  private static bool IsEicPaidDeduction(W2EmployeeDeductionTotals deduct) =>
    string.Equals(deduct.W2TaxId, "ff", StringComparison.OrdinalIgnoreCase) ||
    string.Equals(deduct.W2TaxId, "dd", StringComparison.OrdinalIgnoreCase) ||
    string.Equals(deduct.W2TaxId, "w", StringComparison.OrdinalIgnoreCase);

  private static CodeAmount SumEicPaidDeductions(IGrouping<string, W2EmployeeDeductionTotals> sl) =>
    new(sl.First().W2TaxId, sl.Sum(sm => sm.TotAmount ?? 0));

  /// <summary>
  /// Each row contributes its total plus its Param5Total, with either null counted as zero, so rows
  /// of 100 + 5 and 40 + null give 145.
  /// </summary>
  private static CodeAmount FederalIncomeTaxWh(IGrouping<string, W2EmployeeDeductionTotals> sl) =>
    new(sl.First().TaxId, sl.Sum(sm => (sm.TotAmount ?? 0) + (sm.Param5Total ?? 0)));

  /// <summary>
  /// A null Employee yields null instead of throwing.
  /// </summary>
  public static string EmpNbr(W2CalcRecord gr) => gr.Employee?.SSN.FixSsn();
}
