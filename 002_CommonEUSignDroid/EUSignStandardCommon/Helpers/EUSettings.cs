using EUSignStandardCommon.Model;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EUSignStandardCommon.Helpers
{
    /// <summary>
    /// The signing settings, kept in the app's preferences. Objects are stored as JSON.
    /// </summary>
    public static class EUSettings
    {
        private const string NeedResetSettingsKey = "EUSettings.NeedResetSettings";
        private const string IsOfflineModeKey = "EUSettings.IsOfflineMode";
        private const string CertificationCenterKey = "EUSettings.CertificationCenter";
        private const string UseHardwareKeyKey = "EUSettings.UseHardwareKey";
        private const string PrivateKeyNameKey = "EUSettings.PrivateKeyName";
        private const string HardwareKeyKey = "EUSettings.HardwareKey";

        /// <summary>
        /// Tells the platform repository to pass the settings to the library again; it clears
        /// the flag once they were applied. True until they were applied once, and again after
        /// the certification centre or the offline mode changed.
        /// </summary>
        public static bool NeedResetSettings
        {
            get { return getBool(NeedResetSettingsKey, true); }
            set { Preferences.Set(NeedResetSettingsKey, value.ToString()); }
        }

        public static bool IsOfflineMode
        {
            get { return getBool(IsOfflineModeKey, false); }
            set
            {
                if (value != IsOfflineMode)
                {
                    NeedResetSettings = true;
                }
                Preferences.Set(IsOfflineModeKey, value.ToString());
            }
        }

        /// <summary>
        /// Null until a centre was chosen.
        /// </summary>
        public static KCC CertificationCenter
        {
            get { return getObject<KCC>(CertificationCenterKey); }
            set
            {
                var json = value == null ? string.Empty : JsonConvert.SerializeObject(value);
                if (json != Preferences.Get(CertificationCenterKey, string.Empty))
                {
                    NeedResetSettings = true;
                }
                Preferences.Set(CertificationCenterKey, json);
            }
        }

        public static bool UseHardwareKey
        {
            get { return getBool(UseHardwareKeyKey, false); }
            set { Preferences.Set(UseHardwareKeyKey, value.ToString()); }
        }

        /// <summary>
        /// The name of the chosen stored key file.
        /// </summary>
        public static string PrivateKeyName
        {
            get { return Preferences.Get(PrivateKeyNameKey, string.Empty); }
            set { Preferences.Set(PrivateKeyNameKey, value ?? string.Empty); }
        }

        /// <summary>
        /// The chosen hardware key; null until one was chosen.
        /// </summary>
        public static HardwareKey HardwareKey
        {
            get { return getObject<HardwareKey>(HardwareKeyKey); }
            set { Preferences.Set(HardwareKeyKey, value == null ? string.Empty : JsonConvert.SerializeObject(value)); }
        }

        private static bool getBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(Preferences.Get(key, string.Empty), out value) ? value : defaultValue;
        }

        private static T getObject<T>(string key) where T : class
        {
            var json = Preferences.Get(key, string.Empty);
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
