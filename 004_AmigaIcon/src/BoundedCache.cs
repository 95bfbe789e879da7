/*
 * Key-value store that caps its size by insertion order. When maxCount is positive, the
 * first-inserted key is evicted once more than maxCount keys are held; with maxCount zero or less
 * it never evicts.
 */
using System.Collections.Generic;
using System.Linq;


internal sealed class BoundedCache<T0, T1>
{
    private int maxCount;
    private Dictionary<T0, T1> entries;
    /// <summary>
    /// Keys in first-insert order. The queue is only created when maxCount is positive.
    /// </summary>
    private Queue<T0> order;

    public BoundedCache(int capacity, int maxCount)
    {
        this.maxCount = maxCount;
        this.entries = new Dictionary<T0, T1>(capacity);
        if (maxCount > 0)
        {
            this.order = new Queue<T0>(capacity);
        }
    }

    internal void Put(T0 key, T1 value)
    {
        Insert(key, value);
    }

    private void Insert(T0 key, T1 value)
    {
        // Overwriting an existing key keeps its original place in the queue. Example with maxCount
        // 2: inserting a, b and c queues three keys, so a is dequeued and removed.
        if (!this.entries.ContainsKey(key) && this.maxCount > 0)
        {
            this.order.Enqueue(key);
            if (this.order.Count > this.maxCount)
            {
                this.entries.Remove(this.order.Dequeue());
            }
        }
        this.entries[key] = value;
    }

    /// <summary>
    /// A missing key gives default(T1), which is null for reference types.
    /// </summary>
    internal T1 Get(T0 key)
    {
        T1 result;
        if (this.entries.TryGetValue(key, out result))
        {
            return result;
        }
        return default(T1);
    }

    internal void Store(T0 key, T1 value)
    {
        Insert(key, value);
    }

    /// <summary>
    /// Returns a new list copied from the current values.
    /// </summary>
    internal List<T1> GetValues()
    {
        return this.entries.Values.ToList();
    }
}
