// Stand-in for Stimulsoft.Report.StiReport, the report engine's report object.
// It holds what the callers read and write: name, file, dictionary variables, pages with their
// components, margins and orientation, the begin/end render scripts and the registered data.
// A report file (.mrt) is kept in the stand-in's own plain XML form (see Load/Save). Compiling
// does nothing; rendering lays the pages out as they stand (no scripts run, no expressions are
// evaluated); the viewer and designer are the plain WPF windows of this stand-in.
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Events;

namespace Stimulsoft.Report;

/// <summary>Marks that the report has a bookmark tree.</summary>
public class StiBookmark
{
}

public class StiReport
{
    public StiReport()
    {
        Dictionary = new StiDictionary(this);
        Pages.Add(new StiPage { Name = "Page1" });
    }

    public string ReportName { get; set; } = "Report";

    /// <summary>The file last loaded or saved; empty for a report never on disk.</summary>
    public string ReportFile { get; set; } = string.Empty;

    public StiDictionary Dictionary { get; }

    public StiPagesCollection Pages { get; private set; } = new();

    /// <summary>The pages of the last render.</summary>
    public StiPagesCollection RenderedPages { get; } = new();

    public StiBookmark? Bookmark { get; set; } = new();

    public StiBeginRenderEvent BeginRenderEvent { get; set; } = new();

    public StiEndRenderEvent EndRenderEvent { get; set; } = new();

    /// <summary>Data sets registered under their names (RegData).</summary>
    internal Dictionary<string, DataSet> DataStore { get; } = new();

    /// <summary>Registers the data set the report reads its tables from.</summary>
    public void RegData(string name, string alias, DataSet dataSet, bool copy)
    {
        DataStore[name] = dataSet;
    }

    public Task CompileAsync() => Task.CompletedTask;

    /// <summary>Lays out the report's pages into RenderedPages.</summary>
    internal void Render()
    {
        RenderedPages.Clear();
        foreach (var page in Pages)
            RenderedPages.Add(page);
    }

    /// <summary>Opens the stand-in designer on this report.</summary>
    public void DesignV2WithWpf(bool modal)
    {
        var designer = new Design.StiWpfDesignerWindow(this);
        if (modal)
            designer.ShowDialog();
        else
            designer.Show();
    }

    #region file

    public void Load(string path)
    {
        var root = XDocument.Load(path).Root ?? throw new InvalidDataException($"'{path}' is not a report file.");
        if (root.Name != "StiReport")
            throw new InvalidDataException($"'{path}' is not a report file.");

        ReportName = (string?)root.Attribute("Name") ?? string.Empty;
        BeginRenderEvent.Script = (string?)root.Element("BeginRender") ?? string.Empty;
        EndRenderEvent.Script = (string?)root.Element("EndRender") ?? string.Empty;

        Dictionary.Variables.Clear();
        foreach (var v in root.Element("Dictionary")?.Elements("Variable") ?? [])
        {
            Dictionary.Variables.Add(new StiVariable((string?)v.Attribute("Name") ?? string.Empty, v.Value)
            {
                Description = (string?)v.Attribute("Description") ?? string.Empty
            });
        }

        Pages = new StiPagesCollection();
        foreach (var p in root.Element("Pages")?.Elements("Page") ?? [])
        {
            var page = new StiPage
            {
                Name = (string?)p.Attribute("Name") ?? string.Empty,
                Enabled = (bool?)p.Attribute("Enabled") ?? true,
                Orientation = Enum.Parse<StiPageOrientation>((string?)p.Attribute("Orientation") ?? nameof(StiPageOrientation.Portrait)),
                Margins = new StiMargins(Number(p, "Left"), Number(p, "Right"), Number(p, "Top"), Number(p, "Bottom"))
            };
            ReadComponents(p, page);
            Pages.Add(page);
        }

        ReportFile = path;
    }

    public void Save(string path)
    {
        var root = new XElement("StiReport", new XAttribute("Name", ReportName),
            new XElement("BeginRender", BeginRenderEvent.Script),
            new XElement("EndRender", EndRenderEvent.Script),
            new XElement("Dictionary", Dictionary.Variables.Select(v =>
                new XElement("Variable", new XAttribute("Name", v.Name), new XAttribute("Description", v.Description), v.Value))),
            new XElement("Pages", Pages.Select(p =>
            {
                var page = new XElement("Page", new XAttribute("Name", p.Name), new XAttribute("Enabled", p.Enabled),
                    new XAttribute("Orientation", p.Orientation),
                    new XAttribute("Left", Text(p.Margins.Left)), new XAttribute("Right", Text(p.Margins.Right)),
                    new XAttribute("Top", Text(p.Margins.Top)), new XAttribute("Bottom", Text(p.Margins.Bottom)));
                WriteComponents(page, p);
                return page;
            })));
        // Line breaks are written as character references so values read back exactly as saved.
        using (var writer = System.Xml.XmlWriter.Create(path, new System.Xml.XmlWriterSettings { Indent = true, NewLineHandling = System.Xml.NewLineHandling.Entitize }))
            new XDocument(root).Save(writer);
        ReportFile = path;
    }

    private static double Number(XElement e, string name) =>
        double.Parse((string?)e.Attribute(name) ?? "0", CultureInfo.InvariantCulture);

    private static string Text(double d) => d.ToString(CultureInfo.InvariantCulture);

    private static void ReadComponents(XElement from, StiContainer into)
    {
        foreach (var e in from.Elements())
        {
            StiComponent c;
            switch (e.Name.LocalName)
            {
                case "Text":
                    var t = new StiSimpleText
                    {
                        Text = (string?)e.Element("Value") ?? string.Empty,
                        CanGrow = (bool?)e.Attribute("CanGrow") ?? false,
                        WordWrap = (bool?)e.Attribute("WordWrap") ?? false,
                        PrintOn = Enum.Parse<StiPrintOnType>((string?)e.Attribute("PrintOn") ?? nameof(StiPrintOnType.AllPages)),
                        HorAlignment = Enum.Parse<Base.Drawing.StiTextHorAlignment>((string?)e.Attribute("HorAlignment") ?? nameof(Base.Drawing.StiTextHorAlignment.Left))
                    };
                    t.DoubleClickEvent.Script = (string?)e.Element("DoubleClick") ?? string.Empty;
                    c = t;
                    break;
                case "Container":
                case "CrossTab":
                    var container = e.Name.LocalName == "CrossTab" ? new StiCrossTab() : new StiContainer();
                    ReadComponents(e, container);
                    c = container;
                    break;
                default:
                    continue;
            }
            c.Name = (string?)e.Attribute("Name") ?? string.Empty;
            c.Enabled = (bool?)e.Attribute("Enabled") ?? true;
            into.Components.Add(c);
        }
    }

    private static void WriteComponents(XElement into, StiContainer from)
    {
        foreach (StiComponent c in from.Components)
        {
            XElement e;
            switch (c)
            {
                case StiSimpleText t:
                    e = new XElement("Text", new XAttribute("CanGrow", t.CanGrow), new XAttribute("WordWrap", t.WordWrap),
                        new XAttribute("PrintOn", t.PrintOn), new XAttribute("HorAlignment", t.HorAlignment),
                        new XElement("Value", t.Text), new XElement("DoubleClick", t.DoubleClickEvent.Script));
                    break;
                case StiContainer inner:
                    e = new XElement(inner is IStiCrossTab ? "CrossTab" : "Container");
                    WriteComponents(e, inner);
                    break;
                default:
                    continue;
            }
            e.AddFirst(new XAttribute("Name", c.Name), new XAttribute("Enabled", c.Enabled));
            into.Add(e);
        }
    }

    #endregion
}
