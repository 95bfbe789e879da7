/*
 * Scales each pixel's alpha by how much of it a polygon covers, or by the complement when
 * inverted. EOPTConfigToken keeps the polygon as vertices in unit coordinates, spread around the
 * square's border by Reinit, together with the Feather, FeatherRadius and Invert settings. Render
 * stretches those vertices over the source size into a fresh region and asks it, row by row, for
 * each pixel's coverage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet.Effects
{
	internal class EOPTConfigToken:EffectConfigToken
	{
        private PointF[] m_verts;   // in the range of 0.0 to 1.0
        /// <summary>
        /// BuildRegion fills this from the unit vertices, and the copy constructor copies it
        /// through the region's own copy constructor.
        /// </summary>
        private TELSABEX.PolygonalRegion2D m_rgn;

        public bool Feather;
        public float FeatherRadius;
        public bool Invert;

		public EOPTConfigToken(int controlPoints)
		{
            Feather = false;
            FeatherRadius = 10.0f;
            Reinit(controlPoints);
        }

        /// <summary>
        /// The copy gets its own vertex array, so moving points in a clone leaves the original's
        /// array untouched.
        /// </summary>
        protected EOPTConfigToken(EOPTConfigToken copyMe)
        {
            int nverts = copyMe.m_verts.Length;
            m_rgn = new TELSABEX.PolygonalRegion2D(copyMe.m_rgn);
            m_verts = new PointF[nverts];

            Feather = copyMe.Feather;
            FeatherRadius = copyMe.FeatherRadius;
            Invert = copyMe.Invert;

            for (int i = 0; i < copyMe.m_verts.Length; i++) {
                m_verts[i] = copyMe.m_verts[i];
            }
        }

		/// <summary>
		/// Clears the stored region and refills it with the vertices unscaled, in unit coordinates.
		/// It returns the same instance that Region exposes, so earlier references to it see the
		/// new points.
		/// </summary>
		public TELSABEX.PolygonalRegion2D BuildRegion()
        {
            int i;
            int V = m_verts.Length;

            m_rgn.Clear();
            
            for (i = 0; i < V; i++)
            {
                m_rgn.AddPoint(m_verts[i].X, m_verts[i].Y);
            }

            return m_rgn;
		}

		public override object Clone()
		{
			return new EOPTConfigToken(this);
		}

		public TELSABEX.PolygonalRegion2D Region {
			get { return m_rgn; }
		}

		public void Reinit(int controlPoints)
		{
            // A polygon needs at least three vertices, so smaller counts throw before any state is
            // replaced.
            if (controlPoints < 3) {
                throw new ArgumentException(string.Format("Invalid number of polygon control points: {0}.", controlPoints));
            }
            
            m_rgn = new TELSABEX.PolygonalRegion2D();
            m_verts = new System.Drawing.PointF[controlPoints];

            for(int i = 0; i < controlPoints; i++)
            {
				// Vertex i sits at fraction (i+1)/n of the way around the square's border, a
				// quarter per edge. With 4 points the fractions 0.25, 0.5, 0.75 and 1.0 give
				// (1,0), (1,1), (0,1) and (0,0), the four corners.
				double val = (double)(i+1)/(double)controlPoints;

				if (val < 0.25)
                {
                    // top edge
                    m_verts[i] = new PointF((float)(val*4.0), 0.0f);
                } 
                else if (val < 0.5)
                {
                    // right edge
                    m_verts[i] = new PointF(1.0f, (float)((val-0.25)*4.0));
                }
                else if (val < 0.75)
                {
                    // bottom edge
                    m_verts[i] = new PointF(1.0f-(float)((val-0.5)*4.0), 1.0f);
                }
                else
                {
                    // left edge
                    m_verts[i] = new PointF(0.0f, 1.0f-(float)((val-0.75)*4.0));
				}
			}
        }

		public PointF[] Vertices {
			get { return m_verts; }
		}
    }
    // Effect and configdialog
    internal class EOPolygonalTransparency : Effect
    {
        public EOPolygonalTransparency()
            : base("Polygonal Transparency",
            null,
            "Transparency",
            EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EOPTConfigDialog();
        }

        /// <summary>
        /// Scales each pixel's alpha by how much of it lies inside the polygon (the token's
        /// vertices stretched over the image), or outside it when Invert is set. With Feather the
        /// inside fades out towards the edges over FeatherRadius pixels.
        /// </summary>
        public override unsafe void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            EOPTConfigToken token = (EOPTConfigToken)parameters;
            Surface dst = dstArgs.Surface;
            Surface src = srcArgs.Surface;

            // A region of its own for each call, since the region caches the last scanline.
            TELSABEX.PolygonalRegion2D region = new TELSABEX.PolygonalRegion2D();
            foreach (PointF vert in token.Vertices)
            {
                region.AddPoint(vert.X * src.Width, vert.Y * src.Height);
            }

            // Holds one slot per source column, indexed by absolute x, so it fits any rectangle;
            // ArePointsIn overwrites it for each row.
            double[] coverage = new double[src.Width];
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle roi = rois[i];
                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    region.ArePointsIn(y, coverage);
                    // dstPtr starts at the rectangle's left edge and moves one pixel per x, while
                    // the source is read by coordinates.
                    ColorBgra* dstPtr = dst.GetPointAddress(roi.Left, y);
                    for (int x = roi.Left; x < roi.Right; ++x)
                    {
                        // Coverage is clamped to 0..1, so keep also stays in 0..1 and alpha can
                        // only shrink.
                        double inside = Math.Max(0.0, Math.Min(1.0, coverage[x]));
                        // The feather weight is looked up only for pixels with some coverage,
                        // because multiplying zero by it would change nothing.
                        if (token.Feather && inside > 0.0)
                        {
                            inside *= region.GetPointFeatherWeight(x, y, token.FeatherRadius);
                        }
                        // Adding 0.5 before the byte cast rounds to nearest: alpha 200 with keep
                        // 0.25 gives 50.5, stored as 50. Full alpha 255 with keep 1 gives 255.5,
                        // which truncates to 255, so the byte cannot overflow.
                        double keep = token.Invert ? 1.0 - inside : inside;
                        ColorBgra pixel = src.GetPoint(x, y);
                        *dstPtr = pixel.NewAlpha((byte)(pixel.A * keep + 0.5));
                        ++dstPtr;
                    }
                }
            }
        }
    }
}
