using System.Windows.Controls;

namespace CogUiFramework.CogUiBase.CogComboBox;

/// <summary>The combo box of Cog windows.</summary>
public class CogComboBox : ComboBox
{
}
