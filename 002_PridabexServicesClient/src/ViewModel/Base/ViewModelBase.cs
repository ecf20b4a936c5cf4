using Pridabex.Services.Client.Service;
using Pridabex.Services.Client.Service.Abstract;
using System;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ViewModel.Base
{
    /// <summary>
    /// Base of the screens' view models: the shared navigation, dialog and log services, the busy
    /// flag, and the initialisation the navigation service calls with the navigation data.
    /// </summary>
    internal abstract class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool _isBusy;

        protected INavigationService NavigationService => DependencyResolver.Instance.Resolve<INavigationService>();
        protected IDialogService DialogService => DependencyResolver.Instance.Resolve<IDialogService>();
        protected ILoggerService LoggerService => DependencyResolver.Instance.Resolve<ILoggerService>();

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public virtual Task InitializeAsync(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Navigation data that is a view-model type asks to go on to that screen: it navigates
        /// there and returns true. Any other data returns false.
        /// </summary>
        protected async Task<bool> CheckNavigateTo(object navigationData)
        {
            if (navigationData is Type viewModelType && typeof(ViewModelBase).IsAssignableFrom(viewModelType))
            {
                await NavigationService.NavigateToAsync(viewModelType);
                return true;
            }
            return false;
        }
    }
}
