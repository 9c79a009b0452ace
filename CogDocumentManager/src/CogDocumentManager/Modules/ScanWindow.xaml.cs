/*
 * Shows a scan view model in a window with an image editor, and sends the editor's saved image to
 * that view model.
 */
using System.ComponentModel;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.ImageEditor;

namespace CogDocumentManager.Modules
{
    /// <summary>
    /// Взаимодействие с пользователем
    /// </summary>
    public partial class ScanWindow : CogBaseWindow
    {
        public ScanWindow(ScanViewModel vm)
            : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// This constructor leaves DataContext unset, so Editor_ImageSaving then only cancels the
        /// save.
        /// </summary>
        public ScanWindow()
        {
            InitializeComponent();
        }

        private void Editor_ImageSaving(object? sender, ImageSavingEventArgs e)
        {
            // Cancelling stops the editor's own save, so the stream reaches only the view model.
            e.Cancel = true;
            if (DataContext is ScanViewModel vm)
            {
                vm.SetStream(e.Stream, Editor);
            }
        }
    }
}
