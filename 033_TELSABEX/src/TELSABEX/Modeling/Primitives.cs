using System;
using TELSABEX.Modeling;

namespace TELSABEX.Modeling
{
    internal static class Primitives
    {
        private const double c_2PI = 2 * Math.PI;

        #region Miscellaneous
        public enum Facing
        {
            Inward,
            Outward
        }
        #endregion

        #region DoSphere
        public enum TextureMode
        {
            Once,	//texture stretched exactly once over the object
            Repeat	//texture repeated on every face
        }

        public static void CreateSphere(
            Model.Group destGroup, 
            float radius,
            int slices, 
            int stacks, 
            TextureMode texMode, 
            Vector3D center, 
            float4 clr)
        {
            // The sphere needs at least two stacks, which gives the two polar fans meeting at the
            // equator, and at least three slices, so each fan has some area.
            if (stacks < 2 || slices < 3)
                throw new ArgumentException("Stacks must be greater than 2 and slices greater than 3 to create a sphere");

            float fRadius = radius;
            int i, j;
            // Angles run downward from 2π by angleInc. On the last slice the end angle is snapped
            // back to exactly 2π, so the seam reuses the first vertex's angle and leaves no gap
            // from accumulated rounding.
            double angleInc = c_2PI / slices;
            double x = c_2PI;
            double stackInc = Math.PI / stacks;
            // y is the latitude, starting at the north pole (π/2) and decreasing by stackInc per
            // ring. For example, stacks = 4 puts the rings at π/4, 0 and -π/4.
            double y = Math.PI / 2.0;
            float fSin, fSin0, fSin1, fSin2;	//these variables hold pre-calculated sines
            Vector3D v0 = new Vector3D();	//v0, v1, v2 and v3 will be used to store the points of the triangles we create
            Vector3D v1 = new Vector3D();
            Vector3D v2 = new Vector3D();
            Vector3D v3 = new Vector3D();
            Vector3D n0 = new Vector3D();	//these normal vectors will be used by the individual triangles
            Vector3D n1 = new Vector3D();
            Vector3D n2 = new Vector3D();
            Vector3D n3 = new Vector3D();
            Vector3D no = new Vector3D();	//these are used to calculate normals

            v0 = new Vector3D(0.0f, radius, 0.0f);	//this is the northern-most triangle fan
            no = new Vector3D(0, 1, 0);

            fSin1 = radius * (float)Math.Sin(y - stackInc);	//calculate points and normals for northern fan
            v1.Y = fSin1;
            v2.Y = fSin1;
            // This is the ring radius at height v1.Y, from r² = x² + z² + y². With radius 2 and y
            // = √2, fSin = √2.
            fSin = (float)Math.Sqrt(radius * radius - v1.Y * v1.Y);
            for (j = 0; j < slices; j++)
            {
                double x2 = x - angleInc;
                if (j == slices - 1)
                    x2 = c_2PI;
                v1.X = fSin * (float)Math.Cos(x);
                v1.Z = fSin * (float)Math.Sin(x);
                v2.X = fSin * (float)Math.Cos(x2);
                v2.Z = fSin * (float)Math.Sin(x2);

                // On the fans, normals are the ring points scaled to unit length. The pole normal
                // no is the axis itself.
                n1 = v1;
                n1.Normalize();
                n2 = v2;
                n2.Normalize();

                float tu, tu1, tv, tv1;
                if (texMode == TextureMode.Once)
                {
                    tu = (float)j / slices;
                    tu1 = (float)(j + 1f) / slices;
                    // The northern fan is always stack row 0, so tv spans 0 to 1/stacks.
                    tv = (float)0 / stacks;
                    tv1 = (float)(0 + 1f) / stacks;
                }
                else
                {
                    tu = 0f;
                    tu1 = 1f;
                    tv = 0f;
                    tv1 = 1f;
                }
                destGroup.AddTriangle(v0 + center, v1 + center, v2 + center, no, n1, n2, new Vector2D(tu, tv), new Vector2D(tu, tv1), new Vector2D(tu1, tv1), clr, clr, clr);

                x = x2;
            }

            // Leaves y on the first ring below the pole, which is the top edge of the first band
            // in the middle loop.
            y -= stackInc;
            //end of the northern-most triangle fan

            //these are the stacks between the two triangle fans. We have to create triangles now not fans.
            for (i = 1; i < stacks - 1; i++)
            {
                x = c_2PI;
                for (j = 0; j < slices; j++)
                {
                    double x2 = x - angleInc;
                    if (j == slices - 1)
                        x2 = c_2PI;

                    //pre-calculate sines to avoid clutter later
                    fSin = radius * (float)Math.Sin(y);
                    fSin0 = radius * (float)Math.Sin(y - stackInc);

                    // This ring radius goes with height fSin. The same computation follows for the
                    // lower ring at fSin0.
                    fRadius = (float)Math.Sqrt(radius * radius - fSin * fSin);
                    v0.Set(fRadius * (float)Math.Cos(x), fSin, fRadius * (float)Math.Sin(x));
                    v1.Set(fRadius * (float)Math.Cos(x2), fSin, fRadius * (float)Math.Sin(x2));

                    fRadius = (float)Math.Sqrt(radius * radius - fSin0 * fSin0);
                    v2.Set(fRadius * (float)Math.Cos(x), fSin0, fRadius * (float)Math.Sin(x));
                    v3.Set(fRadius * (float)Math.Cos(x2), fSin0, fRadius * (float)Math.Sin(x2));

                    //the normals point from the sphere to the same points on a sphere with a radius one larger
                    radius++;

                    fSin1 = radius * (float)Math.Sin(y);
                    fSin2 = radius * (float)Math.Sin(y - stackInc);

                    fRadius = (float)Math.Sqrt(radius * radius - fSin1 * fSin1);
                    n0.Set(fRadius * (float)Math.Cos(x), fSin1, fRadius * (float)Math.Sin(x));
                    n1.Set(fRadius * (float)Math.Cos(x2), fSin1, fRadius * (float)Math.Sin(x2));

                    fRadius = (float)Math.Sqrt(radius * radius - fSin2 * fSin2);
                    n2.Set(fRadius * (float)Math.Cos(x), fSin2, fRadius * (float)Math.Sin(x));
                    n3.Set(fRadius * (float)Math.Cos(x2), fSin2, fRadius * (float)Math.Sin(x2));

                    n0 -= v0;
                    n1 -= v1;
                    n2 -= v2;
                    n3 -= v3;

                    // Puts radius back. Without this, each band would grow the sphere by one unit.
                    radius--;

                    //we have to do textures differently if texMode is once
                    float tu, tu1, tv, tv1;
                    if (texMode == TextureMode.Once)
                    {
                        tu = (float)j / slices;
                        tu1 = (float)(j + 1) / slices;
                        tv = (float)i / stacks;
                        tv1 = (float)(i + 1) / stacks;
                    }
                    else
                    {
                        tu = 0f;
                        tu1 = 1f;
                        tv = 0f;
                        tv1 = 1f;
                    }

                    // Each band cell is two triangles sharing the v1–v2 diagonal. The vertex order
                    // v0, v2, v1 keeps the winding consistent with the fans.
                    destGroup.AddTriangle(v0 + center, v2 + center, v1 + center, n0, n2, n1, new Vector2D(tu, tv), new Vector2D(tu, tv1), new Vector2D(tu1, tv), clr, clr, clr);
                    destGroup.AddTriangle(v1 + center, v2 + center, v3 + center, n1, n2, n3, new Vector2D(tu1, tv), new Vector2D(tu, tv1), new Vector2D(tu1, tv1), clr, clr, clr);

                    x = x2;
                }

                y -= stackInc;
            }

            // After the middle loop, y is one stackInc below the last band's lower ring. Stepping
            // it back up makes sin(y - stackInc) land on that lower ring, so the southern fan
            // joins the band exactly. With stacks = 2, this returns y to π/2 and the fan meets the
            // equator.
            x = c_2PI;
            y += stackInc;

            //this is the southern-most triangle fan
            v0 = new Vector3D(0.0f, -radius, 0.0f);
            no = new Vector3D(0, -1, 0);

            // v1 and v2 trade roles here compared with the northern fan. This reverses the winding
            // so the southern triangles face outward as seen from below.
            v2.Y = v1.Y = radius * (float)Math.Sin(y - stackInc);	//calculate points and normals for southern fan - reverse the points by switching v1 and v2
            fRadius = (float)Math.Sqrt(radius * radius - v1.Y * v1.Y);
            for (j = 0; j < slices; j++)
            {
                double x2 = x - angleInc;
                if (j == slices - 1)
                    x2 = c_2PI;

                v2.X = fRadius * (float)Math.Cos(x);
                v2.Z = fRadius * (float)Math.Sin(x);
                v1.X = fRadius * (float)Math.Cos(x2);
                v1.Z = fRadius * (float)Math.Sin(x2);

                n1 = v1;
                n1.Normalize();
                n2 = v2;
                n2.Normalize();

                //we have to do textures differently if texMode is once
                float tu, tu1, tv, tv1;
                if (texMode == TextureMode.Once)
                {
                    tu = (float)j / slices;
                    tu1 = (float)(j + 1) / slices;
                    // i holds its post-loop value here: stacks - 1, or 1 when stacks = 2. The fan
                    // therefore takes the last texture row.
                    tv = (float)i / stacks;
                    tv1 = (float)(i + 1) / stacks;
                }
                else
                {
                    tu = 0f;
                    tu1 = 1f;
                    tv = 0f;
                    tv1 = 1f;
                }
                destGroup.AddTriangle(v0 + center, v1 + center, v2 + center, no, n1, n2, new Vector2D(tu, tv), new Vector2D(tu, tv1), new Vector2D(tu1, tv1), clr, clr, clr);

                x = x2;
            }
            //end of the southern-most triangle fan

        }			// End doSphere
        #endregion

        #region DrawCircle
        public enum CullMode
        {
            /// <summary>
            /// The cull mode selects both the vertex order and the sign of the Y normal for the
            /// flat shapes below. CCW produces +Y normals, and CW produces -Y normals with reversed
            /// order.
            /// </summary>
            CW,		//clockwise culling (front face is in front when camera is dead ahead of center of circle/polygon with yaw and pitch set to 0
            CCW		//counter-clockwise culling (front face is in front when camera is dead ahead of center of circle/polygon with yaw and pitch set to 0
        }

        /// <summary>
        /// Creates a circle on the XZ plane
        /// </summary>
        /// <param name="destGroup">The group in which to store the circle</param>
        /// <param name="radius">The radius of the circle</param>
        /// <param name="slices">Determines the smoothness of the circle. Must be > 2</param>
        /// <param name="center">The coordinates of the center of the circle</param>
        /// <param name="color">The color of the circle</param>
        public static void CreateCircle(Model.Group destGroup, float radius, int slices, Vector3D center, float4 color, CullMode cullmode)
        {
            if (slices < 3)
                throw new ArgumentException("A circle must have at least 3 slices");

            double angleInc = c_2PI / slices;
            double angle = c_2PI, newAngle;
            float x1, y1, x2, y2, x3, y3, x4, y4;

            for (int i = 0; i < slices; i++)
            {
                newAngle = angle - angleInc;
                if (i == slices - 1)
                    newAngle = c_2PI;	//the last point closes the circle at exactly pi*2

                // Maps the unit circle into the texture square: cos/2 + 0.5 lies in [0, 1], and
                // the fan center takes (0.5, 0.5). At angle 0 that gives (1, 0.5).
                x1 = (float)Math.Cos(angle)/2 + 0.5f;
                y1 = (float)Math.Sin(angle)/2 + 0.5f;
                x2 = (float)Math.Cos(newAngle)/2;
                y2 = (float)Math.Sin(newAngle)/2;
                x2 += 0.5f;
                y2 += 0.5f;

                x3 = radius * (float)Math.Cos(angle);
                y3 = radius * (float)Math.Sin(angle);
                x4 = radius * (float)Math.Cos(newAngle);
                y4 = radius * (float)Math.Sin(newAngle);

                // The CCW and CW branches emit the same triangle with opposite vertex order and
                // opposite normal, so exactly one side of the disc faces the viewer.
                if (CullMode.CCW == cullmode)
                {
                    Vector3D normal = Vector3D.UnitPositiveY;
                    destGroup.AddTriangle(
                        new Vector3D(x3, 0, y3) + center,
                        new Vector3D(x4, 0, y4) + center,
                        center,
                        normal, normal, normal,
                        new Vector2D(x1, y1), new Vector2D(x2, y2), new Vector2D(0.5f, 0.5f),
                        color, color, color);
                }
                else
                {
                    Vector3D normal = Vector3D.UnitNegativeY;
                    destGroup.AddTriangle(
                        new Vector3D(x4, 0, y4) + center,
                        new Vector3D(x3, 0, y3) + center,
                        center,
                        normal, normal, normal,
                        new Vector2D(x2, y2), new Vector2D(x1, y1), new Vector2D(0.5f, 0.5f),
                        color, color, color);
                }

                angle = newAngle;
            }
        }
        #endregion

        #region CreateCoil
        /// <summary>
        /// Creates a tube that spirals in a circle (or polygon if slicesPerTurn isn't large enough)
        /// </summary>
        /// <param name="destGroup">Destination group for the coil</param>
        /// <param name="innerRadius">Inner radius of the tube/coil</param>
        /// <param name="outerRadius">Outer radius of the tube/coil</param>
        /// <param name="height">The height of the coil. It is positioned along the Y axis</param>
        /// <param name="turnCount">The number of turns the coil should make</param>
        /// <param name="slicesPerTurn">The number of tube sections in each turn of the coil.</param>
        /// <param name="stacks">Determines the smoothness of the coil. Higher value gives more vertices per coil.</param>
        /// <param name="texMode">Determines whether the texture repeats or maps exactly once across the object</param>
        /// <param name="center">Center of the coil</param>
        public static void CreateCoil(Model.Group destGroup, float innerRadius, float outerRadius, float height, int turnCount, int slicesPerTurn, int stacks, TextureMode texMode, Vector3D center, float4 clr)
        {
            if (turnCount <= 0)
                throw new ArgumentException("Turn count for a coil must be greater than zero.");

            float heightHalf = height / 2.0f;
            // radiusIn is the tube's own radius, and the tube cross-section spans from innerRadius
            // to outerRadius. For example, inner 2 and outer 6 give radiusIn = 2.
            float radiusIn = (outerRadius - innerRadius) / 2.0f;
            // This is a second tube that is one unit larger on each side and shares the same
            // centre line. It runs from innerRadius - 1 to outerRadius + 1, so radiusOut =
            // radiusIn + 1. Normals are taken as offsets from the surface to this tube.
            float radiusOut = (outerRadius + 1 - (innerRadius - 1)) / 2.0f;

            double angleInc = c_2PI / stacks;
            double angleStart = c_2PI;

            Vector3D v0 = new Vector3D();
            Vector3D v1 = new Vector3D();
            Vector3D v2 = new Vector3D();
            Vector3D v3 = new Vector3D();
            Vector3D normal0 = new Vector3D();
            Vector3D normal1 = new Vector3D();
            Vector3D normal2 = new Vector3D();
            Vector3D normal3 = new Vector3D();
            Vector2D texture0 = new Vector2D();
            Vector2D texture1 = new Vector2D();
            Vector2D texture2 = new Vector2D();
            Vector2D texture3 = new Vector2D();

            // Sections are numbered across all turns, so i also sets the height. The angle around
            // the coil repeats every slicesPerTurn sections.
            for (int i = 0; i < turnCount * slicesPerTurn; i++)
            {
                double a0 = ((double)(i % slicesPerTurn)) / slicesPerTurn * c_2PI;
                // The modulo wraps the last section of a turn back to angle 0, so the turn closes
                // on its first vertex.
                double a1 = ((double)((i + 1) % slicesPerTurn)) / slicesPerTurn * c_2PI;
                // The height rises by height / (turnCount * slicesPerTurn) per section. For
                // example, height 10 with 2 turns of 5 sections gives 1 unit per section, starting
                // at -5.
                double yLevel0 = ((double)i) / (turnCount * slicesPerTurn) * height - heightHalf;
                double yLevel1 = ((double)(i + 1)) / (turnCount * slicesPerTurn) * height - heightHalf;
                angleStart = c_2PI;
                float fRadius, xRadius, yRadius, tu, tv, tu1, tv1;

                //this for loop does one cylindrical section of the coil at yLevel0 and yLevel1
                for (int j = 0; j < stacks; j++)
                {
                    double angleEnd = angleStart - angleInc;
                    if (j == stacks - 1)
                        angleEnd = c_2PI;

                    // Top Shell - 4 verts
                    // Vert 0
                    fRadius = radiusIn * (float)Math.Cos(angleStart) * -1.0f + radiusIn + innerRadius;
                    v0.X = fRadius * (float)Math.Cos(a0);
                    v0.Y = radiusIn * (float)Math.Sin(angleStart) + (float)yLevel0;
                    v0.Z = fRadius * (float)Math.Sin(a0);

                    // Vert 1
                    fRadius = radiusIn * (float)Math.Cos(angleEnd) * -1.0f + radiusIn + innerRadius;
                    v1.X = fRadius * (float)Math.Cos(a0);
                    v1.Y = radiusIn * (float)Math.Sin(angleEnd) + (float)yLevel0;
                    v1.Z = fRadius * (float)Math.Sin(a0);

                    // Vert 2
                    fRadius = radiusIn * (float)Math.Cos(angleStart) * -1.0f + radiusIn + innerRadius;
                    v2.X = fRadius * (float)Math.Cos(a1);
                    v2.Y = radiusIn * (float)Math.Sin(angleStart) + (float)yLevel1;
                    v2.Z = fRadius * (float)Math.Sin(a1);

                    // Vert 3
                    fRadius = radiusIn * (float)Math.Cos(angleEnd) * -1.0f + radiusIn + innerRadius;
                    v3.X = fRadius * (float)Math.Cos(a1);
                    v3.Y = radiusIn * (float)Math.Sin(angleEnd) + (float)yLevel1;
                    v3.Z = fRadius * (float)Math.Sin(a1);

                    // Outter shell - 4 verts
                    // Vert 5
                    fRadius = radiusOut * (float)Math.Cos(angleEnd) * -1.0f + radiusOut + (innerRadius - 1);
                    normal3.X = fRadius * (float)Math.Cos(a1);
                    normal3.Y = (radiusIn + 1) * (float)Math.Sin(angleEnd) + (float)yLevel1;
                    normal3.Z = fRadius * (float)Math.Sin(a1);
                    normal3 -= v3;

                    // Vert 4
                    fRadius = radiusOut * (float)Math.Cos(angleStart) * -1.0f + radiusOut + (innerRadius - 1);
                    normal1.X = fRadius * (float)Math.Cos(a0);
                    normal1.Y = (radiusIn + 1) * (float)Math.Sin(angleStart) + (float)yLevel0;
                    normal1.Z = fRadius * (float)Math.Sin(a0);
                    normal1 -= v0;

                    // Vert 6
                    fRadius = radiusOut * (float)Math.Cos(angleEnd) * -1.0f + radiusOut + (innerRadius - 1);
                    normal2.X = fRadius * (float)Math.Cos(a0) - v1.X;
                    normal2.Y = (radiusIn + 1) * (float)Math.Sin(angleEnd) + (float)yLevel0 - v1.Y;
                    normal2.Z = fRadius * (float)Math.Sin(a0) - v1.Z;

                    // Vert 7
                    fRadius = radiusOut * (float)Math.Cos(angleStart) * -1.0f + radiusOut + (innerRadius - 1);
                    normal0.X = fRadius * (float)Math.Cos(a1) - v2.X;
                    normal0.Y = (radiusIn + 1) * (float)Math.Sin(angleStart) + (float)yLevel1 - v2.Y;
                    normal0.Z = fRadius * (float)Math.Sin(a1) - v2.Z;
                    // Normal is flipped because this is the outter shell.

                    // Textures - If the Texture Mode is Once, we do the textures differently.

                    if (texMode == TextureMode.Once)
                    {
                        xRadius = (float)j / stacks;
                        // In Once mode, u runs around the tube cross-section and v runs along one
                        // turn. The texture therefore repeats once per turn rather than once over
                        // the whole coil.
                        yRadius = (float)(i % slicesPerTurn) / slicesPerTurn;
                        tu = (float)(j + 1) / stacks;
                        tv = (float)((i + 1) % slicesPerTurn) / slicesPerTurn;

                        texture0.Set(xRadius, yRadius);
                        texture1.Set(xRadius, tv);
                        texture2.Set(tu, yRadius);
                        texture3.Set(tu, tv);
                    }
                    else
                    {
                        texture0.Set(0.0f, 0.0f);
                        texture1.Set(0.0f, 1.0f);
                        texture2.Set(1.0f, 0.0f);
                        texture3.Set(1.0f, 1.0f);
                    }

                    //draw a quad
                    v0 += center;
                    v1 += center;
                    v2 += center;
                    v3 += center;
                    // The offsets from the surface to the larger tube are reversed before use,
                    // which matches the quad's vertex order.
                    normal0.FlipDirection();
                    normal1.FlipDirection();
                    normal2.FlipDirection();
                    normal3.FlipDirection();

                    // The corner order v0, v1, v3, v2 walks the quad around its edge rather than
                    // across the diagonal. Each normal is paired with the vertex it was computed
                    // against.
                    destGroup.AddQuad(v0, v1, v3, v2, normal1, normal2, normal3, normal0, texture0, texture1, texture3, texture2, clr);

                    angleStart = angleEnd;
                }
            }
        }
        #endregion
        
        #region CreateCone

        /// <summary>
        /// Creates a cone standing on the XZ plane with its tip along the Y axis
        /// </summary>
        /// <param name="destGroup">The group in which the cone will be stored</param>
        /// <param name="radius">The radius of the base of the cone</param>
        /// <param name="height">The height of the tip above the base</param>
        /// <param name="slices">Determines the smoothness of the cone. Must be > 2</param>
        /// <param name="center">The coordinates of the center of the base</param>
        /// <param name="color">The color of the cone</param>
        /// <param name="bottomCap">Whether to close the base with a circle</param>
        public static void CreateCone(Model.Group destGroup, float radius, float height, int slices, Vector3D center, float4 color, bool bottomCap)
        {
            // Slices must be at least 3. The side is one triangle per slice, from two base points
            // up to the shared tip.
            if (slices < 3)
                throw new ArgumentException("A cone must have at least 3 slices");

            float tu, tv, tu1, tv1;
            Vector3D v0 = new Vector3D();
            Vector3D v1 = new Vector3D();
            Vector3D tip = new Vector3D(0, height, 0) + center;
            double angleInc = c_2PI / slices;
            double angle = c_2PI;

            for (int i = 0; i < slices; i++)
            {
                double newAngle = angle - angleInc;
                if (i == slices - 1)
                    newAngle = c_2PI;

                // Uses the same circular texture mapping as CreateCircle, with the tip at the
                // texture centre (0.5, 0.5).
                tu = (float)Math.Cos(angle) / 2 + 0.5f;
                tv = (float)Math.Sin(angle) / 2 + 0.5f;
                tu1 = (float)Math.Cos(newAngle) / 2 + 0.5f;
                tv1 = (float)Math.Sin(newAngle) / 2 + 0.5f;

                v0.Set(radius * (float)Math.Cos(angle), 0, radius * (float)Math.Sin(angle));
                v1.Set(radius * (float)Math.Cos(newAngle), 0, radius * (float)Math.Sin(newAngle));
                v0 += center;
                v1 += center;

                //the normals at the base point outward, the normal at the tip lies between them and the Y axis
                Vector3D n0 = v0 - center;
                n0.Normalize();
                Vector3D n1 = v1 - center;
                n1.Normalize();
                // The tip is shared by all slices, so its normal is computed per triangle. It is
                // the average of that slice's two base normals, blended halfway toward +Y.
                Vector3D nTip = ((n0 + n1) / 2 + Vector3D.UnitPositiveY) / 2;
                nTip.Normalize();

                destGroup.AddTriangle(v0, v1, tip, n0, n1, nTip, new Vector2D(tu, tv), new Vector2D(tu1, tv1), new Vector2D(0.5f, 0.5f), color, color, color);

                angle = newAngle;
            }

            // The cap is built clockwise so its -Y face points down, away from the cone's inside.
            if (bottomCap)
                CreateCircle(destGroup, radius, slices, center, color, CullMode.CW);
        }
        #endregion

        #region CreateRing

        /// <summary>
        /// Creates a ring that has no depth in the XZ plane
        /// </summary>
        /// <param name="destGroup">The group in which the ring of triangles will be stored</param>
        /// <param name="innerRadius">Inner radius of the ring</param>
        /// <param name="outerRadius">Outer radius of the ring</param>
        /// <param name="slices">Determines the smoothness of the ring. Must be > 2</param>
        /// <param name="center">The coordinates of the center of the ring</param>
        /// <param name="color">The color of the ring</param>
        public static void CreateRing(Model.Group destGroup, float innerRadius, float outerRadius, int slices, Vector3D center, float4 color, CullMode cullmode)
        {
            if (slices < 3)
                throw new ArgumentException("A circle must have at least 3 slices");

            double angleInc = c_2PI / slices;
            // Angles start at 2π and decrease. On the last step newAngle is snapped to exactly 2π
            // so the ring closes on its first edge.
            double angle = c_2PI, newAngle; //angle = current angle, newangle = next angle pair along circle, and angleInc is difference between angle and newAngle
            float x1, y1, x2, y2, xs, ys, xsn, ysn; //xs stands for xstart which is the inner radius and xsn is for the next angle on the inner radius

            for (int i = 0; i < slices; i++)
            {
                newAngle = angle - angleInc;
                if (i == slices - 1)
                    newAngle = c_2PI;	//the last point closes the ring at exactly pi*2

                // Texture coordinates are computed for the unit circle here, but the quads below
                // are given no texture coordinates.
                x1 = (float)Math.Cos(angle) / 2f;
                y1 = (float)Math.Sin(angle) / 2f;
                x2 = (float)Math.Cos(newAngle) / 2f;
                y2 = (float)Math.Sin(newAngle) / 2f;
                x1 += 0.5f;
                y1 += 0.5f;
                x2 += 0.5f;
                y2 += 0.5f;
                
                xs = innerRadius * (float)Math.Cos(angle);
                ys = innerRadius * (float)Math.Sin(angle);
                xsn = innerRadius * (float)Math.Cos(newAngle);
                ysn = innerRadius * (float)Math.Sin(newAngle);

                float xt, yt, xtn, ytn;
                // Note the pairing: xt/yt take newAngle and xtn/ytn take angle, which is the
                // reverse of the inner pair. The quad orders below depend on this.
                xt = outerRadius * (float)Math.Cos(newAngle);
                yt = outerRadius * (float)Math.Sin(newAngle);
                xtn = outerRadius * (float)Math.Cos(angle);
                ytn = outerRadius * (float)Math.Sin(angle);

                // Each slice is one quad between the inner and outer circles. The CCW and CW
                // branches list the same four corners in opposite order, with opposite normals.
                if (CullMode.CCW == cullmode)
                {
                    Vector3D normal = Vector3D.UnitPositiveY;
                    destGroup.AddQuad(
                        new Vector3D(xtn, 0, ytn) + center,
                        new Vector3D(xt, 0, yt) + center,
                        new Vector3D(xsn, 0, ysn) + center,
                        new Vector3D(xs, 0, ys) + center,
                        normal, normal, normal, normal, color);
                }
                else
                {
                    Vector3D normal = Vector3D.UnitNegativeY;
                    destGroup.AddQuad(
                        new Vector3D(xs, 0, ys) + center,
                        new Vector3D(xsn, 0, ysn) + center,
                        new Vector3D(xt, 0, yt) + center,
                        new Vector3D(xtn, 0, ytn) + center,
                        normal, normal, normal, normal, color);
                }

                angle = newAngle;
            }
        }
        #endregion

        /// <summary>
        /// Creates a three-dimensional star shape on the XZ plane
        /// </summary>
        /// <param name="destGroup">The group in which the star will be stored</param>
        /// <param name="radius">The radius of the star</param>
        /// <param name="points">Determines the number of points. Must be > 2</param>
        /// <param name="center">The coordinates of the center of the star</param>
        /// <param name="color">The color of the star</param>
        public static void CreateStar(Model.Group destGroup, float radius, int points, Vector3D center, float4 color, CullMode cullmode)
        {
            if (points < 3)
                throw new ArgumentException("A star must have at least 3 points");

            // All star vertices share this zero texture coordinate.
            Vector2D tex = new Vector2D();  //current texture being used

            double angleInc = c_2PI / points;
            double angle = c_2PI;
            double newAngle;
            // Notches sit at half the tip radius. Each point is a centre triangle plus a spike
            // triangle, and the tip x3 lies halfway between the two notch angles.
            float innerRadius = radius / 2.0f;
            float x1, y1, x2, y2, x3, y3;
            int i;

            for (i = 0; i < points; i++)
            {
                newAngle = angle - angleInc;
                if (i == points - 1)
                    newAngle = c_2PI;
                x1 = innerRadius * (float)Math.Cos(angle);
                y1 = innerRadius * (float)Math.Sin(angle);
                x2 = innerRadius * (float)Math.Cos(newAngle);
                y2 = innerRadius * (float)Math.Sin(newAngle);
                x3 = radius * (float)Math.Cos(angle - angleInc / 2);
                y3 = radius * (float)Math.Sin(angle - angleInc / 2);

                // The two branches emit the same pair of triangles with reversed winding and
                // opposite Y normals.
                if (CullMode.CCW == cullmode)
                {
                    Vector3D normal = Vector3D.UnitPositiveY;
                    destGroup.AddTriangle(
                        new Vector3D(x1, 0, y1) + center,
                        new Vector3D(x2, 0, y2) + center,
                        center,
                        normal, normal, normal,
                        tex, tex, tex,
                        color, color, color
                        );

                    destGroup.AddTriangle(
                        new Vector3D(x1, 0, y1) + center,
                        new Vector3D(x3, 0, y3) + center,
                        new Vector3D(x2, 0, y2) + center,
                        normal, normal, normal,
                        tex, tex, tex,
                        color, color, color
                        );
                }
                else
                {
                    Vector3D normal = Vector3D.UnitNegativeY;
                    destGroup.AddTriangle(
                        new Vector3D(x2, 0, y2) + center,
                        new Vector3D(x1, 0, y1) + center,
                        center,
                        normal, normal, normal,
                        tex, tex, tex,
                        color, color, color);

                    destGroup.AddTriangle(
                        new Vector3D(x2, 0, y2) + center,
                        new Vector3D(x3, 0, y3) + center,
                        new Vector3D(x1, 0, y1) + center,
                        normal, normal, normal,
                        tex, tex, tex,
                        color, color, color);
                }

                angle = newAngle;
            }

        }			// End drawStar

        /// <summary>
        /// The torus uses the same construction as CreateCoil without the rise. slices go around
        /// the main ring and stacks go around the pipe. Inward facing flips the normals and
        /// reverses the winding.
        /// </summary>
        public static void CreateTorus(Model.Group destGroup, float innerRadius, float outerRadius, int slices, int stacks, TextureMode texMode, Vector3D center, Facing facing, float4 clr)
        {
            double x = c_2PI;

            float pipeRadius = (outerRadius - innerRadius) / 2.0f;
            // This equals pipeRadius + 1. The larger pipe spans innerRadius - 1 to outerRadius + 1
            // around the same centre circle.
            float outerPipeRadius = (outerRadius + 1 - (innerRadius - 1)) / 2.0f;	//the normals point from the pipe to a slightly larger pipe
            int i, j;
            double angleInc = c_2PI / slices;
            double angleInc2 = c_2PI / stacks; //angleInc2 is the angle between two vertices around the pipe
            double y2 = c_2PI;

            float fRadius, fRadius1;
            float tx, ty, tx1, ty1;

            Vector3D a = new Vector3D();
            Vector3D b = new Vector3D();
            Vector3D c = new Vector3D();
            Vector3D d = new Vector3D();
            Vector3D n0 = new Vector3D();
            Vector3D n1 = new Vector3D();
            Vector3D n2 = new Vector3D();
            Vector3D n3 = new Vector3D();
            Vector2D t0 = new Vector2D();
            Vector2D t1 = new Vector2D();
            Vector2D t2 = new Vector2D();
            Vector2D t3 = new Vector2D();

            for (i = 0; i < slices; i++)
            {
                double x2 = x - angleInc;
                if (i == slices - 1)
                    x2 = c_2PI;	//last verticie should equal 2 * PI
                // The pipe angle restarts at 2π for every slice, so the corners of adjacent slices
                // line up.
                y2 = c_2PI;		//angle reset

                for (j = 0; j < stacks; j++)
                {
                    double y1 = y2 - angleInc2;
                    if (j == stacks - 1)
                        y1 = c_2PI;	//last verticie should equal 2 * PI

                    // This is the distance from the Y axis at pipe angle y2. It ranges from
                    // innerRadius (cos = 1) to outerRadius (cos = -1).
                    fRadius = pipeRadius * (float)Math.Cos(y2) * -1 + pipeRadius + innerRadius;
                    fRadius1 = pipeRadius * (float)Math.Cos(y1) * -1 + pipeRadius + innerRadius;
                    a.Set(fRadius * (float)Math.Cos(x), pipeRadius * (float)Math.Sin(y2), fRadius * (float)Math.Sin(x));
                    b.Set(fRadius1 * (float)Math.Cos(x), pipeRadius * (float)Math.Sin(y1), fRadius1 * (float)Math.Sin(x));
                    c.Set(fRadius * (float)Math.Cos(x2), pipeRadius * (float)Math.Sin(y2), fRadius * (float)Math.Sin(x2));
                    d.Set(fRadius1 * (float)Math.Cos(x2), pipeRadius * (float)Math.Sin(y1), fRadius1 * (float)Math.Sin(x2));

                    fRadius = outerPipeRadius * (float)Math.Cos(y2) * -1 + outerPipeRadius + (innerRadius - 1);
                    fRadius1 = outerPipeRadius * (float)Math.Cos(y1) * -1 + outerPipeRadius + (innerRadius - 1);
                    // Each normal is the offset from a surface corner to the matching corner on
                    // the larger pipe. It must be taken before the corners are moved by center.
                    n3.Set(fRadius1 * (float)Math.Cos(x2), (pipeRadius + 1) * (float)Math.Sin(y1), fRadius1 * (float)Math.Sin(x2));
                    n3 -= d;
                    n0.Set(fRadius * (float)Math.Cos(x), (pipeRadius + 1) * (float)Math.Sin(y2), fRadius * (float)Math.Sin(x));
                    n0 -= a;
                    n1.Set(fRadius1 * (float)Math.Cos(x), (pipeRadius + 1) * (float)Math.Sin(y1), fRadius1 * (float)Math.Sin(x));
                    n1 -= b;
                    n2.Set(fRadius * (float)Math.Cos(x2), (pipeRadius + 1) * (float)Math.Sin(y2), fRadius * (float)Math.Sin(x2));
                    n2 -= c;

                    if (texMode == TextureMode.Once)
                    {
                        tx = (float)j / stacks;
                        ty = (float)i / slices;
                        tx1 = (float)(j + 1) / stacks;
                        ty1 = (float)(i + 1) / slices;
                        t0.Set(tx, ty);
                        t1.Set(tx, ty1);
                        t2.Set(tx1, ty);
                        t3.Set(tx1, ty1);
                    }
                    else
                    {
                        t0.Set(0.0f, 0.0f);
                        t1.Set(0.0f, 1.0f);
                        t2.Set(1.0f, 0.0f);
                        t3.Set(1.0f, 1.0f);
                    }

                    a += center;
                    b += center;
                    c += center;
                    d += center;

                    // Both branches emit the same four corners. The inward branch negates the
                    // normals and walks the corners in the opposite direction.
                    if (Facing.Inward == facing)
                    {
                        n0.FlipDirection();
                        n1.FlipDirection();
                        n2.FlipDirection();
                        n3.FlipDirection();
                        destGroup.AddQuad(a, b, d, c, n0, n1, n3, n2, t0, t1, t3, t2, clr);
                    }
                    else
                    {
                        destGroup.AddQuad(c, d, b, a, n2, n3, n1, n0, t1, t3, t2, t0, clr);
                    }

                    y2 = y1;
                }
                x = x2;
            }

        }			// End doTorus

        public static void CreateCube(Model.Group destGroup, float width, float height, float depth, Vector3D center, Facing facing, uint color)
        {
            int i;
            // Face order is +Y, -Y, -X, +X, +Z, -Z. normals below must use the same order, and i/2
            // pairs opposite faces.
            Vector3D[] centers = new Vector3D[] { center + new Vector3D(0, height/2, 0), center - new Vector3D(0, height/2, 0), center - new Vector3D(width/2, 0, 0), center + new Vector3D(width/2, 0, 0), center + new Vector3D(0, 0, depth/2), center - new Vector3D(0, 0, depth/2) };

            Vector3D[] normals = new Vector3D[] { new Vector3D(0, 1, 0), new Vector3D(0, -1, 0), new Vector3D(-1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1), new Vector3D(0, 0, -1) };
            // The flipped normals are still axis unit vectors, so CreateRectangle accepts them.
            // They select the opposite winding from its table.
            if (Facing.Inward == facing)
                for (i = 0; i < normals.Length; i++)
                    normals[i].FlipDirection();

            // Indexed by i/2. The Y faces use width × depth, the X faces use height × depth
            // (height along Y, depth along Z), and the Z faces use width × height.
            float[] widths = new float[] { width, height, width };
            float[] heights = new float[] { depth, depth, height };

            for (i = 0; i < centers.Length; i++)
            {
                Model.Vertex[] rect = CreateRectangle(widths[i/2], heights[i/2], centers[i], normals[i], color);
                destGroup.AddVertices(rect, rect.Length);
            }
        }

        #region CreateCylinder

        /// <summary>
        /// Creates a three-dimensional cylinder on the XZ axis
        /// </summary>
        /// <param name="destGroup">The group in which the cylinder will be stored</param>
        /// <param name="radius">The radius of the cylinder</param>
        /// <param name="height">The vertical height of the cylinder</param>
        /// <param name="slices">Determines the smoothness of the cylinder in a circle</param>
        /// <param name="stacks">Determines the smoothness of the cylinder along the Y Axis</param>
        /// <param name="center">The coordinates of the center of the cylinder</param>
        /// <param name="color">The color of the cylinder</param>
        public static void CreateCylinder(Model.Group destGroup, float radius, float height, int slices, int stacks, Vector3D center, float4 color, CullMode cm, bool endCaps)
        {
            // At least 3 slices are needed to enclose area, and at least 1 stack to have any side
            // wall.
            if (slices < 3 || stacks < 1)
                throw new ArgumentException("Cylinders must have at least 3 slices and 1 stack");

            TextureMode texMode = TextureMode.Once;
            float halfhit = height / 2.0f;
            // The wall runs from -height/2 to +height/2 about center. The caps below sit at the
            // same two heights.
            float y = -halfhit; // move the tube down so that the cylinder is centered on its center point

            float tu, tu1, tv, tv1, yc, ycnext, height2; //height2 is the index of the current stack
            double angle, newAngle;
            int i, j;
            double angleInc = c_2PI / slices;
            
            // for each stack in a cylinder
            for (i = 0; i < stacks; i++)
            {
                angle = c_2PI;						// This resets for each stack
                // height2 is a float so that height2 / stacks is not integer division. For
                // example, stacks = 4 and i = 1 gives yc = -h/2 + h/4.
                height2 = i;

                // loop through each slice (triangles) in the stack
                for (j = 0; j < slices; j++)
                {
                    newAngle = angle - angleInc;				// The new angle is the old angle - the angle increment
                    if (j == slices - 1)
                        newAngle = c_2PI;			// Last angle should be 360 degrees (2*pi radians)

                    if (texMode == TextureMode.Once)		// the texture is stretched once over the whole cylinder
                    {
                        tu = (float)j / slices;
                        tu1 = (float)(j + 1) / slices;
                        tv = (float)i / stacks;
                        tv1 = (float)(i + 1) / stacks;
                    }
                    else  				// The texture is repeated on every slice
                    {
                        if ((j % 2) == 1)		// Odd numbered slices get a mirrored texture
                        {
                            tu = 1;
                            tu1 = 0;	
                        }
                        else
                        {
                            tu = 0;			 
                            tu1 = 1;	
                        }
                        tv = 0;				
                        tv1 = 1;			
                    }

                    yc = y + (height2 / stacks) * height;
                    ycnext = y + ((height2 + 1) / stacks) * height;

                    float xx, zz, xxn, zzn;
                    xx = radius * (float)Math.Cos(angle);
                    zz = radius * (float)Math.Sin(angle);
                    xxn = radius * (float)Math.Cos(newAngle);
                    zzn = radius * (float)Math.Sin(newAngle);

                    // The side normals are horizontal unit vectors taken from the slice angle.
                    // Adjacent slices share normals at their common edge, which gives smooth
                    // shading.
                    Vector3D normal = new Vector3D((float)Math.Cos(angle), 0.0f, (float)Math.Sin(angle));
                    Vector3D normaln = new Vector3D((float)Math.Cos(newAngle), 0.0f, (float)Math.Sin(newAngle));

                    // Each slice-by-stack cell is two triangles. The CW branch negates the normals
                    // and swaps vertex order, so the wall faces inward.
                    if (CullMode.CCW == cm)
                    {
                        destGroup.AddTriangle(
                            new Vector3D(xx, ycnext, zz) + center,
                            new Vector3D(xx, yc, zz) + center,
                            new Vector3D(xxn, ycnext, zzn) + center,
                            normal, normal, normaln,
                            new Vector2D(tu, tv1), new Vector2D(tu, tv), new Vector2D(tu1, tv1),
                            color, color, color);

                        destGroup.AddTriangle(
                            new Vector3D(xxn, yc, zzn) + center,
                            new Vector3D(xxn, ycnext, zzn) + center,
                            new Vector3D(xx, yc, zz) + center,
                            normaln, normaln, normal,
                            new Vector2D(tu1, tv), new Vector2D(tu1, tv1), new Vector2D(tu, tv),
                            color, color, color);
                    }
                    else
                    {
                        normal *= -1;
                        normaln *= -1;
                        destGroup.AddTriangle(
                            new Vector3D(xx, ycnext, zz) + center,
                            new Vector3D(xxn, ycnext, zzn) + center,
                            new Vector3D(xx, yc, zz) + center,
                            normal, normaln, normal,
                            new Vector2D(tu, tv1), new Vector2D(tu1, tv1), new Vector2D(tu, tv),
                            color, color, color);

                        destGroup.AddTriangle(
                            new Vector3D(xxn, yc, zzn) + center,
                            new Vector3D(xx, yc, zz) + center,
                            new Vector3D(xxn, ycnext, zzn) + center,
                            normaln, normal, normaln,
                            new Vector2D(tu1, tv), new Vector2D(tu, tv), new Vector2D(tu1, tv1),
                            color, color, color);
                    }

                    angle = newAngle;
                } // End of slice for loop
            }     // End of stack for loop
            if (endCaps)
            {
                // Create the upper and lower caps on the cylinder
                CreateCircle(destGroup, radius, slices, center + new Vector3D(0, height/2, 0), color, CullMode.CCW);
                CreateCircle(destGroup, radius, slices, center + new Vector3D(0, -height/2, 0), color, CullMode.CW);
            }
        }	// End of drawCylinder
        #endregion

        /// <summary>
        /// This method evaluates a function of x and y over a grid
        /// and creates a surface of quads in space.
        /// </summary>
        /// <param name="destGroup">Group in which to create the shape</param>
        /// <param name="functionOfXY">Function in which the x and y coordinates are substituted for z={x,y}</param>
        /// <param name="xMin">Minimum x value</param>
        /// <param name="dx">Step between two x values</param>
        /// <param name="xCount">How many x's to iterate</param>
        /// <param name="yMin">Minimum y value</param>
        /// <param name="dy">Step between two y values</param>
        /// <param name="yCount">How many y's to iterate</param>
        public static bool CreateFxy(Model.Group destGroup, string functionOfXY, float xMin, float dx, int xCount, float yMin, float dy, int yCount)
        {
            StringEquation se = null;
            try 
            { 
                se = new StringEquation(functionOfXY);
            }
            catch (StringEquation.InvalidEquationException)
            {
                return false;
            }
            // Both variables are given a value before the first Evaluate. The loop then overwrites
            // them.
            se.SetUserVariable('x', 1.0);
            se.SetUserVariable('y', 1.0);

            Vector3D normal = new Vector3D(0, 1, 0);

            // Loop and draw the plot.
            float x = xMin;

            // xCount is a by-value copy, so counting it down does not affect the caller. Zero or
            // negative counts produce no cells.
            for (; xCount > 0; xCount--)
            {
                se.SetUserVariable('x', x);

                float y = yMin;
                for (float yOffset = yCount; yOffset > 0; yOffset--)
                {
                    float yValue0 = 0.0f;
                    float yValue1 = 0.0f;
                    float yValue2 = 0.0f;
                    float yValue3 = 0.0f;

                    se.SetUserVariable('x', x);
                    se.SetUserVariable('y', y);
                    yValue0 = (float)se.Evaluate();
                    // All four corners are evaluated in turn, moving x and y around the cell. A
                    // NaN at any corner skips the whole cell, leaving a hole rather than a
                    // degenerate quad.
                    if (!float.IsNaN(yValue0))
                    {
                        se.SetUserVariable('x', x + dx);
                        yValue1 = (float)se.Evaluate();
                        if (!float.IsNaN(yValue1))
                        {
                            se.SetUserVariable('y', y + dy);
                            yValue2 = (float)se.Evaluate();
                            if (!float.IsNaN(yValue2))
                            {
                                // x is restored before the fourth corner; both x and y are set
                                // again at the top of each pass.
                                se.SetUserVariable('x', x);
                                yValue3 = (float)se.Evaluate();
                                if (!float.IsNaN(yValue3))
                                {
                                    // The same cell is emitted twice with opposite winding so it
                                    // is visible from above and below. Both copies keep the fixed
                                    // +Y normal.
                                    destGroup.AddQuad(
                                        new Vector3D(x, yValue0, y),
                                        new Vector3D(x + dx, yValue1, y),
                                        new Vector3D(x + dx, yValue2, y + dy),
                                        new Vector3D(x, yValue3, y + dy),
                                        normal, normal, normal, normal,
                                        new Vector2D(x / 20 + 0.5f, y / 20 + 0.5f), new Vector2D((x + dx) / 20 + 0.5f, y / 20 + 0.5f), new Vector2D((x + dx) / 20 + 0.5f, (y + dy) / 20 + 0.5f), new Vector2D(x / 20 + 0.5f, (y + dy) / 20 + 0.5f),
                                        float4.ColorWhite);
                                    destGroup.AddQuad(
                                        new Vector3D(x + dx, yValue1, y),
                                        new Vector3D(x, yValue0, y),
                                        new Vector3D(x, yValue3, y + dy),
                                        new Vector3D(x + dx, yValue2, y + dy),
                                        normal, normal, normal, normal,
                                        new Vector2D((x + dx) / 20 + 0.5f, y / 20 + 0.5f), new Vector2D(x / 20 + 0.5f, y / 20 + 0.5f), new Vector2D(x / 20 + 0.5f, (y + dy) / 20 + 0.5f), new Vector2D((x + dx) / 20 + 0.5f, (y + dy) / 20 + 0.5f),
                                        float4.ColorWhite);
                                }
                            }
                        }
                    }

                    y += dy;
                }

                x += dx;
            }

            return true;
        }	// End drawFxy

        private static Model.Vertex[] CreateRectangle(float width, float height, Vector3D center, Vector3D normal, uint color)
        {
            // The packed colour is read as BGRA.
            return CreateRectangle(width, height, center, normal, float4.FromBGRA(color));
        }

        /// <summary>
        /// Returns six vertices forming two triangles (0,1,2 and 3,4,5) that share a diagonal. Each
        /// axis has its own vertex order so the winding matches the requested normal.
        /// </summary>
        private static Model.Vertex[] CreateRectangle(float width, float height, Vector3D center, Vector3D normal, float4 color)
        {
            int i;
            Model.Vertex[] vertices = new Model.Vertex[6];
            // Equals compares exact components, so the normal must be exactly an axis unit vector.
            // Anything else falls through to the exception.
            if (normal.Equals(1, 0, 0))
            {
                // For the X faces, width lies along Y and height along Z.
                vertices[1].X = center.X;
                vertices[1].Y = center.Y - width / 2;
                vertices[1].Z = center.Z + height / 2;
                vertices[1].Tu1 = vertices[1].Tv1 = 0;
                vertices[0].X = vertices[4].X = center.X;
                vertices[0].Y = vertices[4].Y = center.Y + width / 2;
                vertices[0].Z = vertices[4].Z = center.Z + height / 2;
                vertices[0].Tu1 = vertices[4].Tu1 = 1;
                vertices[0].Tv1 = vertices[4].Tv1 = 0;
                vertices[2].Position = vertices[5].Position = new Vector3D(center.X, center.Y - width / 2, center.Z - height / 2);
                vertices[2].Tu1 = vertices[5].Tu1 = 0;
                vertices[2].Tv1 = vertices[5].Tv1 = 1;
                vertices[3].X = center.X;
                vertices[3].Y = center.Y + width / 2;
                vertices[3].Z = center.Z - height / 2;
                // Corners not given texture coordinates keep the default zero, which is the
                // intended (0, 0) corner.
                vertices[3].TexCoords = new Vector2D(1, 1);
            }
            else if (normal.Equals(-1, 0, 0))
            {
                vertices[0].Position = new Vector3D(center.X, center.Y - width / 2, center.Z + height / 2);
                vertices[0].Tu1 = vertices[0].Tv1 = 0;
                vertices[1].Position = vertices[3].Position = new Vector3D(center.X, center.Y + width / 2, center.Z + height / 2);
                vertices[1].Tu1 = vertices[3].Tu1 = 1;
                vertices[1].Tv1 = vertices[3].Tv1 = 0;
                vertices[2].Position = vertices[5].Position = new Vector3D(center.X, center.Y - width / 2, center.Z - height / 2);
                vertices[2].Tu1 = vertices[5].Tu1 = 0;
                vertices[2].Tv1 = vertices[5].Tv1 = 1;
                vertices[4].Position = new Vector3D(center.X, center.Y + width / 2, center.Z - height / 2);
                vertices[4].TexCoords = new Vector2D(1, 1);
            }
            else if (normal.Equals(0, 1, 0))
            {
                // For the Y faces, width lies along X and height along Z. For the Z faces, width
                // lies along X and height along Y.
                vertices[0].Position = new Vector3D(center.X - width / 2, center.Y, center.Z + height / 2);
                vertices[0].Tu1 = vertices[0].Tv1 = 0;
                vertices[1].Position = vertices[3].Position = new Vector3D(center.X + width / 2, center.Y, center.Z + height / 2);
                vertices[1].Tu1 = vertices[3].Tu1 = 1;
                vertices[1].Tv1 = vertices[3].Tv1 = 0;
                vertices[2].Position = vertices[5].Position = new Vector3D(center.X - width / 2, center.Y, center.Z - height / 2);
                vertices[2].Tu1 = vertices[5].Tu1 = 0;
                vertices[2].Tv1 = vertices[5].Tv1 = 1;
                vertices[4].Position = new Vector3D(center.X + width / 2, center.Y, center.Z - height / 2);
                vertices[4].TexCoords = new Vector2D(1, 1);
            }
            else if (normal.Equals(0, -1, 0))
            {
                vertices[1].Position = new Vector3D(center.X - width / 2, center.Y, center.Z + height / 2);
                vertices[1].Tu1 = vertices[1].Tv1 = 0;
                vertices[0].Position = vertices[4].Position = new Vector3D(center.X + width / 2, center.Y, center.Z + height / 2);
                vertices[0].Tu1 = vertices[4].Tu1 = 1;
                vertices[0].Tv1 = vertices[4].Tv1 = 0;
                vertices[2].Position = vertices[5].Position = new Vector3D(center.X - width / 2, center.Y, center.Z - height / 2);
                vertices[2].Tu1 = vertices[5].Tu1 = 0;
                vertices[2].Tv1 = vertices[5].Tv1 = 1;
                vertices[3].Position = new Vector3D(center.X + width / 2, center.Y, center.Z - height / 2);
                vertices[3].TexCoords = new Vector2D(1, 1);
            }
            else if (normal.Equals(0, 0, 1))
            {
                vertices[1].Position = new Vector3D(center.X - width / 2, center.Y + height / 2, center.Z);
                vertices[1].Tu1 = vertices[1].Tv1 = 0;
                vertices[0].Position = vertices[4].Position = new Vector3D(center.X + width / 2, center.Y + height / 2, center.Z);
                vertices[0].Tu1 = vertices[4].Tu1 = 1;
                vertices[0].Tv1 = vertices[4].Tv1 = 0;
                vertices[2].Position = vertices[5].Position = new Vector3D(center.X - width / 2, center.Y - height / 2, center.Z);
                vertices[2].Tu1 = vertices[5].Tu1 = 0;
                vertices[2].Tv1 = vertices[5].Tv1 = 1;
                vertices[3].Position = new Vector3D(center.X + width / 2, center.Y - height / 2, center.Z);
                vertices[3].TexCoords = new Vector2D(1, 1);
            }
            else if (normal.Equals(0, 0, -1))
            {
                vertices[0].Position = new Vector3D(center.X - width / 2, center.Y + height / 2, center.Z);
                vertices[0].Tu1 = vertices[0].Tv1 = 0;
                vertices[1].Position = vertices[3].Position = new Vector3D(center.X + width / 2, center.Y + height / 2, center.Z);
                vertices[1].Tu1 = vertices[3].Tu1 = 1;
                vertices[1].Tv1 = vertices[3].Tv1 = 0;
                vertices[2].Position = vertices[5].Position = new Vector3D(center.X - width / 2, center.Y - height / 2, center.Z);
                vertices[2].Tu1 = vertices[5].Tu1 = 0;
                vertices[2].Tv1 = vertices[5].Tv1 = 1;
                vertices[4].Position = new Vector3D(center.X + width / 2, center.Y - height / 2, center.Z);
                vertices[4].TexCoords = new Vector2D(1, 1);
            }
            else
            {
                throw new ArgumentException("Normal vector for rectangle creation was invalid.\nIt must be a unit vector along the positive or negative X, Y, or Z axis.");
            }
            // Next fill in the normals
            for (i = 0; i < 6; i++)
            {
                // Every vertex receives the same flat normal and colour.
                vertices[i].Normal = normal;
                vertices[i].Color = color;
            }
            return vertices;
        }

        public enum Plane
        {
            XY,
            XZ,
            YZ
        }

        /// <summary>
        /// This function creates a two dimensional rectangle on plane that is parallel to either the XY plane, the XZ plane, or the YZ plane.
        /// </summary>
        /// <param name="destGroup">Destination group to create rectangle</param>
        /// <param name="width">Width of the rectangle</param>
        /// <param name="height">Height of the rectangle</param>
        /// <param name="plane">Plane upon which the rectangle should be created</param>
        /// <param name="center">Coordinates of the center of the rectangle</param>
        public static void CreateRectangle(Model.Group destGroup, float width, float height, Plane plane, Vector3D center, float4 color)
        {
            switch (plane)
            {
                case Plane.XY:
                    {
                        Model.Vertex[] rect = CreateRectangle(width, height, center, new Vector3D(0, 0, 1), color);
                        destGroup.AddVertices(rect, rect.Length);
                        rect = CreateRectangle(width, height, center, new Vector3D(0, 0, -1), color);
                        destGroup.AddVertices(rect, rect.Length);
                        break;
                    }

                case Plane.XZ:
                    {
                        Model.Vertex[] rect = CreateRectangle(width, height, center, new Vector3D(0, 1, 0), color);
                        destGroup.AddVertices(rect, rect.Length);
                        rect = CreateRectangle(width, height, center, new Vector3D(0, -1, 0), color);
                        destGroup.AddVertices(rect, rect.Length);
                        break;
                    }

                // On YZ, width lies along Y and height along Z, following the X-normal layout
                // above.
                case Plane.YZ:
                    {
                        Model.Vertex[] rect = CreateRectangle(width, height, center, new Vector3D(1, 0, 0), color);
                        destGroup.AddVertices(rect, rect.Length);
                        rect = CreateRectangle(width, height, center, new Vector3D(-1, 0, 0), color);
                        destGroup.AddVertices(rect, rect.Length);
                        break;
                    }

                default:
                    throw new ArgumentException("Invalid plane");
            }
        }
    }
}
