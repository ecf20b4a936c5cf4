/*
 * Builds one application-wide DryIoc container and exposes it through the static Instance, so
 * construction and every registration happen once, the first time the class is used. The
 * constructor registers the messenger and the dialog service as ready-made objects, the
 * infrastructure and account services as singletons, the endpoint client services as transient,
 * and then the view models as transient concrete types. Callers later obtain objects through
 * Resolve, and DryIoc fills their constructor parameters from these same registrations. The public
 * Register methods can add more registrations after construction.
 */
namespace Pridabex.Services.Client.Service
{
    using DryIoc;
    using GalaSoft.MvvmLight.Messaging;
    using Pridabex.API.Common.Account.Services;
    using Pridabex.API.Common.Marketing.Services;
    using Pridabex.API.Common.Organization.Services;
    using Pridabex.API.Common.SalesSync.Services;
    using Pridabex.API.Common.Store.Services;
    using Pridabex.Services.Client.ConnectedService;
    using Pridabex.Services.Client.ConnectedService.Abstract;
    using Pridabex.Services.Client.ConnectedService.SalesSync;
    using Pridabex.Services.Client.Service;
    using Pridabex.Services.Client.Service.Abstract;
    using System;

    internal class DependencyResolver
    {
        /// <summary>
        /// Protected, so outside code reaches the container only through Instance. DryIoc resolves
        /// lazily, so a registration can depend on one listed later, such as CurrentAccountService,
        /// which is registered after the endpoint services.
        /// </summary>
        protected DependencyResolver()
        {
            // Created with default rules, so a Register call without a reuse argument is
            // transient: each Resolve builds a new object.
            this._container = new Container();

            //Servicios
            this._container.UseInstance<IMessenger>(Messenger.Default);
            // Reuse.Singleton creates one instance on first resolve and hands that same instance
            // to every later consumer, so any state it holds is shared across the application.
            this._container.Register<ILoggerService, DeferredLoggerService>(Reuse.Singleton);
            this._container.Register<INavigationService, FrameNavigationService>(Reuse.Singleton);
            this._container.Register<IInitConfigurationService, InitConfigurationService>(Reuse.Singleton);
            // Unlike the singletons, this object is built immediately, during construction, and is
            // registered as it is.
            this._container.UseInstance<IDialogService>(CreateDialogService());
            // Transient, so every consumer receives its own request provider.
            this._container.Register<IRequestProvider, ConnectedService.Base.RequestProvider>();
            this._container.Register<IDeviceInfoStorage, DeviceInfoIsolatedStorage>(Reuse.Singleton);
            this._container.Register<IPersonAccountService, PersonAccountService>(Reuse.Singleton);
            this._container.Register<IDeviceAccountService, DeviceAccountService>(Reuse.Singleton);

            //ConnectedServices - Servicios para acceder a los EndPoints.
            this._container.Register<IAccount, Pridabex.Services.Client.ConnectedService.AccountService>();
            // The endpoint services are transient, so each dependent object gets fresh instances
            // of them.
            this._container.Register<IRegister, Pridabex.Services.Client.ConnectedService.RegisterService>();
            this._container.Register<IForgotPassword, Pridabex.Services.Client.ConnectedService.ForgotPasswordService>();
            this._container.Register<ICatalog, Pridabex.Services.Client.ConnectedService.CatalogService>();
            this._container.Register<IOrder, Pridabex.Services.Client.ConnectedService.OrderService>();
            this._container.Register<IOrderHistory, Pridabex.Services.Client.ConnectedService.OrderHistoryService>();
            this._container.Register<ICorporation, Pridabex.Services.Client.ConnectedService.CorporationService>();
            this._container.Register<ICompany, Pridabex.Services.Client.ConnectedService.CompanyService>();
            this._container.Register<ICountry, Pridabex.Services.Client.ConnectedService.CountryService>();
            this._container.Register<ISms, Pridabex.Services.Client.ConnectedService.SmsService>();
            this._container.Register<ISmsTransactions, Pridabex.Services.Client.ConnectedService.SmsTransactionsService>();
            this._container.Register<ITemplate, Pridabex.Services.Client.ConnectedService.TemplateService>();
            this._container.Register<ISelector, Pridabex.Services.Client.ConnectedService.SelectorService>();
            this._container.Register<IDevice, Pridabex.Services.Client.ConnectedService.DeviceService>();
            this._container.Register<ILicense, Pridabex.Services.Client.ConnectedService.LicenseService>();
            this._container.Register<IBulkSales, Pridabex.Services.Client.ConnectedService.SalesSync.BulkSalesService>();
            this._container.Register<IRegisterShift, Pridabex.Services.Client.ConnectedService.SalesSync.RegisterShiftService>();
            this._container.Register<ISyncService, Pridabex.Services.Client.ConnectedService.SalesSync.SyncService>();

            //ServiciosCuenta
            this._container.Register<ICurrentAccountService, CurrentAccountService>(Reuse.Singleton);

            //ViewModels
            this.RegisterViewModels(this._container);
        }

        /// <summary>
        /// The static initializer runs the constructor once, so the first access to the class pays
        /// for all the registrations.
        /// </summary>
        public static DependencyResolver Instance { get; } = new DependencyResolver();

        /// <summary>
        /// View models are registered by concrete type with no interface and are transient. Each
        /// Resolve of a view model returns a new one, whose dependencies come from the
        /// registrations made in the constructor.
        /// </summary>
        private void RegisterViewModels(Container container)
        {
            container.Register<ViewModel.MainViewModel>();
            container.Register<ViewModel.InitViewModel>();
            container.Register<ViewModel.LoginViewModel>();
            container.Register<ViewModel.SignUp.SignUpViewModel>();
            container.Register<ViewModel.Store.StoreViewModel>();
            container.Register<ViewModel.PasswordRecoveryViewModel>();
            container.Register<ViewModel.DeviceRegisterViewModel>();

            container.Register<ViewModel.DashBoardViewModel>();
            container.Register<ViewModel.Store.PurchasedHistoryViewModel>();
            container.Register<ViewModel.Store.PaymentViewModel>();
            container.Register<ViewModel.InfoViewModel>();
            container.Register<ViewModel.DeviceActivateViewModel>();
            container.Register<ViewModel.Store.AddCompanyBillViewModel>();
            container.Register<ViewModel.Store.PostPaymentViewModel>();
            container.Register<ViewModel.ProfileUserViewModel>();
            container.Register<ViewModel.ChangePasswordViewModel>();
        }

        public T Resolve<T>()
        {
            // IfUnresolved.Throw makes a missing or unbuildable registration raise an exception
            // instead of returning default(T).
            return this._container.Resolve<T>(IfUnresolved.Throw);
        }

        /// <summary>
        /// Non-generic form, for callers that know the type only at run time.
        /// </summary>
        public object Resolve(Type type)
        {
            return this._container.Resolve(type);
        }

        /// <summary>
        /// Registers an object that is already built, so every later Resolve of T returns this same
        /// object rather than a new one.
        /// </summary>
        public void Register<T>(T instance)
        {
            this._container.UseInstance<T>(instance);
        }

        public void Register<TInterface, T>() where T : TInterface
        {
            // Transient registration made after construction: each Resolve gives a new T.
            this._container.Register<TInterface, T>();
        }

        public void RegisterSingleton<TInterface, T>() where T : TInterface
        {
            // Created on the first resolve and reused after that.
            this._container.Register<TInterface, T>(Reuse.Singleton);
        }

        private static IDialogService CreateDialogService()
        {
            return new MetroDialogService();
        }

        /// <summary>
        /// The single container behind every Resolve and Register call of this class.
        /// </summary>
        private readonly Container _container;
    }
}
