/*
 * Masks data by XOR with entries picked at random from the EncPrimes table, and stores the picked
 * table indexes as a header so decryption can rebuild the same mask. The eight-index methods XOR
 * each full 8-byte block with a 64-bit mask built from eight entries. They XOR the leftover tail
 * bytes with the single entry at the third index. The string helpers use one index for every byte
 * and wrap the result in Base64. Decrypt methods must be paired with their matching encrypt
 * methods, because the header is 8 bytes in one scheme and 1 byte in the other.
 */
using System;
using System.IO;
using System.Text;

namespace SharedCode;

public static class Crypto {
	/// <summary>
	/// The table has 44 entries, and every header byte is used as an index into it. A header byte
	/// of 44 or more therefore makes decryption throw IndexOutOfRangeException.
	/// </summary>
	private static readonly byte[] EncPrimes =
     { 31,  37  , 41, 43, 47, 53, 59, 61, 67, 71,
		73, 79, 83, 89, 97, 101, 103, 107, 109, 113,
		127, 131, 137, 139, 149, 151, 157, 163, 167, 173,
		179, 181, 191, 193, 197, 199, 211, 223, 227, 229,
		233, 239, 241, 251 };



	/// <summary>
	/// Writes one header byte holding the index, then each input byte XORed with that one table
	/// entry, for Length + 1 bytes in all.
	/// </summary>
	public static MemoryStream EncryptMemoryStreamOld(MemoryStream inputStream) {
		var rand = new Random((int)DateTime.Now.Ticks);
		var encIndex = rand.Next(0, EncPrimes.Length - 1);
		var outputStream = new MemoryStream((int)inputStream.Length + 1);
		inputStream.Position = 0;
		outputStream.Position = 0;
		outputStream.WriteByte((byte)encIndex);

		for (var i = 0; i < inputStream.Length; i++) {
			var b = (byte)inputStream.ReadByte();

			b = (byte)(b^ EncPrimes[encIndex]);

			outputStream.WriteByte(b);

		}
		outputStream.Flush();
		inputStream.Position = 0;
		outputStream.Position = 0;
		return outputStream;
	}

	/// <summary>
	/// The output is the 8 index bytes followed by the masked data, so it is always the input
	/// length plus 8. DecryptMemoryStream reverses it.
	/// </summary>
	public static MemoryStream EncryptMemoryStream(MemoryStream inputStream) {
		byte[] encIndex = BitConverter.GetBytes(0ul);
		byte[] MaskByte = BitConverter.GetBytes(0ul);
		var rand = new Random((int)DateTime.Now.Ticks);
		for (var j = 0; j < 8; j++) {
			encIndex[j] = (byte)rand.Next(0, EncPrimes.Length - 1);
			MaskByte[j] = EncPrimes[encIndex[j]];
		}
		// The tail entry's index is copied out now because the loop below reuses encIndex as a
		// read buffer and overwrites it.
		var defIndex = encIndex[2];

		var outputStream = new MemoryStream((int)inputStream.Length + 8);
		inputStream.Position = 0;
		outputStream.Position = 0;
		outputStream.Write(encIndex, 0, 8);

		// ToUInt64 and GetBytes use the same byte order, so each data byte is XORed with the mask
		// byte at the same offset. Example: 19 input bytes give two masked blocks plus 3 tail
		// bytes, for 27 output bytes.
		var Mask = BitConverter.ToUInt64(MaskByte, 0);
		for (var i = 0; i < inputStream.Length / 8; i++) {
			inputStream.Read(encIndex, 0, 8);
			var a = BitConverter.ToUInt64(encIndex, 0);
			a ^= Mask;
			outputStream.Write(BitConverter.GetBytes(a), 0, 8);
		}
		for (var i = 0; i < inputStream.Length % 8; i++) {
			var b = (byte)inputStream.ReadByte();
			b ^= EncPrimes[defIndex];
			outputStream.WriteByte(b);
		}

		outputStream.Flush();
		inputStream.Position = 0;
		outputStream.Position = 0;
		outputStream.ReleaseUnused();
		return outputStream;
	}

	/// <summary>
	/// Array form of EncryptMemoryStream with the same layout. Only the first inputSize + 8 bytes
	/// of the pooled buffer hold output, and the caller must track that length because only the
	/// array is returned.
	/// </summary>
	public static byte[] EncryptMemoryArray(byte[] inputArray, int inputSize) {
		byte[] encIndex = BitConverter.GetBytes(0ul);
		byte[] MaskByte = BitConverter.GetBytes(0ul);
		var rand = new Random((int)DateTime.Now.Ticks);
		for (var j = 0; j < 8; j++) {
			encIndex[j] = (byte)rand.Next(0, EncPrimes.Length - 1);
			MaskByte[j] = EncPrimes[encIndex[j]];
		}
		var defIndex = encIndex[2];

		var outputArray= Helpers.ByteDatabuf.TakeBuffer(inputSize + 8);
		var os = 0;
		var ins=0;
		for (var zz = 0; zz < encIndex.Length; zz++) {
			outputArray[os] = encIndex[zz];
			os++;
		}

		var Mask = BitConverter.ToUInt64(MaskByte, 0);
		for (var i = 0; i < inputSize / 8; i++) {
			for (var zz = 0; zz < 8; zz++) {
				encIndex[zz] = inputArray[ins];
				ins++;
			}
			var a = BitConverter.ToUInt64(encIndex, 0);
			a ^= Mask;
			var u = BitConverter.GetBytes(a);
			for (var zz = 0; zz < u.Length; zz++) {
				outputArray[os] = (byte)u[zz];
				os++;
			}
		}
		for (var i = 0; i < inputSize % 8; i++) {
			var b = inputArray[ins];
			b ^= EncPrimes[defIndex];
			outputArray[os] = b;
			ins++;
			os++;
		}
		return outputArray;
	}

	/// <summary>
	/// Reads the 8 index bytes, rebuilds the same mask and XORs again, since XOR with the same mask
	/// restores the input. Input shorter than 8 bytes makes outlen negative, and the MemoryStream
	/// constructor then throws.
	/// </summary>
	public static MemoryStream DecryptMemoryStream(MemoryStream inputStream) {
		inputStream.Position = 0;
		var outlen = (int)inputStream.Length - 8;
		byte[] encIndex = BitConverter.GetBytes(0ul);
		byte[] maskByte = BitConverter.GetBytes(0ul);

		for (var i = 0; i < 8; i++) {
			encIndex[i] = (byte)inputStream.ReadByte();
			maskByte[i] = EncPrimes[encIndex[i]];
		}
		var defIndex = encIndex[2];

		var outputStream = new MemoryStream(outlen) { Position = 0 };
		var mask = BitConverter.ToUInt64(maskByte, 0);

		for (var i = 0; i < outlen / 8; i++) {
			inputStream.Read(encIndex, 0, 8);
			var a = BitConverter.ToUInt64(encIndex, 0);
			a ^= mask;
			outputStream.Write(BitConverter.GetBytes(a), 0, 8);
		}
		for (var i = 0; i < outlen % 8; i++) {
			var b = (byte)inputStream.ReadByte();
			b ^= EncPrimes[defIndex];
			outputStream.WriteByte(b);
		}

		outputStream.Flush();
		inputStream.Position = 0;
		outputStream.Position = 0;
		outputStream.ReleaseUnused();
		return outputStream;
	}

	/// <summary>
	/// Decrypts in place, writing the plain bytes from index 0 over the header. This works because
	/// each write position stays 8 bytes behind the read position. The same array is returned, and
	/// its first inputSize - 8 bytes hold the data.
	/// </summary>
	public static byte[] DecryptMemoryArray(byte[] inputArray, int inputSize) {
		var outSize = inputSize -8;
		byte[] encIndex = BitConverter.GetBytes(0ul);
		byte[] maskByte = BitConverter.GetBytes(0ul);

		var ins = 0;
		var outs = 0;

		for (var i = 0; i < 8; i++) {
			encIndex[i] = (byte)inputArray[ins];
			maskByte[i] = EncPrimes[encIndex[i]];
			ins++;
		}
		var defIndex = encIndex[2];

		var mask = BitConverter.ToUInt64(maskByte, 0);

		for (var i = 0; i < outSize / 8; i++) {
			for (var zz = 0; zz < 8; zz++) {
				encIndex[zz] = inputArray[ins];
				ins++;
			}
			var a = BitConverter.ToUInt64(encIndex, 0);
			a ^= mask;
			var t = BitConverter.GetBytes(a);
			for (var zz = 0; zz < t.Length; zz++) {
				inputArray[outs] = (byte)t[zz];
				outs++;
			}
		}
		for (var i = 0; i < outSize % 8; i++) {
			var b = inputArray[ins];
			b ^= EncPrimes[defIndex];
			inputArray[outs] = b;
			ins++;
			outs++;
		}
		//Now make sure the last 8 bytes not still there.
		for (var zz = 0; zz < 8; zz++) {
			inputArray[outs+zz] = 0;
		}


		return inputArray;
	}

	/// <summary>
	/// Stores one random index as the first byte, then XORs every byte with that entry. The output
	/// is one byte longer than the input.
	/// </summary>
	private static byte[] EncryptBytes(byte[] inputStream) {
		var rand = new Random((int)DateTime.Now.Ticks);
		var encIndex = rand.Next(0, EncPrimes.Length);

		var outputStream = new byte[inputStream.Length + 1];
		outputStream[0] =(byte)encIndex;

		for (var i = 0; i < inputStream.Length; i++) {
			var b = inputStream[i];
			b ^= EncPrimes[encIndex];
			outputStream[i + 1] = b;

		}
		return outputStream;
	}

	/// <summary>
	/// Reverses EncryptBytes. An empty array makes the length -1 allocation throw.
	/// </summary>
	private static byte[] DecryptBytes(byte[] inputStream) {
		var outputStream = new byte[inputStream.Length - 1];
		var encIndex = inputStream[0];

		for (var i = 1; i < inputStream.Length; i++) {
			var b = inputStream[i];
			b ^= EncPrimes[encIndex];
			outputStream[i - 1] = b;
		}
		return outputStream;
	}

	/// <summary>
	/// A null or empty message throws. The result is Base64 of the one-byte-header form, which only
	/// DecryptString reverses.
	/// </summary>
	public static string EncryptString(string secretMessage) {
		if (string.IsNullOrEmpty(secretMessage)) {
			throw new ArgumentException("Secret Message Required!", nameof(secretMessage));
		}

		var plainText = Encoding.UTF8.GetBytes(secretMessage);
		var encrypt = EncryptBytes(plainText);
		return Convert.ToBase64String(encrypt);
	}

	/// <summary>
	/// Whitespace-only input is rejected as well, and text that is not valid Base64 makes Convert
	/// throw FormatException.
	/// </summary>
	public static string DecryptString(string encryptedMessage) {
		if (string.IsNullOrWhiteSpace(encryptedMessage)) {
			throw new ArgumentException("Encrypted Message Required!", nameof(encryptedMessage));
		}
		var encrypted = Convert.FromBase64String(encryptedMessage);
		var decrypt = DecryptBytes(encrypted);
		return Encoding.UTF8.GetString(decrypt);
	}
}
