/*
 * Shows an in-memory image in a window. The caller sets ImageStream and the decode size before the
 * window loads, the Loaded handler decodes the stream into the image control, and the button
 * closes the window.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Tools;

public partial class PreviewImageWindow : CogBaseWindow
{
    public int PixelHeight { get; set; }

    public int PixelWidth { get; set; }

    public MemoryStream ImageStream { get; set; }


    public PreviewImageWindow() : base(null)
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (ImageStream == null) return;
        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        // A decode size of zero leaves that dimension unset, and setting only one dimension keeps
        // the image's aspect ratio.
        bitmapImage.DecodePixelHeight = PixelHeight;
        bitmapImage.DecodePixelWidth = PixelWidth;
        bitmapImage.StreamSource = ImageStream;
        bitmapImage.EndInit();
        previewImage6.Source = bitmapImage;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
