/*
 * Holds one employee's permission settings for display: four Tc_Permit rows (Inventory, Equipment,
 * PayTypes, Templates), each shown as a pair of booleans that read and write RefDataId 1 or 0.
 * Setting either boolean of a pair to true writes its value into the row and raises change for
 * both, so the pair behaves like two radio buttons. EmpRefList holds the employee's permission
 * rows, which PermissionsTreeNode reads and edits directly.
 */
#nullable enable


using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class GaltezaMyListItems : ObservableObject
    {
        /// <summary>
        /// Only EmpId is set here; the name, image, number and permit rows stay at their defaults
        /// until the caller assigns them.
        /// </summary>
        public GaltezaMyListItems(int empId)
        {
            EmpId = empId;
        }
        [ObservableProperty] private string _displayName;

        [ObservableProperty] private BitmapSource _employeeImage;
        [ObservableProperty] private string _employeeNumber;
        /// <summary>
        /// Starts as an empty table; PermissionsTreeNode adds and deletes rows in it, and ClearAll
        /// empties it.
        /// </summary>
        [ObservableProperty] private WahooTable<Tc_Permit> _empRefList = new();
        [ObservableProperty] private int _empId;

        /// <summary>
        /// Assigning a different row raises change for both booleans, so bindings re-read RefDataId
        /// from the new row.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AllInventory), nameof(NoInventory))]
        private Tc_Permit? _inventory;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AllEquipment), nameof(NoEquipment))]
        private Tc_Permit? _equipment;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AllPayTypes), nameof(NoPayTypes))]
        private Tc_Permit? _payTypes;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AllTemplates), nameof(NoTemplates))]
        private Tc_Permit? _templates;

        /// <summary>
        /// True only when the row exists and RefDataId is 1; a null row, or a value such as 2,
        /// makes both AllInventory and NoInventory false.
        /// </summary>
        public bool AllInventory
        {
            get => Inventory?.RefDataId == 1;
            set
            {
                // Only true is acted on: the partner boolean turns false by re-reading the new
                // RefDataId, so a binding that sets false never changes the row; with no row the
                // set is ignored.
                if (value == false || Inventory == null) return;
                Inventory.RefDataId = 1;
                // The row is changed in place, which the generated Inventory setter does not see,
                // so both names are raised here.
                OnPropertyChanged(nameof(AllInventory));
                OnPropertyChanged(nameof(NoInventory));
            }
        }

        public bool NoInventory
        {
            get => Inventory?.RefDataId == 0;
            set
            {
                if (value == false || Inventory == null) return;
                Inventory.RefDataId = 0;
                OnPropertyChanged(nameof(AllInventory));
                OnPropertyChanged(nameof(NoInventory));
            }
        }

        public bool AllEquipment
        {
            get => Equipment?.RefDataId == 1;
            set
            {
                if (value == false || Equipment == null) return;
                Equipment.RefDataId = 1;
                OnPropertyChanged(nameof(AllEquipment));
                OnPropertyChanged(nameof(NoEquipment));
            }
        }

        public bool NoEquipment
        {
            get => Equipment?.RefDataId == 0;
            set
            {
                if (value == false || Equipment == null) return;
                Equipment.RefDataId = 0;
                OnPropertyChanged(nameof(AllEquipment));
                OnPropertyChanged(nameof(NoEquipment));
            }
        }

        public bool AllPayTypes
        {
            get => PayTypes?.RefDataId == 1;
            set
            {
                if (value == false || PayTypes == null) return;
                PayTypes.RefDataId = 1;
                OnPropertyChanged(nameof(AllPayTypes));
                OnPropertyChanged(nameof(NoPayTypes));
            }
        }
        public bool NoPayTypes
        {
            get => PayTypes?.RefDataId == 0;
            set
            {
                if (value == false || PayTypes == null) return;
                PayTypes.RefDataId = 0;
                OnPropertyChanged(nameof(AllPayTypes));
                OnPropertyChanged(nameof(NoPayTypes));
            }
        }
        public bool AllTemplates
        {
            get => Templates?.RefDataId == 1;
            set
            {
                if (value == false || Templates == null) return;
                Templates.RefDataId = 1;
                OnPropertyChanged(nameof(AllTemplates));
                OnPropertyChanged(nameof(NoTemplates));
            }
        }

        public bool NoTemplates
        {
            get => Templates?.RefDataId == 0;
            set
            {
                if (value == false  || Templates == null) return;
                Templates.RefDataId = 0;
                OnPropertyChanged(nameof(AllTemplates));
                OnPropertyChanged(nameof(NoTemplates));
            }
        }
        /// <summary>
        /// Re-raises all eight booleans, for when RefDataId on the current rows changes without
        /// going through these setters.
        /// </summary>
        public void PropertyChange()
        {
            OnPropertyChanged(nameof(AllInventory));
            OnPropertyChanged(nameof(NoInventory));
            OnPropertyChanged(nameof(AllEquipment));
            OnPropertyChanged(nameof(NoEquipment));
            OnPropertyChanged(nameof(AllPayTypes));
            OnPropertyChanged(nameof(NoPayTypes));
            OnPropertyChanged(nameof(AllTemplates));
            OnPropertyChanged(nameof(NoTemplates));
        }

        /// <summary>
        /// Marks every current row deleted, then calls UpdateAsync on the table to apply the
        /// deletions.
        /// </summary>
        private async Task ClearAll()
        {
            EmpRefList.DeleteRows(EmpRefList.Rows);
            await EmpRefList.UpdateAsync();
        }
    }
}
