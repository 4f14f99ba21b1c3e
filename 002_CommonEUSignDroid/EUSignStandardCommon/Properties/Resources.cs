using System.Globalization;
using System.Resources;
using EUSignStandardCommon.Model;

namespace EUSignStandardCommon.Properties
{
    /// <summary>
    /// The library's strings (Resources.resx). The app sets Culture to its own language.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("EUSignStandardCommon.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        internal static string EnterPrivateKeyPassword => ResourceManager.GetString(nameof(EnterPrivateKeyPassword), Culture);

        internal static string Password => ResourceManager.GetString(nameof(Password), Culture);

        /// <summary>
        /// The text of an EUError is the resource named after the value.
        /// </summary>
        internal static string GetErrorText(EUError error)
        {
            return ResourceManager.GetString(error.ToString(), Culture) ?? error.ToString();
        }
    }
}
