namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// A page's view model that is told when its page is shown and when it is left.
    /// </summary>
    public interface IVMNavigable
    {
        void Activate(object parameter);

        void Desactivate(object parameter);
    }
}
