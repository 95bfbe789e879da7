/*
 * Carries the effect's settings between dialog and renderer: a dither-map index, whether to
 * dither, and a colour-depth mode index, defaulting to 0, true and 0.
 */
using PaintDotNet.Effects;

namespace SimulateColorDepthEffect
{
    internal class BitDepthConfigToken : EffectConfigToken
    {
        public int index;
        public bool dither;
        public int bitdepth;

        public BitDepthConfigToken()
        {
            this.index = 0;
            this.dither = true;
            this.bitdepth = 0;
        }

        protected BitDepthConfigToken(BitDepthConfigToken copyMe) :
            base(copyMe)
        {
            this.index = copyMe.index;
            this.dither = copyMe.dither;
            this.bitdepth = copyMe.bitdepth;
        }

        /// <summary>
        /// Copies all three fields through the protected constructor.
        /// </summary>
        public override object Clone()
        {
            return new BitDepthConfigToken(this);
        }
    }
}
