// Stand-in for the enums of the Crystal Reports assembly CrystalDecisions.Shared, written from the
// callers in DravelorReportViewer (members they name only).
namespace CrystalDecisions.Shared;

public enum ParameterValueKind
{
	NumberParameter,
	CurrencyParameter,
	BooleanParameter,
	DateParameter,
	StringParameter,
	DateTimeParameter,
	TimeParameter,
}

public enum DiscreteOrRangeKind
{
	DiscreteValue,
}

/// <summary>
/// Where a parameter comes from: the report's own prompt or a stored procedure's argument.
/// </summary>
public enum ParameterType
{
	ReportParameter,
	StoreProcedureParameter,
}

/// <summary>
/// The viewer names the same kinds under this name too (ParameterField.ReportParameterType).
/// </summary>
public static class ParameterFieldType
{
	public const ParameterType ReportParameter = ParameterType.ReportParameter;
	public const ParameterType StoreProcedureParameter = ParameterType.StoreProcedureParameter;
}

public enum RangeBoundType
{
	NoBound,
	BoundInclusive,
}

public enum PaperOrientation
{
	DefaultPaperOrientation,
	Portrait,
	Landscape,
}

public enum OpenReportMethod
{
	OpenReportByDefault,
}

public enum ReportObjectKind
{
	FieldObject,
	TextObject,
	CrossTabObject,
}
