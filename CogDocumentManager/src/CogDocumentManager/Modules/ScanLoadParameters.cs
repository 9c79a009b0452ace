/*
 * Groups the inputs for loading a scan: the owning record, an optional parent document id, the
 * selectable categories and a default category.
 */
using System.Collections.ObjectModel;
using Galteza.Data.Enums;

namespace CogDocumentManager.Modules
{
    public class ScanLoadParameters
    {
        public AssociatedRecord OwnerRecord { get; set; }
        public int? ParentDocumentId { get; set; }

        public ObservableCollection<DocumentCategoryTypes> Categories { get; set; }
        public DocumentCategoryTypes DefaultCategory { get; set; }
    }
}
