/*
 * Drives the last wizard page. It picks a title and subtitle for the current installation mode and
 * shows error text when the core reports an install exception or when messages are pushed into
 * ErrorMessage. It also offers an optional link. The strings are rebuilt when the main view model
 * reports an InstallationMode change, and OnActivated replaces the title with the error title when
 * an exception is present. Leaving the page is blocked: back is disabled and NextPage throws,
 * because the main view model stops the dispatcher instead of navigating onward.
 */
using System;
using System.ComponentModel;
using Jallero.Components.Wix.Core;
using Jallero.Components.Wix.Light.Helpers;
using SR = Jallero.Components.Wix.Core.SR;

namespace Jallero.Components.Wix.Light.ViewModels
{
    using Core = Jallero.Components.Wix.Core.Core;

    public class FinishViewModel : ViewModelBase
    {
        private Exception installException;
        private string errorMessage;
        private string linkText;
        /// <summary>
        /// Longer link URIs are cut to their first 70 characters plus "...", so a 100-character URI
        /// displays as 73 characters.
        /// </summary>
        private const int MaxLinkTextLength = 70;


        public FinishViewModel(MainWindowViewModelBase mainViewModel) : base(mainViewModel)
        {
            BuildStrings();
        }


        public override Type NextPage
        {
            get { throw new NotSupportedException("Unable to go next after finish page"); }
            set { throw new NotSupportedException("There must be no pages after finish page"); }
        }


        protected internal override bool CanGoBack()
        {
            return false;
        }


        protected internal override void OnActivated(bool isNext)
        {
            installException = Core.Current.InstallException;
            // With no exception, the mode-based strings from BuildStrings stay in place.
            if (installException == null)
            {
                return;
            }

            Title = SR.InstallCompleteWithErrorsText;
            Subtitle = string.Empty;
            // Both error properties are computed from fields, so their change notifications must
            // be raised explicitly.
            OnPropertyChanged("IsErrorVisible");
            OnPropertyChanged("ErrorMessage");
        }

        public string ErrorMessage
        {
            get
            {
                if (IsErrorVisible)
                {
                    // A pushed message takes priority; the formatted exception text is used only
                    // when no message has been set.
                    return string.IsNullOrEmpty(errorMessage)
                        ? string.Format(SR.UnableToConfigureFormat, Environment.NewLine, installException.Message)
                        : errorMessage;
                }

                return string.Empty;
            }
            set
            {
                // Setting appends rather than replaces: assigning "A" and then "B" yields "A", a
                // newline, then "B".
                errorMessage += string.IsNullOrEmpty(errorMessage)
                    ? value
                    : Environment.NewLine + value;
            }
        }


        protected override bool OnWeakPropertyChangedEvent(object sender, PropertyChangedEventArgs args)
        {
            bool result = base.OnWeakPropertyChangedEvent(sender, args);
            if (sender == MainViewModel && args.PropertyName == "InstallationMode")
            {
                // A mode change rebuilds the title and subtitle so the page matches the action
                // that was actually run.
                BuildStrings();
                return true;
            }

            return result;
        }


        public bool IsErrorVisible
        {
            // errorMessage starts as null, so a single assignment through ErrorMessage, even of an
            // empty string, makes the error visible.
            get { return (installException != null || errorMessage != null); }
        }


        public override string NextTitle
        {
            get { return SR.FinishText; }
        }


        private void BuildStrings()
        {
            switch (MainViewModel.InstallationMode)
            {
                case InstallationMode.Install:
                    Title = SR.InstallCompleteText;
                    Subtitle = string.Format(SR.InstallThankyouText, MainViewModel.ProductName);
                    break;
                case InstallationMode.Upgrade:
                    Title = SR.UpgradeCompleteText;
                    Subtitle = string.Format(SR.UninstallThankyouText, MainViewModel.ProductName);
                    break;
                case InstallationMode.Uninstall:
                    Title = SR.UninstallCompleteText;
                    Subtitle = string.Format(SR.UninstallThankyouText, MainViewModel.ProductName);
                    break;
                case InstallationMode.Cancel:
                    Title = SR.InstallHasBeenCanceled;
                    Subtitle = string.Empty;
                    break;
                // Modes without their own case, such as Repair or Customize, keep whatever
                // Subtitle was set before.
                default:
                    Title = SR.InstallationStateUnknownText;
                    break;
            }
        }

        public bool IsLinkVisible
        {
            get
            {
                return !string.IsNullOrWhiteSpace(LinkUri);
            }
        }


        public string LinkUri { get; set; }


        public string LinkText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(linkText))
                {
                    return linkText;
                }

                // The computed text is cached in linkText, so once it is non-blank, later LinkUri
                // changes no longer affect LinkText.
                linkText = LinkUri;
                if (LinkUri != null && LinkUri.Length > MaxLinkTextLength)
                {
                    linkText = LinkUri.Substring(0, MaxLinkTextLength);
                    linkText += "...";
                }

                return linkText;
            }
            set { linkText = value; }
        }
    }
}
