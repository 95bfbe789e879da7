/*
 * Holds the placed thumbnails of one output image and supplies the comparisons used to order them.
 * Each comparison takes a thumb's center as the midpoint of corners 0 and 2, measured from CenterX
 * and CenterY. The four axis comparisons order by one axis and break ties on the other;
 * ComparePyramid orders by squared distance from the center instead. Resize rescales every stored
 * corner and drops the error lists, and ReleaseErrroLists drops them without rescaling.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageEngine
{
    class ImageMapList : List<ImageMapInfo>
    {

        /// <summary>
        /// getCenter subtracts this point from every center. The axis comparisons subtract it from
        /// both sides, so only ComparePyramid's result depends on it.
        /// </summary>
        internal int CenterX;
        internal int CenterY;

        internal void Resize(float scaleX, float scaleY)
        {

            for (int i = 0; i < this.Count; i++)
            {
                ImageMapInfo map = this[i];

                map.errors = null;
                // Only the first four corners are rescaled, and each result is truncated to a
                // whole pixel. Example: scaleX 0.5 turns X = 13 into 6.
                for (int ii = 0; ii < 4; ii++)
                {
                    map.points[ii].X = (int)(scaleX * map.points[ii].X);
                    map.points[ii].Y = (int)(scaleY * map.points[ii].Y);
                }
            }
        }

        internal bool ContainsThumb(ThumbLookup thumb)
        {
            // Matches by reference, not by the contents of the lookup.
            foreach (ImageMapInfo iMap in this)
                if (iMap.thumbLookup == thumb)
                    return true;
            return false;
        }

        internal void ReleaseErrroLists()
        {
            foreach (ImageMapInfo imageMapInfo in this)
            {
                if (imageMapInfo.errors != null)
                {
                    imageMapInfo.errors = null;
                }
            }
        }

        internal PointF getCenter(ImageMapInfo i1)
        {
            return new PointF()
            {
                X = (i1.points[0].X + i1.points[2].X) / 2.0f - this.CenterX,
                Y = (i1.points[0].Y + i1.points[2].Y) / 2.0f - this.CenterY
            };
        }

        internal int Compare(ImageMapInfo i1, ImageMapInfo i2)
        {
            // A null on either side returns -1, whichever argument it is.
            if (i1 == null || i2 == null)
                return -1;

            PointF t1, t2;

            t1 = getCenter(i1);
            t2 = getCenter(i2);

            // Orders by ascending Y, then ascending X. The difference is truncated to int, so
            // centers less than one pixel apart compare as equal. Example: Y 10 and 10 with X 3.6
            // and 3.0 returns 0.
            if (t1.Y == t2.Y)
                return (int)(t1.X - t2.X);
            else
                return (int)(t1.Y - t2.Y);

        }

        internal int SortDown(ImageMapInfo i1, ImageMapInfo i2)
        {
            if (i1 == null || i2 == null)
                return -1;

            PointF t1, t2;

            t1 = getCenter(i1);
            t2 = getCenter(i2);

            // The reverse of Compare: descending Y, then descending X.
            if (t1.Y == t2.Y)
                return (int)(t2.X - t1.X);
            else
                return (int)(t2.Y - t1.Y);

        }

        internal int SortLeft(ImageMapInfo i1, ImageMapInfo i2)
        {
            if (i1 == null || i2 == null)
                return -1;

            PointF t1, t2;

            t1 = getCenter(i1);
            t2 = getCenter(i2);

            // Descending X, then descending Y when X matches.
            if (t1.X == t2.X)
                return (int)(t2.Y - t1.Y);
            else
                return (int)(t2.X - t1.X);

        }
        internal int SortRight(ImageMapInfo i1, ImageMapInfo i2)
        {
            if (i1 == null || i2 == null)
                return -1;

            PointF t1, t2;

            t1 = getCenter(i1);
            t2 = getCenter(i2);

            // Ascending X, then ascending Y when X matches.
            if (t1.X == t2.X)
                return (int)(t1.Y - t2.Y);
            else
                return (int)(t1.X - t2.X);

        }

        internal int ComparePyramid(ImageMapInfo i1, ImageMapInfo i2)
        {
            if (i1 == null || i2 == null)
                return -1;

            PointF t1, t2;

            t1 = getCenter(i1);
            t2 = getCenter(i2);


            // Each squared distance is truncated before the subtraction. Example: a center at
            // (3,4) gives 25 and one at (1,1) gives 2, so the result is 23 and the nearer thumb
            // sorts first.
            return ((int)(t1.X * t1.X + t1.Y * t1.Y) - (int)(t2.X * t2.X + t2.Y * t2.Y));

        }

    }
}
