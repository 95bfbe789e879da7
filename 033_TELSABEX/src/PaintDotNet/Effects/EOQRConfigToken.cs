/*
 * Holds the control polygon for a Paint.NET effect as parallel arrays of positions and texture
 * coordinates, both starting in the unit square, plus feather settings. Reinit resets the arrays
 * to a 4- or 8-point square and replaces the region with a fresh empty one, so Region stays empty
 * until BuildRegion fills it from the arrays. Clone goes through the copy constructor, which gives
 * the copy its own arrays and its own region object.
 */
using System;
using System.Drawing;


namespace PaintDotNet.Effects
{
    internal class EOQRConfigToken : EffectConfigToken
    {
        #region Config Tokens
        /// <summary>
        /// BuildRegion pairs entry i here with tcoords[i], so both arrays must keep the same
        /// length.
        /// </summary>
        public PointF[] m_verts;
        public PointF[] tcoords;
        private TELSABEX.PolygonalRegion2D prgn;
        public bool Feather;
        public float FeatherRadius;
        #endregion

        //creates a quad or octagon 0th ctrl pt at bottom left, others CCW
        public EOQRConfigToken(int controlPoints)
        {
            Feather = false;
            FeatherRadius = 10;
            Reinit(controlPoints);
        }


        /// <summary>
        /// PointF is a value type, so the element-wise loop leaves the copy's arrays independent of
        /// the source; moving a vertex on one token does not move the other.
        /// </summary>
        protected EOQRConfigToken(EOQRConfigToken copyMe)
        {
            int vertCount = copyMe.m_verts.Length;
            prgn = new TELSABEX.PolygonalRegion2D(copyMe.prgn);
            m_verts = new PointF[vertCount];
            tcoords = new PointF[vertCount];
            Feather = copyMe.Feather;
            FeatherRadius = copyMe.FeatherRadius;
            for (int i = 0; i < copyMe.m_verts.Length; i++)
            {
                this.m_verts[i] = copyMe.m_verts[i];
                this.tcoords[i] = copyMe.tcoords[i];
            }
        }

        public TELSABEX.PolygonalRegion2D BuildRegion()
        {
            int i;
            int sides = m_verts.Length;
            // Clearing first keeps repeated calls from appending a second copy of the polygon to
            // the same region object.
            prgn.Clear();
            for (i = 0; i < sides; i++)
            {
                prgn.AddVertex(m_verts[i].X, m_verts[i].Y, 
                               tcoords[i].X, tcoords[i].Y);
            }
            return prgn;
        }


        public override object Clone()
        {
            return new EOQRConfigToken(this);
        }

        /// <summary>
        /// Returns the stored region without rebuilding it, so after Reinit or an edit to the
        /// arrays it matches them only once BuildRegion has run.
        /// </summary>
        public TELSABEX.PolygonalRegion2D Region
        {
            get
            {
                return prgn;
            }
        }

        public void Reinit(int controlPoints)
        {
            switch (controlPoints)
            {
                case 4:
                case 8:
                    prgn = new TELSABEX.PolygonalRegion2D();
                    m_verts = new System.Drawing.PointF[controlPoints];
                    tcoords = new System.Drawing.PointF[controlPoints];
                    if (controlPoints == 4)
                    {
                        m_verts[0] = new PointF(0f,0f);
                        m_verts[1] = new PointF(1f, 0f);
                        m_verts[2] = new PointF(1f, 1f);
                        m_verts[3] = new PointF(0f, 1f);
                        tcoords[0] = new PointF(0f, 0f);
                        tcoords[1] = new PointF(1f, 0f);
                        tcoords[2] = new PointF(1f, 1f);
                        tcoords[3] = new PointF(0f, 1f);
                        
                    }
                    else
                    {
                        // Corners and side midpoints alternate: index 1 at (0.5, 0) lies halfway
                        // between (0, 0) and (1, 0).
                        m_verts[0] = new PointF(0f, 0f);
                        m_verts[1] = new PointF(0.5f, 0f);
                        m_verts[2] = new PointF(1f, 0f);
                        m_verts[3] = new PointF(1f, 0.5f);
                        m_verts[4] = new PointF(1f, 1f);
                        m_verts[5] = new PointF(0.5f, 1f);
                        m_verts[6] = new PointF(0f, 1f);
                        m_verts[7] = new PointF(0f, 0.5f);
                        tcoords[0] = new PointF(0f, 0f);
                        tcoords[1] = new PointF(0.5f, 0f);
                        tcoords[2] = new PointF(1f, 0f);
                        tcoords[3] = new PointF(1f, 0.5f);
                        tcoords[4] = new PointF(1f, 1f);
                        tcoords[5] = new PointF(0.5f, 1f);
                        tcoords[6] = new PointF(0f, 1f);
                        tcoords[7] = new PointF(0f, 0.5f);
                    }
                    break;
                // Any count other than 4 or 8 throws before anything is assigned, so an existing
                // token keeps its previous arrays and region.
                default:
                    throw new ArgumentException(String.Format("Invalid number of polygon control points: {0}." +
                        "This number must be 4 or 8.", controlPoints));
            }//switch
        }//ReInit
    }//token class
}//namespace
