// Part of the stand-in for Syncfusion.Pdf: the namespace Syncfusion.Pdf.Tables, which the callers
// name in usings without using a type from it.
namespace Syncfusion.Pdf.Tables
{
    internal static class NamespacePlaceholder
    {
    }
}
