using Galteza.Data.Tables;
using System;
using System.Linq;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Describes one fuel file layout. Each (StartPos, Length) tuple is read through
    /// FuelDataRow.GetFixedField, so the same numbers mean character positions for fixed rows and
    /// field indexes for delimited rows.
    /// </summary>
    public class FuelSystem
    {
        public string Name { get; set; } = string.Empty;

        public int Id;
        public int Length;   // the length of the lines. If the lines are delimited, leave this at 0
        public string Delimiter;    // the string the fields are delimited by (currently, only 1 char is supported)
        public string IgnoreChars;  // a string of chars for which field data is deleted. Applies to fixed columns only.
        public int SkipRowCount;
        public int SkipEndRowCount;  // the count of rows from the EOF that are ignored


        public int? RecordIdStart;
        public string RecordIdValue;

        public int EffDateStart;   // fixed start value (1-based), or Delimited source array index (0-based)
        public bool EffDateIsYearDay;  // if true, format is yyDDD (yy is converted to 20 + yy
        public string EffDateFormat = string.Empty;

        public (int StartPos, int Length) EquCode;
        public bool EquCodeIsFuelSystemCode;

        /// <summary>
        /// Nullable tuples mark optional columns; a null here means the layout has no such column.
        /// </summary>
        public (int StartPos, int Length)? Site;

        public (int StartPos, int Length) InvCode;
        public int InvCodeType;   // if 0, inv codes are used as specified: 1, convert to Acid, 2, convert to diesel.
        public string SpecificInvCode;

        public (int StartPos, int Length) Qty;
        public int? QtyDecimals;
        public bool QtyShouldRound;


        public (int StartPos, int Length)? Mileage;
        public (int StartPos, int Length)? Hours;

        public (int StartPos, int Length)? Price;
        public bool PriceShouldRound;

        public (int StartPos, int Length)? Driver;
        public (int StartPos, int Length)? Merchant;

        public (int StartPos, int Length)? Amount;
        public bool TotalsToIca;

        public string IcaAcct1;
        public string IcaAcct2;
        public string IcaAcct3;
        public string IcaAcct4;
        public string IcaAcct5;
        public string IcaAcct6;
        public string IcaAcct7;
        public string IcaAcct8;
        public GLAccts IcaAcct;
    }   //==== End of FuelSystem class ========================


    public class FuelDataRow
    {
        /// <summary>
        /// Read-only 1-based row number from the input source. 
        /// </summary>
        public int RowNumber => _rowNumber;

        /// <summary>
        /// The fields are from the delimited data file. Not used if the reader is reading a fixed field length frmat.
        /// </summary>
        string[] _fields;

        /// <summary>
        /// RawText is used to get fixed length fields. Not used for delimited data input.
        /// </summary>
        private string _rawText;

        public string RawText => _rawText;
        /// <summary>
        /// Counts fields for delimited rows and characters for fixed-length rows, so callers must
        /// know which form the row holds before comparing it to a position.
        /// </summary>
        public int Length => _fields == null ? _rawText.Length : _fields.Length;

        private int _rowNumber;

        /// <summary>
        /// Pass null fields for a fixed-length row; a non-null fields array makes every lookup go
        /// by field index and ignore the raw text.
        /// </summary>
        public FuelDataRow(int rowNbr, string[] fields, string line)
        {
            _rowNumber = rowNbr;
            _fields = fields;
            _rawText = line;
        }

        /// <summary>
        /// Gets a value out of a delimited array.
        /// </summary>
        /// <param name="start">0-based</param>
        /// <param name="length">characters (not bytes)</param>
        public string GetAtPosition(int start, int length)
        {
            // For fixed rows start is 0-based and Substring throws if start plus length runs past
            // the line end. For delimited rows length is ignored and start is the field index.
            if (_fields == null)
                return _rawText.Substring(start, length);
            else
                return _fields[start];
        }

        /// <summary>
        /// The tuple goes straight through, so a fixed StartPos must already be 0-based here,
        /// unlike the 1-based EffDateStart.
        /// </summary>
        public string GetFixedField((int StartPos, int Length) field)
        {
            return GetAtPosition(field.StartPos, field.Length);
        }
    }   //==== End of class ========================



    public class FuelRead
    {
        public DateTime Date { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public string Site { get; set; }
        public decimal? Mileage { get; set; }
        public decimal? Hours { get; set; }
        public string Merchant { get; set; }
        public string Driver { get; set; }
        public Equipmen Equ { get; set; }
        public string InvCode { get; set; } = string.Empty;
        public GLAccts DfeAcct { get; set; }
        public GLAccts InvAcct { get; set; }

        /// <summary>
        /// RowNbr keeps the source row number so problems can be reported against the file line.
        /// </summary>
        public int RowNbr;
        public bool IsValidPost;
    }

    public class IcaTotal
    {
        public decimal Qty;
        public decimal Amount;
        public required GLAccts InvAcct;
    }
}
