/*
 * List cell that, on each binding-context change, runs the base handling and then casts the new
 * context to HomeMenuItem; a context of another type makes the cast throw.
 */
using Xamarin.Forms;

namespace ElvaRa.Models
{
    class MenuItemViewCell : ViewCell 
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var item = (HomeMenuItem)this.BindingContext;
        }
    }
}
