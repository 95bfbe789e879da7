/*
 * Records where one thumbnail was placed in the output: its source name, site and title, the
 * corners it was drawn to, the ThumbLookup it came from and its color error. The second
 * constructor also keeps the ranked ErrorList of candidates. ImageMapList sets that list back to
 * null, so code that reads errors must allow null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageEngine
{
    class ImageMapInfo
    {

        internal ImageMapInfo(   String UrlOrFileName, 
                                 string site, 
                                 string title, 
                                 PointF[] points, 
                                 ThumbLookup thumbLookup,
                                 ColorRGBI error)
        {
            this.UrlOrFileName = UrlOrFileName;
            this.title = title;
            this.site = site;
            this.points = points;
            this.thumbLookup = thumbLookup;
            this.error = error;
        }
        internal ImageMapInfo(   String UrlOrFileName, 
                                 string site, 
                                 string title, 
                                 PointF[] points, 
                                 ThumbLookup thumbLookup,
                                 ErrorList errors,
                                 ColorRGBI error)
        {
            this.UrlOrFileName = UrlOrFileName;
            this.title = title;
            this.site = site;
            this.points = points;
            this.thumbLookup = thumbLookup;
            this.errors = errors;
            this.error = error;
        }

        internal String UrlOrFileName;
        internal string title;
        internal string site;
        /// <summary>
        /// Read as four corners, with points[0] and points[2] taken as opposite corners when
        /// ImageMapList computes the center.
        /// </summary>
        internal PointF[] points;
        internal ThumbLookup thumbLookup;
        internal ColorRGBI error;

        internal ErrorList errors;

    }

}
