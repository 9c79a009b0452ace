// Stand-in for the report definition classes of the Crystal Reports assembly
// CrystalDecisions.CrystalReports.Engine, written from the callers in DravelorReportViewer.
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine;

public class FieldDefinition
{
	public string Name { get; set; }
}

public class FormulaFieldDefinition : FieldDefinition
{
	public string Text { get; set; }
}

public class ParameterFieldDefinition : FieldDefinition
{
	public ParameterValues DefaultValues { get; } = new ParameterValues();
}

public class FormulaFieldDefinitions : Collection<FormulaFieldDefinition>
{
}

public class ParameterFieldDefinitions : Collection<ParameterFieldDefinition>
{
}

public class DataDefinition
{
	public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();
	public FormulaFieldDefinitions FormulaFields { get; } = new FormulaFieldDefinitions();
}

public class ObjectFormat
{
	public bool EnableSuppress { get; set; }
}

public class ReportObject
{
	public string Name { get; set; }
	public virtual ReportObjectKind Kind => ReportObjectKind.FieldObject;
	public ObjectFormat ObjectFormat { get; } = new ObjectFormat();
}

public class TextObject : ReportObject
{
	public override ReportObjectKind Kind => ReportObjectKind.TextObject;
	public string Text { get; set; }
}

/// <summary>
/// Kind stays FieldObject here, while in Crystal Reports a blob field object reports
/// BlobFieldObject.
/// </summary>
public class BlobFieldObject : ReportObject
{
	public FieldDefinition DataSource { get; set; } = new FieldDefinition();
}

public class ReportObjects : Collection<ReportObject>
{
}

public class ReportDefinition
{
	public ReportObjects ReportObjects { get; } = new ReportObjects();
}

public class Table
{
	public string Name { get; set; }
	public TableLogOnInfo LogOnInfo { get; private set; } = new TableLogOnInfo();
	public object DataSource { get; private set; }

	public void ApplyLogOnInfo(TableLogOnInfo logOnInfo)
	{
		LogOnInfo = (TableLogOnInfo)logOnInfo.Clone();
	}

	/// <summary>
	/// The table reads from this object (a DataTable, say) instead of its database logon.
	/// </summary>
	public void SetDataSource(object dataSource)
	{
		DataSource = dataSource;
	}
}

public class Tables : Collection<Table>
{
}

public class Database
{
	public Tables Tables { get; } = new Tables();
}

public class PrintOptions
{
	/// <summary>
	/// Margins start at a fixed 360 twips (a quarter inch) on every side, while Crystal Reports
	/// takes them from the loaded report.
	/// </summary>
	private PageMargins _pageMargins = new PageMargins(360, 360, 360, 360);

	public PageMargins PageMargins => _pageMargins;
	public PaperOrientation PaperOrientation { get; set; } = PaperOrientation.Portrait;
	public bool DissociatePageSizeAndPrinterPaperSize { get; set; }

	/// <summary>
	/// Margins are twips and can't be negative.
	/// </summary>
	public void ApplyPageMargins(PageMargins margins)
	{
		if (margins.leftMargin < 0 || margins.topMargin < 0 || margins.rightMargin < 0 || margins.bottomMargin < 0)
			throw new System.ArgumentOutOfRangeException(nameof(margins), "Page margins cannot be negative.");
		_pageMargins = margins;
	}

	/// <summary>
	/// Writes the report's orientation and margins (hundredths of an inch) into the printer's
	/// page settings.
	/// </summary>
	public void CopyTo(PrinterSettings printerSettings, PageSettings pageSettings)
	{
		if (pageSettings == null)
			return;
		pageSettings.Landscape = PaperOrientation == PaperOrientation.Landscape;
		pageSettings.Margins = new Margins(ToHundredths(_pageMargins.leftMargin), ToHundredths(_pageMargins.rightMargin),
			ToHundredths(_pageMargins.topMargin), ToHundredths(_pageMargins.bottomMargin));
	}

	private static int ToHundredths(int twips) => (int)System.Math.Round(twips / 14.4);
}
