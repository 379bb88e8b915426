/*
 * Pairs any item of type T with a Color stored in FrameColor; it holds no logic.
 */
using ElvaRa.Helpers;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class CallItemWrapper<T> 
    {
        public Color FrameColor { get; set; }
        public T Item { get; set; }
    }
}
