// Stand-in for namespaces of Syncfusion.Pdf that the callers name in usings without using a type from them.
// An internal placeholder type makes each namespace exist; nothing public is added.

namespace Syncfusion.Drawing
{
    internal static class NamespacePlaceholder
    {
    }
}
