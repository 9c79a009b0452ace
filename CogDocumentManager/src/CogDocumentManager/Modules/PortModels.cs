/*
 * Plain holders for document-lookup parameters and an attached-documents request, plus a
 * DocumentLinks subclass that adds observable fields and computed name properties for display.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System.Windows;

namespace CogDocumentManager.Modules;

public class Entity
{
    public string Name { get; set; }
    public int Id { get; set; }
}

public class ParameterClass
{
    public string? RootPath { get; set; }
    public int? RefInt { get; set; }
    public int? PostId { get; set; }
    public string? Soe { get; set; }

    public byte? TableId { get; set; }

}

public class AttachedDocumentsInstance
{
    public string? Soe { get; set; }
    public byte? RefType { get; set; }
    public int? RefInt { get; set; }
    public Window? Win { get; set; }

    public AttachedDocumentsInstance(string? soe, byte? refType, int? refInt, Window? win)
    {
        Soe = soe;
        RefType = refType;
        RefInt = refInt;
        Win = win;
    }
}




public partial class DocumentLinkForDisplay1 : DocumentLinks
{
    [ObservableProperty] int _enteredBy;
    [ObservableProperty] DateTime _entryDate;
    [ObservableProperty] string? _description;
    [ObservableProperty] string? _ocrResults;
    [ObservableProperty] string? _userName;


    public string FileName
    {
        get
        {
            string text = $"{EntryDate:MM/dd/yyyy} {DocumentFileId} {Description}";
            // Right-aligning to width 50 only adds leading spaces, which Trim then removes; Trim
            // also drops the trailing space left when Description is null or empty, and longer
            // text is never cut.
            return $"{text,50}".Trim();
        }
    }


    public string CategoryName
    {
        get
        {
            if (CategoryId != null)
            {
                // Maps the stored number to its DocumentCategoryTypes member name; a number with
                // no defined member yields null from GetName.
                return Enum.GetName(typeof(DocumentCategoryTypes), CategoryId)!;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
