using System.Collections.Generic;

public static class CollectionExtensions
{
    public static T RandomElement<T>(this IEnumerable<T> items)
    {
        var list = items as IList<T> ?? (items == null ? null : new List<T>(items));
        if (list == null || list.Count == 0) return default(T);
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    // A shuffled copy
    public static T[] Randomized<T>(this IList<T> items)
    {
        var result = new T[items == null ? 0 : items.Count];
        if (items != null) items.CopyTo(result, 0);
        for (int i = result.Length - 1; i > 0; --i)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            var item = result[i];
            result[i] = result[j];
            result[j] = item;
        }
        return result;
    }

    public static bool IsEmpty<T>(this ICollection<T> items)
    {
        return items == null || items.Count == 0;
    }
}
