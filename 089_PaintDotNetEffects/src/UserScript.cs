/*
 * Draws a glossy orb into the selected pixels of the layer. For each rectangle to render, it
 * paints a full orb into a new GDI+ bitmap the size of the source surface. The orb is a
 * primary-to-secondary vertical gradient ellipse with a white shine near the top and a gray shine
 * near the bottom, all clipped to an ellipse. It then copies the bitmap's pixels that fall inside
 * the selection into the destination surface.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;

namespace PaintDotNet.Effects {
	public class UserScript : Effect {
		public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length) {
			
			// Handles rois[startIndex] through rois[startIndex + length - 1]; for example,
			// startIndex 3 and length 2 render rois[3] and rois[4].
			for(int i = startIndex; i < startIndex + length; ++i) {
				Render(dstArgs.Surface, srcArgs.Surface, rois[i]);
			}
			
		}
		
		/// <summary>
		/// The menu icon is read from an embedded resource stream in this assembly, and the effect
		/// is listed under "Shapes".
		/// </summary>
		public UserScript() : base("Orb Generator", new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("OrbGeneratorIcon.png")), "Shapes", false) {
		}
		
		private void Render(Surface dst, Surface src, Rectangle rect) {
			PdnRegion selection = EnvironmentParameters.GetSelection(src.Bounds);
			Rectangle selectionBounds = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
			
			// The bitmap spans the whole source surface, so the x and y values from rect index it
			// directly.
			Bitmap bitmap = new Bitmap(src.Width, src.Height);
			Graphics graphics = CreateBitmapGraphics(bitmap);
			
			ColorBgra primaryColor = EnvironmentParameters.PrimaryColor;
			ColorBgra secondaryColor = EnvironmentParameters.SecondaryColor;
			
			// The order matters: both highlights are painted after the background, so with
			// SourceOver compositing their partial alpha blends onto the gradient.
			CreateBackgroundGradient(graphics, src.Width, src.Height, primaryColor, secondaryColor);
			CreateTopHighlight(graphics, src.Width, src.Height);
			CreateBottomHighlight(graphics, src.Width, src.Height);
			
			for (int y = rect.Top; y < rect.Bottom; ++y)
			{
				for (int x = rect.Left; x < rect.Right; ++x)
				{
					// Pixels outside the selection are not written, so dst keeps whatever it
					// already held there.
					if (selection.IsVisible((float)x, (float)y))
					{
						// GetPixel gives ARGB, which is copied channel by channel into a BGRA
						// value.
						System.Drawing.Color bitColor = bitmap.GetPixel(x, y);
						ColorBgra newColor = new ColorBgra();
						
						newColor.R = bitColor.R;
						newColor.G = bitColor.G;
						newColor.B = bitColor.B;
						newColor.A = bitColor.A;
						
						dst[x, y] = newColor;
					}
				}
			}
			
			graphics.Dispose();
			bitmap.Dispose();
		}
		
		/**
		 * Creates a graphics on a bitmap.
		 */
		private Graphics CreateBitmapGraphics(Bitmap bitmap)
		{
			Graphics graphics = Graphics.FromImage(bitmap);
			
			graphics.CompositingMode = CompositingMode.SourceOver;
			graphics.CompositingQuality = CompositingQuality.HighQuality;
			graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			
			GraphicsPath graphicsPath = new GraphicsPath();
			// The clip ellipse covers the middle 90% of the bitmap. For a width of 200, it runs
			// from 10 to 190, and Inflate widens it to 9..191, one pixel beyond the filled ellipse
			// on each side, so the fill's anti-aliased edge is kept.
			RectangleF boundsRect = new RectangleF(new PointF(bitmap.Width * 0.05f, bitmap.Height * 0.05f), new SizeF(bitmap.Width * 0.9f, bitmap.Height * 0.9f));
			boundsRect.Inflate(new SizeF(1.0f, 1.0f));
			
			graphicsPath.AddEllipse(boundsRect);
			
			Region clip = new Region(graphicsPath);
			graphics.Clip = clip;
			clip.Dispose();
			graphicsPath.Dispose();
			
			return graphics;
		}
		
		/**
		 * Creates a simple background gradient.
		 */
		private void CreateBackgroundGradient(Graphics graphics, int width, int height, ColorBgra startColor, ColorBgra endColor)
		{
			RectangleF gradientBounds = new RectangleF(new PointF(0.0f, 0.0f), new SizeF(width, height));
			// The gradient spans the full height while the ellipse spans 5% to 95%, so the orb's
			// top and bottom do not reach the pure end colors.
			LinearGradientBrush gradientBrush = new LinearGradientBrush(gradientBounds, Color.FromArgb(startColor.A, startColor.R, startColor.G, startColor.B), Color.FromArgb(endColor.A, endColor.R, endColor.G, endColor.B), LinearGradientMode.Vertical);
			
			RectangleF innerBounds = new RectangleF(new PointF(width * 0.05f, height * 0.05f), new SizeF(width * 0.9f, height * 0.9f));
			
			graphics.FillEllipse(gradientBrush, innerBounds);
			gradientBrush.Dispose();
		}
		
		/**
		 * Creates the top highlight (kind of shine), with a gradient later.
		 */
		private void CreateTopHighlight(Graphics graphics, int width, int height)
		{
			RectangleF gradientRect = new RectangleF(new PointF(width * 0.15f, 0.0f), new SizeF(width * 0.7f, height * 0.6f));
			// The shine fades from nearly opaque white at the top to transparent at 60% of the
			// height. For a height of 200, the gradient runs 0..120 and the ellipse runs
			// 9.8..109.8, shrunk by Inflate to 10.3..109.3, so it ends before full transparency.
			LinearGradientBrush gradientBrush = new LinearGradientBrush(gradientRect, Color.FromArgb(240, Color.White), Color.FromArgb(0, 200, 200, 200), LinearGradientMode.Vertical);
			
			RectangleF highlightRect = new RectangleF(new PointF(width * 0.15f, (height * 0.05f) - 0.2f), new SizeF(width * 0.7f, height * 0.5f));
			highlightRect.Inflate(new SizeF(-0.5f, -0.5f));
			
			graphics.FillEllipse(gradientBrush, highlightRect);
			gradientBrush.Dispose();
		}
		
		/**
		 * Creates the bottom highlight (kind of shine), with a gradient later.
		 */
		private void CreateBottomHighlight(Graphics graphics, int width, int height)
		{
			RectangleF gradientRect = new RectangleF(new PointF(width * 0.2f, height * 0.68f), new SizeF(width * 0.6f, height * 0.4f));
			// This gradient runs the other way, from transparent to opaque gray. For a height of
			// 200, it spans 136..216, while the ellipse covers 150..190, so the shine is faint at
			// its top.
			LinearGradientBrush gradientBrush = new LinearGradientBrush(gradientRect, Color.FromArgb(0, 140, 140, 140), Color.FromArgb(255, 180, 180, 180), LinearGradientMode.Vertical);
			
			RectangleF highlightRect = new RectangleF(new PointF(width * 0.25f, height * 0.75f), new SizeF(width * 0.5f, height * 0.2f));
			
			graphics.FillEllipse(gradientBrush, highlightRect);
			gradientBrush.Dispose();
		}
	}
}
