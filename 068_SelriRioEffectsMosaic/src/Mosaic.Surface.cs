using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;

namespace SelriRio.Effects.Mosaic
{
	public sealed partial class Mosaic
	{
		private void GenerateSurface()
		{
			src_surface = SrcArgs.Surface;
			dst_surface = DstArgs.Surface;

			//the buffer is kept while the image size stays the same
			if (buffer_render_args == null || buffer_surface.Size != src_surface.Size)
			{
				DisposeBufferRenderArgs();
				buffer_render_args = new RenderArgs(new Surface(src_surface.Size));
				buffer_surface = buffer_render_args.Surface;
			}
			// Pixels no tessera covers keep the source.
			buffer_surface.CopySurface(src_surface);

			// The jittered grid is only redrawn when its size or irregularity changes, so changing
			// the colour, adhesive or antialias keeps the same tesserae.
			if (points == null || tesserae_width_changed || tesserae_height_changed || irregularity_changed)
			{
				ComputeMosaicPoints(EnvironmentParameters.GetSelection(src_surface.Bounds).GetBoundsInt());
				ComputeMosaicLinesGraphicsPath();
				tesserae_colour_changed = true;
			}
			if (tesserae_colour_changed)
				ComputeMosaicColours();

			Graphics g = buffer_render_args.Graphics;
			// Each tessera replaces the pixels under it; with antialias the tesserae are filled a
			// second time with smoothed edges over their neighbours, which leaves no seams.
			g.SmoothingMode = SmoothingMode.None;
			g.CompositingMode = CompositingMode.SourceCopy;
			FillTesserae(g);
			g.CompositingMode = CompositingMode.SourceOver;
			g.SmoothingMode = antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
			if (antialias)
				FillTesserae(g);

			//the adhesive is drawn along the jittered grid lines in the primary colour
			if (adhesive_thickness > 0)
			{
				using (Pen pen = new Pen(EnvironmentParameters.PrimaryColor.ToColor(), adhesive_thickness))
					g.DrawPath(pen, lines);
			}

			tesserae_width_changed = tesserae_height_changed = tesserae_colour_changed = false;
			irregularity_changed = adhesive_thickness_changed = antialias_changed = false;
		}

		//the tessera (i, j) is the quadrilateral between four neighbouring grid points
		private Point[] GetTessera(int i, int j)
		{
			return new Point[] { points[i, j], points[i + 1, j], points[i + 1, j + 1], points[i, j + 1] };
		}

		private void FillTesserae(Graphics g)
		{
			for (int j = 0; j < colours.GetLength(1); ++j)
			{
				for (int i = 0; i < colours.GetLength(0); ++i)
				{
					using (SolidBrush brush = new SolidBrush(colours[i, j]))
						g.FillPolygon(brush, GetTessera(i, j));
				}
			}
		}

		private void ComputeMosaicColours()
		{
			colours = new Color[points.GetLength(0) - 1, points.GetLength(1) - 1];
			Size last = new Size(src_surface.Width - 1, src_surface.Height - 1);

			for (int j = 0; j < colours.GetLength(1); ++j)
			{
				for (int i = 0; i < colours.GetLength(0); ++i)
				{
					Point[] tessera = GetTessera(i, j);
					if (tesserae_colour == TesseraeColour.Centre)
					{
						// The centre is the mean of the four corners, kept on the image.
						Point centre = new Point((tessera[0].X + tessera[1].X + tessera[2].X + tessera[3].X) / 4,
							(tessera[0].Y + tessera[1].Y + tessera[2].Y + tessera[3].Y) / 4);
						centre = Helper.Constrain(centre, last);
						colours[i, j] = src_surface[centre.X, centre.Y].ToColor();
					}
					else
					{
						colours[i, j] = AverageColour(tessera);
					}
				}
			}
		}

		//the alpha-weighted mean of the source pixels inside the tessera
		private Color AverageColour(Point[] tessera)
		{
			List<ColorBgra> pixels = new List<ColorBgra>();
			using (GraphicsPath path = new GraphicsPath())
			using (Matrix identity = new Matrix())
			{
				path.AddPolygon(tessera);
				using (Region region = new Region(path))
				{
					region.Intersect(src_surface.Bounds);
					foreach (RectangleF scan in region.GetRegionScans(identity))
					{
						Rectangle rect = Rectangle.Round(scan);
						for (int y = rect.Top; y < rect.Bottom; ++y)
							for (int x = rect.Left; x < rect.Right; ++x)
								pixels.Add(src_surface[x, y]);
					}
				}
			}
			return pixels.Count == 0 ? Color.Transparent : ColorBgra.Blend(pixels.ToArray()).ToColor();
		}
	}
}
