/*
 * Progress page of the wizard and an observer of Core's Progress reports. Arriving from the
 * previous page disables the title-bar close button and starts MainViewModel.DoAction. Each OnNext
 * copies the value, message and indeterminate flag into bound properties. OnCompleted re-enables
 * close and moves to the finish page. Back and Next are always disabled, so completion is the only
 * way the page is left.
 */
using System;
using System.Windows.Threading;
using Jallero.Components.Wix.Core;

namespace Jallero.Components.Wix.Light.ViewModels
{
    /// <summary>
    /// Progress page: runs the chosen action when reached and shows the Core's progress; when the
    /// Core completes it goes on to the finish page.
    /// </summary>
    public class ProgressViewModel : ViewModelBase, IObserver<Progress>
    {
        private double value;
        private string message;
        /// <summary>
        /// The bar starts indeterminate and stays that way until the first report arrives.
        /// </summary>
        private bool isIndeterminate = true;

        public ProgressViewModel(MainWindowViewModelBase mainViewModel) : base(mainViewModel)
        {
            NextPage = typeof(FinishViewModel);
            Advertise = new Advertise(mainViewModel.Bootstrapper.Engine);
        }

        public Advertise Advertise { get; private set; }

        public double Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }

        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set
            {
                isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }

        protected internal override bool CanGoBack()
        {
            return false;
        }

        protected internal override bool CanGoNext()
        {
            return false;
        }

        /// <summary>
        /// Close stays disabled in the title while the action runs.
        /// </summary>
        protected internal override void OnActivated(bool isNext)
        {
            // Arriving by going back runs nothing, so the action starts only once on the way
            // forward.
            if (isNext)
            {
                NativeMethods.DisableCloseInTitle(true);
                MainViewModel.DoAction();
            }
        }

        public void OnNext(Progress progress)
        {
            Value = progress.Value;
            Message = progress.Message;
            IsIndeterminate = progress.IsIndeterminate;
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
            // Core calls OnCompleted from the engine's apply-complete callback, so the page change
            // is queued onto the UI dispatcher.
            MainViewModel.Bootstrapper.MainDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                NativeMethods.DisableCloseInTitle(false);
                MainViewModel.ReallyGoNext(this);
            }));
        }
    }
}
