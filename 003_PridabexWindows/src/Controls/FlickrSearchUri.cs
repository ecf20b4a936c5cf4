/*
 * Holds the settings of a photo search request and formats them into a query address whenever Uri
 * is read, so changes made after construction show up in the next read. The defaults give page 1
 * and a page size of FlickrConstants.FlickrSearchPageSize, which is 15.
 */
using System;

namespace Pridabex.Windows.Controls
{
    internal class FlickrSearchUri
    {
        public FlickrSearchUri()
        {
            // set defaults
            this.ContentType = 7;
            this.PerPage = FlickrConstants.FlickrSearchPageSize;
            this.ApiKey = "YOUR_FLICKR_API_KEY";
            this.Page = 1;
        }

        public int ContentType { get; set; }

        public int PerPage { get; set; }

        public int Page { get; set; }

        public string SearchText { get; set; }

        public string ApiKey { get; set; }

        public string Uri
        {
            get
            {
                // The five values fill the placeholders in order: ApiKey, SearchText, Page,
                // PerPage, ContentType. A null SearchText becomes an empty text value.
                return string.Format("http://api.flickr.com/services/rest/?method=flickr.photos.search" + 
                                     "&api_key={0}&text={1}&page={2}&per_page={3}&content_type={4}", this.ApiKey, 
                                                                                                     this.SearchText, 
                                                                                                     this.Page, 
                                                                                                     this.PerPage, 
                                                                                                     this.ContentType);
            }
        }
    }
}
