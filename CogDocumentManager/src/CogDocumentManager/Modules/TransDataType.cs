namespace CogDocumentManager.Modules;

/// <summary>
/// Source-of-entry codes a document list is filtered by; the name is the Soe text stored on DocumentLinks.
/// </summary>
public enum TransDataType
{
    AP
}
