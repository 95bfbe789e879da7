/*
 * Holds an effect's settings, a save flag and four integers, and duplicates them through Clone via
 * the copy constructor.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace MeldaTor {
    public class EffectPluginConfigToken : PaintDotNet.Effects.EffectConfigToken {
        public bool Save {get; set;}
        public int Turbulence {get; set;}
        public int Wind {get; set;}
        public int Thickness {get; set;}
        public int Shape {get; set;}

        /// <summary>
        /// Stores each value as given, with no range checks.
        /// </summary>
        public EffectPluginConfigToken(bool save, int turbulence, int wind, int thickness, int shape) {
            Save = save;
            Turbulence = turbulence;
            Wind = wind;
            Thickness = thickness;
            Shape = shape;
        }

        /// <summary>
        /// Copies all five settings; the order does not matter, since they are independent.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe) : base(copyMe) {
            Save = copyMe.Save;
            Turbulence = copyMe.Turbulence;
            Thickness = copyMe.Thickness;
            Wind = copyMe.Wind;
            Shape = copyMe.Shape;
        }

        /// <summary>
        /// Every setting is a value type, so edits to the clone leave this token unchanged.
        /// </summary>
        public override object Clone() {
            return new EffectPluginConfigToken(this);
        }
    }
}
