/*
 * Supplies the information view's title from resources; the view model holds no other state or
 * behaviour.
 */
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Base;

namespace Pridabex.Services.Client.ViewModel
{
    class InfoViewModel : ViewModelBase, ITitle
    {
        public string Title => Resources.Resources.INFO_Title;

        public InfoViewModel()
        {
        }
    }
}
