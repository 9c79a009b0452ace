/*
 * Orders strings and payroll records by employee number, comparing numbers of different lengths as
 * if the shorter were left-padded with zeros.
 */
using System.Collections.Generic;
using Galteza.Data.Tables;
using WelraBex.Modules.Payroll;

namespace WelraBex.Common;

public class EmployeeNumberCompare : IComparer<object>
{
    public int Compare(object? x, object? y)
    {
        // Null sorts before any non-null value, and two nulls are equal.
        if (x == null)
            return y == null ? 0 : -1;

        if (y == null)
            return 1;

        string a = GetEmpNbr(x);
        string b = GetEmpNbr(y);

        // Padding makes "7" and "12" compare as "07" and "12", so numeric strings sort by value;
        // unrecognized objects give an empty string, which pads to all zeros.
        if (a.Length < b.Length)
            a = a.PadLeft(b.Length, '0');
        else if (b.Length < a.Length)
            b = b.PadLeft(a.Length, '0');

        return String.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    private static string GetEmpNbr(object o) => o switch
    {
        string s => s,
        PrFile f => f.EmpNbr,
        TimeCard c => c.EmpNbr,
        EmployeeTimeCardList l => l.EmpNbr ?? string.Empty,
        PRW2 w2 => w2.EmpNbr,
        _ => string.Empty,
    };
}
