/*
 * Holds one call-log contact's name, address, phone and email, with each underscored field turned
 * by the toolkit's source generator into a public property that raises change notifications. Three
 * read-only properties build display text from those generated properties. ContactID starts at -1,
 * which ContactNameWithId treats as having no ID to show.
 */
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace Galteza.Data.Tables
{
    public partial class CallLogContacts : WahooRecord
    {
        [PrimaryKey()][AutoGen()]
        public int ContactID{get; set;} = -1;
        [ObservableProperty]string? _contactLastName;
        [ObservableProperty]string? _contactFirstName;
        [ObservableProperty]string? _contactAddress1;
        [ObservableProperty]string? _contactAddress2;
        [ObservableProperty]string? _contactCity;
        [ObservableProperty]string? _contactState;
        [ObservableProperty]string? _contactZipCode;
        [ObservableProperty]string? _contactPhoneNbr;
        [ObservableProperty]string? _contactEmail;
        /// <summary>
        /// The property: target puts WahooIgnore on the generated AddressVerified property rather
        /// than on the backing field.
        /// </summary>
        [ObservableProperty][property: WahooIgnore]bool _addressVerified;
        public string? ContactName
        {
            get
            {
                // A null or empty last name yields an empty string even when a first name is set;
                // a null first name still leaves a trailing space, e.g. "Smith ".
                if (!String.IsNullOrEmpty(ContactLastName))
                {
                    return ContactLastName + " " + ContactFirstName;
                }
                return string.Empty;
            }
        }
        public string ContactNameWithId
        {
            get
            {
                // With ID 42, "Lee" and "Ann" this gives "42 Lee Ann"; at the initial -1 it gives
                // "Lee Ann".
                if (ContactID == -1)
                {
                    return ContactLastName + " " + ContactFirstName;
                }
                else
                {
                    return ContactID.ToString() + " " + ContactLastName + " " + ContactFirstName;
                }
            }
        }
        public string FullAddressForDisplay 
        { 
            get 
            {
                return StringExtensions.BuildAddressForDisplay(ContactAddress1, ContactAddress2, ContactCity, ContactState, ContactZipCode); 
            }
        }
    }
}
