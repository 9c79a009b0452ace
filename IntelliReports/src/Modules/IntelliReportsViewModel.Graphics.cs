using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace IntelliReports.Modules;

public partial class IntelliReportsViewModel
{
    /// <summary>
    /// Fills the report's GRAPHICDATA table, which LoadTablesData leaves out, as DravelorReportViewer fills its
    /// graphicdata table: one row whose column ImageN holds the graphic of image category N (the
    /// columns the definition's select names; "*" or none for all seven). A password-protected
    /// graphic is used only when its password is entered; of several in one category the last
    /// read wins.
    /// </summary>
    public async Task LoadGraphicsDataAsync()
    {
        var definition = TableDefList.FirstOrDefault(t => t.TableName == "GRAPHICDATA");
        if (StimReport == null || definition == null) return;

        var graphicsTable = new DataTable("GRAPHICDATA");
        for (var i = 1; i <= 7; i++)
            graphicsTable.Columns.Add("Image" + i, typeof(byte[]));
        var row = graphicsTable.Rows.Add();

        var graphics = new WahooTable<Graphics> { PortalInterfaceCalls = await StaticData.CreateWahooConnection() };
        await graphics.PrepareReadAsync("select * from Graphics where ImageCategory between 1 and 7 order by GraphicID", "Graphics");
        await graphics.ReadAllAsync();

        var select = definition.SqlSelectStatement ?? string.Empty;
        foreach (var graphic in graphics.Rows)
        {
            var column = "Image" + graphic.ImageCategory;
            if (select.Length > 0 && !select.Contains('*') && !select.Contains(column, System.StringComparison.OrdinalIgnoreCase)) continue;

            if (string.IsNullOrEmpty(graphic.Password) || HandlePasswordDialog(graphic.Password))
                row[column] = graphic.Graphic;
        }

        var graphicsData = new DataSet();
        graphicsData.Tables.Add(graphicsTable);
        StimReport.RegData("GRAPHICDATA", "GRAPHICDATA", graphicsData, false);
    }

    /// <summary>
    /// Asks for an image's password (ImagePasswordDialog writes it to ImagePasswordBoxPassText).
    /// A cancelled dialog leaves the image out without a message.
    /// </summary>
    private bool HandlePasswordDialog(string passwordToCompare)
    {
        if (App.GetIoC().GetService(typeof(ImagePasswordDialog)) is not ImagePasswordDialog dialog) return false;

        dialog.Tag = this;
        dialog.Owner = WpfWindow;
        if (dialog.ShowDialog() != true) return false;

        if (ImagePasswordBoxPassText == passwordToCompare) return true;

        WpfMessageBox.Show(WpfWindow, "The image password was incorrect please reload the report and try again.",
            "Image password incorrect", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return false;
    }
}
