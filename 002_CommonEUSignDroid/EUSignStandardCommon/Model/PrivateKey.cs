namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// A key file. Login and ServerUrl tie a stored key to the user and server it was
    /// imported for.
    /// </summary>
    public class PrivateKey : KeyBase
    {
        public byte[] KeyData { get; set; }

        public string Login { get; set; }

        public string ServerUrl { get; set; }
    }
}
