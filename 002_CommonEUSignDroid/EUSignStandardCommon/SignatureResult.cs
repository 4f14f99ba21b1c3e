/*
 * Carries the outcome of a signing or verifying call: a failure built from an error text or an
 * error object through the base class, or a success that holds the signature and its signer's
 * details.
 */
using EUSignStandardCommon.Model;

namespace EUSignStandardCommon
{
    /// <summary>
    /// A created or verified signature (base64) with its signer's details.
    /// </summary>
    public class SignatureResult : EUResultBase
    {
        public SignatureResult(string error) : base(error)
        {
        }

        public SignatureResult(EUError error) : base(error)
        {
        }

        /// <summary>
        /// The success path sets Success itself because no base constructor is called with an error
        /// here.
        /// </summary>
        public SignatureResult(string sign, SignatureInfo info)
        {
            Success = true;
            Signature = sign;
            Info = info;
        }

        public string Signature { get; set; }

        public SignatureInfo Info { get; set; }
    }
}
