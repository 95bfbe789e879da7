using System;

namespace TELSABEX
{
    /// <summary>
    /// A plain stand-in for the software rasterizer, which is not part of this source: it lets
    /// the 3D Object effect and its preview run. It draws into 32-bit pixels whose rows lie
    /// packed one after another (SetData), with a depth buffer, a perspective view (45 degrees
    /// vertically, the view axes built as RayTracer builds them) and triangles textured through
    /// the pixel shader, interpolating texture coordinates with perspective correction. Triangles
    /// reaching behind the eye are skipped rather than clipped, and nothing is culled or lit.
    /// </summary>
    internal unsafe class SoftwareRender
    {
        public delegate uint PixelShader(uint color, Vector2D texCoords, SoftwareRender sender);

        private const float FieldOfViewY = (float)(Math.PI / 4);
        private const float NearZ = 0.01f;

        private readonly int m_width;
        private readonly int m_height;
        private readonly float[] m_depth;
        private uint* m_data;
        private PixelShader m_shader;
        private Vector3D m_eye;
        private Vector3D m_forward;
        private Vector3D m_xdir;
        private Vector3D m_ydir;
        private float m_scale;
        private bool m_vertexColors;

        public SoftwareRender(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_depth = new float[width * height];
            m_scale = (float)(height / 2.0 / Math.Tan(FieldOfViewY / 2));
            m_vertexColors = true;
            SetView(new Vector3D(0, 0, -1), new Vector3D(), new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// With vertex colours off the shader is given white instead of the interpolated colour.
        /// </summary>
        public bool VertexColorsEnabled
        {
            get { return m_vertexColors; }
            set { m_vertexColors = value; }
        }

        public void SetPixelShader(PixelShader shader)
        {
            m_shader = shader;
        }

        /// <summary>
        /// The pixels drawn into: width * height values, 0xAARRGGBB, row after row.
        /// </summary>
        public void SetData(uint* data)
        {
            m_data = data;
        }

        public void SetView(Vector3D eyePoint, Vector3D lookAtPoint, Vector3D upDirection)
        {
            m_eye = eyePoint;
            m_forward = lookAtPoint - eyePoint;
            m_forward.Normalize();
            m_xdir = Vector3D.CrossProduct(upDirection, m_forward);
            m_xdir.Normalize();
            m_ydir = Vector3D.CrossProduct(m_forward, m_xdir);
            m_ydir.Normalize();
        }

        public void ClearAll(uint color)
        {
            for (int i = 0; i < m_depth.Length; i++)
            {
                m_data[i] = color;
                m_depth[i] = float.PositiveInfinity;
            }
        }

        /// <summary>
        /// Screen position (x right, y down) and the distance along the view direction.
        /// </summary>
        private Vector3D Project(Vector3D p)
        {
            Vector3D rel = p - m_eye;
            float z = rel.DotProduct(m_forward);
            return new Vector3D(m_width / 2f + rel.DotProduct(m_xdir) / z * m_scale,
                                m_height / 2f - rel.DotProduct(m_ydir) / z * m_scale, z);
        }

        public void DrawLine3D(Vector3D from, Vector3D to, uint color, bool depthTest)
        {
            Vector3D p0 = Project(from);
            Vector3D p1 = Project(to);
            if (p0.Z < NearZ || p1.Z < NearZ)
                return;

            int steps = (int)Math.Ceiling(Math.Max(Math.Abs(p1.X - p0.X), Math.Abs(p1.Y - p0.Y)));
            steps = Math.Min(Math.Max(steps, 1), 4 * (m_width + m_height));
            for (int i = 0; i <= steps; i++)
            {
                float t = (float)i / steps;
                int x = (int)(p0.X + (p1.X - p0.X) * t);
                int y = (int)(p0.Y + (p1.Y - p0.Y) * t);
                if (x < 0 || y < 0 || x >= m_width || y >= m_height)
                    continue;
                float z = p0.Z + (p1.Z - p0.Z) * t;
                int index = y * m_width + x;
                if (depthTest && z > m_depth[index])
                    continue;
                if (depthTest)
                    m_depth[index] = z;
                m_data[index] = color;
            }
        }

        public void DrawTriangle3D(Model.Vertex v0, Model.Vertex v1, Model.Vertex v2)
        {
            Vector3D p0 = Project(v0.Position);
            Vector3D p1 = Project(v1.Position);
            Vector3D p2 = Project(v2.Position);
            if (p0.Z < NearZ || p1.Z < NearZ || p2.Z < NearZ)
                return;

            float area = Edge(p0, p1, p2.X, p2.Y);
            if (area == 0 || float.IsNaN(area))
                return;

            int minX = Math.Max(0, (int)Math.Floor(Math.Min(p0.X, Math.Min(p1.X, p2.X))));
            int maxX = Math.Min(m_width - 1, (int)Math.Ceiling(Math.Max(p0.X, Math.Max(p1.X, p2.X))));
            int minY = Math.Max(0, (int)Math.Floor(Math.Min(p0.Y, Math.Min(p1.Y, p2.Y))));
            int maxY = Math.Min(m_height - 1, (int)Math.Ceiling(Math.Max(p0.Y, Math.Max(p1.Y, p2.Y))));

            // Attributes over z interpolate linearly on the screen; dividing by the interpolated
            // 1/z gives them back with perspective.
            float iz0 = 1 / p0.Z, iz1 = 1 / p1.Z, iz2 = 1 / p2.Z;

            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    float px = x + 0.5f, py = y + 0.5f;
                    float w0 = Edge(p1, p2, px, py) / area;
                    float w1 = Edge(p2, p0, px, py) / area;
                    float w2 = 1 - w0 - w1;
                    if (w0 < 0 || w1 < 0 || w2 < 0)
                        continue;

                    float iz = w0 * iz0 + w1 * iz1 + w2 * iz2;
                    float z = 1 / iz;
                    int index = y * m_width + x;
                    if (z >= m_depth[index])
                        continue;
                    m_depth[index] = z;

                    float a0 = w0 * iz0 * z, a1 = w1 * iz1 * z, a2 = w2 * iz2 * z;
                    uint color = 0xFFFFFFFF;
                    if (m_vertexColors)
                    {
                        float4 c = v0.Color * a0 + v1.Color * a1 + v2.Color * a2;
                        color = (ToByte(c.a) << 24) | (ToByte(c.r) << 16) | (ToByte(c.g) << 8) | ToByte(c.b);
                    }

                    if (m_shader != null)
                    {
                        Vector2D tex = new Vector2D(v0.Tu1 * a0 + v1.Tu1 * a1 + v2.Tu1 * a2,
                                                    v0.Tv1 * a0 + v1.Tv1 * a1 + v2.Tv1 * a2);
                        color = m_shader(color, tex, this);
                    }
                    m_data[index] = color;
                }
            }
        }

        private static float Edge(Vector3D a, Vector3D b, float x, float y)
        {
            return (b.X - a.X) * (y - a.Y) - (b.Y - a.Y) * (x - a.X);
        }

        private static uint ToByte(float channel)
        {
            return (uint)Math.Max(0, Math.Min(255, (int)(channel * 255 + 0.5f)));
        }
    }
}
