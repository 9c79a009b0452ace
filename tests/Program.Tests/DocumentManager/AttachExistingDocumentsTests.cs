using System.Runtime.CompilerServices;
using CogDocumentManager.Modules;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>
/// The attach-existing-documents window's search and sort over documents already read. The view model is made without
/// its constructor, whose preview image is WPF's BitmapImage, and given the lists and defaults the constructor sets.
/// </summary>
public class AttachExistingDocumentsTests
{
    private static AttachExistingDocumentsViewModel NewViewModel(params DisplayDocumentItem[] documents)
    {
        var vm = (AttachExistingDocumentsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AttachExistingDocumentsViewModel));
        (vm.SortOptions, vm.DisplayDocumentFiles, vm.DocumentFileTable, vm.IsSortAscending, vm.IsSearchAll) = ([false, false, false, false], [.. documents], [], true, true);
        foreach (var document in documents)
            vm.DocumentFileTable.Rows.Add(document);
        return vm;
    }

    [Fact]
    public void ChoosingTheEntryDateSortOrdersTheListByEntryDate()
    {
        var vm = NewViewModel(new DisplayDocumentItem { DisplayName = "b", EntryDate = new DateTime(2024, 3, 1) },
            new DisplayDocumentItem { DisplayName = "a", EntryDate = new DateTime(2024, 1, 1) },
            new DisplayDocumentItem { DisplayName = "c", EntryDate = new DateTime(2024, 2, 1) });

        // The option's RadioButton sets its entry (two-way) before its command runs.
        vm.SortOptions[2] = true;
        vm.SortOptionSelectedCommand.Execute("2");

        Assert.Equal(["a", "c", "b"], vm.DisplayDocumentFiles.Select(d => d.DisplayName));
    }

    [Fact]
    public async Task DescriptionSearchFindsTheDescriptionAndNotTheScannedText()
    {
        var vm = NewViewModel(new DisplayDocumentItem { DisplayName = "Invoice 12", OcrResults = "water bill" },
            new DisplayDocumentItem { DisplayName = "Receipt", OcrResults = "invoice total" });

        vm.IsSearchDescription = true;
        vm.SearchText = "invoice";
        await vm.SearchDocumentsCommand.ExecuteAsync(null);

        Assert.Equal(["Invoice 12"], vm.DisplayDocumentFiles.Select(d => d.DisplayName));
    }
}
