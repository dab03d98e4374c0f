/*
 * Collects what Burn's detect, plan and apply events report and drives the engine for the wizard
 * screens. The constructor subscribes to the bootstrapper's events and publishes itself as
 * Current. The screens call Install, Upgrade, Uninstall or Repair, and each of these asks the
 * engine to plan. A plan status of 0 starts Apply with Hwnd, and apply ends in EndApply, which
 * records ExitCode, clears IsBusy and completes every progress observer. In a display-none or
 * embedded run, OnDetectComplete starts the action itself or stops with a failure code. EndApply
 * then ends the UI dispatcher loop, so MainDispatcher has to be set by then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Jallero.Components.Wix.Core
{
    /// <summary>
    /// Drives detect, plan and apply for the UI (Core.Current). Its PropertyChanged also carries the
    /// events the screens switch on: OptionsList, ConflictedVersionDetected, NoMsiPackages,
    /// CancelInstall and PackageRequiresRestart.
    /// </summary>
    public class Core : NotifyPropertyChanged, IProductManager, IObservable<Progress>
    {
        public static readonly char[] DefaultSplitters = { ',', ';', ' ' };
        /// <summary>
        /// EndApply compares a plan or apply status with this value to raise CancelInstall instead
        /// of recording an exception.
        /// </summary>
        private const int UserCancelStatus = unchecked((int)0x80070642);
        /// <summary>
        /// Used only when a silent run is stopped by detection; in every other case ExitCode takes
        /// the apply or plan status.
        /// </summary>
        private const int InstallFailureExitCode = 1603;
        /// <summary>
        /// Only the names the bundle actually defines as numeric variables become options, and they
        /// keep this order.
        /// </summary>
        private static readonly string[] OptionVariables = { "createshortcut", "createvariable", "launchafterinstall" };

        private readonly BootstrapperBase bootstrapper;
        /// <summary>
        /// Receivers of Progress; Subscribe appends without checking for duplicates.
        /// </summary>
        private readonly List<IObserver<Progress>> observers = new List<IObserver<Progress>>();
        /// <summary>
        /// Set by a downgrade related bundle and read in OnDetectComplete, where it stops the run
        /// ahead of any other check.
        /// </summary>
        private bool isConflict;

        public Core(BootstrapperBase bootstrapper)
        {
            this.bootstrapper = bootstrapper;
            // The bundle name is the title used in the no-packages message.
            InstallData = new InstallerInfo { Title = Engine.StringVariables.GetValueOrDefault("WixBundleName") };
            // This is the folder of the concrete bootstrapper type's assembly, which can differ
            // from this library's folder.
            CurrentLocation = Path.GetDirectoryName(bootstrapper.GetType().Assembly.Location);
            // Stays empty until BuildOptionsList runs, so a page that reads it earlier sees no
            // options.
            OptionsList = new List<InstallOption>();
            // An event raised before these handlers are attached is lost, so Core must be built
            // before detection is requested.
            bootstrapper.DetectBegin += OnDetectBegin;
            bootstrapper.DetectRelatedBundle += OnDetectRelatedBundle;
            bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            bootstrapper.DetectComplete += OnDetectComplete;
            bootstrapper.PlanComplete += OnPlanComplete;
            bootstrapper.ExecuteProgress += OnExecuteProgress;
            bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
            bootstrapper.ApplyComplete += OnApplyComplete;
            // Static and replaced by each new Core; the view models reach the running instance
            // through it.
            Current = this;
        }

        public static Core Current { get; private set; }

        public InstallerInfo InstallData { get; private set; }

        /// <summary>
        /// The same value as InstallData.Exception.
        /// </summary>
        public Exception InstallException
        {
            get { return InstallData.Exception; }
            set { InstallData.Exception = value; }
        }

        /// <summary>
        /// The folder of the bootstrapper application's assembly.
        /// </summary>
        public string CurrentLocation { get; private set; }

        /// <summary>
        /// Parent window handed to the engine's Apply.
        /// </summary>
        public IntPtr Hwnd { get; set; }

        /// <summary>
        /// Zero until a silent run is stopped or apply ends; BootstrapperBase.QuitEngine hands this
        /// value to Engine.Quit.
        /// </summary>
        public int ExitCode { get; private set; }

        /// <summary>
        /// Holds the id of the last package that reported a restart; earlier ids are overwritten.
        /// </summary>
        public string PackageRequiresRestart { get; private set; }

        /// <summary>
        /// Read only when apply completes, so it must be set before then to make the engine
        /// restart.
        /// </summary>
        public bool PerformRestart { get; set; }

        public List<InstallOption> OptionsList { get; private set; }

        private Engine Engine
        {
            get { return bootstrapper.Engine; }
        }

        private bool IsSilent
        {
            // Passive display counts as not silent, so those runs wait for the screens just like
            // full display.
            get { return bootstrapper.Command.Display == Display.None || bootstrapper.Command.Display == Display.Embedded; }
        }

        public void WriteInfo(string message, params object[] args)
        {
            Write(LogLevel.Standard, message, args);
        }

        public void WriteError(string message, params object[] args)
        {
            Write(LogLevel.Error, message, args);
        }

        public void Install()
        {
            Plan(LaunchAction.Install, SR.PleaseWaitWhileInstallingText);
        }

        /// <summary>
        /// Plans the same Install action as Install does; only the progress message differs.
        /// </summary>
        public void Upgrade()
        {
            Plan(LaunchAction.Install, SR.PleaseWaitWhileUpgradingText);
        }

        public void Uninstall()
        {
            Plan(LaunchAction.Uninstall, SR.PleaseWaitWhileUninstallingText);
        }

        public void Repair()
        {
            Plan(LaunchAction.Repair, SR.PleaseWaitWhileRepairingText);
        }

        /// <summary>
        /// Subscribing the same observer twice makes it receive each progress report twice, and
        /// each disposal removes one copy.
        /// </summary>
        public IDisposable Subscribe(IObserver<Progress> observer)
        {
            observers.Add(observer);
            return new Unsubscriber(observers, observer);
        }

        /// <summary>
        /// One option for each option variable the bundle declares, checked when it is non-zero; none
        /// when the UI has no options.
        /// </summary>
        public void BuildOptionsList()
        {
            // A fresh list is built on every call, so a page that already copied the old list
            // keeps its old entries.
            OptionsList = new List<InstallOption>();
            if (bootstrapper.HasOptions)
            {
                foreach (var name in OptionVariables.Where(Engine.NumericVariables.Contains))
                {
                    // The label comes from the resource named "options_" plus the variable, for
                    // example "options_createshortcut". Any non-zero value is checked, so a value
                    // of 2 shows as checked and is later written back as 1.
                    OptionsList.Add(new InstallOption(name, SR.ResourceManager.GetString("options_" + name, SR.Culture), Engine.NumericVariables[name] != 0));
                }
            }

            // Raised even when the list is empty, so pages can rebuild on every call.
            OnPropertyChanged("OptionsList");
        }

        private void Plan(LaunchAction action, string message)
        {
            WriteInfo("Planning {0}", action);
            // Stays true until EndApply clears it, whether the plan or the apply ends the run.
            InstallData.IsBusy = true;
            Notify(new Progress { Message = message });
            Engine.Plan(action);
        }

        /// <summary>
        /// Formats only when arguments are given, so a plain message may hold braces.
        /// </summary>
        private void Write(LogLevel level, string message, object[] args)
        {
            // WriteInfo("a {b}") logs the text unchanged, whereas WriteInfo("{0}%", 5) logs "5%".
            Engine.Log(level, args.Length == 0 ? message : string.Format(message, args));
        }

        private void Notify(Progress progress)
        {
            // Iterating a snapshot lets an observer dispose its subscription inside OnNext without
            // breaking the loop.
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(progress);
            }
        }

        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            InstallData.IsInstalled = e.Installed;
            // A bundle with no packages is marked finished, and OnDetectComplete then treats the
            // run as stopped.
            if (e.PackageCount == 0)
            {
                InstallData.ResultMessage = string.Format(SR.NoPlatformPackagesFormat, InstallData.Title);
                InstallData.IsFinished = true;
            }
        }

        private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            WriteInfo("Related bundle {0} {1}: {2}", e.ProductCode, e.Version, e.Operation);
            InstallData.InstalledVersion = e.Version;
            InstallData.IsRelatedBundle = true;
            // Only a major upgrade or a downgrade changes the flow; any other relation just
            // records the version and IsRelatedBundle.
            if (e.Operation == RelatedOperation.MajorUpgrade)
            {
                InstallData.IsUpgradable = true;
            }
            else if (e.Operation == RelatedOperation.Downgrade)
            {
                isConflict = true;
                InstallData.ResultMessage = SR.CannotBeInstalledNewerInstalledText;
            }
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Once any package is present the flag stays set for the rest of the run.
            if (e.State == PackageState.Present)
            {
                InstallData.HasInstalledMSIPackages = true;
            }
        }

        /// <summary>
        /// Silent runs go on at once with the launch action, or end with a failure where detection
        /// stopped them.
        /// </summary>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Setting this enables Next on the welcome page.
            InstallData.IsInstalledDetect = true;
            var action = bootstrapper.Command.Action;
            // Example: /uninstall with every package absent is not a conflict, so the second
            // branch stops it with NoMsiPackages, and a silent run exits with 1603.
            var stopped = InstallData.IsFinished || isConflict;
            if (isConflict)
            {
                OnPropertyChanged("ConflictedVersionDetected");
            }
            else if ((action == LaunchAction.Uninstall || action == LaunchAction.Repair) && !InstallData.HasInstalledMSIPackages)
            {
                stopped = true;
                InstallData.ResultMessage = SR.PackagesNotInstalledText;
                OnPropertyChanged("NoMsiPackages");
            }

            // In interactive runs the screens react to the property names raised above and choose
            // the next step themselves.
            if (!IsSilent)
            {
                return;
            }

            // A stopped silent run logs the reason, sets 1603 and ends the dispatcher without
            // planning anything.
            if (stopped)
            {
                WriteError(InstallData.ResultMessage);
                ExitCode = InstallFailureExitCode;
                ShutdownMainDispatcher();
                return;
            }

            switch (action)
            {
                case LaunchAction.Install:
                    // An install request becomes an upgrade when detection found an older related
                    // bundle.
                    if (InstallData.IsUpgradable)
                        Upgrade();
                    else
                        Install();
                    break;
                case LaunchAction.Uninstall:
                    Uninstall();
                    break;
                case LaunchAction.Repair:
                    Repair();
                    break;
                default:
                    // Any other launch action is planned as given, using the installing message.
                    Plan(action, SR.PleaseWaitWhileInstallingText);
                    break;
            }
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // A failed or cancelled plan goes straight to EndApply, so observers still complete
            // and ExitCode takes the plan status.
            if (e.Status == 0)
                Engine.Apply(Hwnd);
            else
                EndApply(e.Status);
        }

        private void OnExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            // Each report switches the bar to determinate and shows the engine's overall
            // percentage.
            Notify(new Progress { Value = e.OverallPercentage, Message = string.Format(SR.ProcessingFormat, e.PackageId), IsIndeterminate = false });
        }

        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            // Any restart kind other than None counts, and the last package to request one wins.
            if (e.Restart != ApplyRestart.None)
            {
                WriteInfo("Package {0} requires a restart", e.PackageId);
                PackageRequiresRestart = e.PackageId;
                OnPropertyChanged("PackageRequiresRestart");
            }
        }

        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            if (PerformRestart)
            {
                // Asking for Restart here is how a user's restart choice reaches the engine.
                e.Result = Result.Restart;
            }

            EndApply(e.Status);
        }

        private void EndApply(int status)
        {
            // A cancel raises CancelInstall but still stores its status as ExitCode below, so a
            // cancelled run does not exit with 0.
            if (status == UserCancelStatus)
            {
                OnPropertyChanged("CancelInstall");
            }
            else if (status != 0)
            {
                // The Win32Exception takes its message from the system text for the status.
                InstallException = new Win32Exception(status);
                WriteError("Apply failed with status {0}: {1}", status, InstallException.Message);
            }

            ExitCode = status;
            InstallData.IsBusy = false;
            // Completing the observers is what moves the progress page on to the finish page.
            foreach (var observer in observers.ToArray())
            {
                observer.OnCompleted();
            }

            if (IsSilent)
            {
                ShutdownMainDispatcher();
            }
        }

        /// <summary>
        /// Ends the UI's dispatcher loop from the dispatcher's own thread, so Run returns and quits.
        /// </summary>
        private void ShutdownMainDispatcher()
        {
            var dispatcher = bootstrapper.MainDispatcher;
            // BeginInvoke queues the shutdown and returns at once, so the engine's callback is not
            // blocked by the UI thread.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(dispatcher.InvokeShutdown));
        }

        private class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<Progress>> observers;
            private readonly IObserver<Progress> observer;

            public Unsubscriber(List<IObserver<Progress>> observers, IObserver<Progress> observer)
            {
                this.observers = observers;
                this.observer = observer;
            }

            public void Dispose()
            {
                // List.Remove drops only the first matching entry.
                observers.Remove(observer);
            }
        }
    }

    /// <summary>
    /// An option the bundle declares as a numeric variable, shown as a check box.
    /// </summary>
    public class InstallOption
    {
        public InstallOption(string name, string displayText, bool isChecked)
        {
            Name = name;
            DisplayText = displayText;
            IsChecked = isChecked;
        }

        public string Name { get; private set; }

        public string DisplayText { get; private set; }

        /// <summary>
        /// Settable so the check box can change it; OptionsViewModel writes the value back to the
        /// engine variable.
        /// </summary>
        public bool IsChecked { get; set; }
    }
}
