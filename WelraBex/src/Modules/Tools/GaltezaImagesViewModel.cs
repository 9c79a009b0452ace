using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using WelraBex.Common;
using WelraBex.Common.Image;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ImageCategories = Galteza.Data.Tables.ImageCategories;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace WelraBex.Modules.Tools;

public partial class GaltezaImagesViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Low resolution is the size used for thumbnails.
    /// </summary>
    private const ImageManagement.ImageResolutionSizes ImageSize = ImageManagement.ImageResolutionSizes.Low;

    private readonly ILogger<GaltezaImagesViewModel>? _logger;

    #region Observable Properties

    /// <summary>
    /// List of selected image(s).
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Graphics> _selectedImageList = [];

    /// <summary>
    /// Selected category.
    /// </summary>
    [ObservableProperty]
    private int _selectedCategory;

    /// <summary>
    /// Selected image.
    /// </summary>
    [ObservableProperty]
    private Graphics? _bitImageSelected;

    /// <summary>
    /// The left header text.
    /// </summary>
    [ObservableProperty]
    private string? _leftHeaderText;

    /// <summary>
    /// The right header text.
    /// </summary>
    [ObservableProperty]
    private string? _rightHeaderText;

    /// <summary>
    /// A wahootable for thumbnail images by group category.
    /// </summary>
    [ObservableProperty]
    private WahooORM.WahooTable<Graphics>? _availableImageCategoryTable; // iterate over this thumbnails for appearance!

    /// <summary>
    /// The collection for the image details
    /// </summary>
    [ObservableProperty]
    private WahooORM.SynchronizedObservableCollection<Graphics> _imageDetailList = [];

    /// <summary>
    /// The selected Image.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanDeleteImage), nameof(CanSaveImage))]
    private Graphics? _selectedImageCategory;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanDeleteImageFromDetail))]
    private Graphics? _selectedImageDetail;

    /// <summary>
    /// The selected image password
    /// </summary>
    [ObservableProperty]
    private string? _imagePassword;

    /// <summary>
    /// Total number of images when selecting for many images
    /// </summary>
    [ObservableProperty]
    private int _multipleImageCount;

    /// <summary>
    /// If true then you can press delete button.
    /// </summary>
    public bool CanDeleteImage => SelectedImageCategory is not null;


    /// <summary>
    ///  The total amount of thumbnails missing.
    /// </summary>
    [ObservableProperty]
    private int _thumbnailsToGenerateCount;

    /// <summary>
    /// If false then you can not press the delete button.
    /// </summary>
    public bool CanDeleteImageFromDetail => SelectedImageDetail is not null;

    /// <summary>
    /// Are there multiple files selected
    /// </summary>
    [ObservableProperty]
    private bool _multipleSelected;

    /// <summary>
    /// Indicates if we are add new image or updating an existing one?
    /// </summary>
    [ObservableProperty]
    private bool _isUpdate;

    /// <summary>
    /// If false then skips the load of all the images until the images icon is clicked
    /// </summary>
    [ObservableProperty]
    private bool _haveThumbnailsToGenerate;

    /// <summary>
    /// The state, if canceled is true then the user canceled the action.
    /// </summary>
    [ObservableProperty]
    private bool _canceled = true;

    /// <summary>
    /// The equipment to extract thumbnail from database.
    /// </summary>
    private WahooORM.WahooTable<Equipmen>? _equipmentTable;

    /// <summary>
    /// The employee to extract thumbnail from database.
    /// </summary>
    private WahooORM.WahooTable<PrFile>? _employeeTable;

    /// <summary>
    /// If true the can save button is active.
    /// </summary>
    public bool CanSaveImage => SelectedImageCategory is not null;

    /// <summary>
    /// Initializer
    /// </summary>
    public GaltezaImagesViewModel()
    {
    }

    /// <summary>
    /// Gets the window for the view model.
    /// </summary>
    public CogBaseWindow? MyWindow { get; set; }

    #endregion

    public GaltezaImagesViewModel(ILogger<GaltezaImagesViewModel> logger) : this()
    {
        _logger = logger;
    }

    #region Button Pressed

    /// <summary>
    /// Handles the button pressed event
    /// </summary>
    [RelayCommand]
    private async Task ButtonPressed(object oBtn, CancellationToken token)
    {
        var sBtn = (string)oBtn;

        Graphics? graphicsData = null;

        switch (sBtn)
        {
            case "DeleteImage":

                if (SelectedImageCategory is not null)
                {
                    // The detail list entries that point to the deleted image lose their picture
                    // only in memory; the links on equipment, inventory and employee rows are left
                    // as they are.
                    var imageList = ImageDetailList?.Where(id => id.GraphicID == SelectedImageCategory.GraphicID)
                        .ToList();
                    if (imageList is not null && imageList.Count > 0)
                    {
                        foreach (var image in imageList)
                        {
                            // Also clears Graphic so the removed image's bytes are not kept by the
                            // detail entries.
                            image.Graphic = null;
                            image.Thumbnail = null;
                        }
                    }

                    if (AvailableImageCategoryTable is not null)
                    {
                        AvailableImageCategoryTable.DeleteRow(SelectedImageCategory);

                        await AvailableImageCategoryTable.UpdateAsync();
                    }
                }

                else
                {
                    _ = WpfMessageBox.Show(WpfWindow, "Please select an image to delete.", "GALTEZA Works Manager",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                }

                break;
            case "SaveImage":
            {
                try
                {
                    var graphicsTable = new List<Graphics>();
                    if (IsUpdate)
                    {
                        if (SelectedImageCategory is not null)
                        {
                            SelectedImageCategory.Password = ImagePassword;
                            // Unless Find Image read a new file, Graphic still holds the thumbnail
                            // NewImageWindowLoaded showed; it must not be saved over the full image.
                            if (ReferenceEquals(SelectedImageCategory.Graphic, SelectedImageCategory.Thumbnail))
                                SelectedImageCategory.Graphic = null;
                            //update data
                            // save all the images in the available category for the same category but there was no change for the rest
                            if (AvailableImageCategoryTable is not null)
                            {
                                graphicsTable.AddRange(
                                    AvailableImageCategoryTable.Rows.Where(image =>
                                        image.WahooModified != WahooORM.WahooRecordStatus.NoChange));
                                await AvailableImageCategoryTable.UpdateAsync();
                            }


                            SelectedImageList.Clear();

                            var images = ImageDetailList?.Where(ee => ee.GraphicID == SelectedImageCategory.GraphicID);

                            if (images is not null)
                            {
                                foreach (var imgData in images)
                                {
                                    // update the image displayed in the memory only
                                    imgData.Thumbnail = SelectedImageCategory.Thumbnail;
                                }
                            }

                            Canceled = false;
                            if (MyWindow is not null)
                            {
                                MyWindow.Close();
                            }
                            else
                            {
                                WpfWindow.Close();
                            }
                        }
                    }
                    else
                    {
                        //this is a new Image add
                        if (AvailableImageCategoryTable is not null)
                        {
                            graphicsTable.AddRange(
                                AvailableImageCategoryTable.Rows.Where(image =>
                                    image.WahooModified != WahooORM.WahooRecordStatus.NoChange));
                        }

                        SelectedImageList.Clear();

                        if (AvailableImageCategoryTable is not null)
                        {
                            await AvailableImageCategoryTable.UpdateAsync();
                        }

                        Canceled = false;
                        if (MyWindow is not null)
                        {
                            MyWindow.Close();
                        }
                        else
                        {
                            WpfWindow.Close();
                        }
                    }

                    // The table load selects only GraphicID, ImageCategory, Password and
                    // Thumbnail, so the full Graphic bytes are written here separately; rows whose
                    // Graphic is null are skipped inside UpdateImage.
                    foreach (var graphic in graphicsTable)
                    {
                        UpdateImage(graphic.GraphicID, graphic.Thumbnail, graphic.Graphic);
                    }
                }
                catch (Exception ex)
                {
                    HideBusy(true);
                    _logger?.LogError(ex, "There was a problem saving the image to the database.");
                    WpfMessageBox.Show(WpfWindow, "There was a problem saving the image to the database.", "Image Manager Error",
                        MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                }
                
                break;
            }
            case "FindImage":
            {
                try
                {
                    var ofDialog = new OpenFileDialog()
                    {
                        DefaultExt = "*.jpg",
                        Filter = "Image Files(.BMP;.JPG)|*.BMP;*.JPG",
                        Multiselect = !IsUpdate,
                        ClientGuid = FileDialogGuids.ImageManager
                    };

                    // For a new import the earlier selection is dropped so a single picked file
                    // becomes the new selection below.
                    if (IsUpdate == false)
                        // if we are doing a new import -> clear the selection before selecting new images
                        SelectedImageCategory = null;

                    ofDialog.ShowDialog();
                    // Earlier picks leave the category table with the selection, so save inserts only
                    // the images listed.
                    foreach (var picked in SelectedImageList)
                        AvailableImageCategoryTable?.Rows.Remove(picked);
                    SelectedImageList.Clear();

                    // With several files, each becomes its own new row, but none of them becomes
                    // SelectedImageCategory.
                    if (ofDialog.FileNames.Length > 1)
                    {
                        // if more than one was selected -> add them all to the list!
                        MultipleSelected = true;
                        MultipleImageCount = ofDialog.FileNames.Length;

                        if (AvailableImageCategoryTable is not null)
                        {
                            foreach (var filename in ofDialog.FileNames)
                            {
                                graphicsData = AvailableImageCategoryTable.NewRow(true);
                                // Always set to original resolutions when save on the db.
                                graphicsData.ImageCategory = Convert.ToInt16(SelectedCategory);
                                graphicsData.Password = ImagePassword;
                                // The full image is stored at original resolution and the
                                // thumbnail at Low, so the two columns hold different sizes of the
                                // same file.
                                graphicsData.Graphic =
                                    ImageManagement.GetByteArrayFromImageFile(filename,
                                        new SolidColorBrush(Colors.White),
                                        ImageManagement.ImageResolutionSizes.Original);
                                graphicsData.Thumbnail =
                                    ImageManagement.GetByteArrayFromImageFile(filename,
                                        new SolidColorBrush(Colors.White),
                                        ImageManagement.ImageResolutionSizes.Low);

                                SelectedImageList.Add(graphicsData);
                            }
                        }
                    }
                    else
                    {
                        MultipleSelected = false;
                        MultipleImageCount = 0;

                        // Zero file names means the dialog was cancelled; no rows are added.
                        if (ofDialog.FileNames.Length != 0)
                        {
                            if (IsUpdate == false)
                            {
                                if (AvailableImageCategoryTable is not null)
                                {
                                    // this will fix the jpg inverted inside database.
                                    graphicsData = AvailableImageCategoryTable.NewRow(true);
                                    // Always set to original resolutions when save on the db.
                                    graphicsData.ImageCategory = Convert.ToInt16(SelectedCategory);
                                    graphicsData.Password = ImagePassword;
                                    graphicsData.Graphic = ImageManagement.GetByteArrayFromImageFile(
                                        ofDialog.FileNames[0],
                                        new SolidColorBrush(Colors.White),
                                        ImageManagement.ImageResolutionSizes.Original);
                                    graphicsData.Thumbnail = ImageManagement.GetByteArrayFromImageFile(
                                        ofDialog.FileNames[0],
                                        new SolidColorBrush(Colors.White),
                                        ImageManagement.ImageResolutionSizes.Low);

                                    SelectedImageList.Add(graphicsData);
                                    SelectedImageCategory = graphicsData;
                                }
                            }
                            else
                            {
                                // Always set to original resolutions when save on the db.
                                if (SelectedImageCategory is not null)
                                {
                                    SelectedImageCategory.Graphic = ImageManagement.GetByteArrayFromImageFile(
                                        ofDialog.FileName, new SolidColorBrush(Colors.White),
                                        ImageManagement.ImageResolutionSizes.Original);
                                    SelectedImageCategory.Thumbnail = ImageManagement.GetByteArrayFromImageFile(
                                        ofDialog.FileName,
                                        new SolidColorBrush(Colors.White), ImageManagement.ImageResolutionSizes.Low);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // remove last table added
                    if (graphicsData is not null)
                    {
                        AvailableImageCategoryTable?.Rows.Remove(graphicsData);
                    }

                    _logger?.LogError(ex, "There was a problem browsing for the image.");
                    WpfMessageBox.Show(WpfWindow, "There was a problem browsing for the image.", "Image Manager Error",
                        MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                }

                break;
            }
            case "DeleteImageFromSelection":
            {
                if (BitImageSelected is null) return;
                // The full image bytes are dropped before the row leaves the list so they are not
                // held in memory; the not yet saved row leaves the category table too, so save does
                // not insert it.
                BitImageSelected.Graphic = null;
                SelectedImageList.Remove(BitImageSelected);
                AvailableImageCategoryTable?.Rows.Remove(BitImageSelected);
                MultipleImageCount = SelectedImageList.Count;

                break;
            }
            case "Cancel":
            {
                Canceled = true;
                if (MyWindow is not null)
                {
                    MyWindow.Close();
                    return;
                }

                WpfWindow.Close();

                break;
            }
            case "SaveImageToDisk":
            {
                if (SelectedImageCategory is not null)
                {
                    var saveDialog = new SaveFileDialog
                    {
                        DefaultExt = "*.jpg",
                        Filter = "Image Files(.JPG)|*.JPG",
                        ClientGuid = FileDialogGuids.ImageManager
                    };

                    var result = saveDialog.ShowDialog();
                    if (result != null && result.GetValueOrDefault() &&
                        string.IsNullOrEmpty(saveDialog.FileName) == false)
                    {
                        // we should not overwrite the thumbnail with full image
                        // we might need to check this first !
                        var imgData = await GetByteArrayFromImageInfo(SelectedImageCategory, new SolidColorBrush(Colors.White),
                            Application.Current.Dispatcher);
                        if (imgData != null)
                        {
                            ImageManagement.SaveImageAsJpeg(saveDialog.FileName, imgData);
                        }
                    }
                }
                else
                {
                    _ = WpfMessageBox.Show(WpfWindow, "Please select an image to save.", "GALTEZA Works Manager",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                }

                break;
            }
            case "genimgthumb":
                await GenerateThumbnailImages(new SolidColorBrush(Colors.White));
                break;
            case "DeleteImageFromDetail":

                await DeleteImageDetail();

                break;
        }
    }

    #endregion

    #region NewImageWindowLoaded

    public void NewImageWindowLoaded()
    {
        // this is for making sure we cannot select more than 1 image at a time 
        IsUpdate = false;
        MultipleImageCount = 0;
        MultipleSelected = false;
        Canceled = true;

        // This is for when update an existing image
        // We need to set back the image, the background could have set to null during the processeing
        if (SelectedImageCategory is not null && SelectedImageCategory.GraphicID != 0)
        {
            // Shows the stored thumbnail in place of the full image, since full images are not
            // loaded with the category.
            SelectedImageCategory.Graphic =
                AvailableImageCategoryTable?.Rows.FirstOrDefault(ee => ee.GraphicID == SelectedImageCategory.GraphicID)?.Thumbnail;
            ImagePassword = SelectedImageCategory.Password;
            // An existing GraphicID puts the window in update mode, which turns off multi-select
            // in FindImage and reuses the selected row on save.
            IsUpdate = true;
        }
    }

    #endregion

    #region AddNewImageToItem

    public async Task AddNewImageToItem(Graphics data)
    {
        switch (data.ImageCategory)
        {
            case (short)ImageCategories.Assets:
            {
                var inventoryRow =
                    _equipmentTable?.Rows.FirstOrDefault(dd => dd.Code == data.Code);
                if (inventoryRow is not null)
                {
                    inventoryRow.ImageID = data.GraphicID;
                    // The equipment table was filled when the Assets category was selected; with
                    // no match, nothing is linked.
                    await _equipmentTable!.UpdateAsync();
                }

                break;
            }
            case (short)ImageCategories.Inventory:
            {
                // use brand new object to load
                var inventoryCollection = new WahooORM.WahooTable<Inventor>();
                try
                {
                    WahooTableConfiguration(inventoryCollection);
                    // use the eq code as specified by the graphics stored
                    await inventoryCollection.PrepareWahooQueryAndReadResults($"select InventorId, ImageID from {nameof(Inventor)} where Code = '{data.Code?.Replace("'", "''")}';");
                    // get the first / only one
                    var inventoryRow = inventoryCollection.Rows.FirstOrDefault();
                    if (inventoryRow is not null)
                    {
                        // set the image id for that row
                        inventoryRow.ImageID = data.GraphicID;
                    }

                    // Called even when no row matched; the table then has no changes to save.
                    await inventoryCollection.UpdateAsync();
                }
                finally
                {
                    inventoryCollection?.Dispose();
                }

                break;
            }
            case (short)ImageCategories.Employees:
            {
                // Employee rows match on EmpNbr, which was put in Code when the detail list was
                // built.
                var inventoryRow = _employeeTable?.Rows.FirstOrDefault(dd => dd.EmpNbr == data.Code);
                if (inventoryRow is not null)
                {
                    inventoryRow.ImageID = data.GraphicID;
                    await _employeeTable!.UpdateAsync();
                }

                break;
            }
        }
    }

    #endregion

    #region ExtractAllImages

    //I need to not modify this unless its for extracting core images to use for default look And feels.
    public void ExtractAllImages()
    {
        if (AvailableImageCategoryTable is null) return;

        foreach (var img in AvailableImageCategoryTable.Rows)
        {
            var guid = Guid.NewGuid();
            // Writes each image at full JPEG quality under a fixed folder, with a new Guid for
            // each file name so no file is overwritten.
            using (var fs = new System.IO.FileStream("C:\\test\\" + guid + ".jpg", System.IO.FileMode.Create))
            {
                var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder { QualityLevel = 100 };
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(
                    Common.Image.ImageManagement.ConvertFromByteArray(img.Graphic, 0)));
                encoder.Save(fs);
                fs.Flush(true);
            }
        }
    }

    #endregion

    #region GenerateThumbnailImages

    /// <summary>
    /// Call this method to generate thumbnails that were ommited by default from the load
    /// </summary>
    /// <param name="translateBackgroundColor"></param>
    private async Task GenerateThumbnailImages(SolidColorBrush translateBackgroundColor)
    {
        if (AvailableImageCategoryTable is null)
            return;

        var list = AvailableImageCategoryTable.Rows.Where(thumb => thumb.IsMissingThumbnail);

        foreach (var image in list)

        {
            // Builds the thumbnail from the full stored image, fetched again from the database by
            // GraphicID for each row.
            image.Thumbnail = await GetByteArrayFromImageInfo(image, ImageManagement.ImageResolutionSizes.Low,
                translateBackgroundColor, Application.Current.Dispatcher);

            // Counts down with each row so the shown remaining count goes down as generation runs.
            ThumbnailsToGenerateCount--;
        }

        HaveThumbnailsToGenerate = false;

        // A single UpdateAsync saves every generated thumbnail after the loop, so if it stops
        // partway nothing is saved.
        await AvailableImageCategoryTable.UpdateAsync();
    }

    #endregion

    #region SetThumbnailImage

    /// <summary>
    /// Sets up thumbnail iagese
    /// </summary>
    /// <param name="obsImgData"></param>
    private void SetThumbnailImage(IEnumerable<Graphics> obsImgData)
    {
        if (AvailableImageCategoryTable is null) return;
        foreach (var graphic in obsImgData)
        {
            var imgData = AvailableImageCategoryTable.Rows.FirstOrDefault(ee => ee.GraphicID == graphic.GraphicID);
            if (imgData is not null)
            {
                graphic.Thumbnail = imgData.Thumbnail;
            }
        }
    }

    #endregion

    #region ResetImageThumbnail

    private void ResetImageThumbnail()
    {
        if(SelectedImageCategory is null) return;
        SelectedImageCategory.Graphic = _originalGraphic;
        SelectedImageCategory.Thumbnail = _originalThumbnail;
    }

    #endregion

    #region DeleteImageDetail

    /// <summary>
    /// Removes the image association from the selected item.
    /// </summary>
    /// <returns></returns>
    private async Task DeleteImageDetail()
    {
        if (SelectedImageDetail is null) return;

        // delete the image reference from the given asset/employee
        switch (SelectedCategory)
        {
            case (int)ImageCategories.Assets:
            {
                // Setting ImageID to null unlinks the image from the item; the Graphics row itself
                // is kept.
                var equipmentRow = _equipmentTable?.Rows.FirstOrDefault(ee => ee.Code == SelectedImageDetail.Code);
                if (equipmentRow is not null)
                {
                    equipmentRow.ImageID = null;
                    await _equipmentTable!.UpdateAsync();
                }

                break;
            }
            case (int)ImageCategories.Inventory:
            {
                var inventoryCollection = new WahooORM.WahooTable<Inventor>();
                try
                {
                    WahooTableConfiguration(inventoryCollection);
                    // use the eq code as specified by the graphics stored
                    await inventoryCollection.PrepareWahooQueryAndReadResults($"select InventorId, ImageID from {nameof(Inventor)} where Code = '{SelectedImageDetail.Code?.Replace("'", "''")}';");
                    // get the first / only one
                    var inventoryRow = inventoryCollection.Rows.FirstOrDefault();
                    if (inventoryRow is not null)
                    {
                        // set the image id for that row
                        inventoryRow.ImageID = null;
                    }

                    await inventoryCollection.UpdateAsync();
                }
                finally
                {
                    inventoryCollection?.Dispose();
                }

                break;
            }
            case (int)ImageCategories.Employees:
            {
                var employeeRow = _employeeTable?.Rows.FirstOrDefault(ee => ee.EmpNbr == SelectedImageDetail.Code);
                if (employeeRow is not null)
                {
                    employeeRow.ImageID = null;
                    await _employeeTable!.UpdateAsync();
                }

                break;
            }
        }

        // delete the image data from the detail list
        SelectedImageDetail.Thumbnail = null;
    }

    #endregion

    #region DataRetrieving

    #region GetAvailableThumbnailImagesForCategory

    /// <summary>
    /// Get thumbnail for images by category.
    /// </summary>
    /// <param name="category"></param>
    private async Task GetAvailableThumbnailImagesForCategory(int category)
    {
        try
        {
            if (AvailableImageCategoryTable is null)
            {
                AvailableImageCategoryTable = [];
                WahooTableConfiguration(AvailableImageCategoryTable);
            }

            AvailableImageCategoryTable.Rows.Clear();
            // Thumbnail is the only image column loaded for the category; full images are read one
            // at a time by GraphicID when exporting or generating thumbnails.
            await AvailableImageCategoryTable.PrepareWahooQueryAndReadResults("SELECT GraphicID,ImageCategory,Password,Thumbnail FROM Graphics WHERE ImageCategory=" + category);


            // loop through all the records
            foreach (var bitImage in AvailableImageCategoryTable.Rows)
            {
                // prevents the thumbnail generation flag if the thumbnail does exists
                bitImage.IsMissingThumbnail = bitImage.Thumbnail == null;
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was a problem loading images from the database.");
            _ = WpfMessageBox.Show(WpfWindow, "There was a problem loading images from the database.", "Image Manager Error",
                MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion

    #region GetByteArrayFromImageInfo

    /// <summary>
    /// Extracts the data from the image table, including a full size image or low resoulution thumbnail. also applies mergig over the selected color.
    /// </summary>
    /// <param name="graphicsId"></param>
    /// <param name="imageResolutionSize"></param>
    /// <param name="translateBackgroundColor"></param>
    /// <param name="dispatcher"></param>
    /// <returns></returns>
    private async Task<byte[]?> GetByteArrayFromImageInfo(Graphics graphicsId, ImageManagement.ImageResolutionSizes imageResolutionSize, SolidColorBrush translateBackgroundColor, Dispatcher dispatcher)
    {
        try
        {
            var original = await WahooConnection.ExecuteScalerAsync<byte[]>("select Graphic from Graphics where GraphicID=" + graphicsId.GraphicID);

            // An empty or missing stored image gives null, so the caller gets no thumbnail instead
            // of an empty array.
            if (original == null || original.Length == 0) return null;

            //convert byte array to decoded allows mapping of pixels, then we extract the pixels and clear the memory.
            //I tried just holding pixel reference, but thats just the original image.

            // This was causing an out of memory exception, however we need to run the decode on the Dispatcher because it was its on UiThread, but because it was a result
            // of an awaited result we cannot.  Therefore the Application.Current.Dispatcher is passed in. 
            return dispatcher.Invoke(() =>
                ImageManagement.GetResizedEncodedImageBytes(original, imageResolutionSize, translateBackgroundColor));
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was a problem loading the image from the database.");
            _ = WpfMessageBox.Show(WpfWindow, "There was a problem loading the image from the database.", "Image Manager Error",
                MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            // On failure this returns an empty array rather than null, so callers that check only
            // for null still get a value of length zero.
            return Array.Empty<byte>();
        }
    }

    /// <summary>
    /// Overload for getting a full resolution byte array
    /// </summary>
    /// <param name="graphicsId"></param>
    /// <param name="translateBackgroundColor"></param>
    /// <param name="dispatcher"></param>
    /// <returns></returns>
    private async Task<byte[]?> GetByteArrayFromImageInfo(Graphics graphicsId, SolidColorBrush translateBackgroundColor, Dispatcher dispatcher)
    {
        try
        {
            var original = await WahooConnection.ExecuteScalerAsync<byte[]>("select Graphic from Graphics where GraphicID=" + graphicsId.GraphicID);

            //convert byte array to decoded allows mapping of pixels, then we extract the pixels and clear the memory.
            //I tried just holding pixel reference, but thats just the original image.

            // This was causing an out of memory exception, however we need to run the decode on the Dispatcher because it was its on UiThread, but because it was a result
            // of an awaited result we cannot.  Therefore the Application.Current.Dispatcher is passed in.
            byte[]? imageResult = null;

            dispatcher.Invoke(() =>
            {
                // Leaves imageResult null when the stored image is empty or missing; the export
                // then writes nothing.
                if (original is null || original.Length == 0) return;
                imageResult = ImageManagement.GetOriginalEncodedImageBytes(original, translateBackgroundColor);
            });

            return imageResult;
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was a problem loading the image from the database.");
            _ = WpfMessageBox.Show(WpfWindow, "There was a problem loading the image from the database.", "Image Manager Error",
                MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            return Array.Empty<byte>();
        }
    }

    #endregion

    #region UpdateImage

    /// <summary>
    ///     Saves the full image data to the database.
    /// </summary>
    /// <param name="graphicId">The graphic identifier.</param>
    /// <param name="thumbnailImage">The thumbnail image.</param>
    /// <param name="originalImage">The original image.</param>
    private static void UpdateImage(int graphicId, byte[]? thumbnailImage, byte[]? originalImage)
    {
        // The connection is opened just for this one update and closed after it.
        var conn = new SqlConnection(Galteza.Data.Common.StaticData.SqlConnectionString);
        var updateFormCommand =
            new SqlCommand
            {
                CommandText = "UPDATE Graphics SET Thumbnail= @Thumbnail, Graphic = @Graphic WHERE GraphicID=@GraphicID"
            };
        updateFormCommand.Parameters.AddWithValue("GraphicID", graphicId);

        if (originalImage != null)
        {
            var graphic = new SqlParameter("Graphic", DbType.Binary);
            updateFormCommand.Parameters.Add(graphic);
            graphic.Value = originalImage;
        }

        if (thumbnailImage != null)
        {
            var thumbnail = new SqlParameter("Thumbnail", DbType.Binary);
            updateFormCommand.Parameters.Add(thumbnail);
            thumbnail.Value = thumbnailImage;
        }

        // Nothing is executed when there is no full image, because the command text always sets
        // Graphic; with no thumbnail it is rewritten to set Graphic alone so the stored thumbnail
        // is kept.
        if (originalImage == null)
            return; // we need to include the image otherwise we get an error since we are not updating the image with a new one

        if (thumbnailImage == null)
            updateFormCommand.CommandText = "UPDATE Graphics SET Graphic = @Graphic WHERE GraphicID=@GraphicID";

        updateFormCommand.Connection = conn;
        conn.Open();
        updateFormCommand.ExecuteNonQuery();
        conn.Close();
    }

    #endregion

    #endregion

    #region AddNewImageClick

    /// <summary>
    /// Adds the new image click.
    /// </summary>
    public void AddNewImageClick()
    {
        if (SelectedCategory == 0)
        {
            _ = WpfMessageBox.Show(WpfWindow, "Please select an image category before trying to add or update an image.", "WelraBex Image Manager",
                MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
            return;
        }

        // Takes a copy of the current image bytes before the dialog opens, so a cancelled edit can
        // be put back by ResetImageThumbnail.
        KeepOriginalImageData();
        _ = GaltezaWindowService.CogShowDialog<NewImageWindow>(WpfWindow, this);
    }

    #endregion

    #region OnClosing

    public bool OnClosing()
    {
        // Canceled starts as true and only SaveImage sets it to false, so closing the window any
        // other way undoes image edits and drops the images picked but not saved.
        if (Canceled)
        {
            ResetImageThumbnail();
            foreach (var picked in AvailableImageCategoryTable?.Rows.Where(image => image.IsNewRecord()).ToList() ?? [])
                AvailableImageCategoryTable!.Rows.Remove(picked);
            SelectedImageList.Clear();
        }

        // Any category other than the four named here keeps its selection when the window closes.
        var imageCategory = (ImageCategories)SelectedCategory;

        switch (imageCategory)
        {
            case ImageCategories.Assets:
            case ImageCategories.Inventory:
            case ImageCategories.Employees:
            case ImageCategories.Other:
                SelectedImageCategory = null;
                break;
        }

        return true;
    }

    #endregion

    #region OnLoadedAsync

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            ShowBusy("Loading Images");

            AvailableImageCategoryTable ??= [];
            WahooTableConfiguration(AvailableImageCategoryTable);

            AvailableImageCategoryTable.Rows.Clear();
            // GraphicID=0 loads an empty result on purpose, which sets up the table's columns
            // without pulling any images until a category is picked.
            await AvailableImageCategoryTable
                .PrepareWahooQueryAndReadResults(
                    "SELECT GraphicID,ImageCategory,Password,Thumbnail FROM Graphics WHERE GraphicID=0");
            RefreshUserSecurityRights(MenuId.ImageManager);
            // Thumbnail generation waits for the user to ask for it instead of running on every
            // open.
            HaveThumbnailsToGenerate = false; // this prevents from generating the the thumbnail each time the window opens
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Image Manager.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Image Manager.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion

    #region OnSelectedCategoryChangedAsync

    async partial void OnSelectedCategoryChanged(int value)
    {
        // Returning when the value is zero, before the busy indicator is shown, leaves the lists
        // unchanged.
        if (value == 0)
            return; // so we can clear the selections

        ShowBusy("Loading Images");
        try
        {
            // Clearing first stops rows from the previous category being mixed with the new ones.
            ImageDetailList?.Clear();

            await GetAvailableThumbnailImagesForCategory(value);

            switch ((ImageCategories)value)
            {
                case ImageCategories.Assets:
                    LeftHeaderText = "Available images for equipment";
                    RightHeaderText = "Equipment List";
                    _equipmentTable = [];
                    WahooTableConfiguration(_equipmentTable);
                    // need the whole id field now doing an update 
                    await _equipmentTable.PrepareWahooQueryAndReadResults("SELECT ImageID, Code, Name, EquipmenId FROM Equipmen WHERE DisposalDate IS NULL ORDER BY Code");

                    // The rows are added on a worker thread, which needs the collection to be the
                    // synchronized kind.
                    await Task.Factory.StartNew(() =>
                    {
                        if (ImageDetailList is not null)
                        {
                            foreach (var equipment in _equipmentTable.Rows)
                            {
                                ImageDetailList.Add(new Graphics
                                {
                                    Name = equipment.Code + ": " + equipment.Name, GraphicID = equipment.ImageID.GetValueOrDefault(),
                                    Code = equipment.Code
                                });
                            }
                        }
                    });

                    break;
                case ImageCategories.Inventory:
                    LeftHeaderText = "Available images for inventory";
                    RightHeaderText = "Inventory List";

                    var inventoryCollection = new WahooORM.WahooTable<Inventor>();
                    try
                    {
                        WahooTableConfiguration(inventoryCollection);
                        // need the whole id field now doing an update 
                        await inventoryCollection.PrepareWahooQueryAndReadResults("select Code, Name, ImageID from inventor where Type <> 'I';");

                        await Task.Factory.StartNew(() =>
                        {
                            if (ImageDetailList is not null)
                            {
                                foreach (var inventoryItem in inventoryCollection.Rows)
                                {
                                    ImageDetailList.Add(new Graphics
                                    {
                                        Name = inventoryItem.Code + ": " + inventoryItem.Name, GraphicID = inventoryItem.ImageID.GetValueOrDefault(),
                                        Code = inventoryItem.Code
                                    });
                                }
                            }
                        });
                    }
                    finally
                    {
                        inventoryCollection?.Dispose();
                    }

                    break;
                case ImageCategories.Employees:
                    LeftHeaderText = "Available images for employees";
                    RightHeaderText = "Employees List";
                    _employeeTable = [];
                    WahooTableConfiguration(_employeeTable);
                    await _employeeTable.PrepareWahooQueryAndReadResults("SELECT EmpNbr, ImageID, LastName, FirstName, PrFileId FROM PRFile WHERE ActiveStatus='A'");

                    await Task.Factory.StartNew(() =>
                    {
                        if (ImageDetailList is not null)
                        {
                            foreach (var employee in _employeeTable.Rows)
                            {
                                ImageDetailList.Add(new Graphics
                                {
                                    Name = $"{employee.EmpNbr}: {employee.FirstName} {employee.LastName}", GraphicID = employee.ImageID.GetValueOrDefault(), Code=employee.EmpNbr
                                });
                            }
                        }
                    });

                    break;
                case ImageCategories.Other:
                    LeftHeaderText = "Available images for other";
                    RightHeaderText = string.Empty;
                    break;
                case ImageCategories.PayrollCheckLogo:
                    LeftHeaderText = "Available image for the payroll check signature";
                    RightHeaderText = string.Empty;
                    break;
                case ImageCategories.AccountsPayableCheckLogo:
                    LeftHeaderText = "Available image for the accounts payable check signature";
                    RightHeaderText = string.Empty;
                    break;
                case ImageCategories.SaleCompanyLogo:
                    LeftHeaderText = "Available image for the customer receipt logo";
                    RightHeaderText = string.Empty;
                    break;
                case ImageCategories.TimeClockExportLogo:
                    LeftHeaderText = "Available image for the export payroll stub logo";
                    RightHeaderText = string.Empty;
                    break;
            }

            if (ImageDetailList is not null)
            {
                // Copies the loaded category thumbnails onto the detail rows by GraphicID, which has
                // to wait until both lists are filled.
                SetThumbnailImage(ImageDetailList);
            }

            var count = AvailableImageCategoryTable?.Rows.Count(ee => ee.IsMissingThumbnail);

            HideBusy();
            // count is null when the table was never set up; only zero returns here, so the flag is
            // set only when some thumbnails are missing.
            if (count == 0) return;
            HaveThumbnailsToGenerate = true;

            ThumbnailsToGenerateCount = count.GetValueOrDefault();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was a problem loading the items for the image category.");
            _ = WpfMessageBox.Show(WpfWindow, "There was a problem loading the items for the image category.", "Image Manager Error",
                MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion
    #region Private Fields

    private byte[]? _originalGraphic;
    private byte[]? _originalThumbnail;

    #endregion

    #region Helper Methods

    public void KeepOriginalImageData()
    {
        _originalGraphic = SelectedImageCategory?.Graphic ?? null;
        _originalThumbnail = SelectedImageCategory?.Thumbnail ?? null;
    }

    #endregion
}
