/*
 * Extends the shared settings class with role constants, feature flags and a delegated user kept
 * as JSON in Xamarin.Essentials Preferences. Reading DelegatedUser deserializes the stored JSON.
 * If nothing usable is stored, it returns a new user built from the base class's current UserName
 * and UserId. Writing serializes the value back under one key.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;

using model = DM.Model;

namespace DM.Helpers
{
    public class Settings : Common.CoreStandard.Helpers.Settings
    {
        public enum ITObject { IT_Enterprise = 0, Master = 1 }
        
        public const string CoExecutorRole = "COEXECUTOR";
        public const string ObserverRole = "OBSERVER";

        public const ITObject ItObject = ITObject.IT_Enterprise;
        const string _delegatedUserKey = "KEY_DELEGATED_USER";
        
        #region Настройки устройства
        public static model.DelegatedUser DelegatedUser
        {
            get
            {
                model.DelegatedUser User = null;
                // A null default means a missing key yields null, which the whitespace check then
                // treats as absent.
                string json = Preferences.Get(_delegatedUserKey, null);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    User = JsonConvert.DeserializeObject<model.DelegatedUser>(json);
                }

                // Covers both a missing key and JSON that deserializes to null.
                if (User == null)
                {
                    User = new model.DelegatedUser();
                    User.Name = Common.CoreStandard.Helpers.Settings.UserName;
                    User.UserId = Common.CoreStandard.Helpers.Settings.UserId;
                }
                   

                return User;
            }
            set
            {
                // Assigning null stores the text null, so the next read falls back to the current
                // user.
                Preferences.Set(_delegatedUserKey, JsonConvert.SerializeObject(value));
            }
        }

        public static bool UseTasksActions { get; set; }
        public static bool ExistHelper { get; set; }
        #endregion
    }
}
