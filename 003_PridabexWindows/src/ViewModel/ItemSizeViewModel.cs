using Pridabex.Windows.Controls;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Represents the size of items that are retrieved back from the flickr api.
    /// </summary>
    public class ItemSizeViewModel : ViewModelBase
    {
        private int _itemWidth;

        public ItemSizeViewModel()
        {
            ItemWidth = FlickrConstants.DefaultItemWidth;
        }

        public int ItemWidth
        {
            get { return _itemWidth; }
            set
            {
                _itemWidth = value;
                OnPropertyChanged("ItemWidth");
                // ItemHeight is derived from ItemWidth, so both change notifications are raised
                // together.
                OnPropertyChanged("ItemHeight");
            }
        }

        public int ItemHeight
        {
            // The int cast truncates. For example, a width of 101 with a factor of 0.75 gives
            // 75.75, which becomes 75.
            get { return (int)(ItemWidth * FlickrConstants.WidthToHeightFactor); }
        }
    }
}
