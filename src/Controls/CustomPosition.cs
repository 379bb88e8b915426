using Xamarin.Forms.Maps;

namespace ElvaRa.Controls
{
    /// <summary>
    /// A map centre with the radius in miles shown around it.
    /// </summary>
    public class CustomPosition
    {
        public CustomPosition(Position position, double radius)
        {
            Position = position;
            Radius = radius;
        }

        public Position Position { get; }
        public double Radius { get; }
    }
}
