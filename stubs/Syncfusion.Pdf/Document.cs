// Part of the stand-in for Syncfusion.Pdf: documents, pages, page settings, templates, merging and
// saving, handed on to PDFsharp. A page's PdfGraphics draws in the page's client area (inside the
// margins, below a top template); templates are drawn on every page when the document is saved.
// Pages are copied between documents through a saved copy opened for import, as PDFsharp asks.
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using Syncfusion.Pdf.Xmp;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf
{
    /// <summary>
    /// Imitates part of the Syncfusion PDF document model on top of PDFsharp, so its code shows
    /// nothing about how the real library works. A PdfDocument wraps a PDFsharp document, and each
    /// page wraps a PDFsharp page together with its own clone of the document's page settings.
    /// Saving runs PrepareForSave first: it ends drawing on every page, replays the templates once,
    /// flattens or collects form fields, and copies XMP values into the document information. Then
    /// it writes the bytes, reopens them and rewraps the pages, keeping each old page's settings by
    /// index. Merging and importing copy pages from a source that is saved and reopened in import
    /// mode.
    /// </summary>
    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }

    public enum PdfConformanceLevel
    {
        None,
        Pdf_A1A,
    }

    /// <summary>Page sizes in points.</summary>
    public static class PdfPageSize
    {
        public static readonly SizeF Letter = new(612, 792);
        public static readonly SizeF Legal = new(612, 1008);
        public static readonly SizeF A4 = new(595, 842);
        public static readonly SizeF Ledger = new(1224, 792);
    }

    public class PdfMargins
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        /// <summary>Sets all four margins.</summary>
        public float All
        {
            set => Left = Top = Right = Bottom = value;
        }
    }

    public class PdfPageSettings
    {
        private SizeF _size = PdfPageSize.Letter;

        public PdfMargins Margins { get; set; } = new() { All = 40 };

        public PdfPageOrientation Orientation { get; set; }

        /// <summary>The page size; a landscape page swaps width and height.</summary>
        public SizeF Size
        {
            get => Orientation == PdfPageOrientation.Landscape && _size.Height > _size.Width ? new SizeF(_size.Height, _size.Width) : _size;
            set => _size = value;
        }

        public float Width => Size.Width;
        public float Height => Size.Height;

        public void SetMargins(float all) => Margins.All = all;

        public void SetMargins(float leftRight, float topBottom)
        {
            Margins.Left = Margins.Right = leftRight;
            Margins.Top = Margins.Bottom = topBottom;
        }

        public void SetMargins(float left, float top, float right, float bottom)
        {
            Margins.Left = left;
            Margins.Top = top;
            Margins.Right = right;
            Margins.Bottom = bottom;
        }

        internal PdfPageSettings Clone() => new()
        {
            _size = _size,
            Orientation = Orientation,
            Margins = new PdfMargins { Left = Margins.Left, Top = Margins.Top, Right = Margins.Right, Bottom = Margins.Bottom }
        };
    }

    /// <summary>The section a page belongs to, with the page's own settings.</summary>
    public class PdfSection
    {
        private readonly PdfPageBase _page;

        internal PdfSection(PdfPageBase page, PdfPageSettings settings)
        {
            _page = page;
            PageSettings = new SectionPageSettings(this, settings);
        }

        public SectionPageSettings PageSettings { get; }

        internal void Apply(PdfPageSettings settings) => _page.ApplySettings(settings);

        /// <summary>Settings that resize the page when changed.</summary>
        public class SectionPageSettings
        {
            private readonly PdfSection _section;
            private readonly PdfPageSettings _settings;

            internal SectionPageSettings(PdfSection section, PdfPageSettings settings)
            {
                _section = section;
                _settings = settings;
            }

            public SizeF Size
            {
                get => _settings.Size;
                set
                {
                    _settings.Size = value;
                    _section.Apply(_settings);
                }
            }

            public PdfPageOrientation Orientation
            {
                get => _settings.Orientation;
                set
                {
                    _settings.Orientation = value;
                    _section.Apply(_settings);
                }
            }

            public PdfMargins Margins => _settings.Margins;

            public void SetMargins(float all)
            {
                _settings.SetMargins(all);
                _section.Apply(_settings);
            }
        }
    }

    public abstract class PdfPageBase
    {
        private XGraphics _xgraphics;
        private PdfGraphics _graphics;
        private PdfSection _section;

        internal PdfPageBase(SharpPage page, PdfDocumentBase document, PdfPageSettings settings)
        {
            Page = page;
            Document = document;
            Settings = settings;
        }

        internal SharpPage Page { get; }
        internal PdfDocumentBase Document { get; }
        internal PdfPageSettings Settings { get; private set; }

        /// <summary>Offset of the drawing origin from the page's top-left corner.</summary>
        internal virtual PointF Origin => PointF.Empty;

        public SizeF Size => new((float)Page.Width.Point, (float)Page.Height.Point);

        public PdfSection Section => _section ??= new PdfSection(this, Settings);

        public PdfGraphics Graphics => _graphics ??= new PdfGraphics(() => XGraphics, GetClientSize());

        internal XGraphics XGraphics
        {
            get
            {
                if (_xgraphics != null)
                    return _xgraphics;
                _xgraphics = XGraphics.FromPdfPage(Page, XGraphicsPdfPageOptions.Append);
                var origin = Origin;
                if (origin != PointF.Empty)
                    _xgraphics.TranslateTransform(origin.X, origin.Y);
                return _xgraphics;
            }
        }

        public virtual SizeF GetClientSize() => Size;

        internal virtual void ApplySettings(PdfPageSettings settings)
        {
            Settings = settings;
            Page.Width = XUnit.FromPoint(settings.Size.Width);
            Page.Height = XUnit.FromPoint(settings.Size.Height);
            if (_graphics != null)
                _graphics.ClientSize = GetClientSize();
        }

        /// <summary>Takes over settings without resizing the page.</summary>
        internal void ApplySettingsQuiet(PdfPageSettings settings) => Settings = settings;

        /// <summary>Ends drawing on the page, so it can be saved or drawn on afresh.</summary>
        internal void Flush()
        {
            _xgraphics?.Dispose();
            _xgraphics = null;
        }

        /// <summary>
        /// The text of the page's content: the strings shown by its text operators, a line per
        /// text object. Text in fonts without a plain encoding comes out as stored.
        /// </summary>
        public string ExtractText()
        {
            Flush();
            var content = PdfSharp.Pdf.Content.ContentReader.ReadContent(Page);
            var text = new System.Text.StringBuilder();
            CollectText(content, text);
            return text.ToString().Trim();
        }

        private static void CollectText(PdfSharp.Pdf.Content.Objects.CObject item, System.Text.StringBuilder text)
        {
            switch (item)
            {
                case PdfSharp.Pdf.Content.Objects.COperator op:
                    if (op.OpCode.Name is "ET" or "T*" or "'" or "\"")
                        text.AppendLine();
                    foreach (var operand in op.Operands)
                        CollectText(operand, text);
                    if (op.OpCode.Name is "Tj" or "'" or "\"")
                        text.Append(' ');
                    break;
                case PdfSharp.Pdf.Content.Objects.CString s:
                    text.Append(s.Value);
                    break;
                case PdfSharp.Pdf.Content.Objects.CSequence sequence:
                    foreach (var child in sequence)
                        CollectText(child, text);
                    break;
            }
        }

        /// <summary>Replaces the page's image at index (in the order of its resources) with image.</summary>
        public void ReplaceImage(int index, PdfImage image)
        {
            Flush();
            var resources = Page.Elements.GetDictionary("/Resources");
            var xobjects = resources?.Elements.GetDictionary("/XObject");
            if (xobjects == null || image is not PdfBitmap)
                return;
            var names = xobjects.Elements.Keys.Where(k =>
                (xobjects.Elements.GetObject(k) is PdfSharp.Pdf.PdfDictionary d || (xobjects.Elements[k] is PdfSharp.Pdf.Advanced.PdfReference r && (d = r.Value as PdfSharp.Pdf.PdfDictionary) != null))
                && d.Elements.GetName("/Subtype") == "/Image").ToList();
            if (index < 0 || index >= names.Count)
                return;
            var replacement = new PdfSharp.Pdf.Advanced.PdfImage(Page.Owner, image.XImage);
            Page.Owner.Internals.AddObject(replacement);
            xobjects.Elements.SetReference(names[index], replacement);
        }
    }

    public class PdfPage : PdfPageBase
    {
        internal PdfPage(SharpPage page, PdfDocument document, PdfPageSettings settings) : base(page, document, settings)
        {
        }

        internal PdfDocument Owner => (PdfDocument)Document;

        internal override PointF Origin => new(Settings.Margins.Left, Settings.Margins.Top + (Owner.Template.Top?.Height ?? 0));

        /// <summary>The page inside its margins and templates.</summary>
        public override SizeF GetClientSize()
        {
            var template = Owner.Template;
            return new SizeF(
                Size.Width - Settings.Margins.Left - Settings.Margins.Right,
                Size.Height - Settings.Margins.Top - Settings.Margins.Bottom - (template.Top?.Height ?? 0) - (template.Bottom?.Height ?? 0));
        }
    }

    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly PdfDocument _document;
        private readonly List<PdfPage> _pages = new();

        internal PdfPageCollection(PdfDocument document)
        {
            _document = document;
        }

        public int Count => _pages.Count;

        public PdfPage this[int index] => _pages[index];

        public PdfPage Add()
        {
            var settings = _document.PageSettings.Clone();
            var page = _document.Inner.AddPage();
            page.Width = XUnit.FromPoint(settings.Size.Width);
            page.Height = XUnit.FromPoint(settings.Size.Height);
            var result = new PdfPage(page, _document, settings);
            _pages.Add(result);
            _document.OnPageAdded(result);
            return result;
        }

        internal PdfPage Wrap(SharpPage page)
        {
            var settings = _document.PageSettings.Clone();
            settings.Size = new SizeF((float)page.Width.Point, (float)page.Height.Point);
            settings.Orientation = PdfPageOrientation.Portrait;
            var result = new PdfPage(page, _document, settings);
            _pages.Add(result);
            return result;
        }

        public int IndexOf(PdfPage page) => _pages.IndexOf(page);

        public IEnumerator<PdfPage> GetEnumerator() => _pages.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        internal void FlushAll()
        {
            foreach (var page in _pages)
                page.Flush();
        }
    }

    /// <summary>Header, footer and side templates drawn on every page.</summary>
    public class PdfDocumentTemplate
    {
        public PdfPageTemplateElement Top { get; set; }
        public PdfPageTemplateElement Bottom { get; set; }
        public PdfPageTemplateElement Left { get; set; }
        public PdfPageTemplateElement Right { get; set; }
    }

    /// <summary>A template area; what is drawn on its Graphics appears on every page.</summary>
    public class PdfPageTemplateElement
    {
        public PdfPageTemplateElement(RectangleF bounds)
        {
            Bounds = bounds;
            Graphics = new PdfGraphics(bounds.Size);
        }

        public PdfPageTemplateElement(float width, float height) : this(new RectangleF(0, 0, width, height))
        {
        }

        public PdfPageTemplateElement(SizeF size) : this(new RectangleF(PointF.Empty, size))
        {
        }

        public PdfPageTemplateElement(RectangleF bounds, PdfPage page) : this(bounds)
        {
        }

        public RectangleF Bounds { get; set; }
        public float Width => Bounds.Width;
        public float Height => Bounds.Height;
        public PdfGraphics Graphics { get; }
    }

    public class PdfDocumentInformation
    {
        private readonly PdfDocumentBase _document;

        internal PdfDocumentInformation(PdfDocumentBase document)
        {
            _document = document;
        }

        public string Title { get => _document.Inner.Info.Title; set => _document.Inner.Info.Title = value; }
        public string Subject { get => _document.Inner.Info.Subject; set => _document.Inner.Info.Subject = value; }
        public string Keywords { get => _document.Inner.Info.Keywords; set => _document.Inner.Info.Keywords = value; }

        /// <summary>The producer; PDFsharp writes its own name there when saving.</summary>
        public string Producer { get; set; }

        public XmpMetadata XmpMetadata => _document.Xmp;

        /// <summary>Custom document-information entries, read from and written to the document's Info.</summary>
        public CustomMetadataCollection CustomMetadata => _custom ??= new CustomMetadataCollection(_document);

        private CustomMetadataCollection _custom;
    }

    /// <summary>Custom entries of the document information dictionary, by name.</summary>
    public class CustomMetadataCollection
    {
        private readonly PdfDocumentBase _document;

        internal CustomMetadataCollection(PdfDocumentBase document)
        {
            _document = document;
        }

        public string this[string key]
        {
            get => _document.Inner.Info.Elements.GetString("/" + key);
            set => _document.Inner.Info.Elements.SetString("/" + key, value ?? string.Empty);
        }

        public bool ContainsKey(string key) => _document.Inner.Info.Elements.ContainsKey("/" + key);

        public bool Remove(string key)
        {
            if (!ContainsKey(key))
                return false;
            _document.Inner.Info.Elements.Remove("/" + key);
            return true;
        }
    }

    /// <summary>The form of a new document: its fields come with imported pages.</summary>
    public class PdfDocumentForm
    {
        /// <summary>When set, saving draws the field values on the pages and removes the fields.</summary>
        public bool Flatten { get; set; }
    }

    public class PdfMergeOptions
    {
        public bool OptimizeResources { get; set; }
    }

    public class PdfException : Exception
    {
        public PdfException(string message) : base(message)
        {
        }

        public PdfException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class PdfInvalidPasswordException : PdfException
    {
        public PdfInvalidPasswordException(string message) : base(message)
        {
        }
    }

    public abstract class PdfDocumentBase : IDisposable
    {
        static PdfDocumentBase()
        {
            // PDFsharp needs a font source before any font is made, including the ones it makes
            // itself for form fields.
            StandInFontResolver.EnsureInstalled();
        }

        private PdfDocumentInformation _info;
        private PdfSecurity _security;
        private XmpMetadata _xmp;

        internal SharpDocument Inner { get; set; }

        public PdfDocumentInformation DocumentInformation => _info ??= new PdfDocumentInformation(this);

        public PdfSecurity Security => _security ??= new PdfSecurity();

        internal XmpMetadata Xmp => _xmp ??= new XmpMetadata();

        /// <summary>
        /// The flag is stored but never read here, so imports and merges run the same way either
        /// way; in Syncfusion it lowers memory use when importing or merging.
        /// </summary>
        public bool EnableMemoryOptimization { get; set; }

        internal abstract int PageCount { get; }

        /// <summary>Ends drawing on every page and writes what is pending (templates, form state).</summary>
        internal virtual void PrepareForSave()
        {
            _xmp?.ApplyTo(Inner);
        }

        public void Save(string fileName) => File.WriteAllBytes(fileName, SavePlain());

        public void Save(Stream stream) => stream.Write(SavePlain());

        /// <summary>
        /// The document as PDF bytes. PDFsharp closes a document once it is saved, so work goes on
        /// in a copy reopened from the bytes.
        /// </summary>
        private byte[] SavePlain()
        {
            PrepareForSave();
            using var buffer = new MemoryStream();
            Inner.Save(buffer, false);
            var bytes = buffer.ToArray();
            Inner = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Modify);
            Reattach();
            return bytes;
        }

        /// <summary>Points the page wrappers at the pages of a reopened document.</summary>
        internal abstract void Reattach();

        /// <summary>A copy of this document opened for importing pages from it.</summary>
        internal SharpDocument OpenForImport() => PdfReader.Open(new MemoryStream(SavePlain()), PdfDocumentOpenMode.Import);

        public void Close() => Close(false);

        public virtual void Close(bool completely)
        {
        }

        public void Dispose()
        {
            Close(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Appends to destination every page of each source: a PdfLoadedDocument, a PdfDocument, a
        /// file path, a Stream or a byte array.
        /// </summary>
        public static PdfDocumentBase Merge(PdfDocumentBase destination, object[] sourceDocuments)
            => Merge(destination, null, sourceDocuments);

        /// <summary>
        /// The options are never read, so pages are appended the same way whatever they hold;
        /// Syncfusion uses OptimizeResources to share resources between the merged pages.
        /// </summary>
        public static PdfDocumentBase Merge(PdfDocumentBase destination, PdfMergeOptions options, object[] sourceDocuments)
        {
            foreach (var source in sourceDocuments ?? Array.Empty<object>())
            {
                using var import = OpenSourceForImport(source);
                if (import == null)
                    continue;
                destination.AppendPages(import, 0, import.PageCount - 1);
            }
            return destination;
        }

        public static PdfDocumentBase Merge(PdfDocumentBase destination, PdfLoadedDocument sourceDocument)
            => Merge(destination, new object[] { sourceDocument });

        public static PdfDocumentBase Merge(PdfDocumentBase destination, params string[] sourcePaths)
            => Merge(destination, sourcePaths.Cast<object>().ToArray());

        private static SharpDocument OpenSourceForImport(object source) => source switch
        {
            null => null,
            PdfDocumentBase document => document.OpenForImport(),
            string path => PdfReader.Open(path, PdfDocumentOpenMode.Import),
            byte[] bytes => PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import),
            Stream stream => PdfReader.Open(CopyOf(stream), PdfDocumentOpenMode.Import),
            _ => throw new ArgumentException($"A {source.GetType().Name} cannot be merged.", nameof(source))
        };

        internal static MemoryStream CopyOf(Stream stream)
        {
            var copy = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }

        /// <summary>Appends pages startIndex..endIndex (inclusive) of an import-mode document.</summary>
        internal abstract void AppendPages(SharpDocument import, int startIndex, int endIndex);

        /// <summary>Appends pages startIndex..endIndex (inclusive) of source.</summary>
        public void ImportPageRange(PdfLoadedDocument source, int startIndex, int endIndex)
        {
            using var import = source.OpenForImport();
            AppendPages(import, startIndex, endIndex);
        }

        public PdfPageBase ImportPage(PdfLoadedDocument source, int index)
        {
            ImportPageRange(source, index, index);
            return LastPage;
        }

        internal abstract PdfPageBase LastPage { get; }
    }

    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument()
        {
            Inner = new SharpDocument();
            Pages = new PdfPageCollection(this);
        }

        /// <summary>
        /// The conformance level is ignored and an ordinary PDF is written; Syncfusion's
        /// constructor makes a document meant to conform to the given PDF/A level.
        /// </summary>
        public PdfDocument(PdfConformanceLevel conformance) : this()
        {
        }

        public PdfPageCollection Pages { get; private set; }

        internal override PdfPageBase LastPage => Pages.Count == 0 ? null : Pages[Pages.Count - 1];

        /// <summary>Appends page index of source and returns the new page.</summary>
        public new PdfPage ImportPage(PdfLoadedDocument source, int index) => (PdfPage)base.ImportPage(source, index);

        /// <summary>The form of the pages imported into the document.</summary>
        public PdfDocumentForm Form => _form ??= new PdfDocumentForm();

        private PdfDocumentForm _form;

        public PdfPageSettings PageSettings { get; } = new();

        public PdfDocumentTemplate Template { get; set; } = new();

        internal override int PageCount => Pages.Count;

        internal void OnPageAdded(PdfPage page)
        {
        }

        internal override void PrepareForSave()
        {
            Pages.FlushAll();
            DrawTemplates();
            if (_form?.Flatten == true)
            {
                foreach (var page in Pages)
                    Parsing.WidgetFlattener.FlattenPage(page);
            }
            else
            {
                Parsing.WidgetFlattener.CollectForm(this);
            }
            base.PrepareForSave();
        }

        private bool _templatesDrawn;

        /// <summary>Draws the templates on every page once, with page numbers.</summary>
        private void DrawTemplates()
        {
            if (_templatesDrawn || (Template.Top == null && Template.Bottom == null && Template.Left == null && Template.Right == null))
                return;
            _templatesDrawn = true;
            for (var i = 0; i < Pages.Count; i++)
            {
                var page = Pages[i];
                using var gfx = XGraphics.FromPdfPage(page.Page, XGraphicsPdfPageOptions.Append);
                var margins = page.Settings.Margins;
                var size = page.Size;
                void Draw(PdfPageTemplateElement element, float x, float y)
                {
                    if (element == null)
                        return;
                    var state = gfx.Save();
                    gfx.TranslateTransform(x, y);
                    var target = new PdfGraphics(() => gfx, element.Bounds.Size) { PageNumber = i + 1, PageCount = Pages.Count };
                    element.Graphics.Replay(target);
                    gfx.Restore(state);
                }
                Draw(Template.Top, margins.Left, margins.Top);
                Draw(Template.Bottom, margins.Left, size.Height - margins.Bottom - Template.Bottom?.Height ?? 0);
                Draw(Template.Left, margins.Left, margins.Top);
                Draw(Template.Right, size.Width - margins.Right - (Template.Right?.Width ?? 0), margins.Top);
            }
        }

        internal override void Reattach()
        {
            var old = Pages;
            Pages = new PdfPageCollection(this);
            for (var i = 0; i < Inner.PageCount; i++)
            {
                var wrapped = Pages.Wrap(Inner.Pages[i]);
                if (i < old.Count)
                    wrapped.ApplySettingsQuiet(old[i].Settings);
            }
        }

        internal override void AppendPages(SharpDocument import, int startIndex, int endIndex)
        {
            for (var i = Math.Max(0, startIndex); i <= Math.Min(endIndex, import.PageCount - 1); i++)
            {
                var added = Inner.AddPage(import.Pages[i]);
                Pages.Wrap(added);
            }
        }

        /// <summary>A new document holding every page of the sources.</summary>
        public static PdfDocument Merge(IEnumerable<object> sourceDocuments, PdfMergeOptions options)
        {
            var result = new PdfDocument();
            Merge(result, options, sourceDocuments.ToArray());
            return result;
        }

        public static PdfDocument Merge(string[] sourcePaths, PdfMergeOptions options)
            => Merge(sourcePaths.Cast<object>(), options);

        public static PdfDocument Merge(Stream[] sourceStreams, PdfMergeOptions options)
            => Merge(sourceStreams.Cast<object>(), options);

        public override void Close(bool completely)
        {
            if (completely)
                Inner?.Dispose();
        }
    }
}

namespace Syncfusion.Pdf.Security
{
    public enum PdfEncryptionAlgorithm
    {
        RC4,
        AESx256
    }

    public enum PdfEncryptionKeySize
    {
        Key40Bit,
        Key256Bit
    }

    [Flags]
    public enum PdfEncryptionOptions
    {
        None = 0,
    }

    /// <summary>Encryption settings; with no password to encrypt with, the document is saved as it is.</summary>
    public class PdfSecurity
    {
        public PdfEncryptionAlgorithm Algorithm { get; set; }
        public PdfEncryptionKeySize KeySize { get; set; }
        public PdfEncryptionOptions EncryptionOptions { get; set; }
    }
}

namespace Syncfusion.Pdf.Xmp
{
    public class BasicSchema
    {
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public DateTime MetadataDate { get; set; }
        public string Label { get; set; }
        public Uri BaseURL { get; set; }
        public string CreatorTool { get; set; }
    }

    public class PDFSchema
    {
        public string Producer { get; set; }
        public string Keywords { get; set; }
    }

    /// <summary>The document's XMP metadata, written into the document information when saved.</summary>
    public class XmpMetadata
    {
        public BasicSchema BasicSchema { get; } = new();
        public PDFSchema PDFSchema { get; } = new();
        public string Title { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Only the document information entries are filled in, and no XMP metadata stream is
        /// written, unlike Syncfusion, which embeds the XMP packet. ModifyDate, MetadataDate,
        /// Label, BaseURL and PDFSchema.Producer are never written anywhere.
        /// </summary>
        internal void ApplyTo(SharpDocument document)
        {
            if (!string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(document.Info.Title))
                document.Info.Title = Title;
            if (!string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(document.Info.Subject))
                document.Info.Subject = Description;
            if (!string.IsNullOrEmpty(BasicSchema.CreatorTool))
                document.Info.Creator = BasicSchema.CreatorTool;
            if (BasicSchema.CreateDate != default)
                document.Info.CreationDate = BasicSchema.CreateDate;
            if (!string.IsNullOrEmpty(PDFSchema.Keywords))
                document.Info.Keywords = PDFSchema.Keywords;
        }
    }
}
