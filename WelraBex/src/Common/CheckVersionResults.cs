/*
 * Carries state between update checks: the parsed version list, a manifest table of file names and
 * modification dates, the chosen update version and a mode number.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace WelraBex.Common;

public partial class CheckVersionResults
{
	public List<ProgVersion> GaltezaVersions { get; set; } = new();
	public DataTable RemoteTable { get; set; } = new("FILEINFO");

	public CheckVersionResults()
	{
		this.RemoteTable.Columns.Add("FileName", typeof(string));
		this.RemoteTable.Columns.Add("ModDate", typeof(DateTime));
	}

	public int UpdateMode { get; set; }

	public ProgVersion? UpdateVersion { get; set; }
}
