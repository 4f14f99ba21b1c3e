/*
 * Subclasses the Xamarin.Forms ViewCell and adds nothing; its constructor is empty.
 */
using Xamarin.Forms;

namespace DM.Controls
{
    public class NonHighlightViewCell: ViewCell
    {
        public NonHighlightViewCell()
        {
        }
    }
}
