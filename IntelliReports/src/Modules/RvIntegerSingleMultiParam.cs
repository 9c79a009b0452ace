/*
 * Connects a multi-value parameter control to the report-viewer parameter contract. The values
 * entered by the user live in the control's ParameterItemList. LoadParameter,
 * CheckForPassedInParameters and ClearParameterData fill or reset that list. UpdateReportParameter
 * checks each value against the parameter's data type, rebuilds the per-table filter clauses in
 * ParamWhereList and writes a readable label into the report variable named after the parameter.
 * SaveParameter and GetValueStrings read the same list back out, while LoadReportParameter and
 * StartDropDown set up the control from the ReportParameter definition.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Model;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static IntelliReports.Model.ReportParameterDefinition;

namespace IntelliReports.Modules
{
    public class RvIntegerSingleMultiParam : ReportViewerParameter
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every method reads and writes the
        /// same control and item list.
        /// </summary>
        readonly IntelliReports.Controls.Parameters.IntegerSingleMulti _integerSingleMultiControl;
        public override string ParameterName { get; set; }

        /// <summary>
        /// True only while ClearParameterData runs; the finally block resets it even if one of the
        /// control setters throws.
        /// </summary>
        public bool ClearingParameter { get; set; }


        /// <summary>
        /// Forwards to the control's SaveParameter flag, which LoadParameter sets to true when
        /// saved values are restored and ClearParameterData sets back to false.
        /// </summary>
        public override bool SaveCheck
        {
            get => _integerSingleMultiControl.SaveParameter;
            set => _integerSingleMultiControl.SaveParameter = value;
        }
        public RvIntegerSingleMultiParam()
        {
            // The control gets a reference back to this adapter through IntegerSingleMultiParam.
            _integerSingleMultiControl = new IntelliReports.Controls.Parameters.IntegerSingleMulti { IntegerSingleMultiParam = this };
        }

        public override void SetFocus() => _integerSingleMultiControl.Focus();

        /// <summary>
        /// Returns only the control's single ParameterValue as StartText, not the items in
        /// ParameterItemList.
        /// </summary>
        public override RangeParameterItem GetParameterData()
        {
            return new RangeParameterItem
            {
                StartText = _integerSingleMultiControl.ParameterValue.ToString(),
            };
        }
        /// <summary>
        /// Clears the control first so that repeated loads replace the items instead of adding to
        /// them. A null or empty list falls back to the comma-separated DefaultValue. For example,
        /// "3, 7" adds items "3" and "7", shown as "[  3  ]" and "[  7  ]". With no default, the
        /// control is left empty.
        /// </summary>
        public override void LoadParameter(List<RangeParameterItem> parameterValues)
        {
            ClearParameterData();
            if (parameterValues == null || !parameterValues.Any())
            {
                if (!string.IsNullOrEmpty(ReportParameter.DefaultValue))
                {
                    string[] defaults = ReportParameter.DefaultValue.Split(',');
                    foreach (string def in defaults)
                    {
                        RangeParameterItem rangeValue = new()
                        {
                            StartText = def?.Trim(),
                            DisplayText = "[  " + def?.Trim() + "  ]",
                        };
                        _integerSingleMultiControl.ParameterItemList.Add(rangeValue);
                    }
                    // Returning here keeps the default items from going through the saved-values
                    // path, which would also set SaveParameter.
                    return;
                }
            }


            if (parameterValues != null && parameterValues.Any())
            {
                // Marks the parameter as saved only when stored values were actually supplied;
                // defaults leave the flag false.
                _integerSingleMultiControl.SaveParameter = true;
                foreach (RangeParameterItem param in parameterValues)
                {
                    RangeParameterItem rangeValue = new()
                    {
                        StartText = param.StartText?.Trim(),
                        DisplayText = "[  " + param.StartText?.Trim() + "  ]",
                    };
                    _integerSingleMultiControl.ParameterItemList.Add(rangeValue);
                }
            }

        }
        public override void LoadReportParameter()
        {
            // The title falls back from PromptText to ParamName and then to an empty string, so it
            // is never null.
            _integerSingleMultiControl.ParameterTitle = (ReportParameter.PromptText ?? ReportParameter.ParamName) ?? string.Empty;
            _integerSingleMultiControl.IsRequired = ReportParameter.Required;
            // The control allows free entry only when no list SQL is defined for the parameter.
            _integerSingleMultiControl.IsFreeEntry = string.IsNullOrEmpty(ReportParameter.ListSqlStatement);
            _integerSingleMultiControl.CbIsEditable = ReportParameter.IsComboEditable;
        }
        public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
        {

            // Only parameters whose name starts with "p_" are validated and applied; any other
            // name returns true without touching the report or the where lists.
            if (!string.IsNullOrEmpty(ReportParameter.ParamName) && ReportParameter.ParamName.StartsWith("p_"))
            {
                // Both collections are emptied so each call rebuilds them from the current items
                // rather than adding to earlier results.
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();
                // 1-based position of the item, shown in brackets in the validation message so the
                // user can find the bad entry.
                int valueLoop = 0;
                foreach (RangeParameterItem param in _integerSingleMultiControl.ParameterItemList)
                {
                    valueLoop++;
                    // Blank items are skipped by every type check below; only non-empty text must
                    // parse.
                    if (ReportParameter.DataType == DataTypeKind.CurrencyParameter)
                    {
                        if (!string.IsNullOrEmpty(param.StartText?.Trim()))
                        {
                            if (!decimal.TryParse(param.StartText?.Trim(), out decimal dValue))
                            {
                                WpfMessageBox.Show(windowOwner, "The value for " + ReportParameter.PromptText + "[" + valueLoop.ToString() + "] is not a valid Currency. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;

                            }
                        }
                    }
                    if (ReportParameter.DataType == DataTypeKind.TextParameter)
                    {
                        if (!string.IsNullOrEmpty(param.StartText?.Trim()))
                        {
                            // A text value passes if its first character is '0' or '1'; otherwise
                            // it must parse as a boolean. For example, "10" and "True" pass, but
                            // "yes" fails and stops the update with false.
                            if (!(param.StartText?.Trim().ToLower()[0] == '0' || param.StartText?.Trim().ToLower()[0] == '1'))
                            {
                                if (!bool.TryParse(param.StartText?.Trim(), out bool blnValue))
                                {
                                    WpfMessageBox.Show(windowOwner, "The value for " + ReportParameter.PromptText + "[" + valueLoop.ToString() + "] is not a valid Type. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return false;

                                }
                            }
                        }
                    }
                    if (ReportParameter.DataType == DataTypeKind.NumberParameter)
                    {
                        if (!string.IsNullOrEmpty(param.StartText?.Trim()))
                        {
                            // Values outside the Int32 range fail here just like non-numeric text.
                            if (!Int32.TryParse(param.StartText?.Trim(), out int iValue))
                            {
                                WpfMessageBox.Show(windowOwner, "the value for " + ReportParameter.PromptText + "[" + valueLoop.ToString() + "] is not a valid Number. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }
                }



                int setLoop = 0;
                string filterLabel = string.Empty;
                // FieldName may list several table/field references separated by commas; each is
                // split by GetTableAndFieldValues, and entries without a field name are skipped
                // and do not advance setLoop.
                string[] setsList = ReportParameter.FieldName?.Split(',');
                if (setsList != null)
                {
                    foreach (var sset in setsList)
                    {
                        (string tableName, string fieldName) = Helpers.ReportController.GetTableAndFieldValues(sset);
                        if (!string.IsNullOrEmpty(fieldName))
                        {
                            setLoop++;
                            // valueLoop is reset for each field and now counts only non-empty
                            // values, so blank items neither open nor extend a clause.
                            valueLoop = 0;
                            foreach (RangeParameterItem rangeValue in _integerSingleMultiControl.ParameterItemList)
                            {
                                string startText = string.Empty;
                                startText = rangeValue.StartText?.Trim() ?? string.Empty;
                                if (!string.IsNullOrEmpty(rangeValue.StartText?.Trim()))
                                {
                                    valueLoop++;
                                    // The first non-empty value opens a clause "field <op>
                                    // (value". If the table already holds a clause from another
                                    // field, the new one is appended with " and ". Later values
                                    // add ", value", and the closing ")" is added after the loop.
                                    if (valueLoop == 1)
                                    {
                                        if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                        {
                                            ReportParameter.ParamWhereList.Add(tableName, fieldName + " " + Helpers.ReportController.ResolveParamIncludeOrExcludeForSet(ReportParameter.ParamIncludeOrExclude) + " (" + Helpers.ReportController.ResolveDataType(ReportParameter.DataType, rangeValue.StartText?.Trim() ?? string.Empty));
                                        }
                                        else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                        {

                                            ReportParameter.ParamWhereList[tableName] = fieldName + " " + Helpers.ReportController.ResolveParamIncludeOrExcludeForSet(ReportParameter.ParamIncludeOrExclude) + " (" + Helpers.ReportController.ResolveDataType(ReportParameter.DataType, rangeValue.StartText?.Trim() ?? string.Empty);
                                        }
                                        else
                                        {
                                            ReportParameter.ParamWhereList[tableName] = ReportParameter.ParamWhereList[tableName] + " and " + fieldName + " " + Helpers.ReportController.ResolveParamIncludeOrExcludeForSet(ReportParameter.ParamIncludeOrExclude) + " (" + Helpers.ReportController.ResolveDataType(ReportParameter.DataType, rangeValue.StartText?.Trim() ?? string.Empty);
                                        }
                                    }
                                    else
                                    {
                                        // This relies on the key having been created when
                                        // valueLoop was 1 for this field.
                                        ReportParameter.ParamWhereList[tableName] = ReportParameter.ParamWhereList[tableName] + ", " + Helpers.ReportController.ResolveDataType(ReportParameter.DataType, rangeValue.StartText?.Trim() ?? string.Empty);
                                    }
                                }
                                // Only the first usable field builds the label, so the values
                                // appear once even when several fields are filtered. For example,
                                // PromptText "Qty" with values 5 and 9 gives "Qty: (5, 9)".
                                if (setLoop == 1)
                                {
                                    if (valueLoop == 1)
                                    {
                                        // When valueLoop is 1, this item is the first non-empty
                                        // one and opens the label; blank items before it fall to
                                        // the else branch and are ignored because startText is
                                        // empty.
                                        if (!string.IsNullOrEmpty(startText))
                                            filterLabel = ReportParameter.PromptText + ": (" + startText;
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(startText))
                                            filterLabel = filterLabel + ", " + startText;
                                    }
                                }
                            }

                            // The clause is closed only if at least one value opened it, so a
                            // field with all-blank items adds nothing to ParamWhereList.
                            if (valueLoop > 0)
                            {
                                ReportParameter.ParamWhereList[tableName] = ReportParameter.ParamWhereList[tableName] + ")";
                            }
                            if (setLoop == 1 && valueLoop > 0)
                            {
                                filterLabel = filterLabel + ")";
                            }
                        }
                    }
                }


                if (!string.IsNullOrEmpty(filterLabel))
                {
                    // The report dictionary must contain a variable named exactly ParamName.
                    // SetAllUserParamsVariable is called only when there is a label to add.
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = filterLabel??"";
                    SetAllUserParamsVariable(theRptDocument, filterLabel??"", ReportParameter.ParamName);
                }
                else
                {
                    // With no non-empty values, the variable is cleared so an earlier label does
                    // not remain.
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                }
            }

            // Reached after validation passes, or straight away for names without the "p_" prefix.
            return true;
        }
        /// <summary>
        /// Resets the single value, the item list and all three flags, so the control looks as if
        /// nothing was entered or saved.
        /// </summary>
        public override void ClearParameterData()
        {
            try
            {
                ClearingParameter = true;
                _integerSingleMultiControl.ParameterValue = default;
                _integerSingleMultiControl.ParameterItemList.Clear();
                _integerSingleMultiControl.SaveParameter = false;
                _integerSingleMultiControl.NoStartValue = false;
                _integerSingleMultiControl.NoEndValue = false;

            }
            finally
            {
                ClearingParameter = false;
            }
        }

        /// <summary>
        /// Adds one detail row per item, including blank ones, with Count giving the 1-based
        /// position. All rows are linked to parameterHeaderId, and null texts are stored as empty
        /// strings.
        /// </summary>
        public override void SaveParameter(WahooORM.WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            int setLoop = 0;
            
            foreach(RangeParameterItem item in _integerSingleMultiControl.ParameterItemList)
            {
                setLoop++;
                SavedParameterDetail detail = savedParamDetailTable.NewRow(true);
                detail.Count = setLoop;
                detail.ParameterName = ReportParameter.ParamName??string.Empty;
                detail.NoStartCheck = item.NoStartCheck ;
                detail.NoEndCheck = item.NoEndCheck ;
                detail.StartText = item.StartText?? string.Empty;
                detail.EndText = item.EndText  ?? string.Empty;
                detail.SavedParamHeaderId = parameterHeaderId;
            }
            
        }

        public override void StartDropDown(string connectionString)
        {
            // The list SQL runs only while the combo has no items, so later drop-downs reuse the
            // loaded list.
            if (_integerSingleMultiControl.ParameterComboItems == null || _integerSingleMultiControl.ParameterComboItems.Count <= 0)
            {
                var newValue = new System.Collections.ObjectModel.ObservableCollection<StringItem>();
                // The results are gathered into a new collection and assigned in one step,
                // replacing the null or empty one.
                FillCombosFromSql2(connectionString, ReportParameter.ListSqlStatement, ReportParameter.ListSqlKey ?? string.Empty,  ReportParameter.ShowListSqlKey, ref newValue);
                _integerSingleMultiControl.ParameterComboItems = newValue;
            }
        }
        public override void Show(ref System.Collections.ObjectModel.ObservableCollection<UserControl> paramControlList)
        {
            paramControlList.Add(_integerSingleMultiControl);
        }


        /// <summary>
        /// Passed parameters have the form "name=value", and the name is matched case-insensitively
        /// using the current culture. Only the first matching entry counts: a non-empty value adds
        /// one item and returns true, while an empty value stops with false. For example,
        /// "p_qty=12" for ParamName "p_qty" adds item "12".
        /// </summary>
        public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
        {
            bool foundValue = false;
            foreach (string item in passedParams)
            {
                if (item.StartsWith(ReportParameter.ParamName + "=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Takes everything after the first '=' and trims it. It is also upper-cased,
                    // so text values arrive in capitals.
                    string passedValue = item[(item.IndexOf('=') + 1)..]?.Trim().ToUpper();
                    if (!string.IsNullOrEmpty(passedValue?.Trim()))
                    {
                        foundValue = true;
                        RangeParameterItem value = new()
                        {
                            NoStartCheck = false,
                            NoEndCheck = false,
                            StartText = passedValue,
                            DisplayText = "[  " + passedValue + "  ]",

                        };
                       
                        // The value is added through the control's ItemAdd, unlike LoadParameter,
                        // which adds directly to ParameterItemList.
                        _integerSingleMultiControl.ItemAdd(value);
                        break;

                    }
                    else
                    {
                        foundValue = false;
                        break;
                    }
                }
            }
            if (!foundValue)
            {
                // With no usable passed value, any existing entries are cleared so the control
                // does not keep stale input.
                ClearParameterData();
            }
            return foundValue;
        }

        /// <summary>
        /// Returns the trimmed text of each item in list order and leaves out blank or null ones.
        /// An empty control gives an empty list, never null.
        /// </summary>
        public override List<string> GetValueStrings()
        {
            List<string> vResult = [];
            string startText = string.Empty;

            foreach (RangeParameterItem item in _integerSingleMultiControl.ParameterItemList)
            {
                startText = string.Empty;
                startText = item.StartText?.Trim();
                
                if (!string.IsNullOrEmpty(startText))
                {
                    vResult.Add(startText);
                }
            }

            return vResult;
        }
    }



}
