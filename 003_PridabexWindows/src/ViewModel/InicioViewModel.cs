/*
 * View model with no members of its own beyond those of ViewModelBase.
 */
namespace Pridabex.Windows.ViewModel
{
    public class InicioViewModel : ViewModelBase
    {
        public InicioViewModel ()
        {
        }
    }
}
