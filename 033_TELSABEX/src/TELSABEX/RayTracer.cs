/*
 * Finds the nearest triangle a camera ray hits in a Model and returns the packed color chosen by a
 * caller-supplied shader. Misses return m_defaultPixel. SetView builds a perpendicular camera
 * basis from the eye, look-at and up vectors. GetRay uses that basis and the field-of-view angles
 * to aim a ray for a screen coordinate. Trace checks the whole-model box, then each group's
 * bounding sphere and box, before testing that group's triangles. It interpolates the hit vertex
 * from the nearest triangle and hands it to the shader.
 */
using System;

namespace TELSABEX
{
    internal class RayTracer
    {
        /// <summary>
        /// The shader receives the interpolated vertex at the hit, the group it belongs to and the
        /// tracer, and returns a packed color.
        /// </summary>
        public delegate uint PixelShader(Model.Vertex vertex, Model.Group group, RayTracer sender);

        /// <summary>
        /// m_depth is assigned before SetView because SetView scales by it.
        /// </summary>
        public RayTracer(Vector3D eyePoint, Vector3D lookAt, Vector3D up, float fieldOfViewY, float aspectRatio, float depth)
        {
            m_eye = new Vector3D(eyePoint);
            m_look = new Vector3D(lookAt);
            m_up = new Vector3D(up);

            m_fovy = fieldOfViewY;
            // The horizontal angle is the vertical angle times the aspect ratio. For example, fovy
            // 1.0 and aspect 1.5 give fovx 1.5.
            m_fovx = fieldOfViewY * aspectRatio;
            m_aspect = aspectRatio;

            m_depth = depth;
            m_clrVertEnable = true;
            m_defaultPixel = (uint)0;
            SetView(eyePoint, lookAt, up);
        }

        public float AspectRatio
        {
            get { return m_aspect; }
            set { m_aspect = value; m_fovx = m_fovy * m_aspect; }
        }

        public bool ColorVertexEnable
        {
            get { return m_clrVertEnable; }
            set { m_clrVertEnable = value; }
        }

        public void GetEye(Vector3D outEyeCopy)
        {
            outEyeCopy.Set(m_eye);
        }

        /// <summary>
        /// x and y are screen coordinates where 0,0 is the view centre. At x = 1 the direction is
        /// moved sideways by tan(fovx/2) times the unit x basis vector.
        /// </summary>
        public Ray3D GetRay(float x, float y)
        {
            Vector3D dir = m_look - m_eye;
            dir.Normalize();
            dir += m_xdir * (float)(Math.Tan(x*m_fovx/2));
            dir += m_ydir * (float)(Math.Tan(y*m_fovy/2));
            return new Ray3D(m_eye, dir);
        }

        /// <summary>
        /// Tests every triangle in the group and keeps the one with the smallest hit distance d.
        /// triVertIndex is that triangle's first vertex index, or -1 when nothing is hit. In that
        /// case the method returns false and minDist stays float.MaxValue.
        /// </summary>
        private static bool IntersectsGroupTri(Ray3D ray, Model.Group group, out float minDist, out int triVertIndex,
                                           out float outu, out float outv)
        {
            Model.Vertex[] vertices = group.Vertices;
            minDist = float.MaxValue;

            float u = 0.0f, v = 0.0f, d = 0.0f;
            bool intersects = false;
            int bestTriIndex = -1;
            outu = 0.0f;
            outv = 0.0f;

            for (int i = 0; i < group.VertexCount; i += 3)
            {
                if (Triangle3D.RayIntersectsCull(ray.Origin, ray.Direction, vertices[i].Position,
                                        vertices[i + 1].Position, vertices[i + 2].Position,
                                        ref d, ref u, ref v))
                {
                    intersects = true;

                    if (d < minDist)
                    {
                        minDist = d;
                        bestTriIndex = i;
                        outu = u;
                        outv = v;
                    }
                }
            }

            triVertIndex = bestTriIndex;
            return intersects;
        }

        /// <summary>
        /// Colors are packed with blue in the low byte, then green, red and alpha in the high byte.
        /// Each channel is clr0 plus w1 times its difference to clr1 plus w2 times its difference
        /// to clr2. With both weights 0 the result has clr0's channels.
        /// </summary>
        private uint LerpColors(uint clr0, uint clr1, float w1, uint clr2, float w2)
        {
            uint b0 = (byte)clr0;
            uint g0 = (byte)(clr0 >> 8);
            uint r0 = (byte)(clr0 >> 16);
            uint a0 = (byte)(clr0 >> 24);

            uint b1 = (byte)clr1;
            uint g1 = (byte)(clr1 >> 8);
            uint r1 = (byte)(clr1 >> 16);
            uint a1 = (byte)(clr1 >> 24);

            uint b2 = (byte)clr2;
            uint g2 = (byte)(clr2 >> 8);
            uint r2 = (byte)(clr2 >> 16);
            uint a2 = (byte)(clr2 >> 24);

            uint newB = b0 + (uint)(w1 * (b1 - b0)) + (uint)(w2 * (b2 - b0));
            uint newG = g0 + (uint)(w1 * (g1 - g0)) + (uint)(w2 * (g2 - g0));
            uint newR = r0 + (uint)(w1 * (r1 - r0)) + (uint)(w2 * (r2 - r0));
            uint newA = a0 + (uint)(w1 * (a1 - a0)) + (uint)(w2 * (a2 - a0));

            if (newB < 0) newB = 0;
            if (newB > 255) newB = 255;
            if (newG < 0) newG = 0;
            if (newG > 255) newG = 255;
            if (newR < 0) newR = 0;
            if (newR > 255) newR = 255;
            if (newA < 0) newA = 0;
            if (newA > 255) newA = 255;

            return newB | (newG << 8) | (newR << 16) | (newA << 24);
        }

        /// <summary>
        /// Interpolates position, normal, texture coordinates and color from the three vertices. u
        /// weights the second vertex and v weights the third, so u = v = 0 gives the first vertex
        /// and u = 1, v = 0 gives the second.
        /// </summary>
        private Model.Vertex LerpTriangle(Model.Group g, int triIndex, float u, float v)
        {
            Model.Vertex[] verts = g.Vertices;
            Model.Vertex v0 = verts[triIndex + 0];
            Model.Vertex v1 = verts[triIndex + 1];
            Model.Vertex v2 = verts[triIndex + 2];

            Model.Vertex result;

            result.X = v0.X + u * (v1.X - v0.X) + v * (v2.X - v0.X);
            result.Y = v0.Y + u * (v1.Y - v0.Y) + v * (v2.Y - v0.Y);
            result.Z = v0.Z + u * (v1.Z - v0.Z) + v * (v2.Z - v0.Z);

            result.Nx = v0.Nx + u * (v1.Nx - v0.Nx) + v * (v2.Nx - v0.Nx);
            result.Ny = v0.Ny + u * (v1.Ny - v0.Ny) + v * (v2.Ny - v0.Ny);
            result.Nz = v0.Nz + u * (v1.Nz - v0.Nz) + v * (v2.Nz - v0.Nz);

            result.Tu1 = v0.Tu1 + u * (v1.Tu1 - v0.Tu1) + v * (v2.Tu1 - v0.Tu1);
            result.Tv1 = v0.Tv1 + u * (v1.Tv1 - v0.Tv1) + v * (v2.Tv1 - v0.Tv1);

            // When vertex colors are disabled every hit is white, so the shader sees no per-vertex
            // color.
            if (m_clrVertEnable)
            {
                result.Color = v0.Color + (v1.Color - v0.Color) * u + (v2.Color - v0.Color) * v;
            }
            else
            {
                result.Color = float4.ColorWhite;
            }
            return result;
        }

        /// <summary>
        /// The forward vector's length is set to m_depth, but both basis vectors are normalized
        /// afterwards, so only direction matters. For example, eye (0,0,5), look-at origin and up
        /// (0,1,0) give forward (0,0,-1), xdir (-1,0,0) and ydir (0,1,0).
        /// </summary>
        public void SetView(Vector3D eyePoint, Vector3D lookAtPoint, Vector3D upDirection)
        {
            m_eye.Set(eyePoint);
            m_look.Set(lookAtPoint);
            m_up.Set(upDirection);

            // Compute x and y basis vectors
            Vector3D depth = m_look - m_eye;
            depth.Normalize();
            depth = depth * m_depth;

            m_xdir = Vector3D.CrossProduct(m_up, depth);
            m_xdir.Normalize();
            // ydir is recomputed from forward and xdir rather than copied from up, so it is
            // perpendicular to the view even if up is not.
            m_ydir = Vector3D.CrossProduct(depth, m_xdir);
            m_ydir.Normalize();
        }

        /// <summary>
        /// A miss on the model's bounding box skips every group. Within each group, a failed sphere
        /// or box test skips that group's triangle loop. The nearest hit across all groups wins.
        /// </summary>
        public uint Trace(Ray3D ray, Model model, PixelShader shader)
        {
            float minDist = float.MaxValue;
            int hitGroupIndex = -1;
            int triIndex = -1;

            float u = 0.0f;
            float v = 0.0f;

            if (model.UserData is Box3D)
            {
                Box3D modelBox = (Box3D)model.UserData;

                if (!modelBox.RayIntersects(ray))
                {
                    return m_defaultPixel;
                }
            }

            int groupIdx;
            Model.Group group;

            for (groupIdx = 0; groupIdx < model.GroupCount; ++groupIdx)
            {
                group = model.GetGroup(groupIdx);
                Vector3D intersection = new Vector3D();

                Sphere bs = group.BoundingSphere;

                if (ray.IntersectsSphere(bs.Center, group.BoundingSphere.Radius, ref intersection))
                {
                    if (group.UserData is Box3D)
                    {
                        Box3D groupBox = (Box3D)group.UserData;

                        if (!groupBox.RayIntersects(ray))
                        {
                            continue;
                        }
                    }

                    float curDist, cu, cv;
                    int curTriIndex;

                    if (IntersectsGroupTri(ray, group, out curDist, out curTriIndex, out cu, out cv) &&
                        curDist < minDist)
                    {
                        minDist = curDist;
                        triIndex = curTriIndex;
                        hitGroupIndex = groupIdx;
                        u = cu;
                        v = cv;
                    }
                }
            }

            // triIndex stays -1 unless some group reported a hit closer than float.MaxValue.
            if (-1 != triIndex)
            {
                Model.Vertex vert = LerpTriangle(model.GetGroup(hitGroupIndex), triIndex, u, v);
                return shader(vert, model.GetGroup(hitGroupIndex), this);
            }
            return m_defaultPixel;
        }

        private Vector3D m_eye;
        private Vector3D m_look;
        private Vector3D m_up;

        /// <summary>
        /// Unit camera basis vectors set by SetView and used by GetRay to offset rays.
        /// </summary>
        private Vector3D m_xdir;
        private Vector3D m_ydir;
        private float m_fovy;
        private float m_fovx;
        private float m_aspect;
        private float m_depth;
        private bool m_clrVertEnable;
        /// <summary>
        /// Color returned when a ray hits nothing; the constructor sets it to 0.
        /// </summary>
        private uint m_defaultPixel;
    }
}
