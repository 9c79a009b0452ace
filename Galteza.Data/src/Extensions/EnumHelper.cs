/*
 * Reflection helpers that turn enum values into display text or into an int-to-name dictionary.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Galteza.Data.Extensions;

public static class EnumHelper
{
    /// <summary>
    /// Returns the first DescriptionAttribute text on the member, otherwise the member name. A
    /// combined flags value formats as "A, B", matches no field, and so comes back as that text.
    /// </summary>
    public static string GetEnumDescription<T>(this T enumValue) where T : struct, IConvertible
    {
	if (!typeof(T).IsEnum)
	    return string.Empty;

	var enumString = enumValue.ToString();
	if (enumString == null) return string.Empty;
	
	var fieldInfo = enumValue.GetType().GetField(enumString);
	if (fieldInfo == null)
	    return enumString;
		
	var attribs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
	if (attribs.Length > 0)
	{
	    enumString = ((DescriptionAttribute)attribs[0]).Description;
	}
	return enumString;
    }

    /// <summary>
    /// Each value is cast to int, which throws for enums whose underlying type is not int.
    /// </summary>
    public static Dictionary<int, string> ToDictionary(this Enum enumValue) =>
	Enum.GetValues(enumValue.GetType()).Cast<Enum>().ToDictionary(t => (int)(object)t, t => t.ToString());
}
