namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Holds doubles between a bottom and a top index, so values can be taken from either end;
    /// Peek, Pop and PopBottom return 0 on an empty stack rather than throwing.
    /// </summary>
    internal class OperandStack
    {
        private bool flag;
        private double[] items;
        /// <summary>
        /// Index of the newest value, or -1 when empty; Count is top - bottom + 1.
        /// </summary>
        private int top;
        /// <summary>
        /// Index of the oldest live value, advanced by PopBottom.
        /// </summary>
        private int bottom;

        internal OperandStack() : this(128)
        {
        }

        internal OperandStack(int capacity) : this(capacity, false)
        {
        }

        internal OperandStack(int capacity, bool flag)
        {
            this.items = new double[capacity];
            top = -1;
            bottom = 0;
            this.flag = flag;
        }

        internal int Count
        {
            get { return top - bottom + 1; }
        }

        internal void Push(double value)
        {
            if (top + 1 >= items.Length)
            {
                // Each growth adds 128 slots and copies the whole array, including slots below
                // bottom.
                double[] arr = new double[items.Length + 128];
                System.Array.Copy(items, 0, arr, 0, items.Length);
                items = arr;
            }
            top++;
            items[top] = value;
        }

        internal double Peek()
        {
            if (Count == 0)
            {
                return 0;
            }
            return items[top];
        }

        internal double Pop()
        {
            if (Count == 0)
            {
                return 0;
            }
            double result = items[top];
            top--;
            // Resetting once empty lets Push reuse the slots that PopBottom has passed.
            if (Count == 0)
            {
                Clear();
            }
            return result;
        }

        /// <summary>
        /// Removes the oldest value, so operands can be consumed in the order they were pushed.
        /// </summary>
        internal double PopBottom()
        {
            if (Count == 0)
            {
                return 0;
            }
            double result = items[bottom];
            bottom++;
            if (Count == 0)
            {
                Clear();
            }
            return result;
        }

        internal void Clear()
        {
            top = -1;
            bottom = 0;
        }

        internal double this[int index]
        {
            // Index 0 is the oldest remaining value, not the top.
            get { return items[index + bottom]; }
        }

        /// <summary>
        /// Rotates the top count values by shift positions; a positive shift moves values toward
        /// the top and wraps the topmost ones to the bottom of the group.
        /// </summary>
        internal void Roll(int count, int shift)
        {
            // A count outside 1..Count, or a shift of zero or a multiple of count, leaves the
            // stack unchanged.
            if (count <= 0 || count > Count || shift == 0 || shift % count == 0)
            {
                return;
            }
            // The C# remainder keeps the sign of shift, so 7 with count 3 becomes 1 and -4 becomes
            // -1.
            shift %= count;
            double[] reversed = new double[count];
            if (shift > 0)
            {
                // Value i lands at (i + shift) mod count: with a b c on top, count 3 and shift 1
                // give c a b.
                int pos = shift;
                for (int i = 0; i < count; i++)
                {
                    reversed[pos] = this.items[top - count + 1 + i];
                    pos++;
                    if (pos >= reversed.Length)
                    {
                        pos = 0;
                    }
                }
            }
            else
            {
                // Walks down from the topmost value; a b c with count 3 and shift -1 gives b c a.
                int pos = reversed.Length + shift - 1;
                for (int i = count - 1; i >= 0; i--)
                {
                    reversed[pos] = this.items[top - (count - 1 - i)];
                    pos--;
                    if (pos < 0)
                    {
                        pos = reversed.Length - 1;
                    }
                }
            }
            // Writes the rotated group back over the same top count slots.
            System.Array.Copy(reversed, 0, this.items, top - reversed.Length + 1, reversed.Length);
        }
    }
}
