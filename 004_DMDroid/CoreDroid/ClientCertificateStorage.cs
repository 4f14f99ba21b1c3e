// Common.CoreDroid (the project's Android base library, missing from the repository): the client certificates
// of the connections, one per service address, kept in a file of the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using Newtonsoft.Json;

namespace Common.CoreDroid
{
    /// <summary>
    /// Each method reloads the whole file, edits the list and writes it back under one static lock,
    /// so calls from any instances in this process do not interleave their reads and writes.
    /// </summary>
    public class ClientCertificateStorage : IClientCertificateStorage
    {
        private static readonly object _lock = new object();

        public ClientCertificate FindCertificateForService(string url)
        {
            lock (_lock)
            {
                // The address match ignores case; the result is the first match, or the default
                // when the file is absent or holds no match.
                return load().FirstOrDefault(c => string.Equals(c.ServerUrl, url, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void Save(ClientCertificate certificate)
        {
            lock (_lock)
            {
                var certificates = load();
                // Removing the old entries before adding keeps at most one entry per address, so
                // saving again for the same address replaces that entry.
                certificates.RemoveAll(c => string.Equals(c.ServerUrl, certificate.ServerUrl, StringComparison.OrdinalIgnoreCase));
                certificates.Add(certificate);
                store(certificates);
            }
        }

        public void Delete(string url)
        {
            lock (_lock)
            {
                var certificates = load();
                // The file is rewritten only when something was removed; deleting an unknown
                // address leaves it as it was.
                if (certificates.RemoveAll(c => string.Equals(c.ServerUrl, url, StringComparison.OrdinalIgnoreCase)) > 0)
                {
                    store(certificates);
                }
            }
        }

        private static string path()
        {
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "client_certificates.json");
        }

        private static List<ClientCertificate> load()
        {
            var file = path();
            if (!File.Exists(file))
            {
                return new List<ClientCertificate>();
            }
            // A file whose content deserializes to null still yields an empty list, so callers can
            // always add to the result.
            return JsonConvert.DeserializeObject<List<ClientCertificate>>(File.ReadAllText(file)) ?? new List<ClientCertificate>();
        }

        private static void store(List<ClientCertificate> certificates)
        {
            // The whole file is overwritten with the full list each time.
            File.WriteAllText(path(), JsonConvert.SerializeObject(certificates));
        }
    }
}
