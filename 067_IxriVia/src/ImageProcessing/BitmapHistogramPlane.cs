namespace IxriVia.ImageProcessing
{
    public partial class BitmapHistogram
    {
        /// <summary>
        /// Counts each pixel in the bin of its value, the range 0..1 spread over the bins; values
        /// outside it fall into the first or last bin.
        /// </summary>
        public void Add(BitmapPlane plane)
        {
            int last = NBins - 1;
            foreach (float value in plane.Elements)
            {
                int bin = (int)(value * NBins);
                Bins[bin < 0 ? 0 : (bin > last ? last : bin)]++;
            }
        }
    }
}
