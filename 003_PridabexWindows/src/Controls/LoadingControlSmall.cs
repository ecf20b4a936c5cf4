namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// The loading bar in the size that fits beside a toolbar or a list.
    /// </summary>
    public class LoadingControlSmall : LoadingControl
    {
        public LoadingControlSmall() : base(60, 8)
        {
        }
    }
}
