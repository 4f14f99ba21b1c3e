/*
 * Wraps named web-service operations for attachment and document-resolution signatures behind
 * static calls. Each call sends an anonymous object of upper-case parameters through
 * WebServiceHelper.Execute and returns its task. Attachment signing and signature updates build
 * their PARAMS map in getSignatureParams from the signer details and a verification status. The
 * document-resolution calls pass either an ID or a caller-supplied result object with a signature.
 * No state is kept between calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.CoreStandard;
using DM.Model;
using EUSignStandardCommon.Model;

namespace DM.Repository
{
    public class SignatureRepository
    {
        /// <summary>
        /// Returns the signature list the service gives for the attachment with this ID.
        /// </summary>
        public static Task<List<Signature>> GetAttachmentSignatures(long id)
        {
            return WebServiceHelper.Execute<List<Signature>>("GETATTACHMENTSIGNATURES",
                new
                {
                    ID = id
                });
        }

        public static Task<Dictionary<string, object>> BeforeSignAttachment(long id)
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("BEFORESIGNATTACHMENT",
                new
                {
                    ID = id
                });
        }

        /// <summary>
        /// Always sends "+" as the verification status. UpdateAttachmentSignature takes the status
        /// from its caller instead.
        /// </summary>
        public static Task<string> SignAttachment(long id, string signature, SignatureInfo signatureInfo)
        {
            return WebServiceHelper.Execute("SIGNATTACHMENT", new
            {
                ID = id,
                SIGN = signature,
                PARAMS = getSignatureParams("+", signatureInfo)
            });
        }

        /// <summary>
        /// Sends only the ID and the parameter map, with no SIGN value, so it can change the stored
        /// status and signer details.
        /// </summary>
        public static Task<string> UpdateAttachmentSignature(int id, string verificationStatus, SignatureInfo signatureInfo)
        {
            return WebServiceHelper.Execute("UPDATEATTACHMENTSIGNATURE", new
            {
                ID = id,
                PARAMS = getSignatureParams(verificationStatus, signatureInfo)
            });
        }

        /// <summary>
        /// Builds the PARAMS map shared by SignAttachment and UpdateAttachmentSignature.
        /// </summary>
        private static Dictionary<string, object> getSignatureParams(string verificationStatus, SignatureInfo signatureInfo)
        {
            // A null signatureInfo is replaced by one holding DateTime.MinValue and empty strings.
            // As a result, all eleven keys below are still sent with values rather than the method
            // failing on a null dereference.
            signatureInfo = signatureInfo ?? new SignatureInfo() {
                DateSign = System.DateTime.MinValue,
                UserSign = string.Empty,
                Email = string.Empty,
                Post = string.Empty,
                Organization = string.Empty,
                City = string.Empty,
                OrganizationStateCode = string.Empty,
                UserStateCode = string.Empty,
                KeyCertificationCenter = string.Empty,
                KeyNumber = string.Empty
            };

            // SIGNDATE carries a DateTime, and the other values are strings. For example,
            // SignAttachment puts "+" under VERIFICATION.
            return new Dictionary<string, object>() {
                { "SIGNDATE", signatureInfo.DateSign },
                { "FIO", signatureInfo.UserSign },
                { "EMAIL", signatureInfo.Email },
                { "POST", signatureInfo.Post },
                { "ORGANIZATION", signatureInfo.Organization },
                { "CITY", signatureInfo.City },
                { "ORGANIZATIONSTATECODE", signatureInfo.OrganizationStateCode },
                { "USERSTATECODE", signatureInfo.UserStateCode },
                { "KEYCENTER", signatureInfo.KeyCertificationCenter },
                { "KEYNUMBER", signatureInfo.KeyNumber },
                { "VERIFICATION", verificationStatus }
            };
        }

        public static Task<Dictionary<string, object>> SignDocumentResolution(int id)
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("DESKTOP.DOCUMENT.SIGNTASKS",
                new
                {
                    ID = id
                });
        }

        /// <summary>
        /// documentSignResult is forwarded as given, alongside the signature string.
        /// </summary>
        public static Task<string> AfterSignDocumentResolution(object documentSignResult, string signature)
        {
            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.AFTERSIGNTASK",
                new
                {
                    DOCUMENTSIGNRESULT = documentSignResult,
                    SIGN = signature
                });
        }
    }
}
