/*
 * Subclasses the Xamarin.Forms ListView and adds nothing; its constructor is empty.
 */
using Xamarin.Forms;

namespace DM.Controls
{
    public class NonSelectableListView: ListView
    {
        public NonSelectableListView()
        {
        }
    }
}
