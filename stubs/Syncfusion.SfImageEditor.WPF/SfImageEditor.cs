// Stand-in for Syncfusion.UI.Xaml.ImageEditor.SfImageEditor (Syncfusion.SfImageEditor.WPF): shows
// ImageSource; Rotate turns it a quarter turn clockwise; in cropping mode a dragged rectangle marks
// the region Crop keeps; Save renders the edited image as PNG at the given size and hands the
// stream to ImageSaving.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.ImageEditor")]

namespace Syncfusion.UI.Xaml.ImageEditor;

public class ImageSavingEventArgs : EventArgs
{
    public ImageSavingEventArgs(Stream stream) => Stream = stream;

    public Stream Stream { get; }
    public bool Cancel { get; set; }
}

public class SfImageEditor : Grid
{
    private readonly Image _image = new() { Stretch = Stretch.Uniform };
    private readonly Canvas _overlay = new() { Background = Brushes.Transparent };
    private readonly Rectangle _selection = new() { Stroke = Brushes.DodgerBlue, StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 4, 2 }, Visibility = Visibility.Collapsed };
    private BitmapSource _edited;
    private Point _dragStart;
    private bool _dragging;

    public SfImageEditor()
    {
        Children.Add(_image);
        Children.Add(_overlay);
        _overlay.Children.Add(_selection);
        _overlay.MouseLeftButtonDown += OnCropStart;
        _overlay.MouseMove += OnCropDrag;
        _overlay.MouseLeftButtonUp += (_, _) =>
        {
            _dragging = false;
            _overlay.ReleaseMouseCapture();
        };
    }

    public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(SfImageEditor), new PropertyMetadata(null, OnImageSourceChanged));
    public ImageSource ImageSource
    {
        get => (ImageSource)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var editor = (SfImageEditor)d;
        editor._edited = e.NewValue as BitmapSource;
        editor._image.Source = editor._edited;
        editor._selection.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Nothing reads EnablePanning in this stub, so the image never pans, unlike Syncfusion, where
    /// setting it true lets the user pan the image.
    /// </summary>
    public bool EnablePanning { get; set; }

    public bool IsCropping { get; private set; }

    public event EventHandler<ImageSavingEventArgs> ImageSaving;

    public void ToggleCropping()
    {
        IsCropping = !IsCropping;
        _selection.Visibility = Visibility.Collapsed;
    }

    /// <summary>Turns the image a quarter turn clockwise.</summary>
    public void Rotate()
    {
        if (_edited == null)
            return;
        _edited = new TransformedBitmap(_edited, new RotateTransform(90));
        _image.Source = _edited;
    }

    /// <summary>
    /// Keeps the part of the image inside rect (image pixels); an empty rect takes the region
    /// dragged in cropping mode.
    /// </summary>
    public void Crop(Rect rect, bool isEllipse = false)
    {
        if (_edited == null)
            return;
        if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
        {
            if (_selection.Visibility != Visibility.Visible)
                return;
            rect = SelectionInPixels();
        }
        var bounds = Rect.Intersect(rect, new Rect(0, 0, _edited.PixelWidth, _edited.PixelHeight));
        if (bounds.IsEmpty || bounds.Width < 1 || bounds.Height < 1)
            return;
        // isEllipse is ignored, so the kept region is always a rectangle, unlike Syncfusion, which
        // crops to an ellipse when it is true.
        _edited = new CroppedBitmap(_edited, new Int32Rect((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height));
        _image.Source = _edited;
        _selection.Visibility = Visibility.Collapsed;
    }

    /// <summary>Renders the edited image at size as PNG and raises ImageSaving with the stream.</summary>
    public void Save(string fileType, Size size)
    {
        if (_edited == null)
            return;
        BitmapSource output = _edited;
        if (size.Width > 0 && size.Height > 0 && (Math.Abs(size.Width - _edited.PixelWidth) > 0.5 || Math.Abs(size.Height - _edited.PixelHeight) > 0.5))
            output = new TransformedBitmap(_edited, new ScaleTransform(size.Width / _edited.PixelWidth, size.Height / _edited.PixelHeight));
        // fileType is ignored and the stream is always PNG, unlike Syncfusion, which encodes the
        // image in the type it names.
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(output));
        var stream = new MemoryStream();
        encoder.Save(stream);
        stream.Position = 0;
        // Nothing reads Cancel after the handlers return, so raising the event with the stream is
        // all the call does, unlike Syncfusion, where leaving Cancel false lets the editor go on
        // with its own save.
        ImageSaving?.Invoke(this, new ImageSavingEventArgs(stream));
    }

    private void OnCropStart(object sender, MouseButtonEventArgs e)
    {
        if (!IsCropping)
            return;
        _dragStart = e.GetPosition(_overlay);
        _dragging = true;
        _overlay.CaptureMouse();
        Canvas.SetLeft(_selection, _dragStart.X);
        Canvas.SetTop(_selection, _dragStart.Y);
        _selection.Width = 0;
        _selection.Height = 0;
        _selection.Visibility = Visibility.Visible;
    }

    private void OnCropDrag(object sender, MouseEventArgs e)
    {
        if (!_dragging)
            return;
        var p = e.GetPosition(_overlay);
        Canvas.SetLeft(_selection, Math.Min(p.X, _dragStart.X));
        Canvas.SetTop(_selection, Math.Min(p.Y, _dragStart.Y));
        _selection.Width = Math.Abs(p.X - _dragStart.X);
        _selection.Height = Math.Abs(p.Y - _dragStart.Y);
    }

    /// <summary>The dragged rectangle mapped from screen to image pixels.</summary>
    private Rect SelectionInPixels()
    {
        var shown = _image.TransformToAncestor(this).TransformBounds(new Rect(_image.RenderSize));
        if (shown.Width <= 0 || shown.Height <= 0)
            return Rect.Empty;
        var sx = _edited.PixelWidth / shown.Width;
        var sy = _edited.PixelHeight / shown.Height;
        return new Rect((Canvas.GetLeft(_selection) - shown.X) * sx, (Canvas.GetTop(_selection) - shown.Y) * sy, _selection.Width * sx, _selection.Height * sy);
    }
}
