/*
 * Converts between StateOrProvince values and text. Parse first tries the enum member name
 * ignoring case, then falls back to matching the Name of each member's DisplayAttribute, and
 * DisplayName converts the other way. When neither match succeeds, Parse returns
 * default(StateOrProvince) rather than throwing.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Galteza.Data.Calculators.Tax
{
    public static class States
    {
        public static IEnumerable<StateOrProvince> Values()
        {
            foreach (var value in System.Enum.GetValues(typeof(StateOrProvince)))
                yield return (StateOrProvince) value;
        }

        public static StateOrProvince Parse(string value)
        {
            StateOrProvince parsedValue;
            if (!System.Enum.TryParse<StateOrProvince>(value, true, out parsedValue))
                parsedValue = GetStateByName(value);
            return parsedValue;
        }

        /// <summary>
        /// SingleOrDefault throws if two members share a display name ignoring case, and it returns
        /// the enum's default when none matches.
        /// </summary>
        public static StateOrProvince GetStateByName(string name)
        {
            return Values()
                .Where(state => string.Equals(state.Display(state1 => state1.Name), name, System.StringComparison.CurrentCultureIgnoreCase))
                .SingleOrDefault();
        }

        public static string DisplayName(this StateOrProvince state)
        {
            return state.Display(s => s.Name);
        }

        /// <summary>
        /// Finds the enum field by name through reflection. When the member has no DisplayAttribute
        /// it returns ToString(), so undecorated members display as their code.
        /// </summary>
        private static string Display(this System.Enum val, System.Func<DisplayAttribute, string> selector)
        {
            var memInfo = val.GetType().GetTypeInfo().GetField(val.ToString());
            var attr = memInfo.GetCustomAttributes().OfType<DisplayAttribute>().FirstOrDefault();
            return attr == null ? val.ToString() : selector(attr);
        }
    }
}
