// Stand-in for the AiForms collection views (assembly CollectionView). Without their native
// renderers they are plain Xamarin.Forms list views that hold the grid and row settings set on
// them.
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public enum GridType
    {
        UniformGrid,
        AutoSpacingGrid
    }

    public class ContentCell : ViewCell
    {
    }

    public class CollectionView : ListView
    {
        public Color TouchFeedbackColor { get; set; }
    }

    public class GridCollectionView : CollectionView
    {
        public GridType GridType { get; set; }
        public int PortraitColumns { get; set; } = 2;
        public int LandscapeColumns { get; set; } = 2;
        public double ColumnHeight { get; set; }
        public double ColumnSpacing { get; set; }
        public double RowSpacing { get; set; }
    }

    public class HCollectionView : CollectionView
    {
        public double ColumnWidth { get; set; }
        public double Spacing { get; set; }
        public bool IsInfinite { get; set; }
    }
}
