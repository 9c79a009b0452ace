/*
 * Checks that Crypto's string and stream helpers and Compression's deflate and inflate helpers
 * give back exactly what went in; the compression helpers take the stream by ref and tell by their
 * bool whether they changed it.
 */
using System.IO;
using System.Linq;
using System.Text;
using SharedCode;
using Xunit;

namespace Program.Tests.SharedCode;

public class CryptoCompressionTests
{
    [Fact]
    public void EncryptString_DecryptString_RoundTrip()
    {
        var secret = "Server=db;Password=pä$$;";
        var encrypted = Crypto.EncryptString(secret);
        Assert.NotEqual(secret, encrypted);
        Assert.Equal(secret, Crypto.DecryptString(encrypted));
    }

    [Fact]
    public void EncryptMemoryStream_DecryptMemoryStream_RoundTrip_WithTailBytes()
    {
        // 1003 bytes is 125 eights plus 3, so the data ends in a part-filled group of 8.
        var data = Enumerable.Range(0, 1003).Select(i => (byte)(i * 7)).ToArray();
        using var encrypted = Crypto.EncryptMemoryStream(new MemoryStream(data));
        // 1003 bytes in gives 1011 out: exactly 8 bytes longer.
        Assert.Equal(data.Length + 8, encrypted.Length);
        using var decrypted = Crypto.DecryptMemoryStream(encrypted);
        Assert.Equal(data, decrypted.ToArray());
    }

    [Fact]
    public void DeflateMemoryStream_InflateMemoryStream_RoundTrip()
    {
        // 400 copies of one statement compress well, so the deflated stream must be shorter.
        var text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("SELECT * FROM GLAccts; ", 400)));
        var ms = new MemoryStream();
        ms.Write(text);
        Assert.True(Compression.DeflateMemoryStream(ref ms));
        Assert.True(ms.Length < text.Length);
        Assert.True(Compression.InflateMemoryStream(ref ms));
        Assert.Equal(text, ms.ToArray());
    }

    [Fact]
    public void DeflateMemoryStream_LeavesSmallStreamsAlone()
    {
        // 100 bytes come back untouched with false; the size limit itself isn't checked here.
        var ms = new MemoryStream(new byte[100]);
        Assert.False(Compression.DeflateMemoryStream(ref ms));
        Assert.Equal(100, ms.Length);
    }
}
