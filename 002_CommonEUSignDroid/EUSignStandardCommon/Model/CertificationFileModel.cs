namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// The server's reply about its CA list and CA certificates: the stored file names and
    /// their versions.
    /// </summary>
    public class CertificationFileModel
    {
        public string FileCas { get; set; }

        public string FileCert { get; set; }

        public string VersionCas { get; set; }

        public string VersionCert { get; set; }
    }
}
