/*
 * Holds Sequence, a named list of frame indices that reads and writes itself as one
 * comma-separated text line, and DBPanel, a Panel with double buffering turned on.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Veldazo
{
  internal class Sequence : List<int>
  {
    public Sequence()
    {
    }
    
    public Sequence(string name)
    {
      Name = name;
    }

    /// <summary>
    /// Writes the count, then each index followed by a comma, then the name, for example "3, 4, 5,
    /// 6, Walk".
    /// </summary>
    public void Write(StreamWriter sw)
    {
      sw.Write(string.Format("{0}, ", Count));
      for (int i = 0; i < Count; ++i)
      {
        sw.Write(string.Format("{0}, ", this[i]));
      }
      sw.WriteLine(Name);
    }

    /// <summary>
    /// Returns false, leaving the list unchanged, at end of stream, on lines shorter than two
    /// characters and on lines starting with '/'. The leading count is skipped, and indices are
    /// parsed until the first non-number. The field where parsing stopped becomes the name, so "3,
    /// 4, 5, 6, Walk" yields 4, 5, 6 and "Walk".
    /// </summary>
    public bool Read(StreamReader sr)
    {
      string s = sr.ReadLine();
      if (s != null && s.Length > 1)
      {
        if (s[0] == '/') return false;
        string [] parts = s.Split(new[] { ',' });
        Clear();

        int i = 1;
        for (; i < parts.Length - 1; ++i)
        {
          int inx;
          if (!int.TryParse(parts[i], out inx)) break;
          this.Add(inx);
        }

        if (i < parts.Length) Name = parts[i].Trim();

        return true;
      }

      return false;
    }

    public override string ToString()
    {
      return string.Format("SEQ \"{0}\"", Name);
    }

    public string Name;
  }

  internal class DBPanel : Panel
  {
    public DBPanel()
    {
      // Force the panel to use double-buffering
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); 
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
    }
  }
}
