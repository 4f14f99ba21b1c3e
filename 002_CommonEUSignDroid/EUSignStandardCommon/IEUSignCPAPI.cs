namespace Common.EUSignStandard
{
    /// <summary>
    /// Codes shared by the platform wrappers of the signing library.
    /// </summary>
    public class IEUSignCPAPI
    {
        public const int EU_ERROR_NONE = 0;
    }
}
