/*
 * Concrete main view model for this UI: Initialize registers the welcome, license, options,
 * progress and finish pages, so navigation can find each one by its type.
 */
using Jallero.Components.Wix.Core;
using Jallero.Components.Wix.Light.ViewModels;

namespace Jallero.Components.Wix.Light
{
    public class MainWindowViewModel : MainWindowViewModelBase
    {
        public MainWindowViewModel(BootstrapperBase bootstrapper) : base(bootstrapper) { }


        protected internal override void Initialize()
        {
            AddPage(WelcomeViewModel);
            AddPage(LicenseViewModel);
            AddPage(OptionsViewModel);
            AddPage(ProgressViewModel);
            AddPage(FinishViewModel);
        }
    }
}
