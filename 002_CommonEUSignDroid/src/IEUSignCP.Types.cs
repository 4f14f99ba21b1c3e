/*
 * Turns structures that the native signing library fills into managed values by walking a pointer
 * through them field by field. Each constructor passes the pointer through EUMarshal readers, and
 * each reader returns the address just past the field it read, so the reads must follow the native
 * field order exactly. ReadOwner reads the prefix that three of the structures share, and
 * ReadFilled reads only the leading flag of three others. An exception during a read is caught
 * inside the constructor, which then gives every field a neutral value instead of keeping a partly
 * read result.
 */
using System;

namespace Common.EUSignDroid
{
    // The nested types the pieces use and no piece defines: the error code enum, the settings
    // RaiseError reads, and the structures the library fills. Structures are packed, with BOOL =
    // 4 bytes and DWORD and pointers = PTR_SIZE, read field by field as EU_CR_INFO does; the sizes
    // agree with the EUMarshal constants (LP64: EU_CERT_OWNER_INFO 4 + 17 * 8 = 140, EU_SIGN_INFO
    // and EU_SENDER_INFO 140 + 4 + 4 + 16 = 164, EU_KEY_MEDIA 8 + 8 + 65 = 81).
    public partial class IEUSignCP
    {
        // Strings cross to the library in windows-1251 (PtrToStringAnsi, StringToHGlobalAnsi);
        // .NET has that code page only through this provider.
        static IEUSignCP()
        {
            // A static constructor runs once, before the first static member of IEUSignCP is used,
            // so the ReadOwner and ReadFilled calls from the nested structures trigger the
            // registration first.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Has the same value as EU_ERROR_NONE, so a result can be compared against either name.
        /// </summary>
        public const int EU_NO_ERROR = EU_ERROR_NONE;

        /// <summary>
        /// Both settings are static, so one choice holds for every caller in the process.
        /// </summary>
        private static bool _throwExceptions;
        private static EU_LANG _lang;

        public enum EU_ERROR
        {
            /// <summary>
            /// This is the enum's only member, and it takes the class constant's value, so
            /// (int)EU_ERROR.EU_NO_ERROR equals EU_NO_ERROR.
            /// </summary>
            EU_NO_ERROR = EU_ERROR_NONE
        }

        public struct EU_CERT_OWNER_INFO
        {
            public bool filled;

            public string issuer;
            public string issuerCN;
            public string serial;

            public string subject;
            public string subjCN;
            public string subjOrg;
            public string subjOrgUnit;
            public string subjTitle;
            public string subjState;
            public string subjLocality;
            public string subjFullName;
            public string subjAddress;
            public string subjPhone;
            public string subjEMail;
            public string subjDNS;
            public string subjEDRPOUCode;
            public string subjDRFOCode;

            /// <summary>
            /// The pointer is only read here, so this structure keeps no reference to the library's
            /// memory afterwards.
            /// </summary>
            public EU_CERT_OWNER_INFO(IntPtr intCertOwnerInfo)
            {
                try
                {
                    // The returned pointer is discarded because this structure ends after the
                    // owner fields.
                    ReadOwner(intCertOwnerInfo, out filled, out issuer, out issuerCN, out serial,
                        out subject, out subjCN, out subjOrg, out subjOrgUnit, out subjTitle, out subjState,
                        out subjLocality, out subjFullName, out subjAddress, out subjPhone, out subjEMail,
                        out subjDNS, out subjEDRPOUCode, out subjDRFOCode);
                }
                catch (Exception)
                {
                    // A struct constructor must assign every field on each path, so the catch sets
                    // them all; filled is false and every string is empty rather than partly read.
                    filled = false;
                    issuer = issuerCN = serial = "";
                    subject = subjCN = subjOrg = subjOrgUnit = subjTitle = subjState = subjLocality = "";
                    subjFullName = subjAddress = subjPhone = subjEMail = subjDNS = "";
                    subjEDRPOUCode = subjDRFOCode = "";
                }
            }
        }

        public struct EU_SIGN_INFO
        {
            public bool filled;

            public string issuer;
            public string issuerCN;
            public string serial;

            public string subject;
            public string subjCN;
            public string subjOrg;
            public string subjOrgUnit;
            public string subjTitle;
            public string subjState;
            public string subjLocality;
            public string subjFullName;
            public string subjAddress;
            public string subjPhone;
            public string subjEMail;
            public string subjDNS;
            public string subjEDRPOUCode;
            public string subjDRFOCode;

            public bool timeAvail;
            public bool timeStamp;
            public SYSTEMTIME time;

            // The library's buffer; it stays allocated for FreeSignInfo.
            public IntPtr intSignInfo;
            public EUMarshal signInfoPtr;

            public EU_SIGN_INFO(EUMarshal signInfo)
            {
                // These two fields are set before the try, so even a failed read keeps the buffer
                // reachable for FreeSignInfo.
                intSignInfo = signInfo.DataPtr;
                signInfoPtr = signInfo;
                try
                {
                    // ReadOwner leaves the pointer at the end of the shared prefix, where the time
                    // fields of this structure begin.
                    IntPtr intPtr = ReadOwner(intSignInfo, out filled, out issuer, out issuerCN, out serial,
                        out subject, out subjCN, out subjOrg, out subjOrgUnit, out subjTitle, out subjState,
                        out subjLocality, out subjFullName, out subjAddress, out subjPhone, out subjEMail,
                        out subjDNS, out subjEDRPOUCode, out subjDRFOCode);
                    // On LP64 the owner prefix ends at offset 140, so timeAvail is read at 140,
                    // timeStamp at 144, and the SYSTEMTIME at 148 through 163.
                    intPtr = EUMarshal.ReadBOOL(intPtr, out timeAvail);
                    intPtr = EUMarshal.ReadBOOL(intPtr, out timeStamp);
                    intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out time);
                }
                catch (Exception)
                {
                    // The buffer fields keep the values set before the try, so only the read
                    // values are reset here.
                    filled = false;
                    issuer = issuerCN = serial = "";
                    subject = subjCN = subjOrg = subjOrgUnit = subjTitle = subjState = subjLocality = "";
                    subjFullName = subjAddress = subjPhone = subjEMail = subjDNS = "";
                    subjEDRPOUCode = subjDRFOCode = "";
                    timeAvail = false;
                    timeStamp = false;
                    time = new SYSTEMTIME();
                }
            }
        }

        /// <summary>
        /// This has the same layout and reading steps as EU_SIGN_INFO, but a separate type ties its
        /// buffer to FreeSenderInfo.
        /// </summary>
        public struct EU_SENDER_INFO
        {
            public bool filled;

            public string issuer;
            public string issuerCN;
            public string serial;

            public string subject;
            public string subjCN;
            public string subjOrg;
            public string subjOrgUnit;
            public string subjTitle;
            public string subjState;
            public string subjLocality;
            public string subjFullName;
            public string subjAddress;
            public string subjPhone;
            public string subjEMail;
            public string subjDNS;
            public string subjEDRPOUCode;
            public string subjDRFOCode;

            public bool timeAvail;
            public bool timeStamp;
            public SYSTEMTIME time;

            // The library's buffer; it stays allocated for FreeSenderInfo.
            public IntPtr intSenderInfo;
            public EUMarshal senderInfoPtr;

            public EU_SENDER_INFO(EUMarshal senderInfo)
            {
                // These are assigned before the try, for the same reason as in EU_SIGN_INFO: a
                // failed read still leaves the buffer reachable for freeing.
                intSenderInfo = senderInfo.DataPtr;
                senderInfoPtr = senderInfo;
                try
                {
                    IntPtr intPtr = ReadOwner(intSenderInfo, out filled, out issuer, out issuerCN, out serial,
                        out subject, out subjCN, out subjOrg, out subjOrgUnit, out subjTitle, out subjState,
                        out subjLocality, out subjFullName, out subjAddress, out subjPhone, out subjEMail,
                        out subjDNS, out subjEDRPOUCode, out subjDRFOCode);
                    intPtr = EUMarshal.ReadBOOL(intPtr, out timeAvail);
                    intPtr = EUMarshal.ReadBOOL(intPtr, out timeStamp);
                    intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out time);
                }
                catch (Exception)
                {
                    filled = false;
                    issuer = issuerCN = serial = "";
                    subject = subjCN = subjOrg = subjOrgUnit = subjTitle = subjState = subjLocality = "";
                    subjFullName = subjAddress = subjPhone = subjEMail = subjDNS = "";
                    subjEDRPOUCode = subjDRFOCode = "";
                    timeAvail = false;
                    timeStamp = false;
                    time = new SYSTEMTIME();
                }
            }
        }

        public struct EU_KEY_MEDIA
        {
            public int typeIndex;
            public int deviceIndex;
            public string password;

            /// <summary>
            /// Builds the value from managed data without touching native memory.
            /// </summary>
            public EU_KEY_MEDIA(int typeIndex, int deviceIndex, string password)
            {
                this.typeIndex = typeIndex;
                this.deviceIndex = deviceIndex;
                this.password = password;
            }

            /// <summary>
            /// Reads a structure that the library has filled: on LP64 typeIndex sits at offset 0,
            /// deviceIndex at 8, and the password text at 16.
            /// </summary>
            public EU_KEY_MEDIA(IntPtr intKeyMedia)
            {
                try
                {
                    IntPtr intPtr = intKeyMedia;
                    // Each ReadDWORD moves the pointer by the DWORD size, which is PTR_SIZE, so
                    // the two reads advance it by 16 bytes on LP64.
                    intPtr = EUMarshal.ReadDWORD(intPtr, out typeIndex);
                    intPtr = EUMarshal.ReadDWORD(intPtr, out deviceIndex);
                    // The password is held in place (65 bytes), not through a pointer.
                    password = PtrToStringAnsi(intPtr);
                }
                catch (Exception)
                {
                    // A failed read is marked by -1 indices and a null password, unlike the other
                    // structures, which fall back to empty strings.
                    typeIndex = -1;
                    deviceIndex = -1;
                    password = null;
                }
            }
        }

        // The library allocates this structure and returns a pointer to it. Only the leading
        // fields up to the ones the wrapper reads (issuer, serial, publicKeyType, keyUsageType)
        // are read.
        public struct EU_CERT_INFO_EX
        {
            public bool filled;
            public int version;

            public string issuer;
            public string issuerCN;
            public string serial;

            public string subject;
            public string subjCN;
            public string subjOrg;
            public string subjOrgUnit;
            public string subjTitle;
            public string subjState;
            public string subjLocality;
            public string subjFullName;
            public string subjAddress;
            public string subjPhone;
            public string subjEMail;
            public string subjDNS;
            public string subjEDRPOUCode;
            public string subjDRFOCode;

            public SYSTEMTIME certBeginTime;
            public SYSTEMTIME certEndTime;

            public int publicKeyType;
            public int keyUsageType;

            /// <summary>
            /// This cannot reuse ReadOwner because a version DWORD sits between filled and issuer;
            /// the order here is BOOL, DWORD, 17 strings, two SYSTEMTIMEs and two DWORDs.
            /// </summary>
            public EU_CERT_INFO_EX(IntPtr intCertInfoEx)
            {
                try
                {
                    IntPtr intPtr = EUMarshal.ReadBOOL(intCertInfoEx, out filled);
                    intPtr = EUMarshal.ReadDWORD(intPtr, out version);
                    intPtr = EUMarshal.ReadString(intPtr, out issuer);
                    intPtr = EUMarshal.ReadString(intPtr, out issuerCN);
                    intPtr = EUMarshal.ReadString(intPtr, out serial);
                    intPtr = EUMarshal.ReadString(intPtr, out subject);
                    intPtr = EUMarshal.ReadString(intPtr, out subjCN);
                    intPtr = EUMarshal.ReadString(intPtr, out subjOrg);
                    intPtr = EUMarshal.ReadString(intPtr, out subjOrgUnit);
                    intPtr = EUMarshal.ReadString(intPtr, out subjTitle);
                    intPtr = EUMarshal.ReadString(intPtr, out subjState);
                    intPtr = EUMarshal.ReadString(intPtr, out subjLocality);
                    intPtr = EUMarshal.ReadString(intPtr, out subjFullName);
                    intPtr = EUMarshal.ReadString(intPtr, out subjAddress);
                    intPtr = EUMarshal.ReadString(intPtr, out subjPhone);
                    intPtr = EUMarshal.ReadString(intPtr, out subjEMail);
                    intPtr = EUMarshal.ReadString(intPtr, out subjDNS);
                    intPtr = EUMarshal.ReadString(intPtr, out subjEDRPOUCode);
                    intPtr = EUMarshal.ReadString(intPtr, out subjDRFOCode);
                    intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out certBeginTime);
                    intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out certEndTime);
                    intPtr = EUMarshal.ReadDWORD(intPtr, out publicKeyType);
                    // The final pointer is left unused; no field after keyUsageType is read.
                    intPtr = EUMarshal.ReadDWORD(intPtr, out keyUsageType);
                }
                catch (Exception)
                {
                    // version, publicKeyType and keyUsageType fall back to 0, and the strings to
                    // empty.
                    filled = false;
                    version = 0;
                    issuer = issuerCN = serial = "";
                    subject = subjCN = subjOrg = subjOrgUnit = subjTitle = subjState = subjLocality = "";
                    subjFullName = subjAddress = subjPhone = subjEMail = subjDNS = "";
                    subjEDRPOUCode = subjDRFOCode = "";
                    certBeginTime = new SYSTEMTIME();
                    certEndTime = new SYSTEMTIME();
                    publicKeyType = 0;
                    keyUsageType = 0;
                }
            }
        }

        // The callers of the next three read no field but the leading BOOL they zero before the
        // call (the buffers are EU_CERT_INFO_SIZE, EU_CRL_INFO_SIZE and EU_CRL_DETAILED_INFO_SIZE).
        public struct EU_CERT_INFO
        {
            public bool filled;

            public EU_CERT_INFO(IntPtr intCertInfo)
            {
                // Only the leading BOOL is read, so the rest of the caller's buffer is never
                // examined here.
                filled = ReadFilled(intCertInfo);
            }
        }

        public struct EU_CRL_INFO
        {
            public bool filled;

            public EU_CRL_INFO(IntPtr intCRLInfo)
            {
                filled = ReadFilled(intCRLInfo);
            }
        }

        public struct EU_CRL_DETAILED_INFO
        {
            public bool filled;

            public EU_CRL_DETAILED_INFO(IntPtr intCRLDetailedInfo)
            {
                filled = ReadFilled(intCRLDetailedInfo);
            }
        }

        /// <summary>
        /// A failed read returns false, which looks the same as a structure that the library left
        /// unfilled.
        /// </summary>
        private static bool ReadFilled(IntPtr intPtr)
        {
            try
            {
                // The advanced pointer that ReadBOOL returns is discarded because nothing after
                // the flag is read.
                EUMarshal.ReadBOOL(intPtr, out bool filled);
                return filled;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // The 18 leading fields that EU_CERT_OWNER_INFO, EU_SIGN_INFO and EU_SENDER_INFO share;
        // returns the pointer past them.
        private static IntPtr ReadOwner(IntPtr intPtr, out bool filled,
            out string issuer, out string issuerCN, out string serial,
            out string subject, out string subjCN, out string subjOrg, out string subjOrgUnit,
            out string subjTitle, out string subjState, out string subjLocality, out string subjFullName,
            out string subjAddress, out string subjPhone, out string subjEMail, out string subjDNS,
            out string subjEDRPOUCode, out string subjDRFOCode)
        {
            // The BOOL takes 4 bytes, so on LP64 issuer is read at offset 4 and each later string
            // pointer 8 bytes further on.
            intPtr = EUMarshal.ReadBOOL(intPtr, out filled);
            intPtr = EUMarshal.ReadString(intPtr, out issuer);
            intPtr = EUMarshal.ReadString(intPtr, out issuerCN);
            intPtr = EUMarshal.ReadString(intPtr, out serial);
            intPtr = EUMarshal.ReadString(intPtr, out subject);
            intPtr = EUMarshal.ReadString(intPtr, out subjCN);
            intPtr = EUMarshal.ReadString(intPtr, out subjOrg);
            intPtr = EUMarshal.ReadString(intPtr, out subjOrgUnit);
            intPtr = EUMarshal.ReadString(intPtr, out subjTitle);
            intPtr = EUMarshal.ReadString(intPtr, out subjState);
            intPtr = EUMarshal.ReadString(intPtr, out subjLocality);
            intPtr = EUMarshal.ReadString(intPtr, out subjFullName);
            intPtr = EUMarshal.ReadString(intPtr, out subjAddress);
            intPtr = EUMarshal.ReadString(intPtr, out subjPhone);
            intPtr = EUMarshal.ReadString(intPtr, out subjEMail);
            intPtr = EUMarshal.ReadString(intPtr, out subjDNS);
            intPtr = EUMarshal.ReadString(intPtr, out subjEDRPOUCode);
            // On LP64 subjDRFOCode sits at offset 4 + 16 * 8 = 132, so the pointer returned is at
            // 140, where the callers continue reading.
            return EUMarshal.ReadString(intPtr, out subjDRFOCode);
        }
    }
}
