using System;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace QualeRex
{
    /// <summary>
    /// The dodge and burn brushes. All painting happens in the dialog; on OK it hands the painted
    /// image over in passClass.nugget with Save set in the token, and the effect renders that
    /// image. Without it (Save false) the image stays as it is.
    /// </summary>
    public class EffectPlugin : Effect
    {
        public static string StaticName
        {
            get { return "TR's Dodge and Burn"; }
        }

        public static Bitmap StaticImage
        {
            get { return QualeRex.Properties.Resources.Icon; }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Photo; }
        }

        private Surface painted;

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
            if (painted != null) painted.Dispose();
            painted = null;
            if (((EffectPluginConfigToken)parameters).Save && passClass.nugget != null)
            {
                painted = Surface.CopyFromBitmap(passClass.nugget);
            }
            base.OnSetRenderInfo(parameters, dstArgs, srcArgs);
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle roi = rois[i];
                if (painted != null) roi.Intersect(painted.Bounds);
                dstArgs.Surface.CopySurface(painted ?? srcArgs.Surface, roi.Location, roi);
            }
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing && painted != null) painted.Dispose();
            base.OnDispose(disposing);
        }
    }
}
