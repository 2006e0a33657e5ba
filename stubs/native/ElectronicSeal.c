/*
 * libElectronicSeal.so: a stand-in for ElectronicSeal.dll, the library of the GA e-seal card (a device that can't
 * be had here) with its online seal verification and time-stamp service. Written from the callers (Zalriza.Ga3ESeal
 * Ga3CardApi.cs and ESealOper.cs, TeldeZo JhPdfSignImpl.cs) with only the EPS_* functions they reach; SM2 and SM3 are
 * done with OpenSSL's libcrypto. The verification and time-stamp services are not contacted: the seal record the
 * verification returns is the card's own, and the signing time is this machine's clock.
 *
 * ELECTRONICSEAL_CARD=<folder>   the card (unset or no folder: no card is plugged in); the device name is the path.
 * <card>/key.ini                 name=value lines (read with keystore.c):
 *     uid=                       device UID            pin=, pinmaxretries=, pinretries=  PIN and its tries
 *     pinboard=, view=           1: the card has a PIN pad / a display
 *     sealid=, sealname=, sealtype=, sealserial=, sealspec= (width/height mm), productdate=, approvaldate=
 *                                (YYYYMMDD), usercompany=, approvalcompany=, socialcredit=, personname=
 * <card>/sign.cer, sign.key      the SM2 seal certificate (DER) and its private key (PEM)
 * <card>/seal.png                the seal picture       <card>/ext/<n>  extension file n
 *
 * Return codes: 0 is success; the PIN error and the "more than one device" code are the ones 005 tests for.
 */
#include "keystore.h"

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#include <openssl/bn.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/x509.h>

#define EXPORT __attribute__((visibility("default")))

#define SM2_ID "1234567812345678"
#define EPS_OK 0
#define EPS_ERR_FAIL 0xE0170001u
#define EPS_ERR_PARAM 0xE0170002u
#define EPS_ERR_NO_DEVICE 0xE0170003u
#define EPS_ERR_FILE 0xE0170004u
#define EPS_ERR_NOT_LOGGED_IN 0xE0170005u
#define EPS_ERR_VERIFY 0xE0170006u
#define EPS_ERR_MORE_DEVICE 0xE0170027u
#define EPS_ERR_PIN 0xE0170044u
#define EPS_ERR_PIN_LOCKED 0xE0170045u
#define EPS_ERR_MALLOC 0x0A000001u

#pragma pack(push, 4)
typedef struct {
    uint32_t dwVersion;
    char szUID[17];
    int32_t bPinBoardSupport, bViewSupport;
} EPS_DEVICE_INFO;

typedef struct {
    uint32_t dwVersion;
    unsigned char pbCert[1500];
    uint32_t dwCertLen;
    char szVersion[3], szSubject[256], szSubjectOrg[256], szIssuer[256], szSerialNumber[64], szAlg[10];
    char timeStart[30], timeEnd[30];
    unsigned char pbPubKey[64];
    char szSeID[128], szApprovalCompanyCode[13], szApprovalTime[30], szProductCompanyCode[20], szSealCertSn[64];
    char szUserCompanyCode[20];
    unsigned char szPicHash[32];
    char szBackupStatus[3], szNameID[54], szStoreType[3], szIndex[23];
} EPS_CERT_INFO;

typedef struct {
    uint32_t dwVersion;
    char szSealID[10], szIssureID[10], szSealSerial[23], szSealName[161], szUserCompanyNameChs[121];
    char szUserCompanyNameEng[121], szApprovalCompanyNameChs[121], szProductCompanyNameChs[121];
    char szSealTypeCode[3], szProductDate[9];
    unsigned char pbPicCompress[0xFFFF];
    uint32_t dwPicCompressLen;
    char szPicType[10];
    uint32_t dwPictureWidth, dwPictureHeight;
    char szStateCode[2], szApprovalCompanyCode[13], szProductCompanyCode[18], szOperator[31], szOperatorID[19];
    char szApprovalDate[9], szPersonName[31], szPersonIdentity[19], szSocialCredit[19], szCompanyType[3];
    char szSealSpec[11], szDepartment[21], szPosition[11];
    unsigned char pbExtension[5][200];
} EPS_VERIFY_INFO;
#pragma pack(pop)

#pragma pack(push, 1)
typedef struct {
    uint32_t dwVersion;
    unsigned char szSealData[200], pbOrignDataHash[32], pbDocAttr[256], pbSignCert[1500];
    char szAlg[12];
    unsigned char pbSign1[64];
    char szTime[100];
    unsigned char pbSign2[1500];
} EPS_SIGNATURE_INFO;
#pragma pack(pop)

static char device[PATH_MAX];
static char *devices[2];
static int logged_in;

/* The card folder when dev names the plugged-in card, else NULL. */
static const char *card(const char *dev)
{
    const char *env = getenv("ELECTRONICSEAL_CARD");
    if (dev == NULL || env == NULL || strcmp(dev, env) != 0 || !ks_is_key(env)) return NULL;
    return env;
}

static unsigned char *read_file(const char *dir, const char *name, size_t *len)
{
    char path[PATH_MAX];
    unsigned char *data = NULL;
    snprintf(path, sizeof path, "%s/%s", dir, name);
    return ks_read_all(path, &data, len) == 0 ? data : NULL;
}

static X509 *read_cert(const char *dir)
{
    size_t len = 0;
    unsigned char *der = read_file(dir, "sign.cer", &len);
    const unsigned char *p = der;
    X509 *cert = der != NULL ? d2i_X509(NULL, &p, (long)len) : NULL;
    free(der);
    return cert;
}

static void get(const char *dir, const char *name, char *value, size_t cap)
{
    if (ks_get(dir, name, value, cap) != 0) value[0] = '\0';
}

static void time_text(const ASN1_TIME *t, char *out, size_t cap)
{
    struct tm tm;
    if (ASN1_TIME_to_tm(t, &tm)) strftime(out, cap, "%Y-%m-%d %H:%M:%S", &tm);
}

/* The signed part of a signature record: seal data, original digest, document attributes and signing time. */
static int sign_input(const EPS_SIGNATURE_INFO *s, unsigned char *out)
{
    size_t n = strnlen(s->szTime, sizeof s->szTime);
    memcpy(out, s->szSealData, 200);
    memcpy(out + 200, s->pbOrignDataHash, 32);
    memcpy(out + 232, s->pbDocAttr, 256);
    memcpy(out + 488, s->szTime, n);
    return (int)(488 + n);
}

EXPORT uint32_t EPS_Initialize(uint32_t flags)
{
    (void)flags;
    return EPS_OK;
}

EXPORT uint32_t EPS_Finalize(uint32_t flags)
{
    (void)flags;
    logged_in = 0;
    return EPS_OK;
}

/* The plugged-in card (none or one); the list stays valid until the next call. */
EXPORT uint32_t EPS_GetDeviceList(char ***list, uint32_t *count, uint32_t flags)
{
    const char *env = getenv("ELECTRONICSEAL_CARD");
    (void)flags;
    if (list == NULL || count == NULL) return EPS_ERR_PARAM;
    devices[0] = devices[1] = NULL;
    *count = 0;
    if (env != NULL && ks_is_key(env) && strlen(env) < sizeof device) {
        strcpy(device, env);
        devices[0] = device;
        *count = 1;
    }
    *list = devices;
    return EPS_OK;
}

EXPORT uint32_t EPS_GetDeviceInfo(const char *dev, EPS_DEVICE_INFO *info, uint32_t flags)
{
    const char *dir = card(dev);
    (void)flags;
    if (dir == NULL) return EPS_ERR_NO_DEVICE;
    memset(info, 0, sizeof *info);
    get(dir, "uid", info->szUID, sizeof info->szUID);
    info->bPinBoardSupport = ks_get_int(dir, "pinboard", 0);
    info->bViewSupport = ks_get_int(dir, "view", 0);
    return EPS_OK;
}

/* A wrong PIN costs a try (EPS_ERR_PIN with the tries left); none left: locked. A PIN pad is not simulated. */
EXPORT uint32_t EPS_VerifyPIN(const char *dev, const char *pin, uint32_t *retry, uint32_t flags)
{
    const char *dir = card(dev);
    char right[64], text[16];
    int left;
    (void)flags;
    if (dir == NULL) return EPS_ERR_NO_DEVICE;
    if (pin == NULL || retry == NULL) return EPS_ERR_PARAM;
    left = ks_get_int(dir, "pinretries", 0);
    *retry = (uint32_t)left;
    if (left <= 0) return EPS_ERR_PIN_LOCKED;
    get(dir, "pin", right, sizeof right);
    if (strcmp(pin, right) != 0) {
        snprintf(text, sizeof text, "%d", --left);
        ks_set(dir, "pinretries", text);
        *retry = (uint32_t)left;
        logged_in = 0;
        return EPS_ERR_PIN;
    }
    snprintf(text, sizeof text, "%d", ks_get_int(dir, "pinmaxretries", 6));
    ks_set(dir, "pinretries", text);
    *retry = (uint32_t)ks_get_int(dir, "pinmaxretries", 6);
    logged_in = 1;
    return EPS_OK;
}

/* The digest of the document for signing: SM3(document || attributes). pCertInfo is not written. */
EXPORT uint32_t EPS_Digest(const unsigned char *data, uint32_t len, unsigned char *digest, uint32_t *digest_len,
                           void *cert_info, const char *doc_attr, uint32_t flags)
{
    EVP_MD_CTX *md;
    unsigned int n = 32;
    int r;
    (void)cert_info;
    (void)flags;
    if ((data == NULL && len > 0) || digest == NULL || digest_len == NULL) return EPS_ERR_PARAM;
    if (*digest_len < 32) return EPS_ERR_PARAM;
    md = EVP_MD_CTX_new();
    r = md != NULL && EVP_DigestInit_ex(md, EVP_sm3(), NULL) && EVP_DigestUpdate(md, data, len)
        && EVP_DigestUpdate(md, doc_attr != NULL ? doc_attr : "", doc_attr != NULL ? strlen(doc_attr) : 0)
        && EVP_DigestFinal_ex(md, digest, &n);
    EVP_MD_CTX_free(md);
    *digest_len = 32;
    return r ? EPS_OK : EPS_ERR_FAIL;
}

EXPORT uint32_t EPS_GetCertInfo(const char *dev, EPS_CERT_INFO *info, uint32_t flags)
{
    const char *dir = card(dev);
    X509 *cert;
    unsigned char *der = NULL;
    int len;
    (void)flags;
    if (dir == NULL) return EPS_ERR_NO_DEVICE;
    if ((cert = read_cert(dir)) == NULL) return EPS_ERR_FILE;
    memset(info, 0, sizeof *info);
    len = i2d_X509(cert, &der);
    if (len > 0 && len <= (int)sizeof info->pbCert) {
        memcpy(info->pbCert, der, (size_t)len);
        info->dwCertLen = (uint32_t)len;
    }
    strcpy(info->szVersion, "V3");
    strcpy(info->szAlg, "SM2");
    X509_NAME_oneline(X509_get_subject_name(cert), info->szSubject, sizeof info->szSubject);
    X509_NAME_oneline(X509_get_issuer_name(cert), info->szIssuer, sizeof info->szIssuer);
    time_text(X509_get0_notBefore(cert), info->timeStart, sizeof info->timeStart);
    time_text(X509_get0_notAfter(cert), info->timeEnd, sizeof info->timeEnd);
    get(dir, "sealid", info->szSeID, sizeof info->szSeID);
    get(dir, "sealname", info->szSubjectOrg, sizeof info->szSubjectOrg);
    OPENSSL_free(der);
    X509_free(cert);
    return info->dwCertLen > 0 ? EPS_OK : EPS_ERR_FILE;
}

/* Online identification of the seal: the card's seal record and picture (the service is not contacted, but a
 * verification address must be given); *ok is 1 while the seal certificate is in its validity period. */
EXPORT uint32_t EPS_SealVerify(const char *url, const char *dev, EPS_VERIFY_INFO *info, int32_t *ok, void *progress,
                               void *param, uint32_t flags)
{
    const char *dir = card(dev);
    unsigned char *picture;
    size_t len = 0;
    X509 *cert;
    (void)progress;
    (void)param;
    (void)flags;
    if (dir == NULL) return EPS_ERR_NO_DEVICE;
    if (url == NULL || *url == '\0' || info == NULL || ok == NULL) return EPS_ERR_PARAM;
    if ((cert = read_cert(dir)) == NULL) return EPS_ERR_FILE;
    *ok = X509_cmp_current_time(X509_get0_notBefore(cert)) < 0 && X509_cmp_current_time(X509_get0_notAfter(cert)) > 0;
    X509_free(cert);
    picture = read_file(dir, "seal.png", &len);
    if (picture == NULL || len > sizeof info->pbPicCompress) {
        free(picture);
        return EPS_ERR_FILE;
    }
    memset(info, 0, sizeof *info);
    memcpy(info->pbPicCompress, picture, (size_t)len);
    info->dwPicCompressLen = (uint32_t)len;
    free(picture);
    strcpy(info->szPicType, "IMAGE/PNG");
    get(dir, "sealserial", info->szSealSerial, sizeof info->szSealSerial);
    get(dir, "sealname", info->szSealName, sizeof info->szSealName);
    get(dir, "usercompany", info->szUserCompanyNameChs, sizeof info->szUserCompanyNameChs);
    get(dir, "approvalcompany", info->szApprovalCompanyNameChs, sizeof info->szApprovalCompanyNameChs);
    get(dir, "sealtype", info->szSealTypeCode, sizeof info->szSealTypeCode);
    get(dir, "productdate", info->szProductDate, sizeof info->szProductDate);
    get(dir, "approvaldate", info->szApprovalDate, sizeof info->szApprovalDate);
    get(dir, "personname", info->szPersonName, sizeof info->szPersonName);
    get(dir, "socialcredit", info->szSocialCredit, sizeof info->szSocialCredit);
    get(dir, "sealspec", info->szSealSpec, sizeof info->szSealSpec);
    return *ok ? EPS_OK : EPS_ERR_VERIFY;
}

/* Signs the document after the PIN was verified: the record holds the seal ID, the document digest (EPS_Digest),
 * its attributes, the certificate, the signing time and the SM2 signature (r || s) over these. */
EXPORT uint32_t EPS_Sign(const char *tsa_url, const char *dev, const unsigned char *doc, uint32_t len,
                         const char *doc_attr, EPS_SIGNATURE_INFO *info, void *progress, void *param, uint32_t flags)
{
    const char *dir = card(dev);
    unsigned char in[488 + 100], der[80], *cert_der = NULL;
    const unsigned char *p = der;
    size_t der_len = sizeof der;
    uint32_t digest_len = 32, r = EPS_ERR_FAIL;
    size_t key_len = 0;
    unsigned char *pem;
    BIO *bio;
    EVP_PKEY *key = NULL;
    EVP_MD_CTX *md = NULL;
    EVP_PKEY_CTX *pctx = NULL;
    ECDSA_SIG *sig = NULL;
    X509 *cert;
    time_t now = time(NULL);
    int n;
    (void)tsa_url;
    (void)progress;
    (void)param;
    (void)flags;
    if (dir == NULL) return EPS_ERR_NO_DEVICE;
    if (!logged_in) return EPS_ERR_NOT_LOGGED_IN;
    if (info == NULL || (doc_attr != NULL && strlen(doc_attr) > sizeof info->pbDocAttr)) return EPS_ERR_PARAM;
    memset(info, 0, sizeof *info);
    if (EPS_Digest(doc, len, info->pbOrignDataHash, &digest_len, NULL, doc_attr, 0) != EPS_OK) return EPS_ERR_PARAM;
    if ((cert = read_cert(dir)) == NULL || (n = i2d_X509(cert, &cert_der)) <= 0 || n > (int)sizeof info->pbSignCert
        || (pem = read_file(dir, "sign.key", &key_len)) == NULL) {
        X509_free(cert);
        OPENSSL_free(cert_der);
        return EPS_ERR_FILE;
    }
    memcpy(info->pbSignCert, cert_der, (size_t)n);
    bio = BIO_new_mem_buf(pem, (int)key_len);
    key = bio != NULL ? PEM_read_bio_PrivateKey(bio, NULL, NULL, NULL) : NULL;
    get(dir, "sealid", (char *)info->szSealData, sizeof info->szSealData);
    if (doc_attr != NULL) memcpy(info->pbDocAttr, doc_attr, strlen(doc_attr));
    strcpy(info->szAlg, "SM2");
    strftime(info->szTime, sizeof info->szTime, "%Y%m%d%H%M%S", localtime(&now));
    n = sign_input(info, in);
    if (key != NULL && (md = EVP_MD_CTX_new()) != NULL && EVP_DigestSignInit(md, &pctx, EVP_sm3(), NULL, key) > 0
        && EVP_PKEY_CTX_set1_id(pctx, SM2_ID, 16) > 0 && EVP_DigestSign(md, der, &der_len, in, (size_t)n) > 0
        && (sig = d2i_ECDSA_SIG(NULL, &p, (long)der_len)) != NULL
        && BN_bn2binpad(ECDSA_SIG_get0_r(sig), info->pbSign1, 32) == 32
        && BN_bn2binpad(ECDSA_SIG_get0_s(sig), info->pbSign1 + 32, 32) == 32)
        r = EPS_OK;
    ECDSA_SIG_free(sig);
    EVP_MD_CTX_free(md);
    EVP_PKEY_free(key);
    BIO_free(bio);
    free(pem);
    OPENSSL_free(cert_der);
    X509_free(cert);
    return r;
}

/* Checks the SM2 signature of a record with the certificate it holds; *ok is 1 when it is valid. */
EXPORT uint32_t EPS_VerifySignature(const EPS_SIGNATURE_INFO *info, int32_t *ok, void *progress, void *param,
                                    uint32_t flags)
{
    unsigned char in[488 + 100], *der = NULL;
    const unsigned char *p;
    X509 *cert;
    ECDSA_SIG *sig = ECDSA_SIG_new();
    BIGNUM *r = NULL, *s = NULL;
    EVP_MD_CTX *md = NULL;
    EVP_PKEY_CTX *pctx = NULL;
    int der_len = 0, n;
    (void)progress;
    (void)param;
    (void)flags;
    if (info == NULL || ok == NULL) return EPS_ERR_PARAM;
    *ok = 0;
    p = info->pbSignCert;
    cert = d2i_X509(NULL, &p, sizeof info->pbSignCert);
    n = sign_input(info, in);
    if (cert != NULL && sig != NULL && (r = BN_bin2bn(info->pbSign1, 32, NULL)) != NULL
        && (s = BN_bin2bn(info->pbSign1 + 32, 32, NULL)) != NULL && ECDSA_SIG_set0(sig, r, s)) {
        r = s = NULL;
        if ((der_len = i2d_ECDSA_SIG(sig, &der)) > 0 && (md = EVP_MD_CTX_new()) != NULL
            && EVP_DigestVerifyInit(md, &pctx, EVP_sm3(), NULL, X509_get0_pubkey(cert)) > 0
            && EVP_PKEY_CTX_set1_id(pctx, SM2_ID, 16) > 0)
            *ok = EVP_DigestVerify(md, der, (size_t)der_len, in, (size_t)n) == 1;
    }
    BN_free(r);
    BN_free(s);
    OPENSSL_free(der);
    EVP_MD_CTX_free(md);
    ECDSA_SIG_free(sig);
    X509_free(cert);
    return *ok ? EPS_OK : EPS_ERR_VERIFY;
}

EXPORT uint32_t EPS_ReadExtFile(const char *dev, uint32_t file, uint32_t offset, unsigned char *data, uint32_t len,
                                uint32_t flags)
{
    const char *dir = card(dev);
    char name[32];
    unsigned char *content;
    size_t size = 0;
    (void)flags;
    if (dir == NULL) return EPS_ERR_NO_DEVICE;
    if (data == NULL) return EPS_ERR_PARAM;
    snprintf(name, sizeof name, "ext/%u", file);
    if ((content = read_file(dir, name, &size)) == NULL) return EPS_ERR_FILE;
    if ((uint64_t)offset + len > (uint64_t)size) {
        free(content);
        return EPS_ERR_PARAM;
    }
    memcpy(data, content + offset, len);
    free(content);
    return EPS_OK;
}

/* The text is the library's own: the caller does not free it. */
EXPORT const char *EPS_GetLastErrString(uint32_t error)
{
    switch (error) {
    case EPS_OK: return "success";
    case EPS_ERR_PARAM: return "invalid parameter";
    case EPS_ERR_NO_DEVICE: return "no e-seal card";
    case EPS_ERR_FILE: return "the card's data can't be read";
    case EPS_ERR_NOT_LOGGED_IN: return "the PIN has not been verified";
    case EPS_ERR_VERIFY: return "verification failed";
    case EPS_ERR_MORE_DEVICE: return "more than one device";
    case EPS_ERR_PIN: return "wrong PIN";
    case EPS_ERR_PIN_LOCKED: return "the PIN is locked";
    case EPS_ERR_MALLOC: return "memory allocation failed";
    default: return "failed";
    }
}
