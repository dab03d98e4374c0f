/*
 * Backs the license page. It blocks going forward until the license is accepted, disallows going
 * back, and offers a command that opens the privacy policy address with the default shell handler.
 * The next page is the options page when the bootstrapper has options, and otherwise the progress
 * page, in which case the next button reads as Install.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Jallero.Components.Wix.Core;
using SR = Jallero.Components.Wix.Core.SR;

namespace Jallero.Components.Wix.Light.ViewModels
{
    using Core = Jallero.Components.Wix.Core.Core;

    public class LicenseViewModel : ViewModelBase
    {
        private bool isAccepted;


        public LicenseViewModel(MainWindowViewModelBase mainViewModel) : base(mainViewModel)
        {
            Title = SR.LicenseAgreementText;
            Subtitle = string.Format(SR.InstallLicenseTermsText, MainViewModel.ProductName);
            NextPage = MainViewModel.Bootstrapper.HasOptions ? typeof(OptionsViewModel) : typeof(ProgressViewModel);
            OpenPrivacyPolicy = new DelegateCommand(OpenBrowser);
        }


        public override string NextTitle
        {
            get { return NextPage == typeof(ProgressViewModel) ? SR.InstallText : SR.NextText; }
        }


        protected internal override bool CanGoBack()
        {
            return false;
        }


        protected internal override bool CanGoNext()
        {
            return IsAccepted;
        }


        public bool IsAccepted
        {
            get { return isAccepted; }
            set
            {
                // Skipping unchanged values avoids redundant notifications and command
                // re-evaluation.
                if (isAccepted == value)
                {
                    return;
                }

                isAccepted = value;
                OnPropertyChanged("IsAccepted");
                // Re-queries the main window's back and next commands, so the next button becomes
                // enabled as soon as acceptance is ticked.
                MainViewModel.UpdateCommandState();
            }
        }


        public ICommand OpenPrivacyPolicy { get; private set; }


        private void OpenBrowser()
        {
            try
            {
                // The returned Process is disposed immediately because only the launch matters; a
                // failure is logged as info rather than shown to the user.
                using (Process.Start(new ProcessStartInfo(SR.PrivacyPolicyUri)))
                {
                }
            }
            catch (Exception ex)
            {
                Core.Current.WriteInfo("Unable to open process uri: {0}. {1}", SR.PrivacyPolicyUri, ex);
            }
        }
    }
}
