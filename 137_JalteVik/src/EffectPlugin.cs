/*
 * Registers a configurable Paint.NET effect in the Object submenu, whose dialog returns an
 * EffectPluginConfigToken. When OnSetRenderInfo gets a token with Save set, it clears the
 * destination surface to transparent and paints a bitmap from the user's temp directory at its
 * top-left corner, writing the output during render setup.
 */
namespace JalteVik
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Data = PaintDotNet.Data;
    using Effects = PaintDotNet.Effects;
    using IndirectUI = PaintDotNet.IndirectUI;
    using Rendering = PaintDotNet.Rendering;
    using PaintDotNet;
    using PaintDotNet.Effects;
    using JalteVik.Properties;

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = FX_NAME)]
    public class EffectPlugin : Effect
    {
        private const string FX_NAME = "TR's AlphaCutter";

        #region Static interface
        public static string StaticName
        {
            get { return FX_NAME; }
        }

        public static Bitmap StaticImage
        {
            get { return Resources.Icon; }
        }

        #endregion

        public EffectPlugin()
            : base(StaticName, StaticImage, SubmenuNames.Object, EffectFlags.Configurable )
        {
        }
        
        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }
        
        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The cast throws InvalidCastException if the host passes any other token type.
            EffectPluginConfigToken token = ( EffectPluginConfigToken ) parameters;

            EnvironmentParameters.GetSelection(srcArgs.Bounds);

            dosave = token.Save;
            
            base.OnSetRenderInfo(parameters, dstArgs, srcArgs);

            // A missing or unreadable temp file makes the Bitmap constructor throw. Clearing first
            // leaves transparent every pixel that the image does not cover.
            if (dosave)
            {
                Bitmap b = new Bitmap(System.IO.Path.GetTempPath() + "TRsAC.bmp");
                Graphics g = new RenderArgs(dstArgs.Surface).Graphics;
                g.Clear(Color.Transparent);
                g.DrawImage(b, 0,0);
                // Disposing the Bitmap also releases the GDI+ lock on the temp file.
                g.Dispose();
                b.Dispose();
            }
        }

        bool dosave;

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {

        }

        protected override void OnDispose(bool disposing)
        {
            
        }
    }
}
