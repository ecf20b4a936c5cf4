/*
 * Hosts an image search window whose view model is built from the search text and bound as the
 * data context. After the window closes, callers read the chosen picture through GoogleImage,
 * which returns the view model's ImageToSave.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Pridabex.Windows.ViewModel;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para GoogleImageSearch.xaml
    /// </summary>
    public partial class GoogleImageSearch : Window
    {
        
        private readonly GoogleImageSearchViewModel _googleImageSearchViewModel;
        private object SearchText;
        internal GoogleImageSearch(string search)
        {
            InitializeComponent();

            _googleImageSearchViewModel = new GoogleImageSearchViewModel(search);

            DataContext = _googleImageSearchViewModel;
        }

        /// <summary>
        /// A null argument becomes a null search string; anything else is searched by its
        /// ToString() text.
        /// </summary>
        public GoogleImageSearch(object SearchText)
            : this(SearchText == null ? null : SearchText.ToString())
        {
            this.SearchText = SearchText;
        }
        public GoogleImageSearchViewModel GoogleImageSearchViewModel
        {
            get { return _googleImageSearchViewModel; }
        }

        public BitmapImage GoogleImage
        {
            get { return GoogleImageSearchViewModel.ImageToSave; }
        }
    }
}
