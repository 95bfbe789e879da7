/*
 * Describes one animation frame by its sequence number and the top-left position of its rectangle
 * in the sprite sheet, and acts as its own drag-and-drop data object. Every GetData and SetData
 * overload funnels into the string-format version, which recognises only DefaultDataFormat; any
 * other format returns null or is ignored.
 */
using System;
using System.Windows.Forms;

namespace Veldazo
{
  [Serializable]
  public class Frame : DataObject
  {
    /// <summary>
    /// inx is the number shown in the frame strip; x and y are the top-left pixel of the frame's
    /// rectangle in the source image.
    /// </summary>
    public Frame(int inx, int x, int y)
    {
      index = inx;
      srcX = x;
      srcY = y;
    }

    public int Index { get { return index; } }

    public int SrcX
    {
      get { return srcX; }
      set { srcX = value; }
    }

    public int SrcY
    {
      get { return srcY; }
      set { srcY = value; }
    }

    /// <summary>
    /// Only typeof(Frame) is accepted, and it is redirected to DefaultDataFormat.
    /// </summary>
    public override object GetData(Type format)
    {
      if (format == typeof(Frame)) return GetData(DefaultDataFormat);
      return null;
    }

    public override object GetData(string format)
    {
      return GetData(format, false);
    }

    public override object GetData(string format, bool autoConvert)
    {
      // The drop target receives a MemberwiseClone, which is a separate object. All fields are
      // ints, so the shallow copy is complete, and editing the dropped frame leaves the dragged
      // one unchanged.
      if (format.Equals(DefaultDataFormat, StringComparison.Ordinal))
        return MemberwiseClone();
      return null;
    }

    public override void SetData(object data)
    {
      SetData(DefaultDataFormat, false, data);
    }

    public override void SetData(string format, object data)
    {
      SetData(format, false, data);
    }

    public override void SetData(Type format, object data)
    {
      if (format == typeof(Frame)) SetData(DefaultDataFormat, false, data);
    }

    public override void SetData(string format, bool autoConvert, object data)
    {
      // Data is copied in only when it is exactly a Frame and the format is DefaultDataFormat. A
      // derived type, other data or another format leaves this frame as it was.
      if (data.GetType() == typeof(Frame) && (format == DefaultDataFormat))
      {
        Frame src = (Frame)data;
        index = src.index;
        srcX = src.srcX;
        srcY = src.srcY;
      }
    }

    public override bool GetDataPresent(string format)
    {
      // Reporting this format as present is what lets FrameControl.OnDragOver accept the drag.
      if (format == DefaultDataFormat) return true;
      return base.GetDataPresent(format);
    }

    public override string ToString()
    {
      return string.Format("index = {0}, X = {1}, Y = {2}", index, srcX, srcY);
    }

    public Frame Clone()
    {
      Frame f = new Frame(index, srcX, srcY);
      return f;
    }

    public void Copy(Frame other)
    {
      index = other.index;
      srcX = other.srcX;
      srcY = other.srcY;
    }

    public static string DefaultDataFormat = "FrameData";

    private int index;
    private int srcX;
    private int srcY;
  }
}
