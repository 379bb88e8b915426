/*
 * Wraps any item with a selection flag; IsSelected starts true, so new wrappers count as selected.
 */
namespace ElvaRa.Models
{
    public class SelectableItemWrapper<T>
    {
        public T Item { get; set; }

        public bool IsSelected { get; set; } = true;
    }
}
