/*
 * Stand-in for euscp, the signing library behind IEUSignCP (002_CommonEUSignDroid; the vendor's native library
 * is not available here). It exports only the entry points the app's jobs reach, with the calling conventions
 * of the wrapper: strings are char* in windows-1251, DWORD is unsigned long, BOOL is int, the structures are
 * packed, buffers handed out through pointer slots are malloc'ed here and freed by EUFreeMemory, and the
 * strings inside EU_CERT_OWNER_INFO / EU_SIGN_INFO are freed by EUFreeCertOwnerInfo / EUFreeSignInfo.
 * The work is done with OpenSSL's libcrypto:
 *   - keys are PKCS#12 files (key and certificate); a wrong password fails with EU_ERROR_BAD_PRIVATE_KEY (24);
 *     a USB token (key media type 1) is a device handed to libosi, holding a PKCS#12 file;
 *   - signatures are CMS SignedData, detached, over the bytes as given, with the signer's certificate and the
 *     signing time, in base64 without line breaks; verification checks the signature over the data and the
 *     certificate's validity at the signing time (EU_ERROR_BAD_SIGNATURE 35, EU_ERROR_INVALID_CERT_TIME 52)
 *     and fills EU_SIGN_INFO from the signer's certificate (EDRPOU: organizationIdentifier, DRFO: the subject's
 *     serialNumber, both without a "XXXUA-" prefix);
 *   - the settings setters keep their values (nothing depends on them being set: the app applies them only once);
 *   - the secure-connection client is a plain TCP forwarder: a gate listens on 127.0.0.1:connectPort and
 *     forwards each connection to the gateway's address and port.
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <errno.h>
#include <netdb.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#include <openssl/bio.h>
#include <openssl/cms.h>
#include <openssl/evp.h>
#include <openssl/pkcs12.h>
#include <openssl/x509.h>
#include <openssl/x509v3.h>

#include "osi.h"

#define EXPORT __attribute__((visibility("default")))

typedef unsigned long DWORD;
typedef int BOOL;
typedef unsigned char BYTE;

#define EU_ERROR_NONE 0
#define EU_ERROR_UNKNOWN 0xFFFF
#define EU_ERROR_NOT_INITIALIZED 1
#define EU_ERROR_BAD_PARAMETER 2
#define EU_ERROR_TRANSMIT_REQUEST 5
#define EU_ERROR_MEMORY_ALLOCATION 6
#define EU_WARNING_END_OF_ENUM 7
#define EU_ERROR_KEY_MEDIAS_READ_FAILED 19
#define EU_ERROR_BAD_PRIVATE_KEY 24
#define EU_ERROR_PKI_FORMATS_FAILED 33
#define EU_ERROR_BAD_SIGNATURE 35
#define EU_ERROR_STORAGE_FAILED 49
#define EU_ERROR_BAD_CERT 50
#define EU_ERROR_CERT_NOT_FOUND 51
#define EU_ERROR_INVALID_CERT_TIME 52

#define EU_KEY_MEDIA_TYPE_FILE 0
#define EU_KEY_MEDIA_TYPE_USB_TOKEN 1
#define EU_DESCRIPTION_SIZE 257

/* The vendor and product ids of the USB tokens the app asks access for. */
#define TOKEN_VENDOR_ID 0x03EB
#define TOKEN_PRODUCT_ID 0x9301

#pragma pack(push, 1)

typedef struct
{
    unsigned short wYear;
    unsigned short wMonth;
    unsigned short wDayOfWeek;
    unsigned short wDay;
    unsigned short wHour;
    unsigned short wMinute;
    unsigned short wSecond;
    unsigned short wMilliseconds;
} SYSTEMTIME;

#define EU_OWNER_FIELDS \
    BOOL bFilled; \
    char *pszIssuer; \
    char *pszIssuerCN; \
    char *pszSerial; \
    char *pszSubject; \
    char *pszSubjCN; \
    char *pszSubjOrg; \
    char *pszSubjOrgUnit; \
    char *pszSubjTitle; \
    char *pszSubjState; \
    char *pszSubjLocality; \
    char *pszSubjFullName; \
    char *pszSubjAddress; \
    char *pszSubjPhone; \
    char *pszSubjEMail; \
    char *pszSubjDNS; \
    char *pszSubjEDRPOUCode; \
    char *pszSubjDRFOCode;

typedef struct
{
    EU_OWNER_FIELDS
} EU_CERT_OWNER_INFO;

typedef struct
{
    EU_OWNER_FIELDS
    BOOL bTimeAvail;
    BOOL bTimeStamp;
    SYSTEMTIME Time;
} EU_SIGN_INFO;

typedef struct
{
    DWORD dwTypeIndex;
    DWORD dwDevIndex;
    char szPassword[65];
} EU_KEY_MEDIA;

#pragma pack(pop)

_Static_assert(sizeof(EU_CERT_OWNER_INFO) == sizeof(BOOL) + 17 * sizeof(char *), "EU_CERT_OWNER_INFO is packed");
_Static_assert(sizeof(EU_SIGN_INFO) == sizeof(EU_CERT_OWNER_INFO) + 2 * sizeof(BOOL) + 16, "EU_SIGN_INFO is packed");
_Static_assert(sizeof(EU_KEY_MEDIA) == 2 * sizeof(DWORD) + 65, "EU_KEY_MEDIA is packed");

/* ---------------------------------------------------------------------------------------------- state */

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static BOOL g_initialized;

/* The settings, as the setters were given them. */
static struct
{
    char settingsPath[1041];
    char fileStorePath[1041];
    BOOL checkCRLs, autoRefresh, ownCRLsOnly, fullAndDeltaCRLs, autoDownloadCRLs, saveLoadedCerts;
    DWORD expireTime;
    BOOL useProxy, proxyAnonymous, proxySavePassword;
    char proxyAddress[257], proxyPort[6], proxyUser[65], proxyPassword[65];
    BOOL getStamps;
    char tspAddress[257], tspPort[6];
    BOOL useOCSP, ocspBeforeStore;
    char ocspAddress[257], ocspPort[6];
    BOOL useLDAP, ldapAnonymous;
    char ldapAddress[257], ldapPort[6], ldapUser[65], ldapPassword[65];
    BOOL useCMP;
    char cmpAddress[257], cmpPort[6], cmpCommonName[257];
    BOOL offlineMode;
} g_settings;

/* The private key read last, its certificate and the other certificates of its container. */
static EVP_PKEY *g_key;
static X509 *g_cert;
static STACK_OF(X509) *g_chain;

/* ------------------------------------------------------------------------------------ windows-1251 */

/* Unicode of the bytes 0x80..0xFF of windows-1251 (0 for the one unassigned byte). */
static const unsigned short cp1251_high[128] = {
    0x0402, 0x0403, 0x201A, 0x0453, 0x201E, 0x2026, 0x2020, 0x2021,
    0x20AC, 0x2030, 0x0409, 0x2039, 0x040A, 0x040C, 0x040B, 0x040F,
    0x0452, 0x2018, 0x2019, 0x201C, 0x201D, 0x2022, 0x2013, 0x2014,
    0x0000, 0x2122, 0x0459, 0x203A, 0x045A, 0x045C, 0x045B, 0x045F,
    0x00A0, 0x040E, 0x045E, 0x0408, 0x00A4, 0x0490, 0x00A6, 0x00A7,
    0x0401, 0x00A9, 0x0404, 0x00AB, 0x00AC, 0x00AD, 0x00AE, 0x0407,
    0x00B0, 0x00B1, 0x0406, 0x0456, 0x0491, 0x00B5, 0x00B6, 0x00B7,
    0x0451, 0x2116, 0x0454, 0x00BB, 0x0458, 0x0405, 0x0455, 0x0457,
    0x0410, 0x0411, 0x0412, 0x0413, 0x0414, 0x0415, 0x0416, 0x0417,
    0x0418, 0x0419, 0x041A, 0x041B, 0x041C, 0x041D, 0x041E, 0x041F,
    0x0420, 0x0421, 0x0422, 0x0423, 0x0424, 0x0425, 0x0426, 0x0427,
    0x0428, 0x0429, 0x042A, 0x042B, 0x042C, 0x042D, 0x042E, 0x042F,
    0x0430, 0x0431, 0x0432, 0x0433, 0x0434, 0x0435, 0x0436, 0x0437,
    0x0438, 0x0439, 0x043A, 0x043B, 0x043C, 0x043D, 0x043E, 0x043F,
    0x0440, 0x0441, 0x0442, 0x0443, 0x0444, 0x0445, 0x0446, 0x0447,
    0x0448, 0x0449, 0x044A, 0x044B, 0x044C, 0x044D, 0x044E, 0x044F,
};

/* A malloc'ed windows-1251 copy of UTF-8 text; characters it cannot hold become '?'. */
static char *utf8_to_cp1251(const char *s)
{
    size_t n = strlen(s), i = 0, o = 0;
    char *out = malloc(n + 1);

    if (out == NULL)
        return NULL;
    while (i < n)
    {
        unsigned char c = (unsigned char)s[i];
        unsigned int cp;
        int extra, k;

        if (c < 0x80)
        {
            out[o++] = (char)c;
            i++;
            continue;
        }
        extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        cp = extra == 3 ? c & 0x07 : extra == 2 ? c & 0x0F : c & 0x1F;
        for (k = 1; k <= extra && i + k < n; k++)
            cp = (cp << 6) | ((unsigned char)s[i + k] & 0x3F);
        i += extra + 1;
        out[o] = '?';
        for (k = 0; k < 128; k++)
        {
            if (cp1251_high[k] == cp && cp != 0)
            {
                out[o] = (char)(0x80 + k);
                break;
            }
        }
        o++;
    }
    out[o] = 0;
    return out;
}

/* A malloc'ed UTF-8 copy of windows-1251 text. */
static char *cp1251_to_utf8(const char *s)
{
    size_t n = strlen(s), o = 0, i;
    char *out = malloc(3 * n + 1);

    if (out == NULL)
        return NULL;
    for (i = 0; i < n; i++)
    {
        unsigned char c = (unsigned char)s[i];
        unsigned int cp = c < 0x80 ? c : cp1251_high[c - 0x80];

        if (cp < 0x80)
            out[o++] = (char)cp;
        else if (cp < 0x800)
        {
            out[o++] = (char)(0xC0 | (cp >> 6));
            out[o++] = (char)(0x80 | (cp & 0x3F));
        }
        else
        {
            out[o++] = (char)(0xE0 | (cp >> 12));
            out[o++] = (char)(0x80 | ((cp >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (cp & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

static void copy_setting(char *to, size_t size, const char *from)
{
    snprintf(to, size, "%s", from != NULL ? from : "");
}

/* --------------------------------------------------------------------------------- certificates */

/* The first value of the name's attribute nid, as malloc'ed windows-1251 text ("" when absent). */
static char *name_entry(const X509_NAME *name, int nid)
{
    int index = X509_NAME_get_index_by_NID(name, nid, -1);
    unsigned char *utf8 = NULL;
    char *text;

    if (index < 0 || ASN1_STRING_to_UTF8(&utf8, X509_NAME_ENTRY_get_data(X509_NAME_get_entry(name, index))) < 0)
        return strdup("");
    text = utf8_to_cp1251((const char *)utf8);
    OPENSSL_free(utf8);
    return text;
}

/* A code such as "NTRUA-12345678" or "TINUA-1234567890" without its prefix. */
static char *code_entry(const X509_NAME *name, int nid)
{
    char *text = name_entry(name, nid);
    char *dash = strrchr(text, '-');

    if (dash != NULL)
        memmove(text, dash + 1, strlen(dash + 1) + 1);
    return text;
}

static char *name_line(const X509_NAME *name)
{
    BIO *bio = BIO_new(BIO_s_mem());
    char *data, *utf8, *text;
    long length;

    if (bio == NULL)
        return strdup("");
    X509_NAME_print_ex(bio, name, 0, XN_FLAG_ONELINE & ~ASN1_STRFLGS_ESC_MSB);
    length = BIO_get_mem_data(bio, &data);
    utf8 = malloc(length + 1);
    if (utf8 == NULL)
    {
        BIO_free(bio);
        return strdup("");
    }
    memcpy(utf8, data, length);
    utf8[length] = 0;
    BIO_free(bio);
    text = utf8_to_cp1251(utf8);
    free(utf8);
    return text;
}

/* The first subject alternative name of the type (GEN_EMAIL, GEN_DNS), "" when there is none. */
static char *alt_name(X509 *cert, int type)
{
    GENERAL_NAMES *names = X509_get_ext_d2i(cert, NID_subject_alt_name, NULL, NULL);
    char *text = NULL;
    int i;

    for (i = 0; names != NULL && i < sk_GENERAL_NAME_num(names) && text == NULL; i++)
    {
        GENERAL_NAME *name = sk_GENERAL_NAME_value(names, i);
        if (name->type == type)
            text = strndup((const char *)ASN1_STRING_get0_data(name->d.ia5), ASN1_STRING_length(name->d.ia5));
    }
    GENERAL_NAMES_free(names);
    return text != NULL ? text : strdup("");
}

static char *serial_hex(X509 *cert)
{
    BIGNUM *bn = ASN1_INTEGER_to_BN(X509_get0_serialNumber(cert), NULL);
    char *hex = bn != NULL ? BN_bn2hex(bn) : NULL;
    char *text = strdup(hex != NULL ? hex : "");

    OPENSSL_free(hex);
    BN_free(bn);
    return text;
}

/*
 * Fills the leading fields of EU_CERT_OWNER_INFO and EU_SIGN_INFO (the same layout) from the certificate.
 */
static void fill_owner(EU_CERT_OWNER_INFO *info, X509 *cert)
{
    const X509_NAME *issuer = X509_get_issuer_name(cert);
    const X509_NAME *subject = X509_get_subject_name(cert);
    char *email;

    info->pszIssuer = name_line(issuer);
    info->pszIssuerCN = name_entry(issuer, NID_commonName);
    info->pszSerial = serial_hex(cert);
    info->pszSubject = name_line(subject);
    info->pszSubjCN = name_entry(subject, NID_commonName);
    info->pszSubjOrg = name_entry(subject, NID_organizationName);
    info->pszSubjOrgUnit = name_entry(subject, NID_organizationalUnitName);
    info->pszSubjTitle = name_entry(subject, NID_title);
    info->pszSubjState = name_entry(subject, NID_stateOrProvinceName);
    info->pszSubjLocality = name_entry(subject, NID_localityName);
    info->pszSubjFullName = name_entry(subject, NID_commonName);
    info->pszSubjAddress = name_entry(subject, NID_streetAddress);
    info->pszSubjPhone = name_entry(subject, NID_telephoneNumber);
    email = name_entry(subject, NID_pkcs9_emailAddress);
    if (email[0] == 0)
    {
        free(email);
        email = alt_name(cert, GEN_EMAIL);
    }
    info->pszSubjEMail = email;
    info->pszSubjDNS = alt_name(cert, GEN_DNS);
    info->pszSubjEDRPOUCode = code_entry(subject, NID_organizationIdentifier);
    info->pszSubjDRFOCode = code_entry(subject, NID_serialNumber);
    info->bFilled = 1;
}

/* Frees the strings of a filled owner info; an unfilled one (only bFilled is set by the caller) is left. */
static void free_owner(EU_CERT_OWNER_INFO *info)
{
    if (info == NULL || !info->bFilled)
        return;
    free(info->pszIssuer);
    free(info->pszIssuerCN);
    free(info->pszSerial);
    free(info->pszSubject);
    free(info->pszSubjCN);
    free(info->pszSubjOrg);
    free(info->pszSubjOrgUnit);
    free(info->pszSubjTitle);
    free(info->pszSubjState);
    free(info->pszSubjLocality);
    free(info->pszSubjFullName);
    free(info->pszSubjAddress);
    free(info->pszSubjPhone);
    free(info->pszSubjEMail);
    free(info->pszSubjDNS);
    free(info->pszSubjEDRPOUCode);
    free(info->pszSubjDRFOCode);
    memset(info, 0, sizeof(EU_CERT_OWNER_INFO));
}

/* ------------------------------------------------------------------------------------- base64 */

static char *base64_encode(const unsigned char *data, int length)
{
    char *text = malloc(4 * ((length + 2) / 3) + 1);

    if (text != NULL)
        EVP_EncodeBlock((unsigned char *)text, data, length);
    return text;
}

/* Hands DER data out as the library does: as base64 text, as binary with its length, or both (each where asked). */
static DWORD hand_out(const unsigned char *der, int length, char **text, BYTE **binary, DWORD *binaryLength)
{
    if (text != NULL && (*text = base64_encode(der, length)) == NULL)
        return EU_ERROR_MEMORY_ALLOCATION;
    if (binary != NULL)
    {
        if ((*binary = malloc(length)) == NULL)
            return EU_ERROR_MEMORY_ALLOCATION;
        memcpy(*binary, der, length);
        if (binaryLength != NULL)
            *binaryLength = (DWORD)length;
    }
    return EU_ERROR_NONE;
}

/* Decodes base64 (white space is skipped); NULL when it is not base64. */
static unsigned char *base64_decode(const char *text, int *length)
{
    size_t n = strlen(text), i, o = 0;
    char *clean = malloc(n + 1);
    unsigned char *data;
    int decoded;

    if (clean == NULL)
        return NULL;
    for (i = 0; i < n; i++)
    {
        if (text[i] != ' ' && text[i] != '\r' && text[i] != '\n' && text[i] != '\t')
            clean[o++] = text[i];
    }
    clean[o] = 0;
    if (o == 0 || o % 4 != 0)
    {
        free(clean);
        return NULL;
    }
    data = malloc(o / 4 * 3 + 1);
    decoded = data != NULL ? EVP_DecodeBlock(data, (unsigned char *)clean, (int)o) : -1;
    if (decoded < 0)
    {
        free(clean);
        free(data);
        return NULL;
    }
    if (clean[o - 1] == '=')
        decoded--;
    if (clean[o - 2] == '=')
        decoded--;
    free(clean);
    *length = decoded;
    return data;
}

/* ------------------------------------------------------------------------------ life and errors */

EXPORT DWORD EUInitialize(void)
{
    pthread_mutex_lock(&g_lock);
    g_initialized = 1;
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT BOOL EUIsInitialized(void)
{
    BOOL initialized;

    pthread_mutex_lock(&g_lock);
    initialized = g_initialized;
    pthread_mutex_unlock(&g_lock);
    return initialized;
}

static const struct
{
    DWORD code;
    const char *text;
} g_errors[] = {
    { EU_ERROR_NONE, "No error" },
    { EU_ERROR_UNKNOWN, "Unknown error" },
    { EU_ERROR_NOT_INITIALIZED, "Not initialized" },
    { EU_ERROR_BAD_PARAMETER, "Bad parameter value" },
    { EU_ERROR_TRANSMIT_REQUEST, "Transmit request failed" },
    { EU_ERROR_MEMORY_ALLOCATION, "Can't allocate needed amount of memory" },
    { EU_WARNING_END_OF_ENUM, "End of enumeration" },
    { EU_ERROR_KEY_MEDIAS_READ_FAILED, "Reading from the key medium failed" },
    { EU_ERROR_BAD_PRIVATE_KEY, "The read key is invalid" },
    { EU_ERROR_PKI_FORMATS_FAILED, "Creation of PKI message based on the PKCS standart failed" },
    { EU_ERROR_BAD_SIGNATURE, "The electronic signature is incorrect" },
    { EU_ERROR_STORAGE_FAILED, "Access to the storage failed" },
    { EU_ERROR_BAD_CERT, "The certificate or the CRL is invalid" },
    { EU_ERROR_CERT_NOT_FOUND, "The certificate was not found in storage" },
    { EU_ERROR_INVALID_CERT_TIME, "The certificate has expired" },
};

EXPORT const char *EUGetErrorDesc(DWORD error)
{
    size_t i;

    for (i = 0; i < sizeof(g_errors) / sizeof(g_errors[0]); i++)
    {
        if (g_errors[i].code == error)
            return g_errors[i].text;
    }
    return "Unknown error";
}

/* One table for every language (0 default, 1 UA, 2 RU, 3 EN). */
EXPORT const char *EUGetErrorLangDesc(DWORD error, DWORD lang)
{
    (void)lang;
    return EUGetErrorDesc(error);
}

EXPORT void EUFreeMemory(void *memory)
{
    free(memory);
}

/* ------------------------------------------------------------------------------------- settings */

EXPORT DWORD EUSetSettingsFilePath(const char *path)
{
    if (path == NULL)
        return EU_ERROR_BAD_PARAMETER;
    pthread_mutex_lock(&g_lock);
    copy_setting(g_settings.settingsPath, sizeof(g_settings.settingsPath), path);
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetFileStoreSettings(const char *path, BOOL checkCRLs, BOOL autoRefresh, BOOL ownCRLsOnly,
    BOOL fullAndDeltaCRLs, BOOL autoDownloadCRLs, BOOL saveLoadedCerts, DWORD expireTime)
{
    if (path == NULL)
        return EU_ERROR_BAD_PARAMETER;
    pthread_mutex_lock(&g_lock);
    copy_setting(g_settings.fileStorePath, sizeof(g_settings.fileStorePath), path);
    g_settings.checkCRLs = checkCRLs;
    g_settings.autoRefresh = autoRefresh;
    g_settings.ownCRLsOnly = ownCRLsOnly;
    g_settings.fullAndDeltaCRLs = fullAndDeltaCRLs;
    g_settings.autoDownloadCRLs = autoDownloadCRLs;
    g_settings.saveLoadedCerts = saveLoadedCerts;
    g_settings.expireTime = expireTime;
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetProxySettings(BOOL useProxy, BOOL anonymous, const char *address, const char *port,
    const char *user, const char *password, BOOL savePassword)
{
    pthread_mutex_lock(&g_lock);
    g_settings.useProxy = useProxy;
    g_settings.proxyAnonymous = anonymous;
    copy_setting(g_settings.proxyAddress, sizeof(g_settings.proxyAddress), address);
    copy_setting(g_settings.proxyPort, sizeof(g_settings.proxyPort), port);
    copy_setting(g_settings.proxyUser, sizeof(g_settings.proxyUser), user);
    copy_setting(g_settings.proxyPassword, sizeof(g_settings.proxyPassword), password);
    g_settings.proxySavePassword = savePassword;
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetTSPSettings(BOOL getStamps, const char *address, const char *port)
{
    pthread_mutex_lock(&g_lock);
    g_settings.getStamps = getStamps;
    copy_setting(g_settings.tspAddress, sizeof(g_settings.tspAddress), address);
    copy_setting(g_settings.tspPort, sizeof(g_settings.tspPort), port);
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetOCSPSettings(BOOL useOCSP, BOOL beforeStore, const char *address, const char *port)
{
    pthread_mutex_lock(&g_lock);
    g_settings.useOCSP = useOCSP;
    g_settings.ocspBeforeStore = beforeStore;
    copy_setting(g_settings.ocspAddress, sizeof(g_settings.ocspAddress), address);
    copy_setting(g_settings.ocspPort, sizeof(g_settings.ocspPort), port);
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetLDAPSettings(BOOL useLDAP, const char *address, const char *port, BOOL anonymous,
    const char *user, const char *password)
{
    pthread_mutex_lock(&g_lock);
    g_settings.useLDAP = useLDAP;
    copy_setting(g_settings.ldapAddress, sizeof(g_settings.ldapAddress), address);
    copy_setting(g_settings.ldapPort, sizeof(g_settings.ldapPort), port);
    g_settings.ldapAnonymous = anonymous;
    copy_setting(g_settings.ldapUser, sizeof(g_settings.ldapUser), user);
    copy_setting(g_settings.ldapPassword, sizeof(g_settings.ldapPassword), password);
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetCMPSettings(BOOL useCMP, const char *address, const char *port, const char *commonName)
{
    pthread_mutex_lock(&g_lock);
    g_settings.useCMP = useCMP;
    copy_setting(g_settings.cmpAddress, sizeof(g_settings.cmpAddress), address);
    copy_setting(g_settings.cmpPort, sizeof(g_settings.cmpPort), port);
    copy_setting(g_settings.cmpCommonName, sizeof(g_settings.cmpCommonName), commonName);
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSetModeSettings(BOOL offlineMode)
{
    pthread_mutex_lock(&g_lock);
    g_settings.offlineMode = offlineMode;
    pthread_mutex_unlock(&g_lock);
    return EU_ERROR_NONE;
}

/* ------------------------------------------------------------------------------------ key media */

EXPORT DWORD EUEnumKeyMediaTypes(DWORD typeIndex, char *typeDescription)
{
    const char *name;

    if (typeDescription == NULL)
        return EU_ERROR_BAD_PARAMETER;
    if (typeIndex == EU_KEY_MEDIA_TYPE_FILE)
        name = "File system";
    else if (typeIndex == EU_KEY_MEDIA_TYPE_USB_TOKEN)
        name = "USB token";
    else
        return EU_WARNING_END_OF_ENUM;
    snprintf(typeDescription, EU_DESCRIPTION_SIZE, "%s", name);
    return EU_ERROR_NONE;
}

/*
 * The index-th USB token handed to libosi: its libosi index, or -1.
 */
static int find_token(DWORD deviceIndex)
{
    int count = OSIGetUSBDevicesCount(), i;
    DWORD found = 0;

    for (i = 0; i < count; i++)
    {
        unsigned short vendorId, productId;
        unsigned char *data;
        int size;

        if (!OSIGetUSBDevice(i, &vendorId, &productId, &data, &size))
            continue;
        free(data);
        if (vendorId == TOKEN_VENDOR_ID && productId == TOKEN_PRODUCT_ID && found++ == deviceIndex)
            return i;
    }
    return -1;
}

/* The file system holds key files but no devices to list; USB tokens are the devices handed to libosi. */
EXPORT DWORD EUEnumKeyMediaDevices(DWORD typeIndex, DWORD deviceIndex, char *deviceDescription)
{
    if (deviceDescription == NULL)
        return EU_ERROR_BAD_PARAMETER;
    if (typeIndex != EU_KEY_MEDIA_TYPE_USB_TOKEN || find_token(deviceIndex) < 0)
        return EU_WARNING_END_OF_ENUM;
    snprintf(deviceDescription, EU_DESCRIPTION_SIZE, "USB token %04X:%04X #%lu", TOKEN_VENDOR_ID, TOKEN_PRODUCT_ID,
        deviceIndex + 1);
    return EU_ERROR_NONE;
}

/* --------------------------------------------------------------------------------- private keys */

static void reset_key(void)
{
    EVP_PKEY_free(g_key);
    X509_free(g_cert);
    sk_X509_pop_free(g_chain, X509_free);
    g_key = NULL;
    g_cert = NULL;
    g_chain = NULL;
}

/*
 * Reads a PKCS#12 container with the password (windows-1251) and makes its key the loaded one.
 */
static DWORD read_pkcs12(const BYTE *data, long length, const char *password, EU_CERT_OWNER_INFO *info)
{
    const unsigned char *p = data;
    PKCS12 *p12;
    EVP_PKEY *key = NULL;
    X509 *cert = NULL;
    STACK_OF(X509) *chain = NULL;
    char *utf8Password;
    int parsed;

    if (info != NULL)
        memset(info, 0, sizeof(EU_CERT_OWNER_INFO));
    if (!g_initialized)
        return EU_ERROR_NOT_INITIALIZED;
    if (data == NULL || length <= 0 || password == NULL)
        return EU_ERROR_BAD_PARAMETER;
    p12 = d2i_PKCS12(NULL, &p, length);
    if (p12 == NULL)
        return EU_ERROR_BAD_PRIVATE_KEY;
    utf8Password = cp1251_to_utf8(password);
    if (utf8Password == NULL)
    {
        PKCS12_free(p12);
        return EU_ERROR_MEMORY_ALLOCATION;
    }
    parsed = PKCS12_parse(p12, utf8Password, &key, &cert, &chain);
    OPENSSL_cleanse(utf8Password, strlen(utf8Password));
    free(utf8Password);
    PKCS12_free(p12);
    if (!parsed || key == NULL)
    {
        EVP_PKEY_free(key);
        X509_free(cert);
        sk_X509_pop_free(chain, X509_free);
        return EU_ERROR_BAD_PRIVATE_KEY;
    }
    if (cert == NULL || !X509_check_private_key(cert, key))
    {
        EVP_PKEY_free(key);
        X509_free(cert);
        sk_X509_pop_free(chain, X509_free);
        return EU_ERROR_CERT_NOT_FOUND;
    }

    reset_key();
    g_key = key;
    g_cert = cert;
    g_chain = chain;
    if (info != NULL)
        fill_owner(info, cert);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUReadPrivateKeyBinary(const BYTE *privateKey, DWORD privateKeyLength, const char *password,
    EU_CERT_OWNER_INFO *info)
{
    DWORD result;

    pthread_mutex_lock(&g_lock);
    result = read_pkcs12(privateKey, (long)privateKeyLength, password, info);
    pthread_mutex_unlock(&g_lock);
    return result;
}

/*
 * Reads the key on a key medium: a USB token (type 1) holds a PKCS#12 container after its device descriptor.
 */
EXPORT DWORD EUReadPrivateKey(const EU_KEY_MEDIA *keyMedia, EU_CERT_OWNER_INFO *info)
{
    char password[sizeof(keyMedia->szPassword) + 1];
    unsigned short vendorId, productId;
    unsigned char *data;
    int size, device;
    DWORD result;

    if (keyMedia == NULL)
        return EU_ERROR_BAD_PARAMETER;
    memcpy(password, keyMedia->szPassword, sizeof(keyMedia->szPassword));
    password[sizeof(keyMedia->szPassword)] = 0;

    pthread_mutex_lock(&g_lock);
    if (info != NULL)
        memset(info, 0, sizeof(EU_CERT_OWNER_INFO));
    device = keyMedia->dwTypeIndex == EU_KEY_MEDIA_TYPE_USB_TOKEN ? find_token(keyMedia->dwDevIndex) : -1;
    if (!g_initialized)
        result = EU_ERROR_NOT_INITIALIZED;
    else if (device < 0 || !OSIGetUSBDevice(device, &vendorId, &productId, &data, &size))
        result = EU_ERROR_KEY_MEDIAS_READ_FAILED;
    else
    {
        result = size > 0 ? read_pkcs12(data, size, password, info) : EU_ERROR_KEY_MEDIAS_READ_FAILED;
        free(data);
    }
    pthread_mutex_unlock(&g_lock);
    OPENSSL_cleanse(password, sizeof(password));
    return result;
}

EXPORT void EUFreeCertOwnerInfo(EU_CERT_OWNER_INFO *info)
{
    free_owner(info);
}

EXPORT BOOL EUIsPrivateKeyReaded(void)
{
    BOOL readed;

    pthread_mutex_lock(&g_lock);
    readed = g_key != NULL;
    pthread_mutex_unlock(&g_lock);
    return readed;
}

EXPORT void EUResetPrivateKey(void)
{
    pthread_mutex_lock(&g_lock);
    reset_key();
    pthread_mutex_unlock(&g_lock);
}

/* The loaded key's certificate: base64 into *certificate and/or DER into *certificateBinary. */
EXPORT DWORD EUGetOwnCertificate(char **certificate, BYTE **certificateBinary, DWORD *certificateBinaryLength)
{
    unsigned char *der = NULL;
    int length;
    DWORD result = EU_ERROR_NONE;

    pthread_mutex_lock(&g_lock);
    if (!g_initialized)
        result = EU_ERROR_NOT_INITIALIZED;
    else if (g_cert == NULL)
        result = EU_ERROR_CERT_NOT_FOUND;
    else if ((length = i2d_X509(g_cert, &der)) <= 0)
        result = EU_ERROR_BAD_CERT;
    else
    {
        result = hand_out(der, length, certificate, certificateBinary, certificateBinaryLength);
        OPENSSL_free(der);
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

/* Keeps a certificate in the file store (settings) as <serial>.cer. */
EXPORT DWORD EUSaveCertificate(const BYTE *certificate, DWORD certificateLength)
{
    const unsigned char *p = certificate;
    X509 *cert;
    char *serial, path[1200];
    FILE *file;
    DWORD result = EU_ERROR_NONE;

    pthread_mutex_lock(&g_lock);
    if (!g_initialized)
        result = EU_ERROR_NOT_INITIALIZED;
    else if (certificate == NULL || certificateLength == 0
        || (cert = d2i_X509(NULL, &p, (long)certificateLength)) == NULL)
        result = EU_ERROR_BAD_CERT;
    else
    {
        serial = serial_hex(cert);
        snprintf(path, sizeof(path), "%s/%s.cer", g_settings.fileStorePath, serial);
        file = g_settings.fileStorePath[0] != 0 ? fopen(path, "wb") : NULL;
        if (file == NULL || fwrite(certificate, 1, certificateLength, file) != certificateLength)
            result = EU_ERROR_STORAGE_FAILED;
        if (file != NULL)
            fclose(file);
        free(serial);
        X509_free(cert);
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

/* ------------------------------------------------------------------------------ sign and verify */

/*
 * A detached CMS signature of the data with the loaded key: base64 into *signString and/or DER into
 * *signBinary.
 */
EXPORT DWORD EUSignData(const BYTE *data, DWORD dataLength, char **signString, BYTE **signBinary,
    DWORD *signBinaryLength)
{
    BIO *in;
    CMS_ContentInfo *cms = NULL;
    unsigned char *der = NULL;
    int length = 0;
    DWORD result = EU_ERROR_NONE;

    pthread_mutex_lock(&g_lock);
    if (!g_initialized)
        result = EU_ERROR_NOT_INITIALIZED;
    else if (g_key == NULL)
        result = EU_ERROR_BAD_PRIVATE_KEY;
    else if (data == NULL && dataLength != 0)
        result = EU_ERROR_BAD_PARAMETER;
    else
    {
        in = BIO_new_mem_buf(data != NULL ? (const void *)data : "", (int)dataLength);
        cms = in != NULL ? CMS_sign(g_cert, g_key, g_chain, in, CMS_DETACHED | CMS_BINARY | CMS_NOSMIMECAP) : NULL;
        BIO_free(in);
        if (cms == NULL || (length = i2d_CMS_ContentInfo(cms, &der)) <= 0)
            result = EU_ERROR_PKI_FORMATS_FAILED;
        CMS_ContentInfo_free(cms);
    }
    if (result == EU_ERROR_NONE)
        result = hand_out(der, length, signString, signBinary, signBinaryLength);
    OPENSSL_free(der);
    pthread_mutex_unlock(&g_lock);
    return result;
}

/* The signer's signing time (signed attribute), UTC; 0 when it has none. */
static int signing_time(CMS_SignerInfo *signer, time_t *when)
{
    int index = CMS_signed_get_attr_by_NID(signer, NID_pkcs9_signingTime, -1);
    X509_ATTRIBUTE *attribute = index >= 0 ? CMS_signed_get_attr(signer, index) : NULL;
    ASN1_TYPE *value = attribute != NULL ? X509_ATTRIBUTE_get0_type(attribute, 0) : NULL;
    struct tm tm;

    if (value == NULL || (value->type != V_ASN1_UTCTIME && value->type != V_ASN1_GENERALIZEDTIME)
        || !ASN1_TIME_to_tm((const ASN1_TIME *)value->value.asn1_string, &tm))
        return 0;
    *when = timegm(&tm);
    return 1;
}

/*
 * Verifies a detached CMS signature (base64 in signString, or DER in signBinary) over the data, and fills
 * the signer's details.
 */
EXPORT DWORD EUVerifyData(const BYTE *data, DWORD dataLength, const char *signString, const BYTE *signBinary,
    DWORD signBinaryLength, EU_SIGN_INFO *info)
{
    unsigned char *der = NULL;
    int length = 0;
    const unsigned char *p;
    CMS_ContentInfo *cms = NULL;
    BIO *content = NULL;
    STACK_OF(X509) *signers = NULL;
    X509 *signer;
    time_t when;
    int timeAvail;
    struct tm local;
    DWORD result = EU_ERROR_NONE;

    if (info != NULL)
        memset(info, 0, sizeof(EU_SIGN_INFO));
    if (!EUIsInitialized())
        return EU_ERROR_NOT_INITIALIZED;
    if ((data == NULL && dataLength != 0) || (signString == NULL && signBinary == NULL))
        return EU_ERROR_BAD_PARAMETER;

    if (signString != NULL)
        der = base64_decode(signString, &length);
    else if ((der = malloc(signBinaryLength > 0 ? signBinaryLength : 1)) != NULL)
    {
        memcpy(der, signBinary, signBinaryLength);
        length = (int)signBinaryLength;
    }
    p = der;
    if (der == NULL || (cms = d2i_CMS_ContentInfo(NULL, &p, length)) == NULL
        || OBJ_obj2nid(CMS_get0_type(cms)) != NID_pkcs7_signed)
        result = EU_ERROR_PKI_FORMATS_FAILED;
    else
    {
        content = BIO_new_mem_buf(data != NULL ? (const void *)data : "", (int)dataLength);
        if (content == NULL
            || CMS_verify(cms, NULL, NULL, content, NULL, CMS_BINARY | CMS_NO_SIGNER_CERT_VERIFY) != 1
            || (signers = CMS_get0_signers(cms)) == NULL || sk_X509_num(signers) == 0)
            result = EU_ERROR_BAD_SIGNATURE;
    }
    if (result == EU_ERROR_NONE)
    {
        signer = sk_X509_value(signers, 0);
        timeAvail = signing_time(sk_CMS_SignerInfo_value(CMS_get0_SignerInfos(cms), 0), &when);
        if (!timeAvail)
            when = time(NULL);
        if (X509_cmp_time(X509_get0_notBefore(signer), &when) > 0 || X509_cmp_time(X509_get0_notAfter(signer), &when) < 0)
            result = EU_ERROR_INVALID_CERT_TIME;
        else if (info != NULL)
        {
            fill_owner((EU_CERT_OWNER_INFO *)info, signer);
            localtime_r(&when, &local);
            info->bTimeAvail = timeAvail;
            info->bTimeStamp = 0;
            info->Time.wYear = (unsigned short)(local.tm_year + 1900);
            info->Time.wMonth = (unsigned short)(local.tm_mon + 1);
            info->Time.wDayOfWeek = (unsigned short)local.tm_wday;
            info->Time.wDay = (unsigned short)local.tm_mday;
            info->Time.wHour = (unsigned short)local.tm_hour;
            info->Time.wMinute = (unsigned short)local.tm_min;
            info->Time.wSecond = (unsigned short)local.tm_sec;
            info->Time.wMilliseconds = 0;
        }
    }
    sk_X509_free(signers);
    BIO_free(content);
    CMS_ContentInfo_free(cms);
    free(der);
    return result;
}

EXPORT void EUFreeSignInfo(EU_SIGN_INFO *info)
{
    free_owner((EU_CERT_OWNER_INFO *)info);
}

/* ------------------------------------------------------------------------ secure-connection client */

typedef struct sc_gate
{
    unsigned short connectPort;
    int listener;
    char gatewayAddress[257];
    unsigned short gatewayPort;
    pthread_t thread;
    struct sc_gate *next;
} sc_gate;

typedef struct sc_connection
{
    unsigned short connectPort;
    int client;
    int gateway;
    struct sc_connection *next;
} sc_connection;

static pthread_mutex_t g_sc_lock = PTHREAD_MUTEX_INITIALIZER;
static BOOL g_sc_running;
static sc_gate *g_sc_gates;
static sc_connection *g_sc_connections;

static int connect_to(const char *address, unsigned short port)
{
    struct addrinfo hints, *found = NULL, *a;
    char service[8];
    int fd = -1;

    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof(service), "%u", port);
    if (getaddrinfo(address, service, &hints, &found) != 0)
        return -1;
    for (a = found; a != NULL && fd < 0; a = a->ai_next)
    {
        fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd >= 0 && connect(fd, a->ai_addr, a->ai_addrlen) != 0)
        {
            close(fd);
            fd = -1;
        }
    }
    freeaddrinfo(found);
    return fd;
}

static int write_all(int fd, const char *data, ssize_t length)
{
    while (length > 0)
    {
        ssize_t written = send(fd, data, length, MSG_NOSIGNAL);
        if (written <= 0)
            return 0;
        data += written;
        length -= written;
    }
    return 1;
}

/* Copies both ways until either side closes, then closes both. */
static void *sc_pump(void *arg)
{
    sc_connection *connection = arg, **link;
    struct pollfd fds[2];
    char buffer[16384];
    int open = 1, i;

    fds[0].fd = connection->client;
    fds[1].fd = connection->gateway;
    while (open)
    {
        fds[0].events = fds[1].events = POLLIN;
        if (poll(fds, 2, -1) < 0 && errno != EINTR)
            break;
        for (i = 0; i < 2 && open; i++)
        {
            if (fds[i].revents & (POLLIN | POLLHUP | POLLERR))
            {
                ssize_t n = recv(fds[i].fd, buffer, sizeof(buffer), 0);
                if (n <= 0 || !write_all(fds[1 - i].fd, buffer, n))
                    open = 0;
            }
        }
    }

    pthread_mutex_lock(&g_sc_lock);
    for (link = &g_sc_connections; *link != NULL; link = &(*link)->next)
    {
        if (*link == connection)
        {
            *link = connection->next;
            break;
        }
    }
    pthread_mutex_unlock(&g_sc_lock);
    close(connection->client);
    close(connection->gateway);
    free(connection);
    return NULL;
}

/* Accepts connections on the gate until its listener is shut down. */
static void *sc_accept(void *arg)
{
    sc_gate *gate = arg;
    pthread_t thread;

    for (;;)
    {
        int client = accept(gate->listener, NULL, NULL), gateway;
        sc_connection *connection;

        if (client < 0)
        {
            if (errno == EINTR || errno == ECONNABORTED)
                continue;
            break;
        }
        gateway = connect_to(gate->gatewayAddress, gate->gatewayPort);
        connection = gateway >= 0 ? calloc(1, sizeof(sc_connection)) : NULL;
        if (connection == NULL)
        {
            if (gateway >= 0)
                close(gateway);
            close(client);
            continue;
        }
        connection->connectPort = gate->connectPort;
        connection->client = client;
        connection->gateway = gateway;
        pthread_mutex_lock(&g_sc_lock);
        connection->next = g_sc_connections;
        g_sc_connections = connection;
        pthread_mutex_unlock(&g_sc_lock);
        if (pthread_create(&thread, NULL, sc_pump, connection) == 0)
            pthread_detach(thread);
        else
        {
            shutdown(client, SHUT_RDWR);
            sc_pump(connection);
        }
    }
    return NULL;
}

/* The client authenticates with the loaded key, so one has to be read first. */
EXPORT DWORD EUSCClientStart(void)
{
    DWORD result = EU_ERROR_NONE;

    pthread_mutex_lock(&g_lock);
    if (!g_initialized)
        result = EU_ERROR_NOT_INITIALIZED;
    else if (g_key == NULL)
        result = EU_ERROR_BAD_PRIVATE_KEY;
    pthread_mutex_unlock(&g_lock);
    if (result == EU_ERROR_NONE)
    {
        pthread_mutex_lock(&g_sc_lock);
        g_sc_running = 1;
        pthread_mutex_unlock(&g_sc_lock);
    }
    return result;
}

EXPORT DWORD EUSCClientIsRunning(BOOL *running)
{
    if (running == NULL)
        return EU_ERROR_BAD_PARAMETER;
    pthread_mutex_lock(&g_sc_lock);
    *running = g_sc_running;
    pthread_mutex_unlock(&g_sc_lock);
    return EU_ERROR_NONE;
}

EXPORT DWORD EUSCClientAddGate(const char *gateName, unsigned short connectPort, const char *gatewayAddress,
    unsigned short gatewayPort, const char *externalInterface, const char *externalRouterIPAddress)
{
    struct sockaddr_in local;
    sc_gate *gate, *g;
    int yes = 1;
    DWORD result = EU_ERROR_NONE;

    (void)gateName;
    (void)externalInterface;
    (void)externalRouterIPAddress;
    if (gatewayAddress == NULL || gatewayAddress[0] == 0 || connectPort == 0 || gatewayPort == 0)
        return EU_ERROR_BAD_PARAMETER;

    pthread_mutex_lock(&g_sc_lock);
    for (g = g_sc_gates; g != NULL; g = g->next)
    {
        if (g->connectPort == connectPort)
            break;
    }
    gate = !g_sc_running || g != NULL ? NULL : calloc(1, sizeof(sc_gate));
    if (!g_sc_running)
        result = EU_ERROR_NOT_INITIALIZED;
    else if (g != NULL)
        result = EU_ERROR_BAD_PARAMETER;
    else if (gate == NULL)
        result = EU_ERROR_MEMORY_ALLOCATION;
    else
    {
        gate->connectPort = connectPort;
        gate->gatewayPort = gatewayPort;
        snprintf(gate->gatewayAddress, sizeof(gate->gatewayAddress), "%s", gatewayAddress);
        memset(&local, 0, sizeof(local));
        local.sin_family = AF_INET;
        local.sin_port = htons(connectPort);
        local.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
        gate->listener = socket(AF_INET, SOCK_STREAM, 0);
        if (gate->listener < 0
            || setsockopt(gate->listener, SOL_SOCKET, SO_REUSEADDR, &yes, sizeof(yes)) != 0
            || bind(gate->listener, (struct sockaddr *)&local, sizeof(local)) != 0
            || listen(gate->listener, 16) != 0
            || pthread_create(&gate->thread, NULL, sc_accept, gate) != 0)
        {
            if (gate->listener >= 0)
                close(gate->listener);
            free(gate);
            result = EU_ERROR_TRANSMIT_REQUEST;
        }
        else
        {
            gate->next = g_sc_gates;
            g_sc_gates = gate;
        }
    }
    pthread_mutex_unlock(&g_sc_lock);
    return result;
}

/* Closes a gate: its listener and the connections made through it. */
static void close_gate(sc_gate *gate)
{
    sc_connection *c;

    shutdown(gate->listener, SHUT_RDWR);
    pthread_mutex_lock(&g_sc_lock);
    for (c = g_sc_connections; c != NULL; c = c->next)
    {
        if (c->connectPort == gate->connectPort)
        {
            shutdown(c->client, SHUT_RDWR);
            shutdown(c->gateway, SHUT_RDWR);
        }
    }
    pthread_mutex_unlock(&g_sc_lock);
    pthread_join(gate->thread, NULL);
    close(gate->listener);
    free(gate);
}

EXPORT DWORD EUSCClientRemoveGate(unsigned short connectPort)
{
    sc_gate **link, *gate = NULL;

    pthread_mutex_lock(&g_sc_lock);
    for (link = &g_sc_gates; *link != NULL; link = &(*link)->next)
    {
        if ((*link)->connectPort == connectPort)
        {
            gate = *link;
            *link = gate->next;
            break;
        }
    }
    pthread_mutex_unlock(&g_sc_lock);
    if (gate == NULL)
        return EU_ERROR_BAD_PARAMETER;
    close_gate(gate);
    return EU_ERROR_NONE;
}

EXPORT void EUSCClientStop(void)
{
    sc_gate *gates;

    pthread_mutex_lock(&g_sc_lock);
    gates = g_sc_gates;
    g_sc_gates = NULL;
    g_sc_running = 0;
    pthread_mutex_unlock(&g_sc_lock);
    while (gates != NULL)
    {
        sc_gate *next = gates->next;
        close_gate(gates);
        gates = next;
    }
}
