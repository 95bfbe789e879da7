/*
 * Adds a Paint.NET menu effect, with no settings of its own, that makes a stylized photo look by
 * running built-in effects one after another on the same pixels. The static properties supply the
 * menu name, icon and submenu, both to the constructor and to any code that reads them without an
 * instance.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;

namespace FilmNoir
{
    [EffectCategory(EffectCategory.Effect)]
    public class EffectPlugin : Effect
    {
        public static string StaticName
        {
            get
            {
                return "Film Noir";
            }
        }

        public static Bitmap StaticIcon
        {
            get
            {
                // Loads an embedded resource found through the namespace of EffectPlugin, and
                // builds a new Bitmap on each read.
                return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png");
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return "Photo";
            }
        }

        public EffectPlugin()
            : base(StaticName, StaticIcon, StaticSubMenuName, false)
        {
        }

        /// <summary>
        /// Runs four stages into the destination, the first reading the source and the others the
        /// destination in place, each over the same rois slice, so each stage sees the previous
        /// stage's output and the order decides the result.
        /// </summary>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            Rectangle rectangle = EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();

            InvertColorsEffect invertColorsEffect1 = new InvertColorsEffect();
            invertColorsEffect1.SetRenderInfo(parameters, dstArgs, srcArgs);
            invertColorsEffect1.Render(rois, startIndex, length);

            // Sepia here works on the negative made by the first stage, and its tint is reversed
            // again by the next inversion.
            SepiaEffect sepiaEffect = new SepiaEffect();
            sepiaEffect.SetRenderInfo(parameters, dstArgs, dstArgs);
            sepiaEffect.Render(rois, startIndex, length);

            InvertColorsEffect invertColorsEffect2 = new InvertColorsEffect();
            invertColorsEffect2.SetRenderInfo(parameters, dstArgs, dstArgs);
            invertColorsEffect2.Render(rois, startIndex, length);

            BrightnessAndContrastAdjustment contrastAdjustment = new BrightnessAndContrastAdjustment();
            // The token is built from the adjustment's own property collection, so the property
            // names set below match what that adjustment expects.
            PropertyBasedEffectConfigToken effectTokenT = new PropertyBasedEffectConfigToken(contrastAdjustment.CreatePropertyCollection());
            effectTokenT.SetPropertyValue(BrightnessAndContrastAdjustment.PropertyNames.Brightness, -2);
            effectTokenT.SetPropertyValue(BrightnessAndContrastAdjustment.PropertyNames.Contrast, 66);
            contrastAdjustment.SetRenderInfo(effectTokenT, dstArgs, dstArgs);
            contrastAdjustment.Render(rois, startIndex, length);
        }
    }
}
