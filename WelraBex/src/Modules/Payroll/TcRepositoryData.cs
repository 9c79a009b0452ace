namespace WelraBex.Modules.Payroll
{
    using System;
    using Galteza.Data.Common;
    using Galteza.Data.Tables;
    using WahooORM;

    /// <summary>
    /// Class holds all data for viewing the Tax Cabinet in the repository
    /// </summary>
    public class TcRepositoryData : IDisposable
    {
        /// <summary>
        /// Gets or sets the template table
        /// </summary>
        public WahooTable<TCTemplates> ViewTemplateTable { get; set; }

        /// <summary>
        /// Gets or sets the inventory table
        /// </summary>
        public WahooTable<Inventor> ViewInventoryTable { get; set; }

        /// <summary>
        /// Gets or sets the equipment table
        /// </summary>
        public WahooTable<Equipmen> ViewEquipmentTable { get; set; }

        /// <summary>
        /// Gets or sets the PR Types Table
        /// </summary>
        public WahooTable<PRTypes> ViewPRTypesTable { get; set; }

        /// <summary>
        /// Gets or sets the job types table
        /// </summary>
        public WahooTable<JobTypes> ViewJobTypesTable { get; set; }

        /// <summary>
        /// Gets or sets the employee table (must be PrFile from the earnings)
        /// </summary>
        public WahooTable<PrFile> EmployeeTable { get; set; }

        /// <summary>
        /// Disposes the repository data correctly
        /// </summary>
        public void Dispose()
        {
            // Each table is disposed and then set to null, so calling Dispose twice does nothing
            // more and later access finds null instead of a disposed table.
            this.ViewTemplateTable?.Dispose();
            this.ViewTemplateTable = null;

            this.ViewInventoryTable?.Dispose();
            this.ViewInventoryTable = null;

            this.ViewEquipmentTable?.Dispose();
            this.ViewEquipmentTable = null;

            this.ViewPRTypesTable?.Dispose();
            this.ViewPRTypesTable = null;

            this.ViewJobTypesTable?.Dispose();
            this.ViewJobTypesTable = null;

            this.EmployeeTable?.Dispose();
            this.EmployeeTable = null;

            // Calling SuppressFinalize is harmless here even though the class has no finalizer,
            // and it would cover any subclass that adds one.
            GC.SuppressFinalize(this);
        }
    }
}
