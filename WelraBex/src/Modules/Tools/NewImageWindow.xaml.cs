/*
 * Code-behind for the image window, which shares its state with GaltezaImagesViewModel. The
 * password box is copied by hand, from the view model on load and back on Save. Closing the window
 * depends on the view model's answer.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace WelraBex.Modules.Tools
{
    public partial class NewImageWindow : CogBaseWindow
    {
        private GaltezaImagesViewModel _galtezaImagesViewModel;

        public NewImageWindow(GaltezaImagesViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            this.InitializeComponent();
        }

        public NewImageWindow()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is taken from Tag, not from the constructor argument; if Tag holds
            // none, the field stays null and Save does nothing.
            _galtezaImagesViewModel = this.Tag as GaltezaImagesViewModel;
            if (_galtezaImagesViewModel != null)
            {
                _galtezaImagesViewModel.NewImageWindowLoaded();
                _galtezaImagesViewModel.MyWindow = this;
                this.DataContext = _galtezaImagesViewModel;

                this.txtPassword.Password = _galtezaImagesViewModel.ImagePassword ?? string.Empty;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_galtezaImagesViewModel != null)
                _galtezaImagesViewModel.ImagePassword = this.txtPassword.Password;
        }

        private void lvselectedimages_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left press clears the list's selection before the list handles the press.
            lvselectedimages.UnselectAll();
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            // The close is cancelled unless OnClosing returns exactly true; a null view model also
            // cancels.
            e.Cancel = _galtezaImagesViewModel?.OnClosing() != true;
        }
    }
}
