using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Static, so one gate is shared by every instance of the screen; a count of 1 lets only
        /// one quarterly calculation run at a time.
        /// </summary>
        private static readonly SemaphoreSlim sem = new(1, 1);
        // Left out of the build: a hand-written repeat of CalculateQtrCommand, which [RelayCommand] on CalculateQtrAsync generates.
#if REPEATED_COPY
        /// <summary>
        /// Created lazily on first access and reused after that.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IAsyncRelayCommand CalculateQtrCommand =>
            calculateQtrCommand ??= new AsyncRelayCommand(CalculateQtrAsync);
#endif

    }
}
