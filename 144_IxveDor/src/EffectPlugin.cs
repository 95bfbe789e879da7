/*
 * Registers the effect with Paint.NET. The static name, embedded icon and Photo submenu are passed
 * to the base constructor, and EffectFlags.Configurable makes the host open the dialog returned by
 * CreateConfigDialog, where pressing Convert runs the cube-face export. The class attribute points
 * the host to PluginSupportInfo for the author and version details.
 */
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace IxveDor
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "DraleVo SphereCuber")]
    public class EffectPlugin
        : PaintDotNet.Effects.Effect
    {
        public static string StaticName
        {
            get
            {
                return "DraleVo SphereCuber";
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return IxveDor.Properties.Resources.icon;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Photo;
            }
        }

        public EffectPlugin()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            Rectangle selection = base.EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();

            // The host may split the work across several calls, and each call owns only
            // rois[startIndex] through rois[startIndex + length - 1].
            for (int rectangleIndex = startIndex; rectangleIndex < startIndex + length; ++rectangleIndex)
            {
                Rectangle roi = rois[rectangleIndex];

                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    for (int x = roi.Left; x < roi.Right; ++x)
                    {
                    }
                }
            }

            return;
        }
    }
}
