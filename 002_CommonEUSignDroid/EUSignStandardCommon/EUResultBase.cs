using EUSignStandardCommon.Model;
using EUSignStandardCommon.Properties;

namespace EUSignStandardCommon
{
    /// <summary>
    /// Outcome of a library call. A failure carries a readable Error: the library's message,
    /// or the text of an EUError.
    /// </summary>
    public class EUResultBase
    {
        public EUResultBase()
        {
        }

        public EUResultBase(EUError error) : this(Resources.GetErrorText(error))
        {
        }

        public EUResultBase(string error)
        {
            Error = error;
        }

        public bool Success { get; set; }

        public string Error { get; set; }
    }
}
