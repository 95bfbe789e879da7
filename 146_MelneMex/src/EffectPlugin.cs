using System;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace MelneMex
{
    /// <summary>
    /// The 3D height-map view. All rendering happens in the dialog; on OK it hands the view over
    /// in passClass.nugget with Save set in the token, and the effect renders that image.
    /// Without it (Save false) the image stays as it is.
    /// </summary>
    public class EffectPlugin : Effect
    {
        public static string StaticName
        {
            get { return "TR's Third Dimension"; }
        }

        public static Image StaticImage
        {
            get { return null; }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Render; }
        }

        private Surface rendered;

        public EffectPlugin()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }

        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            if (rendered != null) rendered.Dispose();
            rendered = null;
            if (((EffectPluginConfigToken)parameters).Save && passClass.nugget != null)
            {
                rendered = Surface.CopyFromBitmap(passClass.nugget);
            }
            base.OnSetRenderInfo(parameters, dstArgs, srcArgs);
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle roi = rois[i];
                if (rendered != null) roi.Intersect(rendered.Bounds);
                dstArgs.Surface.CopySurface(rendered ?? srcArgs.Surface, roi.Location, roi);
            }
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing && rendered != null) rendered.Dispose();
            base.OnDispose(disposing);
        }
    }
}
