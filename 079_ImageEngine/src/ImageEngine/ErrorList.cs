/*
 * Keeps up to ten candidate errors in ascending order of Sum, each paired with an index, so the
 * best matches stay at the front. Accumulate inserts a new entry before the first entry with a
 * larger Sum and then drops the last entry if the list grew past ten. An error no smaller than
 * every entry is appended only while there is room.
 */
using System;
using System.Collections.Generic;

namespace ImageEngine
{
    class ErrorNode
    {
        public ColorRGBI error;
        public int index;

        public ErrorNode(ColorRGBI error, int idx)
        {
            this.error = error;
            this.index = idx;
        }
    }

    class ErrorList : List<ErrorNode>
    {
        readonly int MaxLength = 10;

        public void Accumulate(ColorRGBI error, int idx)
        {
            if (this.Count == 0)
            {
                this.Add(new ErrorNode(error, idx));
            }
            else
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // The comparison is strict, so a new error with the same Sum as an existing
                    // entry goes after that entry.
                    if (this[i].error.Sum > error.Sum)
                    {
                        base.Insert(i, new ErrorNode(error, idx));
                        Trim();
                        return;
                    }
                }
                if (this.Count < MaxLength)
                    this.Add(new ErrorNode(error, idx));
            }
        }

        private void Trim()
        {
            if (this.Count > MaxLength)
                this.Remove(this[Count - 1]);
        }
    }

}
