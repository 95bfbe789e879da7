/*
 * Holds the tree effect's settings as eight integers and four flags, behind lower-case properties
 * that read and write the matching fields with no range checks. The parameterless constructor
 * supplies defaults, the twelve-argument one sets every field directly, and Clone goes through the
 * protected copy constructor so a copy carries all twelve values. TreeGen.Render reads these
 * properties on each call and turns them into its branch scale, branching chance, trunk vector,
 * depth, spread, seed and drawing modes.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace PaintDotNet.Effects
{
    public class TreeGenConfigToken : EffectConfigToken
    {
        /// <summary>
        /// Render divides this by 100 to get the scale applied to both child vectors at a split, so
        /// the default 70 gives 0.7.
        /// </summary>
        int Amount1;
        /// <summary>
        /// Divided by 100 into the chance that a growing node splits; 70 gives 0.7.
        /// </summary>
        int Amount2;
        /// <summary>
        /// Render negates its absolute value to form the trunk's vertical step, so the trunk points
        /// up whatever the sign; 20 gives -20.
        /// </summary>
        int Amount3;
        /// <summary>
        /// Used unchanged as the trunk's horizontal step.
        /// </summary>
        int Amount4;
        /// <summary>
        /// When nonzero, up to this much random length is added to each node's step measure while
        /// growing.
        /// </summary>
        int Amount5;
        /// <summary>
        /// Depth: the tree gets one growth pass fewer than this, and DrawLine also divides by it to
        /// taper branch width.
        /// </summary>
        int Amount6;
        /// <summary>
        /// Percentage controlling how far child directions may stray from the parent's.
        /// </summary>
        int Amount7;
        /// <summary>
        /// Random seed; zero makes Render pick a fresh time-based seed.
        /// </summary>
        int Amount8;
        /// <summary>
        /// The flags select, in order: outline-only drawing, swapped primary and secondary colors,
        /// edge lines, and gradient fill.
        /// </summary>
        bool ChkBox1;
        bool ChkBox2;
        bool ChkBox3;
        bool ChkBox4;


        public int amount1
        {
            get
            {
                return this.Amount1;
            }
            set
            {
                this.Amount1 = value;
            }
        }
        public int amount2
        {
            get
            {
                return this.Amount2;
            }
            set
            {
                this.Amount2 = value;
            }
        }
        public int amount3
        {
            get
            {
                return this.Amount3;
            }
            set
            {
                this.Amount3 = value;
            }
        }
        public int amount4
        {
            get
            {
                return this.Amount4;
            }
            set
            {
                this.Amount4 = value;
            }
        }
        public int amount5
        {
            get
            {
                return this.Amount5;
            }
            set
            {
                this.Amount5 = value;
            }
        }
        public int amount6
        {
            get
            {
                return this.Amount6;
            }
            set
            {
                this.Amount6 = value;
            }
        }
        public int amount7
        {
            get
            {
                return this.Amount7;
            }
            set
            {
                this.Amount7 = value;
            }
        }
        public int amount8
        {
            get
            {
                return this.Amount8;
            }
            set
            {
                this.Amount8 = value;
            }
        }
        public bool checbox1
        {
            get
            {
                return this.ChkBox1;
            }
            set
            {
                this.ChkBox1 = value;
            }
        }
        public bool checbox2
        {
            get
            {
                return this.ChkBox2;
            }
            set
            {
                this.ChkBox2 = value;
            }
        }
        public bool checbox3
        {
            get
            {
                return this.ChkBox3;
            }
            set
            {
                this.ChkBox3 = value;
            }
        }
        public bool checbox4
        {
            get
            {
                return this.ChkBox4;
            }
            set
            {
                this.ChkBox4 = value;
            }
        }

        public TreeGenConfigToken()
            : base()
        {
            this.Amount1 = 70;
            this.Amount2 = 70;
            this.Amount3 = 20;
            this.Amount4 = 0;
            this.Amount5 = 0;
            this.Amount6 = 5;
            this.Amount7 = 25;

            // A fixed default seed means the same tree is drawn each time until the seed is
            // changed.
            this.Amount8 = 7811;
            this.ChkBox1 = false;
            this.ChkBox2 = false;
            this.ChkBox3 = false;
            this.ChkBox4 = false;

        }
        public TreeGenConfigToken(int Amount1, int Amount2, int Amount3, int Amount4, int Amount5, int Amount6, int Amount7, int Amount8, bool ChkBox1, bool ChkBox2, bool ChkBox3, bool ChkBox4)
            : base()
        {
            this.Amount1 = Amount1;
            this.Amount2 = Amount2;
            this.Amount3 = Amount3;
            this.Amount4 = Amount4;
            this.Amount5 = Amount5;
            this.Amount6 = Amount6;
            this.Amount7 = Amount7;

            this.Amount8 = Amount8;
            this.ChkBox1 = ChkBox1;
            this.ChkBox2 = ChkBox2;
            this.ChkBox3 = ChkBox3;
            this.ChkBox4 = ChkBox4;

        }
        /// <summary>
        /// Copies every setting so Clone yields an independent token with equal values.
        /// </summary>
        protected TreeGenConfigToken(TreeGenConfigToken copyMe)
            : base(copyMe)
        {
            this.Amount1 = copyMe.Amount1;
            this.Amount2 = copyMe.Amount2;
            this.Amount3 = copyMe.Amount3;
            this.Amount4 = copyMe.Amount4;
            this.Amount5 = copyMe.Amount5;
            this.Amount6 = copyMe.Amount6;
            this.Amount7 = copyMe.Amount7;

            this.Amount8 = copyMe.Amount8;
            this.ChkBox1 = copyMe.ChkBox1;
            this.ChkBox2 = copyMe.ChkBox2;
            this.ChkBox3 = copyMe.ChkBox3;
            this.ChkBox4 = copyMe.ChkBox4;


        }
        public override object Clone()
        {
            return new TreeGenConfigToken(this);
		}
    }
}
