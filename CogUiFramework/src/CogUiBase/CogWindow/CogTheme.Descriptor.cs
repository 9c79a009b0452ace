using System.Collections.Generic;
using Syncfusion.SfSkinManager;

namespace CogUiFramework.CogUiBase.CogWindow
{
    /// <summary>
    /// A CogTheme instance describes one theme a user can choose: its Syncfusion style, the name
    /// ChangeTheme takes, and its colour palette (value and name of each palette entry).
    /// </summary>
    public partial class CogTheme
    {
        public VisualStyles CogStyle { get; set; }

        public string CogName { get; set; } = string.Empty;

        public Dictionary<int, string> Pallet { get; set; } = new();
    }
}
