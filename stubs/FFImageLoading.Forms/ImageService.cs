// Stand-in for the Xamarin.FFImageLoading package (not served here): its root namespace, which 003 imports; nothing in it is called.
namespace FFImageLoading
{
    public static class ImageService
    {
    }
}
