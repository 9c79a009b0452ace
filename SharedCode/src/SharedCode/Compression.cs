/*
 * Wraps GZip compression for MemoryStreams and byte arrays. The stream methods work in place: they
 * compress or decompress into a temporary stream, then truncate the caller's stream, copy the
 * result back and leave Position at 0. The array methods copy the result into a buffer taken from
 * Helpers.ByteDatabuf and requested 8 bytes longer than the data. Callers must therefore use the
 * returned length, not the array's length.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace SharedCode;

public static class Compression {

	/// <summary>
	/// Streams under 5000 bytes are left untouched and return false. False also means the
	/// compressed form came out larger, and in that case rawInput keeps its original bytes. True
	/// means rawInput now holds the GZip data.
	/// </summary>
	public static bool DeflateMemoryStream(ref MemoryStream rawInput) {
		if (rawInput.Length < 5000) {
			return false;
		}
		using (var compressedStream = new MemoryStream((int)rawInput.Length)) {
			compressedStream.Position = 0;

			// leaveOpen is true, so disposing the GZipStream at the end of this block writes the
			// final compressed bytes without closing compressedStream. Its Length is only complete
			// after this block.
			using (var zipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, true)) {
				rawInput.Position = 0;

				rawInput.ReleaseUnused();
				rawInput.CopyTo(zipStream);
				zipStream.Flush();
				rawInput.Flush();
			}
			compressedStream.ReleaseUnused();
			// Example: 6000 raw bytes that compress to 6100 stop here, and rawInput is rewound but
			// unchanged.
			if (compressedStream.Length > rawInput.Length) {
				rawInput.Position = 0;
				return false;
			}
			// SetLength shrinks rawInput to the compressed size before the copy overwrites it from
			// position 0, so no tail of the raw bytes remains.
			rawInput.SetLength(compressedStream.Length);
			rawInput.ReleaseUnused();
			rawInput.Position = 0;
			compressedStream.Position = 0;
			compressedStream.CopyTo(rawInput);

			compressedStream.Flush();
			rawInput.Flush();
		}
		rawInput.Position = 0;
		rawInput.ReleaseUnused();

		return true;
	}

	/// <summary>
	/// Follows the same steps as DeflateMemoryStream with async copies. The stream is a reference,
	/// so the in-place rewrite is visible to the caller without ref.
	/// </summary>
	public static async ValueTask<bool> DeflateMemoryStreamAsync(MemoryStream rawInput) {
		if (rawInput.Length < 5000) {
			return false;
		}
		using (var compressedStream = new MemoryStream((int)rawInput.Length)) {
			compressedStream.Position = 0;

			var zipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, true);
			try {
				rawInput.Position = 0;

				rawInput.ReleaseUnused();
				await rawInput.CopyToAsync(zipStream).ConfigureAwait(false);
				await zipStream.FlushAsync().ConfigureAwait(false);
				await rawInput.FlushAsync().ConfigureAwait(false);
			}
			finally {
				if (zipStream != null) {
					// DisposeAsync must finish before compressedStream.Length is read, because it
					// writes the last compressed bytes.
					await zipStream.DisposeAsync();
				}
			}
			compressedStream.ReleaseUnused();
			if (compressedStream.Length > rawInput.Length) {
				rawInput.Position = 0;
				return false;
			}
			rawInput.SetLength(compressedStream.Length);
			rawInput.ReleaseUnused();
			rawInput.Position = 0;
			compressedStream.Position = 0;
			await compressedStream.CopyToAsync(rawInput).ConfigureAwait(false);

			await compressedStream.FlushAsync().ConfigureAwait(false);
			await rawInput.FlushAsync().ConfigureAwait(false);
		}
		rawInput.Position = 0;
		rawInput.ReleaseUnused();

		return true;
	}

	/// <summary>
	/// Expects rawInput to hold a complete GZip stream from its start, and the decompressed bytes
	/// replace its contents. Every path that completes returns true. Malformed data surfaces as an
	/// exception from GZipStream, not as false.
	/// </summary>
	public static bool InflateMemoryStream(ref MemoryStream rawInput) {
		rawInput.Position = 0;
		rawInput.ReleaseUnused();

		using (var uncompressedStream = new MemoryStream((int)rawInput.Length)) {
			uncompressedStream.Position = 0;

			using (var zipStream = new GZipStream(rawInput, CompressionMode.Decompress, true)) {
				zipStream.CopyTo(uncompressedStream);
				zipStream.Flush();
			}
			uncompressedStream.Position = 0;
			rawInput.Position = 0;
			// Sets rawInput to exactly the decompressed size, growing or shrinking it, so the copy
			// below fills it with nothing left over.
			rawInput.SetLength(uncompressedStream.Length);
			rawInput.ReleaseUnused();
			uncompressedStream.ReleaseUnused();
			uncompressedStream.CopyTo(rawInput);

			uncompressedStream.Flush();
			rawInput.Flush();
		}
		rawInput.Position = 0;
		rawInput.ReleaseUnused();
		return true;
	}
	/// <summary>
	/// Returns the same rawInput instance it was given, with its contents replaced, paired with
	/// true.
	/// </summary>
	public static async ValueTask<(bool, MemoryStream)> InflateMemoryStreamAsync(MemoryStream rawInput) {

		rawInput.Position = 0;
		rawInput.ReleaseUnused();
		using (var uncompressedStream = new MemoryStream((int)rawInput.Length)) {
			uncompressedStream.Position = 0;
			var zipStream = new GZipStream(rawInput, CompressionMode.Decompress, true);
			try {
				await zipStream.CopyToAsync(uncompressedStream).ConfigureAwait(false);
				await zipStream.FlushAsync().ConfigureAwait(false);
			}
			finally {
				if (zipStream != null) {
					await zipStream.DisposeAsync();
				}
			}
			uncompressedStream.Position = 0;
			rawInput.Position = 0;
			rawInput.SetLength(uncompressedStream.Length);
			rawInput.ReleaseUnused();
			uncompressedStream.ReleaseUnused();
			
			await uncompressedStream.CopyToAsync(rawInput).ConfigureAwait(false);

			await uncompressedStream.FlushAsync().ConfigureAwait(false);
			await rawInput.FlushAsync().ConfigureAwait(false);
		}
		rawInput.Position = 0;
		rawInput.ReleaseUnused();
		return (true, rawInput);
	}

	/// <summary>
	/// Compresses the first inputArrayLength bytes. Item2 is the compressed byte count, and the
	/// pooled buffer may extend past it.
	/// </summary>
	public static Tuple<byte[], int> DeflateArray(byte[] rawInputArray, int inputArrayLength) {
		byte[] retArr;
		int ArrLen = 0;
		using (var outStream = new MemoryStream()) {
			using (var zipStream = new GZipStream(outStream, CompressionLevel.Optimal, true)) {
				zipStream.Write(rawInputArray, 0, inputArrayLength);
			}
			// The length is read only after the GZipStream has been disposed, because disposal
			// writes the trailing GZip data.
			ArrLen = (int)outStream.Length;
			retArr = Helpers.ByteDatabuf.TakeBuffer(ArrLen + 8);
			outStream.Position = 0;
			outStream.ReadExactly(retArr, 0, ArrLen);
		}
		return new Tuple<byte[], int>(retArr, ArrLen);
	}

	/// <summary>
	/// Reverses DeflateArray. The first inputArrayLength bytes must form a GZip stream, and Item2
	/// is the decompressed byte count.
	/// </summary>
	public static Tuple<byte[], int> InflateArray(byte[] rawInputArray, int inputArrayLength) {
		byte[] retArr;
		int ArrLen = 0;
		using (var outStream = new MemoryStream()) {
			using (var inStream = new MemoryStream(rawInputArray, 0, inputArrayLength)) {
				inStream.Position = 0;
				using (var zipStream = new GZipStream(inStream, CompressionMode.Decompress, true)) {
					outStream.Position = 0;
					zipStream.CopyTo(outStream);
				}
			}
			ArrLen = (int)outStream.Length;
			retArr = Helpers.ByteDatabuf.TakeBuffer(ArrLen + 8);
			outStream.Position = 0;
			outStream.ReadExactly(retArr, 0, ArrLen);
		}
		return new Tuple<byte[], int>(retArr, ArrLen);
	}
}
