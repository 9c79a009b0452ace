/*
 * Holds an EquipmentViewModel in a dependency property on a Freezable, so XAML can set or bind it
 * and other elements can reference this object as a resource.
 */
using WelraBex.Modules.Equipment;
using System.Windows;

namespace WelraBex.Modules.Equipment
{
    public class EquipmentViewModelProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override for cloning; it returns a new, empty proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new EquipmentViewModelProxy();
        }

        public EquipmentViewModel ViewModel
        {
            get => (EquipmentViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                nameof(ViewModel),
                typeof(EquipmentViewModel),
                typeof(EquipmentViewModelProxy),
                new UIPropertyMetadata(null));

    }
}
