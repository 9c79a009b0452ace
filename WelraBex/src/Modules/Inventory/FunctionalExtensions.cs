using System.Collections;

namespace WelraBex.Modules.Inventory;

/// <summary>
/// Turns an untyped selection (a grid's SelectedItems) into a typed list.
/// </summary>
public static class FunctionalExtensions
{
    public static List<T> ToList<T>(IEnumerable? source) => source?.Cast<T>().ToList() ?? [];
}
