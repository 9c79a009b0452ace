using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class Tci_Attachment : WahooRecord
    {
        /// <summary>
        /// Gets or sets the value of the Tci_Attachmentid property; This is the primary key of the record and auto-generated
        /// </summary>
        [PrimaryKey, AutoGen]
        public int Tci_AttachmentId { get; set; }

        /// <summary>
        /// Gets or sets the related to the TimeCardItem
        /// </summary>
        [ObservableProperty] int _timeCardItemId;

        /// <summary>
        /// Gets or sets the ref data id of either equipment or inventory
        /// </summary>
        [ObservableProperty] int _refDataId;

        /// <summary>
        /// Gets or sets the ref index that represent what type of item is 
        /// </summary>
        [ObservableProperty] int _refType;

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        [ObservableProperty] decimal _value;

        /// <summary>
        /// Gets or sets whether is was imported meaning they supposed to pay it
        /// </summary>
        [ObservableProperty] bool _imported;

        /// <summary>
        /// Gets or sets the some value to add or remove
        /// </summary>
        [ObservableProperty] decimal _changeValue;



        /// <summary>
        /// Record of inventory
        /// </summary>
        public Tables.Inventor? InventoryRecord { get; set; }

        /// <summary>
        /// Record of Equipment
        /// </summary>
        public Tables.Equipmen? EquipmentRecord { get; set; }

        /// <summary>
        /// Gets the description
        /// </summary>
        public string? Description
        {
            get
            {
                // Only RefType 1 reads the equipment record; every other value, including 0 or an
                // unknown type, falls back to the inventory record.
                if (RefType == 1)
                {
                    // Returns null when the matching record has not been loaded, even if RefDataId
                    // is set; the other record is never consulted as a fallback.
                    return EquipmentRecord?.Name;
                }
                else
                {
                    return InventoryRecord?.Description;
                }    
            }
        }

        /// <summary>
        /// Gets the code
        /// </summary>
        public string? Code
        {
            get
            {
                // Must use the same RefType test as Description so the code and description always
                // come from the same linked record.
                if (RefType == 1)
                {
                    // Equipment supplies Code here but Name for Description, while inventory
                    // supplies Code and Description.
                    return EquipmentRecord?.Code;
                }
                else
                {
                    return InventoryRecord?.Code;
                }
            }
        }




    }
}
