/*
 * Two-level dictionary: the outer key selects an inner dictionary keyed by the second key, and the
 * indexer creates an empty inner dictionary the first time an outer key is read.
 */
using System.Collections.Generic;

// Key를 두개 쓰는 Dictionary
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (ContainsKey(key) == false)
            {
                base.Add(key, new Dictionary<T2, T3>());
            }

            Dictionary<T2, T3> value = null;
            base.TryGetValue(key, out value);

            return value;
        }
    }

    /// <summary>
    /// False when key1 is absent, and unlike the indexer it never creates an inner dictionary.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> value = null;
        base.TryGetValue(key1, out value);

        if (value == null)
        {
            return false;
        }

        return value.ContainsKey(key2);
    }
}
