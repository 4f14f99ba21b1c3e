namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// A private key the library can read: a key file (PrivateKey) or a key on a hardware
    /// token (HardwareKey).
    /// </summary>
    public abstract class KeyBase
    {
        public string Name { get; set; }
    }
}
