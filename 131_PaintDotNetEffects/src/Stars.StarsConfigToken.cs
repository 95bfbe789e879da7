/*
 * Holds the settings for a stars effect as a Paint.NET effect config token, in seven private
 * fields behind plain get/set properties. Values come from the default constructor, from a
 * constructor taking whole numbers, or from Clone, which copies an existing token through the
 * protected copy constructor.
 */
using System;
using PaintDotNet;
using PaintDotNet.Effects;
namespace PaintDotNet.Effects
{
    public class StarsConfigToken: EffectConfigToken
    {
        private float vertex;
        private float eradius;
        private float iradius;
        /// <summary>
        /// ERotation holds only whole numbers, unlike the float IRotation.
        /// </summary>
        private int erotation;
        private float irotation;
        private int displayOption;
        private bool antia;
        public float Vertex{get{return vertex;}set{vertex=value;}}
        public float ERadius{get{return eradius;}set{eradius=value;}}
        public float IRadius{get{return iradius;}set{iradius=value;}}
        public int ERotation{get{return erotation;}set{erotation=value;}}
        public float IRotation{get{return irotation;}set{irotation=value;}}
        public int DisplayOption {get { return displayOption; } set { displayOption = value; }}
        public bool AntiA{get{return antia;}set{antia=value;}}
        public StarsConfigToken():base()
        {
            vertex = 5;
            eradius = 10;
            iradius = 5;
            erotation = 0;
            irotation = 0f;
            displayOption = 1;
            antia = false;
        }
        /// <summary>
        /// Every argument is Int32, so the float fields only get whole values; passing eradius 10
        /// stores 10f.
        /// </summary>
        public StarsConfigToken(
                Int32 vertex,
                Int32 eradius,
                Int32 iradius,
                Int32 erotation,
                Int32 irotation,
                Int32 displayOption,
                bool antia)
        {
            this.vertex = vertex;
            this.eradius = eradius;
            this.iradius = iradius;
            this.erotation = erotation;
            this.irotation = irotation;
            this.displayOption = displayOption;
            this.antia = antia;
        }
        /// <summary>
        /// Hands copyMe to the base constructor so its state is copied too, then copies each of the
        /// seven fields.
        /// </summary>
        protected StarsConfigToken(StarsConfigToken copyMe)
            : base(copyMe)
        {
            vertex = copyMe.vertex;
            eradius = copyMe.eradius;
            iradius = copyMe.iradius;
            erotation = copyMe.erotation;
            irotation = copyMe.irotation;
            displayOption = copyMe.displayOption;
            antia = copyMe.antia;
        }
        /// <summary>
        /// The fields are all value types, so changing the returned token leaves this one
        /// unchanged.
        /// </summary>
        public override object Clone()
        {
            return new StarsConfigToken(this);
        }
    }
}
