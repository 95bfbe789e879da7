/*
 * Gathers several resize operations. ResizeBilinearOperation maps destination regions back to the
 * source. ResizeWarpSharpOperation computes an edge map at source size, scales it to the new size,
 * resizes, then warps the enlarged result. ResizeWienerPluginOperation enlarges through a plugin
 * operation or shrinks by repeated halving before a final resize step.
 */
using System;
using System.Linq;
using IxriVia.Mathematics.LinearAlgebra;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class ResizeBilinearOperation : AbstractResizeOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            ApplyToPlane(srcPlane, dstPlane, srcPlane.Width, srcPlane.Height);
        }
        
        /// <summary>
        /// Maps a destination region to the source with the scale (src-1)/(dst-1), so the corner
        /// pixels line up. The right and bottom edges get +1+extend, clamped to the last index.
        /// Example: source 101 wide and destination 201 wide give kx = 0.5, so destination columns
        /// 10 to 20 map to source columns 5 to 11. A destination one pixel wide maps to column 0.
        /// </summary>
        public static ROI GetSourceROI(BitmapPlane src, BitmapPlane dst, ROI dstROI, int extend=0)
        {
            float kx=0, ky=0; 
            if (dst.Width > 1) kx = (float)(src.Width-1) / (dst.Width-1);
            if (dst.Height > 1) ky = (float)(src.Height-1) / (dst.Height-1);
            return new ROI((int)(dstROI.Left*kx),Math.Min((int)(dstROI.Right*kx)+1+extend, src.Width-1),(int)(dstROI.Top*ky),Math.Min((int)(dstROI.Bottom*ky)+1+extend, src.Height-1));   
        }
    }

    partial class ResizeHalfOperation : BitmapOperation
    {
        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            Apply(srcPlane, dstPlane);
        }
    }

    public class ResizeWarpSharpOperation : ResizeBilinearOperation
    {
        class WarpSharpResizeFilter : WarpSharpFilterOperation
        {
            public void SetSource(PlanarBitmap srcBitmap, ResizeBilinearOperation resizeOp)
            {
                var vmap = this.PrepareRawEdgeMap(srcBitmap);

                BitmapPlane vmapCopy = new BitmapPlane();
                vmapCopy.TakeOver(vmap);
                // vmap's content moves into vmapCopy, so the plane object the filter caches as its
                // raw edge map receives the resized result.
                resizeOp.ApplyToPlane(vmapCopy, (BitmapPlane)vmap, vmapCopy.Width, vmapCopy.Height);
            }
        }

        public float EdgeSharpening = 0.5f;

        public override void Apply()
        {
            PlanarBitmap srcBitmap = SrcBitmap;
            if (srcBitmap == null)
                srcBitmap = DstBitmap;

            // The smaller axis ratio decides: 100x100 to 300x200 gives 2. The warp runs only when
            // enlarging.
            float scale = Math.Min(1.0f*NewWidth/srcBitmap.Width, 1.0f*NewHeight/srcBitmap.Height);
            if (scale > 1)
            {
                WarpSharpResizeFilter filter = new WarpSharpResizeFilter();
                filter.SetSource(srcBitmap, this);
                base.Apply();

                // With scale 2 and EdgeSharpening 0.5, this gives a displacement scale of 1,
                // smoothing of 4 and a maximum displacement of 1. The raw edge map is already
                // cached, so the warp uses the resized map and works in place on DstBitmap.
                filter.DisplacementScale = scale*EdgeSharpening;
                filter.EdgeMapSmoothing = scale*2;
                filter.MaxDisplacement = scale/2;
                filter.DstBitmap = DstBitmap;
                filter.Apply();
            }
            else
                base.Apply();
        }
    }

    public class ResizeWienerPluginOperation : ResizeBilinearOperation
    {
        AnalyzerPluginOperations _analyzerPlugin;
        ResizeHalfOperation _resizeHalf;
        
        public override void Apply()
        {
            PlanarBitmap src = GetSource();
            // The plugin is created only when enlarging in both axes, and the halving helper only
            // when shrinking to half or less in both. Each is created once and then reused.
            if (_analyzerPlugin == null && NewWidth > src.Width && NewHeight > src.Height)
            {
                _analyzerPlugin = new AnalyzerPluginOperations("FloatMapProc.dll");
                _analyzerPlugin.OperationTag = 2;
            }
            else if (_resizeHalf == null && (src.Width/2) >= NewWidth && (src.Height/2) >= NewHeight)
            {
                _resizeHalf = new ResizeHalfOperation();
            }
            base.Apply();
        }

        protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            int wienerUpsampled = 0;
            // Applies the plugin repeatedly while the plane is still smaller than the target in
            // both axes, counting the passes.
            while (srcPlane.Width < NewWidth && srcPlane.Height < NewHeight)
            {
                BitmapPlane tmp = new BitmapPlane();
                _analyzerPlugin.Apply(srcPlane, tmp);
                srcPlane = tmp;
                wienerUpsampled++;
            }

            if (wienerUpsampled > 0)
            {
                ApplyToPlane(srcPlane, dstPlane, Math.Max(NewWidth, srcPlane.Width - wienerUpsampled),
                    Math.Max(NewHeight, srcPlane.Height - wienerUpsampled));
                return;
            }

            // Halves while the half is still at least the target in both axes: 1000 toward 250
            // goes 1000, 500, 250, then stops.
            while ((srcPlane.Width/2) >= NewWidth && (srcPlane.Height/2) >= NewHeight)
            {
                BitmapPlane tmp = new BitmapPlane();
                _resizeHalf.Apply(srcPlane, tmp);
                srcPlane = tmp;
            }

            ApplyToPlane(srcPlane, dstPlane, srcPlane.Width, srcPlane.Height);
        }
    }
}
