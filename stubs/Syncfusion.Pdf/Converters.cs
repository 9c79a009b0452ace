// Stand-ins for Syncfusion.PdfToImageConverter.PdfToImageConverter and
// Syncfusion.OCRProcessor.OCRProcessor. No PDF renderer or OCR engine is rebuilt: the converter
// gives a blank (white) PNG of the page's size, so a preview shows the page's shape; the OCR
// processor leaves the document as it is and returns no text.
using System.IO.Compression;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.PdfToImageConverter
{
    public class PdfToImageConverter : IDisposable
    {
        private PdfLoadedDocument _document;

        public void Load(Stream stream) => _document = new PdfLoadedDocument(stream);

        /// <summary>A PNG stream of page pageIndex: white, at the page's size in points.</summary>
        public Stream Convert(int pageIndex, bool keepTransparency, bool isSkipAnnotations)
        {
            var size = _document == null || pageIndex < 0 || pageIndex >= _document.Pages.Count
                ? new System.Drawing.SizeF(612, 792)
                : _document.Pages[pageIndex].Size;
            return BlankPng.Create(Math.Max(1, (int)size.Width), Math.Max(1, (int)size.Height));
        }

        public void Dispose()
        {
            _document?.Close(true);
            _document = null;
        }
    }

    /// <summary>Writes a white RGB PNG.</summary>
    internal static class BlankPng
    {
        private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static Stream Create(int width, int height)
        {
            var output = new MemoryStream();
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 2; // RGB
            Chunk(output, "IHDR", header);
            using (var raw = new MemoryStream())
            {
                using (var zlib = new ZLibStream(raw, CompressionLevel.Fastest, leaveOpen: true))
                {
                    var row = new byte[1 + width * 3];
                    Array.Fill(row, (byte)255);
                    row[0] = 0; // no filter
                    for (var y = 0; y < height; y++)
                        zlib.Write(row);
                }
                Chunk(output, "IDAT", raw.ToArray());
            }
            Chunk(output, "IEND", Array.Empty<byte>());
            output.Position = 0;
            return output;
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void Chunk(Stream output, string type, byte[] data)
        {
            var length = new byte[4];
            WriteInt(length, 0, data.Length);
            output.Write(length);
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes);
            output.Write(data);
            var crc = 0xFFFFFFFFu;
            foreach (var b in typeBytes.Concat(data))
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)(crc ^ 0xFFFFFFFFu));
            output.Write(crcBytes);
        }
    }
}

namespace Syncfusion.OCRProcessor
{
    public class OCRSettings
    {
        public string Language { get; set; } = "eng";
    }

    public class OCRProcessor : IDisposable
    {
        public OCRProcessor(string tesseractBinariesPath)
        {
        }

        public OCRSettings Settings { get; set; } = new();

        /// <summary>No OCR engine is present: the document is left as it is and no text is found.</summary>
        public string PerformOCR(PdfLoadedDocument document, int startPageIndex, int endPageIndex, string tessDataPath) => string.Empty;

        public void Dispose()
        {
        }
    }
}
