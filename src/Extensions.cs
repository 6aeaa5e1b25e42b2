/*
 * Returns the item whose selected key is greatest by the key type's default comparer, and throws
 * on empty input. Only a strictly greater key replaces the current item, so keys 3, 5, 5 return
 * the first 5. The sequence is enumerated several times, through Any, First and Skip.
 */
using System.Collections.Generic;
using System.Linq;

internal static class Extensions
{
    public static T WhereMax<T, U>(this IEnumerable<T> items,
                                   System.Func<T, U> selector)
    {
        if (!items.Any())
        {
            throw new System.InvalidOperationException("Empty input sequence");
        }

        var comparer = Comparer<U>.Default;
        T maxItem = items.First();
        U maxValue = selector(maxItem);

        foreach (T item in items.Skip(1))
        {
            // Get the value of the item and compare it to the current max.
            U value = selector(item);
            if (comparer.Compare(value, maxValue) > 0)
            {
                maxValue = value;
                maxItem = item;
            }
        }

        return maxItem;
    }

}
