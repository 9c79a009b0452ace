/*
 * A bindable record of one file waiting to be added, holding its path, display name, category,
 * effective date and stored file id. The constructor writes the backing fields directly, so no
 * change notifications fire while the object is built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Enums;

namespace CogDocumentManager.Modules;

public partial class DocumentToAdd : ObservableObject
{
    public DocumentToAdd(string filePath, string fileName, DocumentCategoryTypes category, DateTime? effDate, int documentFileId = -1)
    {
        _filePath = filePath;
        _fileName = fileName;
        _category = category;
        _effDate = effDate;
        _documentFileId = documentFileId;
    }
    
    [ObservableProperty]
    private string _filePath;

    [ObservableProperty] 
    private string _fileName;

    [ObservableProperty] 
    private DocumentCategoryTypes? _category;

    /// <summary>
    /// Also set to -1 by the constructor default when the caller passes no id.
    /// </summary>
    [ObservableProperty]
    private int _documentFileId = -1;

    [ObservableProperty] 
    private DateTime? _effDate;
}
