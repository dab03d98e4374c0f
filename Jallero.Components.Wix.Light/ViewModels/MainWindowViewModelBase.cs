/*
 * Coordinates the installer wizard. It owns the five page view models, a stack of visited pages
 * whose top is the current page, and the next and back commands that move through that stack.
 * Pages are created in the constructor, but navigation finds only those registered through
 * AddPage, keyed by runtime type. Detect completion is queued onto the UI dispatcher to choose the
 * starting page, some core property changes jump straight to the finish page, and DoAction maps
 * the installation mode to a core operation. Window size comes from engine variables when a stored
 * condition allows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Jallero.Components.Wix.Core;
using Jallero.Components.Wix.Light.Helpers;

namespace Jallero.Components.Wix.Light.ViewModels
{
    using Core = Jallero.Components.Wix.Core.Core;

    public abstract class MainWindowViewModelBase : NotifyPropertyChanged
    {
        /// <summary>
        /// Used when the size condition is false or a size variable is missing.
        /// </summary>
        private const long DefaultWidth = 620;
        private const long DefaultHeight = 400;
        private const string SetWindowConditionVarName = "setwindowcondition";
        private const string WidthVarName = "width";
        private const string HeightVarName = "height";

        internal readonly BootstrapperBase Bootstrapper;
        /// <summary>
        /// Keyed by each page's runtime type; Dictionary.Add throws on a duplicate key, so only one
        /// page of each type can be registered.
        /// </summary>
        private readonly Dictionary<Type, ViewModelBase> allPages = new Dictionary<Type, ViewModelBase>();
        protected readonly WelcomeViewModel WelcomeViewModel;
        protected readonly LicenseViewModel LicenseViewModel;
        protected readonly OptionsViewModel OptionsViewModel;
        protected readonly ProgressViewModel ProgressViewModel;
        protected readonly FinishViewModel FinishViewModel;

        private InstallationMode installationMode;

        private readonly DelegateCommand backCommand;
        private readonly DelegateCommand nextCommand;

        /// <summary>
        /// Going next pushes and going back pops, so back always returns to the page that was
        /// visited before.
        /// </summary>
        private readonly Stack<ViewModelBase> navigation;
        private const string CurrentPagePropertyName = "CurrentPage";


        protected MainWindowViewModelBase(BootstrapperBase bootstrapper)
        {
            Bootstrapper = bootstrapper;
            navigation = new Stack<ViewModelBase>();
            // Each command's availability is re-queried only when UpdateCommandState raises
            // CanExecuteChanged.
            nextCommand = new DelegateCommand(GoNextImpl, CanGoNext);
            backCommand = new DelegateCommand(GoBackImpl, CanGoBack);

            WelcomeViewModel = new WelcomeViewModel(this);
            LicenseViewModel = new LicenseViewModel(this);
            OptionsViewModel = new OptionsViewModel(this);
            ProgressViewModel = new ProgressViewModel(this);
            FinishViewModel = new FinishViewModel(this);

            Core.Current.Subscribe(ProgressViewModel);

            // Attached in the constructor, before the bootstrapper calls Engine.Detect, so the
            // start page is chosen when detection finishes.
            Bootstrapper.DetectComplete += DetectComplete;
            Bootstrapper.Error += ExecuteError;

            Core.Current.PropertyChanged += CorePropertyChangedProcess;

            // Runs during construction, so Width and Height are already set when the window binds
            // to this view model.
            InitializeProperties(Bootstrapper.Engine);
        }

        public ViewModelBase CurrentPage
        {
            get
            {
                // Null until the first page is pushed; OnDetectCompleted relies on this to tell
                // whether navigation has started.
                return navigation.Any() ? navigation.Peek() : null;
            }

            private set
            {
                if (value == null)
                {
                    throw new InvalidOperationException("Current page cannot be null");
                }

                // Assignment pushes rather than replaces, so assigning a page that is already
                // current adds a second stack entry.
                navigation.Push(value);
                OnPropertyChanged(CurrentPagePropertyName);
                UpdateCommandState();
            }
        }


        public InstallationMode InstallationMode
        {
            get { return installationMode; }
            set
            {
                if (installationMode != value)
                {
                    installationMode = value;
                    OnPropertyChanged("InstallationMode");
                }
            }
        }


        public string ProductName
        {
            get { return Core.Current.InstallData.Title; }
        }


        public ICommand GoNext
        {
            get { return nextCommand; }
        }


        public ICommand GoBack
        {
            get { return backCommand; }
        }


        public double Width
        {
            get; set;
        }


        public double Height
        {
            get; set;
        }


        public void DoAction()
        {
            Core.Current.WriteInfo("Doing the following: " + InstallationMode);

            switch (InstallationMode)
            {
                case InstallationMode.Install:
                // Customize uses the same core install call as Install.
                case InstallationMode.Customize:
                    Core.Current.Install();
                    break;
                case InstallationMode.Uninstall:
                    Core.Current.Uninstall();
                    break;
                case InstallationMode.Repair:
                    Core.Current.Repair();
                    break;
                case InstallationMode.Upgrade:
                    Core.Current.Upgrade();
                    break;
                // Cancel and any other mode are logged and then rejected with an exception.
                default:
                    Core.Current.WriteError("Invalid installation mode: " + InstallationMode);
                    throw new ArgumentOutOfRangeException();
            }
        }


        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // The page change is queued onto the bootstrapper's main dispatcher instead of running
            // on the event's calling thread.
            Bootstrapper.MainDispatcher.BeginInvoke(new Action(OnDetectCompleted));
        }


        protected void AddPage(ViewModelBase page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page", "The page parameter must not be null");
            }

            allPages.Add(page.GetType(), page);
        }


        private void CorePropertyChangedProcess(object o, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "OptionsList":
                    OptionsViewModel.BuildList();
                    break;
                case "ConflictedVersionDetected":
                case "NoMsiPackages":
                    // Jumps to the finish page without calling its OnActivated, then appends the
                    // core's result message to its error text.
                    CurrentPage = FinishViewModel;
                    FinishViewModel.ErrorMessage = Core.Current.InstallData.ResultMessage;
                    break;
                case "CancelInstall":
                    // The mode is set first, so its change notification can rebuild the finish
                    // strings before the page is shown.
                    InstallationMode = InstallationMode.Cancel;
                    FinishViewModel.LinkUri = Core.Current.InstallData.LinkMessage;
                    CurrentPage = FinishViewModel;
                    break;
                case "PackageRequiresRestart":
                    // The dialog defaults to No; declining turns off the restart and records the
                    // requirement as a finish-page error instead.
                    if (MessageBox.Show(
                        string.Format(SR.RestartRequiredFormat, Core.Current.PackageRequiresRestart),
                        SR.PackageRequiresRestartTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation,
                        MessageBoxResult.No, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Yes)
                    {
                        Core.Current.PerformRestart = true;
                    }
                    else
                    {
                        Core.Current.PerformRestart = false;
                        FinishViewModel.ErrorMessage = string.Format(
                            SR.RestartRequiredFinishPageFormat, Core.Current.PackageRequiresRestart);
                    }
                    break;
            }
        }

        private void OnDetectCompleted()
        {
            Core.Current.WriteInfo(string.Format("Installation mode on Detect stage is: {0}", InstallationMode));
            // If the core already marks the installation finished after detection, the finish page
            // is shown at once with an exception built from the core's result message, and no
            // start page is chosen.
            if (Core.Current.InstallData.IsFinished)
            {
                Core.Current.WriteError("No platform packages. Stopping installer");
                Core.Current.InstallData.Exception = new Win32Exception(-37,
                    Core.Current.InstallData.ResultMessage);
                CurrentPage = FinishViewModel;
                // Called explicitly because assigning CurrentPage does not activate the page; it
                // reads the exception just stored in the core.
                FinishViewModel.OnActivated(true);
                return;
            }

            // Only the first detection chooses the start page; later detections keep the current
            // page and only refresh the welcome page's information.
            if (CurrentPage == null)
            {
                // An uninstall launch preselects uninstall mode before the welcome page appears.
                if (Bootstrapper.Command.Action == LaunchAction.Uninstall)
                {
                    InstallationMode = InstallationMode.Uninstall;
                }

                CurrentPage = WelcomeViewModel;
            }

            WelcomeViewModel.UpdatePageInfo();
        }


        private void ExecuteError(object sender, ErrorEventArgs e)
        {
            MessageBox.Show(e.ErrorMessage, SR.ErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No,
                MessageBoxOptions.DefaultDesktopOnly);
        }
        internal void GoNextImpl()
        {
            var page = GetCurrentPage();
            ReallyGoNext(page);
        }

        internal void ReallyGoNext(ViewModelBase current)
        {
            if (current == null)
            {
                current = GetCurrentPage();
            }

            // A false return from OnDeactivating keeps the user on the current page.
            if (!current.OnDeactivating(true))
            {
                return;
            }

            // Next on the finish page ends the UI by stopping the dispatcher loop, which returns
            // control to Run so it can quit the engine.
            if (current.Id == typeof(FinishViewModel))
            {
                Bootstrapper.MainDispatcher.InvokeShutdown();
                return;
            }

            // The Dictionary indexer throws KeyNotFoundException for a NextPage type that was not
            // registered through AddPage.
            var nextPage = allPages[current.NextPage];
            if (nextPage == null)
            {
                throw new InvalidOperationException(string.Format("Unable to find next page: {0}", current.NextPage));
            }

            CurrentPage = nextPage;
            // The page is activated after it is pushed, with isNext true to signal forward
            // navigation.
            nextPage.OnActivated(true);
        }


        private ViewModelBase GetCurrentPage()
        {
            var current = CurrentPage;
            if (current == null)
            {
                throw new InvalidOperationException("Unable to identify current page");
            }

            return current;
        }


        public void UpdateCommandState()
        {
            nextCommand.RaiseCanExecuteChanged();
            backCommand.RaiseCanExecuteChanged();
        }


        private bool CanGoNext()
        {
            var currentPage = CurrentPage;
            return currentPage != null && currentPage.CanGoNext();
        }


        private void GoBackImpl()
        {
            // At least two entries are needed, because popping the only page would leave no
            // current page.
            if (navigation.Count <= 1)
            {
                throw new InvalidOperationException("Unable to go back because there is no pages");
            }

            if (CurrentPage.OnDeactivating(false))
            {
                navigation.Pop();
                OnPropertyChanged(CurrentPagePropertyName);
                // After the pop, CurrentPage is the previous page, which is reactivated with
                // isNext false.
                CurrentPage.OnActivated(false);
                UpdateCommandState();
            }
        }


        private bool CanGoBack()
        {
            // Mirrors GoBackImpl's checks, so the back button is disabled instead of throwing when
            // pressed.
            return navigation.Count > 1 && CurrentPage != null && CurrentPage.CanGoBack();
        }


        /// <summary>
        /// Subclasses register their pages here through AddPage; a page that is not registered
        /// cannot be reached by going next.
        /// </summary>
        protected internal abstract void Initialize();


        private void InitializeProperties(Engine engine)
        {
            // When the stored condition holds, each missing numeric variable falls back on its
            // own, to 620 for width or 400 for height.
            if (engine.EvaluateStoredCondition(SetWindowConditionVarName))
            {
                Width = engine.NumericVariables.GetValueOrDefault(WidthVarName, DefaultWidth);
                Height = engine.NumericVariables.GetValueOrDefault(HeightVarName, DefaultHeight);
            }
            else
            {
                Width = DefaultWidth;
                Height = DefaultHeight;
            }
        }


    }
}
