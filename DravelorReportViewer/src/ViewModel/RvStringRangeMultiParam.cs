/*
 * Backs a report parameter that accepts several ranges, held as the CrystalParameterItemList of a
 * StringRangeMulti control. Saved settings and command-line values add items to that list.
 * UpdateCrystalParameter turns each item into one ParameterRangeValue on CrystalParameter, and
 * number and currency parameters pass their texts through ValidateNbr. When the list is empty it
 * supplies a default range instead. LoadDatabaseValues looks for a marker among the report's
 * default values and, when it finds one, fills the start and end combo boxes from SQL.
 * SaveParameter writes one numbered detail row per item, and GetValueStrings writes one line of
 * text per item.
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

internal class RvStringRangeMultiParam : ReportViewerParameter
{
    /// <summary>
    /// Owns the item list and the combo contents; this class reads and writes them only through the
    /// control.
    /// </summary>
    private readonly StringRangeMulti _stringRangeMultiControl;

    public override string ParameterName => CrystalParameter.Name;

    public override void SetFocus()
    {
        _stringRangeMultiControl.Focus();
    }

    public RvStringRangeMultiParam()
    {
        _stringRangeMultiControl = new StringRangeMulti();
    }

    public override CrystalRangeParameterItem GetParameterData()
    {
        // Always returns null; the ranges are reachable only through the control's item list, as
        // UpdateCrystalParameter and SaveParameter use it.
        return null;
    }

    public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues)
    {
        if (parameterValues == null) return;
        // Items are appended to whatever the list already holds. The parameter is marked as saved
        // only if at least one item arrives.
        foreach (var oneRange in parameterValues)
        {
            _stringRangeMultiControl.ItemAdd(oneRange);
            _stringRangeMultiControl.SaveParameter = true;
        }
    }

    public override void LoadCrystalParameter()
    {
        _stringRangeMultiControl.ParameterTitle = CrystalParameter.PromptText ?? CrystalParameter.Name;
    }

    public override bool SaveCheck
    {
        get => _stringRangeMultiControl.SaveParameter;
        set => _stringRangeMultiControl.SaveParameter = value;
    }

    public override bool UpdateCrystalParameter(ReportDocument theRptDocument, IMessageBoxService msgBoxService, object windowOwner,
        string connectionString)
    {
        // Cleared first. If a later item fails validation, the ranges added before it stay in
        // CurrentValues while the method returns false.
        CrystalParameter.CurrentValues.Clear();


        foreach (var oneRange in _stringRangeMultiControl.CrystalParameterItemList)
        {
            var parmValue = new ParameterRangeValue();
            // For number and currency parameters the validated texts are written back into the
            // list item itself. SaveParameter and GetValueStrings later see the changed text.
            if ((CrystalParameter.ParameterValueType == ParameterValueKind.NumberParameter ||
                 CrystalParameter.ParameterValueType == ParameterValueKind.CurrencyParameter))
            {
                oneRange.StartText = ValidateNbr(oneRange.StartText);
                oneRange.EndText = ValidateNbr(oneRange.EndText);
            }

            parmValue.StartValue = oneRange.StartText;
            parmValue.EndValue = oneRange.EndText;
            parmValue.LowerBoundType = RangeBoundType.BoundInclusive;
            // A missing start is sent as this fixed padded text with an inclusive lower bound. A
            // missing end, by contrast, becomes NoBound.
            if (oneRange.NoStartCheck)
            {
                parmValue.StartValue = "                0";
                parmValue.LowerBoundType = RangeBoundType.BoundInclusive;
            }

            parmValue.UpperBoundType = RangeBoundType.BoundInclusive;
            if (oneRange.NoEndCheck) parmValue.UpperBoundType = RangeBoundType.NoBound;
            // This check runs after the item's bounds are set up, so the value built for a
            // rejected item is discarded. The message has no owner window, since null is passed.
            if (oneRange.NoStartCheck && oneRange.NoEndCheck)
            {
                msgBoxService.ShowWithResult(null,
                    "Both starting and ending 'No Value' check cannot be selected. Please fix and try again",
                    "Parameter Validation", MsgBoxButton.OK, MsgBoxImage.Exclamation);
                return false;
            }

            CrystalParameter.CurrentValues.Add(parmValue);
        }

        // With no items, one default range is still supplied. For number or currency parameters it
        // is 0 inclusive with no upper bound; for other types both ends are empty text and both
        // are inclusive.
        if (CrystalParameter.CurrentValues.Count == 0)
        {
            var parmRangeValue = new ParameterRangeValue();
            if (CrystalParameter.ParameterValueType == ParameterValueKind.NumberParameter ||
                CrystalParameter.ParameterValueType == ParameterValueKind.CurrencyParameter)
            {
                parmRangeValue.StartValue = 0;
                parmRangeValue.LowerBoundType = RangeBoundType.BoundInclusive;
                parmRangeValue.UpperBoundType = RangeBoundType.NoBound;
            }
            else
            {
                parmRangeValue.StartValue = "";
                parmRangeValue.EndValue = "";
                parmRangeValue.LowerBoundType = RangeBoundType.BoundInclusive;
                parmRangeValue.UpperBoundType = RangeBoundType.BoundInclusive;
            }

            CrystalParameter.CurrentValues.Add(parmRangeValue);
        }

        // Returns true whenever no item has both flags set.
        return true;
    }

    public override void ClearParameterData()
    {
        // Clears the list, the control's entry fields and the flags. Combo contents filled by
        // LoadDatabaseValues are kept.
        _stringRangeMultiControl.StartValue = string.Empty;
        _stringRangeMultiControl.EndValue = string.Empty;
        _stringRangeMultiControl.CrystalParameterItemList.Clear();
        _stringRangeMultiControl.SaveParameter = false;
        _stringRangeMultiControl.NoEndValue = false;
        _stringRangeMultiControl.NoStartValue = false;
    }

    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        // Rows are numbered from 1 in list order, so three ranges give Count values 1, 2 and 3. An
        // empty list writes no rows.
        var count = 0;
        foreach (var rangeItem in _stringRangeMultiControl.CrystalParameterItemList)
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
        // Scans the default values in order and stops at the first marker. The description at the
        // same index in ParamDescriptionList supplies the table or SQL text, so the two lists must
        // line up by index. Every default value must be a ParameterDiscreteValue, or the cast
        // throws.
        for (var k = 0; k < CrystalParameter.DefaultValues.Count; ++k)
        {
            var discreteVal = (ParameterDiscreteValue)CrystalParameter.DefaultValues[k];
            // Matching is case-insensitive through ToLower, so "TABLE!" also counts. This branch
            // passes the lower-cased description to MakeSql.
            if (discreteVal.Value.ToString().ToLower() == "table!")
            {
                SqlStringText = MakeSql(ParameterDescription.ParamDescriptionList[k].ToLower());
                StartDropDown(connectionString);
                return;
            }

            // For "sql!" the description itself becomes the query. The whole text is lower-cased,
            // including any quoted literals.
            if (discreteVal.Value.ToString().ToLower() == "sql!")
            {
                SqlStringText = ParameterDescription.ParamDescriptionList[k].ToLower();
                StartDropDown(connectionString);
                return;
            }
        }
    }

    /// <summary>
    /// FillCombosFromSql fills both lists from SqlStringText. The lists then replace the control's
    /// start and end combo collections.
    /// </summary>
    private void StartDropDown(string connectionString)
    {
        var StartList = new ObservableCollection<string>();
        var EndList = new ObservableCollection<string>();
        FillCombosFromSql(connectionString, SqlStringText!, ref StartList, ref EndList);
        _stringRangeMultiControl.EndParameterComboItems = EndList;
        _stringRangeMultiControl.StartParameterComboItems = StartList;
    }

    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        paramControlList.Add(_stringRangeMultiControl);
    }

    public override void CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        foreach (var passedParam in passedParams)
        {
            // Uses the same "Name=" prefix match as the single-range types. The value is added as
            // one more item with equal start and end, rather than replacing existing items, and
            // only the first match is used.
            if (!passedParam.StartsWith(CrystalParameter.Name + "=", StringComparison.CurrentCultureIgnoreCase))
                continue;
            var data = passedParam.Substring(passedParam.IndexOf('=') + 1);
            var newRangeItems = new CrystalRangeParameterItem
            {
                StartText = data,
                EndText = data
            };
            _stringRangeMultiControl.ItemAdd(newRangeItems);
            break;
        }
    }

    public override List<string> GetValueStrings()
    {
        var returnValue = new List<string>();
        foreach (var rangeData in _stringRangeMultiControl.CrystalParameterItemList)
        {
            // Produces one line per item. For example, an item A to C and an item X with no end
            // give "A Thru C" and "X Thru No End ". An empty list gives an empty result.
            var dataString = rangeData.NoStartCheck ? "No Start " : rangeData.StartText;
            dataString += " Thru ";
            dataString = rangeData.NoEndCheck ? dataString + "No End " : dataString + rangeData.EndText;
            returnValue.Add(dataString);
        }

        return returnValue;
    }
}
