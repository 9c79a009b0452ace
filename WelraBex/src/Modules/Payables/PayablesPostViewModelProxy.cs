/*
 * Holds a PayablesPostViewModel in a dependency property on a Freezable, so it can be declared as
 * a resource and used as a binding source.
 */
using System.Windows;

namespace WelraBex.Modules.Payables
{
    public class PayablesPostViewModelProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override so WPF can create fresh instances when it clones or
        /// freezes the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PayablesPostViewModelProxy();
        }
        public PayablesPostViewModel ViewModel
        {
            get { return (PayablesPostViewModel) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
            typeof(PayablesPostViewModel),
            typeof(PayablesPostViewModelProxy),
            new UIPropertyMetadata(null));
    }
}
