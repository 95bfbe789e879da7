/*
 * Describes the source images a collage draws from. Thumb keeps the URL or path of a source
 * together with its site and title, and also stores the Utils.UrlToFilename form of that path.
 * Thumbs is the list of them, filled by TorreNex.getAllThumbs and searched case-insensitively by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
namespace TorreNex
{

    public class Thumb
    {
        public string name;
        public Bitmap bmp;
        public object temp;
        public string url;
        public string site;
        public string title;
        public Size size;

        public Thumb(String name,string site, string title,Size size): this(name,site, title)
        {
            this.size = size;
        }

        public Thumb(String name, string site, string title)
            : this(name,title)
        {
            this.site = site;
        }

        /// <summary>
        /// Both public constructors chain here, so url holds the name exactly as given and name
        /// holds its Utils.UrlToFilename form.
        /// </summary>
        private Thumb(String name,string title)
        {
            this.url = name;
            this.title = title;
            this.name = Utils.UrlToFilename(name);
        }

        public string UrlOrFileName
        {
            get
            {
                // url is preferred; name is used only when url is null or empty.
                if (!string.IsNullOrEmpty(url))
                    return url;
                else
                    return name;
            }
        }

        public override string ToString()
        {
            return this.UrlOrFileName;
        }
    }

    public class Thumbs : List<Thumb>
    {
        /// <summary>How the thumbs are stacked, in the order of the Options dialog's Arrange list.</summary>
        public enum arrangeTypes
        {
            arrRandom,
            arrPyramid,
            arrTop,
            arrRight,
            arrLeft,
            arrBottom
        }

        /// <summary>
        /// Always returns true. A call made through a List&lt;Thumb&gt; reference runs the base Add
        /// instead of this one.
        /// </summary>
        public bool Add(Thumb t)
        {
            base.Add(t);
            return true;
        }

        public bool Contains(string fileOrUrl)
        {
            foreach(Thumb t in this)
            {
                // The comparison ignores case, so C:\A.JPG and c:\a.jpg count as the same source.
                if(string.Compare(t.UrlOrFileName,fileOrUrl,true)==0)
                    return true;
            }
            return false;
        }

    }
}
