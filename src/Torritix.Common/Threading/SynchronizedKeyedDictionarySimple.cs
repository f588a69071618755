using System.Collections.Generic;

namespace Torritix.Common.Threading
{
    /// <summary>
    /// A synchronized list of values, each with its key: stored as pairs of value and key.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys.</typeparam>
    /// <typeparam name="TValue">The type of the values.</typeparam>
    public class SynchronizedKeyedDictionarySimple<TKey, TValue> : SynchronizedCollection<KeyValuePair<TValue, TKey>>
    {
    }
}
