using Galteza.Data.Common;

namespace WelraBex.Modules.Payroll
{
    public partial class PayStubExportViewModel
    {
        /// <summary>
        /// The product name written into the pay stub PDFs and emails.
        /// </summary>
        private const string ProductShortName = GaltezaConstants.GaltezaProductFamily;
    }
}
