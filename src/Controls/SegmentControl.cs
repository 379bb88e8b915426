/*
 * Shows MyText's ';'-separated names as equal-width buttons and tracks the selected one by index.
 * Build recreates the buttons whenever MyText changes. Select records a tapped index and notifies
 * listeners. Paint recolours every button from SelectedSegment and TintColor. Build, Select and
 * TintColor changes all end in Paint, so the colours follow the current state.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace ElvaRa.Controls
{
    /// <summary>
    /// A row of segments named by MyText, separated by ';'. Tapping one selects it and raises
    /// SelectedSegmentChanged with its index.
    /// </summary>
    public class SegmentControl : ContentView
    {
        public static readonly BindableProperty MyTextProperty = BindableProperty.Create(nameof(MyText), typeof(string), typeof(SegmentControl), null, propertyChanged: (b, o, n) => ((SegmentControl)b).Build());
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentControl), Color.Default, propertyChanged: (b, o, n) => ((SegmentControl)b).Paint());

        readonly StackLayout segments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SegmentControl()
        {
            Content = segments;
        }

        public string MyText
        {
            get => (string)GetValue(MyTextProperty);
            set => SetValue(MyTextProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        /// <summary>
        /// Starts at 0, so the first segment shows as selected before any tap. It is kept across
        /// rebuilds of the segments.
        /// </summary>
        public int SelectedSegment { get; private set; }

        public event EventHandler<int> SelectedSegmentChanged;

        void Build()
        {
            segments.Children.Clear();
            // "Day;Week;Month" gives three segments, and doubled or trailing separators give
            // segments with no text.
            foreach (var name in (MyText ?? "").Split(';'))
            {
                var segment = new Button { Text = name, HorizontalOptions = LayoutOptions.FillAndExpand };
                // The index is looked up at tap time, not captured, so it is the button's position
                // in the current row.
                segment.Clicked += (s, e) => Select(segments.Children.IndexOf(segment));
                segments.Children.Add(segment);
            }
            Paint();
        }

        void Select(int index)
        {
            // Tapping the segment that is already selected changes nothing and raises no event.
            if (index == SelectedSegment)
                return;
            SelectedSegment = index;
            Paint();
            SelectedSegmentChanged?.Invoke(this, index);
        }

        void Paint()
        {
            foreach (var segment in segments.Children.Cast<Button>())
            {
                var selected = segments.Children.IndexOf(segment) == SelectedSegment;
                segment.BackgroundColor = selected ? TintColor : Color.White;
                // Unselected segments invert the scheme: white background with tinted text.
                segment.TextColor = selected ? Color.White : TintColor;
            }
        }
    }
}
