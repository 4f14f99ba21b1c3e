// Stand-in for the Xamarin.Essentials package (its .NET Standard build throws on this host): a clipboard that keeps its text in memory.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        private static string _text;

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }
}
