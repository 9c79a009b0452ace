/*
 * Observable header of a saved parameter set for one user and report, owning its detail rows as a
 * WahooTable plus flags for sharing and deletion. The key, the table and the flags raise change
 * notifications; UserId, ReportId and Name do not.
 */
using WahooORM;

namespace DravelorReportViewer.Model
{
    public class SavedParameterHeader : ObservableWahooRecord
    {
        int                             _savedParamHeaderId   ;
        bool                            _isShared             ;
        WahooTable<SavedParameterDetail> _parameterDetails     ;
        bool                            _canDelete            ;
        bool                            _canShare             ;

        [PrimaryKey]
        [AutoGen]
        public int SavedParamHeaderId
        {
            get => _savedParamHeaderId;
            set => SetProperty(ref _savedParamHeaderId, value);
        }

        public int UserId { get; set; }

        public int ReportId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Indicates true if other users can see this saved definition.
        /// </summary>
        public bool IsShared
        {
            get => _isShared;
            set => SetProperty(ref _isShared, value);
        }

        /// <summary>
        /// A change event fires only when the whole table is replaced; edits to rows inside it are
        /// not reported through this property.
        /// </summary>
        public WahooTable<SavedParameterDetail> ParameterDetails
        {
            get => _parameterDetails;
            set => SetProperty(ref _parameterDetails, value);
        }
        
        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        public bool CanShare
        {
            get => _canShare;
            set => SetProperty(ref _canShare, value);
        }
    }
}
