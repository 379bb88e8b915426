/*
 * Builds the home screen entirely in code and routes its taps to other screens.
 * InitializeComponent lays out a header, a scrolling body bound to a WelcomeViewModel (slide
 * carousel, menu tiles, physicians, events and news) and a footer of social buttons, and stores
 * the lists in fields that the constructor then wires with selection handlers. Each time the page
 * appears, it starts a ten-second banner timer if none is running, opens any page path saved under
 * the "ToLoad" preference, and has the view model refresh. Taps lead to the root MainPage's menu
 * navigation, its Detail navigation stack, pushed detail pages, or the device's URI handler, and
 * app-scheme social links fall back to web addresses.
 */
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using AiForms.Renderers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        /// <summary>
        /// Looked up again on every access; the as-cast yields null when the application's main
        /// page is not a MainPage.
        /// </summary>
        private MainPage RootPage => Application.Current.MainPage as MainPage;
        /// <summary>
        /// Shared by OnAppearing and the timer callback, so that at most one banner timer runs at a
        /// time.
        /// </summary>
        bool timerrunning;
        /// <summary>
        /// True between OnAppearing and OnDisappearing; the timer reads it to decide whether to
        /// keep ticking.
        /// </summary>
        bool shown;
        /// <summary>
        /// These view fields are all assigned in InitializeComponent, and the constructor and
        /// handlers depend on them being set.
        /// </summary>
        private ScrollView scrollController;
        private PanCardView.CarouselView CarouselNavItems;
        private GridCollectionView ListNavItems;
        private HCollectionView physicianList;
        private ImageButton SeeAllProvidersButton;
        private GridCollectionView ListEventItems;
        private ImageButton ViewAllEventsButton;
        private HCollectionView NewsList;
        private bool _isFromContinueClick = false;
        private bool _isSignInClicked = false;

        /// <summary>
        /// Text color for the event name and date in CreateEventCell.
        /// </summary>
        private static readonly Color EventTextColor = Color.FromHex("#00A3DA");
        /// <summary>
        /// Background of the Register button in each event cell.
        /// </summary>
        private static readonly Color RegisterButtonColor = Color.FromHex("#62C3EB");

        public WelcomePage()
        {
            // Must run before the handlers below are attached, because it creates the list fields
            // they subscribe to.
            InitializeComponent();
            // The page draws its own header bar with a menu button, so the navigation bar is
            // hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            ListNavItems.ItemSelected += async (sender, e) =>
            {
                // Setting SelectedItem to null further down raises ItemSelected again with a null
                // item, and this check ignores that call.
                if (e.SelectedItem == null)
                {
                    return;
                }

                // A section id is ignored and its selection is left in place; every other id
                // navigates through the root page.
                var item = (int)((Models.HomeMenuItem)e.SelectedItem).Id;
                if(item == (int)MenuItemType.Section)
                {
                    return;
                }

                // Selection is cleared before the awaited navigation and again after it, so the
                // tile doesn't stay highlighted and tapping it again fires a new selection.
                ListNavItems.SelectedItem = null;
                await RootPage.NavigateFromMenu(item, true);

                ListNavItems.SelectedItem = null;
            };

            NewsList.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // The tapped item becomes the detail page's binding context, and the page is
                    // pushed on this page's own navigation stack.
                    var detailPage = new NewsDetailPage
                    {
                        BindingContext = e.SelectedItem as RALVEVANNews
                    };

                    await Navigation.PushAsync(detailPage);

                    // Cleared after the push so the row isn't still selected on return; the null
                    // event this raises is skipped by the check above.
                    NewsList.SelectedItem = null;
                }
            };

            ListEventItems.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // Same pattern as the news list, with the event as the detail page's binding
                    // context.
                    var detailPage = new EventDetailPage
                    {
                        BindingContext = e.SelectedItem as RALVEVANEvent
                    };

                    await Navigation.PushAsync(detailPage);

                    ListEventItems.SelectedItem = null;
                }
            };

            // Does the same as BookButton_Clicked, so tapping the cell itself books as well.
            physicianList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var physician = e.SelectedItem as RALVEVANPhysician;

                    // With no booking address, the tel: URI hands PPhone to the dialer; otherwise
                    // the booking page opens in a WebPage on the root page's Detail stack.
                    if (physician.HealowURL == null || physician.HealowURL == "")
                    {
                        Device.OpenUri(new Uri("tel:" + physician.PPhone));
                    }
                    else
                    {
                        RootPage.Detail.Navigation.PushAsync(new WebPage(physician.HealowURL, "Book an Appointment"));
                    }


                    physicianList.SelectedItem = null;
                }
            };
        }

        private void OpenPage(string url)
        {
            string[] urlParts = url.Split('/');

            // A link whose page segment isn't a number opens nothing.
            int id;
            if (urlParts.Count() == 5 && int.TryParse(urlParts[3], out id))
            {
                var page = RootPage.GetPageFromID(id, urlParts[4]);
                RootPage.Detail.Navigation.PushAsync(page);
            }
            else if (urlParts.Count() == 4 && int.TryParse(urlParts[3], out id))
            {
                var page = RootPage.GetPageFromID(id, null);
                RootPage.Detail.Navigation.PushAsync(page);
            }

            // Removed whether or not a page opened, so a saved path is acted on only once.
            Preferences.Remove("ToLoad");
        }

        private void StartPage()
        {
            // InitializeComponent sets the BindingContext to a WelcomeViewModel, so this cast
            // finds it.
            var vm = BindingContext as WelcomeViewModel;

            vm.Refresh.Execute(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Back opens the root page's menu instead of leaving the home screen; returning true
            // tells Xamarin.Forms the press has been handled.
            RootPage.IsPresented = true;

            return true;
        }

        protected override void OnAppearing()
        {
            shown = true;
            // If the page comes back before the old timer's next tick, shown is true again and
            // that timer keeps running, so no second timer is started.
            if (!timerrunning)
            {
                // Advances the banner every 10 seconds while the page is shown; returning true
                // keeps the timer repeating, and its first tick after the page is left stops it.
                Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    if (!shown)
                        return timerrunning = false;
                    // Moves the carousel forward by one slide on each tick.
                    CarouselNavItems.SelectedIndex = CarouselNavItems.SelectedIndex + 1;
                    return true;
                });

                timerrunning = true;
            }

            // A page path saved under "ToLoad" is opened each time the page appears, before the
            // view model refreshes.
            var urlParams = Preferences.Get("ToLoad", null);
            if (urlParams != null)
            {
                OpenPage(urlParams);
            }

            Analytics.TrackEvent("Welcome Page Visited");
            base.OnAppearing();
            // Sets off the carousel data load before the view model's Refresh command runs.
            GetWelcomeCarouselData.start_get();

            StartPage();

        }

        protected override void OnDisappearing()
        {
            shown = false;

            base.OnDisappearing();
        }

        /// <summary>
        /// Wired to each slide's button in CarouselItemTemplate.
        /// </summary>
        public void MoreDetails(object sender, EventArgs args)
        {
            // The sender is that slide's button, whose binding context is the WelcomeCarousel it
            // shows.
            var item = (WelcomeCarousel)((Button)sender).BindingContext;
            var pageid = item.NavigationPage;

            // Banner target ExternalURL means an external link in NavigationURL; other values are
            // menu ids for the root page.
            if (pageid == (int)MenuItemType.ExternalURL)
            {
                Device.OpenUri(new Uri(item.NavigationURL));
            }
            else
            {
                RootPage.NavigateFromMenu(pageid, true);
            }
        }

        /// <summary>
        /// Opens the root page's menu from the header's menu button.
        /// </summary>
        void Nav_Clicked(object sender, EventArgs e)
        {
            RootPage.IsPresented = true;
        }

        private void CarouselNavClicked_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Asks the ILaunchApp service to open the Facebook app at the page; iOS uses a profile
        /// path instead of a page path. If Open returns false or anything throws, the web page
        /// opens instead.
        /// </summary>
        private void FacebookButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("fb://page/100000000000");

                if(Device.RuntimePlatform == "iOS")
                {
                    pageURI = new Uri("fb://profile/100000000000");
                }

                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://www.facebook.com/RiversideHealth");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.facebook.com/RiversideHealth"));
            }
        }

        /// <summary>
        /// Same pattern as the Facebook button: first the Instagram app scheme, then the web
        /// profile if Open fails or throws.
        /// </summary>
        private void InstagramButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("instagram://user?username=riversidehealth");
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://www.instagram.com/riversidehealth/");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.instagram.com/riversidehealth/"));
            }
        }

        /// <summary>
        /// Tries the Twitter app scheme first and falls back to the web profile, as the other
        /// social buttons do.
        /// </summary>
        private void TwitterButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("twitter://user?screen_name=RiversideHealth");
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://twitter.com/RiversideHealth");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://twitter.com/RiversideHealth"));
            }
        }

        /// <summary>
        /// Tries the youtube: scheme through ILaunchApp and falls back to the same channel over
        /// https.
        /// </summary>
        private void YouTubeButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("youtube://www.youtube.com/user/riversidehealth");
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://www.youtube.com/user/riversidehealth");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.youtube.com/user/riversidehealth"));
            }
        }

        /// <summary>
        /// The sender is the BOOK button in a physician cell, so its binding context is that
        /// RALVEVANPhysician.
        /// </summary>
        private void BookButton_Clicked(object sender, EventArgs e)
        {
            var physician = (RALVEVANPhysician)((Button)sender).BindingContext;

            // Same rule as the list's selection handler: a null or empty HealowURL means phoning
            // PPhone rather than booking online.
            if (physician.HealowURL == null || physician.HealowURL == "")
            {
                Device.OpenUri(new Uri("tel:" + physician.PPhone));
            }
            else
            {
                RootPage.Detail.Navigation.PushAsync(new WebPage(physician.HealowURL, "Book an Appointment"));
            }
        }

        /// <summary>
        /// The event cell shows this button only when EventURL passes
        /// StringNullOrEmptyBoolConverter, and the tap opens that address with the device.
        /// </summary>
        private async void Register_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(((RALVEVANEvent)((Button)sender).BindingContext).EventURL));
        }

        private void ViewAllEventsButton_Clicked(object sender, EventArgs e)
        {
            // Events is the full event list.
            RootPage.NavigateFromMenu((int)MenuItemType.Events, true);
        }

        private void SeeAllProvidersButton_Clicked(object sender, EventArgs e)
        {
            // Providers is the full provider list.
            RootPage.NavigateFromMenu((int)MenuItemType.Providers, true);
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            // Opens the platform share sheet with the app's address, title and promotional text.
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Uri = "https://mobile-app.example/",
                Title = "Riverside Health Mobile",
                Text = "I’d like to share an app with you! With Riverside Health Mobile you can book appointments online, track your loved ones surgery, see urgent care wait times, pay your bill and more. \nDownload Now "
            });
        }

        /// <summary>
        /// Builds the whole view tree in code: a two-row header (a 45-unit blue bar and a 55-unit
        /// white bar, with the logo spanning both in the middle column), a ScrollView of bound
        /// sections, and a footer of social buttons. It also adds StringNullOrEmptyBoolConverter to
        /// the page resources so FindConverter can find it, and it sets the WelcomeViewModel
        /// binding context that StartPage relies on. Sizes follow the idiom; the carousel row, for
        /// example, is 300 tall on a tablet and 150 on a phone. Each section's header, list and
        /// "see all" button are bound to that section's has flag in the view model, so an empty
        /// section hides together.
        /// </summary>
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

            scrollController = new ScrollView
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
            root.Children.Add(scrollController);
            root.Children.Add(footer);
            Content = root;
        }

        /// <summary>
        /// Makes one footer icon: a transparent 40-unit-tall button with the given image, with the
        /// handler subscribed to Clicked.
        /// </summary>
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
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Reads a color from the application resources; the dictionary indexer throws for a key
        /// that is missing, and the cast fails if the value isn't a Color.
        /// </summary>
        private static Color ResourceColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one row for the events list. A five-row grid has a 0.35/0.65 star column split:
        /// the thumbnail spans all rows on the left, and on the right are the name (row 0), the
        /// date and time (row 1) and the Register button (row 3). Two frames wrap the grid: the
        /// inner one clips it to rounded corners, and the outer one draws the light gray border and
        /// sets the margin.
        /// </summary>
        private ContentCell CreateEventCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star) });

            var thumbnail = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill
            };
            thumbnail.SetBinding(Image.SourceProperty, "Thumbnail");
            Grid.SetColumn(thumbnail, 0);
            Grid.SetRow(thumbnail, 0);
            Grid.SetRowSpan(thumbnail, 5);
            grid.Children.Add(thumbnail);

            var eventNameLabel = new Label
            {
                TextColor = EventTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(12, 8, 0, 0),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
            eventNameLabel.SetBinding(Label.TextProperty, "EventName");
            Grid.SetRow(eventNameLabel, 0);
            Grid.SetColumn(eventNameLabel, 1);
            grid.Children.Add(eventNameLabel);

            var addToCalendar = new Button
            {
                StyleId = "AddToCalendar",
                BackgroundColor = RegisterButtonColor,
                TextColor = Color.White,
                CornerRadius = 20,
                HeightRequest = 40,
                Text = "Register",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(12, 5, 0, 0),
                Padding = new Thickness(12, 0, 12, 0)
            };
            Grid.SetColumn(addToCalendar, 1);
            Grid.SetRow(addToCalendar, 3);
            addToCalendar.Clicked += Register_Clicked;
            // The button shows only when EventURL passes the converter, which is looked up through
            // FindConverter.
            addToCalendar.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("EventURL", converter: FindConverter("StringNullOrEmptyBoolConverter")));
            grid.Children.Add(addToCalendar);

            var dateStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            Grid.SetColumn(dateStack, 1);
            Grid.SetRow(dateStack, 1);

            var dateLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(12, 0, 0, 0),
                TextColor = EventTextColor,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var dateSpan = new Span();
            // The date and time are two spans in one label; the time format begins and ends with a
            // space, which keeps it apart from the date.
            dateSpan.SetBinding(Span.TextProperty, new Binding("StartDate", stringFormat: "{0:MMM dd, yyyy}"));
            var timeSpan = new Span();
            timeSpan.SetBinding(Span.TextProperty, new Binding("StartTime", stringFormat: "{0: h:mm tt }"));
            var formattedDate = new FormattedString();
            formattedDate.Spans.Add(dateSpan);
            formattedDate.Spans.Add(timeSpan);
            dateLabel.FormattedText = formattedDate;
            dateStack.Children.Add(dateLabel);
            grid.Children.Add(dateStack);

            // IsClippedToBounds with the corner radius trims the thumbnail's square corners to the
            // rounded frame.
            var innerFrame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 12f,
                HasShadow = false,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BorderColor = Color.Transparent,
                IsClippedToBounds = true,
                Content = grid
            };

            var outerFrame = new Frame
            {
                CornerRadius = 12f,
                HasShadow = false,
                BorderColor = Color.LightGray,
                Margin = new Thickness(15, 15, 15, 5),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = innerFrame
            };

            return new ContentCell { View = outerFrame };
        }

        /// <summary>
        /// Searches the page's own resources first and then the application's, returning null if
        /// neither has the key. The as-cast also gives null when the value is not a converter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        /// <summary>
        /// Builds one news card in a frame: an italic publish date above the article name. The name
        /// label always ends with a fixed "..." span after the bound ArticleName.
        /// </summary>
        private static object CreateArticleCell()
        {
            Label dateLabel = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Italic,
                Margin = new Thickness(12, 0, 0, 0),
                TextColor = Color.FromHex("#00BBE3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("PublishDate", stringFormat: "{0:MMM dd, yyyy}"));

            Span nameSpan = new Span();
            nameSpan.SetBinding(Span.TextProperty, new Binding("ArticleName"));

            FormattedString articleText = new FormattedString();
            articleText.Spans.Add(nameSpan);
            articleText.Spans.Add(new Span { Text = "..." });

            Label nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(12, 5, 0, 0),
                FontSize = 14,
                TextColor = Color.FromHex("#004E6C"),
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = articleText
            };

            StackLayout stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            stack.Children.Add(dateLabel);
            stack.Children.Add(nameLabel);

            Frame frame = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = new Thickness(0),
                BorderColor = Color.Transparent,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = stack
            };

            ContentCell cell = new ContentCell();
            cell.View = frame;
            return cell;
        }

        /// <summary>
        /// One welcome slide: its picture with the title and description over it, and a button,
        /// shown only with a ButtonText, that opens the slide's page or link.
        /// </summary>
        class CarouselItemTemplate
        {
            /// <summary>
            /// Set when the template is created in InitializeComponent; it gives the built views
            /// access to the page's converter lookup and MoreDetails.
            /// </summary>
            public WelcomePage root;

            /// <summary>
            /// Called by DataTemplate for every slide, so each slide gets fresh views. It returns
            /// the Grid itself rather than a cell, because the carousel takes views while the
            /// collection views take cells.
            /// </summary>
            public object LoadDataTemplate()
            {
                var image = new Image { Aspect = Aspect.AspectFill };
                image.SetBinding(Image.SourceProperty, "ImageURL");
                // The image and the text stack both span two rows of a grid with default rows, so
                // the text sits on top of the picture.
                Grid.SetRowSpan(image, 2);

                var title = new Label { TextColor = Color.White, FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };
                title.SetBinding(Label.TextProperty, "Title");
                var description = new Label { TextColor = Color.White, FontSize = 16, HorizontalTextAlignment = TextAlignment.Center };
                description.SetBinding(Label.TextProperty, "Description");
                var button = new Button { TextColor = Color.White, BackgroundColor = ResourceColor("RALVEVAN_Blue"), CornerRadius = 12, HeightRequest = 35, HorizontalOptions = LayoutOptions.Center };
                button.SetBinding(Button.TextProperty, "ButtonText");
                button.SetBinding(VisualElement.IsVisibleProperty, new Binding("ButtonText", converter: root.FindConverter("StringNullOrEmptyBoolConverter")));
                button.Clicked += root.MoreDetails;

                var text = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand, Children = { title, description, button } };
                Grid.SetRowSpan(text, 2);

                var grid = new Grid { RowSpacing = 0, Margin = new Thickness(12, 6, 12, 0) };
                grid.Children.Add(image);
                grid.Children.Add(text);
                return grid;
            }
        }

        /// <summary>
        /// One home tile: its icon over its title.
        /// </summary>
        class NavItemTemplate
        {
            public WelcomePage root;

            public object LoadDataTemplate()
            {
                var icon = new Image { Aspect = Aspect.AspectFit, HeightRequest = 60 };
                icon.SetBinding(Image.SourceProperty, "Icon");
                var title = new Label { FontSize = 12, HorizontalTextAlignment = TextAlignment.Center };
                title.SetBinding(Label.TextProperty, "Title");
                // The title color comes from each menu item's TextColor property, not from a fixed
                // value.
                title.SetBinding(Label.TextColorProperty, "TextColor");

                var frame = new Frame
                {
                    BorderColor = Color.FromHex("#E3E3E3"),
                    BackgroundColor = Color.FromHex("#fdfdfd"),
                    CornerRadius = 8,
                    HasShadow = false,
                    Padding = 4,
                    Margin = 5,
                    Content = new StackLayout { Spacing = 4, Children = { icon, title } }
                };
                return new ContentCell { View = frame };
            }
        }

        /// <summary>
        /// One physician: picture, name and specialty, and a BOOK button that books online or
        /// calls, as BookButton_Clicked decides.
        /// </summary>
        class PhysicianItemTemplate
        {
            /// <summary>
            /// Needed so the BOOK button can subscribe the page's BookButton_Clicked.
            /// </summary>
            public WelcomePage root;

            public object LoadDataTemplate()
            {
                var picture = new Image { Aspect = Aspect.AspectFill, HeightRequest = 90 };
                picture.SetBinding(Image.SourceProperty, "PictureURL");
                var name = new Label { FontSize = 13, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
                name.SetBinding(Label.TextProperty, "PhysicianName");
                var specialty = new Label { FontSize = 11, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
                specialty.SetBinding(Label.TextProperty, "PrimarySpecialtiesBoardCertified");
                var book = new Button { Text = "BOOK", TextColor = Color.White, BackgroundColor = ResourceColor("RALVEVAN_Blue"), CornerRadius = 12, HeightRequest = 30, Padding = 0 };
                // The button's binding context is the physician shown in the cell, and
                // BookButton_Clicked reads it from there.
                book.Clicked += root.BookButton_Clicked;

                var frame = new Frame
                {
                    BackgroundColor = Color.White,
                    CornerRadius = 12,
                    HasShadow = false,
                    Padding = 0,
                    IsClippedToBounds = true,
                    Content = new StackLayout { Spacing = 2, Children = { picture, name, specialty, book } }
                };
                return new ContentCell { View = frame };
            }
        }

        /// <summary>
        /// Supplies event rows by calling the page's CreateEventCell, which needs the instance for
        /// FindConverter and Register_Clicked.
        /// </summary>
        class EventItemTemplate
        {
            public WelcomePage root;

            public object LoadDataTemplate() => root.CreateEventCell();
        }

        /// <summary>
        /// Supplies news cards from the static CreateArticleCell.
        /// </summary>
        class NewsItemTemplate
        {
            public WelcomePage root;

            public object LoadDataTemplate() => CreateArticleCell();
        }
    }
}
