// Stand-in for the Xamarin.FFImageLoading package (not served here): the contract of an image transformation.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
