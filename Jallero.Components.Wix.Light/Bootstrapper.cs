/*
 * Hosts the installer's WPF interface inside the WiX bootstrapper engine. Run marks the
 * application as standalone with options. Unless help was requested, it captures the current
 * dispatcher and starts detection: silent or embedded display only detects, while interactive
 * display first builds and initializes the main view model. When detection completes, the window
 * is created on the captured dispatcher and the splash screen is closed. The dispatcher loop runs
 * until it is shut down, and then the engine is quit.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Jallero.Components.Wix.Core;
using Jallero.Components.Wix.Light.ViewModels;

[assembly: BootstrapperApplication(typeof(Jallero.Components.Wix.Light.Bootstrapper))]

namespace Jallero.Components.Wix.Light
{
    using Core = Jallero.Components.Wix.Core.Core;

    public class Bootstrapper : BootstrapperBase
    {
        private MainWindowViewModelBase viewModel;
        /// <summary>
        /// Set only for interactive display and cleared in OnDetectComplete, so the window is shown
        /// once even if detection completes more than once.
        /// </summary>
        private bool showWindow;


        protected override void Run()
        {
            IsStandalone = true;
            HasOptions = true;
            base.Run();
            Core.Current.WriteInfo("Bootstrapper application UI is Light");

            if (Command.Action != LaunchAction.Help)
            {
                // Captured on the thread that later calls Dispatcher.Run, so BeginInvoke calls
                // from engine callbacks run on that UI loop.
                MainDispatcher = Dispatcher.CurrentDispatcher;
                if (Command.Display == Display.None || Command.Display == Display.Embedded)
                {
                    Engine.Detect();
                    Engine.Log(LogLevel.Verbose, "Silent mode is on");
                }
                else
                {
                    showWindow = true;
                    // The view model's constructor attaches its DetectComplete handler, so it must
                    // exist before Detect is called.
                    viewModel = CreateDataContext();
                    viewModel.Initialize();
                    Engine.Detect();
                    Engine.Log(LogLevel.Verbose, "Creating UI");
                }

                Core.Current.BuildOptionsList();
                // Blocks until InvokeShutdown is called, either by the window's Closed handler or
                // by going next on the finish page.
                Dispatcher.Run();
            }

            QuitEngine();
        }


        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            base.OnDetectComplete(args);
            if (showWindow)
            {
                showWindow = false;
                MainDispatcher.BeginInvoke(new Action(ShowWindow));
            }
        }


        protected virtual MainWindowViewModelBase CreateDataContext()
        {
            return new MainWindowViewModel(this);
        }


        protected virtual Window CreateWindow()
        {
            return new MainWindow();
        }


        private void ShowWindow()
        {
            try
            {
                Window window = CreateWindow();
                window.Closed += OnMainWindowClosed;
                window.DataContext = viewModel;
                window.Title = viewModel.ProductName;

                // EnsureHandle creates the native handle before Show, so the core gets a window
                // handle even before the window is visible.
                core.Hwnd = new WindowInteropHelper(window).EnsureHandle();

                window.Show();
                Engine.CloseSplashScreen();
            }
            catch (Exception ex)
            {
                core.WriteError("Unable to show the window. " + ex);
                throw;
            }
        }


        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            MainDispatcher.InvokeShutdown();
        }
    }
}
