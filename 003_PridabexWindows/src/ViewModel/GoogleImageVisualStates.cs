namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Whether the image search shows results or its empty state.
    /// </summary>
    public enum GoogleImageVisualStates
    {
        Results,
        NoResults
    }
}
