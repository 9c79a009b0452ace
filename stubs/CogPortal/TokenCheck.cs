// Stand-in for the Cog portal's token check: a token is accepted when it is well formed, that is when it
// unscrambles (the inverse of PortalSqlCalls.MakeTokenCode's character order) to hex digits whose checksum matches.
namespace CogPortal;

internal static class TokenCheck
{
    // position in the token -> index into the 24-character hex string (s), or -1..-4 for checksum digits 3,1,2,0
    private static readonly int[] Order =
        [-4, -2, 15, 1, 16, 14, 3, 17, 12, 5, 11, 18, 9, 8, 7, 19, 10, 6, 4, 20, 23, 13, 2, 21, 0, 22, -3, -1];

    public static bool IsWellFormed(string token)
    {
        if (token is null || token.Length != Order.Length)
        {
            return false;
        }

        var s = new char[24];
        var checksum = new char[4];
        for (var i = 0; i < token.Length; i++)
        {
            var c = char.ToUpperInvariant(token[i]);
            if (c is >= 'G' and <= 'Z')
            {
                c = '0';
            }
            else if (!Uri.IsHexDigit(c))
            {
                return false;
            }

            var at = Order[i];
            if (at >= 0)
            {
                s[at] = c;
            }
            else
            {
                // -4 -> checksum[3], -2 -> [1], -3 -> [2], -1 -> [0]
                checksum[-at - 1] = c;
            }
        }

        short sum = 0;
        foreach (var c in s)
        {
            sum += (short)c;
        }

        return string.Equals(sum.ToString("X").PadLeft(4, '0'), new string(checksum), StringComparison.Ordinal);
    }

    /// <summary>The user index the token carries (low 16 bits of its last 8 hex digits).</summary>
    public static int UserIndex(string token)
    {
        var s = new char[24];
        for (var i = 0; i < token.Length; i++)
        {
            var c = char.ToUpperInvariant(token[i]);
            if (c is >= 'G' and <= 'Z')
            {
                c = '0';
            }

            if (Order[i] >= 0)
            {
                s[Order[i]] = c;
            }
        }

        return Convert.ToInt32(new string(s, 16, 8), 16) & 0xFFFF;
    }
}
