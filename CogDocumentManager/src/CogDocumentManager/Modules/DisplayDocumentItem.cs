/*
 * Document file record extended with an observable icon drawing and display name for list binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System.Windows.Media;

namespace CogDocumentManager.Modules
{
    public partial class DisplayDocumentItem : DocumentFile
    {
        [ObservableProperty]
        private DrawingImage _docIcon;
        [ObservableProperty]
        private string _displayName;
    }
}
