// A simple self-similar tree generator plugin for Paintdotnet.

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;

namespace TreeGen
{
	/// <summary>
	/// A tree node: its position, the step vector that places its children (a child sits at x+vX,
	/// y+vY), its depth, and up to two children.
	/// </summary>
	public class fPointTree
	{
		public float x;
		public float y;
		public float vX;
		public float vY;
		public int lvl;
		public fPointTree left;
		public fPointTree right;
		public fPointTree()
		{
			this.x = 0.0f;
			this.y = 0.0f;
			this.vX = 0.0f;
			this.vY = 0.0f;
			this.lvl = 0;
			this.left = null;
			this.right = null;
		}
		public fPointTree(float a, float b, float vA, float vB, int lv, fPointTree l, fPointTree r)
		{
				this.x = a;
			this.y = b;
				this.vX = vA;
			this.vY = vB;
		this.lvl = lv;
			this.left = l;
			this.right = r;
		}
	}

	/// <summary>
	/// Fields tk1 to tkb4 cache the last token seen; any change clears Init so the next Render
	/// rebuilds the shared root tree, which is otherwise reused across calls for different regions.
	/// </summary>
	public class TreeGen : Effect
	{
		public int tk1;
		public int tk2;
		public int tk3;
		public int tk4;
		public int tk5;
		public int tk6;
		public int tk7;
		public int tk8;
		public bool Init;
		public bool tkb1;
		public bool tkb2;
		public bool tkb3;
		public bool tkb4;
		/// <summary>
		/// Corners and end point left by the previous DrawLine call, used to join the next segment
		/// onto it.
		/// </summary>
		public Point p1s;
		public Point p2s;
		public int x2s;
		public int y2s;
		/// <summary>
		/// Selection bounds; a node splits only while it lies inside them.
		/// </summary>
		public int Sx0;
		public int Sy0;
		public int Sx9;
		public int Sy9;
		public fPointTree root;
		public float kChanceOfBranchPoint;
		public float kWidthBranch;
		public float kScaleAtBranch;
		public int kMaxIteration;
		public ColorBgra PrimColor;
		public ColorBgra BackColor;
		public SolidBrush myBrush;
		public SolidBrush myBLeaf;
		public Pen myPen1;
		public Pen myPen2;
		
		/// <summary>
		/// Render replaces this with a seeded instance before building, so one seed always yields
		/// the same tree.
		/// </summary>
		[ThreadStatic]
		public static Random rand = new Random();

		public static string StaticName
		{
			get
			{
				return "TreeGen";
			}
		}
		public static Bitmap StaticIcon
		{
			get
			{
				return PaintDotNet.Effects.TreeGenResource.icon;
			}
		}

		public static string StaticSubMenuName
		{
			get
			{
				return SubmenuNames.Render;
			}
		}
		/// <summary>
		/// Render sets this to 0.25 before drawing; it scales branch half-width relative to segment
		/// length.
		/// </summary>
		public float tkA = 0.08f;
		public TreeGen() : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
		{
		}
		public override EffectConfigDialog CreateConfigDialog()
		{
			return new TreeGenConfigDialog();
		}
		/// <summary>
		/// Depth-first walk that draws each edge to a child using the parent's depth, then
		/// descends; the left subtree is finished before the right edge is drawn.
		/// </summary>
		public void paintApplet(Surface dst, Rectangle rect, fPointTree current)
		{
			if(current.left != null)
			{
				DrawLine((int)current.x, (int)current.y, (int)current.left.x, (int)current.left.y, current.lvl, dst, rect);
				paintApplet(dst, rect, current.left);
			}
			if(current.right != null)
			{
				DrawLine((int)current.x, (int)current.y, (int)current.right.x, (int)current.right.y, current.lvl, dst, rect);
				paintApplet(dst, rect, current.right);
			}
		}
		/// <summary>
		/// Grows the tree one level: each leaf with enough step length gets one or two children,
		/// and inner nodes pass the call down.
		/// </summary>
		public void AddOneLevel(fPointTree current)
		{
			int nlvl = current.lvl + 1;
			// The larger absolute component of the step serves as its length measure.
			float dis = Math.Max(Math.Abs(current.vX), Math.Abs(current.vY));
			float nx = current.x + current.vX;
			float ny = current.y + current.vY;
			// With the default 25: tk7A=0.25, kScaleB=0.1, kScaleC=0.5, kScaleD=0.05, so a narrow
			// child's components shift by [-0.05,0.05)·dis, a wide child's by [-0.5,0.5)·dis, and
			// a lone child's by [-0.25,0.25)·dis.
			float tk7A = tk7 / 100.0f;
			float kScaleB = tk7A / 2.5f;
			float kScaleC = tk7A * 2.0f;
			float kScaleD = kScaleB / 2.0f;
		 				
			if(tk5 != 0)
			{
			dis += (float)(rand.NextDouble() * (float)tk5);
			}
			// A leaf whose step has shrunk to one pixel or less stops growing.
			if((current.left == null) && (current.right == null) && (dis > 1.0f))
			{
				
				// Split only if the step moves more than a pixel, the node is inside the
				// selection, and the random draw falls below the branching chance.
				if(((Math.Abs(nx - current.x) > 1.0f) || (Math.Abs(ny - current.y) > 1.0f)) && (current.x >= Sx0) && (current.y >= Sy0) && (current.x < Sx9) && (current.y < Sy9) && (kChanceOfBranchPoint > rand.NextDouble()))
				{
						// A coin flip picks which side gets the narrow deviation and which the
						// wide one, so wide branches go either way.
						if((float)rand.NextDouble() < 0.5)
						{
							current.left = new fPointTree(nx, ny, (kScaleAtBranch * (current.vX + (float)(dis * (rand.NextDouble() * kScaleB - kScaleD)))), (kScaleAtBranch * (current.vY + (float)(dis * (rand.NextDouble() * kScaleB - kScaleD)))), nlvl, null, null);
							current.right = new fPointTree(nx, ny, (kScaleAtBranch * (current.vX + (float)(dis * (rand.NextDouble() - kScaleC)))), (kScaleAtBranch * (current.vY + (float)(dis * (rand.NextDouble() - kScaleC)))), nlvl, null, null);
						}
						else
						{
							current.left = new fPointTree(nx, ny, (kScaleAtBranch * (current.vX + (float)(dis * (rand.NextDouble() - kScaleC)))), (kScaleAtBranch * (current.vY + (float)(dis * (rand.NextDouble() - kScaleC)))), nlvl, null, null);
							current.right = new fPointTree(nx, ny, (kScaleAtBranch * (current.vX + (float)(dis * (rand.NextDouble() * kScaleB - kScaleD)))), (kScaleAtBranch * (current.vY + (float)(dis * (rand.NextDouble() * kScaleB - kScaleD)))), nlvl, null, null);
						}
				}
                else
				{
				// Without a split the single child is not scaled by the branch factor, so the step
				// length drifts rather than shrinks.
				current.left = new fPointTree(nx, ny, (current.vX + (float)(dis * (rand.NextDouble() * kScaleC - tk7A))), (current.vY + (float)(dis * (rand.NextDouble() * kScaleC - tk7A))), nlvl, null, null);
				}
				
			}
			else
			{
				// Here dis is the parent's measure, including any random extra, so children are
				// visited whenever the parent's exceeds one.
				if(current.left != null)
				{
					if(dis > 1.0f)
						{
				AddOneLevel(current.left);
						}
      			}
				if(current.right != null)
				{
					if(dis > 1.0f)
						{
				AddOneLevel(current.right);
						}
      			}
    		}
		}
		
		public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
		{
			TreeGenConfigToken token = (TreeGenConfigToken)parameters;
			int tk1L = token.amount1;
			int tk2L = token.amount2;
			int tk3L = token.amount3;
			int tk4L = token.amount4;
			int tk5L = token.amount5;
			int tk6L = token.amount6;
			int tk7L = token.amount7;
			int tk8L = token.amount8;
			bool tkb1L = token.checbox1;
			bool tkb2L = token.checbox2;
			bool tkb3L = token.checbox3;
			bool tkb4L = token.checbox4;
			// Each differing value is cached and clears Init, forcing a rebuild below.
			if(tk1 != tk1L)
			{
	    		tk1 = tk1L;
				Init = false;
			}
			if(tk2 != tk2L)
			{
	    		tk2 = tk2L;
				Init = false;
			}
			if(tk3 != tk3L)
			{
	    		tk3 = tk3L;
				Init = false;
			}
			if(tk4 != tk4L)
			{
	    		tk4 = tk4L;
				Init = false;
			}
			if(tk5 != tk5L)
			{
	    		tk5 = tk5L;
				Init = false;
			}
			if(tk6 != tk6L)
			{
	    		tk6 = tk6L;
				Init = false;
			}
			if(tk7 != tk7L)
			{
	    		tk7 = tk7L;
				Init = false;
			}
			if(tk8 != tk8L)
			{
	    		tk8 = tk8L;
				Init = false;
			}
			if(tkb1 != tkb1L)
			{
	    		tkb1 = tkb1L;
				Init = false;
			}
			if(tkb2 != tkb2L)
			{
	    		tkb2 = tkb2L;
				Init = false;
			}
			if(tkb3 != tkb3L)
			{
	    		tkb3 = tkb3L;
				Init = false;
			}
			if(tkb4 != tkb4L)
			{
	    		tkb4 = tkb4L;
				Init = false;
			}
		Rectangle selection = this.EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();
		Sx0 = selection.Left;
		Sy0 = selection.Top;
		Sx9 = selection.Right;
		Sy9 = selection.Bottom;
		kScaleAtBranch = token.amount1 / 100.0f;
		kChanceOfBranchPoint = token.amount2 / 100.0f;
		// Screen y grows downward, so a negative vertical step makes the trunk rise from the
		// bottom edge.
		float tk3A = (float)-System.Math.Abs(token.amount3);
		float tk4A = (float)token.amount4;
		tkA = 0.25f;
		kMaxIteration = token.amount6;
		kWidthBranch = (float)this.EnvironmentParameters.BrushWidth;

		Surface dst = dstArgs.Surface;
		int iterations = token.amount8;
		// Zero seed: derive one from the thread hash and current ticks.
		if(iterations == 0)
			iterations = new System.Random(System.Threading.Thread.CurrentThread.GetHashCode() ^ (int)System.DateTime.Now.Ticks).Next();
		rand = new Random(iterations);
		PrimColor = this.EnvironmentParameters.PrimaryColor;
		BackColor= this.EnvironmentParameters.SecondaryColor;
		// The swap flag exchanges the roles of primary and secondary colors for all brushes and
		// the gradient.
		if(tkb2)
		{	
			BackColor = this.EnvironmentParameters.PrimaryColor;
			PrimColor = this.EnvironmentParameters.SecondaryColor;
		}
		myBrush = new SolidBrush(Color.FromArgb((int)PrimColor.A, (int)PrimColor.R, (int)PrimColor.G, (int)PrimColor.B));
		myBLeaf = new SolidBrush(Color.FromArgb((int)PrimColor.A, (int)(128 + PrimColor.R / 4),255,(int)(128 + PrimColor.B / 4)));
		// Pen1 uses a quarter of each channel and pen2 adds 128 to that; for R=200 they get 50 and
		// 178, a dark and a light edge.
		myPen1 = new Pen(Color.FromArgb((int)PrimColor.A, (int)(PrimColor.R / 4),(int)(PrimColor.G / 4),(int)(PrimColor.B / 4)), kWidthBranch);
		myPen2 = new Pen(Color.FromArgb((int)PrimColor.A, (int)(128 + PrimColor.R / 4),(int)(128 + PrimColor.G / 4),(int)(128 + PrimColor.B / 4)), kWidthBranch);

		// Only one caller builds the tree; others wait, then see Init set and reuse root.
		lock(this)
		{
		if(!Init)
		{
			// The root sits at the horizontal middle of the selection on its bottom edge.
			int w = (Sx9 + selection.Left) / 2;
			int h = (Sy9 + selection.Top) / 2;
			fPointTree newRoot = new fPointTree((float)w, (float)Sy9, (float)tk4A, (float)tk3A, 1, null, null);

			// kMaxIteration-1 passes; the default 5 gives four levels of growth.
			for(int iteration =  1; iteration < kMaxIteration; iteration++)
			{
				AddOneLevel(newRoot);
			}
			root = newRoot;
			Init = true;
		}
		}
		
		dstArgs.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		
		lock (dstArgs.Graphics)
		{
			// Each region is first copied from the source, then the whole tree is drawn clipped to
			// that region.
			for(int i = startIndex; i < startIndex + length; ++i)
			{
				Rectangle rect = rois[i];
				for (int col = rect.Top; col < rect.Bottom; col++)
					{
						for (int row = rect.Left; row < rect.Right; row++)
						{
							dstArgs.Surface[row, col] = srcArgs.Surface[row, col];
						}
					}
				paintApplet(dst, rect, root);						
			}
		}
		}
		
		/// <summary>
		/// Draws one segment as a quadrilateral whose half-width tapers with depth. With tkA=0.25,
		/// tk6=5, lvl=1, scaleX=0.2 and scaleY=0.15; a vertical segment 40 long is 8 wide each side
		/// at its start and 6 at its end.
		/// </summary>
		public void DrawLine(int x1, int y1, int x2, int y2, int lvl, Surface dst, Rectangle rect)
		{
			float vx, vy;
			// Adding 0.5 before the int casts rounds positive coordinates to nearest.
			float margin = 0.50f;
			vx = x2 - x1;
			vy = y2 - y1;
			float scaleX = (tkA * ((float)tk6 - lvl) / tk6);
			float scaleY = (tkA * ((float)tk6 - lvl - 1) / tk6);
			float ddaltX = scaleX * vx;
			float ddaltY = scaleX * vy;
			float dxaltX = scaleY * vx;
			float dxaltY = scaleY * vy;
			bool fill = tkb4;
			Point[] points;

					RenderArgs ra = new RenderArgs(dst);
					ra.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					ra.Graphics.SetClip(rect);
					// Corners offset along the perpendicular (-vy, vx) of the segment.
					Point p1new = new Point((int)(margin + x1 - ddaltY), (int)(margin + y1 + ddaltX));
					Point p3new = new Point((int)(margin + x2 - dxaltY), (int)(margin + y2 + dxaltX));
					Point p4new = new Point((int)(margin + x2 + dxaltY), (int)(margin + y2 - dxaltX));
					Point p2new = new Point((int)(margin + x1 + ddaltY), (int)(margin + y1 - ddaltX));

			// When this segment starts within 2 pixels of the previous one's end, the previous end
			// corners are reused so consecutive segments meet without gaps.
			if(((Math.Abs(x1 - x2s) <= 2) && (Math.Abs(y1 - y2s) <= 2)))
			{
			p1new = this.p1s;
			p2new = this.p2s;
			}
			// Gradient endpoints; if they nearly coincide the gradient is dropped and a solid fill
			// used instead.
			Point p34new = new Point(Math.Max(p1new.X, p3new.X), Math.Max(p1new.Y, p3new.Y));
			Point p12new = new Point(Math.Min(p4new.X, p2new.X), Math.Max(p4new.Y, p2new.Y));
			if(((Math.Abs(p34new.X - p12new.X) <= 2) && (Math.Abs(p34new.Y - p12new.Y) <= 2)))
			{
				fill = false;
			}
			points = new Point[4];
			points[0] = p1new;
			points[1] = p3new;
			points[2] = p4new;
			points[3] = p2new;
			p1s = p3new;
			p2s = p4new;
			x2s = x2;
			y2s = y2;

			// Outline mode draws only edges unless gradient fill is also on, in which case the
			// gradient fill is drawn as well.
			if(tkb1)
			{
			ra.Graphics.DrawPolygon(myPen1, points);
			}
			else if(!fill)
			{
			ra.Graphics.FillPolygon(myBrush, points);
			}
			if(fill)
			{
				LinearGradientBrush Brush;
				Brush = new LinearGradientBrush(p34new, p12new, Color.FromArgb((int)PrimColor.A, (int)PrimColor.R, (int)PrimColor.G, (int)PrimColor.B), Color.FromArgb((int)BackColor.A, (int)BackColor.R, (int)BackColor.G, (int)BackColor.B));
				ra.Graphics.FillPolygon(Brush, points);
				Brush.Dispose();
			}
			// The edge flag adds a dark line on one long side and a light line on the other.
			if(tkb3)
			{
			ra.Graphics.DrawLine(myPen1, p1new, p3new);
			ra.Graphics.DrawLine(myPen2, p4new, p2new);
			}
			ra.Dispose();
		}
	}
}
