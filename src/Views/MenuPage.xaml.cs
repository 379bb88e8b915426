/*
 * Builds the slide-out menu: a grouped list of sections that expand or collapse on header tap,
 * plus buttons for sign in and out, profile, settings and surveys. UpdateListContent rebuilds a
 * display copy of the groups from _allGroups, filling in child items only for expanded groups, and
 * rebinds the list. Header taps and item selections navigate by passing the item's id to
 * RootPage.NavigateFromMenu. The survey button is shown only while the "SurveyCount" preference is
 * positive, rechecked on appearing and on each header tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.Helpers;
using System.Collections.ObjectModel;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by all MenuPage instances and replaced on each survey button
        /// press that finds a positive count.
        /// </summary>
        public static Database db;
        private ObservableCollection<HomeMenuItemGroup> _allGroups;
        /// <summary>
        /// Display copy built by UpdateListContent; collapsed groups are present but hold no child
        /// items.
        /// </summary>
        private ObservableCollection<HomeMenuItemGroup> _expandedGroups;
        public bool ShowSurveyBtn;
        public ImageButton survBTN;
        private readonly Database database = new Database("RALVEVAN");

        /// <summary>
        /// Null when the application's main page is not a MainPage.
        /// </summary>
        MainPage RootPage => Application.Current.MainPage as MainPage;
        public Command SurveyStatus { get; set; }
        public MenuPage()
        {
            database.CreateTable<Profile>();
            InitializeComponent();
            _allGroups = HomeMenuItemGroup.All;
            UpdateListContent();
            SurveyStatus = new Command(surveystatus);
           
            // btnSurvey comes from the XAML, so this only works after InitializeComponent.
            survBTN = this.btnSurvey;

        }
        public void surveystatus()
        {
            // Zero is the default for a missing preference, so the button stays hidden until a
            // positive count is stored.
            if(Preferences.Get("SurveyCount",0) >0)
            {
                this.survBTN.IsVisible = true;
            }
            else
            {
                this.survBTN.IsVisible = false;
            }
        }
        private void HeaderTapped(object sender, EventArgs args)
        {
            
            surveystatus();
            var item = (HomeMenuItemGroup)((Button)sender).BindingContext;
            // Section headers toggle expansion instead of navigating; any other header navigates
            // with its own id.
            if (item.Id== MenuItemType.Section)
            {
                // The index is found in the display list but applied to _allGroups;
                // UpdateListContent adds one display group per source group in the same order.
                var index = _expandedGroups.IndexOf((HomeMenuItemGroup)((Button)sender).CommandParameter);
                _allGroups[index].Expanded = !_allGroups[index].Expanded;
                UpdateListContent();
                return;

            }
            RootPage.NavigateFromMenu((int)item.Id,false);
        }

        private void UpdateListContent()
        {
            _expandedGroups = new ObservableCollection<HomeMenuItemGroup>();
            foreach (var group in _allGroups)
            {

                // New group objects are built so that collapsing never removes items from the
                // source groups.
                var newGroup = new HomeMenuItemGroup(group.Name, group.ShortName, group.Expanded, group.Icon, group.Id);
                // The count is copied separately, so a collapsed group still reports how many
                // children it has.
                newGroup.ItemCount = group.Count;
                if (group.Expanded)
                    foreach (var item in group)
                        newGroup.Add(item);
                
                _expandedGroups.Add(newGroup);
            }

           ListViewMenu.ItemsSource = _expandedGroups;

            // Removing before adding keeps exactly one handler attached, even though this runs on
            // every toggle.
            ListViewMenu.ItemSelected -= ListViewMenu_ItemSelected;
            ListViewMenu.ItemSelected += ListViewMenu_ItemSelected;
        }

        private void ListViewMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
          if (e.SelectedItem == null)
            return;

          var hmi = (HomeMenuItem)e.SelectedItem;
          var id = (int)hmi.Id;
          RootPage.NavigateFromMenu(id, false);
            // Clearing the selection lets the same item be picked again; the null selection this
            // raises returns at the check above.
            ListViewMenu.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            surveystatus();
        }
        public async void SignOutAsync(object sender, EventArgs args)
        {
           if (await Services.GetParagonData.start_LogOutAsync())
           {
                Application.Current.Properties.Remove("access_token");
           }

        }

        public async void SignInAsync(object sender, EventArgs args)
        {
            Navigation.PushModalAsync(new SignInPage(), false);

        }

        public async void MyProfile(object sender, EventArgs args)
        {

            await RootPage.NavigateFromMenu((int)MenuItemType.MyProfile);


        }

        protected override bool OnBackButtonPressed()
        {
            // Closes the menu and returns true, so the back press is consumed.
            RootPage.IsPresented = false;
            return true;
        }

        private void SettingButton_Clicked(object sender, EventArgs e)
        {
           RootPage.NavigateFromMenu((int)MenuItemType.Settings);
        }

        private void btnSurvey_Clicked(object sender, EventArgs e)
        {
            if(Preferences.Get("SurveyCount",0) >0)
            {
                db = new Database("RALVEVAN");
                db.CreateTable<Models.Survey>();
                // Incomplete surveys are ordered newest first, so the first row is the latest one
                // received.
                List<Survey> list = db.Query<Survey>("Select * from Survey Where Complete = 0 Order By TimeReceived desc");

                // Reason and reason type are joined with "|" into a single navigation argument.
                RootPage.NavigateFromMenu((int)MenuItemType.Survey, false, list[0].Reason + "|" + list[0].ReasonType);
            }
            else
            {
                // Only this field changes here; the button's visibility is set by surveystatus.
                ShowSurveyBtn = false;
            }
           

        }
    }
}
