/*
 * Reads one photo element's id, secret, farm, server and title attributes into read-only
 * properties. Each ImageUri read joins four of them into an image address. A missing attribute
 * throws during construction.
 */
using System;
using System.Xml.Linq;

namespace Pridabex.Windows.Controls
{
    internal class FlickrPhotoResult
    {
        public FlickrPhotoResult(XElement photo)
        {
            this.Id = (long)photo.Attribute("id");
            this.Secret = photo.Attribute("secret").Value;
            this.Farm = (int)photo.Attribute("farm");
            this.Server = (int)photo.Attribute("server");
            this.Title= photo.Attribute("title").Value;
        }

        public long Id { get; private set; }

        public string Secret { get; private set; }

        public int Farm { get; private set; }

        public string Title { get; private set; }

        public int Server { get; private set; }

        public Uri ImageUri
        {
            get
            {
                // For farm 1, server 2, id 3 and secret ab, the pattern yields host farm1, path
                // /2/ and file 3_ab.jpg.
                string photoUri = string.Format("http://farm{0}.static.flickr.com/{1}/{2}_{3}.jpg", this.Farm, this.Server, this.Id, this.Secret);
                return new Uri(photoUri);
            }
        }
    }
}
