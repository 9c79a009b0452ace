/*
 * Lets a user set or clear one picture by pasting, dropping a file or browsing for one, and keeps
 * the shown BitmapSource and its byte form in step. Every input path runs in the same order: load
 * into Image through ImageManagement, derive ImageBytes from Image with the background brush, then
 * execute UpdateDatabaseCommand with a null parameter. Delete instead clears Image and runs
 * DeleteDatabaseCommand. IsReadOnly only governs dropping, by toggling AllowDrop.
 */
using Galteza.Data.Common;
using WelraBex.Common.Image;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelraBex.Controls
{
    /// <summary>
    /// Interaction logic for ChangeImageControl.xaml
    /// </summary>
    public partial class ChangeImageControl : UserControl
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty
            .Register("Image", typeof(BitmapSource), typeof(ChangeImageControl), new PropertyMetadata());
        public BitmapSource Image
        {
            get => (BitmapSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Passed to ImageManagement on every file load; pasted bitmaps are loaded without it.
        /// </summary>
        public static readonly DependencyProperty MaxImageQualityProperty = DependencyProperty
            .Register("MaxImageQuality", typeof(ImageManagement.ImageResolutionSizes), typeof(ChangeImageControl),
                new PropertyMetadata(ImageManagement.ImageResolutionSizes.Original));
        public ImageManagement.ImageResolutionSizes MaxImageQuality
        {
            get => (ImageManagement.ImageResolutionSizes)GetValue(MaxImageQualityProperty);
            set => SetValue(MaxImageQualityProperty, value);
        }

        /// <summary>
        /// Passed both when loading an image and when converting it to bytes; defaults to a white
        /// brush.
        /// </summary>
        public static readonly DependencyProperty TranslateImageBackgroundColorProperty = DependencyProperty
            .Register("TranslateImageBackgroundColor", typeof(SolidColorBrush), typeof(ChangeImageControl),
                new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public SolidColorBrush TranslateImageBackgroundColor
        {
            get => (SolidColorBrush)GetValue(TranslateImageBackgroundColorProperty);
            set => SetValue(TranslateImageBackgroundColorProperty, value);
        }

        /// <summary>
        /// DragOver compares entries against uppercased extensions with their dot, and Browse
        /// builds its filter from them, so entries must be uppercase, e.g. "photo.png" yields
        /// ".PNG", which matches.
        /// </summary>
        public static readonly DependencyProperty SupportedExtensionListProperty = DependencyProperty
            .Register("SupportedExtensionList", typeof(List<string>), typeof(ChangeImageControl), new PropertyMetadata(new List<string>() { ".JPG", ".PNG", ".BMP", ".GIF" }));

        public List<string> SupportedExtensionList
        {
            get => (List<string>)GetValue(SupportedExtensionListProperty);
            set => SetValue(SupportedExtensionListProperty, value);
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty
            .Register("IsReadOnly", typeof(bool), typeof(ChangeImageControl), new PropertyMetadata(IsReadOnlyChangedPropertyHandler));

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Runs only when the value changes, so the default false leaves AllowDrop alone; setting
        /// true turns off AllowDrop, which stops Drop and DragOver from firing.
        /// </summary>
        private static void IsReadOnlyChangedPropertyHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeImageControl changeImageControl = (ChangeImageControl)sender;
            changeImageControl.AllowDrop = !(bool)e.NewValue;
        }

        /// <summary>
        /// Byte form of Image, rewritten after every load; Delete_Click leaves it unchanged.
        /// </summary>
        public static readonly DependencyProperty ImageBytesProperty = DependencyProperty
            .Register("ImageBytes", typeof(byte[]), typeof(ChangeImageControl), new PropertyMetadata());
        public byte[] ImageBytes
        {
            get => (byte[])GetValue(ImageBytesProperty);
            set => SetValue(ImageBytesProperty, value);
        }

        /// <summary>
        /// Executed with a null parameter only after Image and ImageBytes both hold the new
        /// picture; with no command bound, nothing beyond the two properties changes.
        /// </summary>
        public static readonly DependencyProperty UpdateDatabaseCommandProperty = DependencyProperty
            .Register("UpdateDatabaseCommand", typeof(ICommand), typeof(ChangeImageControl), new PropertyMetadata());
        public ICommand UpdateDatabaseCommand
        {
            get => (ICommand)GetValue(UpdateDatabaseCommandProperty);
            set => SetValue(UpdateDatabaseCommandProperty, value);
        }

        public static readonly DependencyProperty DeleteDatabaseCommandProperty = DependencyProperty
            .Register("DeleteDatabaseCommand", typeof(ICommand), typeof(ChangeImageControl), new PropertyMetadata());
        public ICommand DeleteDatabaseCommand
        {
            get => (ICommand)GetValue(DeleteDatabaseCommandProperty);
            set => SetValue(DeleteDatabaseCommandProperty, value);
        }

        public ChangeImageControl()
        {
            InitializeComponent();
        }

        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            // The two branches exclude each other: a raw bitmap is used only when no file list is
            // present, otherwise the first listed file is loaded as a drop would be. Any exception
            // ends in an error box, and steps already done, such as a new Image, are not undone.
            try
            {
                if (Clipboard.ContainsImage() && !Clipboard.ContainsFileDropList())
                {
                    Image = ImageManagement.PasteImageFromClipboard();
                    ImageBytes = ImageManagement.GetByteArrayFromImageSource(Image, TranslateImageBackgroundColor);
                    UpdateDatabaseCommand?.Execute(null);
                }

                if (Clipboard.ContainsFileDropList())
                {
                    var fileDropList = (string[])Clipboard.GetData(DataFormats.FileDrop);
                    // Only the first file is used; a null or empty list leaves everything
                    // unchanged.
                    if (fileDropList != null && fileDropList.Length > 0)
                    {
                        Image = ImageManagement.GetImageSourceFromImageFile(fileDropList[0], 
                            TranslateImageBackgroundColor, MaxImageQuality);
                        ImageBytes = ImageManagement.GetByteArrayFromImageSource(Image, TranslateImageBackgroundColor);
                        UpdateDatabaseCommand?.Execute(null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("There was an error when trying to save the image file to the database. " +
                    "The error is: " + ex.Message, "Error saving image", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void changeImageControl_Drop(object sender, DragEventArgs e)
        {
            // Drops without file paths are ignored; of several files only the first is loaded.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            var fileNames = e.Data.GetData(DataFormats.FileDrop) as string[] ?? System.Array.Empty<string>();
            Image = ImageManagement.GetImageSourceFromImageFile(fileNames[0], TranslateImageBackgroundColor, 
                MaxImageQuality);
            ImageBytes = ImageManagement.GetByteArrayFromImageSource(Image, TranslateImageBackgroundColor);
            UpdateDatabaseCommand?.Execute(null);
        }

        private void changeImageControl_DragOver(object sender, DragEventArgs e)
        {
            // Starts valid; non-file data, or any path whose uppercased extension is missing from
            // SupportedExtensionList, makes it invalid. An empty path array stays valid because
            // Any finds nothing.
            var isValid = true;

            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                var filePaths = e.Data.GetData(DataFormats.FileDrop, true) as string[] ?? System.Array.Empty<string>();
                if (filePaths.Any(filename => !SupportedExtensionList.Contains(Path.GetExtension(filename).ToUpperInvariant())))
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }

            // Valid drags keep the default effect; invalid ones get None and are marked handled so
            // the cursor shows no drop.
            if (isValid) return;
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            // The filter is one pattern group; the default list gives "Image Files
            // |*.JPG;*.PNG;*.BMP;*.GIF;". ClientGuid gives this dialog its own remembered folder
            // and settings.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                Title = "Open Image File",
                Filter = SupportedExtensionList.Aggregate("Image Files |", (current, ext) => current + "*" + ext + ";"),
                ClientGuid = FileDialogGuids.ChangeImageControl
            };

            // Cancelling returns null, which GetValueOrDefault turns into false, so nothing
            // changes.
            if (!openFileDialog.ShowDialog().GetValueOrDefault()) return;
            Image = ImageManagement.GetImageSourceFromImageFile(openFileDialog.FileName, TranslateImageBackgroundColor,
                MaxImageQuality);
            ImageBytes = ImageManagement.GetByteArrayFromImageSource(Image, TranslateImageBackgroundColor);

            UpdateDatabaseCommand?.Execute(null);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Only Image is cleared; removing stored data is left to DeleteDatabaseCommand.
            Image = null;
            DeleteDatabaseCommand?.Execute(null);
        }
    }
}
