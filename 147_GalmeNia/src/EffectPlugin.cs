using System;
using System.Drawing;
using System.IO;
using PaintDotNet;
using PaintDotNet.Effects;

namespace GalmeNia
{
    /// <summary>
    /// The tree generator. The dialog grows the tree and, on OK after a finished render, saves
    /// it to %TEMP%\SyveNia.bmp with Save set in the token; the effect draws that picture over
    /// the image from its top-left corner. Without a saved tree the image stays as it is.
    /// </summary>
    public class EffectPlugin : Effect
    {
        public static string StaticName
        {
            get { return "TR's Tree Maker"; }
        }

        public static Image StaticImage
        {
            get { return null; }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Render; }
        }

        private Surface tree;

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
            if (tree != null) tree.Dispose();
            tree = null;
            if (((EffectPluginConfigToken)parameters).Save)
            {
                using (Bitmap img = new Bitmap(Path.GetTempPath() + "SyveNia.bmp"))
                {
                    tree = Surface.CopyFromBitmap(img);
                }
            }
            base.OnSetRenderInfo(parameters, dstArgs, srcArgs);
        }

        /// <summary>
        /// The tree's pixels are laid over the source by their alpha; its transparent background
        /// and everything beyond it show the source.
        /// </summary>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle roi = rois[i];
                for (int y = roi.Top; y < roi.Bottom; y++)
                {
                    for (int x = roi.Left; x < roi.Right; x++)
                    {
                        ColorBgra color = srcArgs.Surface[x, y];
                        if (tree != null && x < tree.Width && y < tree.Height)
                        {
                            color = UserBlendOps.NormalBlendOp.ApplyStatic(color, tree[x, y]);
                        }
                        dstArgs.Surface[x, y] = color;
                    }
                }
            }
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing && tree != null) tree.Dispose();
            base.OnDispose(disposing);
        }
    }
}
