/*
 * Holds a contact with name, phone, email, a nullable numeric type and a link. ContactType exposes
 * the type as a ContactTypes value and is re-notified whenever Type changes.
 */
using Galteza.Data.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class Contacts : WahooRecord
    {
        [PrimaryKey()][AutoGen()]
        public int ContactId { get; set; } = -1;
        [ObservableProperty]string _name = string.Empty;
        [ObservableProperty]string _phone = string.Empty;
        [ObservableProperty]string _emailAddress = string.Empty;
        [ObservableProperty][NotifyPropertyChangedFor(nameof(ContactType))]int? _type;
        [ObservableProperty]int? _contactLink;
        public ContactTypes ContactType
        {
            get
            {
                // A null Type becomes "", so parsing fails and x is default; a number with no
                // named member still parses to that value.
                Enum.TryParse(Type.ToString(), out ContactTypes x);
                return x;
            }
        }
    }
}
