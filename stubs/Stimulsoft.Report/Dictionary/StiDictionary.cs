// Stand-in for Stimulsoft.Report.Dictionary: the report dictionary and its variables.
// A variable is a named text value; several may share a name, and the name indexer finds the
// first.
using System.Collections.ObjectModel;

namespace Stimulsoft.Report.Dictionary;

public class StiVariable : StiExpression
{
    public StiVariable()
    {
    }

    public StiVariable(string name, string? value) : base(value)
    {
        Name = name;
    }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;
}

public class StiVariablesCollection : Collection<StiVariable>
{
    /// <summary>The first variable with this name, or null.</summary>
    public StiVariable? this[string name] => this.FirstOrDefault(v => v.Name == name);

    public StiVariable Add(string name, string? value)
    {
        var variable = new StiVariable(name, value);
        Add(variable);
        return variable;
    }
}

public class StiDictionary(StiReport report)
{
    public StiReport Report { get; } = report;

    public StiVariablesCollection Variables { get; } = new();
}
