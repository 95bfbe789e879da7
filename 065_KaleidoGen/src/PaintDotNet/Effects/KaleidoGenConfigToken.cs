/*
 * Holds the effect's settings as a config token with seven integer amounts, four boolean flags and
 * an integer shape count. Each value lives in a private field behind a public property of the same
 * name in different letter case. A new token starts either from fixed defaults or from twelve
 * values passed in, and Clone duplicates an existing token through the protected copy constructor.
 */
namespace PaintDotNet.Effects
{
    public class KaleidoGenConfigToken : EffectConfigToken
    {
        #region Properties

        /// <summary>
        /// The field and its property differ only in letter case, so code inside this class can use
        /// either name. The setter stores any int without a range check, so callers must keep
        /// values valid.
        /// </summary>
        private int Amount1;
        public int amount1
        {
            get
            {
                return Amount1;
            }
            set
            {
                Amount1 = value;
            }
        }

        private int Amount2;
        public int amount2
        {
            get
            {
                return Amount2;
            }
            set
            {
                Amount2 = value;
            }
        }

        private int Amount3;
        public int amount3
        {
            get
            {
                return Amount3;
            }
            set
            {
                Amount3 = value;
            }
        }

        private int Amount4;
        public int amount4
        {
            get
            {
                return Amount4;
            }
            set
            {
                Amount4 = value;
            }
        }

        private int Amount5;
        public int amount5
        {
            get
            {
                return Amount5;
            }
            set
            {
                Amount5 = value;
            }
        }

        private int Amount6;
        public int amount6
        {
            get
            {
                return Amount6;
            }
            set
            {
                Amount6 = value;
            }
        }

        private int Amount7;
        public int amount7
        {
            get
            {
                return Amount7;
            }
            set
            {
                Amount7 = value;
            }
        }

        /// <summary>
        /// The four flags use the same plain get and set pattern as the amounts, with no validation
        /// or side effects.
        /// </summary>
        private bool AntiA;
        public bool antia
        {
            get
            {
                return AntiA;
            }
            set
            {
                AntiA = value;
            }
        }

        private bool FGrad;
        public bool fgrad
        {
            get
            {
                return FGrad;
            }
            set
            {
                FGrad = value;
            }
        }

        private bool Bordr;
        public bool bordr
        {
            get
            {
                return Bordr;
            }
            set
            {
                Bordr = value;
            }
        }

        private bool GreyC;
        public bool greyc
        {
            get
            {
                return GreyC;
            }
            set
            {
                GreyC = value;
            }
        }

        /// <summary>
        /// Any int is accepted here, including zero or negative numbers. No range is enforced in
        /// this class.
        /// </summary>
        private int Shapes;
        public int shapes
        {
            get
            {
                return Shapes;
            }
            set
            {
                Shapes = value;
            }
        }

        #endregion

        /// <summary>
        /// Sets the default starting values: amount1 is 5, amounts two to five are 200, amount6 is
        /// 128, amount7 is 20, antia is true, the other three flags are false and shapes is 1.
        /// </summary>
        public KaleidoGenConfigToken()
            : base()
        {
            Amount1 = 5;
            Amount2 = 200;
            Amount3 = 200;
            Amount4 = 200;
            Amount5 = 200;
            Amount6 = 128;
            Amount7 = 20;
            AntiA = true;
            FGrad = false;
            Bordr = false;
            GreyC = false;
            Shapes = 1;
        }

        /// <summary>
        /// The parameter names match the field names exactly. That is why each assignment needs
        /// "this.": a bare name would assign the parameter to itself and leave the field unchanged.
        /// </summary>
        public KaleidoGenConfigToken(int Amount1, int Amount2, int Amount3, int Amount4, int Amount5, int Amount6, int Amount7, bool AntiA, bool FGrad, bool Bordr, bool GreyC, int Shapes)
            : base()
        {
            this.Amount1 = Amount1;
            this.Amount2 = Amount2;
            this.Amount3 = Amount3;
            this.Amount4 = Amount4;
            this.Amount5 = Amount5;
            this.Amount6 = Amount6;
            this.Amount7 = Amount7;
            this.AntiA = AntiA;
            this.FGrad = FGrad;
            this.Bordr = Bordr;
            this.GreyC = GreyC;
            this.Shapes = Shapes;
        }

        /// <summary>
        /// Reads copyMe's private fields directly, which C# allows within the same class. Passing
        /// copyMe to base copies the base token's state first. A new field must be added here as
        /// well, or clones will quietly reset it to its default.
        /// </summary>
        protected KaleidoGenConfigToken(KaleidoGenConfigToken copyMe)
            : base(copyMe)
        {
            Amount1 = copyMe.Amount1;
            Amount2 = copyMe.Amount2;
            Amount3 = copyMe.Amount3;
            Amount4 = copyMe.Amount4;
            Amount5 = copyMe.Amount5;
            Amount6 = copyMe.Amount6;
            Amount7 = copyMe.Amount7;
            AntiA = copyMe.AntiA;
            FGrad = copyMe.FGrad;
            Bordr = copyMe.Bordr;
            GreyC = copyMe.GreyC;
            Shapes = copyMe.Shapes;
        }

        /// <summary>
        /// Returns a separate token built by the copy constructor. All twelve fields are value
        /// types, so changing the clone never changes the original.
        /// </summary>
        public override object Clone()
        {
            return new KaleidoGenConfigToken(this);
        }
    }
}
