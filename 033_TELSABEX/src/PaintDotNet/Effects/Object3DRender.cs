/*
 * Renders a configurable 3D object textured with the source image. For the sphere type, each pixel
 * is ray-traced against a sphere of radius 10 at the origin, and the hit point becomes spherical
 * texture coordinates. For other types, OnSetRenderInfo rasterizes the token's model once into a
 * private surface, with ShaderSR sampling the source. OnRender then copies that surface out, and
 * fills with zero pixels until it exists.
 */
using System;
using System.Drawing;
using PaintDotNet;
using TELSABEX;

namespace PaintDotNet.Effects
{
    internal class Object3DRender : Effect<Object3DConfigToken>
    {
        public Object3DRender()
            : base("3D Object", null, "Render", EffectFlags.Configurable)
        {
            m_src = null;
            // This is a starting camera only: RenderSphere resets the view through SetView from
            // the token, and the aspect ratio from the source size, on every call.
            m_rt = new RayTracer(
                new Vector3D(25, 25, 25),
                new Vector3D(),
                new Vector3D(0, 1, 0),
                ((float)Math.PI) / 4, 1,
                100);
            m_rt.ColorVertexEnable = false;
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new Object3DConfigDialog();
        }

        protected override unsafe void OnRender(Rectangle[] renderRects, int startIndex, int length)
        {
            // The sphere path ignores m_render and ray-traces directly, so it works even before a
            // surface has been built.
            if (Token.ObjType == Object3DConfigToken.ObjectType.Sphere)
            {
                RenderSphere(renderRects, startIndex, length);
                return;
            }
            else if (m_render == null)
            {
                // m_render is null only before the first OnSetRenderInfo, so the output is cleared
                // rather than read from a surface that does not exist yet.
                RenderEmpty(renderRects, startIndex, length);
                return;
            }

            Model model = Token.Model;

            while (length > 0)
            {
                Rectangle rect = renderRects[startIndex];

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        *DstArgs.Surface.GetPointAddressUnchecked(x, y) = m_render.GetPointUnchecked(x, y);
                    }
                }

                startIndex++;
                length--;
            }
        }

        protected override unsafe void OnSetRenderInfo(Object3DConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Releases the previous prerender before a new one is made for the new token or size.
            if (m_render != null)
                m_render.Dispose();

            m_render = new Surface(srcArgs.Width, srcArgs.Height);
            // m_src must be set before any triangle is drawn, because ShaderSR reads it for every
            // shaded pixel.
            m_src = srcArgs.Surface;

            SoftwareRender sr = new SoftwareRender(srcArgs.Width, srcArgs.Height);
            sr.SetPixelShader(new SoftwareRender.PixelShader(ShaderSR));
            // The rasterizer writes packed 32-bit pixels straight into m_render's memory from its
            // first row, so m_render must stay alive while sr draws.
            sr.SetData((uint*)m_render.GetRowAddress(0));
            sr.SetView(newToken.Eye, new Vector3D(), newToken.Up);
            sr.ClearAll(0);

            Model model = newToken.Model;
            for (int i = 0; i < model.GroupCount; i++)
            {
                Model.Group group = model.GetGroup(i);
                // Vertices are consumed as consecutive triples, each forming one triangle.
                for (int j = 0; j < group.VertexCount; j += 3)
                {
                    sr.DrawTriangle3D(group.Vertices[j], group.Vertices[j + 1], group.Vertices[j + 2]);
                }
            }
        }

        protected unsafe void RenderEmpty(Rectangle[] renderRects, int startIndex, int length)
        {
            while (length > 0)
            {
                Rectangle rect = renderRects[startIndex];

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        *DstArgs.Surface.GetPointAddressUnchecked(x, y) = ColorBgra.Zero;
                    }
                }

                startIndex++;
                length--;
            }
        }

        protected unsafe void RenderSphere(Rectangle[] renderRects, int startIndex, int length)
        {
            m_rt.AspectRatio = (float)SrcArgs.Width / (float)SrcArgs.Height;
            m_src = SrcArgs.Surface;

            Model model = Token.Model;
            m_rt.SetView(Token.Eye, new Vector3D(), Token.Up);

            Vector3D zero = new Vector3D(0, 0, 0);
            Vector3D intersectPoint = new Vector3D();
            float radius = 10;

            while (length > 0)
            {
                Rectangle rect = renderRects[startIndex];

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        // fx runs from -1 at the left column to 1 at the right. fy is flipped so
                        // the top row gives 1 and the bottom row gives -1.
                        float fx = (float)x / (float)(SrcArgs.Width - 1);
                        float fy = (float)y / (float)(SrcArgs.Height - 1);

                        fx = fx * 2 - 1;
                        fy = (1.0f - fy) * 2 - 1;
                        Ray3D ray = m_rt.GetRay(fx, fy);


                        if (ray.IntersectsSphere(zero, radius, ref intersectPoint))
                        {
                            // Atan gives (-pi/2, pi/2), which is shifted and divided into (0, 1);
                            // Acos gives [0, pi], which is divided into [0, 1]. A hit at (10, 0,
                            // 0) gives 0.5 and 0.5, sampling the centre of the source.
                            float xSample = (float)((Math.Atan(intersectPoint.Z / intersectPoint.X) + (Math.PI / 2)) / Math.PI);
                            float ySample = (float)(Math.Acos(intersectPoint.Y / intersectPoint.Length) / Math.PI);

                            *DstArgs.Surface.GetPointAddressUnchecked(x, y) = SrcArgs.Surface.GetBilinearSample(xSample * (SrcArgs.Width - 1), ySample * (SrcArgs.Height - 1));
                        }
                        else
                        {
                            *DstArgs.Surface.GetPointAddressUnchecked(x, y) = ColorBgra.Zero;
                        }
                    }
                }

                startIndex++;
                length--;
            }
        }

        public unsafe uint ShaderSR(uint color, TELSABEX.Vector2D texCoords, SoftwareRender sender)
        {
            // Texture coordinates 0..1 are scaled to the first..last pixel, and the sample's
            // packed Bgra value is returned. The incoming color and sender are unused.
            return m_src.GetBilinearSample(
                texCoords.X * (m_src.Width -1),
                texCoords.Y * (m_src.Height -1)).Bgra;
        }

        /// <summary>
        /// Prerendered model image, sized to the source and rebuilt on every OnSetRenderInfo.
        /// </summary>
        private Surface m_render;
        private Surface m_src;

        /// <summary>
        /// Ray tracer used only by the sphere path.
        /// </summary>
        private RayTracer m_rt;
    }
}
