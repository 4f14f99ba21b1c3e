using System.Collections.Generic;
using EUSignStandardCommon.Model;

namespace EUSignStandardCommon.Interfaces
{
    /// <summary>
    /// The platform's store of imported key files, obtained through DependencyService. Keys are
    /// kept per user (login) and server.
    /// </summary>
    public abstract class EUStorageBase
    {
        public abstract IEnumerable<PrivateKey> FindKeys(string login, string serverUrl);

        public abstract void Save(PrivateKey privateKey);

        public abstract void Delete(string name, string login, string serverUrl);
    }
}
