using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Veldazo.GIF
{
  class AnimateGIF
  {
    public AnimateGIF()
    {
    }

    /// <summary>
    /// Set the delay in milliseconds between frames (will be rounded to 10ms ticks)
    /// </summary>
    /// <param name="ms">delay in millieconds</param>
    public void SetFrameDuration(int ms)
    {
      // Divides before taking the absolute value, so 95 ms becomes 9 hundredths and anything under
      // 10 becomes 0.
      frameDuration = (short)Math.Abs(ms / 10);
    }

    /// <summary>
    /// Save a sequence of images (frames) as an animated GIF.
    /// 
    /// Image source is specified in the form of a FrameControl object. The FrameControl
    /// holds a list of Frame objects with source rectangle coordinates as well as the
    /// Image that is the source. The Frame List is in the order desired for the final GIF
    /// animated image.
    /// </summary>
    public void Save_VeldazoSolravik(String path, FrameControl fc)
    {
      char[] NSCapeString = new Char[] {'N','E','T','S','C','A','P','E','2','.','0'};
      MemoryStream ms;
      BinaryWriter bw;

      int count = fc.Count;
      short width = (short)fc.FrameWidth;
      short height = (short)fc.FrameHeight;
      short zero = 0;

      FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
      bw = new BinaryWriter(fs, Encoding.UTF8);
      ms = new MemoryStream();

      Image img = new Bitmap(width, height);
      Graphics g = Graphics.FromImage(img);
      Rectangle dest = new Rectangle(0, 0, width, height);
      Rectangle src = new Rectangle(0, 0, width, height);

      // The header of the first frame's GIF is copied (781 bytes with a 256-colour table), and each
      // frame's own image data begins after its header and graphic control block, if any.
      int headerSize;
      int imageOffset;

      if (count > 0)
      {
        Frame firstFrame = fc[0];
        src.X = firstFrame.SrcX;
        src.Y = firstFrame.SrcY;
        g.DrawImage(fc.SourceImage, dest, src, GraphicsUnit.Pixel);
        img.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
        byte [] gif = ms.ToArray();
        headerSize = HeaderSize(gif);
        imageOffset = ImageOffset(gif);

        bw.Write(gif, 0, headerSize);
        bw.Write((byte)0x21);	// Extension label
        bw.Write((byte)0xff);   // Netscape
        bw.Write((byte)0x0b);   // bytes in block
        bw.Write(NSCapeString,0,0x0b);
        bw.Write((byte)0x3);	// number of bytes of data
        bw.Write((byte)0x1);
        // A repeat count of zero makes the animation loop forever.
        bw.Write(zero);			// Repeat Count
        bw.Write((byte)0x0);	// terminator, 0-length

        bw.Write((byte)0x21);	// Extension label
        bw.Write((byte)0xf9);	// graphic control extension
        bw.Write((byte)0x4);	// Block size
        bw.Write((byte)0x8);	// Set disposal to restore background
        bw.Write(frameDuration);	// delay in 1/100 s
        bw.Write((byte)0x0);
        bw.Write((byte)0x0);
        // Drops each frame GIF's final byte, its trailer, so only one trailer is written at the
        // very end.
        bw.Write(gif, imageOffset, gif.Length - (imageOffset + 1));

        ms.SetLength(0);
      }

      for (int i = 1; i < count; ++i)
      {
        Frame f = fc[i];
        src.X = f.SrcX;
        src.Y = f.SrcY;
        g.DrawImage(fc.SourceImage, dest, src, GraphicsUnit.Pixel);
        img.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
        byte[] gif = ms.ToArray();
        imageOffset = ImageOffset(gif);

        bw.Write((byte)0x21);	// Extension label
        bw.Write((byte)0xf9);	// graphic control extension
        bw.Write((byte)0x4);	// Block size
        bw.Write((byte)0x8);	// Set disposal to restore background
        bw.Write(frameDuration);	// delay in 1/100 s
        bw.Write((byte)0x0);
        bw.Write((byte)0x0);
        bw.Write(gif, imageOffset, gif.Length - (imageOffset + 1));

        ms.SetLength(0);
      }

      // With no frames nothing at all is written and the created file stays empty.
      if (count > 0) bw.Write((byte)0x3b);// gif ending tag

      g.Dispose();
      img.Dispose();

      bw.Flush();
      bw.Close();
    }

    /// <summary>
    /// The signature, the screen descriptor and the global colour table.
    /// </summary>
    static int HeaderSize(byte[] gif)
    {
      return 13 + ((gif[10] & 0x80) != 0 ? 3 << ((gif[10] & 7) + 1) : 0);
    }

    /// <summary>
    /// Where the image begins: after the header and the graphic control block the encoder wrote.
    /// </summary>
    static int ImageOffset(byte[] gif)
    {
      int offset = HeaderSize(gif);
      return gif[offset] == 0x21 && gif[offset + 1] == 0xf9 ? offset + 8 : offset;
    }

    short frameDuration = 100;
  }
}
