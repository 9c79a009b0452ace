namespace Galteza.Data.Tables
{
    /// <summary>
    /// The W-2 calculation's tests on a deduction type: each names the withholding type (by
    /// CalcType) whose presence keeps a wage box or state/local entry, as the W-2 employee
    /// calculation tests CalcType 1, 2, 18, 3 and 4. Only the state and local types need a W-2 tax
    /// ID, which their entries are grouped and printed by.
    /// </summary>
    public partial class DedTypes
    {
        private bool HasW2TaxId => !string.IsNullOrEmpty(W2TaxID);

        /// <summary>Federal withholding type (CalcType 1): keeps box 1 wages.</summary>
        public bool ItemDefExclude => CalcType == CalcTypes.ctFederalTax;

        /// <summary>Social security (FICA) type (CalcType 2): keeps box 3 wages.</summary>
        public bool ItemDef401KHealth => CalcType == 2;

        /// <summary>Medicare type (CalcType 18): keeps box 5 wages.</summary>
        public bool ItemDef401KTaxor22 => CalcType == 18;

        /// <summary>State withholding type (CalcType 3).</summary>
        public bool TaxState => HasW2TaxId && CalcType == CalcTypes.ctStateTax;

        /// <summary>Local withholding type (CalcType 4).</summary>
        public bool TaxLocal => HasW2TaxId && CalcType == CalcTypes.ctLocalTax;
    }
}
