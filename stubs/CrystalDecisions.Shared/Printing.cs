// Stand-in for the print settings of the Crystal Reports assembly CrystalDecisions.Shared, written
// from the callers in DravelorReportViewer.
namespace CrystalDecisions.Shared;

/// <summary>
/// Page margins in twips (1440 to the inch).
/// </summary>
public struct PageMargins
{
	public int leftMargin;
	public int topMargin;
	public int rightMargin;
	public int bottomMargin;

	public PageMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
	{
		this.leftMargin = leftMargin;
		this.topMargin = topMargin;
		this.rightMargin = rightMargin;
		this.bottomMargin = bottomMargin;
	}
}

/// <summary>
/// How report pages are laid on the printer's paper.
/// </summary>
public class PrintLayoutSettings
{
	public enum PrintScaling
	{
		DoNotScale,
		ShrinkOnly,
	}

	public bool FitHorizontalPages { get; set; } = true;
	public bool Centered { get; set; } = true;
	public PrintScaling Scaling { get; set; } = PrintScaling.DoNotScale;
}
