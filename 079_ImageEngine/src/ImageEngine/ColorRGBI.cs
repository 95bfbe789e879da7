/*
 * Accumulates how pairs of colors differ, channel by channel, so that candidate images can be
 * ranked by error. Accumulate adds one pixel pair at a time. Sum and Average then read the
 * squared-difference totals, and Normalize turns the signed totals into mean offsets.
 */
using System;

namespace ImageEngine
{
    internal struct ColorRGBI
    {
        /// <summary>
        /// Totals of |a² − b²| per channel; only these feed Sum and Average.
        /// </summary>
        internal long RE;
        internal long GE;
        internal long BE;

        /// <summary>
        /// Signed totals of a − b per channel; after Normalize they hold the mean offset.
        /// </summary>
        internal long R;
        internal long G;
        internal long B;

        internal int Count;

        public ColorRGBI(int v)
        {
            this.R = this.G = this.B = this.RE = this.GE = this.BE = this.Count = v;
        }

        internal void Clear()
        {
            this.R = this.G = this.B = this.RE = this.GE = this.BE = this.Count = 0;
        }

        internal long Sum
        {
            get
            {
                return Math.Abs(RE) + Math.Abs(GE) + Math.Abs(BE);
            }
        }

        internal long Average
        {
            get
            {
                // With no samples the result is int.MaxValue, so an empty or normalized
                // accumulator ranks as the worst match.
                if (Count > 0)
                    return (Math.Abs(RE) + Math.Abs(GE) + Math.Abs(BE)) / Count;
                else
                    return int.MaxValue;
            }
        }

        internal ColorRGBI Clone()
        {
            return new ColorRGBI()
            {
                R = R,
                G = G,
                B = B,
                RE = RE,
                GE = GE,
                BE = BE,
                Count = Count
            };

        }

        internal void Accumulate(ColorBBGR c1, ColorBBGR c2)
        {
            // Example: c1.R = 10 and c2.R = 6 add |100 − 36| = 64 to RE and 4 to R.
            RE += Math.Abs(c1.R * c1.R - c2.R * c2.R);
            GE += Math.Abs(c1.G * c1.G - c2.G * c2.G);
            BE += Math.Abs(c1.B * c1.B - c2.B * c2.B);
            R += c1.R - c2.R;
            G += c1.G - c2.G;
            B += c1.B - c2.B;
            Count++;
        }

        internal void Normalize()
        {
            if (Count > 0)
            {
                R /= Count;
                G /= Count;
                B /= Count;
                // Resetting Count leaves Sum unchanged, but Average then returns int.MaxValue, and
                // a second Normalize divides nothing.
                Count = 0;
            }
        }
    }
}
