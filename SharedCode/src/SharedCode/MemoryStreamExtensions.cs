using System;
using System.IO;

namespace SharedCode;

public static class MemoryStreamExtensions {
	/// <summary>
	/// Gives back the part of the stream's buffer beyond its length. Streams made over a
	/// fixed byte array can't change their capacity and are left as they are.
	/// </summary>
	public static void ReleaseUnused(this MemoryStream ms) {
		if (ms == null || !ms.CanWrite || ms.Capacity <= ms.Length) {
			return;
		}
		try {
			var pos = ms.Position;
			ms.Capacity = (int)ms.Length;
			ms.Position = Math.Min(pos, ms.Length);
		}
		catch (NotSupportedException) {
		}
		catch (UnauthorizedAccessException) {
		}
	}
}
