/*
 * Gives every view model here its property change notification. Setters pass through SetProperty,
 * which stores the value and raises PropertyChanged only when the value differs. Subclasses with
 * auto-properties call OnPropertyChanged themselves.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using ElvaRa.Services;
using ElvaRa.Models;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;
        bool isFilterPullBusy = false;
        string title = string.Empty;
        /// <summary>
        /// Each read asks DependencyService for a registered store. When none is registered it
        /// builds a new FiltersDataStore, so two reads can get different instances.
        /// </summary>
        public IDataStore<Filter> FiltersDataStore => DependencyService.Get<IDataStore<Filter>>() ?? new FiltersDataStore();

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public bool isFiltersPullBusy
        {
            get { return isFilterPullBusy; }
            set { SetProperty(ref isFilterPullBusy, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Comparison uses EqualityComparer&lt;T&gt;.Default, so an equal value returns false and
        /// raises nothing. onChanged runs before PropertyChanged fires. CallerMemberName fills the
        /// property name for the calling setter.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler into a local means a handler removed between the null check and
            // the call cannot leave a null delegate to invoke.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
