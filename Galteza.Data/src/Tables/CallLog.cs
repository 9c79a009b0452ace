/*
 * Holds one row of the CallLog table as a WahooRecord, with each field turned into an observable
 * property by the CommunityToolkit source generator. Fields carrying WahooIgnore hold related
 * objects and display text, such as the road, contact, correspondence table, assigned employee,
 * township and category, beside the stored IDs. CallPriorityDisplayName derives a label from the
 * numeric priority.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

#nullable disable

namespace Galteza.Data.Tables {
    /// <summary>
    /// Table name: CallLog
    /// Primary key: CallID
    /// </summary>
    public partial class CallLog : WahooRecord {
        #region Members
        /// <summary>id from CallLog autoid</summary>
        [property: PrimaryKey, AutoGen]
        [ObservableProperty] int _callID = -1;

        [ObservableProperty] DateTime _callDateTime;

        [ObservableProperty] string _callLoggedBy = string.Empty;

        [ObservableProperty] int _callPriorityID;

        [ObservableProperty] int _callCategoryID;

        [ObservableProperty] string _problemTitle = string.Empty;

        [ObservableProperty] string _problemDescription = string.Empty;

        [ObservableProperty] bool _replyRequestedFlag;

        [ObservableProperty] bool _problemResolvedFlag;
        
        /// <summary>
        /// Nullable, unlike CallDateTime, so a record can carry no resolution time.
        /// </summary>
        [ObservableProperty] DateTime? _problemResolvedDateTime;
        
        [ObservableProperty] string _problemResolutionDescription;
        
        [ObservableProperty] int _callContactID;
        
        [ObservableProperty] string _assignedToEmpNbr;
        
        /// <summary>
        /// The property target puts WahooIgnore on the generated property rather than on the
        /// backing field.
        /// </summary>
        [property: WahooIgnore]
        [ObservableProperty] RoadNames _roadName;
        
        /// <summary>
        /// Stored road reference; the ignored RoadName object above is separate and is not set from
        /// this ID here.
        /// </summary>
        [ObservableProperty] int _callRoadNameID;

        [ObservableProperty] int _callOrdinanceID;

        [ObservableProperty] int _callTownshipID;

        [ObservableProperty] string _callSource;

        [ObservableProperty] string _callCrossRoad;
        
        [ObservableProperty] int _callRoadSegmentID;

        /// <summary>
        /// Second and third category IDs sit beside CallCategoryID as plain integers.
        /// </summary>
        [ObservableProperty] int _callCategoryID2;

        [ObservableProperty] int _callCategoryID3;

        [property: WahooIgnore]
		[ObservableProperty] string _township;

        [property: WahooIgnore]
		[ObservableProperty] WahooTable<CallLogCorrespondence> _callLogCorrespondenceTable;

        [property: WahooIgnore]
        [ObservableProperty] CallLogContacts _callLogContact;
        [property: WahooIgnore]
        [ObservableProperty] PrFile _assignedToEmployee;

        #endregion Members
        #region Constructors
        public CallLog() { }
        #endregion Constructors
        #region Properties
        [property: WahooIgnore]
        [ObservableProperty] string _category;
        /// <summary>
        /// Uses WahooIgnore directly because this is a hand-written property, not a generated one;
        /// the getter recomputes the label on every read.
        /// </summary>
        [WahooIgnore]
        public string CallPriorityDisplayName {
            get {
                // For example, 30 gives "Medium", while an unset priority of 0 or any unlisted
                // value such as 25 falls to the default text.
                switch (CallPriorityID) {
                    case 10:
                        return "Extremely Urgent";
                    case 20:
                        return "Urgent";
                    case 30:
                        return "Medium";
                    case 40:
                        return "Medium Low";
                    case 50:
                        return "Low";
                    default:
                        return "No priority assigned";
                }
            }
        }


        #endregion Properties
    }
}
