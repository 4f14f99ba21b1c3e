namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// Failures reported without a library message. The readable text is the string resource
    /// of the same name (see EUResultBase).
    /// </summary>
    public enum EUError
    {
        PrivateKeyNotLoaded,
        SignNotCreated,
        NoPrivateKeysFound,
        CantStartSecureClient
    }
}
