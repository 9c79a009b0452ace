/*
 * Holds one department row mapped through WahooORM, with change-notifying properties generated
 * from the private fields. Assigning the Medicare or FICA employee object copies that employee's
 * EmpNbr into the matching stored number field, while the object itself is left out of the
 * mapping.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class Departments : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int DepartmentsId { get; set; } = -1;

        [ObservableProperty]
        private short _deptNbr;

        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private string _mDFICAEmpNbr;

        [ObservableProperty]
        private string _mDMEDEmpNbr;

        /// <summary>
        /// WahooIgnore keeps the linked employee object out of the mapping, so only MDMEDEmpNbr
        /// records the link.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        private PrFile _medicareEmployee;

        [ObservableProperty]
        [property: WahooIgnore]
        private PrFile _ficaEmployee;

        partial void OnMedicareEmployeeChanged(PrFile value)
        {
            // A null employee sets the stored number to null as well.
            MDMEDEmpNbr = value?.EmpNbr;
        }

        partial void OnFicaEmployeeChanged(PrFile value)
        {
            MDFICAEmpNbr = value?.EmpNbr;
        }

        public Departments() { }
    }
}
