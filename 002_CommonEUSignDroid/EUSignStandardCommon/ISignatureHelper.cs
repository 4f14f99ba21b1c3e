namespace EUSignStandardCommon
{
    /// <summary>
    /// Platform service, obtained through DependencyService.
    /// </summary>
    public interface ISignatureHelper
    {
        /// <summary>
        /// The folder where the user's key files are kept.
        /// </summary>
        string GetSignatureHomeDirectory();
    }
}
