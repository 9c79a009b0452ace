using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class Tc_Permit : WahooRecord
    {
        /// <summary>
        /// Gets or sets the value of the Tc_Permitid property; This is the primary key of the record and auto-generated
        /// </summary>
        [PrimaryKey, AutoGen]
        public int Tc_PermitId { get; set; }

        /// <summary>
        /// Employee id
        /// </summary>
        [ObservableProperty] int _employeeId;

        /// <summary>
        /// Ref table type
        /// </summary>
        [ObservableProperty] int _refTableType;

        /// <summary>
        /// Ref data Id
        /// </summary>
        [ObservableProperty] int _refDataId;


    }
}
