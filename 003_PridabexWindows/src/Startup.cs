/*
 * Starts the desktop application and lets only one copy run per Windows user, using a named mutex.
 * The first copy sets the thread culture on every resource class and on WPF's default element
 * language, then shows a splash screen. It then initializes the system, handling each known
 * startup failure by showing a message and leaving Main, and finally runs the WPF App. Satellite
 * resource requests for the business assembly are redirected to the Windows assembly's satellites.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using ixsaNex.Pridabex.Biz;
using Pridabex.Biz.Logging;
using Pridabex.Windows.Reports;
using Pridabex.Windows.ReportsExcel;
using Pridabex.Windows.Storage;
using Pridabex.Windows.Config;
using Pridabex.Windows.Source;
using Winforms = System.Windows.Forms;

namespace Pridabex.Windows
{
    public static class Startup
    {
        /// <summary>
        /// WPF windows, the splash screen and the WinForms message box all need the main thread to
        /// be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The inner catches already log everything thrown after the first-instance check. This
            // outer catch only sees failures from creating the mutex, from the logging calls, or
            // from inside those catch blocks.
            try
            {
                bool isNewInstance = false;
                // The mutex name carries the current user name, so each user can run one copy. It
                // is created already owned: isNewInstance comes back false when another process
                // holds the name. The using block keeps the mutex alive until App.Run returns.
                using (new Mutex(true, string.Format(CultureInfo.InvariantCulture, "Pridabex_Mtx_{0}", Environment.UserName), out isNewInstance))
                {
                    if (isNewInstance)
                    {
                        Logger.DeferedLogger(new AppCenterDeferedLogger());
                        Logger.Instance.Trace("Pridabex starting");
                        // Both handlers are hooked before InitSystem and before any window is
                        // created, so failures and resource loads during startup reach them.
                        AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;
                        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                        SplashScreen splSplashScreen = new SplashScreen("IMGS/Inicio/LogoSplash.png");
                        Logger.Instance.Trace("Startup - Inicia Aplicación");
                        try
                        {
                            // The UI culture is copied from the regional culture so that every
                            // resource class below looks up strings in the same language.
                            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                            Reports.Plantillas.Culture = Thread.CurrentThread.CurrentCulture;
                            ReportsExcel.Plantillas.Culture = Thread.CurrentThread.CurrentCulture;
                            Storage.Storage.Culture = Thread.CurrentThread.CurrentCulture;
                            Config.Config.Culture = Thread.CurrentThread.CurrentCulture;
                            Localization.TextResources.Culture = Thread.CurrentThread.CurrentCulture;
                            Localization.ViewResources.Culture = Thread.CurrentThread.CurrentCulture;
                            // WPF elements otherwise default to en-US for bindings and formatting,
                            // whatever the system culture. OverrideMetadata throws if it is
                            // repeated for the same type, so it must stay on a path that runs once
                            // per process.
                            FrameworkElement.LanguageProperty.OverrideMetadata(
                                typeof(FrameworkElement),
                                new FrameworkPropertyMetadata(
                                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                            // Show(true, true) makes the splash close by itself once the
                            // application has loaded, and keeps it topmost until then.
                            splSplashScreen.Show(true, true);

                            try
                            {
                                Logger.Instance.Trace("Startup - Service.Sistema.InitSystem");
                                Service.Sistema.InitSystem();

                                // A forecast database only raises a notice without the support
                                // text. There is no return, so startup goes on to the main
                                // application.
                                if (Service.Sistema.IsForecastDatabase)
                                {
                                    // The splash is closed at once, with no fade, before any
                                    // message box, because the topmost splash would otherwise
                                    // cover it.
                                    splSplashScreen.Close(TimeSpan.Zero);
                                    ShowContactSupportMessage("MENSAJE INFORMATIVO:\nEl fichero de base de datos es de una previsión. Es posible que toda la funcionalidad de Pridabex no esté disponible", false);
                                }
                            }
                            catch (VersionMismatchException)
                            {
                                splSplashScreen.Close(TimeSpan.Zero);
                                // The update needs a licence of the new version: the registration
                                // window takes it (or an upgrade code, or starts a new database)
                                // and the start is run again. Otherwise, as each known startup
                                // failure, it shows its message and returns, so the main
                                // application never starts.
                                if (new ValidarLicencia(Service.Sistema.GetEmpresa()).ShowDialog() != true)
                                {
                                    ShowContactSupportMessage("Para realizar la actualización debe tener una licencia nueva de Pridabex.");
                                    return;
                                }
                                // This second initialization is outside the specific catches. Any
                                // failure here falls to the general catch below, which only logs
                                // it.
                                Service.Sistema.InitSystem();
                            }
                            catch (VersionObsoleteException exVer)
                            {
                                splSplashScreen.Close(TimeSpan.Zero);
                                ShowContactSupportMessage(string.Format("Está intentando actualizar desde una versión MUY antigua de Pridabex. (Versión {0})", exVer.Version));
                                return;
                            }
                            catch (DatabaseException ex)
                            {
                                splSplashScreen.Close(TimeSpan.Zero);
                                // Of the known failures, only the database one is written to the
                                // log before the message.
                                Logger.Instance.Error(ex, "Database");
                                ShowContactSupportMessage("No ha sido posible establecer conexión con la base de datos.");
                                return;
                            }
                            catch (UpdateDatabaseVersionException uex)
                            {
                                splSplashScreen.Close(TimeSpan.Zero);
                                ShowContactSupportMessage(string.Format("No ha sido posible actualizar la base de datos desde la versión {0}.", uex.VersionFrom));
                                return;
                            }
                            catch (ExistsSyncScopeProvisioningException)
                            {
                                splSplashScreen.Close(TimeSpan.Zero);
                                ShowContactSupportMessage("No es posible completar el proceso de actualización de datos (Existen información antigua de Sync.)");
                                return;
                            }

                            Logger.Instance.Trace("Startup - PreloadAssemblies");
                            PreloadAssemblies preloadAssemblies = new PreloadAssemblies();
                            Logger.Instance.Trace("Startup - PreloadAssemblies Show()");
                            preloadAssemblies.Show();
                            Logger.Instance.Trace("Startup - preloadAssemblies Close()");
                            preloadAssemblies.Close();

                            // The App is built only after initialization has succeeded. Run blocks
                            // until the application shuts down; then the using block disposes the
                            // mutex.
                            App apApp = new App();
                            apApp.InitializeComponent();
                            apApp.Run();
                        }
                        catch (NotSupportedException nex)
                        {
                            Logger.Instance.Error(nex, "Startup");
                            splSplashScreen.Close(TimeSpan.Zero);
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Error(ex, "Startup");
                            splSplashScreen.Close(TimeSpan.Zero);
                        }
                    }
                    else
                    {
                        // A second copy only logs this and exits; it does nothing to bring the
                        // running copy forward.
                        Logger.Instance.Trace("Startup - Instancia Previa detectada, se cierra la aplicación.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Startup - Inicialización");
            }
        }

        /// <summary>
        /// The runtime raises this event only after its normal search has failed to load an
        /// assembly.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName asmName = new AssemblyName(args.Name);
            // Satellite requests for Pridabex.Biz are served from Pridabex.Windows with the same
            // culture and version. Returning null lets the runtime report the failure as usual.
            if (asmName.Name == "Pridabex.Biz.resources")
            {
                asmName.Name = "Pridabex.Windows.resources";
                try
                {
                    // Only the simple name is changed. For example, a request for
                    // Pridabex.Biz.resources with Culture=es becomes Pridabex.Windows.resources
                    // with Culture=es, and the same version and key. Load errors other than a
                    // missing file are not caught and propagate to the caller.
                    return Assembly.Load(asmName);
                }
                catch (System.IO.FileNotFoundException) { }
            }
            return null;
        }

        /// <summary>
        /// Every caller except the forecast notice leaves showSuppportMessage at true, which
        /// appends the support lines. Callers return right after this method, because the WPF App
        /// has not started yet.
        /// </summary>
        static void ShowContactSupportMessage(string msg, bool showSuppportMessage = true)
        {
            StringBuilder strMessage = new StringBuilder();
            strMessage.AppendLine(msg);
            if (showSuppportMessage)
            {
                strMessage.AppendLine("Para continuar debe ponerse en contacto con el servicio de soporte.");
                strMessage.AppendLine("www.soporte.example");
            }
            // The message box is modal, so startup waits here until the user presses OK.
            Winforms.MessageBox.Show(strMessage.ToString(), "Pridabex", Winforms.MessageBoxButtons.OK, Winforms.MessageBoxIcon.Information);
            Winforms.Application.Exit();
        }

        static void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // Only logs the exception; it does not keep the process from terminating.
            Logger.Instance.Fatal((Exception)args.ExceptionObject, "AppDomain Unhandle Exception");
        }

    }
}
