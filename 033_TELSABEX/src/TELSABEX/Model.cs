using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace TELSABEX
{
    /// <summary>
    /// Represents a 3D Model. A model consists of one or more groups. Each group consists of indexed triangles
    /// and texture coordinates, etc.
    /// </summary>
    class Model
    {
        public struct Vertex
        {
            public float X, Y, Z, Nx, Ny, Nz;
            public float4 Color;
            public float Tu1, Tv1;

            /// <summary>
            /// This is 12 floats of 4 bytes each, matching what Save writes and Load reads.
            /// Group.Load divides the data size by it to get the vertex count.
            /// </summary>
            public const int StructSize = 48;

            /// <summary>
            /// Constructs a vertex taking all properties.
            /// </summary>
            public Vertex( float x, float y, float z, float nx, float ny, float nz, float r, float g, float b, float a, float tu, float tv )
            {
                X = x;
                Y = y;
                Z = z;
                Nx = nx;
                Ny = ny;
                Nz = nz;
                Color = new float4( r, g, b, a );
                Tu1 = tu;
                Tv1 = tv;
            }

            /// <summary>
            /// Constructs a vertex with only a position, and setting the normal to zero.
            /// </summary>
            public Vertex( Vector3D position )
            {
                X = position.X;
                Y = position.Y;
                Z = position.Z;
                Nx = Ny = Nz = Tu1 = Tv1 = 0;
                // The color is all zero, alpha included.
                Color = float4.Zero;
            }

            /// <summary>
            /// Constructs a vertex with a position, normal, color, and texture coordinate.
            /// </summary>
            public Vertex( Vector3D position, Vector3D normal, float4 color, Vector2D textureCoordinates )
            {
                X = position.X;
                Y = position.Y;
                Z = position.Z;
                Nx = normal.X;
                Ny = normal.Y;
                Nz = normal.Z;
                Color = color;
                Tu1 = textureCoordinates.X;
                Tv1 = textureCoordinates.Y;
            }

            /// <summary>
            /// Constructs a vertex as a copy of the given vertex.
            /// </summary>
            public Vertex( Vertex copyme )
            {
                X = copyme.X;
                Y = copyme.Y;
                Z = copyme.Z;
                Nx = copyme.Nx;
                Ny = copyme.Ny;
                Nz = copyme.Nz;
                Color = copyme.Color;
                Tu1 = copyme.Tu1;
                Tv1 = copyme.Tv1;
            }

            /// <summary>
            /// Loads this vertex from a binary stream.
            /// </summary>
            public void Load(BinaryReader br)
            {
                // The field order must stay identical to Save, since it is the on-disk layout of
                // one vertex.
                X = br.ReadSingle();
                Y = br.ReadSingle();
                Z = br.ReadSingle();
                Nx = br.ReadSingle();
                Ny = br.ReadSingle();
                Nz = br.ReadSingle();
                Color.r = br.ReadSingle();
                Color.g = br.ReadSingle();
                Color.b = br.ReadSingle();
                Color.a = br.ReadSingle();
                Tu1 = br.ReadSingle();
                Tv1 = br.ReadSingle();
            }

            /// <summary>
            /// For loading a 3DS model, since the stream doesn't have normal, color, or texcoords
            /// </summary>
            /// <param name="br"></param>
            internal void LoadPosition(BinaryReader br)
            {
                // Only the first 12 bytes of a vertex are read; the other fields keep whatever
                // they held.
                X = br.ReadSingle();
                Y = br.ReadSingle();
                Z = br.ReadSingle();
            }

            /// <summary>
            /// Normal vector.
            /// </summary>
            public Vector3D Normal
            {
                get
                {
                    return new Vector3D( Nx, Ny, Nz );
                }

                set
                {
                    Nx = value.X;
                    Ny = value.Y;
                    Nz = value.Z;
                }
            }

            /// <summary>
            /// Scales each component of the vertex by a given number
            /// </summary>
            public static Vertex operator *( Vertex lhs, float rhs )
            {
                // Every component is scaled, including normal, color and texture coordinates, so a
                // + (b - a) * t interpolates all of them. The normal is not renormalized.
                return new Vertex(
                    lhs.X * rhs,
                    lhs.Y * rhs,
                    lhs.Z * rhs,
                    lhs.Nx * rhs,
                    lhs.Ny * rhs,
                    lhs.Nz * rhs,
                    lhs.Color.r * rhs,
                    lhs.Color.g * rhs,
                    lhs.Color.b * rhs,
                    lhs.Color.a * rhs,
                    lhs.Tu1 * rhs,
                    lhs.Tv1 * rhs );
            }

            /// <summary>
            /// Subtracts each component of rhs from the corresponding component of lhs.
            /// </summary>
            public static Vertex operator -( Vertex lhs, Vertex rhs )
            {
                return new Vertex(
                    lhs.X - rhs.X,
                    lhs.Y - rhs.Y,
                    lhs.Z - rhs.Z,
                    lhs.Nx - rhs.Nx,
                    lhs.Ny - rhs.Ny,
                    lhs.Nz - rhs.Nz,
                    lhs.Color.r - rhs.Color.r,
                    lhs.Color.g - rhs.Color.g,
                    lhs.Color.b - rhs.Color.b,
                    lhs.Color.a - rhs.Color.a,
                    lhs.Tu1 - rhs.Tu1,
                    lhs.Tv1 - rhs.Tv1 );
            }

            /// <summary>
            /// Adds each component of rhs to the corresponding component of lhs.
            /// </summary>
            public static Vertex operator +( Vertex lhs, Vertex rhs )
            {
                return new Vertex(
                    lhs.X + rhs.X,
                    lhs.Y + rhs.Y,
                    lhs.Z + rhs.Z,
                    lhs.Nx + rhs.Nx,
                    lhs.Ny + rhs.Ny,
                    lhs.Nz + rhs.Nz,
                    lhs.Color.r + rhs.Color.r,
                    lhs.Color.g + rhs.Color.g,
                    lhs.Color.b + rhs.Color.b,
                    lhs.Color.a + rhs.Color.a,
                    lhs.Tu1 + rhs.Tu1,
                    lhs.Tv1 + rhs.Tv1 );
            }

            /// <summary>
            /// Position vector.
            /// </summary>
            public Vector3D Position
            {
                get
                {
                    return new Vector3D( X, Y, Z );
                }

                set
                {
                    X = value.X;
                    Y = value.Y;
                    Z = value.Z;
                }
            }

            /// <summary>
            /// Saves this vertex to a binary stream.
            /// </summary>
            /// <param name="bw"></param>
            internal void Save(BinaryWriter bw)
            {
                // Same order as Load.
                bw.Write(X);
                bw.Write(Y);
                bw.Write(Z);
                bw.Write(Nx);
                bw.Write(Ny);
                bw.Write(Nz);
                bw.Write(Color.r);
                bw.Write(Color.g);
                bw.Write(Color.b);
                bw.Write(Color.a);
                bw.Write(Tu1);
                bw.Write(Tv1);
            }

            /// <summary>
            /// Texture coordinates.
            /// </summary>
            public Vector2D TexCoords
            {
                get
                {
                    return new Vector2D( Tu1, Tv1 );
                }

                set
                {
                    Tu1 = value.X;
                    Tv1 = value.Y;
                }
            }

            /// <summary>
            /// For debugging.
            /// </summary>
            public override string ToString()
            {
                return string.Format("P: " + Position.ToString() +
                    " N: " + Normal.ToString() +
                    " C: " + Color.ToString() +
                    " T: ({0}, {1})", Tu1, Tv1);
            }

            /// <summary>
            /// The weights are applied as given, not normalized. With weights 0.25 and 0.75 the
            /// result is three quarters of the way from v1 to v2. Weights that do not sum to 1 also
            /// scale the result.
            /// </summary>
            public static Vertex WeightedAverage(Vertex v1, float weight1, Vertex v2, float weight2)
            {
                return new Vertex()
                {
                    X = v1.X * weight1 + v2.X * weight2,
                    Y = v1.Y * weight1 + v2.Y * weight2,
                    Z = v1.Z * weight1 + v2.Z * weight2,
                    Nx = v1.Nx * weight1 + v2.Nx * weight2,
                    Ny = v1.Ny * weight1 + v2.Ny * weight2,
                    Nz = v1.Nz * weight1 + v2.Nz * weight2,
                    Color = v1.Color * weight1 + v2.Color * weight2,
                    Tu1 = v1.Tu1 * weight1 + v2.Tu1 * weight2,
                    Tv1 = v1.Tv1 * weight1 + v2.Tv1 * weight2,
                };
            }

            private void WriteVector(BinaryWriter bw, Vector3D vec)
            {
                bw.Write(vec.X);
                bw.Write(vec.Y);
                bw.Write(vec.Z);
            }
        }

        public delegate void ChangeDelegate(Model newModel);

        public class Axis
        {
            private LineSegment3D m_seg;
            private string m_name;

            internal Axis(string name, LineSegment3D lineSegment)
            {
                m_name = name;
                m_seg = new LineSegment3D(lineSegment);
            }

            public string Name
            {
                get { return m_name; }
            }

            public LineSegment3D Segment
            {
                get { return m_seg; }
            }
        }

        /// <summary>
        /// A vertex group is a specific set of vertices and indices that define a mesh.
        /// </summary>
        public class Group
        {
            public delegate void ChangeDelegate(Group sender);

            /// <summary>
            /// list of attributes - key/value pairs for the user to do with what they please
            /// </summary>
            private Dictionary<string, string> m_attributes = new Dictionary<string, string>();

            /// <summary>
            /// Whether the bounding sphere is valid or not, if not, it will be recomputed when BoundingSphere is called.
            /// </summary>
            public bool BoundingSphereValid;

            /// <summary>
            /// Cached bounding sphere.
            /// </summary>
            private Sphere m_bound;

            /// <summary>
            /// Material string of the group.
            /// </summary>
            protected string m_materialString;

            private string m_name;

            /// <summary>
            /// Number of vertices in the group.
            /// </summary>
            private int m_vcount;

            /// <summary>
            /// Array of vertices. Only indices [0, vcount) are valid.
            /// </summary>
            private Model.Vertex[] m_verts;

            public bool Selected;

            /// <summary>
            /// For the user.
            /// </summary>
            public object UserData;

            /// <summary>
            /// Constructs the group with the given name and no vertices or indices.
            /// </summary>
            public Group(string name)
            {
                m_vcount = 0;
                // A starting capacity of 12 holds one two-sided quad or two single quads before
                // the array has to grow.
                m_verts = new Vertex[12];
                m_name = name;
                BoundingSphereValid = false;
                m_bound = new Sphere();

                Selected = false;
                UserData = null;
            }

            /// <summary>
            /// Constructs a copy of the given group, but renames it.
            /// </summary>
            public Group(Group copyme, string newName)
            {
                // Capacity is trimmed to the count, which may be zero; EnsureCapacity handles that
                // zero-length array. Attributes, the cached bound, Selected and UserData are not
                // carried over.
                m_verts = new Vertex[copyme.m_vcount];

                Array.Copy(copyme.m_verts, m_verts, copyme.m_vcount);
                m_vcount = copyme.m_vcount;

                m_materialString = copyme.m_materialString;

                m_name = newName;

                Selected = false;
                UserData = null;
            }

            /// <summary>
            /// Adds a quad made out of two sided triangles. So this adds 12 vertices total, the 6 vertices
            /// to make the quad (two triangles), plus a copy of those vertices with their winding order
            /// reversed. This way the texture should be visible from both sides.
            /// </summary>
            public bool Add2SidedQuad(Vertex v1, Vertex v2, Vertex v3, Vertex v4)
            {
                if (!EnsureCapacity(m_vcount + 12))
                {
                    return false;
                }

                // The triangles are (v1, v2, v4) then (v2, v3, v4), sharing the v2–v4 diagonal, so
                // v1..v4 are expected in order around the quad.
                m_verts[m_vcount] = v1; m_vcount++;
                m_verts[m_vcount] = v2; m_vcount++;
                m_verts[m_vcount] = v4; m_vcount++;
                m_verts[m_vcount] = v2; m_vcount++;
                m_verts[m_vcount] = v3; m_vcount++;
                m_verts[m_vcount] = v4; m_vcount++;

                // add them again, backwards
                m_verts[m_vcount] = v1; m_vcount++;
                // The back faces (v1, v4, v2) and (v2, v4, v3) reverse the winding of each front
                // triangle.
                m_verts[m_vcount] = v4; m_vcount++;
                m_verts[m_vcount] = v2; m_vcount++;
                m_verts[m_vcount] = v2; m_vcount++;
                m_verts[m_vcount] = v4; m_vcount++;
                m_verts[m_vcount] = v3; m_vcount++;

                return true;
            }

            /// <summary>
            /// Adds a quad.
            /// </summary>
            public bool AddQuad(Vector3D v1, Vector3D v2, Vector3D v3, Vector3D v4,
                Vector3D n1, Vector3D n2, Vector3D n3, Vector3D n4,
                Vector2D t1, Vector2D t2, Vector2D t3, Vector2D t4, float4 clr)
            {
                return AddQuad(v1, v2, v3, v4, n1, n2, n3, n4, t1, t2, t3, t4, clr, clr, clr, clr);
            }

            /// <summary>
            /// Adds a quad.
            /// </summary>
            public bool AddQuad(Vector3D v1, Vector3D v2, Vector3D v3, Vector3D v4,
                Vector3D n1, Vector3D n2, Vector3D n3, Vector3D n4, float4 clr)
            {
                if (!EnsureCapacity(m_vcount + 6))
                {
                    return false;
                }

                // Texture coordinates are fixed: v1 (0,0), v2 (1,0), v3 (1,1), v4 (0,1), so one
                // copy of the texture spans the quad.
                m_verts[m_vcount].Position = v1;
                m_verts[m_vcount].Normal = n1;
                m_verts[m_vcount].TexCoords = new Vector2D(0, 0);
                m_verts[m_vcount].Color = clr;
                m_vcount++;

                m_verts[m_vcount].Position = v2;
                m_verts[m_vcount].Normal = n2;
                m_verts[m_vcount].TexCoords = new Vector2D(1, 0);
                m_verts[m_vcount].Color = clr;
                m_vcount++;

                m_verts[m_vcount].Position = v4;
                m_verts[m_vcount].Normal = n4;
                m_verts[m_vcount].TexCoords = new Vector2D(0, 1);
                m_verts[m_vcount].Color = clr;
                m_vcount++;

                m_verts[m_vcount].Position = v2;
                m_verts[m_vcount].Normal = n2;
                m_verts[m_vcount].TexCoords = new Vector2D(1, 0);
                m_verts[m_vcount].Color = clr;
                m_vcount++;

                m_verts[m_vcount].Position = v3;
                m_verts[m_vcount].Normal = n3;
                m_verts[m_vcount].TexCoords = new Vector2D(1, 1);
                m_verts[m_vcount].Color = clr;
                m_vcount++;

                m_verts[m_vcount].Position = v4;
                m_verts[m_vcount].Normal = n4;
                m_verts[m_vcount].TexCoords = new Vector2D(0, 1);
                m_verts[m_vcount].Color = clr;
                m_vcount++;

                return true;
            }

            /// <summary>
            /// Adds a quad.
            /// </summary>
            public bool AddQuad(Vector3D v1, Vector3D v2, Vector3D v3, Vector3D v4,
                Vector3D n1, Vector3D n2, Vector3D n3, Vector3D n4,
                Vector2D t1, Vector2D t2, Vector2D t3, Vector2D t4,
                float4 clr1, float4 clr2, float4 clr3, float4 clr4)
            {
                if (!EnsureCapacity(m_vcount + 6))
                {
                    return false;
                }

                m_verts[m_vcount].Position = v1;
                m_verts[m_vcount].Normal = n1;
                m_verts[m_vcount].TexCoords = t1;
                m_verts[m_vcount].Color = clr1;
                m_vcount++;

                m_verts[m_vcount].Position = v2;
                m_verts[m_vcount].Normal = n2;
                m_verts[m_vcount].TexCoords = t2;
                m_verts[m_vcount].Color = clr2;
                m_vcount++;

                m_verts[m_vcount].Position = v4;
                m_verts[m_vcount].Normal = n4;
                m_verts[m_vcount].TexCoords = t4;
                m_verts[m_vcount].Color = clr4;
                m_vcount++;

                m_verts[m_vcount].Position = v2;
                m_verts[m_vcount].Normal = n2;
                m_verts[m_vcount].TexCoords = t2;
                m_verts[m_vcount].Color = clr2;
                m_vcount++;

                m_verts[m_vcount].Position = v3;
                m_verts[m_vcount].Normal = n3;
                m_verts[m_vcount].TexCoords = t3;
                m_verts[m_vcount].Color = clr3;
                m_vcount++;

                m_verts[m_vcount].Position = v4;
                m_verts[m_vcount].Normal = n4;
                m_verts[m_vcount].TexCoords = t4;
                m_verts[m_vcount].Color = clr4;
                m_vcount++;

                return true;
            }

            /// <summary>
            /// Adds a quad (triangle strip).
            /// </summary>
            public bool AddQuad(Vertex v1, Vertex v2, Vertex v3, Vertex v4)
            {
                if (!EnsureCapacity(m_vcount + 6))
                {
                    return false;
                }

                // This emits six vertices as two separate triangles, in the same order as the
                // other quad adders.
                m_verts[m_vcount] = v1;
                m_vcount++;
                m_verts[m_vcount] = v2;
                m_vcount++;
                m_verts[m_vcount] = v4;
                m_vcount++;
                m_verts[m_vcount] = v2;
                m_vcount++;
                m_verts[m_vcount] = v3;
                m_vcount++;
                m_verts[m_vcount] = v4;
                m_vcount++;

                return true;
            }

            [Obsolete("Use the overload with float4 colors")]
            public bool AddTriangle(Vector3D p1, Vector3D p2, Vector3D p3, Vector3D n1, Vector3D n2, Vector3D n3, Vector2D t1, Vector2D t2, Vector2D t3, UInt32 clr1, UInt32 clr2, UInt32 clr3)
            {
                // The uint colors are converted with float4.FromBGRA.
                return AddTriangle(p1, p2, p3, n1, n2, n3, t1, t2, t3, float4.FromBGRA(clr1), float4.FromBGRA(clr2), float4.FromBGRA(clr3));
            }

            /// <summary>
            /// Adds a single triangle.
            /// </summary>
            public bool AddTriangle(Vector3D p1, Vector3D p2, Vector3D p3, Vector3D n1, Vector3D n2, Vector3D n3,
                Vector2D t1, Vector2D t2, Vector2D t3, float4 clr1, float4 clr2, float4 clr3)
            {
                if (!EnsureCapacity(m_vcount + 3))
                {
                    return false;
                }

                m_verts[m_vcount].Position = p1;
                m_verts[m_vcount].Normal = n1;
                m_verts[m_vcount].TexCoords = t1;
                m_verts[m_vcount].Color = clr1;
                m_vcount++;

                m_verts[m_vcount].Position = p2;
                m_verts[m_vcount].Normal = n2;
                m_verts[m_vcount].TexCoords = t2;
                m_verts[m_vcount].Color = clr2;
                m_vcount++;

                m_verts[m_vcount].Position = p3;
                m_verts[m_vcount].Normal = n3;
                m_verts[m_vcount].TexCoords = t3;
                m_verts[m_vcount].Color = clr3;
                m_vcount++;

                return true;
            }

            /// <summary>
            /// Adds a single triangle (three vertices).
            /// </summary>
            public bool AddTriangle(Vertex v1, Vertex v2, Vertex v3)
            {
                if (!EnsureCapacity(m_vcount + 3))
                {
                    return false;
                }

                m_verts[m_vcount] = v1;
                m_vcount++;
                m_verts[m_vcount] = v2;
                m_vcount++;
                m_verts[m_vcount] = v3;
                m_vcount++;

                return true;
            }

            /// <summary>
            /// Adds vertices to the vertex buffer.
            /// </summary>
            public bool AddVertices(params Model.Vertex[] verts)
            {
                return AddVertices(verts, 0, verts.Length);
            }

            /// <summary>
            /// Adds vertices to the vertex buffer.
            /// </summary>
            public bool AddVertices(Model.Vertex[] verts, int count)
            {
                return AddVertices(verts, 0, count);
            }

            /// <summary>
            /// Adds vertices to the vertex buffer.
            /// </summary>
            /// <param name="verts">Array of vertices to copy from.</param>
            /// <param name="index">Beginning index of verts to start copying at.</param>
            /// <param name="count">Number of vertices to copy.</param>
            /// <returns></returns>
            public bool AddVertices(Model.Vertex[] verts, int index, int count)
            {
                // A range past the end of the source throws. A negative index or count is left to
                // Array.Copy, which throws ArgumentOutOfRangeException.
                if (count + index > verts.Length)
                {
                    throw new ArgumentException(string.Format("Cannot copy {0} vertices starting at index {1} from a vertex array with {2} items because this exceeds the bounds of the array.", count, index, verts.Length));
                }

                // Unlike EnsureCapacity, Resize grows to exactly the needed count, so repeated
                // appends reallocate every time.
                if (count + m_vcount > m_verts.Length && !Resize(count + m_vcount))
                {
                    return false;
                }

                Array.Copy(verts, index, m_verts, m_vcount, count);
                m_vcount += count;

                return true;
            }

            /// <summary>
            /// Attributes, these are key value pairs. I don't put much, ah, restrictions on how people use this.
            /// </summary>
            public Dictionary<string, string> Attributes
            {
                get
                {
                    return m_attributes;
                }

                internal set // for now only internal is allowed to set it
                {
                    m_attributes = value;
                }
            }

            /// <summary>
            /// Bounding sphere. Computed when called, so call this in chill areas, not like OnRender or something.
            /// </summary>
            public Sphere BoundingSphere
            {
                get
                {
                    // Nothing in this class clears BoundingSphereValid when vertices change. After
                    // adding, deleting or editing vertices, set it to false, or a stale sphere is
                    // returned.
                    if (BoundingSphereValid)
                    {
                        return m_bound;
                    }

                    // Min and max start at the opposite extremes. If no vertex has finite
                    // coordinates they never move, and (MaxValue + MinValue) * 0.5 is 0, so an
                    // empty group gets center at the origin and radius 0.
                    float maxPositiveNumber = float.MinValue;
                    float maxz = maxPositiveNumber;
                    float maxy = maxPositiveNumber;
                    float maxx = maxPositiveNumber;
                    float minNegativeNumber = float.MaxValue;
                    float minz = minNegativeNumber;
                    float miny = minNegativeNumber;
                    float minx = minNegativeNumber;

                    for (int i = 0; i < m_vcount; i++)
                    {
                        // Infinite or NaN coordinates are left out of the box.
                        if (float.IsInfinity(m_verts[i].X) || float.IsNaN(m_verts[i].X) ||
                            float.IsInfinity(m_verts[i].Y) || float.IsNaN(m_verts[i].Y) ||
                            float.IsInfinity(m_verts[i].Z) || float.IsNaN(m_verts[i].Z))
                        {
                            continue;
                        }

                        if (m_verts[i].X > maxx)
                        {
                            maxx = m_verts[i].X;
                        }

                        if (m_verts[i].Y > maxy)
                        {
                            maxy = m_verts[i].Y;
                        }

                        if (m_verts[i].Z > maxz)
                        {
                            maxz = m_verts[i].Z;
                        }

                        if (m_verts[i].X < minx)
                        {
                            minx = m_verts[i].X;
                        }

                        if (m_verts[i].Y < miny)
                        {
                            miny = m_verts[i].Y;
                        }

                        if (m_verts[i].Z < minz)
                        {
                            minz = m_verts[i].Z;
                        }
                    }

                    // The center is the middle of the axis-aligned box, not the average of the
                    // vertices. For example, x values 0, 1 and 10 give a center x of 5.
                    Vector3D center = new Vector3D((minx + maxx) * 0.5f, (miny + maxy) * 0.5f, (minz + maxz) * 0.5f);

                    float maxradius = 0.0f;
                    for (int i = 0; i < m_vcount; i++)
                    {
                        float radius = (m_verts[i].Position - center).Length;
                        if (radius > maxradius)
                        {
                            maxradius = radius;
                        }
                    }
                    m_bound = new Sphere(center, maxradius);
                    BoundingSphereValid = true;
                    return m_bound;
                }

                // Setting stores the sphere but does not mark it valid. The getter returns it only
                // if BoundingSphereValid is already true.
                set
                {
                    m_bound = value;
                }
            }

            /// <summary>
            /// Clears all vertex data.
            /// </summary>
            public void Clear()
            {
                // Only the count is reset; the capacity and old contents stay and are reused.
                m_vcount = 0;
            }

            /// <summary>
            /// Deletes a single vertex at the index.
            /// </summary>
            public void DeleteVertex(int index)
            {
                // There is no range check here. Deleting the last vertex only drops the count.
                if (index != m_vcount - 1)
                {
                    Array.Copy(m_verts, index + 1, m_verts, index, m_vcount - index - 1);
                }

                m_vcount--;
            }

            /// <summary>
            /// Deletes the vertices starting at index to index + count.
            /// </summary>
            public void DeleteVertices(int startIndex, int count)
            {
                if (startIndex >= m_vcount || startIndex < 0)
                {
                    throw new IndexOutOfRangeException(string.Format("Invalid start index of {0} was passed to DeleteVertices. The value must be in the range [0, {1}].", startIndex, m_vcount - 1));
                }

                // If startIndex + count passes VertexCount, the copy length is negative and
                // Array.Copy throws before the count changes, so the group is left as it was.
                Array.Copy(m_verts, startIndex + count, m_verts, startIndex, m_vcount - (startIndex + count));
                m_vcount -= count;
            }

            /// <summary>
            /// Make sure the vertex buffer has enough capacity for the given vertex count.
            /// </summary>
            private bool EnsureCapacity(int minVertexCount)
            {
                // Growth doubles when that is enough. From 12, needing 18 gives 24, while needing
                // 30 gives exactly 30.
                if (m_verts.Length >= minVertexCount)
                {
                    return true; // We're done here!
                }

                // This covers a zero-length array, such as the one the copy constructor makes from
                // an empty group; doubling it would stay zero.
                if (m_verts == null || m_verts.Length == 0)
                {
                    // We're dealing with the zero-capacity state, so just allocate the new array and be done with it
                    m_verts = new Vertex[minVertexCount];

                    return null != m_verts;
                }


                Vertex[] newVerts = null;

                // The zero-capacity state is handled, so we're dealing with just a resizing operation now:
                // 1. First, try doubling the capacity
                if (m_verts.Length * 2 >= minVertexCount)
                {
                    newVerts = new Vertex[m_verts.Length * 2];

                    if (null != newVerts)
                    {
                        Array.Copy(m_verts, newVerts, m_vcount);
                        m_verts = newVerts;

                        return true;
                    }
                }

                // 2. Second, try allocating just the required capacity
                newVerts = new Vertex[minVertexCount];

                if (null == newVerts)
                {
                    return false;
                }

                Array.Copy(m_verts, newVerts, m_vcount);
                m_verts = newVerts;

                return true;
            }

            /// <summary>
            /// This inflates the vertex and index buffers from an indexed-triangle-list.
            /// </summary>
            internal void Inflate(ushort[] Indices)
            {
                // With no vertices there is nothing to index into, so the group stays empty and
                // the indices are dropped.
                if (VertexCount == 0) return;

                Model.Vertex[] newVerts = new Vertex[Indices.Length];
                if (newVerts == null) return;

                for (int i = 0; i < Indices.Length; ++i)
                {
                    // An index at or past VertexCount wraps around instead of throwing: with 4
                    // vertices, index 5 reads vertex 1. The result is always below VertexCount, so
                    // the ushort cast keeps it unchanged.
                    ushort index = (ushort)(Indices[i] % VertexCount);

                    newVerts[i] = m_verts[index];
                }

                m_verts = newVerts;
                // Capacity now equals the count exactly.
                m_vcount = Indices.Length;
            }

            /// <summary>
            /// Loads this group from a BinaryReader stream.
            /// </summary>
            internal void Load(BinaryReader stream)
            {
                // name of the group
                StringBuilder temp = new StringBuilder();
                // Each byte becomes one char until a zero byte is read.
                for (byte ch = stream.ReadByte(); ch != 0; ch = stream.ReadByte())
                    temp.Append((char)ch);

                // This replaces the placeholder name the loader gives the group.
                Name = temp.ToString();

                // data size
                int datasize = stream.ReadInt32();
                // The vertex count is datasize / 48, so a datasize of 144 gives 3 vertices. A
                // negative size throws before anything is allocated.
                if (datasize < 0)
                {
                    throw new ArgumentOutOfRangeException("Group datasize is invalid (less than zero");
                }

                // Model.Vertices
                m_verts = new Model.Vertex[datasize / Vertex.StructSize];
                if (null == m_verts)
                {
                    throw new OutOfMemoryException("Could not allocate " + Convert.ToString(datasize) + " bytes of data");
                }

                // vertex count is all that is in the vertex buffer
                m_vcount = m_verts.Length;

                // read all
                for (int i = 0; i < m_vcount; ++i)
                {
                    m_verts[i].Load(stream);
                }

                // read attributes
                datasize = stream.ReadInt32();
                // A zero length ends the attribute list, and a repeated key keeps its last value.
                // A length of 1048576 or more, or a negative one, stops attribute reading early.
                // LoadE3D then seeks to the end of the block, so the next block is still found.
                while (datasize > 0)
                {
                    // don't do crazy long attributes
                    if (datasize < 0 || datasize >= 1048576)
                        return;

                    // read attribute
                    byte[] keyarray = new byte[datasize];
                    stream.Read(keyarray, 0, datasize);

                    // read value
                    datasize = stream.ReadInt32();
                    if (datasize < 0 || datasize >= 1048576)
                        return;

                    byte[] valuearray = new byte[datasize];
                    stream.Read(valuearray, 0, datasize);

                    // put key/value in array
                    m_attributes[Encoding.UTF8.GetString(keyarray)] = Encoding.UTF8.GetString(valuearray);

                    // see if there are more, if not EOF will throw an exception anyway
                    datasize = stream.ReadInt32();
                }
            }

            public string Name
            {
                get
                {
                    return m_name;
                }

                internal set
                {
                    m_name = value;
                }
            }

            public bool RayIntersects(Ray3D ray, ref Vector3D point)
            {
                Sphere bound = BoundingSphere;

                // The cheap sphere test runs first, and on a miss no triangles are checked. point
                // may already hold a value from this test, so read it only when true is returned.
                if (!ray.IntersectsSphere(bound.Center, bound.Radius, ref point))
                {
                    return false;
                }

                float bestt = float.MaxValue;

                // Vertices are taken three at a time as a flat triangle list, so the count is
                // expected to be a multiple of 3.
                for (int i = 0; i < m_vcount; i += 3)
                {
                    float t = 0, u = 0, v = 0;

                    if (Triangle3D.RayIntersectsCull(ray.Origin, ray.Direction, m_verts[i].Position,
                        m_verts[i + 1].Position, m_verts[i + 2].Position, ref t, ref u, ref v))
                    {
                        if (t < bestt)
                        {
                            bestt = t;
                        }
                    }
                }

                // If bestt is still MaxValue, no triangle was hit. Otherwise the point of the
                // smallest t along the ray is returned.
                if (!bestt.Equals(float.MaxValue))
                {
                    point = ray.Origin + (ray.Direction * bestt);
                    return true;
                }

                return false;
            }

            private bool Resize(int newVertexCount)
            {
                if (m_verts.Length >= newVertexCount)
                {
                    return true; // We're done here!
                }

                Vertex[] newVerts = new Vertex[newVertexCount];

                if (null == newVerts)
                {
                    return false;
                }

                Array.Copy(m_verts, newVerts, m_vcount);
                m_verts = newVerts;

                return true;
            }

            /// <summary>
            /// Saves this group to a binary stream.
            /// </summary>
            /// <param name="stream">The stream to save to.</param>
            public void Save(BinaryWriter stream)
            {
                // size of the group, not including the block and block header identifiers, or name string, but including name size and stuff
                int size = m_vcount * Vertex.StructSize;

                // calculate size of the block
                int blocksize = 12 + Encoding.UTF8.GetBytes(Name).Length + 1 + 4 + size;

                // add on the size of all of the attributes
                // each key/value pair consists of a 32-bit length, and then the utf8 string of that length
                foreach (KeyValuePair<string, string> kv in m_attributes)
                {
                    // This skip must match the one in the write loop below. Otherwise blocksize
                    // disagrees with the bytes written, and LoadE3D seeks to the wrong place.
                    if (string.IsNullOrEmpty(kv.Key) || string.IsNullOrEmpty(kv.Value))
                        continue;

                    blocksize += 4 + Encoding.UTF8.GetBytes(kv.Key).Length + 4 + Encoding.UTF8.GetBytes(kv.Value).Length;
                }

                // blocksize counts the 4-byte size field plus the 8-byte id (the 12), the name and
                // its zero byte, the 4-byte data size, the vertices, every kept attribute, and the
                // 4-byte terminator. For name "ab", 3 vertices and no attributes: 12 + 2 + 1 + 4 +
                // 144 + 4 = 167.
                blocksize += 4; // four bytes for end of attributes is 0 length

                // first write the size of the block, and the block header id
                stream.Write(blocksize);
                // LoadE3D matches this 8-byte id. Because its seek starts from the position before
                // the size field, it lands right after the terminating zero length.
                stream.Write(Encoding.UTF8.GetBytes("E3DGROUP"));

                // write name
                byte[] nameArray = Encoding.UTF8.GetBytes(Name);
                stream.Write(nameArray);
                stream.Write((byte)0); // write zero terminator

                // write data size
                stream.Write(size);

                // write all of the vertices
                for (int i = 0; i < m_vcount; ++i)
                {
                    m_verts[i].Save(stream);
                }

                // write all of the attributes
                foreach (KeyValuePair<string, string> kv in m_attributes)
                {
                    // Empty keys or values are left out because a zero length reads back as the
                    // end of the list.
                    if (string.IsNullOrEmpty(kv.Key) || string.IsNullOrEmpty(kv.Value))
                        continue;

                    byte[] key = Encoding.UTF8.GetBytes(kv.Key);
                    stream.Write(key.Length);
                    stream.Write(key, 0, key.Length);

                    byte[] value = Encoding.UTF8.GetBytes(kv.Value);
                    stream.Write(value.Length);
                    stream.Write(value, 0, value.Length);
                }

                // write zero length attribute to signify end
                stream.Write((int)0);
            }

            /// <summary>
            /// vertexIndex must be in [0, VertexCount), since DeleteVertices throws otherwise. A
            /// multiple of 3 keeps whole triangles in each group. The new group gets no attributes.
            /// </summary>
            public Group Split(int vertexIndex, string secondGroupName)
            {
                Group newGroup = new Group(secondGroupName);

                newGroup.AddVertices(m_verts, vertexIndex, m_vcount - vertexIndex);

                DeleteVertices(vertexIndex, m_vcount - vertexIndex);

                return newGroup;
            }

            public override string ToString()
            {
                return string.Format("\"{0}\": {1} vertices", Name, m_vcount);
            }

            public int VertexCount
            {
                get
                {
                    return m_vcount;
                }
            }

            /// <summary>
            /// This returns the live array. Its length can exceed VertexCount, and only the first
            /// VertexCount entries are valid. Writing through it changes the group without clearing
            /// the cached bound.
            /// </summary>
            public Vertex[] Vertices
            {
                get
                {
                    return m_verts;
                }
            }
        }

        public enum eLightType
        {
            Point,
            Spot,
            LineSegment,
        }

        /* Class for defining lights. */
        public class Light
        {
            private string m_name;
            private eLightType m_type;

            // this is all we'll need for the three light types
            public Vector3D Position1, Direction;
            public UInt32 Color;
            public float Range, Angle;

            /// <summary>
            /// The name stays null until Load fills it.
            /// </summary>
            internal Light()
            {
                m_name = null;
                m_type = eLightType.Point;
            }

            public Light(Light copyme)
            {
                m_name = copyme.Name;
                m_type = copyme.m_type;

                Position1 = copyme.Position1;
                Direction = copyme.Direction;
                Color = copyme.Color;
                Range = copyme.Range;
                Angle = copyme.Angle;
            }

            public Light(string name, eLightType type)
            {
                m_name = name;
                m_type = type;
            }

            public eLightType LightType
            {
                get
                {
                    return m_type;
                }
            }

            /// <summary>
            /// Loads this light from the stream.
            /// </summary>
            /// <param name="br"></param>
            public void Load(BinaryReader br)
            {
                // read name
                StringBuilder name = new StringBuilder();
                for (byte ch = br.ReadByte(); ch != 0; ch = br.ReadByte())
                    name.Append((char)ch);

                m_name = name.ToString();

                // read type
                uint type = br.ReadUInt32();
                // The value is cast without checking, so a number outside the three defined types
                // is kept as is.
                m_type = (eLightType)type;

                // read position
                Position1 = new Vector3D(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                // read direction, color, range, and angle
                Direction = new Vector3D(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                Color = br.ReadUInt32();
                Range = br.ReadSingle();
                Angle = br.ReadSingle();
            }

            public string Name
            {
                get
                {
                    return m_name;
                }
            }

            public void Save(BinaryWriter bw)
            {
                // store block size
                int blocksize = 12 + m_name.Length + 1 + 40;
                // 12 is the 4-byte size plus the 8-byte id, and 1 is the name's zero byte. 40 is
                // the type (4), position and direction (24), and color, range and angle (12).
                bw.Write(blocksize);

                // write block id
                bw.Write(Encoding.UTF8.GetBytes("E3DLIGHT"));

                // write name
                byte[] nameArray = Encoding.UTF8.GetBytes(m_name);
                bw.Write(nameArray);
                bw.Write((byte)0);

                // write type
                uint type = (uint)m_type;
                bw.Write(type);

                // write position and direction
                bw.Write(Position1.X);
                bw.Write(Position1.Y);
                bw.Write(Position1.Z);

                bw.Write(Direction.X);
                bw.Write(Direction.Y);
                bw.Write(Direction.Z);

                // write rest
                bw.Write(Color);
                bw.Write(Range);
                bw.Write(Angle);
            }
        }

        public bool InsertGroup(int index, Group group)
        {
            // index may equal Count, which appends the group.
            if (index < 0 || index > m_groups.Count)
            {
                return false;
            }

            if (GroupExists(group.Name))
            {
                return false;
            }

            m_groups.Insert(index, group);

            return true;
        }


        // fields
        private List<Model.Axis> m_axes;

        private Dictionary<string, Box3D> m_boxes;

        /// <summary>
        /// Array of vertex groups. Each group is associated with a single indexed triangle list/texture/overall-open-state.
        /// </summary>
        private List<Model.Group> m_groups;

        private List<Model.Light> m_lights;

        /// <summary>
        /// For the user. Note: this is designed for synchronous use, if you're using Threads and the model is getting
        /// deleted, you're going to have a bad time. You need to wait till all are no longer using this model, then
        /// release this.
        /// </summary>
        public object UserData;

        // properties
        [Obsolete("Use AddGroup, GetGroup, etc.")]
        public List<Model.Group> Groups
        {
            get
            {
                // This returns the live list, so changes to it bypass the name checks.
                return m_groups;
            }
        }

        // methods
        public Model()
        {
            m_groups = new List<Group> { };
            m_lights = new List<Light> { };
            m_axes = new List<Axis> { };
            m_boxes = new Dictionary<string, Box3D> { };

            UserData = null;
        }

        /// <summary>
        /// Adds the axes, given a line segment it starts at. Name must be unique.
        /// </summary>
        public bool AddAxis(string name, LineSegment3D lineSegment)
        {
            // make sure no other axes have this name
            foreach (Axis a in m_axes)
            {
                if (a.Name.Equals(name))
                {
                    return false;
                }
            }

            m_axes.Add(new Axis(name, lineSegment));

            return true;
        }

        /// <summary>
        /// Adds a new group.
        /// </summary>
        public void AddGroup(Group group)
        {
            // There is no name check here, unlike InsertGroup, so duplicate names can come in this
            // way, including from LoadE3D. Lookups by name then find the first match.
            m_groups.Add(group);
        }

        /// <summary>
        /// Tries to add a new light, and returns true if succeeded. Fails if another light has the same name.
        /// </summary>
        public bool AddLight(Light light)
        {
            // A duplicate name is refused silently. LoadE3D ignores the result, so a repeated
            // light in a file is dropped.
            if (GetLight(light.Name) == null)
            {
                m_lights.Add(light);
                return true;
            }

            return false; // already exists
        }

        public int AxisCount
        {
            get
            {
                return m_axes.Count;
            }
        }

        /// <summary>
        /// Lets you know whether an axis by the given name exists.
        /// </summary>
        public bool AxisExists(string name)
        {
            foreach (Axis a in m_axes)
            {
                if (a.Name.Equals(name))
                {
                    return true;
                }
            }

            return false;
        }

        public Dictionary<string, Box3D> Boxes
        {
            get
            {
                return m_boxes;
            }
        }

        /// <summary>
        /// Clear all groups.
        /// </summary>
        public void Clear()
        {
            m_groups.Clear();
            m_axes.Clear();
            m_lights.Clear();
            m_boxes.Clear();
        }

        /// <summary>
        /// Gets the first selected group, even if there are multiple.
        /// </summary>
        public Group FirstSelectedGroup
        {
            get
            {
                // Groups are checked in list order.
                foreach (Group g in m_groups)
                {
                    if (g.Selected)
                    {
                        return g;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the axis at the given index.
        /// </summary>
        public Axis GetAxis(int index)
        {
            return m_axes[index];
        }

        /// <summary>
        /// Gets the axis by the given name, or null if one doesn't exist.
        /// </summary>
        public Axis GetAxis(string name)
        {
            for (int i = 0; i < m_axes.Count; ++i)
            {
                if (m_axes[i].Name.Equals(name))
                {
                    return m_axes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike Group.BoundingSphere, the center is the mean of all vertices, summed in double,
        /// and nothing is cached.
        /// </summary>
        public Sphere GetBoundingSphere()
        {
            int i;

            double avgx = 0;
            double avgy = 0;
            double avgz = 0;
            foreach (Model.Group grp in m_groups)
            {
                Model.Vertex[] verts = grp.Vertices;
                for (i = 0; i < grp.VertexCount; i++)
                {
                    avgx += verts[i].X;
                    avgy += verts[i].Y;
                    avgz += verts[i].Z;
                }
            }

            int count = VertexCount;
            // With no vertices this is 0/0 in double, which gives NaN, so the center is NaN and
            // the radius stays 0.
            avgx /= count;
            avgy /= count;
            avgz /= count;

            Vector3D center = new Vector3D((float)avgx, (float)avgy, (float)avgz);

            float maxradius = 0;
            foreach (Model.Group grp in m_groups)
            {
                Model.Vertex[] verts = grp.Vertices;
                for (i = 0; i < grp.VertexCount; i++)
                {
                    float radius = (verts[i].Position - center).Length;
                    if (radius > maxradius)
                    {
                        maxradius = radius;
                    }
                }
            }

            return new Sphere(center, maxradius);
        }

        /// <summary>
        /// Gets a group by the given index in the group array.
        /// </summary>
        public Group GetGroup(int index)
        {
            return m_groups[index];
        }

        /// <summary>
        /// Gets a group by the given name.
        /// </summary>
        public Group GetGroup(string name)
        {
            foreach (Group g in m_groups)
            {
                // string.Equals(string) is ordinal and case-sensitive, and the first match wins.
                if (g.Name.Equals(name))
                {
                    return g;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the index of the group by name.
        /// </summary>
        public int GetGroupIndex(string name)
        {
            for (int i = 0; i < m_groups.Count; ++i)
            {
                if (m_groups[i].Name.Equals(name))
                {
                    return i;
                }
            }

            return -1;
        }

        public string GetGroupName(int groupIndex)
        {
            return m_groups[groupIndex].Name;
        }

        public Light GetLight(int index)
        {
            return m_lights[index];
        }

        public Light GetLight(string lightName)
        {
            foreach (Light l in m_lights)
            {
                if (l.Name.Equals(lightName))
                {
                    return l;
                }
            }

            return null;
        }

        public int GroupCount
        {
            get
            {
                return m_groups.Count;
            }
        }

        /// <summary>
        /// Lets you know whether a group by the given name exists or not.
        /// </summary>
        public bool GroupExists(string name)
        {
            foreach (Group g in m_groups)
            {
                if (g.Name.Equals(name))
                {
                    return true;
                }
            }

            return false;
        }

        public int LightCount
        {
            get
            {
                return m_lights.Count;
            }
        }

        /// <summary>
        /// Lets you know whether a light by the given name exists or not.
        /// </summary>
        public bool LightExists(string lightName)
        {
            foreach (Light l in m_lights)
            {
                if (l.Name.Equals(lightName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads whatever model is given in the stream. If it is E3D or 3DS,
        /// it loads it. Returns true if sucessful, or false if the format is unknown.
        /// </summary>
        public bool Load(Stream s)
        {
            BinaryReader br = new BinaryReader(s);

            // This value is the four bytes "EDAT" that SaveE3D writes first, read as a
            // little-endian uint. LoadE3D then continues right after these 4 bytes.
            uint formatid = br.ReadUInt32();

            // E3D magic number ("EDAT")
            if (1413563461u == formatid)
            {
                return LoadE3D(br);
            }
                // ".3ds" main chunk
            else if (19789u == (formatid & 0xFFFF))
            {
                // return stream position to start
                br.BaseStream.Position -= 4;

                // Only the low 16 bits are tested because a 3DS file starts with a 2-byte chunk
                // id, and the upper two bytes already read belong to the chunk length. The stream
                // is moved back 4 bytes first so that Load3DS reads that main chunk header itself.
                // Position is set here and during loading, so the stream must be seekable.
                Load3DS(br);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Private method for loading the 3DS model.
        /// </summary>
        private void Load3DS(BinaryReader br)
        {
            // Loading replaces everything currently in the model.
            Clear();

            // go through all of the blocks
            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                // blockpos is taken before the header because chunk sizes include the 6 header
                // bytes.
                long blockpos = br.BaseStream.Position;

                // 2 byte chunk id, 4 byte length
                ushort chunkid = br.ReadUInt16();
                int chunksize = br.ReadInt32();

                if (16384 == chunkid) // object block
                {
                    // load all blocks within
                    Load3dsObject(br, chunksize);

                    // set new stream position
                    br.BaseStream.Position = blockpos + chunksize;
                }
                    // main and editor blocks are entered, all others are skipped
                else if (chunkid != 19789 && chunkid != 15677)
                {
                    // Main and editor chunks fall through with only their 6-byte header consumed,
                    // so their children are read by this same loop. Any other chunk is skipped
                    // whole.
                    br.BaseStream.Position = blockpos + chunksize;
                }
            }

            return;
        }

        /// <summary>
        /// Loads a group or whatever.
        /// </summary>
        private bool Load3dsObject(BinaryReader br, int Size)
        {
            // At this point the position is just past the 6-byte header (2-byte id, 4-byte
            // length), and Size counts that header, so subtracting 6 gets back to the block start.
            // For example, a header at 100 with Size 50 leaves the reader at 106 and objectend at
            // 150.
            long objectend = br.BaseStream.Position - 6 + Size;

            StringBuilder sb = new StringBuilder();
            for (byte b = br.ReadByte(); b != 0; b = br.ReadByte())
            {
                sb.Append((char)b);
            }

            string name = sb.ToString();


            ushort blockid2 = br.ReadUInt16();
            // An object becomes a group only when its name is followed directly by this sub-block
            // id. Anything else returns false, which Load3DS ignores, and the caller's seek skips
            // the object.
            if (16640 == blockid2)
            {
                // The size of this enclosing block is not used; the loop below is bounded by
                // objectend instead.
                int size2 = br.ReadInt32();
                Group g = new Group(name);

                ushort[] indices = null;

                while (br.BaseStream.Position < objectend)
                {
                    long blockpos2 = br.BaseStream.Position;

                    blockid2 = br.ReadUInt16();
                    size2 = br.ReadInt32();

                    if (16656 == blockid2)
                    {
                        // vertex count
                        ushort vertexcount = br.ReadUInt16();

                        Model.Vertex[] verts = new Vertex[vertexcount];

                        // read all
                        for (int i = 0; i < vertexcount; ++i)
                        {
                            // Only the position is read here. The normal and texture coordinates
                            // stay zero, and the color is set to white below.
                            verts[i].LoadPosition(br);

                            // default texture coords/colors
                            verts[i].Color = float4.ColorWhite;
                        }

                        // Vertex blocks append, so several in one object are concatenated, and
                        // face indices address the combined list.
                        g.AddVertices(verts, vertexcount);
                    }
                    else if (16672 == blockid2)
                    {
                        ushort facecount = br.ReadUInt16();
                        // If the object has more than one face block, only the last one is kept.
                        // facecount is at most 65535, so this holds at most 196605 entries.
                        indices = new ushort[facecount * 3];

                        for (int f = 0; f < facecount; ++f)
                        {
                            indices[f * 3] = br.ReadUInt16();
                            indices[f * 3 + 1] = br.ReadUInt16();
                            indices[f * 3 + 2] = br.ReadUInt16();

                            // read "face infos" word, but don't do anything with it
                            br.ReadUInt16();
                        }
                    }

                    // set new stream position
                    br.BaseStream.Position = blockpos2 + size2;
                }

                if (indices != null)
                {
                    // Indexed faces are expanded into a flat list of three vertices per triangle.
                    // This is the layout that RayIntersects and the triangle and quad adders use.
                    g.Inflate(indices);

                    indices = null;
                }

                // ready to add
                AddGroup(g);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads from an E3D stream.
        /// </summary>
        private bool LoadE3D(BinaryReader br)
        {
            // Loading replaces everything currently in the model. Reading starts just after the
            // 4-byte magic already consumed by Load.
            Clear();

            // loop till break or exception
            for (int blocksize = 0;;)
            {
                long blockpos = br.BaseStream.Position;

                // block size
                try
                {
                    // blockpos is taken before this field and blocksize includes it, so blockpos +
                    // blocksize is the start of the next block.
                    blocksize = br.ReadInt32();
                }
                catch (EndOfStreamException)
                {
                    // end of the stream this is actually expected, if this is the top level block.
                    // however it is an exception of sorts if it's a child block
                    break;
                }

                // A zero size ends the data. Running out of stream at a block boundary also ends
                // it normally, and SaveE3D relies on that because it writes no zero block.
                if (blocksize == 0)
                {
                    return true;
                }
                else if (blocksize < 0)
                {
                    throw new ArgumentOutOfRangeException("E3D block size value was less than 0. The data is corrupt.");
                }

                // there is a block id
                byte[] blockid = new byte[8];
                // A short id read stops loading with false, and blocks read so far stay in the
                // model.
                if (8 != br.Read(blockid, 0, 8)) return false;

                // convert block id to string
                string id = Encoding.UTF8.GetString(blockid, 0, 8);

                // Any other id is skipped by the seek at the end of the loop.
                if (id.Equals("E3DGROUP"))
                {
                    // This is a placeholder name, replaced by Group.Load.
                    Group newGroup = new Group(" ");

                    // read group
                    newGroup.Load(br);

                    // copy from temp to our vector
                    AddGroup(newGroup);
                }
                else if (id.Equals("E3DLIGHT"))
                {
                    Light newLight = new Light();

                    // read light
                    newLight.Load(br);

                    AddLight(newLight);
                }
                else if (id.Equals("E3D_AXIS"))
                {
                    // get name
                    StringBuilder name = new StringBuilder();
                    // A name followed by two points of three floats each, matching what SaveE3D
                    // writes. AddAxis drops a repeated name.
                    for (byte ch = br.ReadByte(); ch != 0; ch = br.ReadByte())
                        name.Append((char)ch);

                    string n = name.ToString();

                    // get position vector
                    float x, y, z;

                    x = br.ReadSingle();
                    y = br.ReadSingle();
                    z = br.ReadSingle();

                    Vector3D first = new Vector3D(x, y, z);

                    // get position vector
                    x = br.ReadSingle();
                    y = br.ReadSingle();
                    z = br.ReadSingle();

                    Vector3D second = new Vector3D(x, y, z);
                    // add
                    AddAxis(n, new LineSegment3D(first, second));
                }
                else if (id.Equals("E3D__BOX"))
                {
                    // get name
                    StringBuilder name = new StringBuilder();
                    for (byte ch = br.ReadByte(); ch != 0; ch = br.ReadByte())
                        name.Append((char)ch);

                    string n = name.ToString();

                    // get center, x/y/z half-axis vectors
                    float x, y, z;

                    // center vector
                    x = br.ReadSingle();
                    y = br.ReadSingle();
                    z = br.ReadSingle();

                    Vector3D center = new Vector3D(x, y, z);

                    // X half-axis vector
                    x = br.ReadSingle();
                    y = br.ReadSingle();
                    z = br.ReadSingle();

                    Vector3D xaxis = new Vector3D(x, y, z);

                    // Y half-axis vector
                    x = br.ReadSingle();
                    y = br.ReadSingle();
                    z = br.ReadSingle();

                    Vector3D yaxis = new Vector3D(x, y, z);

                    // Z half-axis vector
                    x = br.ReadSingle();
                    y = br.ReadSingle();
                    z = br.ReadSingle();

                    // Dictionary.Add throws ArgumentException on a repeated box name, which ends
                    // loading with that exception.
                    Vector3D zaxis = new Vector3D(x, y, z);

                    // add
                    m_boxes.Add(n, Box3D.FromCenterAndAxes(center, xaxis, yaxis, zaxis));
                }

                // set new stream position
                br.BaseStream.Position = blockpos + blocksize;
            }

            // This is reached only through the break at end of stream.
            return true; // if we caught the exception, it ended normally; return true
        }

        /// <summary>
        /// Renames all groups to be one group named newGroupName. So basically merges all groups into one group.
        /// </summary>
        public void MergeAllGroups(string newGroupName)
        {
            // make new group
            Group merged = new Group(newGroupName);

            // index all groups
            while (m_groups.Count > 0)
            {
                // Only the first VertexCount entries of each group are copied, in group order.
                // Names, attributes and the other group state are dropped. With no groups, the
                // result is a single empty group.
                merged.AddVertices(m_groups[0].Vertices, m_groups[0].VertexCount);

                m_groups.RemoveAt(0);
            }

            m_groups.Add(merged);
        }

        /// <summary>
        /// Removes the axis with the given name from the axes list. Returns true if it succeeds, false
        /// if it couldn't find the axis to remove.
        /// </summary>
        public bool RemoveAxis(string axisName)
        {
            for (int i = 0; i < m_axes.Count; i++)
            {
                if (m_axes[i].Name.Equals(axisName))
                {
                    m_axes.RemoveAt(i);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the given group from the array, if it is there.
        /// </summary>
        public bool RemoveGroup(string groupName)
        {
            for (int i = 0; i < m_groups.Count; ++i)
            {
                if (m_groups[i].Name.Equals(groupName))
                {
                    // Only the first group with this name is removed.
                    m_groups.RemoveAt(i);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the group at the given index, will throw an exception if the index is out of bounds or something.
        /// </summary>
        public void RemoveGroupAt(int index)
        {
            m_groups.RemoveAt(index);
        }

        public void RemoveLight(int lightIndex)
        {
            m_lights.RemoveAt(lightIndex);
        }

        /// <summary>
        /// Renames a group with a new name. Fails if a group by currentName doesn't exist
        /// OR if a group by newName already exists.
        /// </summary>
        public bool RenameGroup(string currentName, string newName)
        {
            // Renaming a group to its own name fails, because newName then already exists.
            if (GroupExists(newName) || !GroupExists(currentName))
            {
                return false;
            }

            GetGroup(currentName).Name = newName;

            return true;
        }

        /// <summary>
        /// Replaces the group at the given index with the given group, replacing the name and everything.
        /// </summary>
        public bool ReplaceGroup(int index, Group newGroup)
        {
            if (index < 0 || index >= m_groups.Count)
            {
                return false;
            }

            // A name already held by the group at this index is allowed, so a group can be
            // replaced by one with the same name.
            if (GroupExists(newGroup.Name))
            {
                // if the group exists, it must be at this group, can't possibly be a dupe somewhere else!
                if (!m_groups[index].Name.Equals(newGroup.Name))
                {
                    return false;
                }
            }

            m_groups[index] = newGroup;

            return true;
        }

        /// <summary>
        /// Saves the scene to a stream in the new E3D format.
        /// </summary>
        public void SaveE3D(Stream s)
        {
            BinaryWriter bw = new BinaryWriter(s);

            // write magic number of file
            byte[] embmag = Encoding.UTF8.GetBytes("EDAT");
            // These are the 4 bytes Load checks. Blocks follow in the order groups, axes, lights,
            // boxes.
            bw.Write(embmag);

            int i;

            // write groups
            for (i = 0; i < m_groups.Count; ++i)
            {
                m_groups[i].Save(bw);
            }

            // write axes
            if (m_axes.Count > 0)
            {
                foreach (Axis axis in m_axes)
                {
                    // store block size
                    int blocksize = 12 + axis.Name.Length + 1 + 24;
                    // The size field and id (12), the name and its zero byte, then two points of
                    // three floats (24).
                    bw.Write(blocksize);

                    // write block id
                    bw.Write(Encoding.UTF8.GetBytes("E3D_AXIS"));

                    // write name
                    byte[] axisname = Encoding.UTF8.GetBytes(axis.Name);
                    bw.Write(axisname);
                    bw.Write((byte)0);

                    // the points
                    Vector3D[] vecs = new Vector3D[2] { axis.Segment.Point1, axis.Segment.Point2 };

                    foreach (Vector3D v3d in vecs)
                    {
                        bw.Write(v3d.X);
                        bw.Write(v3d.Y);
                        bw.Write(v3d.Z);
                    }
                }
            }

            if (m_lights.Count > 0)
            {
                foreach (Light l in m_lights)
                {
                    l.Save(bw);
                }
            }

            // also write OBBs
            foreach (KeyValuePair<string, Box3D> kv in m_boxes)
            {
                // store block size
                int blocksize = 12 + kv.Key.Length + 1 + 48;
                // 48 covers the center and the three half-axis vectors, three floats each.
                bw.Write(blocksize);

                // write block id
                bw.Write(Encoding.UTF8.GetBytes("E3D__BOX"));

                // write name
                byte[] boxname = Encoding.UTF8.GetBytes(kv.Key);
                bw.Write(boxname);
                bw.Write((byte)0);

                // write center and half-axis vectors
                Vector3D xaxis;
                Vector3D yaxis;
                Vector3D zaxis;

                kv.Value.GetAxes(out xaxis, out yaxis, out zaxis);

                Vector3D[] vecs = new Vector3D [] { kv.Value.Center, xaxis, yaxis, zaxis };

                foreach (Vector3D v3d in vecs)
                {
                    bw.Write(v3d.X);
                    bw.Write(v3d.Y);
                    bw.Write(v3d.Z);
                }
            }
        }

        /// <summary>
        /// Gets the vertex count of the entire model.
        /// </summary>
        public int VertexCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_groups.Count; ++i)
                {
                    count += m_groups[i].VertexCount;
                }
                return count;
            }
        }
    }
}
