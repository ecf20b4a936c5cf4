using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// One search result whose bitmap downloads in the background. The visual state starts as
    /// Loading and moves to Loaded, Errored or Cancelled.
    /// </summary>
    public class ImageViewModel : ViewModelBase
    {
        #region Fields

        private BitmapImage _imageSource;
        private ImageViewModelState _internalVisualState;
        #endregion Fields

        #region Constructors

        public ImageViewModel(string title, Uri uri)
        {
            Title = title;
            Uri = uri;
            // Set before the request starts, so the loading indicator shows from construction.
            InternalVisualState = ImageViewModelState.Loading;
            LoadImageAsync();
        }

        public string Title { get; private set; }

        public Uri Uri { get; private set; }

        public BitmapImage ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                OnPropertyChanged("ImageSource");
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
        public ImageViewModelState InternalVisualState
        {
            get
            {
                return _internalVisualState;
            }
            set
            {
                _internalVisualState = value;
                OnPropertyChanged("VisualState");
                OnPropertyChanged("LoadingVisibility");
            }
        }

        /// <summary>
        /// Gets the loading visibility.
        /// </summary>
        /// <value>The loading visibility.</value>
        public Visibility LoadingVisibility
        {
            get
            {
                // Compares the enum member's name, so renaming Loading changes this result.
                if (string.Equals(InternalVisualState.ToString(), "Loading"))
                {
                    return Visibility.Visible;
                }
                    
                return Visibility.Collapsed;
            }
        }
        #endregion Constructors

        #region Private methods

        /// <summary>
        /// Asynchronously loads the current image to the control
        /// </summary>
        private void LoadImageAsync()
        {
            // Download and stream reading happen off the UI thread. The bitmap is built on the
            // dispatcher.
            ObservableWebRequest.CreateDeferred(Uri.ToString())
                .Select(response => response.ReadResponseToMemoryStream())
                .ObserveOnDispatcher()
                .Subscribe(
                    SetImage,
                    (Exception ex) => { InternalVisualState = ImageViewModelState.Errored; },
                    () => { if (InternalVisualState == ImageViewModelState.Loading) { InternalVisualState = ImageViewModelState.Cancelled; } });
        }

        /// <summary>
        /// Creates a BitmapImage from the passed stream and then sets the image property
        /// and visual state, this causes the update notification to be sent and users of this
        /// model will be updated.
        /// </summary>
        /// <param name="image">Stream of the image to show, unmodified from flickr.</param>
        private void SetImage(System.IO.Stream image)
        {
            // LoadingVisibility is notified here and by the InternalVisualState setter, so changes
            // to Errored or Cancelled also refresh it.
            InternalVisualState = ImageViewModelState.Loaded;
            OnPropertyChanged("LoadingVisibility");

            var bitmap = new BitmapImage();
            // StreamSource must be set between BeginInit and EndInit. The stream is passed exactly
            // as received.
            bitmap.BeginInit();
            bitmap.StreamSource = image;
            bitmap.EndInit();

            // Set last, so bindings see the finished bitmap together with the Loaded state.
            ImageSource = bitmap;
        }
        #endregion Private methods
    }
}
