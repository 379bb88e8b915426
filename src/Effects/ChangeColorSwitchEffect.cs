/*
 * Attached properties that colour a Switch directly. Setting TrueColor or ThumbColor copies the
 * value into the switch's OnColor or ThumbColor through a property-changed callback. FalseColor
 * has no callback and is only stored for GetFalseColor to read back.
 */
using Xamarin.Forms;

namespace ElvaRa.Effects
{
    /// <summary>
    /// Colours a switch: TrueColor for its track when on, ThumbColor for its thumb. FalseColor is
    /// kept for platforms that colour the track when off.
    /// </summary>
    public static class ChangeColorSwitchEffect
    {
        /// <summary>
        /// The cast requires the target to be a Switch; on any other BindableObject, setting the
        /// property throws InvalidCastException. The callback runs only when the value actually
        /// changes, so setting Color.Default on a fresh switch leaves OnColor untouched.
        /// </summary>
        public static readonly BindableProperty TrueColorProperty = BindableProperty.CreateAttached("TrueColor", typeof(Color), typeof(ChangeColorSwitchEffect), Color.Default, propertyChanged: (b, o, n) => ((Switch)b).OnColor = (Color)n);
        public static readonly BindableProperty FalseColorProperty = BindableProperty.CreateAttached("FalseColor", typeof(Color), typeof(ChangeColorSwitchEffect), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.CreateAttached("ThumbColor", typeof(Color), typeof(ChangeColorSwitchEffect), Color.Default, propertyChanged: (b, o, n) => ((Switch)b).ThumbColor = (Color)n);

        public static Color GetTrueColor(BindableObject view) => (Color)view.GetValue(TrueColorProperty);
        public static void SetTrueColor(BindableObject view, Color value) => view.SetValue(TrueColorProperty, value);
        public static Color GetFalseColor(BindableObject view) => (Color)view.GetValue(FalseColorProperty);
        public static void SetFalseColor(BindableObject view, Color value) => view.SetValue(FalseColorProperty, value);
        public static Color GetThumbColor(BindableObject view) => (Color)view.GetValue(ThumbColorProperty);
        public static void SetThumbColor(BindableObject view, Color value) => view.SetValue(ThumbColorProperty, value);
    }
}
