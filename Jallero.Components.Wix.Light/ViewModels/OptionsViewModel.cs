/*
 * Options page of the wizard. BuildList copies Core.Current.OptionsList for the check boxes. Going
 * forward writes each option's state to the numeric variable of the same name as 1 or 0. Going
 * back writes nothing, and the page never refuses to leave.
 */
using System.Collections.Generic;
using System.Linq;
using Jallero.Components.Wix.Core;
using SR = Jallero.Components.Wix.Core.SR;

namespace Jallero.Components.Wix.Light.ViewModels
{
    using Core = Jallero.Components.Wix.Core.Core;

    /// <summary>
    /// Options page: the options the bundle declares, written back to their numeric variables when
    /// going on.
    /// </summary>
    public class OptionsViewModel : ViewModelBase
    {
        public OptionsViewModel(MainWindowViewModelBase mainViewModel) : base(mainViewModel)
        {
            Title = SR.OptionsText;
            NextPage = typeof(ProgressViewModel);
            Options = new List<InstallOption>();
        }

        public List<InstallOption> Options { get; private set; }

        public void BuildList()
        {
            // Because this is a copy, a later BuildOptionsList call does not reach the page until
            // BuildList runs again.
            Options = Core.Current.OptionsList.ToList();
            OnPropertyChanged("Options");
        }

        protected internal override bool OnDeactivating(bool isNext)
        {
            if (isNext)
            {
                foreach (var option in Options)
                {
                    MainViewModel.Bootstrapper.Engine.NumericVariables[option.Name] = option.IsChecked ? 1 : 0;
                }
            }

            return true;
        }
    }
}
