// Common.CoreDroid (the project's Android base library, missing from the repository): the platform's language
// for its own controls.
using System.Globalization;
using System.Threading;
using Common.CoreStandard.Interfaces;

namespace Common.CoreDroid
{
    public class Localize : ILocalize
    {
        public void SetLocale(string culture)
        {
            var cultureInfo = new CultureInfo(culture);
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
