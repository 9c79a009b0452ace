/*
 * Writes and reads values as one tag byte followed by the value's data. Callers can put a sequence
 * of values into one MemoryStream and read them back in the same order. WriteObject wraps the
 * stream in a BinaryWriter that leaves it open, so each write appends at the stream's position.
 * ReadObject reads one value from the current position, recursing through object arrays. The
 * stream holds no field names or counts, so reader and writer must agree on order and types, as
 * SqlColumn's Serialize and DeSerialize do.
 */
using System;
using System.IO;
using System.Text;

namespace SharedCode;

/// <summary>
/// Compact binary serializer used for everything that goes over the Cog portal wire
/// (CogPortalCall, CogSqlResults, CogSqlDataSet and the row arrays inside them).
/// Every value is one type tag byte followed by its data, written at the stream's position.
/// Enums are written as their underlying value; DBNull is written as null.
/// </summary>
public class CsonSerializer {
	/// <summary>
	/// These numbers are the bytes in the stream; changing one makes data written with the old
	/// number read as another type or fail.
	/// </summary>
	private enum Tag : byte {
		Null = 0,
		False = 1,
		True = 2,
		Byte = 3,
		SByte = 4,
		Int16 = 5,
		UInt16 = 6,
		Int32 = 7,
		UInt32 = 8,
		Int64 = 9,
		UInt64 = 10,
		Single = 11,
		Double = 12,
		Decimal = 13,
		DateTime = 14,
		Guid = 15,
		String = 16,
		Bytes = 17,
		Objects = 18,
		Stream = 19,
		Char = 20,
		TimeSpan = 21,
		DateTimeOffset = 22
	}

	public void WriteObject(object o, ref MemoryStream ms) {
		var w = new BinaryWriter(ms, Encoding.UTF8, true);
		Write(w, o);
		w.Flush();
	}

	public object ReadObject(ref MemoryStream ms) {
		// A null or exhausted stream gives null, the same result as a written null, so reading
		// past the last value gives null instead of an exception.
		if (ms == null || ms.Position >= ms.Length) {
			return null;
		}
		// leaveOpen keeps the stream usable for the next ReadObject call after this reader is
		// disposed.
		using var r = new BinaryReader(ms, Encoding.UTF8, true);
		return Read(r);
	}

	private static void Write(BinaryWriter w, object o) {
		// An enum is written as its underlying integer, so it reads back as a number: a byte-based
		// enum value 3 comes back as byte 3.
		if (o is Enum e) {
			o = Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()));
		}
		switch (o) {
			case null:
			case DBNull:
				w.Write((byte)Tag.Null);
				break;
			case bool b:
				w.Write((byte)(b ? Tag.True : Tag.False));
				break;
			case byte v:
				w.Write((byte)Tag.Byte);
				w.Write(v);
				break;
			case sbyte v:
				w.Write((byte)Tag.SByte);
				w.Write(v);
				break;
			case short v:
				w.Write((byte)Tag.Int16);
				w.Write(v);
				break;
			case ushort v:
				w.Write((byte)Tag.UInt16);
				w.Write(v);
				break;
			case int v:
				w.Write((byte)Tag.Int32);
				w.Write(v);
				break;
			case uint v:
				w.Write((byte)Tag.UInt32);
				w.Write(v);
				break;
			case long v:
				w.Write((byte)Tag.Int64);
				w.Write(v);
				break;
			case ulong v:
				w.Write((byte)Tag.UInt64);
				w.Write(v);
				break;
			case float v:
				w.Write((byte)Tag.Single);
				w.Write(v);
				break;
			case double v:
				w.Write((byte)Tag.Double);
				w.Write(v);
				break;
			case decimal v:
				w.Write((byte)Tag.Decimal);
				w.Write(v);
				break;
			case DateTime v:
				w.Write((byte)Tag.DateTime);
				// ToBinary packs the ticks together with the DateTimeKind, which FromBinary
				// restores.
				w.Write(v.ToBinary());
				break;
			case DateTimeOffset v:
				w.Write((byte)Tag.DateTimeOffset);
				w.Write(v.Ticks);
				// The offset is kept in whole minutes as a short; Read rebuilds the value from the
				// same local-clock ticks and that offset.
				w.Write((short)v.Offset.TotalMinutes);
				break;
			case TimeSpan v:
				w.Write((byte)Tag.TimeSpan);
				w.Write(v.Ticks);
				break;
			case Guid v:
				w.Write((byte)Tag.Guid);
				w.Write(v.ToByteArray());
				break;
			case char v:
				w.Write((byte)Tag.Char);
				w.Write((ushort)v);
				break;
			case string v:
				w.Write((byte)Tag.String);
				// BinaryWriter puts a 7-bit encoded length before the UTF-8 bytes, and ReadString
				// reads that length.
				w.Write(v);
				break;
			case byte[] v:
				w.Write((byte)Tag.Bytes);
				// The length goes first so Read takes exactly that many bytes.
				w.Write(v.Length);
				w.Write(v);
				break;
			case object[] v:
				w.Write((byte)Tag.Objects);
				w.Write(v.Length);
				foreach (var item in v) {
					Write(w, item);
				}
				break;
			case MemoryStream v:
				w.Write((byte)Tag.Stream);
				w.Write((int)v.Length);
				// TryGetBuffer avoids a copy; in both branches the first Length bytes are written,
				// whatever the stream's position.
				if (v.TryGetBuffer(out var seg)) {
					w.Write(seg.Array!, seg.Offset, (int)v.Length);
				}
				else {
					w.Write(v.ToArray());
				}
				break;
			default:
				throw new NotSupportedException($"CsonSerializer can't write a {o.GetType().Name}.");
		}
	}

	private static object Read(BinaryReader r) {
		// A byte that matches no tag falls to the default case and throws.
		var tag = (Tag)r.ReadByte();
		switch (tag) {
			case Tag.Null:
				return null;
			case Tag.False:
				return false;
			case Tag.True:
				return true;
			case Tag.Byte:
				return r.ReadByte();
			case Tag.SByte:
				return r.ReadSByte();
			case Tag.Int16:
				return r.ReadInt16();
			case Tag.UInt16:
				return r.ReadUInt16();
			case Tag.Int32:
				return r.ReadInt32();
			case Tag.UInt32:
				return r.ReadUInt32();
			case Tag.Int64:
				return r.ReadInt64();
			case Tag.UInt64:
				return r.ReadUInt64();
			case Tag.Single:
				return r.ReadSingle();
			case Tag.Double:
				return r.ReadDouble();
			case Tag.Decimal:
				return r.ReadDecimal();
			case Tag.DateTime:
				return DateTime.FromBinary(r.ReadInt64());
			case Tag.DateTimeOffset: {
				var ticks = r.ReadInt64();
				return new DateTimeOffset(ticks, TimeSpan.FromMinutes(r.ReadInt16()));
			}
			case Tag.TimeSpan:
				return new TimeSpan(r.ReadInt64());
			case Tag.Guid:
				return new Guid(r.ReadBytes(16));
			case Tag.Char:
				return (char)r.ReadUInt16();
			case Tag.String:
				return r.ReadString();
			case Tag.Bytes:
				return r.ReadBytes(r.ReadInt32());
			case Tag.Objects: {
				// Elements are read recursively, so nested arrays come back as nested object[].
				var a = new object[r.ReadInt32()];
				for (var i = 0; i < a.Length; i++) {
					a[i] = Read(r);
				}
				return a;
			}
			case Tag.Stream: {
				var len = r.ReadInt32();
				var s = new MemoryStream(Math.Max(len, 0));
				s.Write(r.ReadBytes(len), 0, len);
				// Position is reset to 0 so the caller reads the copied stream from its start.
				s.Position = 0;
				return s;
			}
			default:
				throw new InvalidDataException($"CsonSerializer: unknown type tag {(byte)tag}.");
		}
	}
}
