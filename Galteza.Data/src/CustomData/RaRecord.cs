/*
 * Builds one RA line of a fixed-width wage file from the submitter, company and contact
 * properties. ToString appends each field in a set order and at a set width, passing text through
 * TrimAndPadRight and filling reserved areas with runs of spaces. It ends the line with
 * AppendLine. Numbers are written as digits and booleans as 1 or 0, while the preparer code is
 * written as its member's name. ToString only reads the properties and changes nothing.
 */
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData
{
    public class RaRecord
    {
        /// <summary>
        /// RA
        /// </summary>
        public string RecordIdentifier { get; } = "RA";
        /// <summary>
        /// This is a long, so a value above 999,999,999 gives more than nine digits before it
        /// reaches the nine-wide field.
        /// </summary>
        public long SubmitterEmployerIdentification { get; set; }
        public string UserIdentification { get; set; }
        /// <summary>
        /// 99 = Non-Free/Free/Off the Shelf Software
        /// </summary>
        public SoftwareCodeEnum SoftwareCode { get; set; } = SoftwareCodeEnum.OffTheShelfSoftware;
        /// <summary>
        /// Written to the record as its number, not its name.
        /// </summary>
        public enum SoftwareCodeEnum
        {
            InHouseProgram = 98,
            OffTheShelfSoftware = 99,
            /// <summary>
            /// Shares the value 99, so it writes exactly the same code as OffTheShelfSoftware.
            /// </summary>
            SoftwareWasDevelopedInHouse_Used3rdPartySoftwarePackage = OffTheShelfSoftware,
        }
        public int SoftwareVendorCode { get; set; }
        /// <summary>
        /// 0 or 1 := Indicates if the wage file is being submitted in response to an official SSA request for employees
        /// whose information is missing or contain errors. 1 = Yes.
        /// </summary>
        public bool ResubIndicator { get; set; }
        public string ResubWageFileIdentifier { get; set; }
        public string CompanyName { get; set; }
        public string LocationAddress { get; set; }
        public string DeliveryAddress { get; set; }
        public string City { get; set; }
        public string StateAbbreviation { get; set; }
        public string ZipCode { get; set; }
        public string ZipCodeExtension { get; set; }
        public string ForeignStateProvince { get; set; }
        public string ForeignPostalCode { get; set; }
        public string CountryCode { get; set; }
        public string SubmitterName { get; set; }
        public string SubmitterLocationAddress { get; set; }
        public string SubmitterDeliveryAddress { get; set; }
        public string SubmitterCity { get; set; }
        public string SubmitterStateAbbreviation { get; set; }
        public string SubmitterZipCode { get; set; }
        public string SubmitterZipCodeExtension { get; set; }
        public string SubmitterForeignStateProvince { get; set; }
        public string SubmitterForeignPostalCode { get; set; }
        public string SubmitterCountryCode { get; set; }
        public string ContactName { get; set; }
        /// <summary>
        /// These are stored as numbers and written with plain ToString, so a value of 0 comes out
        /// as "0" rather than blank.
        /// </summary>
        public long ContactPhoneNumber { get; set; }
        public int ContactPhoneExtension { get; set; }
        public string ContactEmailInternet { get; set; }
        public long ContactFax { get; set; }
        public PreparerCodeEnum PreparerCode { get; set; }
        /// <summary>
        /// Written by member name, so L gives "L", not its value 1; a property never set gives "A".
        /// </summary>
        public enum PreparerCodeEnum
        {
            A = 0,
            L = 1,
            S = 2,
            P = 3,
            O = 4,
        }
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // The widths below add up to 512 characters, the starting capacity, when each field
            // comes out at its given width and the software code has two digits; the line end
            // follows.
            var wage_file_record = new StringBuilder(512);
            wage_file_record.Append(RecordIdentifier);
            // Written as nine digits, so an identifier with a leading zero keeps it.
            wage_file_record.Append(SubmitterEmployerIdentification.ToString("D9").TrimAndPadRight(9, ' '));
            wage_file_record.Append(UserIdentification.TrimAndPadRight(8, ' '));
            // A vendor code of 0 leaves the four-wide field blank; 1234 would fill it exactly.
            wage_file_record.Append((SoftwareVendorCode == 0 ? string.Empty : SoftwareVendorCode.ToString()).TrimAndPadRight(4, ' '));
            // PadLeft on a one-space string gives a run of that many spaces, here five.
            wage_file_record.Append(" ".PadLeft(5));
            wage_file_record.Append(ResubIndicator ? "1" : "0");
            wage_file_record.Append(ResubWageFileIdentifier.TrimAndPadRight(6, ' '));
            // Appended without padding, so it takes as many characters as the number has digits,
            // two for each member.
            wage_file_record.Append((int)SoftwareCode);
            wage_file_record.Append(CompanyName.TrimAndPadRight(57, ' '));
            wage_file_record.Append(LocationAddress.TrimAndPadRight(22, ' '));
            wage_file_record.Append(DeliveryAddress.TrimAndPadRight(22, ' '));
            wage_file_record.Append(City.TrimAndPadRight(22, ' '));
            wage_file_record.Append(StateAbbreviation.TrimAndPadRight(2, ' '));
            wage_file_record.Append(NumberFormatExtensions.ZipBase(ZipCode).TrimAndPadRight(5, ' '));
            wage_file_record.Append(NumberFormatExtensions.ZipExtension(ZipCodeExtension).TrimAndPadRight(4, ' '));
            wage_file_record.Append(" ".PadLeft(5));
            wage_file_record.Append(ForeignStateProvince.TrimAndPadRight(23, ' '));
            wage_file_record.Append(ForeignPostalCode.TrimAndPadRight(15, ' '));
            wage_file_record.Append(CountryCode.TrimAndPadRight(2, ' '));
            wage_file_record.Append(SubmitterName.TrimAndPadRight(57, ' '));
            wage_file_record.Append(SubmitterLocationAddress.TrimAndPadRight(22, ' '));
            wage_file_record.Append(SubmitterDeliveryAddress.TrimAndPadRight(22, ' '));
            wage_file_record.Append(SubmitterCity.TrimAndPadRight(22, ' '));
            wage_file_record.Append(SubmitterStateAbbreviation.TrimAndPadRight(2, ' '));
            wage_file_record.Append(NumberFormatExtensions.ZipBase(SubmitterZipCode).TrimAndPadRight(5, ' '));
            wage_file_record.Append(NumberFormatExtensions.ZipExtension(SubmitterZipCodeExtension).TrimAndPadRight(4, ' '));
            wage_file_record.Append(" ".PadLeft(5));
            wage_file_record.Append(SubmitterForeignStateProvince.TrimAndPadRight(23, ' '));
            wage_file_record.Append(SubmitterForeignPostalCode.TrimAndPadRight(15, ' '));
            wage_file_record.Append(SubmitterCountryCode.TrimAndPadRight(2, ' '));
            wage_file_record.Append(ContactName.TrimAndPadRight(27, ' '));
            wage_file_record.Append(ContactPhoneNumber.ToString().TrimAndPadRight(15, ' '));
            wage_file_record.Append(ContactPhoneExtension.ToString().TrimAndPadRight(5, ' '));
            wage_file_record.Append(" ".PadLeft(3));
            wage_file_record.Append(ContactEmailInternet.TrimAndPadRight(40, ' '));
            wage_file_record.Append(" ".PadLeft(3));
            wage_file_record.Append(ContactFax.ToString().TrimAndPadRight(10, ' '));
            wage_file_record.Append(" ".PadLeft(1));
            // The one-wide field gets the single letter of the member name.
            wage_file_record.Append(PreparerCode.ToString().TrimAndPadRight(1, ' '));
            // Twelve blanks close the record.
            wage_file_record.Append(" ".PadLeft(12));
            wage_file_record.AppendLine();
            return wage_file_record.ToString();
        }
    }
}
