namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialLoadMunicipalWindow
    {
        public FinancialLoadMunicipalWindow(FinancialLoadMunicipalViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public FinancialLoadMunicipalWindow()
        {
            InitializeComponent();
        }


        protected override void OnClosed(EventArgs e)
        {
            // Disposes the Syncfusion grid when the window closes so its resources are released
            // rather than kept alive with the window.
            financialgrid.Dispose();

            //Whenever your done with the window needs to be removed from the ram, this helps alot on speed
            base.OnClosed(e);
        }
    }
}
