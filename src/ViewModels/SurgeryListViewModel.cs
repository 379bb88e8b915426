/*
 * Manages surgery-status subscriptions: Subscribe looks up the typed surgery number through the
 * remote service and subscribes the device with the entered contact details, then UpdateList
 * reloads the user's subscriptions. UpdateList, RefreshCommand and UpdateCommand share one
 * pattern: fetch the subscriptions, replace SurgeryList, and set hasSubscriptions and
 * ShowRegistration, assigning them both on the background thread and again in a callback queued to
 * the main thread. hasSubscriptions has no notifying setter, so each path raises its notice by
 * hand. Network work runs off the main thread, and toasts are queued back to it.
 */
using ElvaRa.Controls;
using ElvaRa.Models;
using ElvaRa.Services;
using Plugin.Calendars.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    /// <summary>
    /// Lets a user subscribe to a surgery by its number and lists the surgeries they already
    /// follow; ShowRegistration and hasSubscriptions switch between the registration form and the
    /// list.
    /// </summary>
    public class SurgeryListViewModel : BaseViewModel
    {

        private string _searchText;
        /// <summary>
        /// Replaced wholesale by each fetch, so bindings depend on the SurgeryList change notice
        /// rather than collection events.
        /// </summary>
        public ObservableCollection<SurgeryListing> SurgeryList { get; set; }
        public ObservableCollection<SurgeryListing> SurgeryListOriginal { get; set; }
        public ObservableCollection<SurgeryListing> MySubscribedSurgeryListOriginal { get; set; }
        private string _fNameText;
        private string _lNameText;
        private string _relationshipText;
        private string _phoneText;
        /// <summary>
        /// Passed through to the subscribe call as the notification opt-in.
        /// </summary>
        public bool receiveNotifications { get; set; }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public string FNameText
        {
            get
            {
                return _fNameText;
            }
            set
            {
                _fNameText = value;
                OnPropertyChanged("FNameText");
            }
        }

        public string LNameText
        {
            get
            {
                return _lNameText;
            }
            set
            {
                _lNameText = value;
                OnPropertyChanged("LNameText");
            }
        }

        public string RelationshipText
        {
            get
            {
                return _relationshipText;
            }
            set
            {
                _relationshipText = value;
                OnPropertyChanged("RelationshipText");
            }
        }

        public string PhoneText
        {
            get
            {
                return _phoneText;
            }
            set
            {
                _phoneText = value;
                OnPropertyChanged("PhoneText");
            }
        }

        /// <summary>
        /// Built as a Command&lt;string&gt; whose parameter becomes the search text.
        /// </summary>
        public Command SearchChanged { get; set; }



        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        private bool showRegistration;
        public bool ShowRegistration
        {
            get
            {
                return showRegistration;
            }

            set
            {
                showRegistration = value;
                OnPropertyChanged("ShowRegistration");
            }
        }

        /// <summary>
        /// Starts true until the first fetch sets it.
        /// </summary>
        public bool hasSubscriptions { get; set; } = true;

        // Constructor
        public SurgeryListViewModel()
        {
            SurgeryList = new ObservableCollection<SurgeryListing>();
            SurgeryListOriginal = new ObservableCollection<SurgeryListing>();
            MySubscribedSurgeryListOriginal = new ObservableCollection<SurgeryListing>();

            SearchChanged = new Command<string>(searchchanged);
            SurgeryList.Clear();
            // Starts the background fetch; the constructor returns before it completes.
            UpdateList();
        }

        /// <summary>
        /// Returns at once; the lookup and subscribe run on a pool thread, so callers cannot wait
        /// for the outcome.
        /// </summary>
        public void Subscribe()
        {
            Task.Run(async () =>
            {
                // The search result is kept apart, so SurgeryList stays the subscriptions; after a
                // successful subscribe, UpdateList reloads them.
                var found = await GetParagonData.start_getSurgerySearch(this.SearchText);
                // An empty search result shows a not-found toast instead of subscribing.
                if (found.Count > 0)
                {
                    string DeviceType;
                    // Any platform other than iOS is reported as Android.
                    if (Device.RuntimePlatform == "iOS") { DeviceType = "iOS"; } else { DeviceType = "Android"; }

                    // Only the first search match is used; its CasIntID and CasStaID are sent
                    // along with the entered contact fields and the notification choice.
                    var success = await GetParagonData.start_SubscribeToSurgeryAsync(found[0].CasIntID, DeviceType, found[0].CasStaID, FNameText, LNameText, RelationshipText, PhoneText, receiveNotifications);
                    if (success == true)
                    {
                        // Cleared on the main thread, since its setter raises a change notice to
                        // the view.
                        Device.BeginInvokeOnMainThread(() => SearchText = null);
                        UpdateList();
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToastMessage>().LongAlert("There was an issue processing your request. Please try again later."));
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The message quotes SearchText as read when the callback runs.
                        DependencyService.Get<IToastMessage>().LongAlert("Couldnt find surgery number " + SearchText + ". Please verify number and try again.");
                    });
                }
            });
        }

        /// <summary>
        /// Fetches the user's subscriptions in the background; a null or empty result switches to
        /// the registration form with hasSubscriptions false, and any entries show the list.
        /// </summary>
        public void UpdateList()
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                SurgeryList = await GetParagonData.start_getMySurgerySubscriptionSearch();
                // Raised from the pool thread right after the replacement.
                OnPropertyChanged("SurgeryList");
                if (SurgeryList != null && SurgeryList.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        hasSubscriptions = true;
                        ShowRegistration = false;
                    });

                    // The same values are also set directly on this thread, so they hold even
                    // before the queued callback runs.
                    hasSubscriptions = true;
                    ShowRegistration = false;
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        hasSubscriptions = false;
                        ShowRegistration = true;
                    });
                    hasSubscriptions = false;
                    ShowRegistration = true;
                }
                // Notices are raised once from the main thread and once from this thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged("ShowRegistration");
                    OnPropertyChanged("hasSubscriptions");
                });
                OnPropertyChanged("ShowRegistration");
                OnPropertyChanged("hasSubscriptions");
            });
        }

        /// <summary>
        /// Each read builds a new Command that repeats the UpdateList steps inline, but also sets
        /// IsRefreshing true while fetching and false afterwards, both directly and on the main
        /// thread.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    // Unlike UpdateList, this awaits directly inside the command's handler rather
                    // than through Task.Run.
                    SurgeryList = await GetParagonData.start_getMySurgerySubscriptionSearch();
                    OnPropertyChanged("SurgeryList");
                    if (SurgeryList != null && SurgeryList.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hasSubscriptions = true;
                            ShowRegistration = false;
                            IsRefreshing = false;
                        });

                        hasSubscriptions = true;
                        ShowRegistration = false;
                        IsRefreshing = false;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hasSubscriptions = false;
                            ShowRegistration = true;
                            IsRefreshing = false;
                        });
                        hasSubscriptions = false;
                        ShowRegistration = true;
                        IsRefreshing = false;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OnPropertyChanged("ShowRegistration");
                        OnPropertyChanged("hasSubscriptions");
                        OnPropertyChanged("IsRefreshing");
                        IsRefreshing = false;
                    });
                    OnPropertyChanged("ShowRegistration");
                    OnPropertyChanged("hasSubscriptions");
                    OnPropertyChanged("IsRefreshing");
                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// Each read builds a new Command&lt;string&gt; that refetches subscriptions like
        /// UpdateList; the string argument only matters inside the main-thread callback.
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return new Command<string>(async (string Surgery) =>
                {
                    SurgeryList = await GetParagonData.start_getMySurgerySubscriptionSearch();
                    OnPropertyChanged("SurgeryList");
                    if (SurgeryList != null && SurgeryList.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hasSubscriptions = true;
                            // With subscriptions present, a non-null argument selects the
                            // registration form here, while a null one selects the list.
                            if (Surgery != null)
                            {
                                ShowRegistration = true;
                            }
                            else
                            {
                                ShowRegistration = false;
                            }
                        });

                        // The direct assignment on this thread sets false regardless of the
                        // argument.
                        hasSubscriptions = true;
                        ShowRegistration = false;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hasSubscriptions = false;
                            ShowRegistration = true;
                        });
                        hasSubscriptions = false;
                        ShowRegistration = true;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OnPropertyChanged("ShowRegistration");
                        OnPropertyChanged("hasSubscriptions");
                    });
                    OnPropertyChanged("ShowRegistration");
                    OnPropertyChanged("hasSubscriptions");
                });
            }
        }

        /// <summary>
        /// Stores the text, then starts Subscribe; since Subscribe returns before its work ends,
        /// the SurgeryList notice below fires before any new data arrives.
        /// </summary>
        public void searchchanged(string search)
        {
            SearchText = search;
            OnPropertyChanged("SearchText");
            Subscribe();
            OnPropertyChanged("SurgeryList");
        }

    }
}
