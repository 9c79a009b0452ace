/*
 * Extends a document link with observable display fields (icon, user name, OCR text, edit and
 * delete flags, secondary flag) and a category name derived from the inherited CategoryId.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System.ComponentModel;
using System.Windows.Media;

namespace CogDocumentManager.Modules
{
    public partial class DisplayDocumentLink : DocumentLinks
    {
        [ObservableProperty]
        DrawingImage _docIcon;

        [ObservableProperty]
        string _userName;

        [ObservableProperty]
        string _ocrText;

        [ObservableProperty]
        bool _canDelete;

        [ObservableProperty]
        bool _canEdit;

        [ObservableProperty]
        bool _isSecondaryDoc;

        public string CategoryName
        {
            get
            {
                // The id is cast to DocumentCategoryTypes and converted to text by that enum's
                // type converter; a null id gives an empty string, while a null from the chain
                // gives null.
                if (this.CategoryId != null)
                {
                    return TypeDescriptor.GetConverter(typeof(DocumentCategoryTypes))?
                        .ConvertTo((DocumentCategoryTypes)this.CategoryId.Value, typeof(string))?
                        .ToString();
                }
                return string.Empty;
            }
        }
    }
}
