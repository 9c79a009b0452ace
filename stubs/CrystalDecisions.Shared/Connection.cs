// Stand-in for the logon classes of the Crystal Reports assembly CrystalDecisions.Shared, written
// from the callers in DravelorReportViewer: the server, database and credentials a report
// table reads with.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace CrystalDecisions.Shared;

public class NameValuePair2
{
	public NameValuePair2(object name, object value)
	{
		Name = name;
		Value = value;
	}

	public object Name { get; set; }
	public object Value { get; set; }
}

public class NameValuePairs2 : Collection<NameValuePair2>
{
	/// <summary>
	/// The pair of that name (case ignored), or null.
	/// </summary>
	public NameValuePair2 LookupNameValuePair(object name) =>
		this.FirstOrDefault(p => string.Equals(p.Name?.ToString(), name?.ToString(), StringComparison.OrdinalIgnoreCase));

	/// <summary>
	/// Changes the pair's value, or adds the pair when there is none of that name.
	/// </summary>
	public void Set(object name, object value)
	{
		var pair = LookupNameValuePair(name);
		if (pair == null)
			Add(new NameValuePair2(name, value));
		else
			pair.Value = value;
	}
}

public class ConnectionInfo
{
	public string ServerName { get; set; }
	public string DatabaseName { get; set; }
	public string UserID { get; set; }
	public string Password { get; set; }
	public bool IntegratedSecurity { get; set; }
	public NameValuePairs2 LogonProperties { get; set; } = new NameValuePairs2();

	public ConnectionInfo Clone()
	{
		var copy = (ConnectionInfo)MemberwiseClone();
		copy.LogonProperties = new NameValuePairs2();
		foreach (var pair in LogonProperties)
			copy.LogonProperties.Add(new NameValuePair2(pair.Name, pair.Value));
		return copy;
	}
}

public class TableLogOnInfo
{
	public string TableName { get; set; }
	public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();

	/// <summary>
	/// A copy whose connection can be changed without touching the table's own logon.
	/// </summary>
	public object Clone() => new TableLogOnInfo { TableName = TableName, ConnectionInfo = ConnectionInfo.Clone() };
}
