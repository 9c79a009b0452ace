/*
 * One saved parameter row, keyed by a generated ParamDetailId and tied to a header through
 * SavedParamHeaderId, holding start and end text for a named parameter. Only the two check flags
 * raise change notifications; the other properties are plain.
 */
using WahooORM;

namespace DravelorReportViewer.Model
{
    public class SavedParameterDetail : ObservableWahooRecord
    {
        bool    _noStartCheck   ;
        bool    _noEndCheck     ;

        [PrimaryKey]
        [AutoGen]
        public int      ParamDetailId    { get; set; }

        public int      SavedParamHeaderId   { get; set; }

        public string   ParameterName    { get; set; }

       public string    StartText        { get; set; }

        public string   EndText          { get; set; }
        
        public bool NoStartCheck
        {
            get => _noStartCheck;
            set => SetProperty(ref _noStartCheck, value);
        }
        
        public bool NoEndCheck
        {
            get => _noEndCheck;
            set => SetProperty(ref _noEndCheck, value);
        }
        
        public int Count { get; set; }
    }
}
