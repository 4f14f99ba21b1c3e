using Realms;
using Common.CoreStandard.Repository;

namespace Common.CoreStandard.Helpers
{
    public class RealmHelper
    {
        /// <summary>
        /// Each call opens a Realm with the same configuration.
        /// </summary>
        public static Realm GetInstance()
        {
            return Realm.GetInstance(getConfiguration());
        }

        private static RealmConfiguration getConfiguration()
        {
            var config = new RealmConfiguration()
            {
                SchemaVersion = 1,
                // Placeholder: supply the application's 64-byte encryption key.
                EncryptionKey = new byte[64]
            };
            return config;
        }
    }
}
