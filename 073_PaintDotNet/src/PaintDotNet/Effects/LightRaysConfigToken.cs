/*
 * Holds the light rays settings as nine integers and eight flags, each behind a lower-case
 * property. The parameterless constructor sets the defaults the dialog resets to, and a second
 * constructor takes every value. The protected copy constructor backs Clone, which the dialog uses
 * so edits never touch its default instance.
 */
using PaintDotNet.Effects;

namespace PaintDotNet.Effects {
    public class LightRaysConfigToken : EffectConfigToken {

        /// <summary>
        /// Amount1 is the ray count. Amount2 to Amount8 are stored raw and scaled in Render.
        /// </summary>
        private int Amount1;
        private int Amount2;
        private int Amount3;
        private int Amount4;
        private int Amount5;
        private int Amount6;
        private int Amount7;
        private int Amount8;
        /// <summary>
        /// Render only compares ReSeed with its previous value.
        /// </summary>
        private int ReSeed;

        /// <summary>
        /// AlpGrd is copied and cloned like the others, but the dialog never writes it.
        /// </summary>
        private bool AntiA;
        private bool Filld;
        private bool AlpGrd;
        private bool ColGrd;
        private bool ColSwp;
        private bool GrdSwp;
        private bool GrdRay;
        private bool Hasard;

        public int amount1 { get { return Amount1; } set { Amount1 = value; } }
        public int amount2 { get { return Amount2; } set { Amount2 = value; } }
        public int amount3 { get { return Amount3; } set { Amount3 = value; } }
        public int amount4 { get { return Amount4; } set { Amount4 = value; } }
        public int amount5 { get { return Amount5; } set { Amount5 = value; } }
        public int amount6 { get { return Amount6; } set { Amount6 = value; } }
        public int amount7 { get { return Amount7; } set { Amount7 = value; } }
        public int amount8 { get { return Amount8; } set { Amount8 = value; } }
        public int reseed { get { return ReSeed; } set { ReSeed = value; } }

        public bool antia { get { return AntiA; } set { AntiA = value; } }
        public bool filld { get { return Filld; } set { Filld = value; } }
        public bool alpgrd { get { return AlpGrd; } set { AlpGrd = value; } }
        public bool colgrd { get { return ColGrd; } set { ColGrd = value; } }
        public bool colswp { get { return ColSwp; } set { ColSwp = value; } }
        public bool grdswp { get { return GrdSwp; } set { GrdSwp = value; } }
        public bool grdray { get { return GrdRay; } set { GrdRay = value; } }
        public bool hasard { get { return Hasard; } set { Hasard = value; } }


        public LightRaysConfigToken() :
            base() {

            // Defaults: 50 rays around the selection center, rd1 at the full half-diagonal, rd2 at
            // 0 and no edge shift. Each ray is therefore a triangle with one corner at the center.
            Amount1 = 50;
            Amount2 = 0;
            Amount3 = 0;
            Amount4 = 100;
            Amount5 = 00;
            Amount6 = 00;
            Amount7 = 00;
            Amount8 = 00;

            ReSeed = 0;

            // Filled, anti-aliased, solid colors and no randomizing.
            AntiA = true;
            Filld = true;
            AlpGrd = false;
            ColGrd = false;
            ColSwp = false;
            GrdSwp = false;
            GrdRay = false;
            Hasard = false;

        }

        /// <summary>
        /// Stores all seventeen values without range checks. A value outside the dialog's trackbar
        /// ranges can't later be loaded into it.
        /// </summary>
        public LightRaysConfigToken(
            int Amount1,
            int Amount2,
            int Amount3,
            int Amount4,
            int Amount5,
            int Amount6,
            int Amount7,
            int Amount8,
            int ReSeed,

            bool AntiA,
            bool Filld,
            bool AlpGrd,
            bool ColGrd,
            bool ColSwp,
            bool GrdSwp,
            bool GrdRay,
            bool Hasard
            

            ) {

            this.Amount1 = Amount1;
            this.Amount2 = Amount2;
            this.Amount3 = Amount3;
            this.Amount4 = Amount4;
            this.Amount5 = Amount5;
            this.Amount6 = Amount6;
            this.Amount7 = Amount7;
            this.Amount8 = Amount8;
            this.ReSeed = ReSeed;

            this.AntiA = AntiA;
            this.Filld = Filld;
            this.AlpGrd = AlpGrd;
            this.ColGrd = ColGrd;
            this.ColSwp = ColSwp;
            this.GrdSwp = GrdSwp;
            this.GrdRay = GrdRay;
            this.Hasard = Hasard;
        }


        /// <summary>
        /// Copies every field after base(copyMe), so the copy holds all seventeen settings by
        /// value.
        /// </summary>
        protected LightRaysConfigToken(LightRaysConfigToken copyMe)
            : base(copyMe) {

            this.Amount1 = copyMe.Amount1;
            this.Amount2 = copyMe.Amount2;
            this.Amount3 = copyMe.Amount3;
            this.Amount4 = copyMe.Amount4;
            this.Amount5 = copyMe.Amount5;
            this.Amount6 = copyMe.Amount6;
            this.Amount7 = copyMe.Amount7;
            this.Amount8 = copyMe.Amount8;
            this.ReSeed = copyMe.ReSeed;

            this.AntiA = copyMe.AntiA;
            this.Filld = copyMe.Filld;
            this.AlpGrd = copyMe.AlpGrd;
            this.ColGrd = copyMe.ColGrd;
            this.ColSwp = copyMe.ColSwp;
            this.GrdSwp = copyMe.GrdSwp;
            this.GrdRay = copyMe.GrdRay;
            this.Hasard = copyMe.Hasard;
        }

        /// <summary>
        /// The dialog clones FunctionToken through this, which keeps its defaults from being
        /// edited.
        /// </summary>
        public override object Clone() {
            return new LightRaysConfigToken(this);
        }
    }
}
