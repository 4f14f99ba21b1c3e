/*
 * Maps one signature record from JSON. It holds the signature string, a comment, the adding user,
 * the add and sign dates, and an operative-check flag. It also holds signer and key details: name,
 * email, post, organization, city, state codes, key certification center, key number, and
 * verification status and date.
 */
using Newtonsoft.Json;
using System;

namespace DM.Model
{
    public class Signature
    {
        [JsonProperty("ID")]
        public int Id { get; set; }

        [JsonProperty("SIGNATURE")]
        public string Sign { get; set; }

        [JsonProperty("COMM")]
        public string Comment { get; set; }

        [JsonProperty("USERADD")]
        public string UserAdd { get; set; }

        /// <summary>
        /// DateAdd and DateSign are non-nullable, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("DATEADD")]
        public DateTime DateAdd { get; set; }

        /// <summary>
        /// Unlike the other upper-case keys, this JSON name is in mixed case.
        /// </summary>
        [JsonProperty("CheckSignatureOperatively")]
        public bool CheckOperatively { get; set; }

        [JsonProperty("SIGNDATE")]
        public DateTime DateSign { get; set; }

        [JsonProperty("FIO")]
        public string UserSign { get; set; }


        [JsonProperty("EMAIL")]
        public string Email { get; set; }

        [JsonProperty("POST")]
        public string Post { get; set; }

        [JsonProperty("ORGANIZATION")]
        public string Organization { get; set; }

        [JsonProperty("CITY")]
        public string City { get; set; }

        [JsonProperty("ORGANIZATIONSTATECODE")]
        public string OrganizationStateCode { get; set; }

        [JsonProperty("USERSTATECODE")]
        public string UserStateCode { get; set; }

        [JsonProperty("KEYCENTER")]
        public string KeyCertificationCenter { get; set; }

        [JsonProperty("KEYNUMBER")]
        public string KeyNumber { get; set; }

        /// <summary>
        /// Both verification values are plain strings, so VerificationDate is not parsed into a
        /// DateTime the way DateAdd and DateSign are.
        /// </summary>
        [JsonProperty("VERIFICATION")]
        public string VerificationStatus { get; set; }

        [JsonProperty("VERIFICATIONDATE")]
        public string VerificationDate { get; set; }
    }

}
