/*
 * Holds fixed sizes, delays, lengths and a page size for the Flickr photo controls as static
 * read-only fields; for example, 365 × 0.5625 gives 205.3125.
 */
namespace Pridabex.Windows.Controls
{
    internal class FlickrConstants
    {
        public static readonly int DefaultItemWidth = 365;
        public static readonly double WidthToHeightFactor = 0.5625;
        public static readonly int SearchTextTimeoutMs = 750;
        public static readonly int MinSearchStringLength = 1;
        public static readonly int PopulateListBoxDelayMs = 250;
        public static readonly int ClearListBoxDelayMs = 100;
        public static readonly int FlickrSearchPageSize = 15;
    }
}
