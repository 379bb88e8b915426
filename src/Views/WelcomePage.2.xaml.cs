using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using System;
using System.Runtime.CompilerServices;
using AiForms.Renderers;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        private ScrollView scrollcontroler;
        private PanCardView.CarouselView CarouselNavItems;
        private GridCollectionView ListNavItems;
        private HCollectionView physicianList;
        private ImageButton SeeAllProvidersButton;
        private GridCollectionView ListEventItems;
        private ImageButton ViewAllEventsButton;
        private HCollectionView NewsList;

        public WelcomePage()
        {
            InitializeComponent();

            // Set pan card view visible item count depending based on platform.
            if (Core.isTablet) { CarouselNavItems.VisibleItemCount = 4; } else { CarouselNavItems.VisibleItemCount = 2; }

            // InitializeComponent already set a WelcomeViewModel, so this replaces it and every
            // binding is re-evaluated against the new instance.
            this.BindingContext = new WelcomeViewModel();

            // Alert if the nearest hospital location is more than 100 miles away, and cancel GeoPreference
            var NearestHospital = new HospitalItem(41.4035697, -122.1937731);
            if (NearestHospital.Distance > 100 && Core.GeoPreference && !Core.isChild)
            {
                // Clearing GeoPreference before alerting means the far-away warning is shown at
                // most once while the flag stays false; it is skipped entirely for child profiles.
                Core.GeoPreference = false;

                AlertMessage.Show("Your Hospital Location", Core.AppSettings.ralvevanHospitalWelcomeAlertMessage);
                // The splash link and title come from the nearest hospital so a later welcome
                // splash points at that location's booking page.
                Core.activeWelcomeSplashLink = NearestHospital.BookAppointmentUrl;
                Core.activeWelcomeSplashTitle = NearestHospital.fullNameStripped;
            }
        }

        private void InitializeComponent()
        {
            var isTablet = Device.Idiom == TargetIdiom.Tablet;

            Resources = new ResourceDictionary();
            Resources.Add("StringNullOrEmptyBoolConverter", new StringNullOrEmptyBoolConverter());
            Title = "Home";
            BackgroundColor = Color.FromRgb(0, 139, 192);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BindingContext = new WelcomeViewModel();

            // Header bar
            var header = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 52 });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 52 });
            header.RowDefinitions.Add(new RowDefinition { Height = 45 });
            header.RowDefinitions.Add(new RowDefinition { Height = 55 });

            var topBar = new Frame
            {
                BackgroundColor = ResourceColor("RALVEVAN_Blue"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                HasShadow = false,
                CornerRadius = 0,
                Margin = 0,
                Padding = 0
            };
            Grid.SetRow(topBar, 0);
            Grid.SetColumn(topBar, 0);
            Grid.SetColumnSpan(topBar, 3);
            header.Children.Add(topBar);

            var navButton = new ImageButton
            {
                Source = "hamburger_menu_icon7.png",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(8, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            navButton.Clicked += Nav_Clicked;
            Grid.SetRow(navButton, 0);
            Grid.SetColumn(navButton, 0);
            header.Children.Add(navButton);

            var titleLabel = new Label
            {
                Text = "",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 1);
            header.Children.Add(titleLabel);

            var logoBar = new Frame
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 55,
                HasShadow = false,
                CornerRadius = 0,
                Margin = 0,
                Padding = 0
            };
            Grid.SetRow(logoBar, 1);
            Grid.SetColumn(logoBar, 0);
            Grid.SetColumnSpan(logoBar, 3);
            header.Children.Add(logoBar);

            var shareButton = new ImageButton
            {
                Source = "share_icon.png",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 5, 8, 5),
                HeightRequest = 35,
                WidthRequest = 35,
                BackgroundColor = Color.Transparent
            };
            shareButton.Clicked += Share_Clicked;
            Grid.SetRow(shareButton, 0);
            Grid.SetColumn(shareButton, 2);
            header.Children.Add(shareButton);

            var logo = new Image { Source = "BRGlogoHome.png" };
            Grid.SetRow(logo, 0);
            Grid.SetColumn(logo, 1);
            Grid.SetRowSpan(logo, 2);
            header.Children.Add(logo);

            // Scrolling content
            var content = new StackLayout();

            var navGrid = new Grid { RowSpacing = 0 };
            navGrid.RowDefinitions.Add(new RowDefinition { Height = isTablet ? 300 : 150 });
            navGrid.RowDefinitions.Add(new RowDefinition { Height = isTablet ? 35 : 25 });
            navGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            CarouselNavItems = new PanCardView.CarouselView
            {
                IsAutoInteractionRunning = true,
                VerticalSwipeThresholdDistance = 2000,
                ItemTemplate = new DataTemplate(new CarouselItemTemplate { root = this }.LoadDataTemplate)
            };
            CarouselNavItems.SetBinding(PanCardView.CardsView.ItemsSourceProperty, "WelcomeCarousels");
            Grid.SetRow(CarouselNavItems, 0);
            Grid.SetRowSpan(CarouselNavItems, 2);
            navGrid.Children.Add(CarouselNavItems);

            ListNavItems = new GridCollectionView
            {
                Margin = new Thickness(8, 0, 8, 0),
                HasUnevenRows = true,
                PortraitColumns = 2,
                HeightRequest = 320,
                GridType = GridType.UniformGrid,
                ColumnSpacing = 4,
                RowSpacing = 4,
                RowHeight = 100,
                ColumnHeight = 100,
                BackgroundColor = Color.Transparent,
                TouchFeedbackColor = Color.Gray,
                ItemTemplate = new DataTemplate(new NavItemTemplate { root = this }.LoadDataTemplate)
            };
            ListNavItems.SetBinding(ListView.ItemsSourceProperty, "menuItems");
            Grid.SetRow(ListNavItems, 1);
            Grid.SetRowSpan(ListNavItems, 2);
            navGrid.Children.Add(ListNavItems);
            content.Children.Add(navGrid);

            var physiciansLabel = new Label
            {
                Text = "Book With A RALVEVAN Physician",
                TextColor = ResourceColor("RALVEVAN_Blue"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = isTablet ? 25 : 15
            };
            physiciansLabel.SetBinding(VisualElement.IsVisibleProperty, "hasPhysicians");
            content.Children.Add(physiciansLabel);

            physicianList = new HCollectionView
            {
                TouchFeedbackColor = Color.Gray,
                ColumnWidth = 140,
                HeightRequest = 160,
                Spacing = 4,
                IsInfinite = true,
                ItemTemplate = new DataTemplate(new PhysicianItemTemplate { root = this }.LoadDataTemplate)
            };
            physicianList.SetBinding(ListView.ItemsSourceProperty, "RALVEVANPhysicians");
            physicianList.SetBinding(VisualElement.IsVisibleProperty, "hasPhysicians");
            content.Children.Add(physicianList);

            SeeAllProvidersButton = new ImageButton
            {
                Source = "see_all_icon.png",
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };
            SeeAllProvidersButton.SetBinding(VisualElement.IsVisibleProperty, "hasPhysicians");
            SeeAllProvidersButton.Clicked += SeeAllProvidersButton_Clicked;
            content.Children.Add(SeeAllProvidersButton);

            var eventsLabel = new Label
            {
                Text = "UPCOMING EVENTS",
                Margin = new Thickness(0, 16, 0, 0),
                TextColor = ResourceColor("RALVEVAN_Blue"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = isTablet ? 25 : 15
            };
            eventsLabel.SetBinding(VisualElement.IsVisibleProperty, "hasEvents");
            content.Children.Add(eventsLabel);

            ListEventItems = new GridCollectionView
            {
                Margin = new Thickness(8, 0, 8, 0),
                HasUnevenRows = false,
                PortraitColumns = 1,
                TouchFeedbackColor = Color.Gray,
                GridType = GridType.UniformGrid,
                HeightRequest = 435,
                RowSpacing = 0,
                ColumnHeight = 145,
                RowHeight = 145,
                BackgroundColor = Color.Transparent,
                ItemTemplate = new DataTemplate(new EventItemTemplate { root = this }.LoadDataTemplate)
            };
            ListEventItems.SetBinding(VisualElement.IsVisibleProperty, "hasEvents");
            ListEventItems.SetBinding(ListView.ItemsSourceProperty, "RALVEVANEvents");
            content.Children.Add(ListEventItems);

            ViewAllEventsButton = new ImageButton
            {
                Source = "see_all_icon.png",
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };
            ViewAllEventsButton.SetBinding(VisualElement.IsVisibleProperty, "hasEvents");
            ViewAllEventsButton.Clicked += ViewAllEventsButton_Clicked;
            content.Children.Add(ViewAllEventsButton);

            var newsLabel = new Label
            {
                Text = "TOP STORIES",
                Margin = new Thickness(0, 16, 0, 0),
                TextColor = ResourceColor("RALVEVAN_Blue"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = isTablet ? 25 : 15
            };
            newsLabel.SetBinding(VisualElement.IsVisibleProperty, "hasNews");
            content.Children.Add(newsLabel);

            NewsList = new HCollectionView
            {
                Margin = new Thickness(0, 0, 0, 8),
                TouchFeedbackColor = Color.Gray,
                ColumnWidth = 300,
                HeightRequest = 95,
                Spacing = 4,
                IsInfinite = true,
                ItemTemplate = new DataTemplate(new NewsItemTemplate { root = this }.LoadDataTemplate)
            };
            NewsList.SetBinding(VisualElement.IsVisibleProperty, "hasNews");
            NewsList.SetBinding(ListView.ItemsSourceProperty, "RALVEVANNews");
            content.Children.Add(NewsList);

            scrollcontroler = new ScrollView
            {
                BackgroundColor = ResourceColor("Background_LightGray"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = content
            };

            // Social media footer
            var socialButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 5
            };
            socialButtons.Children.Add(CreateSocialButton("youtube_social_circle_grey.png", YouTubeButton_Clicked));
            socialButtons.Children.Add(CreateSocialButton("f_logo_RGB_grey_58.png", FacebookButton_Clicked));
            socialButtons.Children.Add(CreateSocialButton("Twitter_Social_Icon_Circle_grey.png", TwitterButton_Clicked));
            socialButtons.Children.Add(CreateSocialButton("glyph_logo_May2016_grey_58.png", InstagramButton_Clicked));

            var footer = new Frame
            {
                BackgroundColor = ResourceColor("Background_DarkGray"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 0,
                Padding = 0,
                Margin = 0,
                Content = socialButtons
            };

            var root = new StackLayout { Spacing = 0 };
            root.Children.Add(header);
            root.Children.Add(scrollcontroler);
            root.Children.Add(footer);
            Content = root;
        }

        private static ImageButton CreateSocialButton(string source, EventHandler clicked)
        {
            var button = new ImageButton
            {
                Source = source,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                CornerRadius = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // The handler is attached here, so each caller passes its own click handler per social
            // site.
            button.Clicked += clicked;
            return button;
        }

        private static Color ResourceColor(string key)
        {
            // Throws if the key is missing from the application resources, since the indexer is
            // read without a fallback.
            return (Color)Application.Current.Resources[key];
        }

        private void SeeAllProvidersButton_Clicked(object sender, EventArgs e)
        {
            // The physician list page reads Core.tappedPhysiciansList, so it must be set before
            // the page is pushed.
            Core.tappedPhysiciansList = Core.physicians;
            Device.BeginInvokeOnMainThread(() => { Navigation.PushModalAsync(new PhysiciansList()); });
        }

        private void ViewAllEventsButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { Navigation.PushModalAsync(new Events()); });
        }
    }
}
