/*
 * Implements a Paint.NET effect that keeps the color of pixels whose channel values fall inside
 * user-chosen ranges and turns every other pixel gray. Paint.NET shows it under the name and
 * submenu from the static properties and opens the dialog from CreateConfigDialog to build the
 * settings token. Render then reads that token and, for each pixel in its share of the regions of
 * interest, tests the channels picked by the token's Source against inclusive start/end bounds.
 * Passing pixels are written to the destination as they are. Failing pixels get their red, green
 * and blue set to the mean of the three, and their alpha is kept.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;
namespace ExtractColor
{
	public class EffectPlugin : PaintDotNet.Effects.Effect
	{
		public EffectPlugin()
			: base(StaticName, StaticIcon, StaticSubMenuName, true)
		{
        }
		public static string StaticName
		{
			get
			{
				return "Extract Color";
			}
		}
		public static System.Drawing.Bitmap StaticIcon
		{
			get
			{
				// Loads the icon as a manifest resource found through this type's assembly and
				// namespace, and builds a new Bitmap on each read.
				return new System.Drawing.Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png");
			}
		}
		public static string StaticSubMenuName
		{
			get
			{
				return "Color";
            }
		}
        /// <summary>
        /// The dialog's settings reach Render as the parameters token, which Render casts to
        /// EffectPluginConfigToken.
        /// </summary>
        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            EnvironmentParameters.GetSelection(srcArgs.Bounds);
            // The cast throws InvalidCastException if a token of another type is passed.
            EffectPluginConfigToken token = (EffectPluginConfigToken)parameters;
            // Handles only rois[startIndex] through rois[startIndex + length - 1], so one render
            // can be split across several calls that each cover their own slice.
            for (int rectIndex = startIndex; rectIndex < startIndex + length; ++rectIndex)
            {
                Rectangle rect = rois[rectIndex];
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        ColorBgra color = srcArgs.Surface[x, y];
                        // Integer division truncates, so R=200, G=100, B=30 gives 330 / 3 = 110.
                        // The largest sum, 765, gives 255, so the result always fits a byte.
                        byte gray = Utility.ClampToByte((color.R + color.G + color.B) / 3);

                        // The string switch uses case-sensitive ordinal matching. A null or
                        // unknown Source, or different casing such as "rgb", falls to default, and
                        // the pixel is copied unchanged.
                        switch (token.Source)
                        {
                            case "RGBA":
                                // Both ends of each range are inclusive, so with RedStart=100 and
                                // RedEnd=200 a red of 200 passes. If a start is above its end, no
                                // value passes and every pixel becomes gray.
                                if (token.RedStart <= color.R && token.RedEnd >= color.R && token.GreenStart <= color.G && token.GreenEnd >= color.G && token.BlueStart <= color.B && token.BlueEnd >= color.B && token.AlphaStart <= color.A && token.AlphaEnd >= color.A)
                                {
                                    color.R = color.R;
                                    color.G = color.G;
                                    color.B = color.B;
                                    color.A = color.A;
                                }
                                else
                                {
                                    // The gray keeps the pixel's own alpha, so transparency is
                                    // unchanged for pixels that fail the test.
                                    color.R = gray;
                                    color.G = gray;
                                    color.B = gray;
                                    color.A = color.A;
                                }
                                break;
                            case "RGB":
                                // Alpha is ignored here, so fully transparent pixels can keep
                                // their color.
                                if (token.RedStart <= color.R && token.RedEnd >= color.R && token.GreenStart <= color.G && token.GreenEnd >= color.G && token.BlueStart <= color.B && token.BlueEnd >= color.B)
                                {
                                    color.R = color.R;
                                    color.G = color.G;
                                    color.B = color.B;
                                    color.A = color.A;
                                }
                                else
                                {
                                    color.R = gray;
                                    color.G = gray;
                                    color.B = gray;
                                    color.A = color.A;
                                }
                                break;
                            case "Red":
                                // The single-channel cases test one channel only. The other
                                // channels may hold any value, and a matching pixel keeps all four
                                // of its channels.
                                if (token.RedStart <= color.R && token.RedEnd >= color.R)
                                {
                                    color.R = color.R;
                                    color.G = color.G;
                                    color.B = color.B;
                                    color.A = color.A;
                                }
                                else
                                {
                                    color.R = gray;
                                    color.G = gray;
                                    color.B = gray;
                                    color.A = color.A;
                                }
                                break;
                            case "Green":
                                if (token.GreenStart <= color.G && token.GreenEnd >= color.G)
                                {
                                    color.R = color.R;
                                    color.G = color.G;
                                    color.B = color.B;
                                    color.A = color.A;
                                }
                                else
                                {
                                    color.R = gray;
                                    color.G = gray;
                                    color.B = gray;
                                    color.A = color.A;
                                }
                                break;
                            case "Blue":
                                if (token.BlueStart <= color.B && token.BlueEnd >= color.B)
                                {
                                    color.R = color.R;
                                    color.G = color.G;
                                    color.B = color.B;
                                    color.A = color.A;
                                }
                                else
                                {
                                    color.R = gray;
                                    color.G = gray;
                                    color.B = gray;
                                    color.A = color.A;
                                }
                                break;
                            case "Alpha":
                                // This case tests alpha only. A failing pixel is turned gray while
                                // keeping that same alpha.
                                if (token.AlphaStart <= color.A && token.AlphaEnd >= color.A)
                                {
                                    color.R = color.R;
                                    color.G = color.G;
                                    color.B = color.B;
                                    color.A = color.A;
                                }
                                else
                                {
                                    color.R = gray;
                                    color.G = gray;
                                    color.B = gray;
                                    color.A = color.A;
                                }
                                break;
                            default:
                                break;
                        }
                        // Every pixel in the rectangle is written, including those that match no
                        // case, so the destination never keeps stale content inside the region.
                        dstArgs.Surface[x, y] = color;
                    }
                }
            }
        }
        
    }
}
