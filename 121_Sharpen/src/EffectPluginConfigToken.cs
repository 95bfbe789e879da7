/*
 * Holds the effect's settings, which Render reads on every call and Clone duplicates through the
 * copy constructor.
 */
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace Sharpen_ {
    public class EffectPluginConfigToken : EffectConfigToken {
        public int Radius;
        public int Redvalue;
        public int Greenvalue;
        public int Bluevalue;
        public int Amount;
        public int Threshold;
        public int Dark;
        public int Bright;
        public int Highlights;
        public int High_T;
        public int Shadows;
        public int Shadows_T;
        public bool checkBox1;

        /// <summary>
        /// Percentages default to 100 and T to 0, so any nonzero detail is amplified fully at
        /// radius 1. High_T and Shadows_T are levels on the 0-255 brightness scale, and checkBox1
        /// turns the effect on.
        /// </summary>
        public EffectPluginConfigToken() {
            Radius = 1;
            Redvalue = 100;
            Greenvalue = 100;
            Bluevalue = 100;
            Amount = 100;
            Threshold = 0;
            Dark = 100;
            Bright = 100;
            Highlights = 100;
            High_T = 30;
            Shadows = 100;
            Shadows_T = 50;
            checkBox1 = true;
        }

        /// <summary>
        /// A field added to the class must be copied here too, or Clone leaves it at zero or false.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe) : base(copyMe) {
            Radius = copyMe.Radius;
            Redvalue = copyMe.Redvalue;
            Greenvalue = copyMe.Greenvalue;
            Bluevalue = copyMe.Bluevalue;
            Amount = copyMe.Amount;
            Threshold = copyMe.Threshold;
            Dark = copyMe.Dark;
            Bright = copyMe.Bright;
            Highlights = copyMe.Highlights;
            High_T = copyMe.High_T;
            Shadows = copyMe.Shadows;
            Shadows_T = copyMe.Shadows_T;
            checkBox1 = copyMe.checkBox1;
        }

        public override object Clone() {
            return new EffectPluginConfigToken(this);
        }
    }
}
