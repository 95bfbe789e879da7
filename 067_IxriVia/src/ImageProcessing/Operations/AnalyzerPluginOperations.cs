/*
 * Runs image operations through a native plugin library. The constructor that takes a file name
 * wraps the library and registers analyzerCallback, and it throws if registration fails. The
 * plugin then calls back with command codes. A create-image-window command copies the image it
 * carries into _dstPlane and sets _gotNewImage. A main-window-handle request receives the first
 * open form's handle.
 */
using System;
using IxriVia.ImageProcessing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace IxriVia.ImageProcessing.Operations
{
    public partial class AnalyzerPluginOperations : BitmapOperation
    {
        public AnalyzerPluginWrapper Library = null;

        public int OperationTag;

        /// <summary>
        /// Because of `new`, this hides the base Apply, so a call made through a BitmapOperation
        /// reference does not reach this method.
        /// </summary>
        public new void Apply(BitmapPlane SrcPlane, BitmapPlane DstPlane)
        {
            ApplyToPlane(SrcPlane, DstPlane);
        }

        private object _sync = new object();
        private bool _gotNewImage;
        private BitmapPlane _dstPlane;

        public AnalyzerPluginOperations()
        {
        }
        public AnalyzerPluginOperations(string libraryFileName)
        {
            Library = new AnalyzerPluginWrapper(libraryFileName);
            if (!Library.RegisterPlugin(analyzerCallback)) throw new Exception("Plugin registration failed");
        }

        private unsafe bool analyzerCallback(int command, IntPtr Data)
        {
            switch (command)
            {
                case AnalyzerPluginWrapper.cmdCreateImageWindow:
                    AnalyzerPluginWrapper.CreateImageWindow cimw = (AnalyzerPluginWrapper.CreateImageWindow)Marshal.PtrToStructure(Data, typeof(AnalyzerPluginWrapper.CreateImageWindow));
                    cimw.Image.GetImage(_dstPlane);
                    _gotNewImage = true;
                    return true;
                case AnalyzerPluginWrapper.cmdUpdateProgress:
                    return true;
                case AnalyzerPluginWrapper.cmdGetMainWindowHandle:   // get analyzer window handle command
                    {
                        // Data points to an IntPtr slot that the plugin supplies, and the form
                        // handle is written into it. At least one form must be open, or
                        // OpenForms[0] throws.
                        IntPtr* pData = (IntPtr*)Data;
                        *pData = Application.OpenForms[0].Handle;
                        return true;
                    }
                // Commands other than the three handled here return false.
                default:
                    return false;
            }
        }

    }
}
