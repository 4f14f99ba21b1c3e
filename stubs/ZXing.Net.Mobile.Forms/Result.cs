// Stand-in for the ZXing.Net package's scan result (ZXing.Net.Mobile is not served here): the text of a read code.
namespace ZXing
{
    public class Result
    {
        public Result(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
