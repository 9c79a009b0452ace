// Part of the stand-in for Syncfusion.Pdf: loaded documents (Syncfusion.Pdf.Parsing) and form
// fields (Syncfusion.Pdf.Interactive), on PDFsharp's object model. A loaded field is a terminal
// AcroForm field; its Name is its partial name (/T). Values are written to /V (and /AS for check
// boxes) with NeedAppearances set, so viewers draw them; flattening draws the values on the pages
// and removes the fields.
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfFont = Syncfusion.Pdf.Graphics.PdfFont;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>
    /// This stub has only Solid, while Syncfusion's PdfBorderStyle also has Dashed, Beveled, Inset,
    /// Underline and Dot.
    /// </summary>
    public enum PdfBorderStyle
    {
        Solid
    }

    /// <summary>
    /// This stub has only Visible and Hidden, while Syncfusion's PdfFormFieldVisibility also has
    /// VisibleNotPrintable and HiddenPrintable.
    /// </summary>
    public enum PdfFormFieldVisibility
    {
        Visible,
        Hidden,
    }

    /// <summary>A form field.</summary>
    public abstract class PdfField
    {
        public virtual string Name { get; internal set; }
        public virtual bool ReadOnly { get; set; }
        public virtual bool Required { get; set; }
        public virtual string ToolTip { get; set; }
        public virtual string MappingName { get; set; }
        public virtual bool Export { get; set; } = true;
        public virtual bool Flatten { get; set; }
        public virtual bool DisableAutoFormat { get; set; }
    }

    public class PdfListFieldItem
    {
        public PdfListFieldItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A new drop-down field placed on a page; it becomes part of a form when added to its fields.</summary>
    public class PdfComboBoxField : PdfField
    {
        public PdfComboBoxField(PdfPageBase page, string name)
        {
            Page = page;
            Name = name;
        }

        internal PdfPageBase Page { get; }

        public List<PdfListFieldItem> Items { get; } = new();
        public bool Editable { get; set; }
        public PdfFont Font { get; set; }
        public float BorderWidth { get; set; } = 1;
        public PdfColor BorderColor { get; set; }
        public PdfBorderStyle BorderStyle { get; set; }
        public PdfFormFieldVisibility Visibility { get; set; }
        public RectangleF Bounds { get; set; }
        public int SelectedIndex { get; set; } = -1;
        public string SelectedValue { get; set; }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedPage : PdfPageBase
    {
        internal PdfLoadedPage(SharpPage page, PdfLoadedDocument document)
            : base(page, document, new PdfPageSettings { Size = new SizeF((float)page.Width.Point, (float)page.Height.Point), Margins = new PdfMargins() })
        {
        }
    }

    public class PdfLoadedPageCollection : IEnumerable<PdfLoadedPage>
    {
        private readonly PdfLoadedDocument _document;
        private readonly List<PdfLoadedPage> _pages = new();

        internal PdfLoadedPageCollection(PdfLoadedDocument document)
        {
            _document = document;
            foreach (var page in document.Inner.Pages)
                _pages.Add(new PdfLoadedPage(page, document));
        }

        public int Count => _pages.Count;

        public PdfPageBase this[int index] => _pages[index];

        public void RemoveAt(int index)
        {
            _pages[index].Flush();
            _document.Inner.Pages.RemoveAt(index);
            _pages.RemoveAt(index);
        }

        public void Remove(PdfPageBase page)
        {
            var index = _pages.IndexOf(page as PdfLoadedPage);
            if (index >= 0)
                RemoveAt(index);
        }

        /// <summary>Appends a blank page of the first page's size.</summary>
        public PdfPageBase Add()
        {
            var page = _document.Inner.AddPage();
            if (_pages.Count > 0)
            {
                page.Width = _pages[0].Page.Width;
                page.Height = _pages[0].Page.Height;
            }
            var loaded = new PdfLoadedPage(page, _document);
            _pages.Add(loaded);
            return loaded;
        }

        internal void Append(SharpPage page) => _pages.Add(new PdfLoadedPage(page, _document));

        internal void FlushAll()
        {
            foreach (var page in _pages)
                page.Flush();
        }

        internal PdfLoadedPage Find(PdfDictionary pageDictionary)
            => _pages.FirstOrDefault(p => ReferenceEquals(p.Page, pageDictionary) || ReferenceEquals(p.Page.Reference, pageDictionary?.Reference));

        public IEnumerator<PdfLoadedPage> GetEnumerator() => _pages.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PdfLoadedDocument : PdfDocumentBase
    {
        private PdfLoadedForm _form;

        public PdfLoadedDocument(string filePath)
        {
            Inner = PdfReader.Open(filePath, PdfDocumentOpenMode.Modify);
            Pages = new PdfLoadedPageCollection(this);
        }

        /// <summary>Opens the file; the repair flag changes nothing here (the file is read as it is).</summary>
        public PdfLoadedDocument(string filePath, bool openAndRepair) : this(filePath)
        {
        }

        public PdfLoadedDocument(string filePath, string password)
        {
            Inner = OpenWithPassword(() => PdfReader.Open(filePath, password, PdfDocumentOpenMode.Modify));
            Pages = new PdfLoadedPageCollection(this);
        }

        public PdfLoadedDocument(Stream file)
        {
            Inner = PdfReader.Open(CopyOf(file), PdfDocumentOpenMode.Modify);
            Pages = new PdfLoadedPageCollection(this);
        }

        public PdfLoadedDocument(Stream file, string password)
        {
            var copy = CopyOf(file);
            Inner = OpenWithPassword(() => PdfReader.Open(copy, password, PdfDocumentOpenMode.Modify));
            Pages = new PdfLoadedPageCollection(this);
        }

        public PdfLoadedDocument(byte[] file) : this(new MemoryStream(file))
        {
        }

        private static SharpDocument OpenWithPassword(Func<SharpDocument> open)
        {
            try
            {
                return open();
            }
            catch (PdfReaderException e) when (e.Message.Contains("password", StringComparison.OrdinalIgnoreCase))
            {
                throw new PdfInvalidPasswordException(e.Message);
            }
        }

        public PdfLoadedPageCollection Pages { get; private set; }

        /// <summary>The document's form; null when it has none.</summary>
        public PdfLoadedForm Form
        {
            get
            {
                if (_form != null)
                    return _form;
                var acroForm = Inner.Internals.Catalog.Elements.GetDictionary("/AcroForm");
                return acroForm == null ? null : _form = new PdfLoadedForm(this, acroForm);
            }
        }

        internal override int PageCount => Pages.Count;

        internal override PdfPageBase LastPage => Pages.Count == 0 ? null : Pages[Pages.Count - 1];

        internal override void PrepareForSave()
        {
            Pages.FlushAll();
            _form?.ApplyBeforeSave();
            base.PrepareForSave();
        }

        internal override void Reattach()
        {
            Pages = new PdfLoadedPageCollection(this);
            _form = null;
        }

        internal override void AppendPages(SharpDocument import, int startIndex, int endIndex)
        {
            for (var i = Math.Max(0, startIndex); i <= Math.Min(endIndex, import.PageCount - 1); i++)
                Pages.Append(Inner.AddPage(import.Pages[i]));
        }

        public override void Close(bool completely)
        {
            if (completely)
                Inner?.Dispose();
        }
    }

    public class PdfLoadedForm
    {
        private readonly PdfLoadedDocument _document;
        private readonly PdfDictionary _acroForm;

        internal PdfLoadedForm(PdfLoadedDocument document, PdfDictionary acroForm)
        {
            _document = document;
            _acroForm = acroForm;
            Fields = new PdfLoadedFormFieldCollection(this);
        }

        internal PdfLoadedDocument Document => _document;
        internal PdfDictionary AcroForm => _acroForm;

        public PdfLoadedFormFieldCollection Fields { get; }

        /// <summary>When set, saving draws every field's value on its page and removes the fields.</summary>
        public bool Flatten { get; set; }

        public bool ReadOnly
        {
            get => Fields.All(f => f.ReadOnly);
            set
            {
                foreach (var each in Fields)
                    each.ReadOnly = value;
            }
        }

        internal void ApplyBeforeSave()
        {
            _acroForm.Elements.SetBoolean("/NeedAppearances", true);
            var toFlatten = Flatten ? Fields.ToList() : Fields.Where(f => f.Flatten).ToList();
            foreach (var field in toFlatten)
                field.FlattenOnPages();
            if (Flatten)
                _document.Inner.Internals.Catalog.Elements.Remove("/AcroForm");
        }
    }

    public class PdfLoadedFormFieldCollection : IEnumerable<PdfLoadedField>
    {
        private readonly PdfLoadedForm _form;
        private readonly List<PdfLoadedField> _fields = new();

        internal PdfLoadedFormFieldCollection(PdfLoadedForm form)
        {
            _form = form;
            var roots = form.AcroForm.Elements.GetArray("/Fields");
            if (roots == null)
                return;
            foreach (var item in roots.Elements)
                Collect(Resolve(item), null);
        }

        internal static PdfDictionary Resolve(PdfItem item) => item switch
        {
            PdfReference reference => reference.Value as PdfDictionary,
            PdfDictionary dictionary => dictionary,
            _ => null
        };

        /// <summary>Gathers terminal fields: those whose kids are only widgets (or that have no kids).</summary>
        private void Collect(PdfDictionary field, string parentName)
        {
            if (field == null)
                return;
            var partial = field.Elements.GetString("/T");
            var fullName = string.IsNullOrEmpty(parentName) ? partial : string.IsNullOrEmpty(partial) ? parentName : parentName + "." + partial;
            var kids = field.Elements.GetArray("/Kids");
            var childFields = kids?.Elements.Select(Resolve).Where(k => k != null && k.Elements.ContainsKey("/T")).ToList();
            if (childFields is { Count: > 0 })
            {
                foreach (var child in childFields)
                    Collect(child, fullName);
                return;
            }
            _fields.Add(PdfLoadedField.Create(_form, field, partial, fullName));
        }

        public int Count => _fields.Count;

        public PdfLoadedField this[int index] => _fields[index];

        /// <summary>
        /// By partial name, then full name, then partial name without its "[0]" index: the tax form
        /// builders name "f1_1" for the field "topmostSubform[0].Page1[0].f1_1[0]" (the first one).
        /// </summary>
        public PdfLoadedField this[string name]
            => _fields.FirstOrDefault(f => f.Name == name) ?? _fields.FirstOrDefault(f => f.FullName == name)
               ?? _fields.FirstOrDefault(f => f.Name != null && f.Name.EndsWith("[0]") && f.Name[..^3] == name);

        public bool TryGetField(string name, out PdfLoadedField field)
        {
            field = this[name];
            return field != null;
        }

        /// <summary>Removes a field from the form and its widgets from their pages.</summary>
        public void Remove(PdfField field)
        {
            if (field is not PdfLoadedField loaded)
                return;
            loaded.RemoveFromDocument();
            _fields.Remove(loaded);
        }

        public void RemoveAt(int index) => Remove(_fields[index]);

        /// <summary>Adds a new field (a drop-down made with PdfComboBoxField) to the form and its page.</summary>
        public void Add(PdfField field)
        {
            // This stub ignores any field other than a combo box without error, while Syncfusion's
            // collection also adds new text boxes, check boxes and other field types.
            if (field is not PdfComboBoxField combo)
                return;
            _fields.Add(PdfLoadedComboBoxField.CreateIn(_form, combo));
        }

        public IEnumerator<PdfLoadedField> GetEnumerator() => _fields.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A field read from a document.</summary>
    public class PdfLoadedField : PdfField
    {
        private const int ReadOnlyFlag = 1;
        private const int RequiredFlag = 2;

        internal PdfLoadedField(PdfLoadedForm form, PdfDictionary dictionary, string name, string fullName)
        {
            Form = form;
            Dictionary = dictionary;
            Name = name;
            FullName = fullName;
        }

        internal PdfLoadedForm Form { get; }
        internal PdfDictionary Dictionary { get; }
        internal string FullName { get; }

        internal static PdfLoadedField Create(PdfLoadedForm form, PdfDictionary field, string name, string fullName)
        {
            var type = Inherited(field, "/FT") as PdfName;
            var flags = Flags(field);
            // This stub gives a plain PdfLoadedField for radio buttons, push buttons, list boxes
            // and signature fields, while Syncfusion returns its typed loaded classes (radio
            // button list, button, list box, signature) for these.
            return type?.Value switch
            {
                "/Tx" => new PdfLoadedTextBoxField(form, field, name, fullName),
                "/Btn" when (flags & (1 << 16)) == 0 && (flags & (1 << 15)) == 0 => new PdfLoadedCheckBoxField(form, field, name, fullName),
                "/Ch" when (flags & (1 << 17)) != 0 => new PdfLoadedComboBoxField(form, field, name, fullName),
                _ => new PdfLoadedField(form, field, name, fullName)
            };
        }

        /// <summary>A value of the field or of the nearest parent that has it.</summary>
        internal static PdfItem Inherited(PdfDictionary field, string key)
        {
            for (var d = field; d != null; d = PdfLoadedFormFieldCollection.Resolve(d.Elements["/Parent"]))
            {
                if (d.Elements.ContainsKey(key))
                {
                    var item = d.Elements[key];
                    return item is PdfReference r ? r.Value : item;
                }
            }
            return null;
        }

        internal static int Flags(PdfDictionary field) => Inherited(field, "/Ff") is PdfInteger i ? i.Value : 0;

        /// <summary>Renames the field (its partial name).</summary>
        public void SetName(string name)
        {
            Dictionary.Elements.SetString("/T", name ?? string.Empty);
            Name = name;
        }

        internal int FieldFlags
        {
            get => Flags(Dictionary);
            set => Dictionary.Elements.SetInteger("/Ff", value);
        }

        /// <summary>The widgets of the field: its kids, or the field itself when it has none.</summary>
        internal List<PdfDictionary> Widgets
        {
            get
            {
                var kids = Dictionary.Elements.GetArray("/Kids");
                return kids == null ? new List<PdfDictionary> { Dictionary } : kids.Elements.Select(PdfLoadedFormFieldCollection.Resolve).Where(k => k != null).ToList();
            }
        }

        public override bool ReadOnly
        {
            get => (FieldFlags & ReadOnlyFlag) != 0;
            set => FieldFlags = value ? FieldFlags | ReadOnlyFlag : FieldFlags & ~ReadOnlyFlag;
        }

        public override bool Required
        {
            get => (FieldFlags & RequiredFlag) != 0;
            set => FieldFlags = value ? FieldFlags | RequiredFlag : FieldFlags & ~RequiredFlag;
        }

        public override string ToolTip
        {
            get => Dictionary.Elements.GetString("/TU");
            set => Dictionary.Elements.SetString("/TU", value ?? string.Empty);
        }

        public override string MappingName
        {
            get => Dictionary.Elements.GetString("/TM");
            set => Dictionary.Elements.SetString("/TM", value ?? string.Empty);
        }

        /// <summary>The page the first widget sits on.</summary>
        internal PdfLoadedPage PageOf(PdfDictionary widget)
        {
            var pageRef = widget.Elements["/P"] as PdfReference;
            var byRef = pageRef == null ? null : Form.Document.Pages.FirstOrDefault(p => ReferenceEquals(p.Page.Reference, pageRef));
            if (byRef != null)
                return byRef;
            return Form.Document.Pages.FirstOrDefault(p =>
                p.Page.Elements.GetArray("/Annots")?.Elements.Any(a => ReferenceEquals(PdfLoadedFormFieldCollection.Resolve(a), widget)) == true);
        }

        /// <summary>The widget's rectangle in top-left page coordinates.</summary>
        internal RectangleF BoundsOf(PdfDictionary widget)
        {
            var rect = widget.Elements.GetRectangle("/Rect");
            var page = PageOf(widget);
            var pageHeight = page?.Size.Height ?? 792f;
            return new RectangleF((float)rect.X1, pageHeight - (float)rect.Y2, (float)rect.Width, (float)rect.Height);
        }

        public RectangleF Bounds
        {
            get => BoundsOf(Widgets[0]);
            set
            {
                var widget = Widgets[0];
                var pageHeight = PageOf(widget)?.Size.Height ?? 792f;
                widget.Elements.SetRectangle("/Rect", new PdfSharp.Pdf.PdfRectangle(new XPoint(value.Left, pageHeight - value.Bottom), new XPoint(value.Right, pageHeight - value.Top)));
            }
        }

        public PointF Location => Bounds.Location;

        public PdfLoadedPage Page => PageOf(Widgets[0]);

        /// <summary>Hidden widgets (annotation flag 2) are not visible.</summary>
        public bool Visible
        {
            get => (Widgets[0].Elements.GetInteger("/F") & 2) == 0;
            set
            {
                foreach (var widget in Widgets)
                {
                    var f = widget.Elements.GetInteger("/F");
                    widget.Elements.SetInteger("/F", value ? f & ~2 : f | 2);
                }
            }
        }

        public PdfFormFieldVisibility Visibility
        {
            get => Visible ? PdfFormFieldVisibility.Visible : PdfFormFieldVisibility.Hidden;
            set => Visible = value is PdfFormFieldVisibility.Visible;
        }

        /// <summary>The font size of the default appearance (/DA "... 10 Tf"); 0 means auto.</summary>
        internal float FontSize
        {
            get
            {
                var da = (Inherited(Dictionary, "/DA") as PdfString)?.Value ?? Form.AcroForm.Elements.GetString("/DA") ?? string.Empty;
                var parts = da.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var tf = Array.IndexOf(parts, "Tf");
                return tf > 0 && float.TryParse(parts[tf - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size) ? size : 0;
            }
        }

        public PdfFont Font
        {
            // The getter always gives Helvetica at the /DA size (10 when that size is 0 or
            // missing), and the setter always writes /Helv with only the given font's size.
            // Syncfusion keeps the font named in the appearance string.
            get => new PdfStandardFont(PdfFontFamily.Helvetica, FontSize > 0 ? FontSize : 10);
            set
            {
                if (value != null)
                    Dictionary.Elements.SetString("/DA", $"/Helv {value.Size.ToString(System.Globalization.CultureInfo.InvariantCulture)} Tf 0 g");
            }
        }

        public PdfColor BorderColor
        {
            get
            {
                var bc = Widgets[0].Elements.GetDictionary("/MK")?.Elements.GetArray("/BC");
                if (bc == null || bc.Elements.Count < 3)
                    return PdfColor.Empty;
                return new PdfColor((byte)(bc.Elements.GetReal(0) * 255), (byte)(bc.Elements.GetReal(1) * 255), (byte)(bc.Elements.GetReal(2) * 255));
            }
        }

        public float BorderWidth => (float)(Widgets[0].Elements.GetDictionary("/BS")?.Elements.GetReal("/W") ?? 1);

        /// <summary>
        /// This stub always reports Solid and ignores the widget's /BS style, while Syncfusion
        /// gives the field's actual border style.
        /// </summary>
        public PdfBorderStyle BorderStyle => PdfBorderStyle.Solid;

        /// <summary>The text a flattened field shows.</summary>
        internal virtual string DisplayText => (Inherited(Dictionary, "/V") as PdfString)?.Value;

        internal virtual void DrawFlattened(PdfGraphics graphics, PdfDictionary widget, RectangleF bounds)
        {
            var text = DisplayText;
            if (string.IsNullOrEmpty(text))
                return;
            var size = FontSize > 0 ? FontSize : Math.Max(6, Math.Min(12, bounds.Height * 0.7f));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, size);
            var q = Inherited(Dictionary, "/Q") is PdfInteger qi ? qi.Value : 0;
            var format = new PdfStringFormat(q == 1 ? PdfTextAlignment.Center : q == 2 ? PdfTextAlignment.Right : PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
            graphics.DrawString(text, font, PdfBrushes.Black, new RectangleF(bounds.X + 2, bounds.Y, Math.Max(1, bounds.Width - 4), bounds.Height), format);
        }

        /// <summary>Draws the value on each widget's page and removes the field.</summary>
        internal void FlattenOnPages()
        {
            foreach (var widget in Widgets)
            {
                var page = PageOf(widget);
                if (page == null || !Visible)
                    continue;
                var bounds = BoundsOf(widget);
                page.Flush();
                using (var gfx = XGraphics.FromPdfPage(page.Page, XGraphicsPdfPageOptions.Append))
                {
                    DrawFlattened(new PdfGraphics(() => gfx, page.Size), widget, bounds);
                }
            }
            RemoveFromDocument();
        }

        /// <summary>Takes the field out of the form's field tree and its widgets off their pages.</summary>
        internal void RemoveFromDocument()
        {
            foreach (var widget in Widgets)
            {
                foreach (var page in Form.Document.Pages)
                {
                    var annots = page.Page.Elements.GetArray("/Annots");
                    if (annots == null)
                        continue;
                    for (var i = annots.Elements.Count - 1; i >= 0; i--)
                    {
                        if (ReferenceEquals(PdfLoadedFormFieldCollection.Resolve(annots.Elements[i]), widget))
                            annots.Elements.RemoveAt(i);
                    }
                }
            }
            var parent = PdfLoadedFormFieldCollection.Resolve(Dictionary.Elements["/Parent"]);
            var siblings = parent?.Elements.GetArray("/Kids") ?? Form.AcroForm.Elements.GetArray("/Fields");
            if (siblings == null)
                return;
            for (var i = siblings.Elements.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(PdfLoadedFormFieldCollection.Resolve(siblings.Elements[i]), Dictionary))
                    siblings.Elements.RemoveAt(i);
            }
        }
    }

    /// <summary>Flattens the field widgets found on a page of a new document (imported form pages).</summary>
    internal static class WidgetFlattener
    {
        /// <summary>
        /// Gives a new document whose imported pages carry field widgets a form listing their
        /// top-level fields, so viewers show and edit the values (NeedAppearances).
        /// </summary>
        public static void CollectForm(PdfDocument document)
        {
            var roots = new List<PdfDictionary>();
            foreach (var page in document.Pages)
            {
                var annots = page.Page.Elements.GetArray("/Annots");
                if (annots == null)
                    continue;
                foreach (var item in annots.Elements)
                {
                    var widget = PdfLoadedFormFieldCollection.Resolve(item);
                    if (widget == null || widget.Elements.GetName("/Subtype") != "/Widget")
                        continue;
                    var root = widget;
                    for (var parent = PdfLoadedFormFieldCollection.Resolve(root.Elements["/Parent"]); parent != null; parent = PdfLoadedFormFieldCollection.Resolve(parent.Elements["/Parent"]))
                        root = parent;
                    if (!roots.Any(r => ReferenceEquals(r, root)))
                        roots.Add(root);
                }
            }
            if (roots.Count == 0)
                return;
            var inner = document.Inner;
            var acroForm = inner.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            if (acroForm == null)
            {
                acroForm = new PdfDictionary(inner);
                inner.Internals.AddObject(acroForm);
                inner.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
            }
            var fields = acroForm.Elements.GetArray("/Fields");
            if (fields == null)
            {
                fields = new PdfArray(inner);
                acroForm.Elements["/Fields"] = fields;
            }
            foreach (var root in roots)
            {
                if (root.Reference != null && !fields.Elements.Any(f => ReferenceEquals(PdfLoadedFormFieldCollection.Resolve(f), root)))
                    fields.Elements.Add(root.Reference);
            }
            acroForm.Elements.SetBoolean("/NeedAppearances", true);
            if (!acroForm.Elements.ContainsKey("/DA"))
                acroForm.Elements.SetString("/DA", "/Helv 0 Tf 0 g");
        }

        public static void FlattenPage(PdfPageBase page)
        {
            var annots = page.Page.Elements.GetArray("/Annots");
            if (annots == null)
                return;
            page.Flush();
            using (var gfx = XGraphics.FromPdfPage(page.Page, XGraphicsPdfPageOptions.Append))
            {
                var graphics = new PdfGraphics(() => gfx, page.Size);
                for (var i = annots.Elements.Count - 1; i >= 0; i--)
                {
                    var widget = PdfLoadedFormFieldCollection.Resolve(annots.Elements[i]);
                    if (widget == null || widget.Elements.GetName("/Subtype") != "/Widget")
                        continue;
                    if ((widget.Elements.GetInteger("/F") & 2) == 0)
                        DrawWidget(graphics, widget, page.Size.Height);
                    annots.Elements.RemoveAt(i);
                }
            }
        }

        private static void DrawWidget(PdfGraphics graphics, PdfDictionary widget, float pageHeight)
        {
            var rect = widget.Elements.GetRectangle("/Rect");
            var bounds = new RectangleF((float)rect.X1, pageHeight - (float)rect.Y2, (float)rect.Width, (float)rect.Height);
            var type = (PdfLoadedField.Inherited(widget, "/FT") as PdfName)?.Value;
            if (type == "/Btn")
            {
                if (widget.Elements.GetName("/AS") is { } state && state != "/Off")
                    graphics.DrawString("X", new PdfStandardFont(PdfFontFamily.Helvetica, Math.Max(6, bounds.Height * 0.8f)), PdfBrushes.Black, bounds,
                        new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle));
                return;
            }
            var text = (PdfLoadedField.Inherited(widget, "/V") as PdfString)?.Value;
            if (string.IsNullOrEmpty(text))
                return;
            var q = PdfLoadedField.Inherited(widget, "/Q") is PdfInteger qi ? qi.Value : 0;
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, Math.Max(6, Math.Min(10, bounds.Height * 0.7f)));
            graphics.DrawString(text, font, PdfBrushes.Black, new RectangleF(bounds.X + 2, bounds.Y, Math.Max(1, bounds.Width - 4), bounds.Height),
                new PdfStringFormat(q == 1 ? PdfTextAlignment.Center : q == 2 ? PdfTextAlignment.Right : PdfTextAlignment.Left, PdfVerticalAlignment.Middle));
        }
    }

    public class PdfLoadedTextBoxField : PdfLoadedField
    {
        internal PdfLoadedTextBoxField(PdfLoadedForm form, PdfDictionary dictionary, string name, string fullName)
            : base(form, dictionary, name, fullName)
        {
        }

        public string Text
        {
            get => (Inherited(Dictionary, "/V") as PdfString)?.Value ?? string.Empty;
            set
            {
                Dictionary.Elements.SetString("/V", value ?? string.Empty);
                // The old appearance shows the old value; viewers rebuild it (NeedAppearances).
                foreach (var widget in Widgets)
                    widget.Elements.Remove("/AP");
            }
        }

        public bool Multiline => (FieldFlags & (1 << 12)) != 0;

        public int MaxLength => Inherited(Dictionary, "/MaxLen") is PdfInteger i ? i.Value : 0;

        public PdfTextAlignment TextAlignment => (Inherited(Dictionary, "/Q") as PdfInteger)?.Value switch
        {
            1 => PdfTextAlignment.Center,
            2 => PdfTextAlignment.Right,
            _ => PdfTextAlignment.Left
        };

        /// <summary>
        /// This stub always gives black and ignores the colour in /DA, while Syncfusion takes the
        /// text colour from the field's appearance string.
        /// </summary>
        public PdfColor ForeColor => new(0, 0, 0);
    }

    public class PdfLoadedCheckBoxItem
    {
        private readonly PdfLoadedCheckBoxField _field;
        private readonly PdfDictionary _widget;

        internal PdfLoadedCheckBoxItem(PdfLoadedCheckBoxField field, PdfDictionary widget)
        {
            _field = field;
            _widget = widget;
        }

        /// <summary>Checking an item turns the field's other items off.</summary>
        public bool Checked
        {
            get => _widget.Elements.GetName("/AS") is { } state && state != "/Off";
            set => _field.SetWidgetState(_widget, value);
        }
    }

    public class PdfLoadedCheckBoxField : PdfLoadedField
    {
        internal PdfLoadedCheckBoxField(PdfLoadedForm form, PdfDictionary dictionary, string name, string fullName)
            : base(form, dictionary, name, fullName)
        {
        }

        public List<PdfLoadedCheckBoxItem> Items => Widgets.Select(w => new PdfLoadedCheckBoxItem(this, w)).ToList();

        public bool Checked
        {
            get => Inherited(Dictionary, "/V") is PdfName v && v.Value != "/Off";
            set
            {
                // A field with several widgets is checked on its first one.
                SetWidgetState(Widgets[0], value);
            }
        }

        /// <summary>The name of a widget's "on" appearance (any other than /Off); /Yes when it has none.</summary>
        private static string OnState(PdfDictionary widget)
        {
            var normal = widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
            return normal?.Elements.Keys.FirstOrDefault(k => k != "/Off") ?? "/Yes";
        }

        internal void SetWidgetState(PdfDictionary widget, bool on)
        {
            var onState = OnState(widget);
            foreach (var w in Widgets)
                w.Elements.SetName("/AS", on && ReferenceEquals(w, widget) ? onState : "/Off");
            Dictionary.Elements.SetName("/V", on ? onState : "/Off");
        }

        internal override string DisplayText => null;

        internal override void DrawFlattened(PdfGraphics graphics, PdfDictionary widget, RectangleF bounds)
        {
            if (widget.Elements.GetName("/AS") is not { } state || state == "/Off")
                return;
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, Math.Max(6, bounds.Height * 0.8f));
            graphics.DrawString("X", font, PdfBrushes.Black, bounds, new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle));
        }
    }

    public class PdfLoadedComboBoxField : PdfLoadedField
    {
        internal PdfLoadedComboBoxField(PdfLoadedForm form, PdfDictionary dictionary, string name, string fullName)
            : base(form, dictionary, name, fullName)
        {
        }

        /// <summary>The chosen value (/V).</summary>
        public string SelectedValue
        {
            get => (Inherited(Dictionary, "/V") as PdfString)?.Value;
            set
            {
                Dictionary.Elements.SetString("/V", value ?? string.Empty);
                foreach (var widget in Widgets)
                    widget.Elements.Remove("/AP");
            }
        }

        public bool Editable => (FieldFlags & (1 << 18)) != 0;

        /// <summary>Shows the display text of the chosen option when the options pair export and display values.</summary>
        internal override string DisplayText
        {
            get
            {
                var value = SelectedValue;
                var options = Inherited(Dictionary, "/Opt") as PdfArray;
                if (options == null || value == null)
                    return value;
                foreach (var option in options.Elements)
                {
                    if ((option is PdfReference r ? r.Value : option) is PdfArray pair && pair.Elements.Count == 2 && pair.Elements.GetString(0) == value)
                        return pair.Elements.GetString(1);
                }
                return value;
            }
        }

        /// <summary>Writes a new drop-down field and its widget into the form and onto its page.</summary>
        internal static PdfLoadedComboBoxField CreateIn(PdfLoadedForm form, PdfComboBoxField combo)
        {
            var document = form.Document.Inner;
            var page = combo.Page.Page;
            var pageHeight = (float)page.Height.Point;
            var field = new PdfDictionary(document);
            document.Internals.AddObject(field);
            field.Elements.SetName("/Type", "/Annot");
            field.Elements.SetName("/Subtype", "/Widget");
            field.Elements.SetName("/FT", "/Ch");
            field.Elements.SetString("/T", combo.Name ?? string.Empty);
            var flags = (1 << 17) | (combo.Editable ? 1 << 18 : 0) | (combo.ReadOnly ? 1 : 0) | (combo.Required ? 2 : 0);
            field.Elements.SetInteger("/Ff", flags);
            field.Elements.SetReference("/P", page);
            var bounds = combo.Bounds;
            field.Elements.SetRectangle("/Rect", new PdfSharp.Pdf.PdfRectangle(new XPoint(bounds.Left, pageHeight - bounds.Bottom), new XPoint(bounds.Right, pageHeight - bounds.Top)));
            var size = combo.Font?.Size ?? 0;
            field.Elements.SetString("/DA", $"/Helv {size.ToString(System.Globalization.CultureInfo.InvariantCulture)} Tf 0 g");
            field.Elements.SetInteger("/F", combo.Visibility is PdfFormFieldVisibility.Hidden ? 2 : 4);
            if (!string.IsNullOrEmpty(combo.ToolTip))
                field.Elements.SetString("/TU", combo.ToolTip);
            if (!string.IsNullOrEmpty(combo.MappingName))
                field.Elements.SetString("/TM", combo.MappingName);
            var options = new PdfArray(document);
            foreach (var item in combo.Items)
            {
                var pair = new PdfArray(document);
                pair.Elements.Add(new PdfString(item.Value ?? item.Text ?? string.Empty));
                pair.Elements.Add(new PdfString(item.Text ?? item.Value ?? string.Empty));
                options.Elements.Add(pair);
            }
            field.Elements["/Opt"] = options;
            if (!string.IsNullOrEmpty(combo.SelectedValue))
                field.Elements.SetString("/V", combo.SelectedValue);
            var annots = page.Elements.GetArray("/Annots");
            if (annots == null)
            {
                annots = new PdfArray(document);
                page.Elements["/Annots"] = annots;
            }
            annots.Elements.Add(field.Reference);
            var fields = form.AcroForm.Elements.GetArray("/Fields");
            if (fields == null)
            {
                fields = new PdfArray(document);
                form.AcroForm.Elements["/Fields"] = fields;
            }
            fields.Elements.Add(field.Reference);
            return new PdfLoadedComboBoxField(form, field, combo.Name, combo.Name) { Flatten = combo.Flatten };
        }
    }
}
