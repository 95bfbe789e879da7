/*
 * Implements a Paint.NET render effect that runs a small fixed instruction list on every pixel.
 * OnSetRenderInfo splits a pipe-delimited string of numbers into the field list ar. Render must
 * run after it, because it groups ar into five-number InstructDef records for each pixel. Render
 * then runs the records in order against a working copy of the source pixel. The records read
 * channel, HSV, random, position or constant values, test them against each other to set a flag,
 * and write clamped results back. Each finished pixel is stored in the destination surface.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Collections;
using System.Drawing;


namespace ModelEffect
{

    /// <summary>
    /// Registered as a regular effect, with the menu placement given by StaticSubMenuName.
    /// </summary>
    [EffectCategory(EffectCategory.Effect)]
    public class EffectPlugin : Effect
    {
        /// <summary>
        /// Numeric fields as strings, filled by OnSetRenderInfo and read by every Render call; it
        /// stays null until OnSetRenderInfo has run.
        /// </summary>
        ArrayList ar;

        public static string StaticName
        {
            get
            {
                return "Starry Sky";
            }
        }

        /// <summary>
        /// Returns a new blank 16x16 bitmap on each access, so the menu entry has no drawn icon.
        /// </summary>
        public static Bitmap StaticIcon
        {
            get
            {
                return new Bitmap(16,16);
            }
        }

        

        /// <summary>
        /// Shared by all Render calls; every use below is wrapped in a lock so concurrent calls
        /// never use it at the same time.
        /// </summary>
        Random ran = new Random();

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        /// <summary>
        /// EffectFlags.None registers the effect with no configuration dialog, so parameters is not
        /// read anywhere below.
        /// </summary>
        public EffectPlugin()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.None)
        {
        }

        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Program string: five fields per instruction, each field closed by a pipe.
            string temp = "0|0|0|9|0|0|1|0|0|0|0|2|0|0|0|1|7|0|6|0|0|5|0|6|0|2|0|0|0|0|1|8|0|6|0|0|5|4|5|0|2|0|0|0|0|";
            // Rebuilt on each call, so settings from an earlier render never carry over.
            ar = new ArrayList();
            ar.Add("");
            int indes = 0;
            for (int i = 0; i < temp.Length; i++)
            {
                // Digits are appended to the current entry, so multi-digit fields such as "12"
                // stay whole.
                if (temp[i] != '|')
                {
                    ar[indes] = ar[indes].ToString() + temp[i].ToString();
                }
                else
                {
                    // A pipe starts a new entry unless it is the final character, so "1|2|" yields
                    // exactly two entries and not a trailing empty one that int.Parse would
                    // reject.
                    if (i != temp.Length - 1)
                    {
                        indes++;
                        ar.Add("");
                    }

                }
            }
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            

            for (int ir = startIndex; ir < startIndex + length; ++ir)
            {
                Rectangle rect = rois[ir];

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        // ColorBgra is a struct, so pix is a working copy; instructions edit it
                        // and the source surface is left unchanged.
                        ColorBgra pix = srcArgs.Surface[x, y];
                        
                        // Instruction flag, reset to true for each pixel; a write instruction only
                        // acts while it is true.
                        bool cond = true;

                        ArrayList instrc = new ArrayList();

                        // Groups of five fields become ActionType, Var1, Condition, Var2 and
                        // TheCustom, in that order; this parse is repeated for every pixel.
                        for (int s = 0; s < ar.Count; s += 5)
                        {
                            InstructDef tem = new InstructDef();
                            tem.ActionType = int.Parse(ar[s].ToString());
                            tem.Var1 = int.Parse(ar[s + 1].ToString());
                            tem.Condition = int.Parse(ar[s + 2].ToString());
                            tem.Var2 = int.Parse(ar[s + 3].ToString());
                            tem.TheCustom = int.Parse(ar[s + 4].ToString());
                            instrc.Add(tem);
                        }

                        for (int i = 0; i < instrc.Count; i++)
                        {
                            InstructDef tem = (InstructDef)instrc[i];

                            int vv, vvv;
                            // Var1 picks the first operand vv, and later also the channel that a
                            // write updates. HSV cases are scaled toward 0–255; for example hue
                            // 100 gives 140, and saturation 50 gives 180.
                            switch (tem.Var1)
                            {
                                case 0:
                                    vv = pix.R;
                                    break;

                                case 1:
                                    vv = pix.G;
                                    break;

                                case 2:
                                    vv = pix.B;
                                    break;

                                case 3:
                                    vvv = HsvColor.FromColor(pix.ToColor()).Hue;
                                    vv = ((int)((double)vvv * 1.4));
                                    break;

                                case 4:
                                    vvv = HsvColor.FromColor(pix.ToColor()).Saturation;
                                    vv = ((int)((double)vvv * 3.6));
                                    break;

                                case 5:
                                    vvv = HsvColor.FromColor(pix.ToColor()).Value;
                                    vv = ((int)((double)vvv * 3.6));
                                    break;

                                case 6:
                                    // Next(255) returns 0 to 254.
                                    lock (ran) { vv = ran.Next(255); }
                                    break;

                                case 7:
                                    // Maps x to roughly 0–255 across the image width; with width
                                    // 510 the divisor is 2, so x = 300 gives 150.
                                    double raa = ((double)dstArgs.Width / 255d);
                                    raa = (int)((double)x / (double)raa);

                                    vv = (int)((double)raa);
                                    break;

                                case 8:
                                    // Same mapping for y over the image height.
                                    double rbb = ((double)dstArgs.Height / 255d);
                                    rbb = (int)((double)y / (double)rbb);

                                    vv = (int)((double)rbb);
                                    break;

                                case 9:
                                    vv = tem.TheCustom;
                                    break;

                                // Codes outside 0–9 read red.
                                default:
                                    vv = pix.R;
                                    break;

                            }
                            int vr;
                            // Var2 picks the second operand vr, with HSV scaled differently from
                            // vv: hue 100 gives 71 (100 / 1.4), and saturation 50 gives 127 (50 ×
                            // 2.55 = 127.5, truncated).
                            switch (tem.Var2)
                            {
                                case 0:
                                    vr = pix.R;
                                    break;

                                case 1:
                                    vr = pix.G;
                                    break;

                                case 2:
                                    vr = pix.B;
                                    break;

                                case 3:
                                    vvv = HsvColor.FromColor(pix.ToColor()).Hue;
                                    vr = (int)((double)vvv / 1.4);
                                    break;

                                case 4:
                                    vvv = HsvColor.FromColor(pix.ToColor()).Saturation;
                                    vr = (int)((double)vvv * 2.55);
                                    break;

                                case 5:
                                    vvv = HsvColor.FromColor(pix.ToColor()).Value;
                                    vr = (int)((double)vvv * 2.55);
                                    break;

                                case 6:
                                    lock (ran) { vr = ran.Next(255); }
                                    break;

                                case 7:
                                    double rca = ((double)dstArgs.Width / 255d);
                                    rca = (int)((double)x / (double)rca);

                                    vr = (int)((double)rca);
                                    break;

                                case 8:
                                    double rcb = ((double)dstArgs.Height / 255d);
                                    rcb = (int)((double)y / (double)rcb);

                                    vr = (int)((double)rcb);
                                    break;

                                case 9:
                                    vr = tem.TheCustom;
                                    break;

                                default:
                                    vr = pix.R;
                                    break;

                            }

                            // Action 0 writes a value, but only while the flag is true.
                            if (tem.ActionType == 0)
                            {
                                if (cond)
                                {
                                    int vp;
                                    // Condition picks the arithmetic: copy vr, vr + vv, vr − vv,
                                    // 255 − vr, or vr × vv; any other code copies vr.
                                    switch (tem.Condition)
                                    {
                                        case 0:
                                            vp = vr;
                                            break;

                                        case 1:
                                            vp = vr + vv;
                                            break;

                                        case 2:
                                            vp = vr - vv;
                                            break;

                                        case 3:
                                            vp = 255 - vr;
                                            break;

                                        case 4:
                                            vp = vr * vv;
                                            break;

                                        default:
                                            vp = vr;
                                            break;

                                    }

                                    // The clamp keeps the byte casts below in range; for example
                                    // vr 200 plus vv 100 gives 300, which is stored as 255.
                                    if (vp > 255)
                                    {
                                        vp = 255;
                                    }
                                    else if (vp < 0)
                                    {
                                        vp = 0;
                                    }

                                    // The result goes into the channel named by Var1. HSV targets
                                    // rebuild the whole pixel from a new HsvColor that keeps the
                                    // other two components.
                                    switch (tem.Var1)
                                    {
                                        case 0:
                                            pix.R = (byte)vp;
                                            break;

                                        case 1:
                                            pix.G = (byte)vp;
                                            break;

                                        case 2:
                                            pix.B = (byte)vp;
                                            break;

                                        case 3:
                                            // Hue is stored as vp × 1.4, so vp 100 becomes hue
                                            // 140.
                                            vvv = (int)((double)vp * 1.4);
                                            HsvColor hsv = HsvColor.FromColor(pix.ToColor());
                                            pix = ColorBgra.FromColor(new HsvColor(vvv, hsv.Saturation, hsv.Value).ToColor());
                                            break;

                                        case 4:
                                            // Saturation and value are stored as vp / 2.55, so vp
                                            // 255 becomes 100.
                                            vvv = (int)((double)vp / 2.55);
                                            HsvColor hsv2 = HsvColor.FromColor(pix.ToColor());
                                            pix = ColorBgra.FromColor(new HsvColor(hsv2.Hue, vvv, hsv2.Value).ToColor());
                                            break;

                                        case 5:
                                            vvv = (int)((double)vp / 2.55);
                                            HsvColor hsv3 = HsvColor.FromColor(pix.ToColor());
                                            pix = ColorBgra.FromColor(new HsvColor(hsv3.Hue, hsv3.Saturation, vvv).ToColor());
                                            break;

                                        // Codes 6 and above write red, so random, position and
                                        // constant sources cannot be targets.
                                        default:
                                            pix.R = (byte)vp;
                                            break;

                                    }

                                }

                            }
                            else if (tem.ActionType == 1)
                            {
                                // Action 1 sets the flag from comparing vv with vr: 0 is equal, 1
                                // is greater, 2 is less, and 3 is not equal. Any other code leaves
                                // the flag as it was.
                                switch (tem.Condition)
                                {
                                    case 0:
                                        if (vv == vr)
                                        {
                                            cond = true;
                                        }
                                        else
                                        {
                                            cond = false;
                                        }
                                        break;

                                    case 1:
                                        if (vv > vr)
                                        {
                                            cond = true;
                                        }
                                        else
                                        {
                                            cond = false;
                                        }
                                        break;

                                    case 2:
                                        if (vv < vr)
                                        {
                                            cond = true;
                                        }
                                        else
                                        {
                                            cond = false;
                                        }
                                        break;

                                    case 3:
                                        if (vv != vr)
                                        {
                                            cond = true;
                                        }
                                        else
                                        {
                                            cond = false;
                                        }
                                        break;

                                }

                            }
                            else if (tem.ActionType == 2)
                            {
                                // Action 2 sets the flag back to true, so later writes run again
                                // after a failed test. Action codes other than 0–2 do nothing.
                                cond = true;
                            }

                        }


                        // The destination gets the pixel only after every instruction has run, so
                        // each pixel is written once.
                        dstArgs.Surface[x, y] = pix;

                    }

                }

            }

        }

    }

    /// <summary>
    /// One decoded instruction: ActionType selects write, test or reset; Var1 and Var2 pick the
    /// operand sources; Condition picks the arithmetic or comparison; TheCustom is the constant
    /// read by source code 9.
    /// </summary>
    public class InstructDef
    {
        public int ActionType, Var1, Condition, Var2, TheCustom;

    }
}
