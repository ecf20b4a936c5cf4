namespace Pridabex.Windows.Source
{
    /// <summary>
    /// What an edit screen is doing with its current record.
    /// </summary>
    public enum EditBaseControllerState
    {
        View,
        Search,
        Edit,
        Add
    }

    internal delegate void EditBaseControllerStateChangedHandler(object sender, EditBaseControllerStateChangedEventArgs e);
}
