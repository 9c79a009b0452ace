/*
 * Extends DocumentLinks with observable fields marked WahooIgnore (who entered the link and when,
 * description, user, reference code and name, delete permission), plus two computed strings for
 * display.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System.Diagnostics.CodeAnalysis;
using WahooORM;

namespace CogDocumentManager.Modules;

public partial class DocumentLinkForDisplay : DocumentLinks
{
    [ObservableProperty]
    [WahooIgnore]
    private int? enteredBy;

    [ObservableProperty]
    [WahooIgnore]
    private DateTime? entryDate;

    [ObservableProperty]
    [WahooIgnore]
    private string? description;

    [ObservableProperty]
    [WahooIgnore]
    private string? userName;

    [ObservableProperty]
    [WahooIgnore]
    private string? referenceCode;

    [ObservableProperty]
    [WahooIgnore]
    private string? referenceName;

    [ObservableProperty]
    [WahooIgnore]
    private bool canDelete;

    public string FileName
    {
        get
        {
            // A null EntryDate formats as empty and leaves a leading space, which the Trim below
            // removes.
            string text = $"{(EntryDate):MM/dd/yyyy} {DocumentFileId} {Description}";
            // Right-aligning to 50 only pads short text; Trim strips that padding again, so the
            // result is never longer or shorter than text trimmed.
            return $"{text,50}".Trim();
        }
    }

    public string CategoryName
    {
        get
        {
            // A null CategoryId yields an empty string. A value that matches no
            // DocumentCategoryTypes member makes Enum.GetName return null.
            if (!CategoryId.HasValue)
            {
                return string.Empty;
            }

            return Enum.GetName((DocumentCategoryTypes)CategoryId.GetValueOrDefault());
        }
    }
}
