// Stand-in for the ZXing.Net.Mobile package (not served here): the scanner's options.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }
}
