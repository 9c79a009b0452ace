/*
 * Observable record of one report, its file and database location, and its per-user permission
 * state. Show and Hide each push EffectivePermissionValue one way when set to true and leave it
 * alone when set to false, so the outcome depends on the order in which they are set.
 */
using System.Collections.Generic;
using WahooORM;

namespace DravelorReportViewer.Model
{
    public class ReportDetail : ObservableWahooRecord
    {
        bool _show;
        bool _groupPermissionValue;
        bool _effectivePermissionValue;
        string _reportFilePath;
        string _databaseName;
        bool _hasParameters;

        [PrimaryKey]
        public int ReportId { get; set; }
        
        public int ReportSectionId { get; set; }
        
        public int EngineType { get; set; }
        
        public string ReportDescription { get; set; }
        
        public string ReportName { get; set; }

        public string ReportFileName { get; set; }

        public byte[] ProtectedFields { get; set; }

        /// <summary>
        /// Starts hidden, but the initializer writes the field directly, so
        /// EffectivePermissionValue starts false from its default rather than through the setter.
        /// </summary>
        bool _hide = true;
        public bool Hide
        {
            get => _hide;
            set
            {
                SetProperty(ref _hide, value);
                if (value) EffectivePermissionValue = false;
            }
        }
        bool _inheritedFromGroup = true;

        public ReportDetail()
        {
            // PassedParams starts empty so entries can be added at once; the public setter may
            // still replace the list.
            PassedParams = new List<string>();
        }

        ~ReportDetail()
        {
            PassedParams.Clear();
        }

        public bool Show
        {
            get => _show;
            set
            {
                SetProperty(ref _show, value);
                // Example: setting Show to true and then Hide to false leaves
                // EffectivePermissionValue true, since only a true value in either setter changes
                // it.
                if (value) EffectivePermissionValue = true;                
            }
        }
        
        public bool InheritedFromGroup
        {
            get => _inheritedFromGroup;
            set => SetProperty(ref _inheritedFromGroup, value);
        }
        
        public bool GroupPermissionValue
        {
            get => _groupPermissionValue;
            set => SetProperty(ref _groupPermissionValue, value);
        }
        
        public bool EffectivePermissionValue
        {
            get => _effectivePermissionValue;
            set => SetProperty(ref _effectivePermissionValue, value);
        }
        
        public string ReportFilePath
        {
            get => _reportFilePath;
            set => SetProperty(ref _reportFilePath, value);
        }
        
        public string DatabaseName
        {
            get => _databaseName;
            set => SetProperty(ref _databaseName, value);
        }
        
        /// <summary>
        /// These flags, and PassedParams, have no backing fields and raise no change notifications.
        /// </summary>
        public bool PrintOnly { get; set; }
        
        public bool ImmediateExec { get; set; }
        
        public bool UseSpecialPrint { get; set; }

        public List<string> PassedParams { get; set; }
        
        public bool HasParameters
        {
            get => _hasParameters;
            set => SetProperty(ref _hasParameters, value);
        }
    }
}
