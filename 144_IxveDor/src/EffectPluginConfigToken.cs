/*
 * Settings token for the effect. It holds no values of its own, and Clone copies it through the
 * protected constructor, which defers to the base copy.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PaintDotNet.Effects;


namespace IxveDor
{
    public class EffectPluginConfigToken
        : EffectConfigToken
    {
        public EffectPluginConfigToken()
        {
        }

        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
        }

        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
