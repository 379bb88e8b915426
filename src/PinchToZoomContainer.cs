using System;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace ElvaRa
{
    public class PinchToZoomContainer : ContentView
    {
        double currentScale = 1;
        double startScale;
        double xOffset = 0;
        double yOffset = 0;

        /// <summary>
        /// Pinch zoom is set up only when the platform supports it. On UWP the view still wraps its
        /// content but does not zoom.
        /// </summary>
        public PinchToZoomContainer()
        {
            //PinchGestureRecognizer is not supported on Windows
            if (Device.RuntimePlatform == "UWP")
            {
                return;
            }

            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // The scale at the start of the gesture is the baseline for every Running update.
                // Moving the anchor to the top-left corner makes the translation math below work
                // from the content's origin rather than its centre.
                startScale = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // Zooming out below 1 is not allowed, so content can never shrink smaller than its
                // natural size.
                currentScale = Math.Max(1, currentScale);

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                double renderedX = Content.X + xOffset;
                // This converts the rendered offset into a fraction of the container's size, so it
                // can be subtracted from ScaleOrigin, which is also relative.
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate.
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }

    public static class ClampExtension
    {
        /// <summary>
        /// Values outside the range are replaced by the nearer bound. The code assumes min ≤ max;
        /// if min is greater, the result is min.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }
    }

}
