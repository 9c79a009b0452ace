// Stand-in for Syncfusion.Windows.Controls.Input.SfGridSplitter (Syncfusion.SfInput.WPF): WPF's
// GridSplitter.
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Input;

public class SfGridSplitter : GridSplitter
{
}
