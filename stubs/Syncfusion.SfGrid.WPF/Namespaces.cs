// Stand-in for namespaces of Syncfusion.SfGrid.WPF that the callers name in usings without using a type from them.
// An internal placeholder type makes each namespace exist; nothing public is added.

namespace Syncfusion.Data.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.UI.Xaml.Grid.Grouping
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.Windows.Controls.Grid
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.Windows.Controls.ScrollAxis
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.SfGrid.WPF
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.UI.Xaml.CellGrid.Helpers
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.UI.Xaml.Grid.Converter
{
    internal static class NamespacePlaceholder
    {
    }
}
