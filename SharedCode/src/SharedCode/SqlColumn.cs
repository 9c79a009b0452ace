using System.IO;

namespace SharedCode;

/// <summary>
/// One column of a result set as the reader reports it (DataType is the .NET type name, e.g. "Int32").
/// </summary>
public class SqlColumn {
	public string Name { get; set; } = string.Empty;
	public string DataType { get; set; } = string.Empty;
	public int Ordinal { get; set; }
	public int DataSize { get; set; }
	public bool AllowNulls { get; set; }

	public void Serialize(CsonSerializer ser, ref MemoryStream ms) {
		ser.WriteObject(Name, ref ms);
		ser.WriteObject(DataType, ref ms);
		ser.WriteObject(Ordinal, ref ms);
		ser.WriteObject(DataSize, ref ms);
		ser.WriteObject(AllowNulls, ref ms);
	}

	public void DeSerialize(CsonSerializer ser, ref MemoryStream ms) {
		Name = (string)ser.ReadObject(ref ms) ?? string.Empty;
		DataType = (string)ser.ReadObject(ref ms) ?? string.Empty;
		Ordinal = (int)(ser.ReadObject(ref ms) ?? 0);
		DataSize = (int)(ser.ReadObject(ref ms) ?? 0);
		AllowNulls = (bool)(ser.ReadObject(ref ms) ?? false);
	}

	public override string ToString() => $"{Name} ({DataType})";
}
