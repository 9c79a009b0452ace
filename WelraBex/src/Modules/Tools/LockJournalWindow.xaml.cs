/*
 * Window for the lock test screen; the view-model constructor binds the model as DataContext and
 * passes it to the base window.
 */
namespace WelraBex.Modules.Tools
{
    using CogUiFramework.CogUiBase.CogWindow;

    public partial class LockJournalWindow : CogBaseWindow
    {
        public LockJournalWindow(LockJournalViewModel vm)
            : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public LockJournalWindow()
        {
            InitializeComponent();

        }
    } // LockJournalWindow class
} // WelraBex.Modules.Tools namespace
