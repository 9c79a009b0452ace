using System;
using System.Buffers;

namespace SharedCode;

public static class Helpers {
	/// <summary>
	/// Shared pool of byte buffers for packet work. A buffer taken may be longer than asked for.
	/// </summary>
	public static class ByteDatabuf {
		public static byte[] TakeBuffer(int size) => ArrayPool<byte>.Shared.Rent(Math.Max(size, 1));

		public static void ReturnBuffer(byte[] buffer) {
			if (buffer == null || buffer.Length == 0) {
				return;
			}
			try {
				ArrayPool<byte>.Shared.Return(buffer);
			}
			catch (ArgumentException) {
				// not from the pool: let the GC have it
			}
		}
	}

	/// <summary>
	/// Splits "host:port" (or the given separator) into its parts. Without a port the portal's
	/// default port 45000 is given.
	/// </summary>
	public static void SplitIPaddress(string ipAndPort, out string ip, out int port, char separator) {
		ip = string.Empty;
		port = 45000;
		if (string.IsNullOrWhiteSpace(ipAndPort)) {
			return;
		}
		var s = ipAndPort.Trim();
		var at = s.LastIndexOf(separator);
		if (at < 0) {
			ip = s;
			return;
		}
		ip = s[..at].Trim();
		if (int.TryParse(s[(at + 1)..].Trim(), out var p) && p > 0) {
			port = p;
		}
	}

	/// <summary>
	/// Upper-case hex digits of the bytes, two per byte; empty for null.
	/// </summary>
	public static string ByteArrayToHex(byte[] bytes) => bytes == null ? string.Empty : Convert.ToHexString(bytes);
}
