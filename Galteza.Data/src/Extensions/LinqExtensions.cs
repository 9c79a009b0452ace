using System.Collections;

namespace Galteza.Data.Extensions;
    
public static class LinqExtensions
{
    /// <summary>
    /// Returns all of the given sequence plus all sub-sequences defined by the given recursive selection
    /// function.
    /// </summary>
    /// <seealso cref="https://stackoverflow.com/questions/21397260/c-sharp-version-of-recursivetolist" />
    public static IEnumerable<T> All<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>?> getChildren)
    {
	ArgumentNullException.ThrowIfNull(source);
	// With no child selector, the source is returned unchanged and no traversal happens.
	return getChildren is not null ? All() : source;

	IEnumerable<T> All()
	{
	    var stack = new Stack<IEnumerator<T>>();

	    try
	    {
		stack.Push(source.GetEnumerator());

		while (stack.Count != 0)
		{
		    var children = stack.Peek();
		    if (children.MoveNext())
		    {
			var current = children.Current;
			// Children are fetched only after the caller resumes, so stopping enumeration early
			// never calls getChildren for the last item.
			yield return current;
			var enumerable = getChildren(current);
			if (enumerable != null)
			    stack.Push(enumerable.GetEnumerator());
		    }
		    else
		    {
			children.Dispose();
			stack.Pop();
		    }
		}
	    }
	    finally
	    {
		// Runs when enumeration is abandoned early, disposing every enumerator still open.
		while (stack.Count != 0)
		    stack.Pop().Dispose();
	    }
	}
    }

    /// <seealso cref="https://stackoverflow.com/questions/12341272/c-sharp-linq-extract-list-of-properties-from-an-object-tree" />
    public static IEnumerable<TSource> FlattenHierarchy<TSource>(this IEnumerable<TSource> source,
	Func<TSource, bool> selectorFunction, Func<TSource, IEnumerable<TSource>> getChildrenFunction)
    {
	// Add what we have to the stack
	var flattenedList = source as IList<TSource> ?? source.ToList();

	// Go through the input enumerable looking for children,
	// and add those if we have them
	var selectedTreeNodes = flattenedList.Where(selectorFunction);
	// Selected nodes at this level come first, then each element's flattened children in order,
	// whether or not the element itself matched.
	return flattenedList.Aggregate(selectedTreeNodes,
	    (current, element) => current.Concat(getChildrenFunction(element)
		.FlattenHierarchy(selectorFunction, getChildrenFunction)));
    }
}
