/*
 * Static helpers shared by the dialog and the renderer: clamping numbers to a range, reading
 * integers and floats from text where unparseable text counts as 0, wrapping parsed angles into a
 * half or full turn, shrinking a pair of lengths proportionally so their sum fits a limit, and
 * writing to a control only when its value differs. The parse-and-clamp helpers pass the parsed
 * value straight to Constrain.
 */
namespace SelriRio.Effects.RoundedRectangle
{
    using System.Windows.Forms;
    using PaintDotNet;
    using PaintDotNet.Effects;
    using PaintDotNet.IndirectUI;
    using PaintDotNet.PropertySystem;

    class Helper
    {
        internal static int Constrain(int i, int min, int max)
        {
            if (i < min)
            {
                return min;
            }
            else if (i > max)
            {
                return max;
            }
            return i;
        }

        internal static float Constrain(float f, float min, float max)
        {
            if (f < min)
            {
                return min;
            }
            else if (f > max)
            {
                return max;
            }
            return f;
        }

        /// <summary>
        /// Strings that fail to parse count as 0, so RequiresScaling("30", "x", 25) compares 30
        /// with 25 and returns true. The sum is checked, so a sum outside the int range throws
        /// OverflowException instead of wrapping.
        /// </summary>
        internal static bool RequiresScaling(string sa, string sb, int c)
        {
            int ia, ib;
            int.TryParse(sa, out ia);
            int.TryParse(sb, out ib);
            int d = checked(ia + ib);
            if (d > c)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Negative inputs are first raised to 0; if the sum still exceeds c, both are scaled by
        /// c/sum with integer division and true is returned. Example: a=10, b=20, c=20 gives
        /// 200/30=6 and 400/30=13, a total of 19 because each quotient is truncated. The products
        /// are checked, so a very large a*c or b*c throws OverflowException.
        /// </summary>
        internal static bool ConstrainScale(ref int a, ref int b, int c)
        {
            if (a < 0)
            {
                a = 0;
            }
            if (b < 0)
            {
                b = 0;
            }

            int d = checked(a + b);
            if (d > c)
            {
                a = checked(a * c) / d;
                b = checked(b * c) / d;
                return true;
            }
            return false;
        }

        internal static bool ConstrainScale(ref float a, ref float b, float c)
        {
            if (a < 0)
            {
                a = 0f;
            }
            if (b < 0)
            {
                b = 0f;
            }

            float d = a + b;
            if (d > c)
            {
                a = (a * c) / d;
                b = (b * c) / d;
                return true;
            }
            return false;
        }

        internal static int IntTryParse(string str)
        {
            int i = 0;
            int.TryParse(str, out i);
            return i;
        }

        internal static int IntTryParseConstrain(string str, int min, int max)
        {
            int i = 0;
            int.TryParse(str, out i);
            return Constrain(i, min, max);
        }

        internal static float FloatTryParseConstrain(string str, float min, float max)
        {
            float f = 0;
            float.TryParse(str, out f);
            return Constrain(f, min, max);
        }

        /// <summary>
        /// The C# % operator keeps the dividend's sign, leaving a value in (-360, 360) that one
        /// correction moves into [-180, 180]: "270" becomes -90, and "-450" gives -90 directly from
        /// %.
        /// </summary>
        internal static float FloatTryParseWrapAngle180(string str)
        {
            float f = 0;
            float.TryParse(str, out f);
            f = f % 360;
            if (f < -180)
            {
                f += 360;
            }
            else if (f > 180)
            {
                f -= 360;
            }
            return f;
        }

        /// <summary>
        /// "-90" gives -90 % 360 = -90, then adding 360 gives 270; "720" gives 0, so results fall
        /// in [0, 360).
        /// </summary>
        internal static float FloatTryParseWrapAngle360(string str)
        {
            float f = 0;
            float.TryParse(str, out f);
            f = f % 360;
            if (f < -0)
            {
                f += 360;
            }
            else if (f > 360)
            {
                f -= 360;
            }
            return f;
        }

        internal static void AssignTextIfNotEqual(SelriRio.Effects.RoundedRectangle.FilteredTextBox tb, string s)
        {
            if (tb.Text != s)
            {
                tb.Text = s;
            }
        }

        /// <summary>
        /// The int must lie within the bar's Minimum..Maximum, or the TrackBar.Value setter throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static void AssignValueIfNotEqual(System.Windows.Forms.TrackBar tb, int i)
        {
            if (tb.Value != i)
            {
                tb.Value = i;
            }
        }

    }
}
