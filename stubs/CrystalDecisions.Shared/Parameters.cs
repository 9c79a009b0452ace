// Stand-in for the parameter classes of the Crystal Reports assembly CrystalDecisions.Shared,
// written from the callers in DravelorReportViewer: a report's prompts, their default values
// and the values the viewer sets before running it.
using System.Collections.ObjectModel;

namespace CrystalDecisions.Shared;

public abstract class ParameterValue
{
	public string Description { get; set; }
}

public class ParameterDiscreteValue : ParameterValue
{
	public object Value { get; set; }
}

public class ParameterRangeValue : ParameterValue
{
	public object StartValue { get; set; }
	public object EndValue { get; set; }
	public RangeBoundType LowerBoundType { get; set; } = RangeBoundType.BoundInclusive;
	public RangeBoundType UpperBoundType { get; set; } = RangeBoundType.BoundInclusive;
}

public class ParameterValues : Collection<ParameterValue>
{
}

public class ParameterField
{
	public string Name { get; set; }
	/// <summary>
	/// Null when the report defines no prompt text.
	/// </summary>
	public string PromptText { get; set; }
	public bool EnableAllowMultipleValue { get; set; }
	public DiscreteOrRangeKind PromptingType { get; set; }
	public ParameterType ReportParameterType { get; set; }
	public ParameterValueKind ParameterValueType { get; set; }
	public ParameterValues DefaultValues { get; } = new ParameterValues();
	public ParameterValues CurrentValues { get; } = new ParameterValues();
}

public class ParameterFields : Collection<ParameterField>
{
}
