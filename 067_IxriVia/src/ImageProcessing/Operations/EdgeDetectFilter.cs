/*
 * Produces edge responses for a plane and combines separate horizontal and vertical edge planes
 * into a gradient magnitude. ApplyToPlane runs the horizontal and vertical passes concurrently
 * into two planes, adds them and scales the sum; CreateEdgeMap instead takes the square root of
 * the summed squares per pixel, row by row in parallel.
 */
using System;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using IxriVia.ImageProcessing;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class EdgeDetectFilter : BitmapOperation
    {
        public float FilterSize = 1f;
        public float Scale = 1f;

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            // A FilterSize of zero fills the destination with zeros without running either pass.
            if (FilterSize == 0)
            {
                dstPlane.Fill(0f);
                return;
            }
            BitmapPlane vertPlane = new BitmapPlane();

            // The two passes write to different planes, so they can run at the same time;
            // vertPlane starts as an empty plane.
            Parallel.Invoke(() => ApplyHorizontal(srcPlane, dstPlane), () => ApplyVertical(srcPlane, vertPlane));
            dstPlane.Add(vertPlane);
            dstPlane.Mult(Scale);
        }

        public void Apply(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            ApplyToPlane(srcPlane, dstPlane);
        }

        public static void CreateEdgeMap(BitmapPlane horzEdges, BitmapPlane vertEdges, BitmapPlane dest)
        {
            // When dest is vertEdges the roles are swapped, which changes nothing because the
            // formula is symmetric; otherwise dest starts as a copy of horzEdges. Both inputs need
            // the size of dest. Example: 3 and 4 give 5.
            if (dest == vertEdges)
                vertEdges = horzEdges;
            else if (dest != horzEdges)
                dest.Assign(horzEdges);

            Parallel.For(0, dest.Height, (y) =>
            {
                unsafe
                {
                    fixed (float* destPtr = &dest.Elements[y, 0], vertPtr = &vertEdges.Elements[y, 0])
                    {
                        for (int x = 0; x < dest.Width; x++)
                        {
                            destPtr[x] = (float)Math.Sqrt(destPtr[x] * destPtr[x] + vertPtr[x] * vertPtr[x]);
                        }
                    }
                }
            });
        }

        public static BitmapPlane CreateEdgeMap(BitmapPlane horzEdges, BitmapPlane vertEdges)
        {
            BitmapPlane result = new BitmapPlane();
            CreateEdgeMap(horzEdges, vertEdges, result);
            return result;
        }
    }
}
