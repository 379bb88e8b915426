using ElvaRa.Services;
using AiForms.Renderers;
using Xamarin.Forms;

namespace ElvaRa.Views
{
    public partial class WelcomePage : ContentPage
    {
        /// <summary>
        /// Builds one news row: the italic publish date sits above the article name, which always
        /// ends in "...". The cell binds to PublishDate and ArticleName on its binding context.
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
            // Formats the date in the current culture, so a date such as 2023-03-05 shows as "Mar
            // 05, 2023".
            dateLabel.SetBinding(Label.TextProperty, new Binding("PublishDate", stringFormat: "{0:MMM dd, yyyy}"));

            Span nameSpan = new Span();
            nameSpan.SetBinding(Span.TextProperty, new Binding("ArticleName"));

            FormattedString articleText = new FormattedString();
            articleText.Spans.Add(nameSpan);
            // The ellipsis is a fixed second span, so it shows after the name even when the name
            // is short or empty.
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

            // Zero padding and a transparent border leave the 12-unit margins on the labels as the
            // only inset.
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
    }
}
