namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Load state of one image of the image search.
    /// </summary>
    public enum ImageViewModelState
    {
        Loading,
        Loaded,
        Errored,
        Cancelled
    }
}
