// Stand-in for the Xamarin.FFImageLoading.Transformations package (not served here): the transformations the app puts on its images (kept as settings; this host draws no images).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }

    public class TintTransformation : ITransformation
    {
        public TintTransformation(string hexColor)
        {
            HexColor = hexColor;
        }

        public string HexColor { get; set; }
        public bool EnableSolidColor { get; set; }
    }
}
