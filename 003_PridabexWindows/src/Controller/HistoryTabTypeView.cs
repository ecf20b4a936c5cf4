namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Period shown by the history tabs of the record screens (clients, employees, products,
    /// services and bonos). None is the state before any period is chosen.
    /// </summary>
    public enum HistoryTabTypeView
    {
        None,
        Day,
        Fortnight,
        Month,
        Trimestre,
        Year
    }
}
