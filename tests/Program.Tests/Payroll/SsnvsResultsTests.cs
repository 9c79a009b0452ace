using Galteza.Data.Tables;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

/// <summary>
/// Reading back an SSNVS results file (SSNVSViewModel.ReadSSNVSResults → SSNVSResults.FromString): each
/// returned 130-character line carries the id the screen wrote at 83-96 and SSA's code right after it.
/// </summary>
public class SsnvsResultsTests
{
	// A line as the verification file writes it (blank 30, id 14, blank 26), with SSA's code at 97.
	private static string Returned(string id, char code) =>
		"123456789TPV214" + "DOE".PadRight(13) + "JANE".PadRight(10) + "".PadRight(7) + "01021980" + "".PadRight(30) + id.PadLeft(14) + code + "".PadRight(25) + "OEVS000";

	[Fact]
	public void The_code_after_the_id_gives_the_result_for_the_employee_or_dependent_it_names()
	{
		var employee = new SSNVSResults();
		employee.FromString(Returned("42:E", '3'), new PrFile { EmpNbr = "42", FirstName = "Jane", LastName = "Doe", SSN = "123-45-6789" }, null);
		Assert.Equal(("Emp", "42", "Jane", "3", true), (employee.Dependent, employee.EmpNbr, employee.FirstName, employee.Code, employee.HasError));
		Assert.Equal(" Name matches; DOB does not match", employee.ResultText);

		var dependent = new SSNVSResults();
		dependent.FromString(Returned("5:D", ' '), null, new Depend { EmpNbr = "42", FirstName = "Tim", LastName = "Doe", DOB = new DateTime(2010, 5, 1) });
		Assert.Equal(("Dep", "Tim", new DateTime(2010, 5, 1), false, "SSN and DOB Verified"),
			(dependent.Dependent, dependent.FirstName, dependent.DateOfBirth, dependent.HasError, dependent.ResultText));
	}
}
