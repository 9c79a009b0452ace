/*
 * One year's federal payroll figures, all read-only: income brackets per filing status, allowance
 * amounts per pay frequency, and the rates and wage bases for Social Security, Medicare and FUTA.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal
{
    // https://www.payroll-taxes.com/

    public interface ITaxTable
    {
        DateTime EffectiveDate { get; }

        int Year { get; }

        IEnumerable<TaxTableEntry> Brackets { get; }

        IEnumerable<AllowanceValue> Allowances { get; }

        /// <summary>
        /// Can be null rather than empty, as in the October 2012 table, so callers check for null
        /// before enumerating.
        /// </summary>
        IEnumerable<AllowanceValue> AlienAllowances { get; }

        decimal SocialSecurityWageBase { get; }
        
        decimal FicaEmployeePercentage { get; }
        decimal FicaEmployerPercentage { get; }

        decimal MedicarePercentage { get; }
        decimal AdditionalMedicarePercentage { get; }
        decimal AdditionalMedicareWageBase { get; }

        decimal FutaEmployerPercentage { get; }
        decimal FutaWageBase { get; }

        decimal ElectionWorkerFicaMinWages { get; }
        decimal ElectionWorkerFederalMinWages { get; }
    }
}
