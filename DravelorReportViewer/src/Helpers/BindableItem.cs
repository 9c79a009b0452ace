using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace DravelorReportViewer.Helpers
{
    public class BindableItem : BasePropertyChangeNotification
    {
        #region Fields
        private bool _showWait;
        #endregion

        #region Properties
        [XmlIgnore]
        public Action CloseWindow { get; set; }

        [Display(AutoGenerateField = false), XmlIgnore]
        public bool ShowWait { get => _showWait; set => SetProperty(ref _showWait, value); }
        #endregion
    }
}
