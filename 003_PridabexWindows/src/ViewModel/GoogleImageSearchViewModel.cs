using Microsoft.Win32;
using NLog;
using Pridabex.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Searches photos through a Flickr search URI one page at a time and adds the results to the
    /// list gradually. SavePhotoCommand exposes the chosen bitmap through ImageToSave and closes
    /// the dialog with true.
    /// </summary>
    public class GoogleImageSearchViewModel : ViewModelBase
    {
        #region Fields

        private bool? _blnIsDialogClose;
        private IDisposable _currentSearch;
        private GoogleImageVisualStates _internalVisualState;
        private bool _isSearching;
        private string _searchText;
        private ObservableCollection<ImageViewModel> _images;
        private int _currentPage;
        private long _totalPages;
        private ImageViewModel _selectedImage;
        private BitmapImage _imageToSave;
        private ICommand _cancelCommand;
        private ICommand _nextPageCommand;
        private ICommand _previousPageCommand;
        private ICommand _savePhotoCommand;

        #endregion Fields

        #region Constructors

        public GoogleImageSearchViewModel(string search)
        {
            // Images must exist before the first search, because IsNoImageVisible and EndSearch
            // read its Count.
            Images = new ObservableCollection<ImageViewModel>();
            CurrentPage = 1;

            // Set on the field, skipping the setter's Trim, so the initial text is searched
            // exactly as passed in.
            _searchText = search;
            OnPropertyChanged("SearchText");

            InitialiseSearchTextSubscription();
        }

        #endregion Constructors

        #region properties

        public bool? IsDialogClose
        {
            get
            {
                return _blnIsDialogClose;
            }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        /// <summary>
        /// Gets the visual state.
        /// </summary>
        /// <value>The visual state.</value>
        public string VisualState
        {
            get
            {
                return InternalVisualState.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the state of the internal visual.
        /// </summary>
        /// <value>The state of the internal visual.</value>
        private GoogleImageVisualStates InternalVisualState
        {
            get
            {
                return _internalVisualState;
            }
            set
            {
                _internalVisualState = value;
                OnPropertyChanged("VisualState");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is searching.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is searching; otherwise, <c>false</c>.
        /// </value>
        public bool IsSearching
        {
            get
            {
                return _isSearching;
            }
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Trimmed so leading or trailing blanks don't change the query.
                _searchText = value.Trim();
                OnPropertyChanged("SearchText");
            }
        }

        public BitmapImage ImageToSave
        {
            get { return _imageToSave; }
        }

        public ImageViewModel SelectedImage
        {
            get
            {
                return _selectedImage;
            }
            set
            {
                _selectedImage = value;
                OnPropertyChanged("SelectedImage");
            }
        }

        public ObservableCollection<ImageViewModel> Images
        {
            get { return _images; }
            set
            {
                _images = value;
                OnPropertyChanged("Images");
            }
        }

        public Visibility IsNoImageVisible
        {
            get
            {
                // Re-read only when EndSearch raises the notification. Adding images does not
                // update it.
                if (_images.Count == 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public long TotalPages
        {
            get { return _totalPages; }
            set
            {
                _totalPages = value;
                OnPropertyChanged("TotalPages");
            }
        }
        #endregion properties

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute)); }
        }

        private void CancelCommandExecute()
        {
            // Disposing stops the pending request and any photos not yet added. EndSearch(null)
            // then trims the list as it does after a normal finish.
            if (_currentSearch != null)
            {
                _currentSearch.Dispose();
                EndSearch(null);
            }
        }

        public ICommand NextPageCommand
        {
            get { return _nextPageCommand ?? (_nextPageCommand = new DelegateCommand(NextPageCommandExecute)); }
        }

        private void NextPageCommandExecute()
        {
            // The requested page goes out as is. UpdateResultsPageDetails then replaces
            // CurrentPage with the page number the response reports.
            CurrentPage++;
            OnSearch();
        }

        public ICommand PreviousPageCommand
        {
            get { return _previousPageCommand ?? (_previousPageCommand = new DelegateCommand(PreviousPageCommandExecute)); }
        }

        private void PreviousPageCommandExecute()
        {
            CurrentPage--;
            OnSearch();
        }

        public ICommand SavePhotoCommand
        {
            get { return _savePhotoCommand ?? (_savePhotoCommand = new DelegateCommand(SavePhotoCommandExecute)); }
        }

        private void SavePhotoCommandExecute()
        {
            // Without a selection nothing happens and the dialog stays open.
            if (_selectedImage == null)
            {
                return;
            }

            // This is the loaded bitmap, which is still null while the selected image is loading.
            _imageToSave = _selectedImage.ImageSource;

            OnPropertyChanged("ImageToSave");
            IsDialogClose = true;
        }

        #region Private methods
        /// <summary>
        /// Starts a search on the initial search text.
        /// </summary>
        private void InitialiseSearchTextSubscription()
        {
            OnNewSearch();
        }

        /// <summary>
        /// Fired when a new search is started.  Will reset the current page
        /// and then Execute the search.
        /// </summary>
        private void OnNewSearch()
        {
            // Stays NoResults until the first page of a response arrives.
            InternalVisualState = GoogleImageVisualStates.NoResults;
            CurrentPage = 1;
            OnSearch();
        }

        /// <summary>
        /// Executes the search on the current search text.
        /// </summary>
        private void OnSearch()
        {
            // With no text, no request is made and IsSearching is left unchanged.
            if (string.IsNullOrEmpty(SearchText)) { return; }
            
            var flickrSearchUri = new FlickrSearchUri
            {
                SearchText = SearchText,
                Page = CurrentPage
            };            

            if (_currentSearch != null)
            {
                _currentSearch.Dispose();
            }

            IsSearching = true;

            try
            {
                // Each photo is paired with a timer tick, so photos are added one every
                // PopulateListBoxDelayMs rather than all at once.
                var zipper = Observable.Interval(TimeSpan.FromMilliseconds(FlickrConstants.PopulateListBoxDelayMs));

                // The response is parsed before switching threads. Page details and images are
                // then handled on the dispatcher. The subscription is kept so CancelCommand can
                // dispose it.
                _currentSearch = ObservableWebRequest.CreateDeferred(flickrSearchUri.Uri)
                                // Listen to results
                                .Select(FlickrPhotoResultsPage.FromWebResponse)
                                // Execute on UI thread
                                .ObserveOnDispatcher()
                                // Extract results list
                                .Do(UpdateResultsPageDetails)
                                .SelectMany((FlickrPhotoResultsPage resultsPage) => resultsPage.Photos)
                                // Zip results so that we they are added with an interval
                                .Zip(zipper, (result, interval) => result)
                                // Don't manipulate the streams after here, treat as events happening to class not reader
                                .ObserveOnDispatcher()
                                // Subscribe to results
                                .Subscribe(AddImage, EndSearch, () => EndSearch(null));
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while building the pipeline land here. Request or parse
                // failures reach EndSearch through OnError.
                EndSearch(ex);
            }
        }

        /// <summary>
        /// Called when a search has completed, was cancelled or failed.
        /// </summary>
        /// <param name="ex">
        /// If some exception occurs, it is passed in but
        ///                     the previous items are only removed if <c>null</c>
        /// </param>
        private void EndSearch(Exception ex)
        {
            OnPropertyChanged("IsNoImageVisible");
            _currentSearch = null;
            IsSearching = false;

            // After an error the list is left untouched, so images from earlier pages stay
            // visible.
            if (ex != null)
            {
                return;
            }

            // Clear the life search items in the list box
            var numberOfResultsOnPage = Images.Count - FlickrConstants.FlickrSearchPageSize;
            if (numberOfResultsOnPage > 0)
            {
                Observable.Interval(TimeSpan.FromMilliseconds(FlickrConstants.ClearListBoxDelayMs))
                          .Take(numberOfResultsOnPage)
                          .ObserveOnDispatcher()
                          .Subscribe((long i) =>
                          {
                              // Removals run later on timer ticks, and the list may have shrunk by
                              // then.
                              if (Images.Count > 0)
                              {
                                  Images.RemoveAt(0);
                              }
                          });
            }
        }

        /// <summary>
        /// Updates properties and visual states with results details.
        /// </summary>
        /// <param name="resultsPage">
        /// The results page summary with the total number of results found.
        /// </param>
        private void UpdateResultsPageDetails(FlickrPhotoResultsPage resultsPage)
        {
            // The page shown follows the response, not the page that was requested.
            TotalPages = resultsPage.Pages;
            CurrentPage = resultsPage.PageNo;
            InternalVisualState = GoogleImageVisualStates.Results;
        }

        /// <summary>
        /// Adds an image to the observable collection.
        /// </summary>
        /// <param name="result">
        /// The result that contains the image location and title.
        /// </param>
        private void AddImage(FlickrPhotoResult result)
        {
            var govm = new ImageViewModel(result.Title, result.ImageUri);

            // Inserting at Count appends, which keeps the oldest items first for the trimming in
            // EndSearch.
            Images.Insert(Images.Count, govm);
        }
        #endregion Private methods
    }
}
