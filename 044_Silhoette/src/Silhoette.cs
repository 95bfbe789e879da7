/*
 * Paints each pixel in the requested regions black while keeping the source pixel's alpha, so
 * visible shapes become a flat black silhouette.
 */
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace Silhoette
{
	public class Silhoette : Effect
	{
		public Silhoette()
			: base("Silhouette", null, SubmenuNames.Distort, false)
		{
		}

		public override void Render(PaintDotNet.Effects.EffectConfigToken parameters, RenderArgs dstArgs,
									RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
		{
			// Only the rois entries from startIndex through startIndex + length - 1 are drawn, so
			// separate calls can share the region list.
			for (int i = startIndex; i < startIndex + length; ++i)
			{
				Rectangle rect = rois[i];
				{
					for (int r = rect.Top; r < rect.Bottom; ++r)
					{
						for (int c = rect.Left; c < rect.Right; ++c)
						{
							ColorBgra color = ColorBgra.Black;
							// Copying only alpha keeps transparent pixels transparent.
							color.A = srcArgs.Surface[c, r].A;
							dstArgs.Surface[c, r] = color;
						}
					}
				}
			}
		}
	}
}
