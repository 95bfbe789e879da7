/*
 * Holds the effect's settings as an EffectConfigToken: the public constructor sets the defaults,
 * and Clone copies every field through the protected copy constructor.
 */
using System;
using PaintDotNet;
using PaintDotNet.Effects;

namespace HighPass
{
    internal class HighPassConfigToken : EffectConfigToken
    {
        public string blurmode;
        public int radius;
        public int threshold;
        public int hisharpen;
        public Boolean imsharp;
        public int imsharpen;
        public Boolean grey;
        public Pair<double,double> zoom;

        public HighPassConfigToken()
        {
            // The defaults are Gaussian blur, radius 5, threshold 15, both sharpen amounts 0,
            // image sharpening off, grey off and zoom (0.0, 0.0).
            this.blurmode = "Gaussian Blur";
            this.radius = 5;
            this.threshold = 15;
            this.hisharpen = 0;
            this.imsharp = false;
            this.imsharpen = 0;
            this.grey = false;
            this.zoom = Pair.Create(0.0, 0.0);
        }

        protected HighPassConfigToken(HighPassConfigToken copyMe)
            : base(copyMe)
        {
            this.blurmode = copyMe.blurmode;
            this.radius = copyMe.radius;
            this.threshold = copyMe.threshold;
            this.hisharpen = copyMe.hisharpen;
            this.imsharp = copyMe.imsharp;
            this.imsharpen = copyMe.imsharpen;
            this.grey = copyMe.grey;
            this.zoom = copyMe.zoom;
        }

        /// <summary>
        /// Any new field must also be assigned in the copy constructor, or clones will lose its
        /// value.
        /// </summary>
        public override object Clone()
        {
            return new HighPassConfigToken(this);
        }
    }
}
