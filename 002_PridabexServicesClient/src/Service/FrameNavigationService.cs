/*
 * Drives page navigation inside the main window's Frame, mapping each view-model type to a page
 * type. A request looks up the page type and creates the page. It then resolves the view model
 * through DependencyResolver, sets it as DataContext, navigates, and awaits the view model's
 * InitializeAsync with the parameter. Back and root navigation first let a current ICancellable
 * view model confirm and cancel, and an IOverWriteGoBack view model can take over going back. The
 * Navigated handler empties the back stack for root navigations and publishes NavigateToMessage
 * and TitleMessage. InitializeAsync must run first; until then, and after the window closes,
 * navigation calls do nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.ViewModel.Messages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Pridabex.Services.Client.Service
{
    class FrameNavigationService : INavigationService
    {
        /// <summary>
        /// Every Send goes through ?., so a null messenger just means no messages are published.
        /// </summary>
        private readonly IMessenger _msgService;        

        /// <summary>
        /// Set only by InitFrame from a MainWindow and cleared when that window closes; null means
        /// navigation is inactive.
        /// </summary>
        private Frame _frame;

        /// <summary>
        /// Keyed by exact view-model type, so a subclass of a mapped view model is not found.
        /// Filled once in the constructor.
        /// </summary>
        protected readonly Dictionary<Type, Type> _mappings;

        public FrameNavigationService(IMessenger msgService)
        {
            _msgService = msgService;
            _mappings = new Dictionary<Type, Type>();
            CreatePageViewModelMappings();
        }

        public async Task InitializeAsync(Window win)
        {
            await InitFrame(win);
        }
        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return InternalNavigationToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return InternalNavigationToAsync(typeof(TViewModel), parameter);
        }

        public Task NavigateToAsync(Type viewModelType)
        {
            return InternalNavigationToAsync(viewModelType, null);
        }

        public Task NavigateToAsync(Type viewModelType, object parameter)
        {
            return InternalNavigationToAsync(viewModelType, parameter);
        }

        /// <summary>
        /// Returns true when the back request was handled, either by the frame going back or by an
        /// IOverWriteGoBack view model. Returns false when there is no frame, the user declined to
        /// cancel, or there is nowhere to go.
        /// </summary>
        public async Task<bool> NavigateBackAsync()
        {
            if (_frame != null)
            {
                return await _frame.CustomDispatchAsync(async () =>
                {
                    if (_frame.NavigationService.Content is Page page)
                    {
                        var viewModel = page.DataContext;

                        if (viewModel is ICancellable cancel)
                        {
                            // On the first page of an ordinary view model there is nowhere to go
                            // back to, so the user is not asked to cancel.
                            if (!(viewModel is IOverWriteGoBack) && !_frame.NavigationService.CanGoBack)
                                return false;

                            // If the view model declines, the page and its work stay as they are.
                            if (!await cancel.QueryToCancel())
                                return false;

                            cancel.Cancel();
                        }
                    }

                    if (_frame.NavigationService.Content is Page pageContent)
                    {
                        // The view model performs its own back step and the frame's journal is
                        // left untouched. Example: a cancellable IOverWriteGoBack view model on
                        // the root page is asked, is cancelled, then handles the back step itself,
                        // and the method returns true.
                        if (pageContent.DataContext is IOverWriteGoBack overWriteGoBack)
                        {
                            await overWriteGoBack.NavigateBackAsync();
                            return true;
                        }
                    }

                    if (!_frame.NavigationService.CanGoBack)
                        return false;

                    _frame.NavigationService.GoBack();
                    return true;
                });
            }

            return false;
        }

        /// <summary>
        /// Removes the newest entry from the back stack; the result is discarded, so an empty
        /// journal is not reported to the caller.
        /// </summary>
        public async Task RemoveLastFromStackAsync()
        {
            if (_frame != null)
            {
                await _frame.CustomDispatchAsync(async () =>
                {
                    return await Task.FromResult(_frame.NavigationService.RemoveBackEntry() != null);
                });
            }
        }

        public async Task NavigateAsRootAsync<TViewModel>(object navObj = null) where TViewModel : ViewModelBase
        {
            await NavigateAsRootAsync(typeof(TViewModel), navObj);
        }

        /// <summary>
        /// Unlike NavigateBackAsync, the cancel confirmation here is skipped when IsCancelable is
        /// false.
        /// </summary>
        public async Task NavigateAsRootAsync(Type viewModelType, object navObj = null)
        {
            if (_frame != null)
            {
                await _frame.CustomDispatchAsync(async () =>
                {
                    if (_frame.NavigationService.Content is Page page)
                    {
                        var viewModel = page.DataContext;

                        if (viewModel is ICancellable cancel && cancel.IsCancelable)
                        {
                            if (!await cancel.QueryToCancel())
                                return;

                            cancel.Cancel();
                        }
                    }

                   // asroot makes this navigation carry ClearNavigationStack, which
                   // _frame_Navigated uses to empty the back stack.
                   await InternalNavigationToAsync(viewModelType, navObj, true);
                   return;
                });
            }
        }

        /// <summary>
        /// Virtual so a subclass can change how pages are shown. The view model is initialized
        /// after Navigate is called and receives the same parameter the caller passed.
        /// </summary>
        protected virtual async Task InternalNavigationToAsync(Type viewModelType, object parameter, bool asroot = false)
        {
            if (_frame != null)
            {
                await _frame.CustomDispatch<Task>(async () =>
                {
                    var page = CreateAndBindPage(viewModelType, parameter);
                    // ExtraData is null for ordinary navigation, so the back stack keeps growing.
                    _frame.Navigate(page, (asroot) ? new ClearNavigationStack() : null);

                    if (page.DataContext is ViewModelBase viewModel)
                        await viewModel.InitializeAsync(parameter);

                    return;
                });
            }
        }

        protected Page CreateAndBindPage(Type viewModelType, object parameter)
        {
            // GetPageTypeForViewModel throws KeyNotFoundException for an unmapped view model, so
            // this null check is reached only when a mapping's page type is null.
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                throw new Exception(string.Format("Mapping type for {0} is not a page", viewModelType));
            }

            // Page types need a public parameterless constructor. Each call creates a new page and
            // resolves a view model, whose lifetime depends on its DependencyResolver
            // registration.
            Page page = Activator.CreateInstance(pageType) as Page;
            ViewModelBase viewModel = DependencyResolver.Instance.Resolve(viewModelType) as ViewModelBase;            
            page.DataContext = viewModel;

            return page;
        }

        protected Type GetPageTypeForViewModel(Type viewModelType)
        {
            if (!_mappings.ContainsKey(viewModelType))
            {
                throw new KeyNotFoundException(string.Format("No map for ${0} was found on navigation mappings", viewModelType));
            }

            return _mappings[viewModelType];
        }

        /// <summary>
        /// Attaches to only one frame: later calls return while a frame is attached. Only a
        /// MainWindow supplies the frame; for any other window the Closed handler is attached but
        /// _frame stays null.
        /// </summary>
        private async Task InitFrame(Window win)
        {
            if (_frame != null)
                return;

            win.Closed += Win_Closed;

            if(win is MainWindow main)
            {
                main.DataContext = DependencyResolver.Instance.Resolve<MainViewModel>();
                _frame = main.mainFrame;
                _frame.Navigated += _frame_Navigated;

                // In WPF the frame inherits the window's DataContext unless it sets its own, so
                // this normally initializes the MainViewModel assigned above.
                if(_frame.DataContext is ViewModelBase viewM)
                {
                    await viewM.InitializeAsync(null);
                }
            }
        }

        /// <summary>
        /// Detaches the handlers and lets the frame's DataContext run MvvmLight Cleanup. Clearing
        /// _frame turns later calls into no-ops and lets InitializeAsync attach another window.
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            if (_frame != null)
            {
                // The handler is removed only when the frame is a direct child of the window.
                if (_frame.Parent is MainWindow main)
                    main.Closed -= Win_Closed;

                _frame.Navigated -= _frame_Navigated;
                CheckCleanup(_frame);
                _frame = null;
            }
        }

        private void _frame_Navigated(object sender, NavigationEventArgs e)
        {
            // Root navigation: back entries are removed one at a time until RemoveBackEntry
            // returns null, leaving only the new page.
            if(e.ExtraData is ClearNavigationStack)
            {
                if(_frame.CanGoBack || _frame.CanGoForward)
                {
                    var entry = _frame.RemoveBackEntry();
                    while (entry != null)
                    {
                        entry = _frame.RemoveBackEntry();
                    }
                }
            }           

            if (e.Content is Page page)
            {
                var vm = page.DataContext as ViewModelBase;
                // The flag is true when no back entry remains, as after any root navigation. The
                // type is null when the DataContext is not a ViewModelBase.
                _msgService?.Send(new NavigateToMessage(vm != null ? vm.GetType() : null, !_frame.CanGoBack));
                if (page.DataContext is ITitle pageTitle)
                {
                    _msgService?.Send(new TitleMessage(pageTitle.Title));
                    return;
                }

                // Pages without ITitle send an empty title, so the previous page's title does not
                // remain shown.
                _msgService?.Send(new TitleMessage(string.Empty));
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree. It checks each child's Name before searching
        /// inside that child, and returns the first match or null.
        /// </summary>
        private static FrameworkElement GetDescendantFromName(DependencyObject parent, string name)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            if (count < 1)
                return null;

            for (int i = 0; i < count; i++)
            {
                if (VisualTreeHelper.GetChild(parent, i) is FrameworkElement frameworkElement)
                {
                    if (frameworkElement.Name == name)
                        return frameworkElement;

                    frameworkElement = GetDescendantFromName(frameworkElement, name);
                    if (frameworkElement != null)
                        return frameworkElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each view model maps to exactly one page. A
        /// new page must be added here before it can be navigated to.
        /// </summary>
        private void CreatePageViewModelMappings()
        {
            _mappings.Add(typeof(InitViewModel), typeof(View.HomePage));
            _mappings.Add(typeof(LoginViewModel), typeof(View.LogInPage));
            _mappings.Add(typeof(ViewModel.SignUp.SignUpViewModel), typeof(View.SignUpStepsPage));
            _mappings.Add(typeof(ViewModel.Store.StoreViewModel), typeof(View.Store.StorePage));
            _mappings.Add(typeof(PasswordRecoveryViewModel), typeof(View.PasswordRecoveryPage));
            _mappings.Add(typeof(DeviceRegisterViewModel), typeof(View.DeviceRegisterPage));
            _mappings.Add(typeof(DashBoardViewModel), typeof(View.DashBoardPage));
            _mappings.Add(typeof(ViewModel.Store.PurchasedHistoryViewModel), typeof(View.Store.PurchasedHistoryPage));
            _mappings.Add(typeof(ViewModel.Store.PaymentViewModel), typeof(View.Store.PaymentPage));
            _mappings.Add(typeof(InfoViewModel), typeof(View.InfoPage));
            _mappings.Add(typeof(DeviceActivateViewModel), typeof(View.DeviceActivatePage));
            _mappings.Add(typeof(ViewModel.Store.AddCompanyBillViewModel), typeof(View.Store.AddCompanyBillPage));
            _mappings.Add(typeof(ViewModel.Store.PostPaymentViewModel), typeof(View.Store.PostPaymentPage));    
            _mappings.Add(typeof(ProfileUserViewModel), typeof(View.ProfileUserPage));
            _mappings.Add(typeof(ChangePasswordViewModel), typeof(View.ChangePasswordPage));
        }

        /// <summary>
        /// Only a DataContext that implements MvvmLight ICleanup is cleaned up; anything else is
        /// ignored.
        /// </summary>
        private void CheckCleanup(FrameworkElement page)
        {
            if (page == null) return;

            (page.DataContext as GalaSoft.MvvmLight.ICleanup)?.Cleanup();            
        }

        /// <summary>
        /// A marker passed as navigation ExtraData; only its type is checked.
        /// </summary>
        internal class ClearNavigationStack
        {

        }
    }
}
