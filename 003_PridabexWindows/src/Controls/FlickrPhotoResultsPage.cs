/*
 * Parses one XML page of photo search results from a stream into paging counts and a sequence of
 * FlickrPhotoResult objects. The constructor reads the whole stream, takes the first photos
 * element (possibly the root itself), reads its page, pages, perpage and total attributes, and
 * closes the stream. FromWebResponse and FromStream are the two entry points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Pridabex.Windows.Controls
{
    internal class FlickrPhotoResultsPage
    {
        private IEnumerable<FlickrPhotoResult> photos;

        // Note: the use of XElement is to make XML Linq easier.

        public FlickrPhotoResultsPage(Stream stream)
        {
            string responseContent = new StreamReader(stream).ReadToEnd();

            var resultsDocument = XElement.Load(new StringReader(responseContent));            

            var result = resultsDocument.DescendantsAndSelf("photos").FirstOrDefault();

            if (result != null)
            {
                this.PageNo = (int)result.Attribute("page");
                this.Pages = (long)result.Attribute("pages");
                this.PerPage = (int)result.Attribute("perpage");
                this.Total = (long)result.Attribute("total");

                this.LoadPhotos(result);
            }
            else
            {
                // Without a photos element, the counts stay 0 and Photos is an empty list rather
                // than null.
                this.photos = new List<FlickrPhotoResult>();
            }

            stream.Close();
        }

        public int PageNo { get; private set; }

        public long Pages { get; private set; }

        public int PerPage { get; private set; }

        public long Total { get; private set; }

        public IEnumerable<string> PhotoUris
        {
            get { return this.Photos.Select(p => p.ImageUri.ToString()); }
        }

        public IEnumerable<FlickrPhotoResult> Photos
        {
            get { return this.photos; }
        }

        private void LoadPhotos(XElement result)
        {
            // The query is deferred: each enumeration of Photos or PhotoUris builds new
            // FlickrPhotoResult objects from the retained XML, so a bad photo element throws at
            // that point, not here.
            this.photos =
                from element in result.DescendantsAndSelf("photo")
                select new FlickrPhotoResult(element);
        }

        public static FlickrPhotoResultsPage FromWebResponse(WebResponse response)
        {
            FlickrPhotoResultsPage results = null;

            using (response)
            {
                using (Stream stream = response.GetResponseStream())
                {
                    results = new FlickrPhotoResultsPage(stream);
                    if (stream!=null) 
                        stream.Close();
                }
                response.Close();
            }

            return results;
        }

        /// <summary>
        /// The constructor closes the given stream, so the caller cannot reuse it afterwards.
        /// </summary>
        public static FlickrPhotoResultsPage FromStream(Stream stream)
        {
            return new FlickrPhotoResultsPage(stream);
        }
    }
}
