/*
 * Sharpens edges by warping each plane. Sobel kernels from TextureGenerator filter a grayscale
 * copy of the source, and EdgeDetectFilter combines the two results into a raw edge map, which is
 * cached until SourceChanged. Apply smooths a copy of that map, then filters it again with the
 * same kernels, scaled by minus DisplacementScale. The results become the displacement maps for
 * the base warp. In EdgeMap mode, the scaled smoothed map is written out in place of the warp.
 */
using System;
using System.Threading.Tasks;
using IxriVia.ImageProcessing;
using IxriVia.ImageProcessing.Operations;
using IxriVia.Mathematics.LinearAlgebra;
using IxriVia.Mathematics;

namespace IxriVia.ImageProcessing.Operations
{
    public class WarpSharpFilterOperation : DisplacementMapOperation
    {
        public enum OperationType
        {
            WarpSharp,
            EdgeMap
        }

        public float DisplacementScale = 1;
        public float EdgeMapSmoothing = 1;
        public float MaxDisplacement = Single.PositiveInfinity;
        
        public OperationType Operation = OperationType.WarpSharp;

        public override void SourceChanged()
        {
            _rawEdgeMap = null;
        }

        /// <summary>
        /// The displacement maps also serve as scratch space: they first hold the source gradients
        /// and are overwritten by Apply.
        /// </summary>
        private BitmapPlane _rawEdgeMap = null;
        private FIRFilterOperation _vertFilter = null;
        private FIRFilterOperation _horzFilter = null;
        protected BitmapPlane PrepareRawEdgeMap(PlanarBitmap srcBitmap)
        {
            if (VertDisplacementMap == null)
                VertDisplacementMap = new BitmapPlane();
            if (HorzDisplacementMap == null)
                HorzDisplacementMap = new BitmapPlane();
            if (_vertFilter == null)
            {
                _vertFilter = new FIRFilterOperation();
                _vertFilter.Kernel = TextureGenerator.SobelOperatorVert();
            }
            if (_horzFilter == null)
            {
                _horzFilter = new FIRFilterOperation();
                _horzFilter.Kernel = TextureGenerator.SobelOperatorHorz();
            }

            if (_rawEdgeMap == null)
            {
                BitmapPlane graySourcePlane = srcBitmap.ToGrayscalePlane();
                _horzFilter.Apply(graySourcePlane, HorzDisplacementMap);
                _vertFilter.Apply(graySourcePlane, VertDisplacementMap);
                _rawEdgeMap = EdgeDetectFilter.CreateEdgeMap(HorzDisplacementMap, VertDisplacementMap);
            }

            return _rawEdgeMap;

        }

        override public void Apply()
        {
            PlanarBitmap srcBitmap = SrcBitmap;
            if (srcBitmap == null)
                srcBitmap = DstBitmap;

            PrepareRawEdgeMap(srcBitmap);

            // Smoothing a copy keeps the cached raw map unchanged for later calls with other
            // settings.
            BitmapPlane edgeMap = new BitmapPlane(_rawEdgeMap);

            edgeMap.IIRSmooth(EdgeMapSmoothing);

            if (Operation == OperationType.EdgeMap)
            {
                edgeMap.Mult(DisplacementScale);
                DstBitmap.Assign(edgeMap.ToPlanarBitmap(srcBitmap.PlaneCount));
            }
            else
            {
                // Example: a DisplacementScale of 2 makes the offsets -2 times the edge-map
                // gradients.
                edgeMap.Mult(-DisplacementScale);
                Parallel.Invoke(
                    new Action[]{
                        delegate
                        {
                            _horzFilter.Apply(edgeMap, (BitmapPlane)HorzDisplacementMap);
                            // Clamping runs only when MaxDisplacement is below the plane size; the
                            // default of infinity skips it.
                            if (MaxDisplacement < HorzDisplacementMap.Width)
                                HorzDisplacementMap.EnsureRange(-MaxDisplacement,MaxDisplacement);
                        }, 
                        delegate
                        {
                            _vertFilter.Apply(edgeMap, (BitmapPlane)VertDisplacementMap);
                            if (MaxDisplacement < VertDisplacementMap.Height)
                                VertDisplacementMap.EnsureRange(-MaxDisplacement,MaxDisplacement);
                        } 
                    }
                );

                // SrcBitmap is left as set; when it is null, the base warp works in place on
                // DstBitmap.
                base.Apply();
            }
        }
    }
}
