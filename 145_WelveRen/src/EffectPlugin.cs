/*
 * Renders a strange-attractor image as a Paint.NET effect. OnSetRenderInfo copies the dialog's
 * settings and, when processing is switched on, runs calcAttractor. calcAttractor iterates the
 * chosen 2D or 3D trigonometric map millions of times and counts how often each pixel is hit in
 * the shared buffer field. Render then hands each region of interest to MyRender, which turns
 * those counts into colours through a response curve and a colour scheme. Because Render only
 * reads buffer, a render with no completed calculation draws nothing. Progress and the redo
 * request travel through the static passClass.ThisTag string.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Drawing;
using System.Reflection;

namespace WelveRen
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "DraleVo StrangeAttractor")]
    public class EffectPlugin:Effect
    {
        /// <summary>
        /// Fraction of the half-width and half-height of the selection that a map coordinate of 1
        /// spans; 0.5 puts x = 1 halfway between centre and edge.
        /// </summary>
        double Scale = 0.5;
        /// <summary>
        /// Nine slider values, each turned into one map coefficient in calcAttractor.
        /// </summary>
        double[] Amount = new double[9];
        byte Scheme;
        int Density = 20;
        bool PreProcess;
        Color LowC,HiC;
        byte Algo;
        bool TransBack;
        bool AutoRedo;
        int Curve;
        /// <summary>
        /// Per-pixel hit counts indexed [x, y] and capped at 1000; it stays zero-length until the
        /// first calculation, and MyRender skips drawing while it is empty.
        /// </summary>
        int[,] buffer = new int[0, 0];
        private static Version version;
        /// <summary>
        /// Title text built once by the static constructor from the assembly name and version.
        /// </summary>
        public static string frmtext;
        public static string StaticName{get{return "DraleVo StrangeAttractor";}}
        public static Image StaticIcon{get{return Properties.Resources.icon;}}
        public static string StaticSubMenuName {get{return SubmenuNames.Render;}}
       
        /// <summary>
        /// The Configurable flag is what makes the host ask CreateConfigDialog for a settings
        /// dialog.
        /// </summary>
        public EffectPlugin():base(StaticName,StaticIcon,StaticSubMenuName, EffectFlags.Configurable)
        {}

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }

        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);
        }
        
        /// <summary>
        /// Runs before Render for each new set of settings, so the expensive attractor pass happens
        /// once here rather than once per region.
        /// </summary>
        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken)parameters;
            Scale = token.Scale;
            // This copies the array reference, so the effect and the token share one Amount array.
            Amount = token.Amount;
            Scheme = token.Scheme;
            Density = token.Density;
            LowC = token.CustomLow;
            HiC=token.CustomHigh;
            PreProcess=token.Process;
            Algo=token.Algorithm;
            TransBack=token.TransBack;
            AutoRedo=token.AutoRedo;
            Curve=token.Curve;

            // do heavy stuff
            if ( PreProcess)
            {
                calcAttractor(dstArgs.Surface);
            }
            // Reports 100 even when calcAttractor returned early on cancel, so the dialog always
            // sees completion, unless the run just asked the dialog to redo ("NoJoy").
            if (!PreProcess || WelveRen.passClass.ThisTag != "NoJoy")
                WelveRen.passClass.ThisTag = Convert.ToString(100);
            base.OnSetRenderInfo(parameters, dstArgs, srcArgs);
        }

        /// <summary>
        /// Draws only the rectangles from startIndex to startIndex + length - 1, so separate calls
        /// can split the work between them.
        /// </summary>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            PdnRegion region = base.EnvironmentParameters.GetSelection(srcArgs.Bounds);
            if (length == 0)
            {
                return;
            }
            for (int i = startIndex; i < (startIndex + length); i++)
            {
                MyRender(dstArgs.Surface, srcArgs.Surface, rois[i]);
            }

        }

        /// <summary>
        /// Fills buffer with hit counts for the current settings, then writes a progress percentage
        /// or "NoJoy" to passClass.ThisTag.
        /// </summary>
        private void calcAttractor(Surface dst)
        {

            // A cancel here returns before buffer is reallocated, so the previous counts stay and
            // are drawn.
            if (IsCancelRequested)
            {
                return;

            }

            if (!PreProcess)
            {
                return;
            }


            // A new buffer covers the whole surface on each run, so counts from an earlier run
            // never carry over.
            buffer = new int[dst.Width, dst.Height];

            Rectangle r = base.EnvironmentParameters.GetSelection(dst.Bounds).GetBoundsInt();

            // The midpoint of the selection bounds is the point where a map value of 0 lands.
            int x_mid = (r.Right - r.Left) / 2 + r.Left;
            int y_mid = (r.Bottom - r.Top) / 2 + r.Top;

            double a = 0;
            double b = 0;
            double c = 0;
            double d = 0;
            double e = 0;
            double f = 0;
            double g = 0;
            double h = 0;
            double i = 0;
            double oldx = 0;
            double oldy = 0;
            double oldz = 0;
            int k = 0;
            k = 0;
            System.Array.Clear(buffer, 0, buffer.Length);
            // Each coefficient is 3 - 6 * Amount, so an Amount of 0 gives 3, 0.5 gives 0 and 1
            // gives -3; the starting point depends on the map.
            switch (Algo)
            {
                case 0: oldx = 0.5;
                    oldy = 0.5;
                    a = (Amount[0] * -3) + ((1 - Amount[0]) * 3);
                    b = (Amount[1] * -3) + ((1 - Amount[1]) * 3);
                    c = (Amount[2] * -3) + ((1 - Amount[2]) * 3);
                    d = (Amount[3] * -3) + ((1 - Amount[3]) * 3);
                    break;
                case 1: oldx = 0.5;
                    oldy = 0.5;
                    a = (Amount[0] * -3) + ((1 - Amount[0]) * 3);
                    c = (Amount[2] * -3) + ((1 - Amount[2]) * 3);
                    d = (Amount[3] * -3) + ((1 - Amount[3]) * 3);
                    b = (Amount[1] * -3) + ((1 - Amount[1]) * 3);
                    break;
                case 2: oldx = -1;
                    oldy = 0;
                    a = (Amount[0] * -3) + ((1 - Amount[0]) * 3);
                    b = (Amount[1] * -3) + ((1 - Amount[1]) * 3);
                    c = (Amount[2] * -3) + ((1 - Amount[2]) * 3);
                    d = (Amount[3] * -3) + ((1 - Amount[3]) * 3);
                    break;
                case 3: oldx = 0;
                    oldy = 0;
                    a = (Amount[0] * -3) + ((1 - Amount[0]) * 3);
                    b = (Amount[1] * -3) + ((1 - Amount[1]) * 3);
                    break;
                case 4: oldx = 0;
                    oldy = 0;
                    oldz = 0;
                    a = (Amount[0] * -3) + ((1 - Amount[0]) * 3);
                    b = (Amount[1] * -3) + ((1 - Amount[1]) * 3);
                    c = (Amount[2] * -3) + ((1 - Amount[2]) * 3);
                    d = (Amount[3] * -3) + ((1 - Amount[3]) * 3);
                    e = (Amount[4] * -3) + ((1 - Amount[4]) * 3);
                    f = (Amount[5] * -3) + ((1 - Amount[5]) * 3);
                    break;
                case 5: oldx = 0;
                    oldy = 0;
                    oldz = 0;
                    // This map uses the narrower range 2 - 4 * Amount, so an Amount of 0.25 gives
                    // 1.
                    a = (Amount[0] * -2) + ((1 - Amount[0]) * 2);
                    b = (Amount[1] * -2) + ((1 - Amount[1]) * 2);
                    c = (Amount[2] * -2) + ((1 - Amount[2]) * 2);
                    d = (Amount[3] * -2) + ((1 - Amount[3]) * 2);
                    e = (Amount[4] * -2) + ((1 - Amount[4]) * 2);
                    f = (Amount[5] * -2) + ((1 - Amount[5]) * 2);
                    g = (Amount[6] * -2) + ((1 - Amount[6]) * 2);
                    h = (Amount[7] * -2) + ((1 - Amount[7]) * 2);
                    i = (Amount[8] * -2) + ((1 - Amount[8]) * 2);
                    break;
                case 6: oldx = 0;
                    oldy = 0;
                    oldz = 0;
                    a = (Amount[0] * -3) + ((1 - Amount[0]) * 3);
                    b = (Amount[1] * -3) + ((1 - Amount[1]) * 3);
                    c = (Amount[2] * -3) + ((1 - Amount[2]) * 3);
                    d = (Amount[3] * -3) + ((1 - Amount[3]) * 3);
                    e = (Amount[4] * -3) + ((1 - Amount[4]) * 3);
                    f = (Amount[5] * -3) + ((1 - Amount[5]) * 3);
                    break;

            }
            // Density is in millions of iterations, so the default of 20 runs 20,000,000 steps;
            // cancel is checked on every step.
            for (int num = 0; num < Density * 1000000; num++)
            {
                if (IsCancelRequested)
                {
                    return;

                }
                if (!PreProcess)
                {
                    return;
                }

                float x4 = 0;
                float y4 = 0;
                float z4=0;

                // Maps 0 to 3 use only x and y. Maps 4 to 6 also carry z from step to step, but
                // only x and y are plotted.
                switch (Algo)
                {                    
                    case 0: x4 = (float)(Math.Sin(oldy * b) + c * Math.Sin(b * oldx)); y4 = (float)(Math.Sin(a * oldx) + d * Math.Sin(a * oldy)); oldx = x4; oldy = y4;  break;
                    case 1: x4 = (float)(Math.Sin(oldy * a) + Math.Cos(c * oldx)); y4 = (float)(Math.Sin(c * oldx) - Math.Cos(d * oldy)); oldx = x4; oldy = y4; break;
                    case 2: x4 = (float)(Math.Abs(Math.Pow(Math.Sin(oldy * a), 3)) + Math.Cos(c * oldx)); y4 = (float)(Math.Abs(Math.Pow(Math.Sin(c * oldx), 2)) - (Math.Cos(d * oldy) * Math.Cos(d * oldy))); oldx = x4; oldy = y4; break;
                    case 3: x4 = (float)(Math.Sin(oldy * a) + Math.Cos(a * oldx)); y4 = (float)(Math.Sin(b * oldx) - Math.Cos(b * oldy)); oldx = x4; oldy = y4;  break;
                    case 4: x4 = (float)(oldz * System.Math.Sin(a * oldx) - System.Math.Cos(b * oldy)); y4 = (float)(oldx * System.Math.Cos(c * oldy) + System.Math.Sin(d * oldz)); z4 = (float)(oldy * System.Math.Sin(e * oldz) - System.Math.Cos(f * oldx)); oldx = x4; oldy = y4; oldz = z4;  break;
                    case 5: x4 = (float)(oldy * Math.Sin(a * oldx) + Math.Cos(b * oldy) + Math.Sin(c * oldz)); y4 = (float)(oldz * Math.Sin(d * oldx) + Math.Cos(e * oldy) + Math.Sin(f * oldz)); z4 = (float)(oldx * Math.Sin(g * oldx) + Math.Cos(h * oldy) + Math.Sin(i * oldz)); oldx = x4; oldy = y4; oldz = z4;  break;
                    case 6: x4 = (float)(oldz * Math.Sin(a * oldx) + Math.Cos(b * oldy)); y4 = (float)(oldx * Math.Sin(c * oldy) + Math.Cos(d * oldz)); z4 = (float)(oldy * Math.Sin(e * oldz) - Math.Cos(f * oldx)); oldx = x4; oldy = y4; oldz = z4;  break;
                }

               
                
                // Map values scale around the midpoint. With a selection 800 wide starting at 0,
                // x_mid is 400, and with Scale 0.5 an x4 of 1 gives 1 * 200 + 400 = 600.
                int xx = (int)(x4 * (x_mid * Scale) + x_mid);
                int yy = (int)(y4 * (y_mid * Scale) + y_mid);
                bool cont = true;
                // Only points with 0 <= xx < r.Right and 0 <= yy < r.Bottom are counted; every
                // other step still advances the map but leaves no mark.
                cont = (xx >= r.Right ? false : cont);
                cont = (yy >= r.Bottom ? false : cont);
                cont = (xx < 0 ? false : cont);
                cont = (yy < 0 ? false : cont);

                if (cont)
                {
                    // A count stops growing at 1000, and k rises once per pixel, at the step where
                    // that pixel reaches exactly 10 hits.
                    buffer[xx, yy] = (buffer[xx, yy] == 1000 ? 1000 : buffer[xx, yy] + 1);
                    if (buffer[xx, yy]==10)
                        k++;
                }
                // Integer division turns num into a percentage from 0 to 99. With Density 20, step
                // 10,000,000 gives 10,000,000 / 20 / 10000 = 50.
                int nm=(int)(num/Density/10000);
                int buflen=(int)(buffer.Length/50);
                // With AutoRedo on, the percentage is reported only until 50, or after k reaches
                // 2% of the buffer; a 1000 by 800 buffer needs 16,000 such pixels.
                if (nm < 50 || k >= buflen || AutoRedo==false)
                {
                    WelveRen.passClass.ThisTag = Convert.ToString(nm);
                }
                
            }
            // With AutoRedo on, a run that ends with fewer than 2% of pixels at 10 hits asks the
            // dialog to randomize and redo.
            WelveRen.passClass.ThisTag = (AutoRedo && k < buffer.Length / 50) ? "NoJoy" : Convert.ToString(100);

        }

        /// <summary>
        /// Converts the hit counts in rect into colours on dst, checking for cancel once per row.
        /// </summary>
        private void MyRender(Surface dst, Surface src, Rectangle rect)
        {
            if (buffer.Length == 0) return;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                if (this.IsCancelRequested)
                {
                    return;
                }
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    int px = 0;                    
                    double tmp=0;

                    // Count 1000 normalises to 1. Curve 1 squares that value, so 500 becomes 250.
                    // Curve 2 takes the square root, so 250 becomes 500. Curve 0 keeps the count.
                    switch (Curve)
                    {
                        case 0: px = buffer[x, y];
                            break;
                        case 1: tmp = buffer[x,y] / 1000d;
                            tmp=tmp*tmp*1000;
                            px= (int)tmp;

                            break;
                        case 2: tmp = buffer[x, y] / 1000d;
                            tmp = Math.Sqrt(tmp) * 1000;
                            px = (int)tmp;

                            break;
                    }

                    ColorBgra pix = new ColorBgra();

                    // Schemes 0 to 5 ramp one channel from 0 to 255 as px goes from 0 to 500, then
                    // ramp a second channel from 0 to 255 over 500 to 1000. At px 750 the first
                    // channel is 255 and the second is 127.
                    switch (Scheme)
                    {
                        case 0:
                            // With TransBack on, alpha follows the count: px 500 gives alpha 127
                            // and px 1000 gives 255.
                            pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.R = (byte)(px > 500 ? 255 : (px * 255) / 500);
                            if (px > 500) pix.G = (byte)(((px - 500) * 255) / 500);
                            break;    
                        case 1: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.B = (byte)(px > 500 ? 255 : (px * 255) / 500);
                            if (px > 500) pix.G = (byte)(((px - 500) * 255) / 500);
                            break;
                        case 2: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.G = (byte)(px > 500 ? 255 : (px * 255) / 500);
                            if (px > 500) pix.B = (byte)(((px - 500) * 255) / 500);
                            break;
                        case 3: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.G = (byte)(px > 500 ? 255 : (px * 255) / 500);
                            if (px > 500) pix.R = (byte)(((px - 500) * 255) / 500);
                            break;
                        case 4: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.B = (byte)(px > 500 ? 255 : (px * 255) / 500);
                            if (px > 500) pix.R = (byte)(((px - 500) * 255) / 500);
                            break;
                        case 5: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.R = (byte)(px > 500 ? 255 : (px * 255) / 500);
                            if (px > 500) pix.B = (byte)(((px - 500) * 255) / 500);
                            break;
                        case 6: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            pix.R = (byte)((px * 255) / 1000);
                            pix.G = (byte)((px * 255) / 1000);
                            pix.B = (byte)((px * 255) / 1000);
                            break;
                        // Scheme 7 works on the inverted count over white. Because px itself is
                        // rewritten, the zero test at the end sees the inverted value, so a pixel
                        // with 1000 hits gets the plain background.
                        case 7: px = 1000 - px;
                            pix= ( (TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.White);
                            pix.R = (byte)((px * 255) / 1000);
                            pix.G = (byte)((px * 255) / 1000);
                            pix.B = (byte)((px * 255) / 1000);
                            break;
                        case 8: pix = ((TransBack) ? ColorBgra.FromBgra(0, 0, 0, (byte)((px * 255) / 1000)) : ColorBgra.Black);
                            // Blends the low colour toward the high colour by px / 1000, alpha
                            // included, so px 250 is 25% high and 75% low; this replaces the
                            // TransBack alpha set just above.
                            ColorBgra ca =ColorBgra.FromColor(HiC);
                            ColorBgra cb =ColorBgra.FromColor(LowC);
                            float amtb = px / 1000f;

                            pix.R = (byte)(ca.R * (amtb) + cb.R * ( 1 - amtb));
                            pix.G = (byte)(ca.G * (amtb) + cb.G * ( 1 - amtb));
                            pix.B = (byte)(ca.B * (amtb) + cb.B * ( 1 - amtb));
                            pix.A = (byte)(ca.A * (amtb) + cb.A * ( 1 - amtb));
                            break;
                    }
                    // A zero count gets the background in every scheme: transparent with TransBack
                    // on, black otherwise.
                    dst[x, y] = (px > 0 ? pix : (TransBack?ColorBgra.Transparent:ColorBgra.Black));
                }
            }
       
        }
        /// <summary>
        /// Builds frmtext as name, " ver. ", then Major.Minor.Revision; the Build number is left
        /// out.
        /// </summary>
        static EffectPlugin()
        {
            version = Assembly.GetExecutingAssembly().GetName().Version;
            frmtext = Assembly.GetExecutingAssembly().GetName().Name + " ver. " +
                version.Major + "." + version.Minor + "." + version.Revision;
 
        }


    }

}
