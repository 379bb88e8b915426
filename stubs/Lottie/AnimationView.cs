// Stand-in for Lottie.Forms. No animation is played here: the view holds the animation it would
// play, and Click raises OnClick as a tap on the native view does.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), null);

        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool AutoPlay { get; set; }
        public bool Loop { get; set; }
        public bool HardwareAcceleration { get; set; }
        public string ImageAssetsFolder { get; set; }

        public event EventHandler OnClick;

        public void Click()
        {
            OnClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
