// Stand-in for the namespace Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf), which the
// callers name in usings without using a type from it. An internal placeholder type makes the
// namespace exist; nothing public is added.
namespace Microsoft.Xaml.Behaviors
{
    internal static class NamespacePlaceholder
    {
    }
}
