/*
 * Holds one stored document file as an ORM record whose private fields become observable
 * properties. Two computed read-only properties, a readable size and a date-id-description label,
 * are re-announced when the fields they read change.
 */
using System;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class DocumentFile : WahooRecord
    {
        [PrimaryKey, AutoGen]
        public int DocumentFileId { get; set; } = -1;

        [ObservableProperty]
        private int _enteredBy;

        /// <summary>
        /// FileName is computed from EntryDate and Description, so changing either must also notify
        /// FileName.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(FileName))]
        private DateTime _entryDate;

        [ObservableProperty]
        private DateTime _fileDate;

        [ObservableProperty, NotifyPropertyChangedFor(nameof(ConvertedFileSize))]
        private long _fileSize;

        [ObservableProperty]
        private int _pageCount;

        [ObservableProperty, NotifyPropertyChangedFor(nameof(FileName))]
        private string _description;

        [ObservableProperty]
        private string _ocrResults;

        [ObservableProperty]
        private int _parentDocId;

        [ObservableProperty]
        private byte _lockStatus;

        [ObservableProperty]
        private string _soe;

        [ObservableProperty]
        private long _crc64bit;

        public string ConvertedFileSize
        {
            get
            {
                // The thresholds are decimal and integer division truncates. So 999 gives "999 B",
                // 2,500,000 gives "2500 KB", and 15,000,000 gives "15 MB".
                if (FileSize < 1000) return FileSize.ToString() + " B";
                else if (FileSize < 10000000) return (FileSize / 1000).ToString() + " KB";
                else return (FileSize / 1000000).ToString() + " MB";
            }
        }

        [ObservableProperty]
        private string _originalFilename = string.Empty;

        [ObservableProperty] [property: WahooIgnore]
        private string _userName = string.Empty;

        public string FileName
        {
            get
            {
                var name = $"{EntryDate:MM/dd/yyyy} {DocumentFileId} {Description}";
                // Width 50 only pads the left with spaces, and Trim removes them along with the
                // trailing space left by a null Description. Names longer than 50 characters are
                // not cut.
                return $"{name,50}".Trim();
            }
        }
    }
}
