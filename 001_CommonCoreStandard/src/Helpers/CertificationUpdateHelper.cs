/*
 * Chooses and loads the list of certification centres (KCC) used for signing, depending on the
 * configured IT version. For recent versions, or when no version is set, it asks the repository
 * for newer certification files and saves them to settings. It then downloads the CA list and the
 * certificate bundle into the app data folder and parses the list. When the version is older, or
 * no CA list file is returned, it defers to SignatureManager.GetKCCs.
 */
using EUSignStandardCommon;
using EUSignStandardCommon.Model;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Common.CoreStandard.Helpers
{
    public class CertificationUpdateHelper
    {
        private const string CAS_NAME = "CAs.json";
        private const string CACERTIFICATES_NAME = "CACertificates.p7b";

        public async static Task<System.Collections.Generic.List<KCC>> UpdateCertification()
        {
            CertificationFileModel certFilesUpdate = new CertificationFileModel();

            var itVersion = Settings.ItVersion;
            // An empty version counts as new enough. Otherwise the compacted forms of the stored
            // version and of 2020.04 are compared.
            bool useAllowedCAsFile = string.IsNullOrEmpty(itVersion) || itVersion.StringToCompactedVersion() >= "2020.04".StringToCompactedVersion();

            if (useAllowedCAsFile)
            {
                certFilesUpdate = await Repository.KCCRepository.GetKCCs(Settings.CurrentCertificationFile?.VersionCas, Settings.CurrentCertificationFile?.VersionCert);
                // Settings are replaced only when the reply carries a certificate file, so a reply
                // without one keeps the stored versions.
                if (certFilesUpdate != null && certFilesUpdate?.FileCert != null)
                    Settings.CurrentCertificationFile = certFilesUpdate;
            }

            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            if (useAllowedCAsFile && !string.IsNullOrEmpty(certFilesUpdate?.FileCas))
            {
                // The download URLs come from Settings.CurrentCertificationFile, which was
                // replaced above only when FileCert was present.
                var casPath = await FileDownloader.DownloadFile(folderPath, CAS_NAME, Settings.CurrentCertificationFile?.FileCas.GetFileUrl());

                var cACertificatesPath = await FileDownloader.DownloadFile(folderPath, CACERTIFICATES_NAME, Settings.CurrentCertificationFile?.FileCert.GetFileUrl());
                string allowedCAsString = File.ReadAllText(casPath);
                return JsonConvert.DeserializeObject < System.Collections.Generic.List<KCC>>(allowedCAsString);

            }

            return SignatureManager.GetKCCs(useAllowedCAsFile, certFilesUpdate?.FileCas, folderPath); 

         }
    }
}
