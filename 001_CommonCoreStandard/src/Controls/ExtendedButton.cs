/*
 * Plain Button subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class ExtendedButton : Button
    {
        public ExtendedButton() { }
    }
}
