/*
 * Welcome page of the wizard. Next stays disabled until detection has finished. After each
 * detection, UpdatePageInfo picks the installation mode and the matching next page, writes the
 * title and description, and asks the main view model to refresh its commands.
 */
using System;
using Jallero.Components.Wix.Light.Helpers;
using SR = Jallero.Components.Wix.Core.SR;

namespace Jallero.Components.Wix.Light.ViewModels
{
    using Core = Jallero.Components.Wix.Core.Core;

    /// <summary>
    /// First page: chooses what the wizard does from what detection found.
    /// </summary>
    public class WelcomeViewModel : ViewModelBase
    {
        public WelcomeViewModel(MainWindowViewModelBase mainViewModel) : base(mainViewModel)
        {
        }

        protected internal override bool CanGoNext()
        {
            // Waits for OnDetectComplete, which sets IsInstalledDetect.
            return Core.Current.InstallData.IsInstalledDetect;
        }

        /// <summary>
        /// Called after each detection. An uninstall keeps its mode; otherwise an older installed
        /// bundle means upgrade, nothing installed means install, and the rest is a repair.
        /// </summary>
        public void UpdatePageInfo()
        {
            var data = Core.Current.InstallData;
            if (MainViewModel.InstallationMode != InstallationMode.Uninstall)
            {
                // The upgrade check comes first. An older related bundle gives Upgrade even when
                // CanInstall is also true; otherwise CanInstall chooses Install over Repair.
                MainViewModel.InstallationMode = data.IsUpgradable ? InstallationMode.Upgrade
                    : data.CanInstall ? InstallationMode.Install : InstallationMode.Repair;
            }

            string format;
            switch (MainViewModel.InstallationMode)
            {
                case InstallationMode.Install:
                    format = SR.InstallDescriptionFormat;
                    NextPage = typeof(LicenseViewModel);
                    break;
                case InstallationMode.Upgrade:
                    format = SR.UpgradeDescriptionFormat;
                    NextPage = typeof(LicenseViewModel);
                    break;
                case InstallationMode.Uninstall:
                    format = SR.UninstallDescriptionFormat;
                    NextPage = typeof(ProgressViewModel);
                    break;
                // After the assignment above the mode is Install, Upgrade, Repair or Uninstall, so
                // only Repair reaches this branch; it skips the licence page and goes straight to
                // progress.
                default:
                    format = SR.MaintenceText;
                    NextPage = typeof(ProgressViewModel);
                    break;
            }

            Title = string.Format(SR.WelcomeText, MainViewModel.ProductName);
            Subtitle = string.Format(format, MainViewModel.ProductName);
            MainViewModel.UpdateCommandState();
        }
    }
}
