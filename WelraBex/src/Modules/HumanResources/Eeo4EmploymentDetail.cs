/*
 * Holds EEO-4 report numbers: one bracket row of integer counts across columns A–O plus a salary,
 * grouped into sections by job category.
 */
using Galteza.Data.Enums;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public class Eeo4EmploymentDetail
    {
        /// <summary>
        /// Identifies the bracket row. The fifteen lettered columns hold integer counts, and
        /// nothing here checks their totals.
        /// </summary>
        public int RowNumber { get; set; }
        public int ColumnA { get; set; }
        public int ColumnB { get; set; }
        public int ColumnC { get; set; }
        public int ColumnD { get; set; }
        public int ColumnE { get; set; }
        public int ColumnF { get; set; }
        public int ColumnG { get; set; }
        public int ColumnH { get; set; }
        public int ColumnI { get; set; }
        public int ColumnJ { get; set; }
        public int ColumnK { get; set; }
        public int ColumnL { get; set; }
        public int ColumnM { get; set; }
        public int ColumnN { get; set; }
        public int ColumnO { get; set; }
        public decimal AnnualSalary { get; set; }
        public EeoJobCategoryEnum EeoJobCategory { get; set; }
    }

    /// <summary>
    /// Every detail row in a section is expected to share the section's EeoJobCategory, but nothing
    /// here enforces it.
    /// </summary>
    public class EeoJobTypeReportingSection
    {
        public EeoJobCategoryEnum EeoJobCategory { get; set; }

        public SynchronizedObservableCollection<Eeo4EmploymentDetail> EmploymentDetailBrackets { get; set; } = [];
    }
}
