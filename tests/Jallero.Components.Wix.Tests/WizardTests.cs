/*
 * Drives the Light wizard's page view models without showing any window, each over a bootstrapper
 * that LibraryTests.Started has run with /help. A small MainWindowViewModel subclass calls
 * Initialize and exposes each page view model to the tests. Tests that need detection results run
 * Engine.Detect and wait for DetectComplete. The progress test runs a WPF Dispatcher on a thread
 * of its own so that work sent to MainDispatcher can run, then shuts that dispatcher down.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Burn;
using Jallero.Components.Wix.Core;
using Jallero.Components.Wix.Light;
using Jallero.Components.Wix.Light.Helpers;
using Jallero.Components.Wix.Light.ViewModels;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Jallero.Components.Wix.Tests
{
    using Core = Jallero.Components.Wix.Core.Core;
    using SR = Jallero.Components.Wix.Core.SR;

    /// <summary>
    /// The wizard's view models over a bootstrapper the Burn stand-in started. Mono cannot show WPF
    /// windows, so the main window view model is built here as the window's data context.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// The window's view model, built over the bootstrapper application that BurnEngine
        /// started, with its page view models made reachable from tests.
        /// </summary>
        private class Wizard : MainWindowViewModel
        {
            public Wizard(BurnEngine burn) : base((BootstrapperBase)burn.Application)
            {
                // The tests rely on Initialize having run in the constructor before any page
                // property is read.
                Initialize();
            }

            public WelcomeViewModel Welcome => WelcomeViewModel;
            public LicenseViewModel License => LicenseViewModel;
            public OptionsViewModel Options => OptionsViewModel;
            public ProgressViewModel Progress => ProgressViewModel;
            public FinishViewModel Finish => FinishViewModel;
        }

        [Theory]
        [InlineData("-package Core -related 0.9.0.0", InstallationMode.Install, InstallationMode.Upgrade, typeof(LicenseViewModel))]
        [InlineData("-package Core", InstallationMode.Install, InstallationMode.Install, typeof(LicenseViewModel))]
        [InlineData("-package Core=present", InstallationMode.Install, InstallationMode.Repair, typeof(ProgressViewModel))]
        [InlineData("-package Core=present", InstallationMode.Uninstall, InstallationMode.Uninstall, typeof(ProgressViewModel))]
        public void WelcomePageChoosesTheModeFromDetection(string args, InstallationMode start, InstallationMode mode, Type next)
        {
            // Each case gives a start mode that the welcome page may replace from detection: an
            // older related bundle gives Upgrade, nothing installed keeps Install, and an
            // installed package turns Install into Repair and keeps Uninstall. The next page is
            // the licence for installs and the progress page otherwise.
            var burn = LibraryTests.Started(args.Split(' '));
            var application = (BootstrapperBase)burn.Application;
            // Started stops before detection, so Detect is run here, and the test waits up to ten
            // seconds for DetectComplete before reading the results.
            var detected = new ManualResetEventSlim();
            application.DetectComplete += (s, e) => detected.Set();
            application.Engine.Detect();
            Assert.True(detected.Wait(10000));
            // The start mode is set before UpdatePageInfo, which reads it and may replace it.
            var wizard = new Wizard(burn) { InstallationMode = start };

            wizard.Welcome.UpdatePageInfo();

            Assert.Equal(mode, wizard.InstallationMode);
            Assert.Equal(next, wizard.Welcome.NextPage);
            Assert.True(wizard.Welcome.CanGoNext());
            Assert.Contains("Example Bundle", wizard.Welcome.Subtitle);
        }

        [Fact]
        public void LicencePageBlocksNextUntilAccepted()
        {
            // A new licence page starts unaccepted, so Next is blocked until IsAccepted is set.
            var licence = new Wizard(LibraryTests.Started()).License;
            Assert.False(licence.CanGoNext());
            licence.IsAccepted = true;
            Assert.True(licence.CanGoNext());
            Assert.Equal(typeof(OptionsViewModel), licence.NextPage);
        }

        [Fact]
        public void OptionsPageWritesTheOptionsBackToTheirVariables()
        {
            var burn = LibraryTests.Started("createshortcut=1", "createvariable=0");
            // BuildOptionsList fills Core.Current's list from the declared option variables before
            // the page builds its own list with BuildList.
            Core.Current.BuildOptionsList();
            var options = new Wizard(burn).Options;
            options.BuildList();
            // Both options are flipped from their starting values, so leaving the page must write
            // 0 and 1 back to their variables.
            options.Options[0].IsChecked = false;
            options.Options[1].IsChecked = true;

            Assert.True(options.OnDeactivating(true));

            var variables = ((BootstrapperBase)burn.Application).Engine.NumericVariables;
            Assert.Equal(0, variables["createshortcut"]);
            Assert.Equal(1, variables["createvariable"]);
        }

        [Fact]
        public void ProgressPageRunsTheActionAndGoesOnToTheFinishPage()
        {
            var burn = LibraryTests.Started("-package", "Core");
            var wizard = new Wizard(burn);
            var finished = new ManualResetEventSlim();
            // The handler runs on every property change and checks CurrentPage, so the event is
            // set once the wizard reaches the finish page, whichever thread raises the change.
            wizard.PropertyChanged += (s, e) => { if (wizard.CurrentPage == wizard.Finish) finished.Set(); };
            var ready = new ManualResetEventSlim();
            // MainDispatcher must belong to a thread running a dispatcher loop; ready makes the
            // test wait until it is assigned before starting the action.
            var dispatcherThread = new Thread(() =>
            {
                wizard.Bootstrapper.MainDispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            });
            dispatcherThread.Start();
            ready.Wait();

            wizard.Progress.OnActivated(true);

            Assert.True(finished.Wait(10000));
            // Shutdown is posted to the dispatcher's own thread, and Join waits for its loop to
            // end so the thread does not outlive the test.
            wizard.Bootstrapper.MainDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(wizard.Bootstrapper.MainDispatcher.InvokeShutdown));
            dispatcherThread.Join();
            // After finishing, the package is Present and the bar shows a full, determinate 100.
            Assert.Equal(PackageState.Present, burn.Packages[0].State);
            Assert.Equal(100, wizard.Progress.Value);
            Assert.False(wizard.Progress.IsIndeterminate);
        }

        [Fact]
        public void FinishPageTextFollowsTheModeAndShowsAnInstallError()
        {
            var wizard = new Wizard(LibraryTests.Started());
            wizard.InstallationMode = InstallationMode.Uninstall;
            // The finish title follows InstallationMode without the page being activated.
            Assert.Equal(SR.UninstallCompleteText, wizard.Finish.Title);
            wizard.InstallationMode = InstallationMode.Cancel;
            Assert.Equal(SR.InstallHasBeenCanceled, wizard.Finish.Title);

            // A stored exception switches the title to the error text on activation and shows the
            // exception's message.
            Core.Current.InstallData.Exception = new Win32Exception(-37, "No packages");
            wizard.Finish.OnActivated(true);

            Assert.Equal(SR.InstallCompleteWithErrorsText, wizard.Finish.Title);
            Assert.True(wizard.Finish.IsErrorVisible);
            Assert.Contains("No packages", wizard.Finish.ErrorMessage);
        }

        [Fact]
        public void WindowSizeAndBannerComeFromTheirVariablesOnlyWhenTheirConditionsHold()
        {
            // Without setwindowcondition the width variable is ignored and the default 620 stands;
            // without showadscondition no banner is shown.
            var plain = new Wizard(LibraryTests.Started("width=800"));
            Assert.Equal(620, plain.Width);
            Assert.False(plain.Progress.Advertise.ShowAds);
            Assert.Null(plain.Progress.Advertise.Banner);

            // setwindowcondition names big, which is 1, so width 800 applies; the expected height
            // is 400 even though no height variable is passed.
            var sized = new Wizard(LibraryTests.Started("setwindowcondition=big", "big=1", "width=800", "showadscondition=ads", "ads=1"));
            Assert.Equal(800, sized.Width);
            Assert.Equal(400, sized.Height);
            Assert.True(sized.Progress.Advertise.ShowAds);
            // The banner path is banner.png resolved against Core.Current.CurrentLocation.
            Assert.Equal(Path.Combine(Core.Current.CurrentLocation, "banner.png"), sized.Progress.Advertise.Banner);
        }
    }
}
