// Stand-in for namespaces of Syncfusion.SfInput.WPF that the callers name in usings without using a type from them.
// An internal placeholder type makes each namespace exist; nothing public is added.

namespace Syncfusion.SfInput
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.SfInput.Wpf
{
    internal static class NamespacePlaceholder
    {
    }
}
