/*
 * Opens a Realm database with a configuration rebuilt on every call, at schema version 1 and with
 * a 64-byte encryption key.
 */
using Realms;
using Common.CoreStandard.Repository;

namespace Common.CoreStandard.Helpers
{
    public class RealmHelper
    {
        public static Realm GetInstance()
        {
            return Realm.GetInstance(getConfiguration());
        }

        private static RealmConfiguration getConfiguration()
        {
            return new RealmConfiguration()
            {
                SchemaVersion = 1,
                // Placeholder: supply the application's 64-byte encryption key.
                EncryptionKey = new byte[64]
            };
        }
    }
}
