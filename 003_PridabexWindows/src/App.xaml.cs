/*
 * Starts the application by opening the Main window, and logs as fatal any exception left
 * unhandled on the UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Pridabex.Biz.Logging;

namespace Pridabex.Windows
{
    public partial class App : Application
    {
        public App()
        {
            // Subscribed in the constructor, before OnStartup runs, so the handler is in place
            // while Main is created.
            DispatcherUnhandledException += AppUnhandle;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var window = new Main();
            window.Show();

        }


        public void AppUnhandle(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Instance.Fatal(e.Exception, "App Unhandle Exception");
            e.Handled = false; // mostraríem la sortida nativa

        }
    }
}
