/*
 * Carries every dialog setting to the effect, which copies all of them in OnSetRenderInfo. Clone
 * goes through the copy constructor, which copies each value field but shares the Amount array, so
 * a change to an element of Amount shows in every clone.
 */
using PaintDotNet.Effects;
using PaintDotNet;
using System.Drawing;

namespace WelveRen
{
    public class EffectPluginConfigToken : EffectConfigToken
    {

        public double Scale { get; set; }
        public double[] Amount { get; set; }
        public byte Scheme { get; set; }
        public int Density { get; set; }
        public Color CustomHigh { get; set; }
        public Color CustomLow { get; set; }  
        public bool Process { get; set; }
        public byte Algorithm { get; set; }
        public bool TransBack { get; set; }
        public bool AutoRedo { get; set; }
        public int Curve { get; set; }

        /// <summary>
        /// Takes the values in the same order as the properties, with algo stored in Algorithm and
        /// process in Process.
        /// </summary>
        public EffectPluginConfigToken(double scale, double[] amount, byte scheme, int density, Color customhigh, Color customlow,
            bool process, byte algo, bool transback, bool autoredo, int curve)
        {
            Scale = scale;
            Amount = amount;
            Scheme = scheme;
            Density = density;
            CustomHigh = customhigh;  
            CustomLow = customlow;
            Process = process;
            Algorithm = algo;           
            TransBack = transback;
            AutoRedo = autoredo;
            Curve = curve;
        }

        /// <summary>
        /// Passes copyMe to the base type before copying the eleven settings.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe): base (copyMe)
        {
            Scale = copyMe.Scale;
            Amount = copyMe.Amount;
            Scheme = copyMe.Scheme;
            Density = copyMe.Density;
            CustomHigh = copyMe.CustomHigh;
            CustomLow = copyMe.CustomLow;
            Process = copyMe.Process;
            Algorithm = copyMe.Algorithm;            
            TransBack = copyMe.TransBack;
            AutoRedo = copyMe.AutoRedo;
            Curve = copyMe.Curve;
        }

        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
