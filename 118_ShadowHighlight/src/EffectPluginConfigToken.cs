#region UICode
// this is all the internal data structures that store
// the state of our effect
#endregion
using PaintDotNet;
using PaintDotNet.Effects;

namespace ShadowHighlight
{
	/// <summary>
	/// Render divides Redvalue, Greenvalue, Bluevalue, Highlights, Shadows, Slevels and both
	/// saturations by 100, and Deepshadow by 10.
	/// </summary>
	public class EffectPluginConfigToken : EffectConfigToken 
	{
		
        public int Radius;

        public int Redvalue;
        public int Greenvalue;
        public int Bluevalue;
        
				
		public int Highlights;
        public int High_T;

        public int Shadows;
        /// <summary>
        /// Render scales Shadows_T by 1.1, so the default 100 sets the shadow term Sb3 to 0.8.
        /// </summary>
        public int Shadows_T;

        public int Slevels;
        public int Hsaturation;
        public int Ssaturation;
        public int Deepshadow;

        public int Bshadows;
        public int Bhighlights;
        public int Bsmoothing;

        public bool checkBox1;
        /// <summary>
        /// When false, Render passes the pixels through unchanged.
        /// </summary>
        public bool checkBox2;

		/// <summary>
		/// Channel weights of 100 keep cav at 1, and Highlights 0 leaves highlights untouched.
		/// </summary>
		public EffectPluginConfigToken()
			: base()
		{

            Radius = 12;
            Redvalue = 100;
            Greenvalue = 100;
            Bluevalue = 100;

            Highlights = 0;
            High_T = 20;

            Shadows = 100;
            Shadows_T = 100;

            Slevels = 75;
            Hsaturation = 0;
            Ssaturation = 90;
            Deepshadow = 50;

            Bshadows = 100;
            Bhighlights = 0;
            Bsmoothing = 50;

            checkBox1 = false;
            checkBox2 = true;
			
			
		}

        /// <summary>
        /// Copies every field; all are ints and bools, so a clone shares no state with the
        /// original.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            Radius = copyMe.Radius;
            Redvalue = copyMe.Redvalue;
            Greenvalue = copyMe.Greenvalue;
            Bluevalue = copyMe.Bluevalue;
            
						
			Highlights = copyMe.Highlights;
			High_T = copyMe.High_T;

			Shadows = copyMe.Shadows;
			Shadows_T = copyMe.Shadows_T;

			Slevels = copyMe.Slevels;
            Hsaturation = copyMe.Hsaturation;
            Ssaturation = copyMe.Ssaturation;
            Deepshadow = copyMe.Deepshadow;

            Bshadows = copyMe.Bshadows;
            Bhighlights = copyMe.Bhighlights;
            Bsmoothing = copyMe.Bsmoothing;

            checkBox1 = copyMe.checkBox1;
            checkBox2 = copyMe.checkBox2;

        }

        /// <summary>
        /// Gives the host an independent copy through the copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }

	}
}
