// Stand-in for PanCardView's carousel. Without its renderer it is a plain view that shows the
// selected item through the item template; the selected index wraps around the items.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CardsView), null, propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null, propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected(), coerceValue: (b, v) => ((CardsView)b).Wrap((int)v));

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        object SelectedItem => ItemsSource != null && SelectedIndex < ItemsSource.Count ? ItemsSource[SelectedIndex] : null;

        /// <summary>
        /// Both are only stored and never read in this stub, so setting them changes nothing,
        /// whereas PanCardView's own properties drive its interaction and swiping.
        /// </summary>
        public bool IsAutoInteractionRunning { get; set; }
        public double VerticalSwipeThresholdDistance { get; set; }

        private int Wrap(int index)
        {
            var count = ItemsSource?.Count ?? 0;
            return count == 0 ? 0 : ((index % count) + count) % count;
        }

        private void ShowSelected()
        {
            var item = SelectedItem;
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var view = (View)ItemTemplate.CreateContent();
            view.BindingContext = item;
            Content = view;
        }
    }

    public class CarouselView : CardsView
    {
    }
}
