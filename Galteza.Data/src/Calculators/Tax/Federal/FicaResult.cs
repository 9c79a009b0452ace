namespace Galteza.Data.Calculators.Tax.Federal
{
    /// <summary>
    /// Employee amounts are in Medicare and SocialSecurity, employer amounts in the
    /// Employer-suffixed pair. Setters are internal, so only this assembly fills them.
    /// </summary>
    public class FicaResult
    {
        /// <summary>
        /// Gets or Sets the Federal Taxable Income Subject to Medicare.
        /// </summary>
        public decimal Medicare { get; internal set; }

        /// <summary>
        /// Gets or Sets the Federal Taxable Income Subject to Social Security.
        /// </summary>
        public decimal SocialSecurity { get; internal set; }

        /// <summary>
        /// Gets or Sets the Employer portion of Federal Taxable Income Subject to Medicare.
        /// </summary>
        public decimal MedicareEmployer { get; internal set; }

        /// <summary>
        /// Gets or Sets the Employer portion of Federal Taxable Income Subject to Social Security.
        /// </summary>
        public decimal SocialSecurityEmployer { get; internal set; }
    }
}
