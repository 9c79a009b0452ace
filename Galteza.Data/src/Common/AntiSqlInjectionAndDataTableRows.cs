// Members the main program (WelraBex) calls: a guard for values written into SQL text, and a
// DataTable's rows as a collection the screens can bind to.
using System.Data;
using Galteza.Data.Extensions;

namespace WahooORM
{
    /// <summary>
    /// Guards a value that is written into SQL text as a string literal.
    /// </summary>
    public static class AntiSqlInjection
    {
        private static readonly string[] Forbidden = ["--", ";", "/*", "*/", "xp_"];

        /// <summary>
        /// Returns the value unchanged when it holds none of the sequences that could end the
        /// literal's statement or start a comment or an extended procedure; otherwise throws.
        /// Quotes are the caller's to double.
        /// </summary>
        public static string ValidateSqlValue(string? value)
        {
            value ??= string.Empty;
            foreach (var token in Forbidden)
            {
                if (value.Contains(token, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException($"The value contains \"{token}\", which is not allowed in SQL text.", nameof(value));
                }
            }

            return value;
        }
    }
}

namespace Galteza.Data.Common
{
    public static class DataTableCollectionExtensions
    {
        /// <summary>
        /// The table's rows as records of T (columns matched to properties by name), in a
        /// collection the screens can bind to.
        /// </summary>
        public static WahooORM.SynchronizedObservableCollection<T> CreateSynchronizedObservableCollectionFromTable<T>(this DataTable table) where T : new()
            => new(Galteza.Data.Extensions.CollectionExtensions.EnumerateRows<T>(table));
    }
}
