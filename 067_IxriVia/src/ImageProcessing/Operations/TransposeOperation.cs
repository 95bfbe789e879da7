/*
 * Transposes every plane of a bitmap in place, one plane per parallel task.
 */
using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    public class TransposeOperation : BitmapOperation
    {
        public static void Apply(PlanarBitmap image)
        {
            Parallel.For(0, image.PlaneCount, p =>
            {
                image[p].Transpose();
            });
        }
    }
}
