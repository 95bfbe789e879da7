/*
 * An RGBA colour with float channels and component-wise add, subtract and scale, which
 * SoftwareRender uses to blend vertex colours by barycentric weights. Channels are never clamped
 * here, so results may go above 1 or below 0 until they are converted back to bytes.
 */
namespace TELSABEX
{
    /// <summary>
    /// An RGBA colour with each channel a float, 1.0 being full.
    /// </summary>
    internal struct float4
    {
        public static readonly float4 Zero = new float4(0, 0, 0, 0);
        public static readonly float4 ColorWhite = new float4(1, 1, 1, 1);

        public float r;
        public float g;
        public float b;
        public float a;

        public float4(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Unpacks 0xAARRGGBB, so 0xFF0000FF gives (0, 0, 1, 1).
        /// </summary>
        public static float4 FromBGRA(uint color)
        {
            // Each byte is divided by 255, so 0x80 gives about 0.502. Alpha is the top byte and
            // needs no mask, because shifting a uint right fills with zeros.
            return new float4(((color >> 16) & 0xFF) / 255f, ((color >> 8) & 0xFF) / 255f,
                              (color & 0xFF) / 255f, (color >> 24) / 255f);
        }

        public static float4 operator +(float4 c1, float4 c2)
        {
            return new float4(c1.r + c2.r, c1.g + c2.g, c1.b + c2.b, c1.a + c2.a);
        }

        public static float4 operator -(float4 c1, float4 c2)
        {
            return new float4(c1.r - c2.r, c1.g - c2.g, c1.b - c2.b, c1.a - c2.a);
        }

        /// <summary>
        /// Alpha is scaled too, so the weighted sum of three colours with weights adding to 1 keeps
        /// alpha in range.
        /// </summary>
        public static float4 operator *(float4 c, float f)
        {
            return new float4(c.r * f, c.g * f, c.b * f, c.a * f);
        }

        public override string ToString()
        {
            return "(" + r + ", " + g + ", " + b + ", " + a + ")";
        }
    }
}
