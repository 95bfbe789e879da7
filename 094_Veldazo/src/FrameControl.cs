/*
 * A scrolling vertical strip that lists frames cut from a source image, each row showing the
 * frame's number above a 32-pixel thumbnail. BuildFrames fills the list from a grid laid over the
 * image; Append, Insert, RemoveAt and Clear edit the list, then recompute the scroll range and
 * repaint. Rows can be dragged within the strip to reorder them, or dropped in from elsewhere as
 * copies. selFrameInx holds the clicked row and insFrameInx the green insertion line shown during
 * a drag. vscroll.Value is the first painted row, and GetFrameInx uses it to map a y coordinate to
 * a list index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Veldazo
{
  internal class FrameControl : Control
  {
    public FrameControl()
    {
      // TotalFrameHeight reads the font height, so the bold font is set before MinimumSize is
      // computed.
      Font = new Font(Font, FontStyle.Bold);

      vscroll = new VScrollBar();
      vscroll.Dock = DockStyle.Right;
      vscroll.Scroll += new ScrollEventHandler(vscroll_Scroll);
      Controls.Add(vscroll);

      // The minimum size fits one thumbnail beside the scroll bar, and two rows in height.
      MinimumSize = new Size(IMAGE_SIZE + vscroll.Width, TotalFrameHeight * 2);

      frames = new List<Frame>();
      source = null;
      frameWidth = 0;
      frameHeight = 0;

      // Double buffering, with all drawing done in OnPaint, keeps the strip from flickering while
      // it is invalidated during scrolling and drags.
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); 

      AllowDrop = true;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      if (!IsImageSet) return;

      Graphics g = e.Graphics;

      Rectangle bounds = new Rectangle(0, 0, IMAGE_SIZE, IMAGE_SIZE);
      Rectangle src = new Rectangle(0, 0, frameWidth, frameHeight);
      
      int insTop = 0;

      // Painting starts at the first visible row and stops at the last frame or once the next row
      // would begin below the control.
      for (int inx = vscroll.Value; inx < Count && bounds.Y < Height; ++inx)
      {
        Frame f = frames[inx];
        src.X = f.SrcX;
        src.Y = f.SrcY;

        // insTop keeps the top of the row so the insertion line is drawn above its caption.
        insTop = bounds.Y;

        // Unselected rows get a CadetBlue caption. The selected row gets a PowderBlue caption and
        // a LightBlue band behind its thumbnail.
        if (inx != selFrameInx)
        {
          g.FillRectangle(Brushes.CadetBlue, 0, bounds.Y, Width, Font.Height + 2);
          bounds.Y += 1;
          g.DrawString(f.Index.ToString(), Font, Brushes.Black, 2, bounds.Y, StringFormat.GenericDefault);
          bounds.Y += Font.Height;
        }
        else
        {
          g.FillRectangle(Brushes.PowderBlue, 0, bounds.Y, Width, Font.Height + 2);
          bounds.Y += 1;
          g.DrawString(f.Index.ToString(), Font, Brushes.Black, 2, bounds.Y, StringFormat.GenericDefault);
          bounds.Y += Font.Height;
          g.FillRectangle(Brushes.LightBlue, 0, bounds.Y, Width, IMAGE_SIZE);
        }

        if (inx == insFrameInx) 
        {
          using (Pen p = new Pen(Brushes.Green, 2))
          {
            g.DrawLine(p, 0, insTop, Width, insTop);
          }
        }

        // The frame's rectangle (SrcX, SrcY, frameWidth × frameHeight) is scaled into the 32×32
        // thumbnail box.
        g.DrawImage(source, bounds, src, GraphicsUnit.Pixel);
        bounds.Y += IMAGE_SIZE;
      }
    }

    private void vscroll_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      UpdateScrollBarRange();
    }

    private void UpdateScrollBarRange()
    {
      if (IsImageSet)
      {
        // range is the number of frames that do not fit. With 10 frames, a height of 150 and
        // 48-pixel rows, 3 rows fit and range is 7. With LargeChange 1, Value can reach Maximum,
        // which brings the last three frames into view.
        int range = Count - (Height/(TotalFrameHeight));
        if (range > 0)
        {
          vscroll.LargeChange = 1;
          vscroll.Maximum = range;
          vscroll.Enabled = true;
        }
        else
        {
          vscroll.Maximum = 0;
          vscroll.Enabled = false;
        }
      }
      else
      {
        vscroll.Enabled = false;
      }
    }

    private BorderStyle _borderStyle = BorderStyle.FixedSingle;
    [Description("The border style")]
    [Category("Appearance")]
    public BorderStyle BorderStyle
    {
        get { return _borderStyle; }
        set
        {
            _borderStyle = value;
            RecreateHandle();
            Invalidate();
        }
    }

    /// <summary>
    /// Border bits take effect only when the window handle is created, which is why the BorderStyle
    /// setter calls RecreateHandle.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            switch (_borderStyle)
            {
                case BorderStyle.FixedSingle:
                    cp.Style |= 0x800000;// WS_BORDER
                    break;
                case BorderStyle.Fixed3D:
                    cp.ExStyle |= 0x20000;// WS_EX_STATICEDGE
                    break;
            }
            return cp;
        }
    }

    /// <summary>
    /// Cuts bounds into frameW × frameH cells in row-major order and returns the frame count.
    /// borderW is the offset of the first cell (1 only for Double), and borderH is the gap between
    /// cells (0 only for None), matching GridEffect's lines. For bounds 100×40 with 32-pixel cells
    /// and Double, cells start at x = 1, 34 and 67 on y = 1, giving 3 frames.
    /// </summary>
    public int BuildFrames(Image source, Rectangle bounds, int frameW, int frameH, AniEffect.FrameBorderStyle border)
    {
      int index = 0;
      this.source = source;

      frameWidth = frameW;
      frameHeight = frameH;

      int borderW = border == AniEffect.FrameBorderStyle.Double ? 1 : 0;
      int borderH = border == AniEffect.FrameBorderStyle.None ? 0 : 1;

      frames.Clear();

      // The stored frame size keeps the values passed in. Only the loop step is clamped to at
      // least 1, so both loops always advance.
      if (frameW <= 0) frameW = 1;
      if (frameH <= 0) frameH = 1;

      int y = bounds.Top + borderW;
      while (y + frameH <= bounds.Bottom)
      {
        int x = bounds.Left + borderW;
        while (x + frameW <= bounds.Right)
        {
          frames.Add(new Frame(index, x, y));
          ++index;
          x += frameW + borderH;
        }
        y += frameH + borderH;
      }
      
      UpdateScrollBarRange();
      Invalidate();
      return Count;
    }

    public void Append(Frame frame)
    {
      frames.Add(frame);
      
      UpdateScrollBarRange();
      Invalidate();
    }

    public void Insert(Frame frame, int inx)
    {
      frames.Insert(inx, frame);
      
      UpdateScrollBarRange();
      Invalidate();
    }

    /// <summary>
    /// The frame is removed before it is reinserted, so inxTo refers to positions in the shortened
    /// list. Targets at or past the end append, and negative targets go to the front. Count does
    /// not change, so the scroll range stays valid, and the caller repaints.
    /// </summary>
    public void MoveFrame(int inxFrom, int inxTo)
    {
      Frame f = frames[inxFrom];
      frames.RemoveAt(inxFrom);
      if (inxTo < 0) inxTo = 0;
      if (inxTo >= Count)
      {
        frames.Add(f);
      }
      else 
      {
        frames.Insert(inxTo, f);
      }
    }

    public void RemoveAt(int inx)
    {
      frames.RemoveAt(inx);
      UpdateScrollBarRange();
      Invalidate();
    }

    public void Clear()
    {
      frames.Clear();
      UpdateScrollBarRange();
      Invalidate();
    }

    /// <summary>
    /// Drops frames from the end so that at most length remain. A length at or above Count does
    /// nothing.
    /// </summary>
    public void TrimToCount(int length)
    {
      int delta = Count - length;
      if (delta > 0)
      {
        frames.RemoveRange(length, delta);
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      vscroll.Focus();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (IsImageSet)
      {
        int frameInx = GetFrameInx(e.Y);
        
        // A click below the last row maps to an index of Count or more and is ignored.
        if (frameInx < Count)
        {
          insFrameInx = selFrameInx = frameInx;
          Invalidate();

          // DoDragDrop blocks until the drag ends. dragSource stays true meanwhile, so OnDragOver
          // can tell a reorder within this strip from a drop coming from elsewhere.
          if (e.Clicks == 1)
          {
            dragSource = true;
            Focus();
            DoDragDrop(frames[frameInx], DragDropEffects.Copy | DragDropEffects.Move);
            dragSource = false;
            insFrameInx = -1;
          }
        }
      }
      vscroll.Focus();
      Invalidate();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Delete removes the selected frame and the key is consumed even when nothing is selected.
      if (keyData == Keys.Delete)
      {
        if (IsInxValid(selFrameInx))
        {
          RemoveAt(selFrameInx);
        }
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    static int IMAGE_SIZE = 32;
    static int IMAGE_SIZEDIV2 = IMAGE_SIZE / 2;
    static int SCROLL_DURATION_MS = 80;
    static int SCROLL_BOARDERHEIGHT = 30;

    DateTime lastScroll = DateTime.Now;
    /// <summary>
    /// During a drag, scrolls one row when the pointer is within 30 pixels of the top or bottom
    /// edge, at most once every 80 ms, so scrolling runs at a steady rate.
    /// </summary>
    private void CheckScroll(int y)
    {
      if (vscroll.Enabled)
      {
        if ((DateTime.Now - lastScroll).TotalMilliseconds > SCROLL_DURATION_MS)
        {
          lastScroll = DateTime.Now;
          if (y < SCROLL_BOARDERHEIGHT && vscroll.Value > 0)
          {
            vscroll.Value -= 1;
          }
          else if (y > Height - SCROLL_BOARDERHEIGHT && vscroll.Value < vscroll.Maximum)
          {
            vscroll.Value += 1;
          }
        }
      }
    }

    protected override void OnDragOver(DragEventArgs e)
    {
      if (!e.Data.GetDataPresent(Frame.DefaultDataFormat)) return;
      
      // Key-state bit 8 is Ctrl. A Ctrl-drag, or any drag from outside this control, copies; a
      // plain drag within it moves. Either is allowed only if SupportedDragDropEffects includes
      // it.
      if ((e.KeyState & 8) == 8 || !dragSource)
      {
        if ((sptdEff & DragDropEffects.Copy) == DragDropEffects.Copy) e.Effect = DragDropEffects.Copy;
        else e.Effect = DragDropEffects.None;
      }
      else
      {
        if ((sptdEff & DragDropEffects.Move) == DragDropEffects.Move) e.Effect = DragDropEffects.Move;
        else e.Effect = DragDropEffects.None;
      }
      
      if (e.Effect != DragDropEffects.None)
      {
        Point location = PointToClient(new Point(e.X, e.Y));

        CheckScroll(location.Y);

        // Adding half a thumbnail makes the insertion mark move to the next row once the pointer
        // is within half a thumbnail of that row.
        int frameInx = GetFrameInx(location.Y + IMAGE_SIZEDIV2);
        
        if (insFrameInx != frameInx)
        {
          insFrameInx = frameInx;
          Invalidate();
        }
      }
    }

    protected override void OnDragLeave(EventArgs e)
    {
      insFrameInx = -1;
    }

    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      Frame f = (Frame)drgevent.Data.GetData(Frame.DefaultDataFormat);

      // A copy inserts above the marked row. A mark past the last frame appends the frame and
      // scrolls to the end.
      if (drgevent.Effect ==  DragDropEffects.Copy)
      {
        if (insFrameInx >= 0 && insFrameInx < Count)
        {
          Insert(f, insFrameInx);
        }
        else
        {
          Append(f);
          vscroll.Value = vscroll.Maximum;
        }
      }
      if (drgevent.Effect == DragDropEffects.Move)
      {
        // Removing the source shifts later rows up by one, so a target below the source is
        // decremented. For example, moving row 2 to the mark at 5 places it at 4, just above the
        // frame that was at 5.
        MoveFrame(selFrameInx, insFrameInx > selFrameInx ? insFrameInx - 1 : insFrameInx);
      }

      drgevent.Effect = DragDropEffects.None;
      dragSource = false;
      insFrameInx = -1;
      Invalidate();
    }


    /// <summary>
    /// Maps y in client pixels to a row index, offset by the first visible row. The result can be
    /// Count or more; OnMouseDown rejects such an index and OnDragDrop treats it as an append.
    /// </summary>
    private int GetFrameInx(int y)
    {
      return (y / TotalFrameHeight) + vscroll.Value;
    }

    private bool IsInxValid(int inx)
    {
      return (inx >= 0 && inx < Count);
    }

    [Description("The Supported Drag Drop Effects")]
    [Category("Drag And Drop")]
    public DragDropEffects SupportedDragDropEffects
    {
      get { return sptdEff; }
      set { sptdEff = value; }
    }

    public bool IsImageSet { get { return (source != null); } }

    public Image SourceImage
    {
      get { return source; }
      set { source = value; }
    }

    public int FrameWidth
    {
      get { return frameWidth; }
      set { frameWidth = value; }
    }

    public int FrameHeight
    {
      get { return frameHeight; }
      set { frameHeight = value; }
    }

    public int Count { get { return frames.Count; } }

    /// <summary>
    /// Out-of-range values are ignored, and the control repaints only when the selection changes.
    /// </summary>
    public int SelFrameInx
    {
      get { return selFrameInx; }
      set
      {
        if (IsInxValid(value) && selFrameInx != value)
        {
          selFrameInx = value;
          Invalidate();
        }
      }
    }

    public Frame this[int inx] { get { return frames[inx]; } }

    /// <summary>
    /// Row height used for the scroll range and hit testing: the caption font height plus the
    /// 32-pixel thumbnail.
    /// </summary>
    private int TotalFrameHeight { get { return FontHeight + IMAGE_SIZE; } }

    VScrollBar vscroll;
    Image source;
    List<Frame> frames;
    int frameWidth;
    int frameHeight;
    /// <summary>
    /// A value of -1 means no insertion mark, and for selFrameInx, no selection.
    /// </summary>
    int insFrameInx = -1;
    int selFrameInx = -1;

    bool dragSource = false;
    DragDropEffects sptdEff;
  }
}
