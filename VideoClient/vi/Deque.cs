/*
 * Holds count items in a ring buffer starting at head, with each index taken modulo the buffer
 * length. PushBack writes just past the last item, and PopFront reads at head and then advances
 * it. A full buffer is doubled and its items are copied in order to index 0.
 */
using System;
using System.Collections.Generic;

namespace vi
{
    /// <summary>
    /// A double-ended queue over a growing ring buffer.
    /// </summary>
    public class Deque<T>
    {
        private T[] items = new T[16];
        private int head;
        private int count;

        public int Count { get { return count; } }

        public void PushBack(T item)
        {
            if (count == items.Length)
                grow();
            // Example: with length 16, head 14 and count 5, the item goes to slot (14+5)%16 = 3.
            items[(head + count) % items.Length] = item;
            count++;
        }

        public T PeekFront()
        {
            if (count == 0)
                throw new InvalidOperationException("Deque is empty");
            return items[head];
        }

        public T PeekBack()
        {
            if (count == 0)
                throw new InvalidOperationException("Deque is empty");
            return items[(head + count - 1) % items.Length];
        }

        public T PopFront()
        {
            T item = PeekFront();
            // Clearing the slot drops its reference, so the popped item can be collected.
            items[head] = default(T);
            head = (head + 1) % items.Length;
            count--;
            return item;
        }

        public void Clear()
        {
            Array.Clear(items, 0, items.Length);
            head = 0;
            count = 0;
        }

        private void grow()
        {
            var bigger = new T[items.Length * 2];
            for (int i = 0; i < count; i++)
                bigger[i] = items[(head + i) % items.Length];
            items = bigger;
            head = 0;
        }
    }
}
