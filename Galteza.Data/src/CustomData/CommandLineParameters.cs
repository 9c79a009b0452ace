/*
 * Holds a fixed set of run settings and moves them between the shared globals and a single hex
 * string. LoadFromGlobal copies user, theme, font, connection and account-level values out of
 * Common.StaticData and AppSettings, and SaveToGlobal writes back only those that are set.
 * ToByteString writes all seventeen fields in a fixed order, each behind a one-byte null flag, and
 * hex-encodes the bytes. FromByteString must read them back in exactly that order, so adding,
 * removing or reordering a field means changing both methods together.
 */
using System.IO;
using System.Text;

namespace Galteza.Data.CustomData;

public class CommandLineParameters
{
    public string? DatabaseName;
    public string? UserId;
    public string? GaltezaUserCurrentTheme;
    public string? GaltezaUserCurrentAccentColor;
    public double? GaltezaUserFontSize;
    public string? AdminConnectionString;
    public string? UserConnectionString;
    public string? PdfFileName;
    public string? PdfPassword;
    public int? ReportId;
    public bool? PrintOnly;
    public string? PassedParameters;
    public bool? ImmediatelyRunReport;
    public bool? UseSpecialPrint;
    public bool? PrintInColor;
    public bool? ShowGroupTree;
    public int? AcctLevel;

    /// <summary>
    /// Only the seven globally held values are copied here; DatabaseName and the report and PDF
    /// fields keep whatever they already held.
    /// </summary>
    public void LoadFromGlobal()
    {
	// The id is kept as text here; SaveToGlobal parses it back with Convert.ToInt32, which throws
	// on non-numeric text.
	this.UserId = Common.StaticData.GaltezaUserId.ToString();
	this.GaltezaUserCurrentTheme = AppSettings.UsrCurrentTheme;
	this.GaltezaUserCurrentAccentColor = AppSettings.UsrCurrentAccentColor;
	this.GaltezaUserFontSize = AppSettings.UsrFontSize;
	this.AdminConnectionString = Common.StaticData.AdminConnectionString;
	this.UserConnectionString = Common.StaticData.UserConnectionString;
	this.AcctLevel = AppSettings.SysNumberOfAccountLevelsUsed;
    }

    /// <summary>
    /// Null or empty values are skipped, so an unset field leaves the matching global as it was
    /// rather than clearing it.
    /// </summary>
    public void SaveToGlobal()
    {
	if (!string.IsNullOrEmpty(this.UserId)) {
	    Common.StaticData.GaltezaUserId = Convert.ToInt32(this.UserId);
	}

	if (!string.IsNullOrEmpty(this.GaltezaUserCurrentTheme)) {
	    AppSettings.UsrCurrentTheme = this.GaltezaUserCurrentTheme;
	} 
	
	if (!string.IsNullOrEmpty(this.GaltezaUserCurrentAccentColor)) {
	    AppSettings.UsrCurrentAccentColor = this.GaltezaUserCurrentAccentColor;
	}
	
	if (this.GaltezaUserFontSize.HasValue) {
	    AppSettings.UsrFontSize = this.GaltezaUserFontSize.Value;
	}
	
	if (!string.IsNullOrEmpty(this.AdminConnectionString)) {
	    Common.StaticData.AdminConnectionString = this.AdminConnectionString;
	}
	
	if (!string.IsNullOrEmpty(this.UserConnectionString)) {
	    Common.StaticData.UserConnectionString = this.UserConnectionString;
	}

	if (this.AcctLevel.HasValue) {
	    AppSettings.SysNumberOfAccountLevelsUsed = this.AcctLevel.Value;
	}
    }
    
    /// <summary>
    /// Each field is written as a flag byte, 1 when the value is null or empty and 0 otherwise,
    /// followed by the value only when the flag is 0. Strings are length-prefixed UTF-8, the double
    /// takes 8 bytes, ints 4 and bools 1. For example, DatabaseName "DemoDB" gives the bytes 00 06
    /// then the six characters, and a null DatabaseName gives the single byte 01, which is hex
    /// "01".
    /// </summary>
    public string? ToByteString()
    {
	try {
	    using var stream = new MemoryStream();
	    // leaveOpen keeps the stream usable after the writer is disposed; disposing the writer at
	    // the end of this block flushes it before the buffer is read.
	    using (var writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true)) {
		// An empty string gets flag 1 like null, so after a round trip "" comes back as null.
		writer.Write(Convert.ToByte(String.IsNullOrEmpty(DatabaseName)));
		if (!String.IsNullOrEmpty(DatabaseName)) {
		    writer.Write(DatabaseName);
		}
		
		writer.Write(Convert.ToByte(String.IsNullOrEmpty(UserId)));
		if (!String.IsNullOrEmpty(UserId)) {
		    writer.Write(UserId);
		}
		
		writer.Write(Convert.ToByte(String.IsNullOrEmpty(GaltezaUserCurrentTheme)));
		if (!String.IsNullOrEmpty(GaltezaUserCurrentTheme)) {
		    writer.Write(GaltezaUserCurrentTheme);
		}

		writer.Write(Convert.ToByte(String.IsNullOrEmpty(GaltezaUserCurrentAccentColor)));
		if (!String.IsNullOrEmpty(GaltezaUserCurrentAccentColor)) {
		    writer.Write(GaltezaUserCurrentAccentColor);
		}

		writer.Write(Convert.ToByte(GaltezaUserFontSize == null));
		if (GaltezaUserFontSize.HasValue) {
		    writer.Write(GaltezaUserFontSize.Value);
		}
		
		writer.Write(Convert.ToByte(String.IsNullOrEmpty(AdminConnectionString)));
		if (!String.IsNullOrEmpty(AdminConnectionString)) {
		    writer.Write(AdminConnectionString);
		}

		writer.Write(Convert.ToByte(String.IsNullOrEmpty(UserConnectionString)));
		if (!String.IsNullOrEmpty(UserConnectionString)) {
		    writer.Write(UserConnectionString);
		}
		
		writer.Write(Convert.ToByte(String.IsNullOrEmpty(PdfFileName)));
		if (!String.IsNullOrEmpty(PdfFileName)) {
		    writer.Write(PdfFileName);
		}

		writer.Write(Convert.ToByte(String.IsNullOrEmpty(PdfPassword)));
		if (!String.IsNullOrEmpty(PdfPassword)) {
		    writer.Write(PdfPassword);
		}
		
		writer.Write(Convert.ToByte(ReportId == null));
		if (ReportId.HasValue) {
		    writer.Write(ReportId.Value);
		}
		
		writer.Write(Convert.ToByte(PrintOnly == null));
		if (PrintOnly.HasValue) {
		    writer.Write(PrintOnly.Value);
		}

		writer.Write(Convert.ToByte(String.IsNullOrEmpty(PassedParameters)));
		if (!String.IsNullOrEmpty(PassedParameters)) {
		    writer.Write(PassedParameters);
		}
		
		writer.Write(Convert.ToByte(ImmediatelyRunReport == null));
		if (ImmediatelyRunReport.HasValue) {
		    writer.Write(ImmediatelyRunReport.Value);
		}
		
		writer.Write(Convert.ToByte(UseSpecialPrint == null));
		if (UseSpecialPrint.HasValue) {
		    writer.Write(UseSpecialPrint.Value);
		}
		
		writer.Write(Convert.ToByte(PrintInColor == null));
		if (PrintInColor.HasValue) {
		    writer.Write(PrintInColor.Value);
		}
		
		writer.Write(Convert.ToByte(ShowGroupTree == null));
		if (ShowGroupTree.HasValue) {
		    writer.Write(ShowGroupTree.Value);
		}
		
		writer.Write(Convert.ToByte(AcctLevel == null));
		if (AcctLevel.HasValue) {
		    writer.Write(AcctLevel.Value);
		}
	    }

	    stream.Position = 0;
	    // GetBuffer returns the whole internal array, which can be longer than the data, so the
	    // written length limits the hex output to the real bytes, two uppercase hex digits per
	    // byte.
	    return Convert.ToHexString(stream.GetBuffer(), 0, (int)stream.Length);
	}
	catch {
	    return null;
	}
    }

    /// <summary>
    /// Returns false for null or empty input, text that is not valid hex, or data that ends before
    /// all seventeen fields are read. Fields assigned before such a failure keep their new values,
    /// and any bytes after the last field are ignored.
    /// </summary>
    public bool FromByteString(string? inputString)
    {
	if (String.IsNullOrEmpty(inputString)) {
	    return false;
	}
	
	try {
	    byte[] bytesRead = Convert.FromHexString(inputString);
	    using var stream = new MemoryStream();
	    stream.Write(bytesRead, 0, bytesRead.Length);
	    stream.Position = 0;
	    using var reader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: false);
	    // Only a flag of exactly 1 means null; any other flag byte makes the reader expect a
	    // value.
	    DatabaseName = reader.ReadByte() == 1 ? null : reader.ReadString();
	    UserId = reader.ReadByte() == 1 ? null : reader.ReadString();
	    GaltezaUserCurrentTheme = reader.ReadByte() == 1 ? null : reader.ReadString();
	    GaltezaUserCurrentAccentColor = reader.ReadByte() == 1 ? null : reader.ReadString();
	    GaltezaUserFontSize = reader.ReadByte() == 1 ? null : reader.ReadDouble();
	    AdminConnectionString = reader.ReadByte() == 1 ? null : reader.ReadString();
	    UserConnectionString = reader.ReadByte() == 1 ? null : reader.ReadString();
	    PdfFileName = reader.ReadByte() == 1 ? null : reader.ReadString();
	    PdfPassword = reader.ReadByte() == 1 ? null : reader.ReadString();
	    ReportId = reader.ReadByte() == 1 ? null : reader.ReadInt32();
	    PrintOnly = reader.ReadByte() == 1 ? null : reader.ReadBoolean();
	    PassedParameters = reader.ReadByte() == 1 ? null : reader.ReadString();
	    ImmediatelyRunReport = reader.ReadByte() == 1 ? null : reader.ReadBoolean();
	    UseSpecialPrint = reader.ReadByte() == 1 ? null : reader.ReadBoolean();
	    PrintInColor = reader.ReadByte() == 1 ? null : reader.ReadBoolean();
	    ShowGroupTree = reader.ReadByte() == 1 ? null : reader.ReadBoolean();
	    AcctLevel = reader.ReadByte() == 1 ? null : reader.ReadInt32();
	}
	catch {
	    return false;
	}

	return true;
    }

    /// <summary>
    /// Round-trips a sample instance through ToByteString and FromByteString. AcctLevel and
    /// PassedParameters are left null, so only a flag byte is written for each of them.
    /// </summary>
    public static void Test()
    {
	var inputParams = new CommandLineParameters {
	    DatabaseName = "DemoDB",
	    UserId = "101",
	    GaltezaUserCurrentTheme = "Material Dark",
	    GaltezaUserCurrentAccentColor = "#00FFFFFF",
	    GaltezaUserFontSize = 16D,
	    AdminConnectionString = "connectionstring1",
	    UserConnectionString = @"connnectionstring/2e42",
	    PdfFileName = @"C:\Users\SampleUser\Desktop\2_05112023_00542.PDF",
	    PdfPassword = "testpassword",
	    ReportId = 57,
	    PrintOnly = true,
	    PassedParameters = null,
	    ImmediatelyRunReport = true,
	    UseSpecialPrint = true,
	    PrintInColor = false,
	    ShowGroupTree = false
	};
	
	string? outputString = inputParams.ToByteString();

	var outputParams = new CommandLineParameters();
	
	outputParams.FromByteString(outputString);
    }
}
