/*
 * Subclasses ViewCell without adding any members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class ExtendedCell : ViewCell
    {
        public ExtendedCell()
        {
        }
    }
}
