/*
 * Holds one set of effect settings (a flag, nine integers and four colors) as a Paint.NET
 * EffectConfigToken. The public constructor fills a new token, and Clone goes through the
 * protected copy constructor, which copies every property.
 */
using System;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace GalmeNia
{
    public class EffectPluginConfigToken : EffectConfigToken
    {
        public Boolean Save { get; set; }
        public Int32 SzScroll { get; set; }
        public Int32 Spread { get; set; }
        public Int32 Complex { get; set; }
        public Int32 Leafy { get; set; }
        public Int32 Taper { get; set; }
        public Int32 Gravity { get; set; }
        public Int32 Squat { get; set; }
        public Int32 Rndom { get; set; }
        public Color Leaf1 { get; set; }
        public Color Leaf2 { get; set; }
        public Color Bark { get; set; }
        public Color Bark2 { get; set; }

        /// <summary>
        /// Taper comes before leafy here, unlike the property order, so positional callers must
        /// follow this parameter order or those two values trade places.
        /// </summary>
        public EffectPluginConfigToken(Boolean save, Int32 szscroll, Int32 spread, Int32 complex,
                        Int32 taper, Int32 leafy,
                        Int32 gravity, Int32 squat, Int32 rndom,
                        Color leaf1, Color leaf2, Color bark, Color bark2)
        {
            this.Save    = save;
            this.SzScroll = szscroll;
            this.Spread  = spread;
            this.Complex = complex;
            this.Taper   = taper;
            this.Leafy   = leafy;
            this.Leaf1   = leaf1;
            this.Leaf2   = leaf2;
            this.Bark    = bark;
            this.Bark2   = bark2;

            this.Gravity   = gravity;
            this.Rndom = rndom;
            this.Squat   = squat;
        }

        /// <summary>
        /// Calls the base copy constructor first so base-class state is copied too. Every property
        /// is a bool, int or Color struct, so the copy shares no state with the source.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            this.Save    = copyMe.Save;
            this.SzScroll = copyMe.SzScroll;
            this.Spread  = copyMe.Spread;
            this.Complex = copyMe.Complex;
            this.Taper   = copyMe.Taper;
            this.Leafy   = copyMe.Leafy;
            this.Leaf1   = copyMe.Leaf1;
            this.Leaf2   = copyMe.Leaf2;
            this.Bark    = copyMe.Bark;
            this.Bark2   = copyMe.Bark2;

            this.Gravity   = copyMe.Gravity;
            this.Squat   = copyMe.Squat;
            this.Rndom = copyMe.Rndom;
        }

        /// <summary>
        /// This always builds an EffectPluginConfigToken, never a derived type.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
