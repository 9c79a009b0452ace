/*
 * Backs a single text or number range parameter through a StringRange control. The control's
 * StartValue, EndValue and no-bound flags are the live input, and its Range item is synchronised
 * from them. GetParameterData performs that sync and is called by UpdateCrystalParameter and
 * SaveParameter; GetValueStrings repeats it, so all three reflect the current input.
 * UpdateCrystalParameter validates the range and sets one ParameterRangeValue on CrystalParameter.
 * LoadDatabaseValues only records SQL text in SqlStringText.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using DravelorReportViewer.Interfaces;
using DravelorReportViewer.Model;
using DravelorReportViewer.Views.ParameterControls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using WahooORM;

namespace DravelorReportViewer.ViewModel;

internal class RvStringRangeParam : ReportViewerParameter
{
    private readonly StringRange _stringRangeControl;

    public override string ParameterName => CrystalParameter.Name;

    public RvStringRangeParam()
    {
        // Range starts as an empty item so it can be written to before anything is loaded.
        _stringRangeControl = new StringRange { Range = new CrystalRangeParameterItem() };
    }

    public override void SetFocus()
    {
        _stringRangeControl.Focus();
    }

    /// <summary>
    /// Copies the control's four input values into Range and returns that same item, not a copy. A
    /// caller that changes the result changes the control's Range.
    /// </summary>
    public override CrystalRangeParameterItem GetParameterData()
    {
        _stringRangeControl.Range.NoStartCheck = _stringRangeControl.NoStartValue;
        _stringRangeControl.Range.NoEndCheck = _stringRangeControl.NoEndValue;
        _stringRangeControl.Range.StartText = _stringRangeControl.StartValue;
        _stringRangeControl.Range.EndText = _stringRangeControl.EndValue;
        return _stringRangeControl.Range;
    }

    public override bool SaveCheck
    {
        get => _stringRangeControl.SaveParameter;
        set => _stringRangeControl.SaveParameter = value;
    }

    public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues)
    {
        if (parameterValues == null) return;
        // Each item replaces Range and the input fields, so with several items the last one wins.
        // Null texts become empty strings in the fields, while Range keeps them as null.
        foreach (var savedParamRangeItem in parameterValues)
        {
            _stringRangeControl.Range = savedParamRangeItem;
            _stringRangeControl.StartValue = savedParamRangeItem.StartText ?? string.Empty;
            _stringRangeControl.EndValue = savedParamRangeItem.EndText ?? string.Empty;
            _stringRangeControl.SaveParameter = true;
            _stringRangeControl.NoEndValue = savedParamRangeItem.NoEndCheck;
            _stringRangeControl.NoStartValue = savedParamRangeItem.NoStartCheck;
        }
    }

    public override void LoadCrystalParameter()
    {
        // Falls back to the parameter name when the report defines no prompt text.
        _stringRangeControl.ParameterTitle = CrystalParameter.PromptText ?? CrystalParameter.Name;
    }

    public override bool UpdateCrystalParameter(ReportDocument theRptDocument, IMessageBoxService msgBoxService, object windowOwner,
        string connectionString)
    {
        // Cleared first, so any return false leaves the parameter without current values.
        CrystalParameter.CurrentValues.Clear();
        var theRange = GetParameterData();
        theRange.NoEndCheck = _stringRangeControl.NoEndValue;
        theRange.NoStartCheck = _stringRangeControl.NoStartValue;
        var parmValue = new ParameterRangeValue();
        // Only number and currency parameters go through ValidateNbr, and its results are written
        // back into Range.
        if (CrystalParameter.ParameterValueType == ParameterValueKind.NumberParameter ||
            CrystalParameter.ParameterValueType == ParameterValueKind.CurrencyParameter)
        {
            theRange.StartText = ValidateNbr(theRange.StartText);
            theRange.EndText = ValidateNbr(theRange.EndText);
        }

        // A null text is passed to the report as an empty string.
        parmValue.StartValue = theRange.StartText ?? string.Empty;
        parmValue.EndValue = theRange.EndText ?? string.Empty;

        // A no-value flag turns that side into NoBound; otherwise each bound is inclusive.
        parmValue.LowerBoundType = RangeBoundType.BoundInclusive;
        if (theRange.NoStartCheck) parmValue.LowerBoundType = RangeBoundType.NoBound;
        parmValue.UpperBoundType = RangeBoundType.BoundInclusive;
        if (theRange.NoEndCheck) parmValue.UpperBoundType = RangeBoundType.NoBound;

        if (theRange.NoStartCheck && theRange.NoEndCheck)
        {
            msgBoxService.ShowWithResult(windowOwner,
                "Both starting and ending 'No Value' check cannot be selected. Please fix and try again",
                "Parameter Validation", MsgBoxButton.OK, MsgBoxImage.Exclamation);
            return false;
        }

        // The texts are compared ordinally, ignoring case, whatever the parameter type and even
        // when one side is unbounded. "apple" to "Banana" passes, "banana" to "Apple" is rejected,
        // and equal texts pass. A null text sorts before any other text.
        if (string.Compare(theRange.StartText, theRange.EndText, StringComparison.OrdinalIgnoreCase) > 0)
        {
            msgBoxService.ShowWithResult(windowOwner,
                "The starting value is greater than the ending value. Please fix and try again",
                "Parameter Validation", MsgBoxButton.OK, MsgBoxImage.Exclamation);
            return false;
        }

        // Added only after both checks pass, so a successful call leaves exactly one range value.
        CrystalParameter.CurrentValues.Add(parmValue);

        return true;
    }

    public override void
        ClearParameterData()
    {
        _stringRangeControl.StartValue = string.Empty;
        _stringRangeControl.EndValue = string.Empty;
        _stringRangeControl.Range.StartText = string.Empty;
        _stringRangeControl.Range.EndText = string.Empty;
        _stringRangeControl.SaveParameter = false;
        _stringRangeControl.NoEndValue = false;
        _stringRangeControl.NoStartValue = false;
    }

    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        var stringRange = GetParameterData();
        var savedParamDetail = savedParamDetailTable.NewRow(true);
        // Count stays 0 since only one row is written for this parameter.
        savedParamDetail.Count = 0;
        savedParamDetail.ParameterName = CrystalParameter.Name;
        savedParamDetail.NoEndCheck = stringRange.NoEndCheck;
        savedParamDetail.NoStartCheck = stringRange.NoStartCheck;
        savedParamDetail.StartText = stringRange.StartText;
        savedParamDetail.EndText = stringRange.EndText;
        savedParamDetail.SavedParamHeaderId = parameterHeaderId;
    }

    public override void LoadDatabaseValues(string connectionString)
    {
        // Scans default values in order and stops at the first "table!" or "sql!" marker, matched
        // case-insensitively. The description at the same index supplies either the table for
        // MakeSql or the lower-cased SQL itself. Each default value must be a
        // ParameterDiscreteValue, or the cast throws. With no marker, SqlStringText is left
        // unchanged.
        for (var k = 0; k < CrystalParameter.DefaultValues.Count; ++k)
        {
            var discreteVal = (ParameterDiscreteValue)CrystalParameter.DefaultValues[k];
            if (discreteVal.Value.ToString().ToLower() == "table!")
            {
                SqlStringText = MakeSql(ParameterDescription.ParamDescriptionList[k].ToLower());
                return;
            }

            if (discreteVal.Value.ToString().ToLower() == "sql!")
            {
                SqlStringText = ParameterDescription.ParamDescriptionList[k].ToLower();
                return;
            }
        }
    }

    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        paramControlList.Add(_stringRangeControl);
    }


    public override void CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        foreach (var passedParam in passedParams)
        {
            if (!passedParam.StartsWith(CrystalParameter.Name + "=", StringComparison.CurrentCultureIgnoreCase))
                continue;
            // For a parameter named Code, "CODE=42" sets both ends to "42", in Range and in the
            // input fields, so a passed value becomes a one-value range. Only the first match is
            // used.
            var data = passedParam.Substring(passedParam.IndexOf('=') + 1);
            var newRangeItems = new CrystalRangeParameterItem
            {
                StartText = data,
                EndText = data
            };
            _stringRangeControl.Range = newRangeItems;
            _stringRangeControl.StartValue = data;
            _stringRangeControl.EndValue = data;
            break;
        }
    }

    public override List<string> GetValueStrings()
    {
        var returnValue = new List<string>();
        // Syncs Range from the control the same way GetParameterData does, so the text matches the
        // current input.
        _stringRangeControl.Range.NoStartCheck = _stringRangeControl.NoStartValue;
        _stringRangeControl.Range.NoEndCheck = _stringRangeControl.NoEndValue;
        _stringRangeControl.Range.StartText = _stringRangeControl.StartValue;
        _stringRangeControl.Range.EndText = _stringRangeControl.EndValue;
        var rangeData = _stringRangeControl.Range;

        var dataString = rangeData.NoStartCheck ? "No Start " : rangeData.StartText;
        dataString += " Thru ";
        dataString = rangeData.NoEndCheck ? dataString + "No End " : dataString + rangeData.EndText;
        // Empty or null texts with both flags clear leave just " Thru ". That string is treated as
        // no value and yields an empty list.
        if (dataString == " Thru ") return returnValue;
        returnValue.Add(dataString);
        return returnValue;
    }
}
