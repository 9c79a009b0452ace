// Stand-in for Stimulsoft.Report.Components: the components a report page holds.
// Only what the callers read and write: names, Enabled, nested components, the simple text
// component with its click script, page margins and orientation.
using System.Collections;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Events;

namespace Stimulsoft.Report.Components;

public interface IStiBrush
{
    StiBrush? Brush { get; set; }
}

public interface IStiTextBrush
{
    StiBrush? TextBrush { get; set; }
}

/// <summary>Marks a cross-tab component.</summary>
public interface IStiCrossTab
{
}

public enum StiPrintOnType
{
    AllPages,
    OnlyFirstPage
}

public enum StiPageOrientation
{
    Portrait,
    Landscape
}

public class StiMargins
{
    public StiMargins()
    {
    }

    public StiMargins(double left, double right, double top, double bottom)
    {
        Left = left;
        Right = right;
        Top = top;
        Bottom = bottom;
    }

    public double Left { get; set; }
    public double Right { get; set; }
    public double Top { get; set; }
    public double Bottom { get; set; }
}

public abstract class StiComponent
{
    public string Name { get; set; } = string.Empty;

    public bool Enabled { get; set; } = true;
}

public class StiContainer : StiComponent, IStiBrush
{
    public StiComponentsCollection Components { get; } = new();

    public StiBrush? Brush { get; set; }

    /// <summary>Every component inside this one, at any depth.</summary>
    public StiComponentsCollection GetComponents()
    {
        var all = new StiComponentsCollection();
        foreach (var c in GetComponentsList())
            all.Add(c);
        return all;
    }

    /// <summary>Every component inside this one, at any depth, parents before children.</summary>
    public List<StiComponent> GetComponentsList()
    {
        var list = new List<StiComponent>();
        foreach (StiComponent c in Components)
        {
            list.Add(c);
            if (c is StiContainer inner)
                list.AddRange(inner.GetComponentsList());
        }
        return list;
    }
}

public class StiPage : StiContainer
{
    public StiMargins Margins { get; set; } = new(1, 1, 1, 1);

    public StiPageOrientation Orientation { get; set; } = StiPageOrientation.Portrait;
}

public class StiSimpleText : StiComponent, IStiTextBrush, IStiBrush
{
    public string Text { get; set; } = string.Empty;

    public bool CanGrow { get; set; }

    public bool WordWrap { get; set; }

    public StiPrintOnType PrintOn { get; set; } = StiPrintOnType.AllPages;

    public StiTextHorAlignment HorAlignment { get; set; } = StiTextHorAlignment.Left;

    public StiDoubleClickEvent DoubleClickEvent { get; set; } = new();

    public StiBrush? TextBrush { get; set; }

    public StiBrush? Brush { get; set; }
}

/// <summary>A cross-tab: a container the viewer lays out as a table.</summary>
public class StiCrossTab : StiContainer, IStiCrossTab
{
}

public class StiComponentsCollection : CollectionBase
{
    public StiComponent this[int index] => (StiComponent)List[index]!;

    public void Add(StiComponent component) => List.Add(component);
}

public class StiPagesCollection : System.Collections.ObjectModel.Collection<StiPage>
{
}
