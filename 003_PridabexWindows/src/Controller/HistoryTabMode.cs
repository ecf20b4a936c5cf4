namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Data set shown by a history tab. Sales is the one each tab opens with.
    /// </summary>
    public enum HistoryTabMode
    {
        Sales,
        Tickets,
        Assistance,
        Consumption,
        Commissions,
        Stock,
        Dates
    }
}
