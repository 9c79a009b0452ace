// Stand-in for namespaces of Syncfusion.Shared.WPF that the callers name in usings without using a type from them.
// An internal placeholder type makes each namespace exist; nothing public is added.

namespace Syncfusion.Shared
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.Windows.Tools
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.Windows.Tools.Implementation
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.Linq
{
    internal static class NamespacePlaceholder
    {
    }
}
