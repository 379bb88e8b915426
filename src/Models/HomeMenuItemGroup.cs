/*
 * Models one home menu entry. It is a header with a name, short name, icon and menu type, and it
 * is also an observable collection of its child HomeMenuItem rows. Expanded holds the header's
 * open state and raises change notices for itself and for StateIcon. StateIcon and IconLocation
 * choose the header's arrow or icon depending on whether Icon is set. A static constructor builds
 * All, the fixed menu of eight groups: three Section groups that have children and null icons, and
 * five groups with their own icon and no children.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    /// <summary>
    /// INotifyPropertyChanged is listed again so that the interface maps to the public
    /// PropertyChanged event declared below, which OnPropertyChanged(string) raises.
    /// </summary>
    public class HomeMenuItemGroup : System.Collections.ObjectModel.ObservableCollection<HomeMenuItem>, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts false, so a constructor call with expanded set to false raises no notice.
        /// </summary>
        private bool _expanded = false;
        public string Name { get; set; }
        /// <summary>
        /// Returns Name alone; ItemCount is not read here.
        /// </summary>
        public string TitleWithItemCount => Name;
        public string ShortName { get; set; }
        public MenuItemType Id { get; set; }
        public string Icon { get; set; }
        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            set
            {
                // Notices fire only on a real change; StateIcon is notified too because its value
                // depends on Expanded.
                if (_expanded != value)
                {
                    _expanded = value;
                    OnPropertyChanged(nameof(Expanded));
                    OnPropertyChanged(nameof(StateIcon));
                }
            }
        }

        public string StateIcon
        {
            get
            {
                // With no Icon the header shows an arrow: expand_more while collapsed and
                // expand_less while expanded. A group with an Icon, such as home_icon_white.png,
                // shows that icon whatever Expanded is.
                if (Icon == null)
                {
                    if (!Expanded)
                    {
                        return "baseline_expand_more_white_24dp.png";
                    }
                    else
                    {
                        return "baseline_expand_less_white_24dp.png";
                    }
                }
                else
                {
                    return Icon;
                }
            }
        }

        public LayoutOptions IconLocation
        {
            get
            {
                // Arrow-only headers put the image at the end of the row; icon headers put it at
                // the start.
                if (Icon == null)
                {
                    return LayoutOptions.End;
                }
                else
                {
                    return LayoutOptions.Start;
                }
            }
        }

        /// <summary>
        /// Set on its own; nothing here keeps it in step with the number of child items.
        /// </summary>
        public int ItemCount { get; set; }
        public HomeMenuItemGroup(string name, string shortName, bool expanded = false, string icon = null, MenuItemType menuItemType = MenuItemType.Section)
        {
            Name = name;
            ShortName = shortName;
            // Set through the property, so true raises notices, though no handler can be attached
            // yet during construction.
            Expanded = expanded;
            Id = menuItemType;
            Icon = icon;
        }

        /// <summary>
        /// Only the static constructor assigns All; callers can still change the collection's
        /// contents.
        /// </summary>
        public static ObservableCollection<HomeMenuItemGroup> All { get; private set; }

        /// <summary>
        /// Runs once, before All or any constructor is first used; child rows are added by the
        /// collection initializers, which call Add on each group.
        /// </summary>
        static HomeMenuItemGroup()
        {
            All = new ObservableCollection<HomeMenuItemGroup>
            {
                new HomeMenuItemGroup("Home","H", false, "home_icon_white.png", MenuItemType.Welcome),
                new HomeMenuItemGroup("Pay My Bill","P", false, "bill_pay_icon_white.png", MenuItemType.DesktopWeb),
                new HomeMenuItemGroup("Surgery Tracker","S", false, "surgery_tracker_wht_icon.png", MenuItemType.SurgeryTracker),
                new HomeMenuItemGroup("Manage Your Care", "M", false, null, MenuItemType.Section)
                {
                    new HomeMenuItem(){Id = MenuItemType.Book,Title="Book an Appointment", Icon="baseline_access_time_white_24pt.png", Visible="true"},
                    new HomeMenuItem(){Title="My Medications", Visible="true", Icon="baseline_colorize_white_24pt.png", Id=MenuItemType.MyPrescriptions},
                    new HomeMenuItem(){Id = MenuItemType.Allergies,Title="My Allergies", Icon="baseline_access_time_white_24pt.png", Visible="true" }
                },
                new HomeMenuItemGroup("Getting Around", "G", false, null, MenuItemType.Section)
                {
                    new HomeMenuItem(){Id = MenuItemType.Car,Title="Find My Car", Icon="baseline_directions_car_white_24dp.png", Visible="true",TextColor="Black"}
                },
                new HomeMenuItemGroup("Locations", "L", false, "find_my_car_icon.png", MenuItemType.Locations),
                new HomeMenuItemGroup("Employee Central", "E", false, null, MenuItemType.Section)
                {
                    new HomeMenuItem(){Id = MenuItemType.Careers,Title="Careers", Icon="baseline_business_center_white_24dp", Visible="true",TextColor="Black"},
                    new HomeMenuItem(){Id = MenuItemType.SelfServiceReset,Title="Password Reset", Icon="baseline_vpn_key_white_24dp.png", Visible="true",TextColor="Black"},
                    new HomeMenuItem(){Id = MenuItemType.SelfServiceUnlock,Title="Account Unlock", Icon="baseline_lock_open_white_24dp.png", Visible="true",TextColor="Black"},
                    new HomeMenuItem(){Id = MenuItemType.SelfServiceAccount,Title="Change Password", Icon="baseline_account_box_white_24dp.png", Visible="true",TextColor="Black"},
                    new HomeMenuItem(){Id = MenuItemType.CorpDir,Title="Corporate Directory", Icon="baseline_account_box_white_24dp.png", Visible="true",TextColor="Black"}
                },
                new HomeMenuItemGroup("Feedback","F", false, "ask_question_icon.png", MenuItemType.Feedback)
            };
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
