/*
 * Keeps integer counts in a fixed number of bins, sized when constructed. Zero clears the counts,
 * Add accumulates a bitmap one plane at a time, and IndexOfMax reports the fullest bin.
 */
namespace IxriVia.ImageProcessing
{
    public partial class BitmapHistogram
    {
        public int[] Bins;

        public int NBins
        {
            get { return Bins.Length; }
        }

        public BitmapHistogram(int nBins)
        {
            Bins = new int[nBins];
        }

        public void Zero()
        {
            int n = NBins;
            for (int i = 0; i < n; i++) Bins[i] = 0;
        }

        public void Add(PlanarBitmap bitmap)
        {
            for (int i = 0; i < bitmap.PlaneCount; i++)
            {
                Add(bitmap.Planes[i]);
            }
        }

        /// <summary>
        /// The strict comparison keeps the first of tied bins, so {3,7,7} gives 1. Because max
        /// starts at 0, an all-zero histogram returns 0.
        /// </summary>
        public int IndexOfMax()
        {
            int indexMax = 0;
            int max = 0;
            int n = NBins;
            for (int i = 0; i < n; i++)
            {
                if (Bins[i] > max)
                {
                    max = Bins[i];
                    indexMax = i;
                }
            }
            return indexMax;
        }
    }
}
