/*
 * Holds one ORM record that ties a document file, by DocumentFileId, to up to two references. Each
 * reference is a nullable type byte and integer pair. It also records an optional category and
 * effective date, plus who made the link and when.
 */
using System;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class DocumentLinks : WahooRecord
    {
        [PrimaryKey, AutoGen]
        public int DocumentLinksId { get; set; } = -1;
        [ObservableProperty]
        private string _soe = string.Empty;
        /// <summary>
        /// RefType1 pairs with RefInt1, and RefType2 with RefInt2. Because both are nullable, a
        /// slot can stay empty.
        /// </summary>
        [ObservableProperty]
        private byte? _refType1;
        [ObservableProperty]
        private int? _refInt1;
        [ObservableProperty]
        private byte? _refType2;
        [ObservableProperty]
        private int? _refInt2;
        [ObservableProperty]
        private int? _categoryId;
        [ObservableProperty]
        private DateTime? _effDate;
        [ObservableProperty]
        private string _linkDescription;
        [ObservableProperty]
        private int _linkedBy;
        [ObservableProperty]
        private DateTime _linkDate;
        [ObservableProperty]
        private int _documentFileId;
    }
}
