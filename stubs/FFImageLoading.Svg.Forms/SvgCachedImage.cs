// Stand-in for the Xamarin.FFImageLoading.Svg.Forms package (not served here): the SVG image view, a CachedImage.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
