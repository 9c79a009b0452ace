/*
 * Holds one dated free-text note for a piece of equipment; the generated EquId, Date and Comments
 * properties raise change notifications.
 */
using System;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class EquNotes : WahooRecord
    {
        [PrimaryKey, AutoGen] public int EquNotesId { get; set; }
        [ObservableProperty] int equId;
        [ObservableProperty] DateTime date;
        [ObservableProperty] string comments;
    }
}
