/*
 * Wraps a List<T> so that the indexer and RemoveAt accept any integer, reduced modulo Count. Add,
 * Clear and enumeration pass straight through, in stored order.
 */
using System.Collections;
using System.Collections.Generic;

namespace TELSABEX
{
    /// <summary>
    /// A list whose indices wrap around its ends: -1 is the last item and Count the first.
    /// </summary>
    internal class WrapAroundList<T> : IEnumerable<T>
    {
        private readonly List<T> m_items;

        public WrapAroundList()
        {
            m_items = new List<T>();
        }

        public WrapAroundList(int capacity)
        {
            m_items = new List<T>(capacity);
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public T this[int index]
        {
            get { return m_items[Wrap(index)]; }
            set { m_items[Wrap(index)] = value; }
        }

        public void Add(T item)
        {
            m_items.Add(item);
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public void RemoveAt(int index)
        {
            // The index is wrapped against Count before the item is removed.
            m_items.RemoveAt(Wrap(index));
        }

        private int Wrap(int index)
        {
            // C#'s % keeps the sign of the dividend: with Count 5, 7 gives 2, while -1 gives -1,
            // and the line below turns that into 4. With Count 0, the % throws
            // DivideByZeroException.
            int wrapped = index % m_items.Count;
            return wrapped < 0 ? wrapped + m_items.Count : wrapped;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
