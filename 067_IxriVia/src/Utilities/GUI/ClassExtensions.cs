/*
 * Extension helpers for WinForms. They get and set a ListView selection, find a form in an array,
 * and convert points between a PictureBox's client coordinates and its image's pixel coordinates.
 * The last helper runs an action under a wait cursor.
 */
using System.Linq;
using System.Windows.Forms;
using IxriVia.Win32;
using System.Drawing;
using System;

namespace IxriVia.Utilities.GUI
{
    public static class ClassExtensions
    {
        /// <summary>
        /// Returns the first selected item, or null when nothing is selected.
        /// </summary>
        public static ListViewItem GetSelectedItem(this ListView listView)
        {
            if (listView.SelectedItems.Count == 0)
            {
                return null;
            }
            else
            {
                return listView.SelectedItems[0];
            }
        }

        /// <summary>
        /// A null item only clears the focused item. A non-null item is selected and scrolled into
        /// view, but other items' selection is not cleared here.
        /// </summary>
        public static void SetSelectedItem(this ListView listView, ListViewItem item)
        {
            listView.FocusedItem = item;

            if (item != null)
            {
                item.Selected = true;
                item.EnsureVisible();
            }
        }

        public static void SetSelectedItem(this ListView listView, int itemIndex)
        {
            // Items[itemIndex] throws for an index outside the list.
            listView.SetSelectedItem(listView.Items[itemIndex]);
        }

        /// <summary>
        /// Compares references; returns -1 when the form is absent.
        /// </summary>
        public static int IndexOfFirst(this Form[] formList, Form form)
        {
            for (int index = 0; index < formList.Count(); index++)
            {
                if (formList[index] == form)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Maps a client point to an image pixel. Zoom and CenterImage read control.Image, so an
        /// image must be set. Example in Zoom: a 400×300 control showing a 200×100 image gives r =
        /// min(2, 3) = 2 and offset (0, 50). Client point (100, 150) then maps to ((100-0)/2,
        /// (150-50)/2) = (50, 50).
        /// </summary>
        public static Point ControlToImage(this PictureBox control, Point pt)
        {
            switch (control.SizeMode)
            {
                case PictureBoxSizeMode.Normal: return pt;

                case PictureBoxSizeMode.Zoom:
                    {
                        var r = (float)Math.Min((float)control.Width / (float)control.Image.Width,
                                                (float)control.Height / (float)control.Image.Height);
                        var ofs = new PointF((control.Width - control.Image.Width * r) / 2,
                                             (control.Height - control.Image.Height * r) / 2);

                        return Point.Round(new PointF((pt.X - ofs.X) / r,
                                                      (pt.Y - ofs.Y) / r));
                    }

                // Scale 1 with the image centred. When the image is larger than the control, the
                // offset is negative.
                case PictureBoxSizeMode.CenterImage:
                    {
                        var r = 1.0f;
                        var ofs = new PointF((control.Width - control.Image.Width * r) / 2,
                                             (control.Height - control.Image.Height * r) / 2);

                        return Point.Round(new PointF((pt.X - ofs.X) / r,
                                                      (pt.Y - ofs.Y) / r));
                    }
            }

            // Reached for StretchImage and AutoSize, which have no mapping here.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Inverse of ControlToImage: the 400×300 Zoom example maps image (50, 50) back to (100,
        /// 150). Both directions round to whole pixels, so a round trip can drift by a pixel when
        /// the scale is fractional.
        /// </summary>
        public static Point ImageToControl(this PictureBox control, Point pt)
        {
            switch (control.SizeMode)
            {
                case PictureBoxSizeMode.Normal: return pt;

                case PictureBoxSizeMode.Zoom:
                    {
                        var r = (float)Math.Min((float)control.Width / (float)control.Image.Width,
                                                (float)control.Height / (float)control.Image.Height);
                        var ofs = new PointF((control.Width - control.Image.Width * r) / 2,
                                             (control.Height - control.Image.Height * r) / 2);

                        return Point.Round(new PointF(pt.X * r + ofs.X,
                                                      pt.Y * r + ofs.Y));
                    }

                case PictureBoxSizeMode.CenterImage:
                    {
                        var r = 1.0f;
                        var ofs = new PointF((control.Width - control.Image.Width * r) / 2,
                                             (control.Height - control.Image.Height * r) / 2);

                        return Point.Round(new PointF(pt.X * r + ofs.X,
                                                      pt.Y * r + ofs.Y));
                    }
            }

            throw new NotImplementedException();
        }

        public static void SetWaitCursor(this Form form, Action body)
        {
            // A hidden form would not show the cursor, so the first open application form is used
            // instead.
            if (!form.Visible) form = Application.OpenForms[0];

            var _cursor = form.Cursor;
            form.Cursor = Cursors.WaitCursor;
            // The finally block puts the earlier cursor back even when body throws.
            try
            {
                body.Invoke();
            }
            finally
            {
                form.Cursor = _cursor;
            }
        }
    }
}
