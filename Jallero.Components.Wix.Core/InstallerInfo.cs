/*
 * Holds the installer's observable state for a UI: status text, progress and flags set during
 * detection and execution. Setters of the backed properties pass their own name to the base
 * class's change notification, plus the names of derived properties that read them, so bound views
 * refresh CanInstall and CanUninstall whenever an input changes. IsFinished overrides the rest:
 * once it is true, CanInstall, CanUninstall and IsUpgradable all read false. The auto-implemented
 * properties and Exception raise no notification, so views see their values only when they read
 * them again.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;


namespace Jallero.Components.Wix.Core
{
    public class InstallerInfo : NotifyPropertyChanged
    {
        private string title = string.Empty;
        private string message = string.Empty;
        private string resultMessage = string.Empty;
        private string link = string.Empty;
        private double progress = 0.0;
        /// <summary>
        /// Progress starts indeterminate until a caller sets it otherwise.
        /// </summary>
        private bool isIndeterminateProgress = true;
        private bool isInstalledDetect = false;
        private bool isInstalled = false;
        private bool hasInstalledMSIPackages = false;
        private bool isBusy = false;
        private System.Exception exception;
        private bool isFinished = false;
        private bool isUpgradable = false;
        private bool isRelatedBundle = false;

        public InstallerInfo()
        {
            this.IsRelatedBundleNew = false;
        }

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The setter is internal, so outside this assembly the detected version can be read but
        /// not assigned.
        /// </summary>
        public Version InstalledVersion
        {
            get;
            internal set;
        }

        /// <summary>
        /// Derived and never stored, so it raises no event of its own. The IsInstalled, IsUpgradable
        /// and IsFinished setters raise CanInstall for it.
        /// </summary>
        public bool CanInstall
        {
            get { return !IsFinished && !IsInstalled && !IsUpgradable; }
        }

        /// <summary>
        /// Example: HasInstalledMSIPackages true, IsUpgradable false and IsFinished false give
        /// true, and setting IsUpgradable to true makes it false. IsInstalled does not enter the
        /// result, though its setter announces this property.
        /// </summary>
        public bool CanUninstall
        {
            get { return HasInstalledMSIPackages && !IsUpgradable && !IsFinished; }
        }

        public bool IsUpgradable
        {
            // The stored flag is masked by IsFinished, so after finishing this reads false even if
            // the field is still true; the IsFinished setter announces IsUpgradable for that
            // reason.
            get { return !IsFinished && this.isUpgradable; }
            set
            {
                this.isUpgradable = value;
                // CanInstall and CanUninstall both read IsUpgradable, so they are announced with
                // it.
                this.OnPropertiesChanged("IsUpgradable", "CanInstall", "CanUninstall");
            }
        }

        public bool IsInstalledDetect
        {
            get { return this.isInstalledDetect; }
            internal set
            {
                this.isInstalledDetect = value;
                OnPropertyChanged("IsInstalledDetect");
            }
        }

        public bool IsInstalled
        {
            get { return this.isInstalled; }
            set
            {
                // Setters here store and announce without comparing old and new values, so
                // assigning an unchanged value still raises every listed name.
                this.isInstalled = value;
                this.OnPropertiesChanged("IsInstalled", "CanInstall", "CanUninstall", "IsVisibleUninstall");
            }
        }

        public bool HasInstalledMSIPackages
        {
            get { return hasInstalledMSIPackages; }
            set
            {
                this.hasInstalledMSIPackages = value;
                this.OnPropertiesChanged("HasInstalledMSIPackages", "CanUninstall");
            }
        }

        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.isBusy = value;
                this.OnPropertiesChanged("IsBusy");
            }
        }

        public bool IsFinished
        {
            get { return this.isFinished; }
            set
            {
                this.isFinished = value;
                // Finishing changes the result of every getter that reads IsFinished, hence the
                // longest list of names.
                this.OnPropertiesChanged("IsFinished", "CanInstall", "CanUninstall", "IsUpgradable", "IsDowngradable", "IsVisibleUninstall");
            }
        }

        public bool IsRelatedBundle
        {
            get { return this.isRelatedBundle; }
            set
            {
                this.isRelatedBundle = value;
                this.OnPropertiesChanged("IsRelatedBundle", "IsVisibleUninstall");
            }
        }

        /// <summary>
        /// From here on, the auto-implemented flags hold plain values and raise no change events.
        /// </summary>
        public bool IsUimMsiDetected
        {
            get;
            set;
        }

        public bool IsRelatedBundleNew
        {
            get;
            set;
        }

        public bool IsDiffLocaleOrConfiguration
        {
            get;
            set;
        }

        public bool IsSameVersionBundle
        {
            get;
            set;
        }

        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                OnPropertyChanged("Message");
            }
        }

        public string ResultMessage
        {
            get { return this.resultMessage; }
            set
            {
                this.resultMessage = value;
                OnPropertyChanged("ResultMessage");
            }
        }

        public string LinkMessage
        {
            get { return this.link; }
            set
            {
                this.link = value;
                OnPropertyChanged("LinkMessage");

            }
        }

        /// <summary>
        /// Stored as given, with no range check; IsProgressIndeterminate is separate and is not
        /// changed here.
        /// </summary>
        public double Progress
        {
            get { return this.progress; }
            set
            {
                this.progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public bool IsProgressIndeterminate
        {
            get { return this.isIndeterminateProgress; }
            set
            {
                this.isIndeterminateProgress = value;
                this.OnPropertyChanged("IsProgressIndeterminate");
            }
        }

        public ErrorEventArgs ErrorArgs
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike most backed properties, this one stores the value without raising a change event.
        /// </summary>
        public System.Exception Exception
        {
            get { return this.exception; }
            set { this.exception = value; }
        }

        public bool IsRelatedLaunch
        {
            get;
            set;
        }

        public bool ShouldRemoveRelatedBundle
        {
            get;
            set;
        }

        public bool WasInstallerAddedToFirewallExceptions
        {
            get;
            set;
        }

        public bool IsDebug
        {
            get;
            set;
        }
    }
}
