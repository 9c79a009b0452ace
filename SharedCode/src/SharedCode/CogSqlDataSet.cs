/*
 * Buffers result rows as serialized object arrays in one MemoryStream, together with status flags
 * for transport. Add appends a row at the stream's current Position and counts it, and Read takes
 * the next row from that same Position. Because both share Position, rows are read back from the
 * start only after Position is reset to 0, as DeSerialize does.
 */
using System.IO;

namespace SharedCode;

public class CogSqlDataSet {

	private readonly CsonSerializer _ser;
	public bool Error { get; set; }
	public string ErrorMsg { get; set; } = string.Empty;
	public MemoryStream Data;
	public int RowCount { get; set; }
	public bool Finished { get; set; }
	private int Readpos { get; set; }
	public CogSqlDataSet() {
		Data = new MemoryStream(15) { Position = 0 };
		_ser = new CsonSerializer();
		RowCount = 0;
		Readpos = 0;
		Finished = false;
	}


	/// <summary>
	/// Returns null once Position reaches the end of Data, so a caller can loop until it gets null.
	/// </summary>
	public virtual object[] Read() {
		if (Data.Position >= Data.Length) {
			return null;
		}
		return (object[])_ser.ReadObject(ref Data);
	}

	/// <summary>
	/// DBNull cells are replaced by null in the caller's own array, which is why it is passed by
	/// ref. A null row is still written and counted.
	/// </summary>
	public virtual void Add(ref object[] data) {
		for (var y = 0; data != null && y < data.Length; y++) {
			if (data[y] == System.DBNull.Value) {
				data[y] = null;
			}
		}
		_ser.WriteObject(data, ref Data);
		RowCount++;
	}

	public void Serialize(CsonSerializer cs, ref MemoryStream ms) {
		cs.WriteObject(Error, ref ms);
		cs.WriteObject(ErrorMsg, ref ms);
		cs.WriteObject(RowCount, ref ms);
		cs.WriteObject(Finished, ref ms);
		Data.Position = 0;
		cs.WriteObject(Data, ref ms);
	}

	public void DeSerialize(CsonSerializer cs, ref MemoryStream ms) {
		Readpos = 0;
		Error = (bool)(cs.ReadObject(ref ms) ?? false);
		ErrorMsg = (string)(cs.ReadObject(ref ms) ?? string.Empty);
		RowCount = (int)(cs.ReadObject(ref ms) ?? 0);
		Finished = (bool)(cs.ReadObject(ref ms) ?? false);
		// A missing buffer becomes an empty stream. Position is set to 0 so that Read starts at
		// the first row.
		Data = (MemoryStream)(cs.ReadObject(ref ms) ?? new MemoryStream());
		Data.Position = 0;
	}

}
