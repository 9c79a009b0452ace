/*
 * Drives a WPF scanning window. It lists scanners found through NAPS2, both default-driver and
 * TWAIN devices, and fills paper-source, color, resolution and page-size choices from the chosen
 * device's capabilities. It runs scans into a list of frozen PNG bitmaps, lets the user adjust the
 * brightness, contrast, rotation and crop of one selected image, and saves the list as one or
 * several temporary PDFs that are handed to a document manager. Selection changes cascade: a new
 * device loads its caps and rebuilds the paper sources, and a new paper source rebuilds the other
 * three lists, keeping earlier choices where they still exist. OnLoadedAsync must run before the
 * commands, because it creates the scan controller, the database connection, the document manager
 * and the link table they depend on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using NAPS2.Scan;
using NAPS2.Images.Transforms;
using NAPS2.Images;
using NAPS2.Images.Wpf;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using Galteza.Data;
using Syncfusion.Shared;
using Syncfusion.Windows.Controls.Notification;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.UI.Xaml.ImageEditor;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.IO;
using System.IO.Hashing;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WahooORM;
using System.Xml.Serialization;

namespace CogDocumentManager.Modules
{
    public partial class ScanViewModel : CogUiFramework.CogUiBase.CogWindow.CogBaseWindowViewModel
    {
        #region Data

        /// <summary>
        /// Page sizes offered in the size combobox. When the device reports a scan area, only the
        /// sizes that fit are shown. Otherwise every size is shown. The display strings are what
        /// saved settings store and restore.
        /// </summary>
        private readonly ComboBoxEntry[] _allPageSizes = [
            new("Letter", PageSize.Letter),
            new("Legal", PageSize.Legal),
            new("A3", PageSize.A3),
            new("A4", PageSize.A4),
            new("A5", PageSize.A5),
            new("B4", PageSize.B4),
            new("B5", PageSize.B5)
        ];
        /// <summary>
        /// Fallback resolutions, used only when no per-source caps are available, either because
        /// the device lookup failed or because the chosen source has no caps entry.
        /// </summary>
        private readonly List<int> _defaultDpiList = [
            100, 150, 200, 300, 400, 600, 800, 1200
        ];

        #endregion

        #region Observable Properties

        /// <summary>
        /// Replaced as a whole from ScanLoadParameters in OnLoadedAsync when categories are
        /// supplied.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<DocumentCategoryTypes> _categoryList = new();

        [ObservableProperty]
        private ScanDevice? _selectedDevice;
        /// <summary>
        /// Queued on the dispatcher and not awaited, so the setter returns before the caps are
        /// loaded. SetAvailablePaperSourceCapsAsync catches and reports its own errors, so the
        /// discarded task does not carry unobserved failures from that method.
        /// </summary>
        partial void OnSelectedDeviceChanged(ScanDevice? value)
        {
            _ = Application.Current.Dispatcher.InvokeAsync(async Task () =>
            {
                await SetAvailablePaperSourceCapsAsync(value);
            });
        }

        [ObservableProperty]
        private PaperSource? _selectedPaperSource;
        /// <summary>
        /// Rebuilds the color, DPI and page-size lists from the chosen source's caps in
        /// _deviceCaps, then restores the previous selections where the new lists still hold them.
        /// A null source returns at once and leaves every list untouched.
        /// </summary>
        partial void OnSelectedPaperSourceChanged(PaperSource? value)
        {
            if(!value.HasValue){ return; }

            try
            {
                //Store the user's current selections in temp variables
                var origColorMode = SelectedColorMode;
                var origResolution = SelectedResolution;
                var origPageSize = SelectedPageSize;

                //Clear out the combobox lists
                ColorList.Clear();
                DpiList.Clear();
                PageSizeList.Clear();

                // capsModel stays null when _deviceCaps is null, or when the source is not one of
                // the three handled cases (for example Auto), or when the device has no caps for
                // it. Each of these leads to the full default lists in the else branch.
                PerSourceCaps? capsModel = null;
                if (value.HasValue)
                {
                    switch (value.Value)
                    {
                        case PaperSource.Feeder:
                            capsModel = _deviceCaps?.FeederCaps ?? null;
                            break;
                        case PaperSource.Flatbed:
                            capsModel = _deviceCaps?.FlatbedCaps ?? null;
                            break;
                        case PaperSource.Duplex:
                            capsModel = _deviceCaps?.DuplexCaps ?? null;
                            break;
                    }
                }

                if(capsModel != null)
                {
                    // Determine which color options the device supports
                    if (capsModel.BitDepthCaps?.SupportsColor ?? false)
                    {
                        // Entries are added in the order Color, Grayscale, Black and White. The
                        // first supported one becomes the fallback selection when the previous
                        // color mode is gone.
                        ColorList.Add(new ComboBoxEntry("Color", BitDepth.Color));
                    }
                    if (capsModel.BitDepthCaps?.SupportsGrayscale ?? false)
                    {
                        ColorList.Add(new ComboBoxEntry("Grayscale", BitDepth.Grayscale));
                    }
                    if (capsModel.BitDepthCaps?.SupportsBlackAndWhite ?? false)
                    {
                        ColorList.Add(new ComboBoxEntry("Black and White", BitDepth.BlackAndWhite));
                    }

                    // Determine the device's available resolutions
                    if (capsModel.DpiCaps?.CommonValues is not null)
                    {
                        // DPI entries keep the order CommonValues gives them. The fallback search
                        // for a resolution below relies on that order for its "first above" and
                        // "last below" picks.
                        foreach (int dpi in capsModel.DpiCaps.CommonValues)
                        {
                            DpiList.Add(new ComboBoxEntry($"{dpi} DPI", dpi));
                        }
                    }

                    // Determine the device's supported paper sizes
                    var scanArea = capsModel.PageSizeCaps?.ScanArea;
                    if (scanArea is not null)
                    {
                        foreach (ComboBoxEntry pageSize in _allPageSizes)
                        {
                            // A size is kept only if both its width and height fit within the scan
                            // area. For example, an area of about 216 by 297 mm keeps Letter
                            // (about 216 by 279), A4 (210 by 297), A5 and B5. It drops Legal
                            // (about 356 tall), A3 and B4.
                            if ((pageSize.DataItem as PageSize)?.WidthInMm <= scanArea.WidthInMm
                                && (pageSize.DataItem as PageSize)?.HeightInMm <= scanArea.HeightInMm)
                            {
                                PageSizeList.Add(pageSize);
                            }
                        }
                    }
                }
                else
                {
                    // Without caps, every color mode, the fixed DPI list and every page size are
                    // offered, so the user can still pick any setting.
                    ColorList.Add(new ComboBoxEntry("Color", BitDepth.Color));
                    ColorList.Add(new ComboBoxEntry("Grayscale", BitDepth.Grayscale));
                    ColorList.Add(new ComboBoxEntry("Black and White", BitDepth.BlackAndWhite));
                    foreach (int dpi in _defaultDpiList)
                    {
                        DpiList.Add(new ComboBoxEntry($"{dpi} DPI", dpi));
                    }
                    foreach (var pageSize in _allPageSizes)
                    {
                        PageSizeList.Add(pageSize);
                    }
                }

                //Reassign selected initially selected items in the color, resolution, and page size comboboxes
                SelectedColorMode = (ColorList.FirstOrDefault(fd => ((fd.DataItem as BitDepth?) == origColorMode)))?.DataItem as BitDepth?;
                if (SelectedColorMode == null)
                {
                    SelectedColorMode = (ColorList.FirstOrDefault())?.DataItem as BitDepth?;
                }

                // Resolution fallback chain: the previous value, then 300, then the first entry
                // above 300, then the last entry below 300. For example, with [150, 600, 1200] and
                // a previous value of 200, neither 200 nor 300 is found, so 600 is chosen. With an
                // empty list the result stays null, and DoScanAsync then uses 300.
                SelectedResolution = (DpiList.FirstOrDefault(fd => ((fd.DataItem as int?) == origResolution)))?.DataItem as int?;
                if (SelectedResolution == null)
                {
                    SelectedResolution = (DpiList.FirstOrDefault(fd => ((fd.DataItem as int?) == 300)))?.DataItem as int?;
                }
                if (SelectedResolution == null)
                {
                    SelectedResolution = (DpiList.FirstOrDefault(fd => fd.DataItem as int? > 300))?.DataItem as int?;
                }
                if (SelectedResolution == null)
                {
                    SelectedResolution = (DpiList.LastOrDefault(ld => ld.DataItem as int? < 300))?.DataItem as int?;
                }

                // This compares by the display name, which is what saved settings store, so a
                // restored size matches its entry in _allPageSizes.
                SelectedPageSize = PageSizeList.FirstOrDefault(fd => fd.DisplayString == origPageSize?.DisplayString);
                // Falls back to the first size that fit. This stays null when the scan area
                // excluded every size, and then no page size is passed to the scan.
                if (SelectedPageSize == null)
                {
                    SelectedPageSize = PageSizeList.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported. The lists may stay partly filled, and the selections
                // may keep whatever was assigned before the failure.
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    $"An error occurred while loading available settings for the selected device and paper source.",
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        [ObservableProperty]
        private ComboBoxEntry _selectedPageSize;

        /// <summary>
        /// A null resolution becomes 300 DPI at scan time, and a null color mode (below) becomes
        /// Black and White.
        /// </summary>
        [ObservableProperty]
        private int? _selectedResolution;

        [ObservableProperty]
        private BitDepth? _selectedColorMode;

        /// <summary>
        /// Holds both the image on display and any unapplied edit preview. Slider edits assign
        /// freshly rendered bitmaps here that are not in ImageList until FinishApply writes them
        /// back.
        /// </summary>
        [ObservableProperty]
        private BitmapImage? _selectedScan;
        /// <summary>
        /// A real selection (_isNewSelectedScan true) rebuilds _editImage from the new image and
        /// records its position in ImageList. Slider previews lower the flag, so a preview neither
        /// becomes the new edit base nor moves the index. Preview bitmaps are not in the list, and
        /// IndexOf, which matches by reference for these DependencyObject instances, would return
        /// -1 for them anyway. Null clears _editImage first, so the slider resets that follow find
        /// no image and render nothing.
        /// </summary>
        partial void OnSelectedScanChanged(BitmapImage? value)
        {
            if (value != null)
            {
                if (_isNewSelectedScan)
                {
                    //Reset the edit image to match the new selected scan
                    _editImage = new WpfImage(new WriteableBitmap(value));
                    //Set the value of the selected scan index
                    int index = ImageList.IndexOf(value);
                    if (index != -1)
                    {
                        _selectedScanIndex = index;
                    }
                }
            }
            else
            {
                _editImage = null;
                _selectedScanIndex = 0;
                BrightnessValue = 1000;
                ContrastValue = 1000;
            }

            // Panning is switched back on after every image change, whether it is a selection, a
            // preview or a clear.
            if (WpfWindow is ScanWindow scWin)
            {
                scWin.Editor.EnablePanning = true;
            }
        }

        [ObservableProperty]
        private bool _isCropping;

        /// <summary>
        /// Slider value where 1000 is neutral. The transform amount is value - 1000, so 1150
        /// brightens by 150 and 900 darkens by 100.
        /// </summary>
        [ObservableProperty]
        private double _brightnessValue = 1000;
        partial void OnBrightnessValueChanged(double value)
        {
            // The flag is lowered around the call so the SelectedScan assignment inside
            // AdjustBrightness counts as a preview and keeps the current edit base and index.
            _isNewSelectedScan = false;
            AdjustBrightness(value - 1000);
            _isNewSelectedScan = true;

            if (WpfWindow is ScanWindow scWin)
            {
                scWin.Editor.EnablePanning = true;
            }
        }
        
        /// <summary>
        /// Same scale as brightness: 1000 is neutral, and value - 1000 is passed to the contrast
        /// transform.
        /// </summary>
        [ObservableProperty]
        private double _contrastValue = 1000;
        partial void OnContrastValueChanged(double value)
        {
            // Lowers the flag for the same reason as the brightness handler, so the rendered
            // contrast preview does not replace the edit base.
            _isNewSelectedScan = false;
            AdjustContrast(value - 1000);
            _isNewSelectedScan = true;

            if (WpfWindow is ScanWindow scWin)
            {
                scWin.Editor.EnablePanning = true;
            }
        }

        [ObservableProperty]
        private string _progressMsg = string.Empty;
        
        /// <summary>
        /// Scan progress from 0 to 100, set by Controller_PageProgress from the controller's
        /// fractional progress.
        /// </summary>
        [ObservableProperty]
        private double _progress = 0;
        
        /// <summary>
        /// True builds one PDF containing every image. False builds one PDF per image.
        /// </summary>
        [ObservableProperty]
        private bool _isSinglePdf = true;
        
        /// <summary>
        /// When false, only the first saved file gets a link or relink. When true, every file does.
        /// </summary>
        [ObservableProperty]
        private bool _isLinkAll = false;

        /// <summary>
        /// Passed to ScanOptions, and also makes ScanAsync scan directly without showing the
        /// progress window.
        /// </summary>
        [ObservableProperty]
        private bool _useNativeUi = false;

        /// <summary>
        /// Category written into each new link row. A null value is cast through the enum's default
        /// value.
        /// </summary>
        [ObservableProperty]
        private DocumentCategoryTypes? _selectedCategoryId = DocumentCategoryTypes.Other;

        [ObservableProperty]
        private DateTime? _effDate;
        
        #endregion

        #region Properties

        /// <summary>
        /// Filled once in OnLoadedAsync, default-driver devices first and TWAIN devices after them.
        /// </summary>
        public ObservableCollection<ScanDevice> DeviceList { get; } = new();
        public ObservableCollection<ComboBoxEntry> PageSizeList { get; } = new();
        public ObservableCollection<PaperSource> PaperSourceList { get; } = new();
        public ObservableCollection<ComboBoxEntry> DpiList { get; } = new();
        public ObservableCollection<ComboBoxEntry> ColorList { get; } = new();
        /// <summary>
        /// Scanned pages as frozen BitmapImages backed by PNG streams. CreatePdfFromImages reads
        /// each entry's StreamSource, so every entry must keep its stream.
        /// </summary>
        public ObservableCollection<BitmapImage> ImageList { get; } = new();

        #endregion

        #region Fields

        /// <summary>
        /// Caps of the selected device, or null when the lookup failed.
        /// OnSelectedPaperSourceChanged reads it, so it must be set before the paper source
        /// changes.
        /// </summary>
        private ScanCaps? _deviceCaps;
        
        /// <summary>
        /// Unadjusted base image for the sliders. Each slider move clones it and applies a single
        /// transform, so repeated moves of the same slider do not stack.
        /// </summary>
        private WpfImage? _editImage;
        
        private bool _isNewSelectedScan = true;
        /// <summary>
        /// Mark which slider has an unapplied preview. Moving the other slider, rotating or
        /// cropping first rebuilds _editImage from the displayed image, which still holds that
        /// preview, and then clears both flags.
        /// </summary>
        private bool _isBrightnessChanged = false;
        private bool _isContrastChanged = false;
        
        /// <summary>
        /// Set by ApplyChanges so that SetStream commits the editor's output through FinishApply
        /// instead of only toggling crop mode.
        /// </summary>
        private bool _isApply = false;
        
        /// <summary>
        /// Position in ImageList of the image being edited. FinishApply writes back to it, and
        /// Reset and RemoveScan fall back on it.
        /// </summary>
        private int _selectedScanIndex = 0;

        /// <summary>
        /// Taken from ScanLoadParameters. When set, saved files take over the parent's existing
        /// links instead of getting new link rows.
        /// </summary>
        private int? _parentDocumentId = null;
        private AssociatedRecord? _ownerRecord = null;

        #endregion

        #region ORM

        /// <summary>
        /// Replaced in OnLoadedAsync by the connection from StaticData.CreateWahooConnection, which
        /// the tables and the relink query then use.
        /// </summary>
        private ISqlInterfaceCalls _wahooConnection = new DirectSqlCalls(string.Empty);
        /// <summary>
        /// Created in OnLoadedAsync for device listing and caps lookups, and replaced by a new
        /// controller on each DoScanAsync run.
        /// </summary>
        private ScanController? _scanController;
        /// <summary>
        /// The scanning context from OnLoadedAsync, kept open until OnClosingAsync disposes it.
        /// </summary>
        private ScanningContext? _scanningContext;
        private IDocumentManager? _documentManager;

        private WahooTable<DocumentFile> MetadataTable { get; } = new WahooTable<DocumentFile>();
        private WahooTable<DocumentLinks> DocumentLinksTable { get; } = new WahooTable<DocumentLinks>();

        #endregion

        #region Commands

        [RelayCommand]
        public void RemoveScan()
        {
            if (SelectedScan is null){ return; }
            // Removes the selected image by reference. If it is not in the list, as with an
            // unapplied preview, the entry at _selectedScanIndex is removed instead when that
            // index is in range.
            if (!ImageList.Remove(SelectedScan) && _selectedScanIndex < ImageList.Count)
            {
                ImageList.RemoveAt(_selectedScanIndex);
            }
        }
               
        [RelayCommand]
        public void CloseWindow()
        {
            WpfWindow.Close();
        }

        /// <summary>
        /// With the native UI, scans at once with a token nobody cancels and no progress window.
        /// Otherwise the progress window opens modally with this view model as its data context, so
        /// it binds to Progress, ProgressMsg and the generated scan and cancel commands. Progress
        /// is reset after the dialog closes.
        /// </summary>
        [RelayCommand]
        public async Task ScanAsync()
        {
            try
            {
                ShowBusy("Scanning document");
                if (UseNativeUi)
                {
                    var tokenSource = new CancellationTokenSource();
                    var token = tokenSource.Token;
                    // The null window is safe for DoScanAsync, because every window access there
                    // goes through win?. or a null check.
                    await DoScanAsync(default!, token);
                }
                else
                {
                    // The window is resolved from the app's service container. If it does not
                    // resolve to a ScanProgressWindow, nothing is scanned and only the busy
                    // indicator is hidden.
                    if (App.GetIoC().GetService(typeof(ScanProgressWindow)) is ScanProgressWindow scanWin)
                    {
                        scanWin.Tag = this;
                        scanWin.DataContext = this;
                        scanWin.Owner = WpfWindow;
                        scanWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        scanWin.SaveWindowPosition = false;
                        scanWin.ShowMinimizeButton = false;
                        scanWin.ShowDialog();
                        Progress = 0;
                        ProgressMsg = string.Empty;
                    }
                }
                HideBusy();
            }
            catch(Exception ex)
            {
                HideBusy(true);
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while preparing to scan. Please try again.", "Scan Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        /// <summary>
        /// IncludeCancelCommand makes the toolkit also generate a cancel command that cancels this
        /// token. The scan collects every page first and only then converts them into ImageList, so
        /// an error or cancellation adds nothing. On success the last new image is selected and the
        /// dialog gets DialogResult true.
        /// </summary>
        [RelayCommand(IncludeCancelCommand = true)]
        public async Task DoScanAsync(ScanProgressWindow win, CancellationToken token)
        {
            try
            {
                // The NAPS2 images are converted to bitmaps inside this using block, before the
                // context that produced them is disposed.
                using (var scanningContext = new ScanningContext(new WpfImageContext()))
                {
                    _scanController = new ScanController(scanningContext);
                    // Unset choices fall back to Auto source, 300 DPI and Black and White.
                    // PageSize becomes null when no size entry is selected.
                    var options = new ScanOptions
                    {
                        Device = SelectedDevice,
                        PaperSource = SelectedPaperSource ?? PaperSource.Auto,
                        PageSize = SelectedPageSize?.DataItem as PageSize,
                        Dpi = SelectedResolution ?? 300,
                        BitDepth = SelectedColorMode ?? BitDepth.BlackAndWhite,
                        AutoDeskew = true,
                        UseNativeUI = UseNativeUi
                    };

                    // TWAIN devices need the Win32 worker set up on this context before scanning.
                    if (SelectedDevice?.Driver == Driver.Twain)
                    {
                        scanningContext.SetUpWin32Worker();
                    }

                    // Shown until the first PageProgress event replaces it.
                    ProgressMsg = "Scanning Page 1";
                    var processedImages = new List<ProcessedImage>();

                    bool hideWin = false;

                    try
                    {
                        // The handler is removed in the finally block, so it is detached whether
                        // the scan completes or throws.
                        _scanController.PageProgress += Controller_PageProgress;
                        await foreach (var img in _scanController.Scan(options, token))
                        {
                            processedImages.Add(img);
                        }
                    }
                    catch (NAPS2.Scan.Exceptions.DeviceNotFoundException ex)
                    {
                        hideWin = true;
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            "No scanner found. Please connect a scanner and try again.", "No Scan Device",
                            MessageBoxButton.OK, MessageBoxImage.Error, ex);
                        win?.Close();
                    }
                    catch (NAPS2.Scan.Exceptions.DeviceOfflineException ex)
                    {
                        hideWin = true;
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            "Scanner is offline. Please ensure scanner is turned on and connected and try again.", "Scanner Offline",
                            MessageBoxButton.OK, MessageBoxImage.Error, ex);
                        win?.Close();
                    }
                    catch (NAPS2.Scan.Exceptions.DeviceBusyException ex)
                    {
                        hideWin = true;
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            "The selected scanner is currently busy. Please wait for the scanner to finish its current task and try again.", "Scanner Busy",
                            MessageBoxButton.OK, MessageBoxImage.Error, ex);
                        win?.Close();
                    }
                    catch (NAPS2.Scan.Exceptions.DeviceFeederEmptyException ex)
                    {
                        hideWin = true;
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            "No documents are loaded in the scan feeder. Please load a document in the feeder and try again.", "Scanner Feeder Empty",
                            MessageBoxButton.OK, MessageBoxImage.Error, ex);
                        win?.Close();
                    }
                    catch (NAPS2.Scan.Exceptions.AlreadyHandledDriverException)
                    {
                        // Closes without showing any message of its own.
                        hideWin = true;
                        win?.Close();
                    }
                    catch (Exception ex)
                    {
                        hideWin = true;
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            "An error occurred during document scan. Please try again.", "Scan Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, ex);
                        win?.Close();
                    }
                    finally
                    {
                        _scanController.PageProgress -= Controller_PageProgress;
                    }

                    // On an error or a cancellation, any pages already collected are dropped
                    // rather than added to ImageList.
                    if (hideWin || token.IsCancellationRequested)
                    {
                        win?.Close();
                    }
                    else if (processedImages.Count > 0)
                    {
                        foreach (ProcessedImage img in processedImages)
                        {
                            // Each page is re-encoded as PNG into a memory stream that stays as
                            // the bitmap's StreamSource for the PDF step. Position is reset so
                            // decoding starts at the first byte. Freeze lets the bitmap be read
                            // from the Task.Run threads used when saving, and the NAPS2 image is
                            // disposed once copied.
                            BitmapImage bitmap = new();
                            bitmap.BeginInit();
                            bitmap.StreamSource = img.SaveToMemoryStream(ImageFileFormat.Png);
                            bitmap.StreamSource.Position = 0;
                            bitmap.EndInit();
                            bitmap.Freeze();
                            ImageList.Add(bitmap);
                            img.Dispose();
                        }

                        // Selecting the last image runs OnSelectedScanChanged, which rebuilds the
                        // edit base and index for it.
                        SelectedScan = ImageList.LastOrDefault();

                        //Give the retrieved images to the view model and close the progress window
                        if (win is not null)
                        {
                            // Setting DialogResult ends ShowDialog in ScanAsync, which then resets
                            // the progress display.
                            win.DialogResult = true;
                            win.Close();
                        }
                    }
                    else
                    {
                        // Reached when the scan finished without an exception, was not cancelled,
                        // and returned no pages.
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            "No documents were scanned. Please ensure that the scanner is turned on and the documents are properly loaded.", "No Scan",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        win?.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while attempting to scan the document. Please try again.", "Scan Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        [RelayCommand]
        public async Task<bool> SaveScansAsPdfAsync(ObservableCollection<BitmapImage> pimages)
        {
            ShowBusy("Saving Scans");
            //Generate the PDF(s)
            if (!pimages.Any())
            {
                HideBusy();
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "There are no scans to save", "No Scans",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (_documentManager is null)
            {
                HideBusy();

                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "The document manager did not load properly. Please reload the document manager and try again.", "Document Manager Not Loaded",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                // PDF building runs off the UI thread. CreatePdfFromImages does its work
                // synchronously and returns a completed task.
                List<string> fileList = await Task.Run(async Task<List<string>> () =>
                {
                    return await CreatePdfFromImages(pimages);
                });

                // Each temporary PDF is added to the document manager with a description naming
                // the device and the current time, plus the parent id and the owner's Soe.
                await Task.Run(async Task () =>
                {
                    //For each file created (one per scan if PDF Per Image selected, one file if Single PDF selected)
                    for (int x = 0; x < fileList.Count; x++)
                    {

                        //Save to the document manager
                        DocumentManagerResults docRslts = await _documentManager.AddDocumentManagerFileAsync(
                            fileList[x], StaticData.GaltezaUserId, $"Scan from {SelectedDevice?.Name ?? "Scanner"} {DateTime.Now}",
                            string.Empty, _parentDocumentId, _ownerRecord?.Soe);

                        //Link files
                        if (IsLinkAll || x == 0)
                        {
                            // Only the first file is linked unless IsLinkAll is set. Without a
                            // parent document, a link row is built from the owner record, if there
                            // is one. With a parent, the parent's links are moved to the new file.
                            // In both the linked and unlinked branches the temporary file is
                            // deleted once the document manager has it.
                            if (_parentDocumentId == null)
                            {

                                if (_ownerRecord != null)
                                {
                                    int fileId = docRslts.FileId;
                                    // A FileId of -1 is treated as no stored file, so no link row
                                    // is built.
                                    if (fileId != -1)
                                    {
                                        var row = DocumentLinksTable.NewRow();
                                                    

                                        row.Soe = _ownerRecord.Soe ?? string.Empty;
                                        // A reference type is kept only when its paired number is
                                        // present, and the number only when its type is present.
                                        // For example, PrimaryRefType set with a null
                                        // PrimaryRefInt gives null for both RefType1 and RefInt1.
                                        row.RefType1 = _ownerRecord.PrimaryRefInt == null ? null : _ownerRecord.PrimaryRefType;
                                        row.RefInt1 = _ownerRecord.PrimaryRefType == null ? null : _ownerRecord.PrimaryRefInt;
                                        row.RefType2 = _ownerRecord.SecondaryRefInt == null ? null : _ownerRecord.SecondaryRefType;
                                        row.RefInt2 = _ownerRecord.SecondaryRefType == null ? null : _ownerRecord.SecondaryRefInt;
                                        // GetValueOrDefault turns a null category into the enum's
                                        // default value before the int cast.
                                        row.CategoryId = (int)SelectedCategoryId.GetValueOrDefault();
                                        row.EffDate = EffDate;
                                        row.LinkDescription = _ownerRecord.Identifier;
                                        row.LinkedBy = StaticData.GaltezaUserId;
                                        row.LinkDate = DateTime.Today;
                                        row.DocumentFileId = fileId;
                                    }

                                }
                            }
                            else
                            {
                                // Repoints every link row that references the parent document to
                                // the new file id, so existing links follow the newest scan.
                                if (docRslts.FileId != -1)
                                {
                                    //Link the files
                                    await _wahooConnection.ExecuteNonQueryAsync($"UPDATE {nameof(DocumentLinks)} SET DocumentFileId = {docRslts.FileId} WHERE DocumentFileId = {_parentDocumentId}");
                                }
                            }

                            //Delete the temp files
                            File.Delete(fileList[x]);
                        }
                        else
                        {
                            //Delete the temp file
                            File.Delete(fileList[x]);
                        }
                    }
                });


                // Sends the link rows collected in DocumentLinksTable once all files are
                // processed. The scans are then cleared, which also resets the editor state.
                await DocumentLinksTable.UpdateAsync();
                ClearScans();

                HideBusy();

                return true;
            }
            catch(Exception ex)
            {
                // On failure the scans stay in ImageList, so the user can retry the save.
                HideBusy(true);
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while saving to the document manager. Please try again.", "Document Manager Save Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);

                return false;
            }
        }

        [RelayCommand]
        private async Task SaveScanSettingsAsync()
        {
            // Serializes the current choices to XML in AppSettings and saves them for the current
            // user. The page size is stored only by its display string, and OnLoadedAsync turns it
            // back into a size with PageSize.Parse.
            try
            {
                var userScannerConfig = new UserScannerSettings
                {
                    Device = SelectedDevice,
                    Source = SelectedPaperSource,
                    Size = SelectedPageSize?.DisplayString,
                    Resolution = SelectedResolution,
                    ColorMode = SelectedColorMode,
                    UseNativeUi = UseNativeUi
                };

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // The empty prefix and namespace pair stops the serializer from writing the
                // default xsi and xsd namespace declarations on the root element.
                ns.Add("", "");
                XmlSerializer scannerSettingsSerializer = new XmlSerializer(typeof(UserScannerSettings));
                StringBuilder sb = new StringBuilder();
                // The writer is disposed before the builder is read, so all of its output has been
                // flushed into sb.
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sb))
                {
                    scannerSettingsSerializer.Serialize(writer, userScannerConfig, ns);
                }
                AppSettings.UsrScannerSettings = sb.ToString().Trim();

                await AppSettings.SaveSettings(StaticData.GaltezaUserId, _wahooConnection);

                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "Scan settings saved successfully.", "Scan Settings Saved",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while attempting to save the scan settings.", "Scan Settings Save Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        [RelayCommand]
        public void ClearScans()
        {
            // Setting SelectedScan to null, through OnSelectedScanChanged, clears the edit base,
            // the index and both sliders.
            ImageList.Clear();
            SelectedScan = null;
        }

        [RelayCommand]
        public async Task Done()
        {
            //Check if the document manager scans collection is empty
            bool isEmpty = !ImageList.Any();

            //If it is not empty, ask the user if they would like to save the scans before closing
            if (!isEmpty && CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show
                (WpfWindow, "You have unsaved scans in your list. Would you like to save before closing the current window?",
                "Unsaved Scans", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                if (!await SaveScansAsPdfAsync(ImageList))
                {
                    return;
                }
            }

            //Close the document scanner window
            WpfWindow.Close();
        }

        //Image Editor Controls

        [RelayCommand]
        private void ApplyChanges(SfImageEditor editor)
        {
            // Sets _isApply so the commit happens at the end. When cropping, DoCrop saves the
            // editor's result, and SetStream, given that stream, calls FinishApply. Otherwise the
            // current preview is committed directly.
            if(SelectedScan == null){ return; }

            try
            {
                _isApply = true;
                if (IsCropping)
                {
                    DoCrop(editor);
                }
                else
                {
                    FinishApply();
                }
                editor.EnablePanning = true;
            }
            catch(Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while applying the image edits. Please try again.", "Apply Edit Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        [RelayCommand]
        public void ActivateCrop(SfImageEditor editor)
        {
            // Enters crop mode and saves the editor at the scan's size. SetStream, given that
            // stream while IsCropping is set and _isApply is not, toggles the editor's crop mode.
            if (SelectedScan == null) { return; }

            IsCropping = true;
            editor.Save(default, new Size(SelectedScan.Width, SelectedScan.Height));
        }

        [RelayCommand]
        public void Reset(SfImageEditor editor)
        {
            // Leaves crop mode, restores the unedited image from ImageList at _selectedScanIndex,
            // and resets both sliders. If a slider was away from 1000, the reset renders a
            // zero-adjustment preview from the freshly rebuilt base. An index past the end throws
            // and is reported by the catch.
            if(SelectedScan == null){ return; }

            try
            {
                if (IsCropping)
                {
                    editor.ToggleCropping();
                }
                IsCropping = false;
                SelectedScan = ImageList[_selectedScanIndex];
                BrightnessValue = 1000;
                ContrastValue = 1000;
                editor.EnablePanning = true;
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while resetting the image edits. Please try again.", "Reset Edit Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        [RelayCommand]
        public void Rotate(SfImageEditor editor)
        {
            // Any pending slider preview is first folded into the edit base. After the editor
            // rotates, the save uses the width and height swapped, to match the turned image.
            if (SelectedScan == null) { return; }

            try
            {
                //Handles the case where brightness or contrast have been edited but have not been applied
                //Resulting in the changes remaining even after rotation
                if(_isBrightnessChanged || _isContrastChanged)
                {
                    RefreshEditImage(SelectedScan);
                }

                editor.Rotate();
                editor.Save(default, new Size(SelectedScan.Height, SelectedScan.Width));
                editor.EnablePanning = true;
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while trying to rotate the image. Please try again.", "Rotate Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each page gets zero margins, a size equal to the image's physical dimension, and the
        /// image drawn at the origin, so the image fills the page. The page is landscape when the
        /// image is wider than tall. Files get random names in the local temp folder with a .pdf
        /// extension, and the caller deletes them after upload. The work is synchronous, and the
        /// method returns an already completed task.
        /// </summary>
        private Task<List<string>> CreatePdfFromImages(ObservableCollection<BitmapImage> pimages)
        {
            //Declare the list of file paths to be generated
            List<string> fileList = new();

            //If the option to create a single PDF from the scans was selected
            if (IsSinglePdf)
            {
                //Declare a single new pdf document
                PdfDocument inputDocument = new();
                inputDocument.PageSettings.SetMargins(0);

                //For each scan in the reference
                for (int x = 0; x < pimages.Count; x++)
                {
                    //Declare a new pdf bitmap from the byte array of the current bitmap image
                    PdfBitmap bitmap = new(pimages[x].StreamSource);

                    //Determine the orientation for the page
                    if (bitmap.Width > bitmap.Height)
                    {
                        // In the single document, orientation and size are set before each
                        // Pages.Add, so every page takes the settings of its own image.
                        inputDocument.PageSettings.Orientation = PdfPageOrientation.Landscape;
                    }
                    else
                    {
                        inputDocument.PageSettings.Orientation = PdfPageOrientation.Portrait;
                    }

                    //Set the page to the size of the image
                    inputDocument.PageSettings.Size = bitmap.PhysicalDimension;
                    inputDocument.Pages.Add().Graphics.DrawImage(bitmap, 0, 0);
                }

                //Save the completed pdf to the local appdata temp path
                string filePath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.pdf");
                inputDocument.Save(filePath);
                inputDocument.Close();
                fileList.Add(filePath);
            }
            //If the option to create a pdf per scan was selected
            else
            {
                //For each scan in the reference
                for (int x = 0; x < pimages.Count; x++)
                {
                    //Declare a new pdf document
                    PdfDocument inputDocument = new();
                    // A fresh document per image starts in the default orientation, so only the
                    // landscape case sets it.
                    inputDocument.PageSettings.SetMargins(0);

                    //Declare a new pdf bitmap from the byte array of the current bitmap image
                    PdfBitmap bitmap = new(pimages[x].StreamSource);

                    //Determine the orientation for the page
                    if (bitmap.Width > bitmap.Height)
                    {
                        inputDocument.PageSettings.Orientation = PdfPageOrientation.Landscape;
                    }

                    //Set the page to the size of the image
                    inputDocument.PageSettings.Size = bitmap.PhysicalDimension;
                    inputDocument.Pages.Add().Graphics.DrawImage(bitmap, 0, 0);

                    //Save the completed pdf to the local appdata temp path
                    string filePath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.pdf");
                    inputDocument.Save(filePath);
                    inputDocument.Close();
                    fileList.Add(filePath);
                }
            }

            return Task.FromResult(fileList);
        }

        private void Controller_PageProgress(object? sender, PageProgressEventArgs e)
        {
            // Converts the fractional progress to a percentage, for example 0.45 to 45, and names
            // the page being scanned.
            Progress = e.Progress * 100;
            ProgressMsg = "Scanning Page " + e.PageNumber;
        }

        public void DoCrop(SfImageEditor editor)
        {
            // Folds any pending slider preview into the edit base first, then crops and saves at
            // the scan's size. IsCropping is cleared in finally even when the crop fails.
            if (SelectedScan == null) { return; }

            try
            {
                //Handles the case where brightness or contrast have been edited but have not been applied
                //Resulting in the changes remaining even after cropping
                if (_isBrightnessChanged || _isContrastChanged)
                {
                    RefreshEditImage(SelectedScan);
                }
                editor.Crop(new Rect(), false);
                editor.Save(default, new Size(SelectedScan.Width, SelectedScan.Height));
                editor.EnablePanning = true;
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while trying to crop the image. Please try again.", "Crop Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
            finally
            {
                IsCropping = false;
            }
        }

        /// <summary>
        /// Does nothing without an edit base or a selection. A pending contrast preview is first
        /// folded into the base, so contrast is kept and brightness applies on top. The base is
        /// cloned and brightened by the rounded amount, for example 149.6 to 150 or, with banker's
        /// rounding, 150.5 to 150. It is then encoded to PNG and decoded as a frozen bitmap shown
        /// through SelectedScan. The memory stream stays referenced as the bitmap's StreamSource,
        /// which the PDF step reads later.
        /// </summary>
        public void AdjustBrightness(double adjustAmount)
        {
            if (_editImage == null) { return; }
            if (SelectedScan == null) { return; }


            try
            {
                //Handles the case where contrast has been edited but has not been applied
                //Resulting in the changes remaining even after changing the other property
                if (_isContrastChanged)
                {
                    RefreshEditImage(SelectedScan);
                }
                
                //Set _isBrightnessChanged to determine which transform needs to be reset during rotate and crop
                _isBrightnessChanged = true;
                IMemoryImage? memoryImage = _editImage.Clone();
                memoryImage.PerformTransform(new BrightnessTransform((int)Math.Round(adjustAmount)));

                BitmapImage bitmapImage = new();
                MemoryStream ms = new MemoryStream();
                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(memoryImage.AsBitmapSource()));
                pngEncoder.Save(ms);
                ms.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                //The setter adjusts the display much smoother than clearing the cache
                SelectedScan = bitmapImage;

                memoryImage = null;
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while adjusting the selected scan's brightness. Please try again.", "Error Adjusting Brightness",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }
        
        /// <summary>
        /// Mirrors AdjustBrightness: a pending brightness preview is folded into the base first,
        /// then a clone receives the rounded contrast amount and is shown as a frozen PNG-backed
        /// preview whose stream is kept for the PDF step.
        /// </summary>
        public void AdjustContrast(double adjustAmount)
        {
            if (_editImage == null) { return; }
            if (SelectedScan == null) { return; }

            try
            {
                //Handles the case where brightness has been edited but has not been applied
                //Resulting in the changes remaining even after changing the other property
                if (_isBrightnessChanged)
                {
                    RefreshEditImage(SelectedScan);
                }

                //Set _isContrastChanged to determine which transform needs to be reset during rotate and crop
                _isContrastChanged = true;
                IMemoryImage? memoryImage = _editImage.Clone();
                memoryImage.PerformTransform(new TrueContrastTransform((int)Math.Round(adjustAmount)));

                BitmapImage bitmapImage = new();
                MemoryStream ms = new MemoryStream();
                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(memoryImage.AsBitmapSource()));
                pngEncoder.Save(ms);
                ms.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                //The setter adjusts the display much smoother than clearing the cache
                SelectedScan = bitmapImage;

                memoryImage = null;
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while adjusting the selected scan's contrast. Please try again.", "Error Adjusting Contrast",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        //Resets the _editImage to represent the SelectedScan image
        private void RefreshEditImage(BitmapImage scan)
        {
            // Both flags are cleared because the rebuilt base already contains whatever was on
            // display.
            _editImage = new WpfImage(new WriteableBitmap(scan));
            _isContrastChanged = false;
            _isBrightnessChanged = false;
        }

        //Sets the selected scan to the selected crop of the image
        public void SetStream(Stream pstream, SfImageEditor editor)
        {
            try
            {
                // The stream is rewound so the bitmap decodes the editor's output from its start.
                pstream.Seek(0, System.IO.SeekOrigin.Begin);
                BitmapImage bmp = new();
                bmp.BeginInit();
                bmp.StreamSource = pstream;
                bmp.EndInit();
                bmp.Freeze();

                if (SelectedScan != null)
                {
                    // This assignment happens with _isNewSelectedScan true, so the edit base is
                    // rebuilt from the new image. IndexOf finds no match for the new bitmap, so
                    // _selectedScanIndex keeps the image's position.
                    SelectedScan = bmp;
                }

                // When an apply is pending, the new image is committed. Otherwise a save made
                // while cropping switches the editor's crop mode.
                if (_isApply)
                {
                    FinishApply();
                }
                else if (IsCropping)
                {
                    editor.ToggleCropping();
                }

                editor.EnablePanning = true;
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "An error occurred while applying the most recent edit. Please try again.", "Apply Edit Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        //Updates the properties of the currently selected image and clears out
        //the properties of the edits made to create the new image
        private void FinishApply()
        {
            if (SelectedScan == null) { return; }

            // ImageList is updated in place at the remembered index. SelectedScan is then
            // reassigned and _editImage is rebuilt from the committed image. Later slider moves
            // start from it.
            int index = _selectedScanIndex;
            ImageList[_selectedScanIndex] = SelectedScan;
            // This is the same reference SelectedScan already holds, so the generated setter
            // raises no change and OnSelectedScanChanged does not run. That is why the base is
            // rebuilt explicitly on the next line.
            SelectedScan = ImageList[index];
            RefreshEditImage(SelectedScan);
            BrightnessValue = 1000;
            ContrastValue = 1000;
            // Cleared so that later editor saves only toggle crop mode until ApplyChanges runs
            // again.
            _isApply = false;
        }

        #endregion

        #region LifeCycle

        public async Task SetAvailablePaperSourceCapsAsync(ScanDevice? pdevice)
        {
            // Needs both a device and the controller created in OnLoadedAsync. Without either,
            // nothing changes.
            if (pdevice == null) { return; }
            if (_scanController == null) { return; }

            try
            {
                //Retain the original selected paper source, if able to
                var origPaperSource = SelectedPaperSource;

                //Clear out the paper source list
                PaperSourceList.Clear();

                //Retrieve the capabilities of the selected physical device
                ScanCaps scanCaps;
                try
                {
                    // A failed lookup is only noted to the user. With _deviceCaps null, all three
                    // sources are offered, and the paper-source handler then offers the default
                    // lists.
                    scanCaps = await _scanController.GetCaps(pdevice);
                    _deviceCaps = scanCaps;
                }
                catch (Exception)
                {
                    CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                        $"Unable to load the device's configuration. Loading the default configuration instead. Note: Some settings may not be compatible with the selected device.",
                        "Unable to Load Configuration");
                    _deviceCaps = null;
                }

                //Update the paper source combobox
                if(_deviceCaps != null)
                {
                    if (_deviceCaps.PaperSourceCaps?.SupportsFeeder ?? false)
                        PaperSourceList.Add(PaperSource.Feeder);
                    if (_deviceCaps.PaperSourceCaps?.SupportsFlatbed ?? false)
                        PaperSourceList.Add(PaperSource.Flatbed);
                    if (_deviceCaps.PaperSourceCaps?.SupportsDuplex ?? false)
                        PaperSourceList.Add(PaperSource.Duplex);
                }
                else
                {
                    PaperSourceList.Add(PaperSource.Feeder);
                    PaperSourceList.Add(PaperSource.Flatbed);
                    PaperSourceList.Add(PaperSource.Duplex);
                }

                // Select the first paper source by default
                SelectedPaperSource = PaperSourceList.Contains(origPaperSource ?? PaperSource.Auto) ? origPaperSource : PaperSourceList.FirstOrDefault();
            }
            catch (Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    $"An error occurred while loading device configuration. Please try again.",
                    "Configuration Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }

        public override async Task OnLoadedAsync(object passed)
        {
            // Runs in this order: check the root path, list the devices, restore saved settings,
            // open the database and document manager, then read the load parameters. A missing
            // root path closes the window before any scanner or database work.
            ShowBusy("Loading scan settings");

            try
            {
                if (string.IsNullOrEmpty(DocManagerData.DocManagementRootPath))
                {
                    CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "No document management path set. Please set the root path to continue.", "Missing Root Path");
                    HideBusy();
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }

                try
                {
                    // The context is kept in _scanningContext so the controller can use it for
                    // caps lookups until the window closes.
                    var scanningContext = _scanningContext = new ScanningContext(new WpfImageContext());
                    {
                        _scanController = new ScanController(scanningContext);

                        var devices = await _scanController.GetDeviceList();

                        foreach(ScanDevice dev in devices.ToObservableCollection())
                        {
                            DeviceList.Add(dev);
                        }

                        // The Win32 worker is set up before the TWAIN query, and TWAIN devices are
                        // appended after the default-driver ones.
                        scanningContext.SetUpWin32Worker();

                        var twainDevices = await _scanController.GetDeviceList(Driver.Twain);
                        foreach (ScanDevice dev in twainDevices)
                        {
                            DeviceList.Add(dev);
                        }

                        //Retrieve the userscanconfig
                        string userScannerConfig = AppSettings.UsrScannerSettings;
                        //Initialize the xml serializer with the type
                        XmlSerializer scannerSerializer = new XmlSerializer(typeof(UserScannerSettings));

                        // The saved color, resolution, size and source are assigned before the
                        // device. The device change queues the caps load on the dispatcher, so
                        // when it runs these saved values are the previous selections and are kept
                        // wherever the device still offers them.
                        if (!string.IsNullOrEmpty(userScannerConfig))
                        {
                            //Initialize text reader with the xml string
                            using (TextReader textReader = new StringReader(userScannerConfig))
                            {
                                //Initialize the xml reader with the text reader
                                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(textReader))
                                {
                                    //Deserialize the reader into the new class object
                                    if (scannerSerializer.Deserialize(xmlReader) is UserScannerSettings scannerSettings)
                                    {
                                        UseNativeUi = scannerSettings.UseNativeUi;
                                        SelectedColorMode = scannerSettings.ColorMode;
                                        SelectedResolution = scannerSettings.Resolution;
                                        // The saved size string is parsed back into a page size.
                                        // If Size is missing or PageSize.Parse throws, the inner
                                        // catch reports the error, and the source and device are
                                        // left unset.
                                        SelectedPageSize = new(scannerSettings.Size!, PageSize.Parse(scannerSettings.Size!));
                                        SelectedPaperSource = scannerSettings.Source;

                                        // The saved device is used only if it is among the devices
                                        // found. Otherwise the first found device is used, or null
                                        // when none was found.
                                        if (scannerSettings.Device != null && DeviceList.Contains(scannerSettings.Device))
                                        {
                                            SelectedDevice = scannerSettings.Device;
                                        }
                                        else
                                        {
                                            SelectedDevice = DeviceList.FirstOrDefault();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            SelectedDevice = DeviceList.FirstOrDefault();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                        "An error occurred while loading the document scanner. Please try again.", "Load Error",
                        MessageBoxButton.OK, MessageBoxImage.Error, ex);
                    HideBusy(true);
                }

                //Set the editor to allow panning
                if (WpfWindow is ScanWindow scWin)
                {
                    scWin.Editor.EnablePanning = true;
                }

                // The database setup runs even when scanner loading failed, so saving and linking
                // still have a document manager.
                _wahooConnection = await StaticData.CreateWahooConnection();

                DocumentLinksTable.PortalInterfaceCalls = _wahooConnection;
                MetadataTable.PortalInterfaceCalls = _wahooConnection;
                _documentManager = IDocumentManager.GetDocumentManager(MetadataTable);

                // The link table is prepared here so SaveScansAsPdfAsync can create rows in it and
                // update it.
                await DocumentLinksTable.PrepareWahooQueryOnly($"SELECT * FROM {nameof(DocumentLinks)}");

                // The parameters are optional. The categories, default category and effective date
                // are set only when Categories is supplied, and the effective date is the owner's
                // RefDate or today.
                if(passed is ScanLoadParameters slp)
                {

                    _ownerRecord = slp.OwnerRecord;
                    _parentDocumentId = slp.ParentDocumentId;
                    //Populate the categories
                    if (slp.Categories != null)
                    {
                        CategoryList = slp.Categories;
                        SelectedCategoryId = slp.DefaultCategory;
                        EffDate = _ownerRecord?.RefDate ?? DateTime.Today;
                    }
                }
            }
            catch(Exception ex)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, 
                    "Unable to load Scan Documents.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
                HideBusy(true);
            }

            // Runs on every path that reaches the end, including after a handled error, so the
            // busy indicator is always hidden.
            HideBusy(true);
        }

        public override async Task<bool> OnClosingAsync()
        {
            // The loading scan context stays open for the controller's caps lookups until the window closes.
            var canClose = await base.OnClosingAsync();
            // The context is disposed only when the base class allows the close. A cancelled close
            // keeps it available for further device and caps lookups.
            if (canClose) _scanningContext?.Dispose();
            return canClose;
        }

        #endregion

    }
}
