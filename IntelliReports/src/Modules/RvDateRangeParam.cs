/*
 * Connects a date-range report parameter to a single DateRange control and carries its values
 * between saved data, defaults, passed-in strings and a Stimulsoft report. LoadParameter and
 * CheckForPassedInParameters write start and end dates plus their "no start" and "no end" flags
 * into the control. GetParameterData and GetValueStrings copy that state back into the control's
 * RangeParameterItem. UpdateReportParameter validates the range, then turns it into
 * stored-procedure arguments, per-table where clauses and report variables. Every method reads and
 * writes the same control, so its flags and dates are the only state they share.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WahooORM;

namespace IntelliReports.Modules
{
	public class RvDateRangeParam : ReportViewerParameter
	{
		#region Members

		/// <summary>
		/// Created once in the constructor and reused by every method; its Range object is changed
		/// in place rather than replaced.
		/// </summary>
		private readonly DateRange _dateRangeControl;

		#endregion

		public override string ParameterName { get; set; }

		/// <summary>
		/// Forwards to the control's SaveParameter flag, which LoadParameter sets to true for saved
		/// values and ClearParameterData resets to false.
		/// </summary>
		public override bool SaveCheck
		{
			get { return _dateRangeControl.SaveParameter;}
			set { _dateRangeControl.SaveParameter = value; }
		}

		public bool ClearingParameter { get; set; }

		/// <summary>
		/// Default Ctor
		/// </summary>
		public RvDateRangeParam()
		{
			// Giving the control a Range up front lets GetParameterData, GetValueStrings and
			// ClearParameterData write to it without null checks.
			_dateRangeControl = new DateRange {Range = new RangeParameterItem()};
        }

		public override void SetFocus()
		{
			_dateRangeControl.Focus();
		}

		/// <summary>
		/// Returns the control's own Range instance after refreshing it, so a caller holding the
		/// result sees any later changes made through the control.
		/// </summary>
		public override RangeParameterItem GetParameterData()
		{
			// The flags are copied first so the returned item matches the check boxes even when no
			// dates are set.
			_dateRangeControl.Range.NoStartCheck = _dateRangeControl.NoStartValue;
			_dateRangeControl.Range.NoEndCheck = _dateRangeControl.NoEndValue;
			// A missing date leaves StartText or EndText null here, as GetValueStrings does.
			_dateRangeControl.Range.StartText = _dateRangeControl.StartValue?.ToString("MM/dd/yyyy").Trim();
			// The "/" in this custom format becomes the current culture's date separator; under a
			// US culture a date on day 5 of March gives "03/05" followed by the four-digit year.
			_dateRangeControl.Range.EndText = _dateRangeControl.EndValue?.ToString("MM/dd/yyyy").Trim();
			return _dateRangeControl.Range;
		}

		/// <summary>
		/// Loads the Report Viewer Parameter Controls with the associated data passed in the parameter by the caller.
		/// The parameter collection has the parameter's starting and ending values along with the check boxes for
		/// No Start and No End.
		/// </summary>
		/// <param name="parameterValues"></param>
		public override void LoadParameter(List<RangeParameterItem> parameterValues)
		{
			// Clearing first ensures that fields not touched by the branches below end up empty or
			// false rather than keeping earlier values.
			ClearParameterData();
			// With no saved values, the parameter's DefaultValue string is used instead; a blank
			// default leaves the control cleared.
			if (parameterValues == null || !parameterValues.Any())
			{
				if (string.IsNullOrEmpty(ReportParameter.DefaultValue?.Trim()))
				{
					return;
				}
                // The default is comma-separated: the first part is the start and the second the
                // end; any further parts are ignored.
                var defaultValues = ReportParameter.DefaultValue?.Split(',');
                // Pass 0 handles the start and pass 1 handles the end.
                for (var cnt = 0; cnt < 2; cnt++)
                {
                    if (defaultValues != null)
                    {
                        if (defaultValues.Count() <= 0)
                        {
                            continue;
                        }
                        if (cnt == 0)
                        {
                            // A blank start part marks "no start" instead of being parsed; for
                            // example ",X" sets NoStartValue and takes X as the end.
                            _dateRangeControl.NoStartValue = string.IsNullOrEmpty(defaultValues[cnt]?.Trim());

                            if (!_dateRangeControl.NoStartValue)
                            {
                                // The text is trimmed before conversion, so " X" and "X" give the
                                // same date.
                                _dateRangeControl.StartValue = defaultValues[cnt] != null ? ConvertDatetime.ToDateTime(defaultValues[cnt].Trim()) : null;
                            }
                        }
                        else if (defaultValues.Count() > 1)
                        {
                            // A present but blank second part, as in "X,", marks "no end".
                            _dateRangeControl.NoEndValue = string.IsNullOrEmpty(defaultValues[cnt]?.Trim());

                            if (!_dateRangeControl.NoEndValue)
                            {
                                _dateRangeControl.EndValue = defaultValues[cnt] != null ? ConvertDatetime.ToDateTime(defaultValues[cnt].Trim()) : null;
                            }
                        }
                        else
                        {
                            // A default with no comma has only one part, so the end is treated as
                            // open.
                            _dateRangeControl.NoEndValue = true;
                        }
                    }
                }

				// Returning here keeps the saved-value branch below from running.
				return;
			}

			// Each saved item overwrites the control, so if the list holds several items the last
			// one wins.
			if (parameterValues != null && parameterValues.Any())
			{
				foreach (var parameterValue in parameterValues)
				{
					// Marks the control as holding a saved value, which is what SaveCheck reports.
					_dateRangeControl.SaveParameter = true;

					//	Parameter Value
					_dateRangeControl.NoStartValue = parameterValue.NoStartCheck;
					_dateRangeControl.NoEndValue = parameterValue.NoEndCheck;
					// A date is set only on a side not flagged as empty, and blank text on that
					// side gives a null date.
					if (!_dateRangeControl.NoStartValue)
                    {
                        _dateRangeControl.StartValue = !string.IsNullOrEmpty(parameterValue.StartText?.Trim()) ? ConvertDatetime.ToDateTime(parameterValue.StartText.Trim()) : null;
                    }
                    if (!_dateRangeControl.NoEndValue)
                    {
                        _dateRangeControl.EndValue = !string.IsNullOrEmpty(parameterValue.EndText?.Trim()) ? ConvertDatetime.ToDateTime(parameterValue.EndText.Trim()) : null;
                    }
				}
			}
		}

		public override void LoadReportParameter()
		{
			// The title falls back from the prompt text to the parameter name and then to an empty
			// string.
			_dateRangeControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
			_dateRangeControl.IsRequired = ReportParameter.Required;

		}

		/// <summary>
		/// Shows a warning and returns false when validation fails, and returns true otherwise.
		/// Names that start with neither "p_" nor "v_" are accepted without doing anything.
		/// </summary>
		public override bool UpdateReportParameter(Stimulsoft.Report.StiReport theRptDocument, Window windowOwner)
		{
			if (string.IsNullOrEmpty(ReportParameter.ParamName) || !ReportParameter.ParamName.StartsWith("p_") && !ReportParameter.ParamName.StartsWith("v_"))
			{
				return true;
			}
			// Both lists are rebuilt on every call, so running it again does not pile up values
			// from an earlier run.
			ReportParameter.SpParamList.Clear();
			ReportParameter.ParamWhereList.Clear();
			// A side stays an empty string when it is flagged as having no value or has no date;
			// the branches below test for this emptiness.
			var startingDateStr = string.Empty;
			var endingDateStr = string.Empty;
			if (!_dateRangeControl.NoStartValue)
			{
				if (_dateRangeControl.StartValue != null)
				{
					startingDateStr = _dateRangeControl.StartValue?.ToString("MM/dd/yyyy").Trim();
				}
			}
			if (_dateRangeControl != null && !_dateRangeControl.NoEndValue)
			{
				if (_dateRangeControl.EndValue != null)
				{
					endingDateStr = _dateRangeControl.EndValue?.ToString("MM/dd/yyyy").Trim();
				}
			}

			// Both sides open is rejected before anything is written to the lists or the report.
			if (_dateRangeControl is { NoStartValue: true, NoEndValue: true })
			{
				WpfMessageBox.Show(windowOwner, "Both starting and ending 'No Value' check cannot" + Environment.NewLine +
																					"be selected for " + ReportParameter.PromptText + "." + Environment.NewLine +
																				  "Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
				return false;
			}

			//	Both ends of range are not 'No Check' and ReportParameter.DataType is Date/Time/DateTime parameter
			if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.DateParameter
			    || ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.TimeParameter
				|| ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.DateTimeParameter)
			{
				// The strings come from formatting a DateTime, so these checks re-read them with the
				// same format under the current culture.
				if (!string.IsNullOrEmpty(startingDateStr?.Trim()))
				{
					DateTime dt;
					// Re-reading with the same format and culture that produced the string
					// confirms it round-trips.
					if (!DateTime.TryParseExact(startingDateStr, "MM/dd/yyyy", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dt))
					{
						WpfMessageBox.Show(windowOwner, "The starting value for " + ReportParameter.PromptText + " is not a valid Date/Time/DateTime. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
						return false;
					}
				}
				if (!string.IsNullOrEmpty(endingDateStr?.Trim()))
				{
					DateTime dt;
					if (!DateTime.TryParseExact(endingDateStr, "MM/dd/yyyy", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dt))
					{
						WpfMessageBox.Show(windowOwner, "The ending value for " + ReportParameter.PromptText + " is not a valid Date/Time/DateTime. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
						return false;
					}
				}
			}

			// The order check runs only when both sides have a date; a one-sided range cannot be
			// out of order.
			if (_dateRangeControl is { NoStartValue: false, NoEndValue: false })
			{
				if (!string.IsNullOrEmpty(startingDateStr?.Trim()))
				{
					if (!string.IsNullOrEmpty(endingDateStr?.Trim()))
					{
						// The strings are converted again here rather than using the control's
						// dates directly.
						if (DateTime.Compare(ConvertDatetime.ToDateTime(startingDateStr.Trim()), ConvertDatetime.ToDateTime(endingDateStr.Trim())) > 0)
						{
							WpfMessageBox.Show(windowOwner, "The starting value is greater than the ending value for " + ReportParameter.PromptText + ". Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning, 0);
							return false;
						}
					}
				}
			}

			// SpParameter holds comma-separated entries, each split into a procedure parameter
			// name and an order. The slot receives "start, end", with each side passed through
			// ResolveDataType, and an empty side is passed as an empty string. This runs before
			// the four value cases below, so it also runs when one or both sides are empty.
			if (ReportParameter.ParamName.StartsWith("p_") && !string.IsNullOrEmpty(ReportParameter.SpParameter))
			{
				// assume the ParamName specifies a SP parameter
				var spParameters = ReportParameter.SpParameter.Split(',');
				foreach (var spParameter in spParameters)
				{
					var (spParamName, spParamOrder) = ReportController.GetSpAndParamOrderValues(spParameter);
					if (!ReportParameter.SpParamList.ContainsKey(spParamName))
					{
						// A new name gets a fresh order-to-value dictionary holding just this
						// pair.
						ReportParameter.SpParamList.Add(spParamName, new Dictionary<int, string> { { spParamOrder, ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty) + ", " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty) } });
					}
					else if (!ReportParameter.SpParamList[spParamName].TryGetValue(spParamOrder, out var existingSpValue) || string.IsNullOrEmpty(existingSpValue))
					{
						// An existing name with a missing or empty slot for this order gets the
						// pair written into it.
						ReportParameter.SpParamList[spParamName][spParamOrder] = ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty) + ", " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty);
					}
					else
					{
						// A filled slot has the pair appended after a comma, so an entry repeated
						// in SpParameter with the same name and order yields two pairs.
						ReportParameter.SpParamList[spParamName][spParamOrder] += ", " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty) + ", " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty);
					}
				}
			}

			// There are four cases: both dates, start only, end only, or neither; each one treats
			// "p_" and "v_" names differently.
			if (!string.IsNullOrEmpty(startingDateStr) && !string.IsNullOrEmpty(endingDateStr))
			{
				if (ReportParameter.ParamName.StartsWith("p_"))
				{
					// assume the ParamName specifies a field in the data report
					if (!string.IsNullOrEmpty(ReportParameter.FieldName))
					{
						// FieldName holds comma-separated entries, each split into a table and a
						// field. For field f this builds "f <range operator> <start> AND <end>",
						// and clauses for the same table are joined with " and ".
						var fields = ReportParameter.FieldName?.Split(',');
						if (fields != null)
						{
							foreach (var field in fields)
							{
								var (tableName, fieldName) = ReportController.GetTableAndFieldValues(field);
								if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
								{
									ReportParameter.ParamWhereList.Add(tableName, fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude) + " " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty) + " AND " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty));
								}
								else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
								{
									ReportParameter.ParamWhereList[tableName] = fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude) + " " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty) + " AND " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty);
								}
								else
								{
									ReportParameter.ParamWhereList[tableName] += " and " + fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude) + " " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty) + " AND " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty);
								}
							}
						}
					}

					//	Set param value to expression
					theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = ReportParameter.PromptText + ": " + startingDateStr + " - " + endingDateStr;
					// The same "Prompt: start - end" text written into the parameter's own
					// variable is also passed to SetAllUserParamsVariable.
					SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + startingDateStr + " - " + endingDateStr, ReportParameter.ParamName);
					// Only "p_" parameters fill the separate low and high variables.
					SetRangeValueVariables(theRptDocument, startingDateStr, endingDateStr);
				}
				else if (ReportParameter.ParamName.StartsWith("v_"))
				{
					//	Assume the ParamName specifies an expression in the data report
				    switch (true)
				    {
				        // "v_" parameters receive the raw "start,end" text without
				        // ResolveDataType, so the report expression must split it itself.
				        case var _ when !string.IsNullOrEmpty(startingDateStr) && !string.IsNullOrEmpty(endingDateStr):
				            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = startingDateStr + "," + endingDateStr;
				            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + startingDateStr + " - " + endingDateStr, ReportParameter.ParamName);
				            break;
				        case var _ when string.IsNullOrEmpty(startingDateStr) && string.IsNullOrEmpty(endingDateStr):
				            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
				            break;
				    }
				}
			}
			else if (!string.IsNullOrEmpty(startingDateStr))
			{
				if (ReportParameter.ParamName.StartsWith("p_"))
				{
					//	Assume the ParamName specifies a field in the data report
					if (!string.IsNullOrEmpty(ReportParameter.FieldName))
					{
						var fields = ReportParameter.FieldName?.Split(',');
						if (fields != null)
						{
							foreach (var field in fields)
							{
								var (tableName, fieldName) = ReportController.GetTableAndFieldValues(field);
								if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
								{
									// With only a start, the one-sided operator is asked for its
									// "lower" form and no AND part is added.
									ReportParameter.ParamWhereList.Add(tableName, fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower") + " " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty));
								}
								else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
								{
									ReportParameter.ParamWhereList[tableName] = fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower") + " " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty);
								}
								else
								{
									ReportParameter.ParamWhereList[tableName] += " and " + fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower") + " " + ReportController.ResolveDataType(ReportParameter.DataType, startingDateStr ?? string.Empty);
								}
							}
						}
					}

					//	Set param value to expression
					if (!string.IsNullOrEmpty(startingDateStr))
					{
						// The missing end is shown as "<No End>" in the display text.
						theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = ReportParameter.PromptText + ": " + startingDateStr + " - <No End>";
						SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + startingDateStr + " - <No End>", ReportParameter.ParamName);
					}
					else
					{
						theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
					}
					SetRangeValueVariables(theRptDocument, startingDateStr, endingDateStr);
				}
				else if (ReportParameter.ParamName.StartsWith("v_"))
				{
					//	Assume the ParamName specifies an expression in the data report
                    switch (true)
                    {
                        case var _ when !string.IsNullOrEmpty(startingDateStr):
                            // A null in an interpolated string formats as empty, so the value
                            // becomes "start," with a trailing comma, keeping the two-part shape.
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = $"{startingDateStr},{null}";
                            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + startingDateStr + " - <No End>", ReportParameter.ParamName);
                            break;
                        case var _ when string.IsNullOrEmpty(startingDateStr):
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                            break;
                    }
				}
			}
			else if (!string.IsNullOrEmpty(endingDateStr))
			{
				if (ReportParameter.ParamName.StartsWith("p_"))
				{
					//	Assume the ParamName specifies a field in the data report
					if (!string.IsNullOrEmpty(ReportParameter.FieldName))
					{
						var fields = ReportParameter.FieldName?.Split(',');
						if (fields != null)
						{
							foreach (var field in fields)
							{
								var (tableName, fieldName) = ReportController.GetTableAndFieldValues(field);
								if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
								{
									// With only an end, the one-sided operator is asked for its
									// "upper" form.
									ReportParameter.ParamWhereList.Add(tableName, fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper") + " " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty));
								}
								else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
								{
									ReportParameter.ParamWhereList[tableName] = fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper") + " " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty);
								}
								else
								{
									ReportParameter.ParamWhereList[tableName] += " and " + fieldName + " " + ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper") + " " + ReportController.ResolveDataType(ReportParameter.DataType, endingDateStr ?? string.Empty);
								}
							}
						}
					}

					//	Set param value to expression
					if (!string.IsNullOrEmpty(endingDateStr))
					{
						// The missing start is shown as "<No Start>" in the display text.
						theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = ReportParameter.PromptText + ": <No Start> - " + endingDateStr;
						SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": <No Start> - " + endingDateStr, ReportParameter.ParamName);
					}
					else
					{
						theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
					}
					SetRangeValueVariables(theRptDocument, startingDateStr, endingDateStr);

				}
				else if (ReportParameter.ParamName.StartsWith("v_"))
				{
					//	Assume the ParamName specifies an expression in the data report
                    switch (true)
                    {
                        case var _ when !string.IsNullOrEmpty(endingDateStr):
                            // The value becomes ",end", with an empty first part.
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = $"{null},{endingDateStr}";
                            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": <No Start> - " + endingDateStr, ReportParameter.ParamName);
                            break;
                        case var _ when string.IsNullOrEmpty(endingDateStr):
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                            break;
                    }
				}
			}
			else
			{
				// With neither date the variable is emptied, and for "p_" names the low and high
				// variables are also set to empty strings.
				if (ReportParameter.ParamName.StartsWith("p_"))
				{
					theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
					SetRangeValueVariables(theRptDocument, startingDateStr, endingDateStr);
				}
				else if (ReportParameter.ParamName.StartsWith("v_"))
				{
					theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
				}
			}
			// Reaching here means every validation passed.
			return true;
		}

		/// <summary>
		/// Sets the report's low and high value variables for this parameter when not in design mode.
		/// </summary>
		private void SetRangeValueVariables(Stimulsoft.Report.StiReport theRptDocument, string lowValue, string highValue)
		{
			// In design mode the low and high variables are left as they are.
			if (ReportController.IsDesignMode)
			{
				return;
			}
			// The name replaces the two-character prefix with "r_"; for example "p_Due" looks up
			// "r_Due_LowValue". The default string comparison is ordinal and case-sensitive, and a
			// missing variable is skipped.
			var lowValueVariable = theRptDocument.Dictionary.Variables.ToList().FirstOrDefault(variable => variable.Name.Equals("r_" + ReportParameter.ParamName.Substring(2, ReportParameter.ParamName.Length - 2) + "_LowValue"));
			if (lowValueVariable != null)
			{
				lowValueVariable.Value = lowValue;
			}
			var highValueVariable = theRptDocument.Dictionary.Variables.ToList().FirstOrDefault(variable => variable.Name.Equals("r_" + ReportParameter.ParamName.Substring(2, ReportParameter.ParamName.Length - 2) + "_HighValue"));
			if (highValueVariable != null)
			{
				highValueVariable.Value = highValue;
			}
		}

		/// <summary>
		/// The try/finally makes sure ClearingParameter is true only while the fields are being
		/// reset and is set back to false even if a setter throws.
		/// </summary>
		public override void ClearParameterData()
		{
			try
			{
				ClearingParameter = true;
				_dateRangeControl.StartValue = null;
				_dateRangeControl.EndValue = null;
				_dateRangeControl.Range.StartText = string.Empty;
				_dateRangeControl.Range.EndText = string.Empty;
				_dateRangeControl.Range.DisplayText = string.Empty;
				_dateRangeControl.SaveParameter = false;
				_dateRangeControl.NoStartValue = false;
				_dateRangeControl.NoEndValue = false;
				_dateRangeControl.Range.NoStartCheck = false;
				_dateRangeControl.Range.NoEndCheck = false;
			}
			finally
			{
				ClearingParameter = false;
			}
		}

		/// <summary>
		/// Calls GetParameterData first so the Range reflects the control before the detail row is
		/// filled from it.
		/// </summary>
		public override void SaveParameter(WahooTable<Galteza.Data.Tables.SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
		{
			var dateRange = GetParameterData();
			var savedParamDetail = savedParamDetailTable.NewRow(true);
			savedParamDetail.Count = 0;
			savedParamDetail.ParameterName = ReportParameter.ParamName ?? string.Empty;
			savedParamDetail.NoStartCheck = dateRange.NoStartCheck;
			savedParamDetail.NoEndCheck = dateRange.NoEndCheck;
			// A side flagged as empty is saved with empty text, and a null text is saved as empty,
			// so the stored text is never null.
			if (!dateRange.NoStartCheck)
			{
				savedParamDetail.StartText = dateRange.StartText ?? string.Empty;
			}
			else
			{
				savedParamDetail.StartText = string.Empty;
			}
			if (!dateRange.NoEndCheck)
			{
				savedParamDetail.EndText = dateRange.EndText ?? string.Empty;
			}
			else
			{
				savedParamDetail.EndText = string.Empty;
			}
			// Links the detail row to its saved-parameter header.
			savedParamDetail.SavedParamHeaderId = parameterHeaderId;
		}

		/// <summary>
		/// Does nothing for this parameter type.
		/// </summary>
		public override void StartDropDown(string connectionString)
		{
		}

		public override void Show(ref ObservableCollection<UserControl> paramControlList)
		{
			// Adds the single shared control instance to the caller's list.
			paramControlList.Add(_dateRangeControl);
		}

		/// <summary>
		/// Looks for an entry of the form "ParamName=value", matched case-insensitively. Because
		/// "=" is part of the prefix, "p_D" does not match "p_Date=...". Only the first matching
		/// entry is used, and if no usable value is found the control is cleared and false is
		/// returned.
		/// </summary>
		public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
		{
			var rangeValuesFound = false;
			foreach (var mainParam in passedParams)
			{
				if (!mainParam.StartsWith(ReportParameter.ParamName + "=", System.StringComparison.CurrentCultureIgnoreCase))
				{
					continue;
				}
			    // Takes the text after the first "=", trimmed and upper-cased.
			    var theParam = mainParam[(mainParam.IndexOf('=') + 1)..].Trim().ToUpper();
			    if (string.IsNullOrEmpty(theParam))
				{
					// An empty value stops the search at once, leaving rangeValuesFound false.
					break;
				}
				var paramValues = theParam.Split(',');
			    // For a one-dimensional array this is the element count.
			    switch (paramValues.GetLength(0))
			    {
			        // With two or more parts only the first two are used; for example "X," gives
			        // start X with "no end".
			        case > 1:
			        {
			            var startDateStr = paramValues[0]?.Trim();
			            var endDateStr = paramValues[1]?.Trim();
			            // A value that is only a comma counts as not found.
			            if (string.IsNullOrEmpty(startDateStr) && string.IsNullOrEmpty(endDateStr))
			            {
			                break;
			            }
			            rangeValuesFound = true;
			            _dateRangeControl.NoStartValue = string.IsNullOrEmpty(startDateStr);
			            _dateRangeControl.NoEndValue = string.IsNullOrEmpty(endDateStr);
			            _dateRangeControl.StartValue = _dateRangeControl is { NoStartValue: false } && !string.IsNullOrEmpty(startDateStr) ? ConvertDatetime.ToDateTime(startDateStr) : null;
			            _dateRangeControl.EndValue = _dateRangeControl is { NoEndValue: false } && !string.IsNullOrEmpty(endDateStr) ? ConvertDatetime.ToDateTime(endDateStr) : null;

			            break;
			        }
			        // A single date fills both ends, so "X" becomes the range X to X.
			        default:
			        {
			            if (string.IsNullOrEmpty(theParam))
			            {
			                break;
			            }
			            rangeValuesFound = true;
			            _dateRangeControl.NoStartValue = false;
			            _dateRangeControl.NoEndValue = false;
			            _dateRangeControl.StartValue = ConvertDatetime.ToDateTime(theParam);
			            _dateRangeControl.EndValue = ConvertDatetime.ToDateTime(theParam);

			            break;
			        }
			    }
			    // Stops after the first matching entry, whatever it contained.
			    break;
			}

			if (!rangeValuesFound)
			{
				ClearParameterData();
			}
			return rangeValuesFound;
		}

		/// <summary>
		/// Builds at most one display string: "start  Thru  end", where "No Start" or "No End"
		/// replaces a flagged side. A side that is neither flagged nor dated produces an empty
		/// list; for example, a flagged start with end E gives "No Start  Thru  E".
		/// </summary>
		public override List<string> GetValueStrings()
		{
			var paramValues = new List<string>();
			// Refreshes the Range the same way GetParameterData does before reading from it.
			_dateRangeControl.Range.NoStartCheck = _dateRangeControl.NoStartValue;
			_dateRangeControl.Range.NoEndCheck = _dateRangeControl.NoEndValue;
			_dateRangeControl.Range.StartText = _dateRangeControl.StartValue?.ToString("MM/dd/yyyy").Trim();
			_dateRangeControl.Range.EndText = _dateRangeControl.EndValue?.ToString("MM/dd/yyyy").Trim();
			var rangeParameterItem = _dateRangeControl.Range;
			if (rangeParameterItem.NoStartCheck || !string.IsNullOrEmpty(rangeParameterItem.StartText))
			{
				if (rangeParameterItem.NoEndCheck || !string.IsNullOrEmpty(rangeParameterItem.EndText))
				{
					var paramValue = string.Empty;
					paramValue = rangeParameterItem.NoStartCheck ? "No Start" : rangeParameterItem.StartText?.Trim();
					paramValue += "  Thru  ";
					paramValue = rangeParameterItem.NoEndCheck ? paramValue + "No End" : paramValue + rangeParameterItem.EndText?.Trim();
					if (paramValue != "  Thru  ")
					{
						paramValues.Add(paramValue);
					}
				}
			}
			return paramValues;
		}
	}
}
