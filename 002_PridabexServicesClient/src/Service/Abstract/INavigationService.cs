/*
 * Navigates between screens by view-model type. InitializeAsync binds the service to a window, and
 * screens are then opened, gone back from, or set as the new root.
 */
using Pridabex.Services.Client.ViewModel.Base;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface INavigationService
    {
        Task InitializeAsync(Window win);
        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;
        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;
        Task NavigateToAsync(Type viewModelType);
        Task<bool> NavigateBackAsync();
        /// <summary>
        /// navObj defaults to null, so a root screen can be opened without data.
        /// </summary>
        Task NavigateAsRootAsync<TViewModel>(object navObj = null) where TViewModel : ViewModelBase;
    }
}
