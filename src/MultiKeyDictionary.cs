/*
 * Two-level dictionary: the indexer adds a missing inner dictionary on read, while the two-key
 * ContainsKey checks both keys without adding anything.
 */
using System.Collections.Generic;
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
  new public Dictionary<T2, T3> this[T1 key]
  {
    get {
      if (!ContainsKey(key))
        Add(key, new Dictionary<T2, T3>());

      Dictionary<T2, T3> result;
      TryGetValue(key, out result);
      return result;
    }
  }

  public bool ContainsKey(T1 key1, T2 key2)
  {
    Dictionary<T2, T3> result;

    TryGetValue(key1, out result);

    if (result == null)
      return false;

    return result.ContainsKey(key2);
  }
}
