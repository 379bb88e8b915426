using System;
using Xamarin.Forms;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Controls;
using AiForms.Renderers;

namespace ElvaRa.Views
{
    public partial class WelcomePage : ContentPage
    {
        private bool _isFromContinueClick = false;
        private bool _isSignInClicked = false;

        private static readonly Color EventTextColor = Color.FromHex("#00A3DA");
        private static readonly Color RegisterButtonColor = Color.FromHex("#62C3EB");

        /// <summary>
        /// Each call builds a fresh view tree. Its bindings resolve against the event item set as
        /// the cell's BindingContext.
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
            // The last row takes whatever height is left, which keeps the Auto rows packed at the
            // top.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // A 35/65 star split, so on a 300-unit-wide card the picture gets 105 units and the
            // text 195.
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
            // Spanning all five rows lets the picture cover the full card height in the left
            // column.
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
            // Whether Register shows depends on EventURL as mapped by the converter found under
            // this key.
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
            dateSpan.SetBinding(Span.TextProperty, new Binding("StartDate", stringFormat: "{0:MMM dd, yyyy}"));
            var timeSpan = new Span();
            // The spaces inside the format keep the time from running into the date. Both spans
            // share one label, so "{0: h:mm tt }" renders as " 9:05 PM ".
            timeSpan.SetBinding(Span.TextProperty, new Binding("StartTime", stringFormat: "{0: h:mm tt }"));
            var formattedDate = new FormattedString();
            formattedDate.Spans.Add(dateSpan);
            formattedDate.Spans.Add(timeSpan);
            dateLabel.FormattedText = formattedDate;
            dateStack.Children.Add(dateLabel);
            grid.Children.Add(dateStack);

            // The inner frame clips the grid to its rounded corners, so the AspectFill thumbnail
            // cannot paint past them. The outer frame draws the gray border and the spacing
            // between cards.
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
        /// Page resources are searched before application resources, so a page entry overrides an
        /// app entry with the same key. Returns null when the key is absent in both or its value is
        /// not an IValueConverter.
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
    }
}
