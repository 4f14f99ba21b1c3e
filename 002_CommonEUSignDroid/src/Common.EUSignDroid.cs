using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		#region Constants
		/// <summary>
		/// No error
		/// </summary>
		public const int EU_ERROR_NONE = 0;
		/// <summary>
		/// Unknown error
		/// </summary>
		public const int EU_ERROR_UNKNOWN = 65535;
		/// <summary>
		/// Not supported
		/// </summary>
		public const int EU_ERROR_NOT_SUPPORTED = 65534;
		/// <summary>
		/// Not initialized
		/// </summary>
		public const int EU_ERROR_NOT_INITIALIZED = 1;
		/// <summary>
		/// Bad parameter value
		/// </summary>
		public const int EU_ERROR_BAD_PARAMETER = 2;
		/// <summary>
		/// Library load failed
		/// </summary>
		public const int EU_ERROR_LIBRARY_LOAD = 3;
		/// <summary>
		/// Read library settings failed
		/// </summary>
		public const int EU_ERROR_READ_SETTINGS = 4;
		/// <summary>
		/// Transmit request failed
		/// </summary>
		public const int EU_ERROR_TRANSMIT_REQUEST = 5;
		/// <summary>
		/// Can't allocate needed amount of memory
		/// </summary>
		public const int EU_ERROR_MEMORY_ALLOCATION = 6;
		/// <summary>
		/// End of enumeration
		/// </summary>
		public const int EU_WARNING_END_OF_ENUM = 7;
		/// <summary>
		/// Proxy server authorization failed
		/// </summary>
		public const int EU_ERROR_PROXY_NOT_AUTHORIZED = 8;
		/// <summary>
		/// Target process does not allow message boxes
		/// </summary>
		public const int EU_ERROR_NO_GUI_DIALOGS = 9;
		/// <summary>
		/// File download failed
		/// </summary>
		public const int EU_ERROR_DOWNLOAD_FILE = 10;
		/// <summary>
		/// Write library settings failed
		/// </summary>
		public const int EU_ERROR_WRITE_SETTINGS = 11;
		/// <summary>
		/// Operation was canceled by user
		/// </summary>
		public const int EU_ERROR_CANCELED_BY_GUI = 12;
		/// <summary>
		/// No connection to the Internet was found. Remote operation failed.
		/// </summary>
		public const int EU_ERROR_OFFLINE_MODE = 13;
		/// <summary>
		/// Access to the key media failed
		/// </summary>
		public const int EU_ERROR_KEY_MEDIAS_FAILED = 17;
		/// <summary>
		/// Permission to access key medium denied
		/// </summary>
		public const int EU_ERROR_KEY_MEDIAS_ACCESS_FAILED = 18;
		/// <summary>
		/// Reading from the key medium failed
		/// </summary>
		public const int EU_ERROR_KEY_MEDIAS_READ_FAILED = 19;
		/// <summary>
		/// Writing to the key medium failed
		/// </summary>
		public const int EU_ERROR_KEY_MEDIAS_WRITE_FAILED = 20;
		/// <summary>
		/// The key medium is read-only
		/// </summary>
		public const int EU_WARNING_KEY_MEDIAS_READ_ONLY = 21;
		/// <summary>
		/// Deletion of information from the key medium failed
		/// </summary>
		public const int EU_ERROR_KEY_MEDIAS_DELETE = 22;
		/// <summary>
		/// Clearing the key medium failed
		/// </summary>
		public const int EU_ERROR_KEY_MEDIAS_CLEAR = 23;
		/// <summary>
		/// The read key is invalid
		/// </summary>
		public const int EU_ERROR_BAD_PRIVATE_KEY = 24;
		/// <summary>
		/// Creation of PKI message based on the PKCS standart failed
		/// </summary>
		public const int EU_ERROR_PKI_FORMATS_FAILED = 33;
		/// <summary>
		/// Calling the function of CSP failed
		/// </summary>
		public const int EU_ERROR_CSP_FAILED = 34;
		/// <summary>
		/// The electronic signature is incorrect
		/// </summary>
		public const int EU_ERROR_BAD_SIGNATURE = 35;
		/// <summary>
		/// Authentication failed
		/// </summary>
		public const int EU_ERROR_AUTH_FAILED = 36;
		/// <summary>
		/// The participant is not among the receipients of this envelope message
		/// </summary>
		public const int EU_ERROR_NOT_RECEIVER = 37;
		/// <summary>
		/// Access to the storage failed
		/// </summary>
		public const int EU_ERROR_STORAGE_FAILED = 49;
		/// <summary>
		/// The certificate or the CRL is invalid
		/// </summary>
		public const int EU_ERROR_BAD_CERT = 50;
		/// <summary>
		/// The certificate was not found in storage
		/// </summary>
		public const int EU_ERROR_CERT_NOT_FOUND = 51;
		/// <summary>
		/// The certificate has expired
		/// </summary>
		public const int EU_ERROR_INVALID_CERT_TIME = 52;
		/// <summary>
		/// The certificate is in the revocation list
		/// </summary>
		public const int EU_ERROR_CERT_IN_CRL = 53;
		/// <summary>
		/// The CRL is incorrect
		/// </summary>
		public const int EU_ERROR_BAD_CRL = 54;
		/// <summary>
		/// No valid CRLs were found
		/// </summary>
		public const int EU_ERROR_NO_VALID_CRLS = 55;
		/// <summary>
		/// Getting a timestamp failed
		/// </summary>
		public const int EU_ERROR_GET_TIME_STAMP = 65;
		/// <summary>
		/// Receiving or processing a response from the timestamping server failed
		/// </summary>
		public const int EU_ERROR_BAD_TSP_RESPONSE = 66;
		/// <summary>
		/// The server certificate was not found
		/// </summary>
		public const int EU_ERROR_TSP_SERVER_CERT_NOT_FOUND = 67;
		/// <summary>
		/// The timestamping server certificate is invalid
		/// </summary>
		public const int EU_ERROR_TSP_SERVER_CERT_INVALID = 68;
		/// <summary>
		/// Receiving certificate status from the OCSP server failed
		/// </summary>
		public const int EU_ERROR_GET_OCSP_STATUS = 81;
		/// <summary>
		/// Receiving or processing a response from the OCSP server failed
		/// </summary>
		public const int EU_ERROR_BAD_OCSP_RESPONSE = 82;
		/// <summary>
		/// The certificate is in the OCSP list of revoked certificates
		/// </summary>
		public const int EU_ERROR_CERT_BAD_BY_OCSP = 83;
		/// <summary>
		/// The OCSP server certificate was not found
		/// </summary>
		public const int EU_ERROR_OCSP_SERVER_CERT_NOT_FOUND = 84;
		/// <summary>
		/// The OCSP server certificate is invalid
		/// </summary>
		public const int EU_ERROR_OCSP_SERVER_CERT_INVALID = 85;
		/// <summary>
		/// The LDAP request has not attained the targeted object
		/// </summary>
		public const int EU_ERROR_LDAP_ERROR = 97;
		/// <summary>
		/// Maximum password length
		/// </summary>
		public const int EU_PASS_MAX_LENGTH = 65;
		/// <summary>
		/// Maximum key media name length
		/// </summary>
		public const int EU_KEY_MEDIA_NAME_MAX_LENGTH = 257;
		/// <summary>
		/// Maximum path length
		/// </summary>
		public const int EU_PATH_MAX_LENGTH = 1041;
		/// <summary>
		/// Maximum port length
		/// </summary>
		public const int EU_PORT_MAX_LENGTH = 6;
		/// <summary>
		/// Maximum user name length
		/// </summary>
		public const int EU_USER_NAME_MAX_LENGTH = 65;
		/// <summary>
		/// Maximum certificate serial number length
		/// </summary>
		public const int EU_SERIAL_MAX_LENGTH = 65;
		/// <summary>
		/// Maximum certificate issuer name length
		/// </summary>
		public const int EU_ISSUER_MAX_LENGTH = 1025;
		/// <summary>
		/// Certificate information constant (version 2)
		/// </summary>
		public const int EU_CERT_INFO_EX_VERSION_2 = 2;
		/// <summary>
		/// Certificate information constant (version 3)
		/// </summary>
		public const int EU_CERT_INFO_EX_VERSION_3 = 3;
		/// <summary>
		/// Certificate information constant (version 4)
		/// </summary>
		public const int EU_CERT_INFO_EX_VERSION_4 = 4;
		/// <summary>
		/// Certificate information constant (version 5)
		/// </summary>
		public const int EU_CERT_INFO_EX_VERSION = 5;
		/// <summary>
		/// User information constant
		/// </summary>
		public const int EU_USER_INFO_VERSION = 3;
		/// <summary>
		/// Certificate signing request information constant (version 1)
		/// </summary>
		public const int EU_CR_INFO_VERSION_1 = 1;
		/// <summary>
		/// Certificate signing request information constant (version 2)
		/// </summary>
		public const int EU_CR_INFO_VERSION_2 = 2;
		/// <summary>
		/// Certificate signing request information constant
		/// </summary>
		public const int EU_CR_INFO_VERSION = 3;
		/// <summary>
		/// The private key type is not determined
		/// </summary>
		public const int EU_CERT_KEY_TYPE_UNKNOWN = 0;
		/// <summary>
		/// The private key type LDSTU 4145
		/// </summary>
		public const int EU_CERT_KEY_TYPE_DSTU4145 = 1;
		/// <summary>
		/// The private key type RSA
		/// </summary>
		public const int EU_CERT_KEY_TYPE_RSA = 2;
		/// <summary>
		/// The key usage is not specified
		/// </summary>
		public const int EU_KEY_USAGE_UNKNOWN = 0;
		/// <summary>
		/// The digital signature key usage
		/// </summary>
		public const int EU_KEY_USAGE_DIGITAL_SIGNATURE = 1;
		/// <summary>
		/// The key agreement key usage
		/// </summary>
		public const int EU_KEY_USAGE_KEY_AGREEMENT = 16;
		/// <summary>
		/// No system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_NONE = 0;
		/// <summary>
		/// All system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_ALL = 2047;
		/// <summary>
		/// File Store system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_FSTORE = 1;
		/// <summary>
		/// Proxy system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_PROXY = 2;
		/// <summary>
		/// TSP system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_TSP = 4;
		/// <summary>
		/// OCSP system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_OCSP = 8;
		/// <summary>
		/// LDAP system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_LDAP = 16;
		/// <summary>
		/// FStore + Proxy + TSP + OCSP + LDAP system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_MANDATORY = 31;
		/// <summary>
		/// Mode system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_MODE = 32;
		/// <summary>
		/// CMP system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_CMP = 64;
		/// <summary>
		/// Key Media system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_KM = 128;
		/// <summary>
		/// OCSP Access system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_OCSP_ACCESS_INFO_MODE = 256;
		/// <summary>
		/// OCSP Access Sites system settings are specified
		/// </summary>
		public const int EU_SETTINGS_ID_OCSP_ACCESS_INFO = 512;
		/// <summary>
		/// Decode OIDs into human readable strings
		/// </summary>
		public const string EU_RESOLVE_OIDS_PARAMETER = "ResolveOIDs";
		/// <summary>
		/// Save system settings to the file after EUSetSettings call
		/// </summary>
		public const string EU_SAVE_SETTINGS_PARAMETER = "SaveSettings";
		/// <summary>
		/// User interface mode
		/// </summary>
		public const string EU_UI_MODE_PARAMETER = "UIMode";
		/// <summary>
		/// Show error messages
		/// </summary>
		public const string EU_SHOW_ERRORS_PARAMETER = "ShowErrors";
		/// <summary>
		/// Save an exported private key to a file in PFX format
		/// </summary>
		public const string EU_MAKE_PKEY_PFX_CONTAINER_PARAMETER = "MakePKeyPFXContainer";
		/// <summary>
		/// Disabling self-testing of CSP at startup
		/// </summary>
		public const string EU_NO_CSP_SELF_TESTS_PARAMETER = "NoCSPSelfTests";
		/// <summary>
		/// The content timestamp generated by the TSP client is added into a signature
		/// </summary>
		public const string EU_SIGN_INCLUDE_CONTENT_TIME_STAMP_PARAMETER = "SignIncludeContentTimeStamp";
		/// <summary>
		/// ADES format of creation and verification of signatures
		/// </summary>
		public const string EU_SIGN_TYPE_PARAMETER = "SignType";
		/// <summary>
		/// Include CA certificate into the signature (only for ADES expanded signatures)
		/// </summary>
		public const string EU_SIGN_INCLUDE_CA_CERTIFICATES_PARAMETER = "SignIncludeCACertificates";
		/// <summary>
		/// No OCSP server state obtained
		/// </summary>
		public const int EU_OCSP_SERVER_STATE_UNKNOWN = 0;
		/// <summary>
		/// At the time of OCSP server state query, the server is available
		/// </summary>
		public const int EU_OCSP_SERVER_STATE_AVAILABLE = 1;
		/// <summary>
		/// At the time of OCSP server state query, the server is unavailable
		/// </summary>
		public const int EU_OCSP_SERVER_STATE_UNAVAILABLE = 2;
		/// <summary>
		/// Unknown format of an electronic signature
		/// </summary>
		public const int EU_SIGN_TYPE_UNKNOWN = 0;
		/// <summary>
		/// CAdES-BES format of an electronic signature (without addition of timestamp)
		/// </summary>
		public const int EU_SIGN_TYPE_CADES_BES = 1;
		/// <summary>
		/// CAdES-T format of an electronic signature
		/// </summary>
		public const int EU_SIGN_TYPE_CADES_T = 4;
		/// <summary>
		/// CAdES-С format of an electronic signature
		/// </summary>
		public const int EU_SIGN_TYPE_CADES_C = 8;
		/// <summary>
		/// CAdES-X-Long format of an electronic signature
		/// </summary>
		public const int EU_SIGN_TYPE_CADES_X_LONG = 16;
		/// <summary>
		/// 32767 is 2^15 − 1, the largest value a signed 16-bit count can hold.
		/// EUGetStorageParameter takes its value as a bare wchar_t* with no length argument, so a
		/// buffer of at least this many wide characters is the only bound the caller controls. On
		/// Android a wchar_t is four bytes, so a buffer of this length is 32767 × 4 = 131068 bytes.
		/// </summary>
		public const int EU_STORAGE_VALUE_MAX_LENGTH = 32767;
		/// <summary>
		/// Perform digital signature consistency check
		/// </summary>
		public const string EU_CHECK_PRIVATE_KEY_CONTEXT_PARAMETER = "CheckPrivateKey";
		/// <summary>
		/// Recipient identifiers appended by the issuer name and serial number of the certificate
		/// </summary>
		public const int EU_RECIPIENT_APPEND_TYPE_BY_ISSUER_SERIAL = 1;
		/// <summary>
		/// Recipient identifiers appended by the key entry ID
		/// </summary>
		public const int EU_RECIPIENT_APPEND_TYPE_BY_KEY_ID = 2;
		/// <summary>
		/// Recipient identifiers type is unknown
		/// </summary>
		public const int EU_RECIPIENT_INFO_TYPE_UNKNOWN = 0;
		/// <summary>
		/// Recipient identifiers appended by the issuer name and serial number of the certificate
		/// </summary>
		public const int EU_RECIPIENT_INFO_TYPE_ISSUER_SERIAL = 1;
		/// <summary>
		/// Recipient identifiers appended by the key entry ID
		/// </summary>
		public const int EU_RECIPIENT_INFO_TYPE_KEY_ID = 2;
		/// <summary>
		/// Hash algoritm is unknown
		/// </summary>
		public const int EU_CTX_HASH_ALGO_UNKNOWN = 0;
		/// <summary>
		/// GOST 34.311 hash algoritm
		/// </summary>
		public const int EU_CTX_HASH_ALGO_GOST34311 = 1;
		/// <summary>
		/// SHA-1 hash algoritm
		/// </summary>
		public const int EU_CTX_HASH_ALGO_SHA160 = 2;
		/// <summary>
		/// SHA-224 hash algoritm
		/// </summary>
		public const int EU_CTX_HASH_ALGO_SHA224 = 3;
		/// <summary>
		/// SHA-256 hash algoritm
		/// </summary>
		public const int EU_CTX_HASH_ALGO_SHA256 = 4;
		/// <summary>
		/// Sign algoritm is unknown
		/// </summary>
		public const int EU_CTX_SIGN_ALGO_UNKNOWN = 0;
		/// <summary>
		/// DSTU 4145 with GOST 34.311 sign algoritm
		/// </summary>
		public const int EU_CTX_SIGN_ALGO_DSTU4145_WITH_GOST34311 = 1;
		/// <summary>
		/// RSA over SHA sign algoritm
		/// </summary>
		public const int EU_CTX_SIGN_ALGO_RSA_WITH_SHA = 2;
		/// <summary>
		/// Default registry branch root key
		/// </summary>		
		public const int EU_REG_KEY_ROOT_PATH_DEFAULT = 0;
		/// <summary>
		/// Registry branch root key HKEY_LOCAL_MACHINE
		/// </summary>
		public const int EU_REG_KEY_ROOT_PATH_HKLM = 1;
		/// <summary>
		/// Registry branch root key HKEY_CURRENT_USER
		/// </summary>
		public const int EU_REG_KEY_ROOT_PATH_HKCU = 2;
		/// <summary>
		/// Certificate revocation request type
		/// </summary>
		public const int EU_CCS_TYPE_REVOKE = 1;
		/// <summary>
		/// Certificate hold request type
		/// </summary>
		public const int EU_CCS_TYPE_HOLD = 2;
		/// <summary>
		/// Reason of revocation is not specified.
		/// </summary>
		public const int EU_REVOCATION_REASON_UNKNOWN = 0;
		/// <summary>
		/// Compromise of private key
		/// </summary>
		public const int EU_REVOCATION_REASON_KEY_COMPROMISE = 1;
		/// <summary>
		/// Certificate replacement
		/// </summary>
		public const int EU_REVOCATION_REASON_NEW_ISSUED = 2;
		/// <summary>
		/// Common name maximum length
		/// </summary>
		public const int EU_COMMON_NAME_MAX_LENGTH = 65;
		/// <summary>
		/// Locality maximum length
		/// </summary>
		public const int EU_LOCALITY_MAX_LENGTH = 129;
		/// <summary>
		/// State maximum length
		/// </summary>
		public const int EU_STATE_MAX_LENGTH = 129;
		/// <summary>
		/// Organization maximum length
		/// </summary>
		public const int EU_ORGANIZATION_MAX_LENGTH = 65;
		/// <summary>
		/// Organization unit maximum length
		/// </summary>
		public const int EU_ORG_UNIT_MAX_LENGTH = 65;
		/// <summary>
		/// Title maximum length
		/// </summary>
		public const int EU_TITLE_MAX_LENGTH = 65;
		/// <summary>
		/// Street maximum length
		/// </summary>
		public const int EU_STREET_MAX_LENGTH = 129;
		/// <summary>
		/// Phone maximum length
		/// </summary>
		public const int EU_PHONE_MAX_LENGTH = 33;
		/// <summary>
		/// Surname maximum length
		/// </summary>
		public const int EU_SURNAME_MAX_LENGTH = 41;
		/// <summary>
		/// Given name maximum lengt
		/// </summary>
		public const int EU_GIVENNAME_MAX_LENGTH = 33;
		/// <summary>
		/// E-Mail maximum length
		/// </summary>
		public const int EU_EMAIL_MAX_LENGTH = 129;
		/// <summary>
		/// Address maximum length (STREET + LOCALITY + STATE)
		/// </summary>
		public const int EU_ADDRESS_MAX_LENGTH = 257;
		/// <summary>
		/// EDRPOU maximum length
		/// </summary>
		public const int EU_EDRPOU_MAX_LENGTH = 11;
		/// <summary>
		/// DRFO maximum length
		/// </summary>
		public const int EU_DRFO_MAX_LENGTH = 11;
		/// <summary>
		/// NBU maximum length
		/// </summary>
		public const int EU_NBU_MAX_LENGTH = 7;
		/// <summary>
		/// SPFM maximum length
		/// </summary>
		public const int EU_SPFM_MAX_LENGTH = 7;
		/// <summary>
		/// O code maximum length
		/// </summary>
		public const int EU_O_CODE_MAX_LENGTH = 33;
		/// <summary>
		/// OU code maximum length
		/// </summary>
		public const int EU_OU_CODE_MAX_LENGTH = 33;
		/// <summary>
		/// User code maximum length
		/// </summary>
		public const int EU_USER_CODE_MAX_LENGTH = 33;
		/// <summary>
		/// UPN maximum length
		/// </summary>
		public const int EU_UPN_MAX_LENGTH = 257;
		/// <summary>
		/// UNZR maximum length
		/// </summary>
		public const int EU_UNZR_MAX_LENGTH = 15;
		/// <summary>
		/// Country maximum length
		/// </summary>
		public const int EU_COUNTRY_MAX_LENGTH = 3;
		#endregion

		#region Library names
		/// <summary>
		/// Library name
		/// </summary>
		private const string EU_LIBRARY_NAME = "euscp.so";
		/// <summary>
		/// Osi library name
		/// </summary>
		private const string OSI_LIBRARY_NAME = "libosi.so";
		#endregion

		#region Native method calls
		/// <summary>
		/// Imported from the separate OSI library rather than the main signing library, so a
		/// missing or unloadable libosi.so only shows up as a DllNotFoundException on the first
		/// call to this method, not when the class is loaded. The call returns nothing, so the
		/// caller gets no sign that the native side rejected the device. fd is passed as a raw
		/// native file descriptor number, and descriptorsSize must be the byte length of the block
		/// that descriptors points to, since the native side has no other way to know where that
		/// block ends.
		/// </summary>
		[DllImport(OSI_LIBRARY_NAME)]
		private static extern void SetUSBDevice(int fd, IntPtr descriptors, int descriptorsSize);

		/// <summary>
		/// Initializes library
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUInitialize();

		/// <summary>
		/// Checks whether the library is initialized or not
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUIsInitialized();

		/// <summary>
		/// Finalizes library work
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFinalize();

		/// <summary>
		/// Saves library system settings
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUSetSettings();

		/// <summary>
		/// Specifies a path to a file with library system settings
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetSettingsFilePath(IntPtr settingsFilePath); // wchar_t*

		/// <summary>
		/// Displays dialog for store user certificates
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUShowCertificates();

		/// <summary>
		/// Displays dialog for store certificate revocation lists (CRL)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUShowCRLs();

		/// <summary>
		/// Receives user private key with password by GUI
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetPrivateKeyMedia(IntPtr keyMedia); // EU_KEYMEDIA*

		/// <summary>
		/// Receives user private key with password by GUI with caption
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetPrivateKeyMediaEx(IntPtr caption, IntPtr keyMedia); // wchar_t*, EU_KEYMEDIA*

		/// <summary>
		/// Reads the previously obtained user's private key and gets a certificate of the user's public key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUReadPrivateKey(IntPtr keyMedia, IntPtr certInfo); // EU_KEYMEDIA*, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Returns whether a private key is read or not
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUIsPrivateKeyReaded();

		/// <summary>
		/// Resets a previously obtained key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUResetPrivateKey();

		/// <summary>
		/// Releases memory that was allocated for a user certificate information structure
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeCertOwnerInfo(IntPtr certInfo); // EU_CERT_OWNER_INFO*

		/// <summary>
		/// Displays dialog for viewing a user's own certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUShowOwnCertificate();

		/// <summary>
		/// Displays a dialog for viewing signature information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUShowSignInfo(IntPtr signInfo); // EU_SIGN_INFO*

		/// <summary>
		/// Releases memory that was allocated for signature information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeSignInfo(IntPtr signInfo); // EU_SIGN_INFO*

		/// <summary>
		/// Releases memory that was allocated for output data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeMemory(IntPtr memory);

		/// <summary>
		/// Converts an error code into a description
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetErrorDesc(IntPtr error);

		/// <summary>
		/// Returns a localized error description
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetErrorLangDesc(IntPtr error, IntPtr lang);

		/// <summary>
		/// Creates an electronic signature (which includes information about user certificate) for the transferred data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignData(IntPtr data, IntPtr dataLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Verifies the signature and gets signature information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyData(IntPtr data, IntPtr dataLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr signInfo); // byte*, int, wchar_t*, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Processes a previously obtained piece of data (when a data set is too large)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataContinue(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Creates an electronic signature previously obtained data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataEnd(IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // wchar_t**, byte**, int*

		/// <summary>
		/// Prepares library for signature verification of the data obtained in parts
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataBegin(IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // wchar_t*, byte*, int

		/// <summary>
		/// Processes a previously obtained piece of data (for signature verification, when a data set is too large)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataContinue(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Verifies signature and receives signature information, using the previously obtained data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataEnd(IntPtr signInfo); // EU_SIGN_INFO*

		/// <summary>
		/// Resets a set of data that was obtained before
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUResetOperation();

		/// <summary>
		/// Creates an electronic signature for the file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignFile(IntPtr fileName, IntPtr fileNameWithsign, int Externalsign); // wchar_t*, wchar_t*, int

		/// <summary>
		/// Verifies an electronic signature for the file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyFile(IntPtr fileNameWithsign, IntPtr fileName, IntPtr signInfo); // wchar_t*, wchar_t*, EU_SIGN_INFO*

		/// <summary>
		/// Creates an electronic signature data set (that contains the data or external signature for evaluation)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataInternal(int appendCert, IntPtr data, IntPtr dataLength, IntPtr signedDataString, IntPtr signedDataBinary, IntPtr signedDataBinaryLength); // int, byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Verifies an electronic signature data set and receives signature information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataInternal(IntPtr signedDataString, IntPtr signedDataBinary, IntPtr signedDataBinaryLength, IntPtr data, IntPtr dataLength, IntPtr signInfo); // wchar_t*, byte*, int, byte**, int*, EU_SIGN_INFO*

		/// <summary>
		/// Returns previously obtained certificate, when key media that contains several certificates (certificate mailing)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSelectCertificateInfo(IntPtr certInfo); // EU_CERT_OWNER_INFO*

		/// <summary>
		/// Sets the user interface mode
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUSetUIMode(int uiMode);

		/// <summary>
		/// Calculates hash of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashData(IntPtr data, IntPtr dataLength, IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength); // byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Calculates hash of previously set data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataContinue(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Calculates hash for previously set data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataEnd(IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength); // wchar_t**, byte**, int*

		/// <summary>
		/// Calculates hash of a file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashFile(IntPtr fileName, IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength); // wchar_t*, wchar_t**, byte**, int*

		/// <summary>
		/// Signs hash of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignHash(IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // wchar_t*, byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Verifies signature of hash of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyHash(IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr signInfo); // wchar_t*, byte*, int, wchar_t*, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Enumerates key medium types that are supported by library
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnumKeyMediaTypes(IntPtr typeIndex, IntPtr typeDescription); // int*, wchar_t*

		/// <summary>
		/// Enumerates key medium devices
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnumKeyMediaDevices(IntPtr typeIndex, IntPtr deviceIndex, IntPtr deviceDescription); // int, int*, wchar_t*

		/// <summary>
		/// Receives system settings that are related to FileStore
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileStoreSettings(IntPtr path, IntPtr checkCRLs, IntPtr autoRefresh, IntPtr ownCRLsOnly, IntPtr fullAndDeltaCRLs, IntPtr autoDownloadCRLs, IntPtr saveLoadedCerts, IntPtr expireTime); // wchar_t*, int*, int*, int*, int*, int*, int*, unsigned long*

		/// <summary>
		/// Specifies system settings that are related to FileStore
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetFileStoreSettings(IntPtr path, int checkCRLs, int autoRefresh, int ownCRLsOnly, int fullAndDeltaCRLs, int autoDownloadCRLs, int saveLoadedCerts, IntPtr expireTime); // wchar_t*, int, int, int, int, int, int, unsigned long*

		/// <summary>
		/// Receives system settings that are related to the Internet connection
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetProxySettings(IntPtr useProxy, IntPtr anonymous, IntPtr address, IntPtr port, IntPtr user, IntPtr password, IntPtr savePassword); // int*, int*, wchar_t*, wchar_t*, wchar_t*, wchar_t*, int*

		/// <summary>
		/// Specifies system settings that are related to the Internet connection
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetProxySettings(int useProxy, int anonymous, IntPtr address, IntPtr port, IntPtr user, IntPtr password, int savePassword); // int, int, wchar_t*, wchar_t*, wchar_t*, wchar_t*, int

		/// <summary>
		/// Receives system settings that are related to OCSP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetOCSPSettings(IntPtr useOCSP, IntPtr beforeStore, IntPtr address, IntPtr port); // int*, int*, wchar_t*, wchar_t*

		/// <summary>
		/// Specifies system settings that are related to OCSP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetOCSPSettings(int useOCSP, int beforeStore, IntPtr address, IntPtr port); // int, int, wchar_t*, wchar_t*

		/// <summary>
		/// Receives system settings that are related to TSP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetTSPSettings(IntPtr getStamps, IntPtr address, IntPtr port); // int*, wchar_t*, wchar_t*

		/// <summary>
		/// Specifies system settings that are related to TSP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetTSPSettings(int getStamps, IntPtr address, IntPtr port); // int, wchar_t*, wchar_t*

		/// <summary>
		/// Receives system settings that are related to LDAP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetLDAPSettings(IntPtr useLDAP, IntPtr address, IntPtr port, IntPtr anonymous, IntPtr user, IntPtr password); // int*, wchar_t*, wchar_t*, int*, wchar_t*, wchar_t*

		/// <summary>
		/// Specifies system settings that are related to LDAP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetLDAPSettings(int useLDAP, IntPtr address, IntPtr port, int anonymous, IntPtr user, IntPtr password); // int, wchar_t*, wchar_t*, int, wchar_t*, wchar_t*

		/// <summary>
		/// Receives system settings that are related to CMP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCMPSettings(IntPtr useCMP, IntPtr address, IntPtr port, IntPtr commonName); // int*, wchar_t*, wchar_t*, wchar_t*

		/// <summary>
		/// Specifies system settings that are related to CMP
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetCMPSettings(int useCMP, IntPtr address, IntPtr port, IntPtr commonName); // int, wchar_t*, wchar_t*, wchar_t*

		/// <summary>
		/// Determines whether library system settings verification is needed
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUDoesNeedSetSettings();

		/// <summary>
		/// Gets certificate count
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificatesCount(IntPtr subjectType, IntPtr subjectSubType, IntPtr count); // int, int, int*

		/// <summary>
		/// Enumerates certificates, which were loaded in library
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnumCertificates(IntPtr subjectType, IntPtr subjectSubType, IntPtr index, IntPtr info); // int, int, int, EU_CERT_INFO*

		/// <summary>
		/// Get certificate revocation list (CRL) count
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCRLsCount(IntPtr count); // int*

		/// <summary>
		/// Enumerates certificate revocation list (CRL)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnumCRLs(IntPtr index, IntPtr info); // int, EU_CRL_INFO*

		/// <summary>
		/// Frees memory, which is allocated for certificate revocation list information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeCRLInfo(IntPtr info); // EU_CRL_INFO*

		/// <summary>
		/// Get certificate detailed information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificateInfo(IntPtr issuer, IntPtr serial, IntPtr info); // wchar_t*, wchar_t*, EU_CERT_INFO_EX*

		/// <summary>
		/// Frees memory, which is allocated for certificate information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeCertificateInfo(IntPtr info); // EU_CERT_INFO_EX*

		/// <summary>
		/// Get certificate revocation list (CRL) information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCRLDetailedInfo(IntPtr issuer, IntPtr crlNumber, IntPtr info); // wchar_t*, wchar_t*, EU_CRL_INFO_EX*

		/// <summary>
		/// Frees memory, which is allocated for detailed certificate revocation list (CRL) information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeCRLDetailedInfo(IntPtr info); // EU_CRL_INFO_EX*

		/// <summary>
		/// Parses the certificate revocation list into components
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUParseCRL(IntPtr crl, IntPtr crlLength, IntPtr info); // byte*, int, EU_CRL_INFO_EX*

		/// <summary>
		/// Receives system settings that are related to the key medium
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetPrivateKeyMediaSettings(IntPtr sourceType, IntPtr showErrors, IntPtr typeIndex, IntPtr devIndex, IntPtr password); // int*, int*, int*, int*, wchar_t*

		/// <summary>
		/// Specifies system settings that are related to the key medium
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetPrivateKeyMediaSettings(IntPtr sourceType, int showErrors, IntPtr typeIndex, IntPtr devIndex, IntPtr password); // int*, int, int*, int*, wchar_t*

		/// <summary>
		/// Selects server, connection parameters for sending requests, etc.
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSelectCMPServer(IntPtr commonName, IntPtr dns); // wchar_t*, wchar_t*

		/// <summary>
		/// Makes electronic signature of the transferred data with the private key without creating PKI-format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawSignData(IntPtr data, IntPtr dataLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // byte*, int, wchar_t**, byte**, int*


		/// <summary>
		/// Verifies the electronic signature without analyzing PKI-format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawVerifyData(IntPtr data, IntPtr dataLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr signInfo); // byte*, int, wchar_t*, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Verifies the electronic signature without analyzing the PKI format message with data transfer
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawVerifyDataEx(IntPtr cert, IntPtr certLength, IntPtr data, IntPtr dataLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr signInfo); // byte*, int, byte*, int, wchar_t*, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Signs hash of data without creating messages in PKI format
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawSignHash(IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // wchar_t*, byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Verifies the hash of the data signature without analysis of PKI format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawVerifyHash(IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr signInfo); // wchar_t*, byte*, int, wchar_t*, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Digitally sign the file without creating a PKI format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawSignFile(IntPtr fileName, IntPtr fileNameWithsign); // wchar_t*, wchar_t*

		/// <summary>
		/// Verifies a signature of the file without analysis of PKI format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawVerifyFile(IntPtr fileNameWithsign, IntPtr fileName, IntPtr signInfo); // wchar_t*, wchar_t*, EU_SIGN_INFO*

		/// <summary>
		/// Encode binaty data with BASE-64 algorithm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUBASE64Encode(IntPtr dataBinary, IntPtr dataBinaryLength, IntPtr dataString); // byte*, int, wchar_t**

		/// <summary>
		/// Decode binaty data with BASE-64 algorithm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUBASE64Decode(IntPtr dataString, IntPtr dataBinary, IntPtr dataBinaryLength); // wchar_t*, byte**, int*

		/// <summary>
		/// Envelopes data for transmission
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopData(IntPtr recipientCertIssuer, IntPtr recipientCertSerial, int signData, IntPtr data, IntPtr dataLength, IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength); // wchar_t*, wchar_t*, int, byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Unpacks envelop message and receives user data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDevelopData(IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataLength, IntPtr data, IntPtr dataLength, IntPtr senderInfo); // wchar_t*, byte*, int, byte**, int*, EU_SENDER_INFO*

		/// <summary>
		/// Display obtained sender information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUShowSenderInfo(IntPtr senderInfo); // EU_SENDER_INFO*

		/// <summary>
		/// Frees memory, which is allocated for sender information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeSenderInfo(IntPtr senderInfo); // EU_SENDER_INFO*

		/// <summary>
		/// Parses the certificate into components
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUParseCertificate(IntPtr certificate, IntPtr certificateLength, IntPtr info); // byte*, int, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Reads private keys
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUReadPrivateKeyBinary(IntPtr privateKey, IntPtr privateKeyLength, IntPtr password, IntPtr certInfo); // byte*, int, wchar_t*, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Reads private keys from a file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUReadPrivateKeyFile(IntPtr privateKeyFileName, IntPtr password, IntPtr certInfo); // wchar_t*, wchar_t*, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Destroys the session
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUSessionDestroy(IntPtr session); // int*

		/// <summary>
		/// Initializes the client session (step 1)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUClientSessionCreateStep1(IntPtr expireTime, IntPtr clientSession, IntPtr clientData, IntPtr clientDataLength); // unsigned long*, int*, byte**, int*


		/// <summary>
		/// Starts the server side of the session (step 1)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUServerSessionCreateStep1(IntPtr expireTime, IntPtr clientData, IntPtr clientDataLength, IntPtr serverSession, IntPtr serverData, IntPtr serverDataLength); // unsigned long*, byte*, int, int*, byte**, int*

		/// <summary>
		/// Initializes the client session (step 2)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUClientSessionCreateStep2(IntPtr clientSession, IntPtr serverData, IntPtr serverDataLength, IntPtr clientData, IntPtr clientDataLength); // int, byte*, int, byte**, int*

		/// <summary>
		/// Completes the server side of the session (step 2)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUServerSessionCreateStep2(IntPtr serverSession, IntPtr clientData, IntPtr clientDataLength); // int, byte*, int

		/// <summary>
		/// Determines whether the session is initialized or not
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUSessionIsInitialized(IntPtr session); // int

		/// <summary>
		/// Stores session as array of bytes
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionSave(IntPtr session, IntPtr sessionData, IntPtr sessionDataLength); // int, byte**, int*

		/// <summary>
		/// Restores session from the array of bytes
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionLoad(IntPtr sessionData, IntPtr sessionDataLength, IntPtr session); // byte*, int, int*

		/// <summary>
		/// Checks the session certificates
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionCheckCertificates(IntPtr session); // int

		/// <summary>
		/// Encrypts the data within a session
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionEncrypt(IntPtr session, IntPtr data, IntPtr dataLength, IntPtr encryptedData, IntPtr encryptedDataLength); // int, byte*, int, byte**, int*

		/// <summary>
		/// Encrypts the previously set data within a session
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionEncryptContinue(IntPtr session, IntPtr data, IntPtr dataLength); // int, byte*, int

		/// <summary>
		/// Decrypts the data within a session
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionDecrypt(IntPtr session, IntPtr encryptedData, IntPtr encryptedDataLength, IntPtr data, IntPtr dataLength); // int, byte*, int, byte**, int*

		/// <summary>
		/// Decrypts the previously set encrypted data within a session
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionDecryptContinue(IntPtr session, IntPtr encryptedData, IntPtr encryptedDataLength); // int, byte*, int

		/// <summary>
		/// Checks if the data type is SignedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUIsSignedData(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Checks if the data type is EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUIsEnvelopedData(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Returns the peer's certificate information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSessionGetPeerCertificateInfo(IntPtr session, IntPtr info); // int, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Saves a new certificate to the certificate storage
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSaveCertificate(IntPtr certificate, IntPtr certificateLength); // byte*, int

		/// <summary>
		/// Reloads certificates and CRLs from disk
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURefreshFileStore(int reload); // int

		/// <summary>
		/// Receives system settings that are related to offline operation mode
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetModeSettings(IntPtr offlineMode); // int*

		/// <summary>
		/// Specifies system settings that are related to offline operation mode
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetModeSettings(int offlineMode); // int

		/// <summary>
		/// Checks if certificate status is good with OCSP or CRL protocol
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCheckCertificate(IntPtr certificate, IntPtr certificateLength); // byte*, int

		/// <summary>
		/// Converts an unprotected file into an enveloped message file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFile(IntPtr recipientCertIssuer, IntPtr recipientCertSerial, int signData, IntPtr fileName, IntPtr envelopedFileName); // wchar_t*, wchar_t*, int, wchar_t*, wchar_t*

		/// <summary>
		/// Converts an enveloped message file into user data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDevelopFile(IntPtr envelopedFileName, IntPtr fileName, IntPtr info); // wchar_t*, wchar_t*, EU_SENDER_INFO*

		/// <summary>
		/// Determines whether a file format is a SignedData file format
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUIsSignedFile(IntPtr fileName); // wchar_t*

		/// <summary>
		/// Determines whether a file format is an EnvelopedData file format
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern int EUIsEnvelopedFile(IntPtr fileName); // wchar_t*

		/// <summary>
		/// Searches a certificate by the issuer and the certificate serial number
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificate(IntPtr issuer, IntPtr serial, IntPtr pCertificate, IntPtr pCertificateBinary, IntPtr pCertificateBinaryLength); // wchar_t*, wchar_t*, wchar_t**, byte**, int*

		/// <summary>
		/// Gets user's own certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetOwnCertificate(IntPtr pCertificate, IntPtr pCertificateBinary, IntPtr pCertificateBinaryLength); // wchar_t**, byte**, int* 


		/// <summary>
		/// Enumerate user's own certificates
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnumOwnCertificates(IntPtr index, IntPtr info); // int, EU_CERT_INFO_EX* 


		/// <summary>
		/// Gets a detailed information about a certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificateInfoEx(IntPtr issuer, IntPtr serial, IntPtr pInfo); // wchar_t*, wchar_t*, EU_CERT_INFO_EX*

		/// <summary>
		/// Realeases memory allocated for a detailed certificate information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeCertificateInfoEx(IntPtr info); // EU_CERT_INFO_EX*

		/// <summary>
		/// Gets all the certificates of the envelop recipients
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetReceiversCertificates(IntPtr pCertificates); // wchar_t***

		/// <summary>
		/// Frees memory allocated for the recipient certificates
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeReceiversCertificates(IntPtr certificates); // wchar_t**

		/// <summary>
		/// Generates a private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGeneratePrivateKeyEx(
			IntPtr keyMedia, int setKeyMediaPassword, IntPtr UAKeysType, IntPtr UADSKeysSpec, IntPtr UAKEPKeysSpec, IntPtr UAParamsPath, // EU_KEYMEDIA*, int, int, int, int, wchar_t*
			IntPtr internationalKeysType, IntPtr internationalKeysSpec, IntPtr internationalParamsPath, // int, int, wchar_t*
			IntPtr userInfo, IntPtr extKeyUsages, // EU_USER_INFO*, wchar_t*
			IntPtr privKey, IntPtr privKeyLength, IntPtr privKeyInfo, IntPtr privKeyInfoLength, // byte**, int*, byte**, int*
			IntPtr UARequest, IntPtr UARequestLength, IntPtr UAReqFileName, // byte**, int*, wchar_t*
			IntPtr UAKEPRequest, IntPtr UAKEPRequestLength, IntPtr UAKEPReqFileName, // byte**, int*, wchar_t*
			IntPtr internationalRequest, IntPtr internationalRequestLength, IntPtr internationalReqFileName // byte**, int*, wchar_t*
		);
		/// <summary>
		/// Changing the password on the private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUChangePrivateKeyPassword(IntPtr keyMedia, IntPtr newPassword); // EU_KEYMEDIA*, wchar_t*

		/// <summary>
		/// Changing the password on the software private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUChangeSoftwarePrivateKeyPassword(
			IntPtr privKeySource, IntPtr privKeySourceLength, // byte*, int, 
			IntPtr oldPassword, IntPtr newPassword, // wchar_t*, wchar_t*, 
			IntPtr privKeyTarget, IntPtr privKeyTargetLength // byte**, int* 
		);

		/// <summary>
		/// Performs backup operations with private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUBackupPrivateKey(IntPtr sourceKeyMedia, IntPtr targetKeyMedia); // EU_KEYMEDIA*, EU_KEYMEDIA*

		/// <summary>
		/// Destroys the private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDestroyPrivateKey(IntPtr keyMedia); // EU_KEYMEDIA*

		/// <summary>
		/// Tries to determine if the key media specified is a hardware-based key media
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsHardwareKeyMedia(IntPtr keyMedia, IntPtr isHardware); // EU_KEYMEDIA*, int*

		/// <summary>
		/// Checks whether a private key exists
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsPrivateKeyExists(IntPtr keyMedia, IntPtr isExists); // EU_KEYMEDIA*, int*

		/// <summary>
		/// Informs library that key media password was set
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetKeyMediaPassword(IntPtr keyMedia); // EU_KEYMEDIA*

		/// <summary>
		/// Get certificate request information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCRInfo(IntPtr request, IntPtr requestLength, IntPtr info); // byte*, int, EU_CR_INFO*
		/// <summary>
		/// Frees memory allocated by the EUGetCRInfo function
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUFreeCRInfo(IntPtr info); // EU_CR_INFO*

		/// <summary>
		/// Saves all the certificates to the certificate storage
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSaveCertificates(IntPtr certificates, IntPtr certificatesLength); // byte*, int

		/// <summary>
		/// Determines whether the data contains certificates or not
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsCertificates(IntPtr certificates, IntPtr certificatesLength); // byte*, int

		/// <summary>
		/// Determines whether the file contains certificates or not
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsCertificatesFile(IntPtr fileName); // wchar_t*

		/// <summary>
		/// Add a new certificate revocation list (CRL) to the certificate storage
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSaveCRL(int fullCRL, IntPtr crl, IntPtr crlLength); // int, byte*, int

		/// <summary>
		/// Searches a certificate by the e-mail
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificateByEMail(IntPtr email, IntPtr certKeyType, IntPtr keyUsage, IntPtr onTime, IntPtr issuer, IntPtr serial); // wchar_t*, int*, int*, unsigned long*, wchar_t**, wchar_t**

		/// <summary>
		/// Searches a certificate by the NBU code
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificateByNBUCode(IntPtr nbuCode, IntPtr certKeyType, IntPtr keyUsage, IntPtr onTime, IntPtr issuer, IntPtr serial); // wchar_t*, int*, int*, unsigned long*, wchar_t**, wchar_t**

		/// <summary>
		/// Add signature to a data set
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUAppendSign( // byte*, int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			IntPtr data, IntPtr dataLength, 
			IntPtr previousSignString, IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Добавляет подпись к  набору данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUAppendSignInternal( // int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			int appendCert, 
			IntPtr previousSignString, IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			IntPtr signedDataString, IntPtr signedDataBinary, IntPtr signedDataBinaryLength
		);

		/// <summary>
		/// Проверяет электронную подпись по индексу данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataSpecific( // byte*, int, int, wchar_t*, byte*, int, EU_SIGN_INFO* 
			IntPtr data, IntPtr dataLength, 
			IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, 
			IntPtr signInfo
		);

		/// <summary>
		/// Проверяет электронную подпись набора данных по индексу
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataInternalSpecific( // int, wchar_t*, byte*, int, byte**, int*, EU_SIGN_INFO*
			IntPtr signIndex, 
			IntPtr signedDataString, IntPtr signedDataBinary, IntPtr signedDataBinaryLength, 
			IntPtr data, IntPtr dataLength, 
			IntPtr signInfo
		);

		/// <summary>
		/// Подготавливает библиотеку к добавлению подписи к набору данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUAppendSignBegin(IntPtr previousSignString, IntPtr previousSignBinary, IntPtr previousSignBinaryLength); // wchar_t*, byte*, int

		/// <summary>
		/// Подготавливает библиотеку к проверке электронной подписи по индексу данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataSpecificBegin(IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // int, wchar_t*, byte*, int

		/// <summary>
		/// Добавляет подпись к  файлу
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUAppendSignFile( // wchar_t*, wchar_t*, wchar_t*, int
			IntPtr fileName, IntPtr fileNameWithPreviousSign, IntPtr fileNameWithSign, int Externalsign
		); 

		/// <summary>
		/// Проверяет электронную подпись файла по индексу подписи
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyFileSpecific( // int, wchar_t*, wchar_t*, EU_SIGN_INFO*
			IntPtr signIndex, IntPtr fileNameWithsign, IntPtr fileName, IntPtr signInfo
		); 

		/// <summary>
		/// Добавляет подпись хэша
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUAppendSignHash( // wchar_t*, byte*, int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, 
			IntPtr previousSignString, IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Проверяет электронную подпись хэша данных по индексу подписи данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyHashSpecific( // wchar_t*, byte*, int, int, wchar_t*, byte*, int, EU_SIGN_INFO*
			IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, 
			IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, 
			IntPtr signInfo
		);

		/// <summary>
		/// Возвращает количество подписей в транспортном контейнере
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetSignsCount(IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr count); // wchar_t*, byte*, int, int*

		/// <summary>
		/// Возвращает информацию о владельце сертификата, подпись которого содержится в транспортном контейнере по индексу подписи
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetSignerInfo(IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr certInfoEx, IntPtr certificate, IntPtr certificateLength); // int, wchar_t*, byte*, int, EU_CERT_INFO_EX*, wchar_t**, byte**, int*

		/// <summary>
		/// Возвращает количество подписей в файле
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileSignsCount(IntPtr fileNameWithSign, IntPtr count); // wchar_t*, int*

		/// <summary>
		/// Возвращает информацию о владельце сертификата, подпись которого содержится в файле по индексу подписи
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileSignerInfo(IntPtr signIndex, IntPtr fileNameWithSign, IntPtr certInfoEx, IntPtr certificate, IntPtr certificateLength); // int, wchar_t*, EU_CERT_INFO_EX*, wchar_t**, byte**, int*

		/// <summary>
		/// Проверяет наличие подписи в данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsAlreadySigned(IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr isAlreadySigned); // wchar_t*, byte*, int, int*

		/// <summary>
		/// Проверяет наличие подписи в файле
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsFileAlreadySigned(IntPtr fileNameWithSign, IntPtr isAlreadySigned); // wchar_t*, int*

		/// <summary>
		/// Рассчитывает хэш данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataWithParams( // byte*, int, byte*, int, wchar_t**, byte**, int*
			IntPtr certificate, IntPtr certificateLength, 
			IntPtr data, IntPtr dataLength, 
			IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength
		);
		
		/// <summary>
		/// Инициализирует библиотеку для хэширования данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataBeginWithParams(IntPtr certificate, IntPtr certificateLength); // byte*, int

		/// <summary>
		/// Рассчитывает хэш файла
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashFileWithParams( // byte*, int, wchar_t*, wchar_t**, byte**, int*
			IntPtr certificate, IntPtr certificateLength, 
			IntPtr fileName, 
			IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength
		);

		/// <summary>
		/// Инициализирует библиотеку для хэширования данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataBeginWithParamsCtx( // byte*, int, unsigned int*
			IntPtr certificate, IntPtr certificateLength,
			IntPtr context
		);

		/// <summary>
		/// Продолжает рассчитывать хэш данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataContinueCtx(IntPtr context, IntPtr data, IntPtr dataLength); // unsigned int, byte*, int

		/// <summary>
		/// Рассчитывает хэш данных
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUHashDataEndCtx( // unsigned int, wchar_t**, byte**, int*
			IntPtr context, 
			IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength
		);

		/// <summary>
		/// Конвертирует незащищенные данные в сообщение типа EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataEx( // wchar_t**, wchar_t**, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientCertIssuers, IntPtr recipientCertSerials, int signData, 
			IntPtr data, IntPtr dataLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Конвертирует незащищенный файл в файл с сообщением EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileEx( // wchar_t**, wchar_t**, int, wchar_t*, wchar_t*
			IntPtr recipientCertIssuers, IntPtr recipientCertSerials, int signData, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Конвертирует незащищенные данные в сообщение типа EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataToRecipients( // int, byte**, int*, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, int signData, 
			IntPtr data, IntPtr dataLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Конвертирует незащищенный файл в файл с сообщением EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileToRecipients( // int, byte**, int*, int, wchar_t*, wchar_t*
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, int signData, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Конвертирует незащищенные данные в сообщение типа EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataExWithDynamicKey( // wchar_t**, wchar_t**, int, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientCertIssuers, IntPtr recipientCertSerials, int signData, int appendCert, 
			IntPtr data, IntPtr dataLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Конвертирует незащищенный файл в файл с сообщением EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileExWithDynamicKey( // wchar_t**, wchar_t**, int, int, wchar_t*, wchar_t*
			IntPtr recipientCertIssuers, IntPtr recipientCertSerials, int signData, int appendCert, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Конвертирует незащищенные данные в сообщение типа EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataToRecipientsWithDynamicKey( // int, byte**, int*, int, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, int signData, int appendCert, 
			IntPtr data, IntPtr dataLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Конвертирует незащищенный файл в файл с сообщением EnvelopedData
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileToRecipientsWithDynamicKey( // int, byte**, int*, int, int, wchar_t*, wchar_t*
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, int signData, int appendCert, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Создает пустую подпись, включающую в себя все сертификаты, по переданным данным (файлам) вместе с подписью
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCreateEmptySign(IntPtr data, IntPtr dataLength, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Создает сущность подписи, включающую в себя хэш данных, подлежащих подписи
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCreateSigner(IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength, IntPtr signerString, IntPtr signerBinary, IntPtr signerBinaryLength); // wchar_t*, byte*, int, wchar_t**, byte**, int*

		/// <summary>
		/// Добавляет сущность подписи в существующую подпись
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUAppendSigner( // wchar_t*, byte*, int, byte*, int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			IntPtr signerString, IntPtr signerBinary, IntPtr signerBinaryLength, 
			IntPtr certificate, IntPtr certificateLength, 
			IntPtr previousSignString, IntPtr previousSignBinary, IntPtr previousSignLength, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Sets the value of the library runtime parametr
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetRuntimeParameter(IntPtr parameterName, IntPtr parameterValue, IntPtr parameterValueLength); // wchar_t*, byte*, int

		/// <summary>
		/// Converts unprotected data to an EnvelopedData message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataToRecipientsEx( // int, byte**, int*, int*, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, IntPtr recipientsAppendType, int signData,
			IntPtr data, IntPtr dataLength,
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Converts unprotected file to an enveloped message file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileToRecipientsEx( // int, byte**, int*, int*, int, wchar_t*, wchar_t*
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, IntPtr recipientsAppendType, int signData,
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Converts unprotected data to an EnvelopedData message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataToRecipientsWithOCode( // wchar_t*, int, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientsOCode, IntPtr recipientsAppendType, int signData,
			IntPtr data, IntPtr dataLength,
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Processes a piece of data for signing within a context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataContinueCtx(IntPtr context, IntPtr data, IntPtr dataLength); // unsigned int, byte*, int

		/// <summary>
		/// Creates an electronic signature for the previously obtained data within a context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataEndCtx( // unsigned int, int, wchar_t**, byte**, int*
			IntPtr context, int appendCert, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Prepares library for signature verification of the data obtained in parts within a context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataBeginCtx( // wchar_t*, byte*, int, unsigned int*
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength,
			IntPtr context
		);

		/// <summary>
		/// Processes a previously obtained piece of data (for signature verification, when a data set is too large)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataContinueCtx(IntPtr context, IntPtr data, IntPtr dataLength); // unsigned int, byte*, int

		/// <summary>
		/// Verifies signature and receives signature information, using the previously obtained data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataEndCtx(IntPtr context, IntPtr signInfo); // unsigned int, EU_SIGN_INFO*

		/// <summary>
		/// Resets a set of data that was obtained before
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUResetOperationCtx(IntPtr context); // unsigned int

		/// <summary>
		/// Creates an electronic signature data set without a PKI format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataRSA(IntPtr data, IntPtr dataLength, int appendCert, int externalSign, IntPtr signedDataString, IntPtr signedDataBinary, IntPtr signedDataLength); // byte*, int, int, int, wchar_t**, byte**, int*

		/// <summary>
		/// Processes a previously obtained piece of data (for electronic signature data set creation without a PKI format message)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataRSAContinue(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Creates an electronic signature for the previously obtained data (without a PKI format message)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataRSAEnd(int appendCert, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength); // int, wchar_t**, byte**, int*

		/// <summary>
		/// Creates an electronic signature for the file without a PKI format message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignFileRSA(IntPtr fileName, IntPtr fileNameWithsign, int Externalsign); // wchar_t*, wchar_t*, int

		/// <summary>
		/// Processes a piece of data for signing without a PKI format message within a context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataRSAContinueCtx(IntPtr context, IntPtr data, IntPtr dataLength); // unsigned int, byte*, int

		/// <summary>
		/// Creates an electronic signature for the previously obtained data (without a PKI format message) within a context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSignDataRSAEndCtx( // unsigned int, int, wchar_t**, byte**, int*
			IntPtr context, int appendCert, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Gets a reference block of a private key in a string format
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetKeyInfo(IntPtr keyMedia, IntPtr privKeyInfo, IntPtr privKeyInfoLength); // EU_KEYMEDIA*, wchar_t**, int*

		/// <summary>
		/// Gets a reference block of a private key in a string format
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetKeyInfoBinary(
			IntPtr privateKey, IntPtr privateKeyLength, // byte*, int, 
			IntPtr password, // wchar_t*, 
			IntPtr privKeyInfo, IntPtr privKeyInfoLength // wchar_t**, int* 
		);

		/// <summary>
		/// Gets a reference block of a private key in a string format
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetKeyInfoFile(
			IntPtr privateKeyFileName, // wchar_t*, 
			IntPtr password, // wchar_t*, 
			IntPtr privKeyInfo, IntPtr privKeyInfoLength // wchar_t**, int* 
		);

		/// <summary>
		/// Gets certificates specified in private key reference block
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificatesByKeyInfo(
			IntPtr privKeyInfo, IntPtr privKeyInfoLength, // wchar_t*, int, 
			IntPtr cmpServers, IntPtr cmpServersPorts, // wchar_t*, wchar_t*
			IntPtr certificates, IntPtr certificatesLength // wchar_t**, int*
		);

		/// <summary>
		/// Updates a file of the EnvelopedData format by additional envelopping using the evaluation function
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopAppendData( // byte*, int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			IntPtr data, IntPtr dataLength, 
			IntPtr previousEnvelopedDataString, IntPtr previousEnvelopedDataBinary, IntPtr previousEnvelopedDataBinaryLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Updates a file of the EnvelopedData format by additional envelopping
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopAppendFile(IntPtr fileName, IntPtr previousEnvelopedFileName, IntPtr envelopedFileName); // wchar_t*, wchar_t*, wchar_t*

		/// <summary>
		/// Updates a file of the EnvelopedData format by additional envelopping using the given certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopAppendDataEx( // byte*, int, byte*, int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			IntPtr data, IntPtr dataLength, 
			IntPtr senderCert, IntPtr senderCertLength, 
			IntPtr previousEnvelopedDataString, IntPtr previousEnvelopedDataBinary, IntPtr previousEnvelopedDataBinaryLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Updates a file of the EnvelopedData format by additional envelopping using the given certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopAppendFileEx( // wchar_t*, byte*, int, wchar_t*, wchar_t*
			IntPtr fileName, 
			IntPtr senderCert, IntPtr senderCertLength, 
			IntPtr previousEnvelopedFileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Unpacks envelop message and receives user data in accordance to the given certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDevelopDataEx( // wchar_t*, byte*, int, byte*, int, byte**, int*, EU_SENDER_INFO*
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataLength, 
			IntPtr senderCert, IntPtr senderCertLength, 
			IntPtr data, IntPtr dataLength, 
			IntPtr senderInfo
		);

		/// <summary>
		/// Converts an enveloped message file into user data using the given certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDevelopFileEx( // wchar_t*, byte*, int, wchar_t*, EU_SENDER_INFO*
			IntPtr envelopedFileName, 
			IntPtr senderCert, IntPtr senderCertLength, 
			IntPtr fileName, 
			IntPtr info
		);

		/// <summary>
		/// Receives system settings that are related to OCSP Access Info mode
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetOCSPAccessInfoModeSettings(IntPtr enabled); // int*

		/// <summary>
		/// Specifies system settings that are related to OCSP Access Info mode
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetOCSPAccessInfoModeSettings(int enabled); // int

		/// <summary>
		/// Enumerates OCSP Access Info system settings
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnumOCSPAccessInfoSettings(IntPtr index, IntPtr issuerCN, IntPtr address, IntPtr port); // int, wchar_t*, wchar_t*, wchar_t*

		/// <summary>
		/// Gets OCSP Access Information system settings
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetOCSPAccessInfoSettings(IntPtr issuerCN, IntPtr address, IntPtr port); // wchar_t*, wchar_t*, wchar_t*

		/// <summary>
		/// Sets OCSP Access Information system settings
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetOCSPAccessInfoSettings(IntPtr issuerCN, IntPtr address, IntPtr port); // wchar_t*, wchar_t*, wchar_t*

		/// <summary>
		/// Deletes OCSP Access Information system settings
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDeleteOCSPAccessInfoSettings(IntPtr issuerCN); // wchar_t*

		/// <summary>
		/// Checks if certificate status is good with OCSP or CRL protocol
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCheckCertificateByIssuerAndSerialEx( // wchar_t*, wchar_t*, wchar_t*, byte*, int, int*
			IntPtr issuer, IntPtr serial, 
			IntPtr certificate, IntPtr certificateBinary, IntPtr certificateBinaryLength, 
			IntPtr ocspAvailability
		);

		/// <summary>
		/// Parses the certificate into components
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUParseCertificateEx(IntPtr certificate, IntPtr certificateLength, IntPtr info); // byte*, int, EU_CERT_INFO_EX*

		/// <summary>
		/// Initializes the client session (with dynamic key) (step 1)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUClientDynamicKeySessionCreate( // unsigned long*, wchar_t*, wchar_t*, byte*, int, int*, byte**, int*
			IntPtr expireTime, 
			IntPtr serverCertIssuer, IntPtr serverCertSerial, IntPtr serverCertBinary, IntPtr serverCertBinaryLength, 
			IntPtr clientSession, IntPtr clientData, IntPtr clientDataLength
		);

		/// <summary>
		/// Starts the session server side (with the dynamic key) (step 1)
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUServerDynamicKeySessionCreate(IntPtr expireTime, IntPtr clientData, IntPtr clientDataLength, IntPtr serverSession); // unsigned long*, byte*, int, int*

		/// <summary>
		/// Downloads the file using HTTP protocol
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUDownloadFileViaHTTP(IntPtr url, IntPtr fileName, IntPtr fileData, IntPtr fileDataLength); // wchar_t*, wchar_t*, byte**, int*

		/// <summary>
		/// Reads parameter from storage
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetStorageParameter(int isProtected, IntPtr name, IntPtr value); // int, wchar_t*, wchar_t*

		/// <summary>
		/// Writes parameter to storage
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetStorageParameter(int isProtected, IntPtr name, IntPtr value); // int, wchar_t*, wchar_t*

		/// <summary>
		/// Checks if signs are created according to old sign format not compliant with RFC3852
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsOldFormatSign(IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, IntPtr oldFormatSign); // wchar_t*, byte*, int, int*

		/// <summary>
		/// Checks if signs are created according to old sign format not compliant with RFC3852
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUIsOldFormatSignFile(IntPtr fileNameWithSign, IntPtr oldFormatSign); // wchar_t*, int*

		/// <summary>
		/// Returns information about envelop sender
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetSenderInfo( // wchar_t*, byte*, int, byte*, int, int, EU_SENDER_INFO*, byte**, int*
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength,
			IntPtr recipientCert, IntPtr recipientCertLength, 
			IntPtr dynamicKey, 
			IntPtr info, 
			IntPtr certificate, IntPtr certificateLength
		);

		/// <summary>
		/// Returns information about envelop file sender
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileSenderInfo( // wchar_t*, byte*, int, int, EU_SENDER_INFO*, byte**, int*
			IntPtr envelopedFileName, 
			IntPtr recipientCert, IntPtr recipientCertLength, 
			IntPtr dynamicKey, 
			IntPtr info, 
			IntPtr certificate, IntPtr certificateLength
		);

		/// <summary>
		/// Gets current status of SecureClient system
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSCClientIsRunning(IntPtr running); // int*

		/// <summary>
		/// Starts SecureClient system
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSCClientStart();

		/// <summary>
		/// Stops SecureClient system
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUSCClientStop();

		/// <summary>
		/// Adds new gateway
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSCClientAddGate( // wchar_t*, int16_t, wchar_t*, int16_t, wchar_t*, wchar_t* 
			IntPtr gateName, short connectPort, 
			IntPtr gatewayAddress, short gatewayPort, 
			IntPtr externalInterface, IntPtr externalRouterIPAddress 
		);

		/// <summary>
		/// Removes gateway
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSCClientRemoveGate(short connectPort); // int16_t

		/// <summary>
		/// Gets current statistics of the connection
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSCClientGetStatistic(IntPtr statistic); // EU_CONNECTION_STATISTIC_INFO*

		/// <summary>
		/// Releases memory allocated for connection statistics
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSCClientFreeStatistic(IntPtr statistic); // EU_CONNECTION_STATISTIC_INFO*

		/// <summary>
		/// Creates library context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxCreate(IntPtr context); // unsigned int*

		/// <summary>
		/// Frees library context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFree(IntPtr context); // unsigned int

		/// <summary>
		/// Sets the value of context parametr
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxSetParameter(IntPtr context, IntPtr parameterName, IntPtr parameterValue, IntPtr parameterValueLength); // unsigned int, wchar_t*, byte*, int

		/// <summary>
		/// Releases private key context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFreePrivateKey(IntPtr context); // unsigned int

		/// <summary>
		/// Reads private keys
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxReadPrivateKey(IntPtr context, IntPtr keyMedia, IntPtr privateKeyContext, IntPtr certInfo); // unsigned int, EU_KEYMEDIA*, unsigned int*, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Reads private keys
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxReadPrivateKeyBinary(
			IntPtr context, IntPtr privateKey, IntPtr privateKeyLength, // unsigned int, byte*, int, 
			IntPtr privateKeyPassword, IntPtr privateKeyContext, IntPtr certInfo // wchar_t*, unsigned int*, EU_CERT_OWNER_INFO*
		); 

		/// <summary>
		/// Reads private keys from a file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxReadPrivateKeyFile(
			IntPtr context, IntPtr privateKeyFile, // unsigned int, wchar_t*, 
			IntPtr privateKeyPassword, IntPtr privateKeyContext, IntPtr certInfo // wchar_t*, unsigned int*, EU_CERT_OWNER_INFO* 
		);

		/// <summary>
		/// Gets count of recipients
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetRecipientsCount( // wchar_t*, byte*, int, int*
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength, 
			IntPtr count
		);

		/// <summary>
		/// Gets count of envelop file recipients
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileRecipientsCount(IntPtr envelopedFile, IntPtr count); // wchar_t*, int*

		/// <summary>
		/// Gets information about recipient according to recipient index
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetRecipientInfo( // int, wchar_t*, byte*, int, int*, wchar_t**, wchar_t**, wchar_t**
			IntPtr recipientIndex, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength, 
			IntPtr recipientInfoType, 
			IntPtr recipientIssuer, IntPtr recipientSerial, IntPtr recipientKeyID
		);

		/// <summary>
		/// Gets information about recipient according to recipient index
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileRecipientInfo(
			IntPtr recipientIndex, 
			IntPtr envelopedFile, 
			IntPtr recipientInfoType, 
			IntPtr recipientIssuer, IntPtr recipientSerial, IntPtr recipientKeyID
		);

		/// <summary>
		/// Releases memory, which are allocated for context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFreeMemory(IntPtr context, IntPtr memory); // unsigned int, byte*

		/// <summary>
		/// Release memory, which is allocated for certificate owner information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFreeCertOwnerInfo(IntPtr context, IntPtr info); // unsigned int, EU_CERT_OWNER_INFO*

		/// <summary>
		/// Release memory, which is allocated for detailed certificate information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFreeCertificateInfoEx(IntPtr context, IntPtr info); // unsigned int, EU_CERT_INFO_EX*

		/// <summary>
		/// Releases memory, which is allocated for signer information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFreeSignInfo(IntPtr context, IntPtr signInfo); // unsigned int, EU_SIGN_INFO*

		/// <summary>
		/// Releases memory, which is allocated for sender information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern void EUCtxFreeSenderInfo(IntPtr context, IntPtr signInfo); // unsigned int, EU_SENDER_INFO*

		/// <summary>
		/// Gets user's own certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetOwnCertificate(IntPtr privateKeyContext, IntPtr certKeyType, IntPtr keyUsage, IntPtr info, IntPtr certificate, IntPtr certificateLength); // unsigned int, int, int, EU_CERT_INFO_EX*, byte**, int*

		/// <summary>
		/// Enumerates user's own certificates
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxEnumOwnCertificates(IntPtr privateKeyContext, IntPtr index, IntPtr info, IntPtr certificate, IntPtr certificateLength); // unsigned int, int, EU_CERT_INFO_EX*, byte**, int*

		/// <summary>
		/// Calculates hash of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxHashData( // unsigned int, int, byte*, int, byte*, int, byte**, int*
			IntPtr context, IntPtr hashAlgo, 
			IntPtr certificate, IntPtr certificateLength, 
			IntPtr data, IntPtr dataLength, 
			IntPtr hashBinary, IntPtr hashBinaryLength
		);

		/// <summary>
		/// Calculates hash of file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxHashFile( // unsigned int, int, byte*, int, wchar_t*, byte**, int*
			IntPtr context, IntPtr hashAlgo, 
			IntPtr certificate, IntPtr certificateLength, 
			IntPtr fileName, 
			IntPtr hashBinary, IntPtr hashBinaryLength
		);

		/// <summary>
		/// Initializes library for data hashing
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxHashDataBegin(IntPtr context, IntPtr hashAlgo, IntPtr certificate, IntPtr certificateLength, IntPtr hashContext); // unsigned int, int, byte*, int, unsigned int*

		/// <summary>
		/// Continues to calculate hash of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxHashDataContinue(IntPtr hashContext, IntPtr data, IntPtr dataLength); // unsigned int, byte*, int

		/// <summary>
		/// Calculates hash of a single set of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxHashDataEnd(IntPtr hashContext, IntPtr hashBinary, IntPtr hashBinaryLength); // unsigned int, byte**, int*

		/// <summary>
		/// Releses hash context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxFreeHash(IntPtr hashContext); // unsigned int

		/// <summary>
		/// Signs hash using signer context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxSignHash(IntPtr privateKeyContext, IntPtr signAlgo, IntPtr hashContext, int appendCert, IntPtr signBinary, IntPtr signBinaryLength); // unsigned int, int, unsigned int, int, byte**, int*

		/// <summary>
		/// Signs hash using signer context
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxSignHashValue(IntPtr privateKeyContext, IntPtr signAlgo, IntPtr hashBinary, IntPtr hashLength, int appendCert, IntPtr signBinary, IntPtr signBinaryLength); // unsigned int, int, byte*, int, int, byte**, int*

		/// <summary>
		/// Creates an electronic signature for the transferred data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxSignData( // unsigned int, int, byte*, int, int, int, byte**, int*
			IntPtr privateKeyContext, IntPtr signAlgo, 
			IntPtr data, IntPtr dataLength,
			int external, int appendCert,
			IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Creates an electronic signature for the file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxSignFile(IntPtr privateKeyContext, IntPtr signAlgo, IntPtr inputFile, int external, int appendCert, IntPtr outputFile); // unsigned int, int, wchar_t*, int, int, wchar_t*

		/// <summary>
		/// Determines whether the electronic signature is alrerady exists in the data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxIsAlreadySigned(IntPtr privateKeyContext, IntPtr signAlgo, IntPtr signBinary, IntPtr signBinaryLength, IntPtr isAlreadySigned); // unsigned int, int, byte*, int, int*

		/// <summary>
		/// Determines whether the electronic signature is alrerady exists in the file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxIsFileAlreadySigned(IntPtr privateKeyContext, IntPtr signAlgo, IntPtr fileNameWithSign, IntPtr isAlreadySigned); // unsigned int, int, wchar_t*, int*

		/// <summary>
		/// Appends the hash signature to the exisiting signature
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxAppendSignHash( // unsigned int, int, unsigned int, byte*, int, int, byte**, int*
			IntPtr privateKeyContext, IntPtr signAlgo, IntPtr hashContext, IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			int appendCert, 
			IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Appends the hash signature to the exisiting signature
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxAppendSignHashValue( // unsigned int, int, byte*, int, byte*, int, int, byte**, int* 
			IntPtr privateKeyContext, IntPtr signAlgo, IntPtr hashBinary, IntPtr hashLength, 
			IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			int appendCert, 
			IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Appends the data signature to the exisiting signature
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxAppendSign( // unsigned int, int, byte*, int, byte*, int, int, byte**, int*
			IntPtr privateKeyContext, IntPtr signAlgo, 
			IntPtr data, IntPtr dataLength, 
			IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			int appendCert,
			IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Appends the file signature to the exisiting signature
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxAppendSignFile( // unsigned int, int, wchar_t*, wchar_t*, int, wchar_t*
			IntPtr privateKeyContext, IntPtr signAlgo, 
			IntPtr fileName, IntPtr fileNameWithPreviousSign,
			int appendCert, 
			IntPtr fileNameWithSign
		);

		/// <summary>
		/// Creates an empty signature with all certificates within it, using given data and their signature
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxCreateEmptySign( // unsigned int, int, byte*, int, byte*, int, byte**, int*
			IntPtr context, IntPtr signAlgo, 
			IntPtr data, IntPtr dataLength, 
			IntPtr cert, IntPtr certLength, 
			IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Creates a signer, containing signing data hash
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxCreateSigner(IntPtr privateKeyContext, IntPtr signAlgo, IntPtr hashBinary, IntPtr hashLength, IntPtr signerBinary, IntPtr signerBinaryLength); // unsigned int, int, byte*, int, byte**, int*

		/// <summary>
		/// Appends signer to existing signature
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxAppendSigner( // unsigned int, int, byte*, int, byte*, int, byte*, int, byte**, int*
			IntPtr context, IntPtr signAlgo, 
			IntPtr signerBinary, IntPtr signerBinaryLength,
			IntPtr certificate, IntPtr certificateLength,
			IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Determines number of signatures in binary transport container
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetSignsCount(IntPtr context, IntPtr signBinary, IntPtr signBinaryLength, IntPtr count); // unsigned int, byte*, int, int*

		/// <summary>
		/// Determines number of signatures in file transport container
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetFileSignsCount(IntPtr context, IntPtr fileNameWithSign, IntPtr count); // unsigned int, wchar_t*, int*

		/// <summary>
		/// Determine information about certificate owner using signature in binary transport container and signature index
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetSignerInfo(IntPtr context, IntPtr signIndex, IntPtr signBinary, IntPtr signBinaryLength, IntPtr info, IntPtr certificate, IntPtr certificateLength); // unsigned int, int, byte*, int, EU_CERT_INFO_EX*, byte**, int*

		/// <summary>
		/// Determine information about certificate owner using signature in file transport container and signature index
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetFileSignerInfo(IntPtr context, IntPtr signIndex, IntPtr fileNameWithSign, IntPtr info, IntPtr certificate, IntPtr certificateLength); // unsigned int, int, wchar_t*, EU_CERT_INFO_EX*, byte**, int*

		/// <summary>
		/// Verifies electronic signature of hash
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxVerifyHash(IntPtr hashContext, IntPtr signIndex, IntPtr signBinary, IntPtr signBinaryLength, IntPtr info); // unsigned int, int, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Verifies electronic signature of hash
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxVerifyHashValue(IntPtr context, IntPtr hashBinary, IntPtr hashBinaryLength, IntPtr signIndex, IntPtr signBinary, IntPtr signBinaryLength, IntPtr info); // unsigned int, byte*, int, int, byte*, int, EU_SIGN_INFO*

		/// <summary>
		/// Verifies electronic signature of data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxVerifyData( // unsigned int, byte*, int, int, byte*, int, EU_SIGN_INFO*
			IntPtr context, 
			IntPtr data, IntPtr dataLength,
			IntPtr signIndex, IntPtr signBinary, IntPtr signBinaryLength,
			IntPtr info
		);

		/// <summary>
		/// Verifies electronic signature of signed data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxVerifyDataInternal( // unsigned int, int, byte*, int, byte**, int*, EU_SIGN_INFO*
			IntPtr context, 
			IntPtr signIndex, IntPtr signBinary, IntPtr signBinaryLength,
			IntPtr data, IntPtr dataLength,
			IntPtr info
		);

		/// <summary>
		/// Verifies electronic signature of file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxVerifyFile(IntPtr context, IntPtr signIndex, IntPtr fileNameWithSign, IntPtr fileName, IntPtr info); // unsigned int, int, wchar_t*, wchar_t*, EU_SIGN_INFO*

		/// <summary>
		/// Converts unprotected data to an EnvelopedData message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxEnvelopData( // unsigned int, int, byte**, int*, int*, int, int, byte*, int, byte**, int*
			IntPtr privateKeyContext, IntPtr recipientCertsCount, 
			IntPtr recipientCerts, IntPtr recipientCertsLength, IntPtr recipientAppendType, int signData, int appendCert,
			IntPtr data, IntPtr dataLength,
			IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Converts unprotected file to an enveloped message file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxEnvelopFile( // unsigned int, int, byte**, int*, int*, int, int, wchar_t*, wchar_t*
			IntPtr privateKeyContext, IntPtr recipientCertsCount, 
			IntPtr recipientCerts, IntPtr recipientCertsLength, IntPtr recipientAppendType, int signData, int appendCert,
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Gets information about sender of the enveloped data
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetSenderInfo( // unsigned int, byte*, int, byte*, int, int, EU_SENDER_INFO*, byte**, int*
			IntPtr context, 
			IntPtr envelopedData, IntPtr envelopedDataLength, 
			IntPtr recipientCert, IntPtr recipientCertLength, 
			IntPtr dynamicKey, 
			IntPtr info, 
			IntPtr certificate, IntPtr certificateLength
		);

		/// <summary>
		/// Gets information about sender of the enveloped file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetFileSenderInfo( // unsigned int, wchar_t*, byte*, int, int, EU_SENDER_INFO*, byte**, int*
			IntPtr context, 
			IntPtr envelopedFileName, 
			IntPtr recipientCert, IntPtr recipientCertLength, 
			IntPtr dynamicKey, 
			IntPtr info, 
			IntPtr certificate, IntPtr certificateLength
		);

		/// <summary>
		/// Gets count of recipients
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetRecipientsCount(IntPtr context, IntPtr envelopedData, IntPtr envelopedDataLength, IntPtr count); // unsigned int, byte*, int, int*

		/// <summary>
		/// Gets count of recipients from file envelop
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetFileRecipientsCount(IntPtr context, IntPtr envelopedFile, IntPtr count); // unsigned int, wchar_t*, int*

		/// <summary>
		/// Gets information about recipient according to recipient index
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetRecipientInfo( // unsigned int, int, byte*, int, int*, wchar_t**, wchar_t**, wchar_t**
			IntPtr context, IntPtr recipientIndex, 
			IntPtr envelopedData, IntPtr envelopedDataLength, 
			IntPtr recipientInfoType, 
			IntPtr recipientIssuer, IntPtr recipientSerial, IntPtr recipientKeyID
		);

		/// <summary>
		/// Gets information about recipient according to recipient index
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetFileRecipientInfo( // unsigned int, int, wchar_t*, int*, wchar_t**, wchar_t**, wchar_t**
			IntPtr context, IntPtr recipientIndex, 
			IntPtr envelopedFile, 
			IntPtr recipientInfoType, 
			IntPtr recipientIssuer, IntPtr recipientSerial, IntPtr recipientKeyID
		);

		/// <summary>
		/// Unpacks envelop message and receives user data using the given certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxDevelopData( // unsigned int, wchar_t*, byte*, int, byte*, int, byte**, int*, EU_SENDER_INFO*
			IntPtr privateKeyContext, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataLength,
			IntPtr senderCert, IntPtr senderCertLength, 
			IntPtr data, IntPtr dataLength,
			IntPtr senderInfo
		);

		/// <summary>
		/// Converts an enveloped message file into user data using the given certificate
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxDevelopFile( // unsigned int, wchar_t*, byte*, int, wchar_t*, EU_SENDER_INFO*
			IntPtr privateKeyContext, 
			IntPtr envelopedFileName, 
			IntPtr senderCert, IntPtr senderCertLength, 
			IntPtr fileName, 
			IntPtr info
		);

		/// <summary>
		/// Updates an EnvelopedData format message by additional envelopping using the evaluation function
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxEnvelopAppendData( // unsigned int, byte*, int, byte*, int, byte*, int, byte**, int*
			IntPtr privateKeyContext, 
			IntPtr data, IntPtr dataLength, 
			IntPtr senderCert, IntPtr senderCertSize, 
			IntPtr previousEnvelopedDataBinary, IntPtr previousEnvelopedDataBinaryLength, 
			IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Updates an EnvelopedData format file by additional envelopping using the evaluation function
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxEnvelopAppendFile( // unsigned int, wchar_t*, byte*, int, wchar_t*, wchar_t*
			IntPtr privateKeyContext, 
			IntPtr fileName, 
			IntPtr senderCert, IntPtr senderCertSize, 
			IntPtr previousEnvelopedFileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Gets un-signed original data from signed message
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetDataFromSignedData(IntPtr context, IntPtr signedData, IntPtr signedDataSize, IntPtr data, IntPtr dataSize); // unsigned int, byte*, int, byte**, int*

		/// <summary>
		/// Gets un-signed original data from signed file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetDataFromSignedFile(IntPtr context, IntPtr fileNameWithSignedData, IntPtr fileName); // unsigned int, wchar_t*, wchar_t*

		/// <summary>
		/// Specifies registry custom branch root key and subpath
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUSetSettingsRegPath(IntPtr rootKey, IntPtr regPath);

		/// <summary>
		/// Determines whether the signed data contains non-detached content
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxIsDataInSignedDataAvailable(IntPtr context, IntPtr signedData, IntPtr signedDataSize, IntPtr available); // unsigned int, byte*, int, int*

		/// <summary>
		/// Determines whether the signed file contains non-detached content
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxIsDataInSignedFileAvailable(IntPtr context, IntPtr fileNameWithSignedData, IntPtr available); // unsigned int, wchar_t*, int*

		/// <summary>
		/// Gets certificates from LDAP by EDRPOU code
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetCertificatesFromLDAPByEDRPOUCode( // wchar_t*, int*, int*, wchar_t*, wchar_t*, wchar_t**, int*
			IntPtr edrpou, IntPtr certKeyType, IntPtr keyUsage,
			IntPtr ldapServers, IntPtr ldapServersPorts,
			IntPtr certificates, IntPtr certificatesLength
		);

		/// <summary>
		/// Protects the data using AES CBC encryption algoritm and HMAC with keys, generated on the basis of support password with PBKDF2 (PKCS#5) algorithm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUProtectDataByPassword( // byte*, int, wchar_t*, wchar_t**, byte**, int*
			IntPtr data, IntPtr dataLength, 
			IntPtr password, 
			IntPtr protectedDataString, IntPtr protectedDataBinary, IntPtr protectedDataBinaryLength
		);

		/// <summary>
		/// Unprotects the data using AES CBC encryption algoritm and HMAC with keys, generated on the basis of support password with PBKDF2 (PKCS#5) algorithm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUUnprotectDataByPassword(IntPtr protectedDataString, IntPtr protectedDataBinary, IntPtr protectedDataBinaryLength, IntPtr password, IntPtr data, IntPtr dataLength); // wchar_t*, byte*, int, wchar_t*, byte**, int*

		/// <summary>
		/// Frees memory allocated for time-stamp information
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUFreeTimeInfo(IntPtr timeInfo); // EU_TIME_STAMP_INFO*

		/// <summary>
		/// Gets time information about sign
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetSignTimeInfo(IntPtr signIndex, IntPtr signedDataString, IntPtr signedDataBinary, IntPtr signedDataBinaryLength, IntPtr timeInfo); // int, wchar_t*, byte*, int, EU_TIME_STAMP_INFO*

		/// <summary>
		/// Gets time information about file sign
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetFileSignTimeInfo(IntPtr signIndex, IntPtr fileNameWithSignedData, IntPtr timeInfo); // int, wchar_t*, EU_TIME_STAMP_INFO*

		/// <summary>
		/// Verifies hash signature on the given time moment
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyHashOnTimeEx( // wchar_t*, byte*, int, int, wchar_t*, byte*, int, unsigned long*, int, int, EU_SIGN_INFO*
			IntPtr hashString, IntPtr hashBinary, IntPtr hashBinaryLength,
			IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength,
			IntPtr onTime, int offline, int noCRL,
			IntPtr info
		);

		/// <summary>
		/// Verifies data signature on the given time moment
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataOnTimeEx( // byte*, int, int, wchar_t*, byte*, int, unsigned long*, int, int, EU_SIGN_INFO*
			IntPtr data, IntPtr dataLength, 
			IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, 
			IntPtr onTime, int offline, int noCRL, 
			IntPtr info
		);

		/// <summary>
		/// Verifies signed data on the given time moment
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataInternalOnTimeEx( // int, wchar_t*, byte*, int, unsigned long*, int, int, byte**, int*, EU_SIGN_INFO*
			IntPtr signIndex, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, 
			IntPtr onTime, int offline, int noCRL, 
			IntPtr data, IntPtr dataLength, 
			IntPtr info
		);

		/// <summary>
		/// Prepares library for signature verification on the past time
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyDataOnTimeBeginEx( // int, wchar_t*, byte*, int, unsigned long*, int, int
			IntPtr signIndex, IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength, 
			IntPtr onTime, int offline, int noCRL
		);

		/// <summary>
		/// Verifies file signature on the given time moment
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUVerifyFileOnTimeEx(IntPtr signIndex, IntPtr fileNameWithSign, IntPtr fileName, IntPtr onTime, int offline, int noCRL, IntPtr info); // int, wchar_t*, wchar_t*, unsigned long*, int, int, EU_SIGN_INFO*

		/// <summary>
		/// Enumerates information about private keys
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxEnumPrivateKeyInfo(IntPtr privateKeyContext, IntPtr index, IntPtr keyType, IntPtr keyUsage, IntPtr keyIDsCount, IntPtr keyIDs); // unsigned int, int, int*, int*, int*, byte**

		/// <summary>
		/// Exports private key container from the private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxExportPrivateKeyContainer( // unsigned int, wchar_t*, byte*, byte**, int*
			IntPtr privateKeyContext, 
			IntPtr password, IntPtr keyID, 
			IntPtr privateKey, IntPtr privateKeyLength
		);

		/// <summary>
		/// Exports private key PFX container from the private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxExportPrivateKeyPFXContainer( // unsigned int, wchar_t*, int, int, byte*, byte*, byte**, int*
			IntPtr privateKeyContext, 
			IntPtr password, int exportCerts, IntPtr keyIDsCount, IntPtr trustedKeyIDs, IntPtr keyIDs, 
			IntPtr pfxContainer, IntPtr pfxContainerLength
		);

		/// <summary>
		/// Exports private key container from the private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxExportPrivateKeyContainerFile(IntPtr privateKeyContext, IntPtr password, IntPtr keyID, IntPtr fileName); // unsigned int, wchar_t*, byte*, wchar_t*

		/// <summary>
		/// Exports private key PFX container from the private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxExportPrivateKeyPFXContainerFile(IntPtr privateKeyContext, IntPtr password, int exportCerts, IntPtr keyIDsCount, IntPtr trustedKeyIDs, IntPtr keyIDs, IntPtr fileName); // unsigned int, wchar_t*, int, int, byte*, byte*, wchar_t*

		/// <summary>
		/// Returns certificate from private key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxGetCertificateFromPrivateKey(IntPtr privateKeyContext, IntPtr keyID, IntPtr infoEx, IntPtr certificate, IntPtr certificateLength); // unsigned int, byte*, EU_CERT_INFO_EX*, byte**, int*

		/// <summary>
		/// Envelopes data for transmission encrypted using recipient certificate’s public key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawEnvelopData( // byte*, int, byte*, int, wchar_t**, byte**, int*
			IntPtr recipientCert, IntPtr recipientCertLength, 
			IntPtr data, IntPtr dataLength, 
			IntPtr envDataString, IntPtr envDataBinary, IntPtr envDataBinaryLength
		);

		/// <summary>
		/// Unpacks envelop message and receives user data encrypted using sender certificate’s public key
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURawDevelopData(IntPtr envDataString, IntPtr envDataBinary, IntPtr envDataBinaryLength, IntPtr data, IntPtr dataLength, IntPtr info); // wchar_t*, byte*, int, byte**, int*, EU_SENDER_INFO*

		/// <summary>
		/// Envelopes data for transmission, using given recipients and encryption algoritm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataRSAEx( // int, wchar_t**, wchar_t**, int, byte*, int, wchar_t**, byte**, int*
			IntPtr contentEncAlgoType, 
			IntPtr recipientCertIssuers, IntPtr recipientCertSerials, int signData, 
			IntPtr data, IntPtr dataLength, 
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Envelopes data for transmission, using given recipient and encryption algoritm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataRSA( // int, wchar_t*, wchar_t*, int, byte*, int, wchar_t**, byte**, int*
			IntPtr contentEncAlgoType, 
			IntPtr recipientCertIssuer, IntPtr recipientCertSerial, int signData,
			IntPtr data, IntPtr dataLength,
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Converts an unprotected file into an enveloped message file by using given recipients and encryptyion algoritm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileRSAEx( // int, wchar_t**, wchar_t**, int, wchar_t*, wchar_t*
			IntPtr contentEncAlgoType, 
			IntPtr recipientCertIssuers, IntPtr recipientCertSerials, int signData, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Converts an unprotected file into an enveloped message file by using given recipient and encryptyion algoritm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileRSA( // int, wchar_t*, wchar_t*, int, wchar_t*, wchar_t*
			IntPtr contentEncAlgoType, 
			IntPtr recipientCertIssuer, IntPtr recipientCertSerial, int signData, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Returns known certificates of the envelop data recipients
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGetReceiversCertificatesRSA(IntPtr certificates); // wchar_t***

		/// <summary>
		/// Converts unprotected data to an EnvelopedData message using given recipients and encryption algoritm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopDataToRecipientsRSA( // int, int, byte**, int*, int, byte*, int, wchar_t**, byte**, int*
			IntPtr contentEncAlgoType, 
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, int signData,
			IntPtr data, IntPtr dataLength,
			IntPtr envelopedDataString, IntPtr envelopedDataBinary, IntPtr envelopedDataBinaryLength
		);

		/// <summary>
		/// Converts unprotected file to an enveloped message file using given recipients and encryption algoritm
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUEnvelopFileToRecipientsRSA( // int, int, byte**, int*, int, wchar_t*, wchar_t*
			IntPtr contentEncAlgoType, 
			IntPtr recipientsCerts, IntPtr recipientCerts, IntPtr recipientCertsLength, int signData, 
			IntPtr fileName, IntPtr envelopedFileName
		);

		/// <summary>
		/// Remove signature from data set
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURemoveSign( // int, wchar_t*, byte*, int, wchar_t**, byte**, int*
			IntPtr signIndex, 
			IntPtr previousSignString, IntPtr previousSignBinary, IntPtr previousSignBinaryLength, 
			IntPtr signString, IntPtr signBinary, IntPtr signBinaryLength
		);

		/// <summary>
		/// Remove signature from file
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EURemoveSignFile(IntPtr signIndex, IntPtr previousSignFile, IntPtr signFile); // int, wchar_t*, wchar_t*

		/// <summary>
		/// Generates PRNG sequence
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUGeneratePRNGSequence(IntPtr data, IntPtr dataLength); // byte*, int

		/// <summary>
		/// Sends certificate status change request
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUChangeOwnCertificatesStatus(IntPtr requestType, IntPtr revocationReason); // int, int

		/// <summary>
		/// Sends certificate status change request
		/// </summary>
		[DllImport(EU_LIBRARY_NAME)]
		private static extern IntPtr EUCtxChangeOwnCertificatesStatus(IntPtr privateKeyContext, IntPtr requestType, IntPtr revocationReason); // unsigned int, int, int
		#endregion
	}
}
