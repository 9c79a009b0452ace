/*
 * Holds the outcome of a SQL call: a port number, error and row flags, a message, an untyped data
 * payload and a list of column descriptions. It moves these through a CsonSerializer. The schema
 * is written as a count followed by each SqlColumn's own serialization, and DeSerialize reads it
 * back in that order. The parameterless overloads create their own serializer, and Serialize()
 * returns a stream rewound to 0, ready to read.
 */
using System.Collections.Generic;
using System.IO;

namespace SharedCode;

public class CogSqlResults {
	public int ReadPort { get; set; }
	public bool Error { get; set; }
	public bool HasRows { get; set; }
	public string Message { get; set; } = string.Empty;
	public object Data { get; set; }
	public List<SqlColumn> Schema { get; set; }
	

	public CogSqlResults() {
		Schema = new List<SqlColumn>();
	}


	public void Serialize(CsonSerializer ser, ref MemoryStream ms) {
		ser.WriteObject(ReadPort, ref ms);
		ser.WriteObject(Error, ref ms);
		ser.WriteObject(HasRows, ref ms);
		ser.WriteObject(Message, ref ms);
		ser.WriteObject(Data, ref ms);

		ser.WriteObject(Schema.Count, ref ms);
		foreach (var s in Schema) {
			s.Serialize(ser, ref ms);
		}
	}

	public MemoryStream Serialize() {
		var ms = new MemoryStream();
		Serialize(new CsonSerializer(), ref ms);
		ms.Position = 0;
		return ms;
	}

	public void DeSerialize(ref MemoryStream ms) {
		DeSerialize(new CsonSerializer(), ref ms);
	}

	public void DeSerialize(CsonSerializer ser, ref MemoryStream ms) {
		// An empty stream resets every field to its default instead of reading. A zero-length
		// reply therefore yields an empty result with Error false.
		if (ms.Length == 0) {
			ReadPort = 0;
			Error = false;
			HasRows = false;
			Message = string.Empty;
			Data = null;
			Schema.Clear();
			return;

		}
		ReadPort = (int)(ser.ReadObject(ref ms) ?? 0);
		Error = (bool)(ser.ReadObject(ref ms) ?? false);
		HasRows = (bool)(ser.ReadObject(ref ms) ?? false);
		Message = (string)(ser.ReadObject(ref ms) ?? string.Empty);
		Data = ser.ReadObject(ref ms);

		// A null count reads as 0. Schema is cleared before refilling, so a reused instance does
		// not keep old columns.
		var count = (int)(ser.ReadObject(ref ms) ?? 0);
		Schema.Clear();
		for (var i = 0; i < count; i++) {
			var column = new SqlColumn();
			column.DeSerialize(ser, ref ms);
			Schema.Add(column);
		}
	}

}
