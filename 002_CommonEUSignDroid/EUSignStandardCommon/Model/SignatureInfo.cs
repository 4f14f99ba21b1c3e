/*
 * A plain data holder with no logic: every member is a settable auto-property without checks, so
 * each string stays null until the code that builds it sets a value.
 */
using System;

namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// The signer's details taken from a signature and its certificate.
    /// </summary>
    public class SignatureInfo
    {
        /// <summary>
        /// Because DateTime is not nullable, an unset sign date reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime DateSign { get; set; }

        public string UserSign { get; set; }

        public string Email { get; set; }

        public string Post { get; set; }

        public string Organization { get; set; }

        public string City { get; set; }

        public string OrganizationStateCode { get; set; }

        public string UserStateCode { get; set; }

        public string KeyCertificationCenter { get; set; }

        public string KeyNumber { get; set; }
    }
}
