// Stand-in for namespaces of Syncfusion.XlsIO (and the chart converter beside it) that the callers
// name in usings without using a type from them. An internal placeholder type makes each
// namespace exist; nothing public is added.

namespace Syncfusion.XlsIO.Implementation.PivotAnalysis
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.Xls
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.ExcelChartToImageConverter
{
    internal static class NamespacePlaceholder
    {
    }
}
