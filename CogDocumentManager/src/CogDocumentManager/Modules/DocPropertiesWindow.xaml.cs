/*
 * Edits a document link's category, effective date and description, and writes them back with one
 * SQL UPDATE. OnLoadedAsync copies the values from a DocPropertyPassedInfo into observable
 * properties, then replaces the placeholder connection with one from StaticData.
 * SavePropertiesAsync checks that a category and a date are set, builds the statement from those
 * properties, and closes the window once it has run.
 */
using CogUiFramework;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;

namespace CogDocumentManager.Modules
{
    public partial class DocPropertiesViewModel : CogBaseWindowViewModel
    {
        [ObservableProperty]
        private int _passedInLinkId;
        [ObservableProperty]
        private int? _passedInLinkCategoryId;
        [ObservableProperty]
        private string? _passedInLinkDescription;
        [ObservableProperty]
        private DateTime? _passedInLinkEffDate;
        [ObservableProperty]
        private ObservableCollection<DocumentCategoryTypes> _categoryList = new();

        /// <summary>
        /// Placeholder built with an empty connection string; saving depends on OnLoadedAsync
        /// having replaced it.
        /// </summary>
        private ISqlInterfaceCalls _wahooConnection = new DirectSqlCalls(string.Empty);

        [RelayCommand]
        private async Task SavePropertiesAsync()
        {
            // Category and date are both required; a missing one shows an error and leaves the
            // window open without writing.
            if (PassedInLinkCategoryId == null)
            {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "You must choose a category before saving.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (PassedInLinkEffDate == null)
            {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "You must choose a date before saving.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Doubles single quotes so the text fits inside a quoted SQL literal, e.g. Bob's
            // becomes Bob''s; a null description interpolates as an empty literal.
            var description = PassedInLinkDescription?.Replace("'", "''");
            // The date is formatted as yyyyMMdd with the invariant culture so the text does not
            // depend on the user's locale; the row is chosen by the link id captured at load.
            var updateSql = $"UPDATE {nameof(DocumentLinks)} SET CategoryId={PassedInLinkCategoryId}, EffDate='{PassedInLinkEffDate!.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}', LinkDescription='{description}' WHERE DocumentLinksId={PassedInLinkId}";

            await _wahooConnection.ExecuteNonQueryAsync(updateSql);
            // Runs only after the update completes; if the update throws, the window stays open.
            WpfWindow.Close();
        }

        [RelayCommand]
        private void CloseAsync()
        {
            WpfWindow.Close();
        }

        public override async Task OnLoadedAsync(object? passed)
        {
            ShowBusy("Loading Document Properties");

            try
            {
                if (passed is DocPropertyPassedInfo passedObject)
                {
                    PassedInLinkDescription = passedObject.Link.LinkDescription;
                    PassedInLinkEffDate = passedObject.Link.EffDate;
                    PassedInLinkId = passedObject.Link.DocumentLinksId;
                    CategoryList = passedObject.CategoryList;
                    PassedInLinkCategoryId = passedObject.Link.CategoryId;
                }
                else
                {
                    // When the argument is not the expected type, loading is marked complete and
                    // the window closes before any connection is created.
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }
            }
            catch (Exception ex)
            {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Document Properties.",
                        "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                HideBusy(true);
            }
            // Also reached after a load error, so the connection is still replaced and HideBusy
            // runs a second time.
            _wahooConnection = await StaticData.CreateWahooConnection();
            HideBusy(true);
        }

        public WahooTable<DocumentLinks> DocumentLinksTable { get; set; } = new();
    }

    /// <summary>
    /// Carries the link to edit and the category choices from the caller into OnLoadedAsync.
    /// </summary>
    public class DocPropertyPassedInfo
    {
        public DocumentLinks Link { get; set; }
        public ObservableCollection<DocumentCategoryTypes> CategoryList { get; set; }

        public DocPropertyPassedInfo(DocumentLinks link, ObservableCollection<DocumentCategoryTypes> catList)
        {
            Link = link;
            CategoryList = catList;
        }
    }

    public partial class DocPropertiesWindow : CogBaseWindow
    {
        public DocPropertiesWindow(DocPropertiesViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public DocPropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
