using System;
using System.Runtime.InteropServices;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class AnalyzerPluginWrapper
    {
        // EAStandardHeader.h:
        // These are general purpose commands applicable for all plug in types
        public const int cmdCreateImageWindow = 2;
        public const int cmdGetMainWindowHandle = 4;
        public const int cmdUpdateProgress = 5;

        // include\cintwin32.h
        [StructLayout(LayoutKind.Sequential)]
        public partial struct ImageContainer   // this is the ap_image structure passed to the plugin library by image.c
        {
            public int Width;  // image width (pixels)
            public int Height;  // image height (pixels)
            public int BytesPerLine;  // number pf bytes in pixel row - may not match width att requested bit/pixel
            public Format PixelFormat;  // pixel format descriptor - see ap_image.h
            public IntPtr Map;  // actual image data (Dib pixels) 
            public IntPtr Palette;  // palette pointer if any (RGBQUAD - see struct ap_bmp_palette)
            public IntPtr Options;  // Analyzer AP_PROCESS_IMAGE_OPTIONS struct pointer (new in v 1.1.009)

            public enum Format
            {
                fString = 0,            // space delimited ASCII list of floats (R0,C0; R0,C1 ... Rn,Cn;) type of image
                f8bitGrayscale = 1,     // unsigned 8 bit integer - 256 grayscale planar image
                f16bitGrayscale = 33,   // unsigned 16 bit integer - 64k grayscale planar image
                f24bitColor = 3,		// 3 unsigned 8 bit integers per pixel (R-G-B) - unplanar color image
                f32bitColor = 4,		// 4 unsigned 8 bit integers per pixel (R-G-B/A) - unplanar color image
                f24bitColorPlanar = 19, // 3 planes of unsigned 8 bit integers per pixel (R-G-B) - pixel per plane color image
                f32bitFloat = 20,		// Single precision floating point planar image
                f64bitFloat = 24,		// Double precision floating point planar image
                f64bitComplex = 40		// Double precision floating point planar complex image
            }

            /// <summary>
            /// Describes the plane as one row-major block of 32-bit floats with no row padding, so
            /// a 3×4 plane gives BytesPerLine 12 and a 48-byte Map. The caller must keep
            /// fixedPixels pinned until the native call returns.
            /// </summary>
            public void SetImage(BitmapPlane plane, IntPtr fixedPixels)
            {
                this.PixelFormat = Format.f32bitFloat;
                this.Width = plane.Width;
                this.Height = plane.Height;
                this.BytesPerLine = this.Width * sizeof(float);
                this.Map = fixedPixels;
                this.Palette = IntPtr.Zero;
                this.Options = IntPtr.Zero;
            }

            /// <summary>
            /// Builds a new plane and fills it from this container through the overload that takes
            /// a target plane.
            /// </summary>
            public BitmapPlane GetImage()
            {
                BitmapPlane b = new BitmapPlane();
                GetImage(b);
                return b;
            }
        }

        /// <summary>
        /// Receives the plugin's request for a new output image; the image struct is embedded by
        /// value, so it is laid out inline after the name pointer.
        /// </summary>
        public struct CreateImageWindow
        {
            public IntPtr Name;              // pointer to the requested window title
            public ImageContainer Image;     // pointer to ap_image structure
        }

        /// <summary>
        /// The plugin calls this with a command code and a command-specific data pointer; returning
        /// false tells it the command was not handled.
        /// </summary>
        public delegate bool AnalyzerCallback(int command, IntPtr Data);

        public delegate int LibProcessImage(int tag, IntPtr image);
        public delegate bool LibRegisterPlugin(IntPtr callback);

        /// <summary>
        /// The module handle stays loaded for the wrapper's lifetime, because the delegates below
        /// point into it.
        /// </summary>
        private IntPtr _hModule;
        private IntPtr _registerPluginPtr;
        private IntPtr _processImagePtr;

        private IntPtr _analyzerCallbackPtr;
        private AnalyzerCallback _analyzerCallback;

        private LibProcessImage _processImage;

        /// <summary>
        /// Loads the library and resolves the RegisterPlugin and ProcessImage exports; any failure
        /// throws before a half-built wrapper can be used.
        /// </summary>
        public AnalyzerPluginWrapper(string fileName)
        {
            _hModule = Win32.Win32API.LoadLibrary(fileName);
            if (_hModule == IntPtr.Zero) throw new Win32.Win32Exception();
            _registerPluginPtr = Win32.Win32API.GetProcAddress(_hModule, "RegisterPlugin");
            if (_registerPluginPtr == IntPtr.Zero) throw new Win32.Win32Exception();
            _processImagePtr = Win32.Win32API.GetProcAddress(_hModule, "ProcessImage");
            if (_processImagePtr == IntPtr.Zero) throw new Win32.Win32Exception();

            _processImage = (LibProcessImage)Marshal.GetDelegateForFunctionPointer(_processImagePtr, typeof(LibProcessImage));
        }

        /// <summary>
        /// Frees the library only at finalization, so the delegates must not be called after the
        /// wrapper becomes unreachable.
        /// </summary>
        ~AnalyzerPluginWrapper()
        {
            Win32.Win32API.FreeLibrary(_hModule);
        }

        public bool RegisterPlugin(AnalyzerCallback analyzerCallback)
        {
            // need to keep a reference to this callback because we're giving it to unmanaged code
            _analyzerCallback = new AnalyzerCallback(analyzerCallback);

            // call RegisterPlugin in plugin DLL to give analyzer a callback from which
            // analyzer will call Callback method to execute plugins commands
            LibRegisterPlugin regPlugin = (LibRegisterPlugin)Marshal.GetDelegateForFunctionPointer(
                _registerPluginPtr, typeof(LibRegisterPlugin));
            // get function pointer for callback
            _analyzerCallbackPtr = Marshal.GetFunctionPointerForDelegate(_analyzerCallback);
            // The field _analyzerCallback keeps the delegate reachable; if it were collected, the
            // native side would call into freed memory.
            return regPlugin(_analyzerCallbackPtr);
        }

        /// <summary>
        /// Copies the struct into unmanaged memory for the call; changes the plugin makes to the
        /// struct are not copied back into image.
        /// </summary>
        public bool ProcessImage(int tag, ref ImageContainer image)
        {
            int rc;
            IntPtr imagePtr = Marshal.AllocHGlobal(Marshal.SizeOf(image));
            try
            {
                // fDeleteOld is false because the block is freshly allocated and holds no prior
                // structure to release.
                Marshal.StructureToPtr(image, imagePtr, false);
                rc = _processImage(tag, imagePtr);
            }
            finally
            {
                Marshal.FreeHGlobal(imagePtr);
            }
            // Return codes: 0 means success, 1 means the plugin declined to run, 4 means an
            // unsupported pixel format, and anything else is reported as an error code.
            switch (rc)
            {
                case 0: return true;    // processing succeeded
                case 1: return false;   // RegisterPlugin failed -  plugin has decided not to run 
                case 4: throw new Exception("Unsupported pixel format");
                default: throw new Exception(string.Format("Error processing image (error code: {0})", rc));
            }
        }
    }
}
