/*
 * Backs a date-range report parameter with a DateRange control. The control's Range item, together
 * with its NoStartValue and NoEndValue flags, holds the user's input. Saved settings arrive
 * through LoadParameter and command-line values through CheckForPassedInParameters, and both write
 * into the control. UpdateCrystalParameter validates the input and turns it into one
 * ParameterRangeValue on CrystalParameter. SaveParameter writes one detail row, and
 * GetValueStrings formats the range as text. CrystalParameter must be set before any member that
 * reads it, ParameterName included.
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

internal class RvDateRangeParam : ReportViewerParameter
{
    /// <summary>
    /// The control owns all state for this parameter. Range is replaced wholesale by LoadParameter
    /// and CheckForPassedInParameters, so a reference to it taken earlier would point at the old
    /// item.
    /// </summary>
    private readonly DateRange _dateRangeControl;

    public override string ParameterName => CrystalParameter.Name;

    public override void SetFocus()
    {
        _dateRangeControl.Focus();
    }

    public RvDateRangeParam()
    {
        // Range starts as an empty item so GetParameterData and UpdateCrystalParameter can read it
        // before anything is loaded.
        _dateRangeControl = new DateRange { Range = new CrystalRangeParameterItem() };
    }

    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        paramControlList.Add(_dateRangeControl);
    }

    // Property to get and set the SaveParameter value
    public override bool SaveCheck
    {
        get => _dateRangeControl.SaveParameter;
        set => _dateRangeControl.SaveParameter = value;
    }

    /// <summary>
    /// Copies only the two no-bound flags into Range; the start and end texts are taken from Range
    /// as they stand. The item returned is the control's own, not a copy.
    /// </summary>
    public override CrystalRangeParameterItem GetParameterData()
    {
        _dateRangeControl.Range.NoEndCheck = _dateRangeControl.NoEndValue;
        _dateRangeControl.Range.NoStartCheck = _dateRangeControl.NoStartValue;
        return _dateRangeControl.Range;
    }

    public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues)
    {
        // A null list leaves the control untouched, and an empty list does too, since the loop
        // body never runs.
        if (parameterValues == null) return;
        // Each item replaces Range, so with several items only the last one is kept. Any item at
        // all marks the parameter as saved.
        foreach (var savedParamRangeItem in parameterValues)
        {
            _dateRangeControl.Range = savedParamRangeItem;
            _dateRangeControl.SaveParameter = true;
            _dateRangeControl.NoEndValue = savedParamRangeItem.NoEndCheck;
            _dateRangeControl.NoStartValue = savedParamRangeItem.NoStartCheck;
        }
    }

    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable,
        int parameterHeaderId)
    {
        var dateRange = GetParameterData();
        var savedParamDetail = savedParamDetailTable.NewRow(true);
        // Count stays 0 since only one row is written for this parameter.
        savedParamDetail.Count = 0;
        savedParamDetail.ParameterName = CrystalParameter.Name;
        savedParamDetail.NoEndCheck = dateRange.NoEndCheck;
        savedParamDetail.NoStartCheck = dateRange.NoStartCheck;
        savedParamDetail.StartText = dateRange.StartText;
        savedParamDetail.EndText = dateRange.EndText;
        savedParamDetail.SavedParamHeaderId = parameterHeaderId;
    }

    public override void LoadCrystalParameter()
    {
        // Falls back to the parameter name when the report defines no prompt text.
        _dateRangeControl.ParameterTitle = CrystalParameter.PromptText ?? CrystalParameter.Name;
    }

    public override bool UpdateCrystalParameter(ReportDocument theRptDocument, IMessageBoxService msgBoxService, object windowOwner,
        string connectionString)
    {
        // Cleared first, so every return false below leaves the parameter with no current values.
        CrystalParameter.CurrentValues.Clear();
        var theRange = _dateRangeControl.Range;
        theRange.NoStartCheck = _dateRangeControl.NoStartValue;
        theRange.NoEndCheck = _dateRangeControl.NoEndValue;
        var parmValue = new ParameterRangeValue();
        // An empty or null text is replaced by this fixed string. The replacement is written back
        // into the control's Range, so it also shows up later in GetValueStrings and in saved
        // rows.
        if (string.IsNullOrEmpty(theRange.StartText)) theRange.StartText = "01/01/3000";
        if (string.IsNullOrEmpty(theRange.EndText)) theRange.EndText = "01/01/3000";
        parmValue.StartValue = theRange.StartText;
        parmValue.EndValue = theRange.EndText;

        // Each bound is inclusive unless its no-value flag is set, in which case it becomes
        // NoBound; its text is still assigned.
        parmValue.LowerBoundType = RangeBoundType.BoundInclusive;
        if (theRange.NoStartCheck) parmValue.LowerBoundType = RangeBoundType.NoBound;
        parmValue.UpperBoundType = RangeBoundType.BoundInclusive;
        if (theRange.NoEndCheck) parmValue.UpperBoundType = RangeBoundType.NoBound;

        // Rejecting the case where both flags are set guarantees that at least one end stays
        // bounded.
        if (theRange.NoStartCheck && theRange.NoEndCheck)
        {
            msgBoxService.ShowWithResult(windowOwner,
                "Both starting and ending 'No Value' check cannot be selected. Please fix and try again",
                "Parameter Validation", MsgBoxButton.OK, MsgBoxImage.Exclamation);
            return false;
        }


        // Dates are compared only when both ends are bounded. The text is parsed with the current
        // culture, and text that cannot be parsed is reported as a validation message.
        if (!theRange.NoStartCheck && !theRange.NoEndCheck)
        {
            if (!DateTime.TryParse(theRange.StartText, out var start) ||
                !DateTime.TryParse(theRange.EndText, out var end))
            {
                msgBoxService.ShowWithResult(windowOwner,
                    "The starting or ending date is not a valid date. Please fix and try again",
                    "Parameter Validation", MsgBoxButton.OK, MsgBoxImage.Exclamation);
                return false;
            }
            // Equal dates pass, since Compare returns 0; only a start strictly later than the end
            // is rejected.
            if (DateTime.Compare(start, end) > 0)
            {
                msgBoxService.ShowWithResult(windowOwner,
                    "The starting date is greater than the ending date. Please fix and try again",
                    "Parameter Validation", MsgBoxButton.OK, MsgBoxImage.Exclamation);
                return false;
            }
        }

        // Reached only when validation passes, so a successful call leaves exactly one range
        // value.
        CrystalParameter.CurrentValues.Add(parmValue);

        return true;
    }

    public override void ClearParameterData()
    {
        // Resets the control's displayed values, the Range texts, and the save and no-bound flags.
        _dateRangeControl.StartValue = null;
        _dateRangeControl.EndValue = null;
        _dateRangeControl.Range.StartText = string.Empty;
        _dateRangeControl.Range.EndText = string.Empty;
        _dateRangeControl.SaveParameter = false;
        _dateRangeControl.NoEndValue = false;
        _dateRangeControl.NoStartValue = false;
    }

    public override void CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        foreach (var passedParam in passedParams)
        {
            // Matches the "Name=" prefix ignoring case. For a parameter named Region,
            // "region=West" sets both StartText and EndText to "West". Only the first matching
            // entry is used, and the no-bound flags are left as they were.
            if (!passedParam.StartsWith(CrystalParameter.Name + "=", StringComparison.CurrentCultureIgnoreCase))
                continue;
            var data = passedParam.Substring(passedParam.IndexOf('=') + 1);
            var newRangeItems = new CrystalRangeParameterItem
            {
                StartText = data,
                EndText = data
            };
            _dateRangeControl.Range = newRangeItems;
            break;
        }
    }

    public override List<string> GetValueStrings()
    {
        var returnValue = new List<string>();
        var rangeData = _dateRangeControl.Range;

        // With StartText A and EndText B the result is "A Thru B". With the start flag set it is
        // "No Start  Thru B", with two spaces, because the literal ends in a space. The flags are
        // read from Range as last written there, not from the control.
        var dataString = rangeData.NoStartCheck ? "No Start " : rangeData.StartText;
        dataString += " Thru ";
        dataString = rangeData.NoEndCheck ? dataString + "No End " : dataString + rangeData.EndText;
        returnValue.Add(dataString);
        return returnValue;
    }
}
