/*
 * Subclasses Frame without adding any members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class ExtendedFrame : Frame
    {
        public ExtendedFrame()
        {
        }
    }
}
