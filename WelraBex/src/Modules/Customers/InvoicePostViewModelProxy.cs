/*
 * Holds an InvoicePostViewModel in a ViewModel dependency property on a Freezable, a kind of
 * object that XAML can declare as a resource and reach through bindings.
 */
using System.Windows;

namespace WelraBex.Modules.Customers
{
    public class InvoicePostViewModelProxy : Freezable
    {
        /// <summary>
        /// Freezable calls this when it clones or freezes, so it needs a new proxy of this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new InvoicePostViewModelProxy();
        }
        #region dependency properties
        /// <summary>
        /// The value stays null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(InvoicePostViewModel),
            typeof(InvoicePostViewModelProxy), new UIPropertyMetadata(null));

        public InvoicePostViewModel ViewModel
        {
            get { return (InvoicePostViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
    }
}
