/*
 * Backs a multi-value parameter of single values through a StringSingleMulti control. The
 * control's CrystalParameterItemList holds the entries, and only each entry's StartText acts as
 * the value. UpdateCrystalParameter sends every entry to CrystalParameter as a discrete value, or
 * one empty value when the list is empty, and always returns true. LoadDatabaseValues fills the
 * control's value combo from SQL when a default value is a marker. Saved settings and command-line
 * values add entries to the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DravelorReportViewer.Interfaces;
using DravelorReportViewer.Model;
using DravelorReportViewer.Views.ParameterControls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using WahooORM;

namespace DravelorReportViewer.ViewModel;

internal class RvStringSingleMultiParam : ReportViewerParameter
{
    private readonly StringSingleMulti _stringSingleMultiControl;

    public override void SetFocus()
    {
        _stringSingleMultiControl.Focus();
    }

    public RvStringSingleMultiParam()
    {
        _stringSingleMultiControl = new StringSingleMulti();
    }

    public override CrystalRangeParameterItem GetParameterData()
    {
        // Always returns null; the entries are reachable only through the control's list.
        return null;
    }

    public override bool SaveCheck
    {
        get => _stringSingleMultiControl.SaveParameter;
        set => _stringSingleMultiControl.SaveParameter = value;
    }

    public override string ParameterName => CrystalParameter.Name;

    public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues)
    {
        if (parameterValues == null) return;
        // Entries are appended, and the control's no-bound flags end up as those of the last
        // entry.
        foreach (var oneRange in parameterValues)
        {
            _stringSingleMultiControl.ItemAdd(oneRange);
            _stringSingleMultiControl.SaveParameter = true;
            _stringSingleMultiControl.NoEndValue = oneRange.NoEndCheck;
            _stringSingleMultiControl.NoStartValue = oneRange.NoStartCheck;
        }
    }

    public override void LoadCrystalParameter()
    {
        _stringSingleMultiControl.ParameterTitle = CrystalParameter.PromptText ?? CrystalParameter.Name;
    }

    public override bool UpdateCrystalParameter(ReportDocument theRptDocument, IMessageBoxService msgBoxService, object windowOwner,
        string connectionString)
    {
        // Each entry becomes one discrete value built from StartText alone; EndText is not sent.
        // For number and currency parameters, the ValidateNbr result is written back into the
        // entry.
        CrystalParameter.CurrentValues.Clear();
        foreach (var oneRange in _stringSingleMultiControl.CrystalParameterItemList)
        {
            var parmValue = new ParameterDiscreteValue();
            if ((CrystalParameter.ParameterValueType == ParameterValueKind.NumberParameter ||
                 CrystalParameter.ParameterValueType == ParameterValueKind.CurrencyParameter))
                oneRange.StartText = ValidateNbr(oneRange.StartText);
            parmValue.Value = oneRange.StartText;
            CrystalParameter.CurrentValues.Add(parmValue);
        }

        // An empty list still yields one discrete value, the empty string, so the parameter always
        // ends with a current value.
        if (CrystalParameter.CurrentValues.Count == 0)
        {
            var parmValue = new ParameterDiscreteValue { Value = "" };
            CrystalParameter.CurrentValues.Add(parmValue);
        }

        return true;
    }


    public override void ClearParameterData()
    {
        // Clears the input field, the entry list and the flags; combo contents are kept.
        _stringSingleMultiControl.ParameterValue = string.Empty;
        _stringSingleMultiControl.CrystalParameterItemList.Clear();
        _stringSingleMultiControl.SaveParameter = false;
        _stringSingleMultiControl.NoEndValue = false;
        _stringSingleMultiControl.NoStartValue = false;
    }

    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable,
        int parameterHeaderId)
    {
        // Rows are numbered from 1 in list order. They carry EndText too, though only StartText is
        // used when the report is updated.
        var count = 0;
        foreach (var rangeItem in _stringSingleMultiControl.CrystalParameterItemList)
        {
            count++;
            var savedParamDetail = savedParamDetailTable.NewRow(true);
            savedParamDetail.Count = count;
            savedParamDetail.ParameterName = CrystalParameter.Name;
            savedParamDetail.NoEndCheck = rangeItem.NoEndCheck;
            savedParamDetail.NoStartCheck = rangeItem.NoStartCheck;
            savedParamDetail.StartText = rangeItem.StartText;
            savedParamDetail.EndText = rangeItem.EndText;
            savedParamDetail.SavedParamHeaderId = parameterHeaderId;
        }
    }

    public override void LoadDatabaseValues(string connectionString)
    {
        for (var k = 0; k < CrystalParameter.DefaultValues.Count; ++k)
        {
            var discreteVal = (ParameterDiscreteValue)CrystalParameter.DefaultValues[k];
            // Reset on every pass. If default values exist but none is a marker, SqlStringText
            // ends up empty; with no default values it is left unchanged.
            SqlStringText = "";
            if (discreteVal.Value.ToString().ToLower() == "table!")
            {
                SqlStringText = MakeSql(ParameterDescription.ParamDescriptionList[k].ToLower());
                StartDropDown(connectionString);
                return;
            }

            // The "sql!" branch ends with the lower-cased description itself as SqlStringText.
            // That description is taken from ParamDescriptionList at the same index.
            if (discreteVal.Value.ToString().ToLower() == "sql!")
            {
                SqlStringText = MakeSql(ParameterDescription.ParamDescriptionList[k].ToLower());
                SqlStringText = SqlStringText = ParameterDescription.ParamDescriptionList[k].ToLower();
                StartDropDown(connectionString);
                return;
            }
        }
    }

    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        paramControlList.Add(_stringSingleMultiControl);
    }

    public override void CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        foreach (var passedParam in passedParams)
        {
            if (!passedParam.StartsWith(CrystalParameter.Name + "=", StringComparison.CurrentCultureIgnoreCase))
                continue;
            // Only the first entry starting with "Name=", ignoring case, is used. Its text after
            // the first '=' is added as one more entry.
            var data = passedParam.Substring(passedParam.IndexOf('=') + 1);
            var newRangeItems = new CrystalRangeParameterItem
            {
                StartText = data,
                EndText = data
            };
            _stringSingleMultiControl.ItemAdd(newRangeItems);
            break;
        }
    }

    private void StartDropDown(string connectionString)
    {
        var StartList = new ObservableCollection<string>();
        var EndList = new ObservableCollection<string>();
        FillCombosFromSql(connectionString, SqlStringText!, ref StartList, ref EndList);
        // Only the first list from FillCombosFromSql is used. The control's existing
        // ParameterComboItems collection is cleared and refilled from it, and the second list is
        // dropped.
        _stringSingleMultiControl.ParameterComboItems.Clear();
        foreach (var field1 in StartList) _stringSingleMultiControl.ParameterComboItems.Add(field1);
    }

    public override List<string> GetValueStrings()
    {
        // Returns one string per entry, its StartText; an entry with a null StartText yields a
        // null string.
        return _stringSingleMultiControl.CrystalParameterItemList.Select(itm => itm.StartText).ToList();
    }
}
