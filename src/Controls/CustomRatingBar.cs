/*
 * Draws a rating as a horizontal row of star buttons, one per MaxStars, filled up to the rounded
 * Rating. Build recreates the buttons when MaxStars changes, and Paint only rewrites their text
 * when Rating changes, so the buttons from Build must exist before Paint can show anything. A
 * click sets Rating, which repaints through the property-changed callback and, being two-way,
 * flows back to a bound source.
 */
using System;
using Xamarin.Forms;

namespace ElvaRa.Controls
{
    /// <summary>
    /// A row of MaxStars stars with the first Rating ones filled. Unless IsReadonly, tapping a
    /// star sets Rating to its number and raises RatingChanged.
    /// </summary>
    public class CustomRatingBar : StackLayout
    {
        public static readonly BindableProperty RatingProperty = BindableProperty.Create(nameof(Rating), typeof(float), typeof(CustomRatingBar), 0f, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CustomRatingBar)b).Paint());
        public static readonly BindableProperty MaxStarsProperty = BindableProperty.Create(nameof(MaxStars), typeof(int), typeof(CustomRatingBar), 5, propertyChanged: (b, o, n) => ((CustomRatingBar)b).Build());

        public CustomRatingBar()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
            Build();
        }

        public float Rating
        {
            get => (float)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public int MaxStars
        {
            get => (int)GetValue(MaxStarsProperty);
            set => SetValue(MaxStarsProperty, value);
        }

        public bool IsReadonly { get; set; }
        public bool IsSmallStyle { get; set; }

        public event EventHandler<float> RatingChanged;

        void Build()
        {
            Children.Clear();
            for (var star = 1; star <= MaxStars; star++)
            {
                // Copying the loop variable gives each click handler its own star number; without
                // the copy, every handler would see the loop's final value.
                var number = star;
                var button = new Button { BackgroundColor = Color.Transparent, Padding = 0 };
                button.Clicked += (s, e) =>
                {
                    // IsReadonly is read at tap time, so changing it later takes effect without a
                    // rebuild.
                    if (IsReadonly)
                        return;
                    Rating = number;
                    // The event fires on every tap, even when the tapped star equals the current
                    // Rating and no property change is raised.
                    RatingChanged?.Invoke(this, Rating);
                };
                Children.Add(button);
            }
            Paint();
        }

        void Paint()
        {
            // Star i (zero-based) is filled while i < Math.Round(Rating), which rounds halves to
            // even: 2.5 fills 2 stars and 3.5 fills 4. A Rating above MaxStars fills all stars,
            // and zero or below fills none.
            for (var star = 0; star < Children.Count; star++)
                ((Button)Children[star]).Text = star < Math.Round(Rating) ? "★" : "☆";
        }
    }
}
