/*
 * Base of the wizard pages: bound Title and Subtitle, the type of the next page, and navigation
 * hooks that pages override. It also forwards the main view model's PropertyChanged events to
 * OnWeakPropertyChangedEvent.
 */
using System;
using System.ComponentModel;
using Jallero.Components.Wix.Core;
using SR = Jallero.Components.Wix.Core.SR;

namespace Jallero.Components.Wix.Light.ViewModels
{
    /// <summary>
    /// A wizard page. It hears the main view model's changes through a weak reference, so the main
    /// view model does not keep a page alive.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChanged
    {
        private string title;
        private string subtitle;

        protected ViewModelBase(MainWindowViewModelBase mainViewModel)
        {
            MainViewModel = mainViewModel;
            // The handler holds the page only through this weak reference. The first event after
            // the page is collected removes the handler from the main view model.
            var page = new WeakReference(this);
            PropertyChangedEventHandler handler = null;
            handler = (sender, args) =>
            {
                var target = (ViewModelBase)page.Target;
                if (target == null)
                    mainViewModel.PropertyChanged -= handler;
                else
                    target.OnWeakPropertyChangedEvent(sender, args);
            };
            mainViewModel.PropertyChanged += handler;
        }

        public MainWindowViewModelBase MainViewModel { get; private set; }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set
            {
                subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        /// <summary>
        /// Pages are keyed by their type.
        /// </summary>
        public Type Id
        {
            // Two instances of the same page class share an Id.
            get { return GetType(); }
        }

        /// <summary>
        /// Null unless a page sets it.
        /// </summary>
        public virtual Type NextPage { get; set; }

        public virtual string NextTitle
        {
            get { return SR.NextText; }
        }

        protected internal virtual bool CanGoBack()
        {
            return true;
        }

        protected internal virtual bool CanGoNext()
        {
            return true;
        }

        protected internal virtual void OnActivated(bool isNext)
        {
        }

        /// <summary>
        /// Returning false keeps the page.
        /// </summary>
        protected internal virtual bool OnDeactivating(bool isNext)
        {
            return true;
        }

        protected virtual bool OnWeakPropertyChangedEvent(object sender, PropertyChangedEventArgs args)
        {
            // Pages override this to react to the main view model; the base ignores every change.
            return false;
        }
    }
}
