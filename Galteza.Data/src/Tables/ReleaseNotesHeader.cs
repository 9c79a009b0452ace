/*
 * Plain classes nest release notes three levels: a dated header holds categories, each holding
 * note texts, and neither collection is initialized, so both stay null until assigned.
 */
using System;
using System.Collections.ObjectModel;

namespace Galteza.Data.Tables
{
    public class ReleaseNotesHeader
    {
        public DateTime ReleaseNoteDate { get; set; }
        public ObservableCollection<ReleaseNotesDetail> ReleaseNotesDetail { get; set; }
    }
    public class ReleaseNotesDetail
    {
        public string Category { get; set; }
        public ObservableCollection<ReleaseNotesText> ReleaseNotes { get; set; }
    }
    public class ReleaseNotesText
    {
        public string Note { get; set; }
    }
}
