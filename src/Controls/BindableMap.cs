/*
 * Mirrors the bound MapPins collection into the map's inherited Pins and recentres the map
 * whenever MapPosition is set. Assigning MapPins moves the change handler from the old collection
 * to the new one and then copies at once. The map is therefore right both after a swap and after
 * later adds or removes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ElvaRa.Controls
{
    /// <summary>
    /// A map whose pins and centre can be bound: the map's pins follow MapPins, including later
    /// changes to that collection, and it moves to MapPosition whenever that is set.
    /// </summary>
    public class BindableMap : Map
    {
        public static readonly BindableProperty MapPinsProperty = BindableProperty.Create(nameof(MapPins), typeof(ObservableCollection<CustomPin>), typeof(BindableMap), null, propertyChanged: OnMapPinsChanged);
        public static readonly BindableProperty MapPositionProperty = BindableProperty.Create(nameof(MapPosition), typeof(CustomPosition), typeof(BindableMap), null, propertyChanged: OnMapPositionChanged);

        public ObservableCollection<CustomPin> MapPins
        {
            get => (ObservableCollection<CustomPin>)GetValue(MapPinsProperty);
            set => SetValue(MapPinsProperty, value);
        }

        public CustomPosition MapPosition
        {
            get => (CustomPosition)GetValue(MapPositionProperty);
            set => SetValue(MapPositionProperty, value);
        }

        static void OnMapPinsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = (BindableMap)bindable;
            // Unhooking the replaced collection keeps its later changes from rewriting this map's
            // pins.
            if (oldValue is ObservableCollection<CustomPin> oldPins)
                oldPins.CollectionChanged -= map.OnPinsCollectionChanged;
            if (newValue is ObservableCollection<CustomPin> newPins)
                newPins.CollectionChanged += map.OnPinsCollectionChanged;
            // The handler is called directly with null arguments, which it never reads. This
            // copies the pins even when the new collection raises no event, and a null MapPins
            // leaves the map with no pins.
            map.OnPinsCollectionChanged(null, null);
        }

        void OnPinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The handler rebuilds from scratch instead of applying the event's added and removed
            // items, so every kind of change, Reset included, gives the same result.
            Pins.Clear();
            if (MapPins != null)
                foreach (var pin in MapPins)
                    Pins.Add(pin);
        }

        static void OnMapPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Radius is taken as miles. A null MapPosition is ignored, so the map stays where it
            // was.
            if (newValue is CustomPosition position)
                ((BindableMap)bindable).MoveToRegion(MapSpan.FromCenterAndRadius(position.Position, Distance.FromMiles(position.Radius)));
        }
    }
}
