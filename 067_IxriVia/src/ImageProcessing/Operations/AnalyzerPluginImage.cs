using System;
using System.Runtime.InteropServices;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class AnalyzerPluginWrapper
    {
        public partial struct ImageContainer
        {
            /// <summary>
            /// Copies the image the plugin hands back into plane: float and 8/16-bit grey maps, the
            /// integer ones scaled to 0..1.
            /// </summary>
            public unsafe void GetImage(BitmapPlane plane)
            {
                plane.New(Width, Height);
                for (int y = 0; y < Height; y++)
                {
                    byte* line = (byte*)Map + y * BytesPerLine;
                    for (int x = 0; x < Width; x++)
                    {
                        switch (PixelFormat)
                        {
                            case Format.f32bitFloat: plane[x, y] = ((float*)line)[x]; break;
                            case Format.f64bitFloat: plane[x, y] = (float)((double*)line)[x]; break;
                            case Format.f8bitGrayscale: plane[x, y] = line[x] / 255f; break;
                            case Format.f16bitGrayscale: plane[x, y] = ((ushort*)line)[x] / 65535f; break;
                            default: throw new Exception("Unsupported pixel format");
                        }
                    }
                }
            }
        }
    }

    public partial class AnalyzerPluginOperations
    {
        /// <summary>
        /// Runs the plugin on a copy of the source in dstPlane. A plugin that opens a new image
        /// window delivers its result through the callback into dstPlane; otherwise the copy it
        /// worked on in place is the result.
        /// </summary>
        protected override unsafe void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane)
        {
            lock (_sync)
            {
                dstPlane.Assign(srcPlane);
                _dstPlane = dstPlane;
                _gotNewImage = false;
                fixed (float* pixels = &dstPlane.Elements[0, 0])
                {
                    AnalyzerPluginWrapper.ImageContainer image = new AnalyzerPluginWrapper.ImageContainer();
                    image.SetImage(dstPlane, (IntPtr)pixels);
                    Library.ProcessImage(OperationTag, ref image);
                }
                _dstPlane = null;
            }
        }
    }
}
