/*
 * libZySESeal.so: a stand-in for the USB-key middleware ZySESeal.dll (a device that can't be had here), its
 * device half. The keys are simulated in folders named by ZYSESEAL_KEYS (layout in keystore.c); SM2, SM3 and
 * RSA are done with OpenSSL's libcrypto. Written from the callers (Zalriza.License CardApi.cs and Ukey.cs,
 * Zalriza.Common SM2CertOper.cs, SESealClientOcx, JhSESealClient, TestNet, Zalriza.SESeal) with only the functions
 * they reach. The seal codec functions (SESealParse_*, SESeal_*, with the always refused seal-making
 * authorization) are in zyseseal_seal.c.
 *
 * Marshalling as the declarations have it (all cdecl): a string or a plain StringBuilder arrives as UTF-8,
 * one of a CharSet.Unicode function as UTF-16; a byte[] comes without a terminator or a length.
 * Return codes as the callers test them: 0 is success for the device, file, PIN and signing functions;
 * ComputeSM3 and VerifySM2Signature return 1 on success; GetDevs and ListHW return the number of keys.
 */
#include "keystore.h"

#include <dirent.h>
#include <errno.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#include <openssl/bn.h>
#include <openssl/core_names.h>
#include <openssl/ec.h>
#include <openssl/evp.h>
#include <openssl/obj_mac.h>
#include <openssl/pem.h>
#include <openssl/pkcs12.h>
#include <openssl/provider.h>
#include <openssl/rand.h>
#include <openssl/x509.h>

#define EXPORT __attribute__((visibility("default")))

#define SM2_ID "1234567812345678"
#define SGD_RSA 0x00010000
#define SGD_SM2_1 0x00020100

enum {
    ZY_OK = 0,
    ZY_ERR_NODEVICE = 0x0E000001,
    ZY_ERR_HANDLE,
    ZY_ERR_PARAM,
    ZY_ERR_NOTFOUND,
    ZY_ERR_BUFFER,
    ZY_ERR_PIN_INCORRECT,
    ZY_ERR_PIN_LOCKED,
    ZY_ERR_NOT_LOGGED_IN,
    ZY_ERR_IO,
    ZY_ERR_CRYPTO
};

static __thread uint32_t last_error;
static __thread char last_text[256];

static int fail(int code, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(last_text, sizeof last_text, format, args);
    va_end(args);
    last_error = (uint32_t)code;
    return code;
}

static int ok(void)
{
    last_error = ZY_OK;
    last_text[0] = '\0';
    return ZY_OK;
}

/* ---- sessions: a handle is a connection to one key ---- */

struct session {
    struct session *next;
    char dir[PATH_MAX];
    int logged_in;
};

static struct session *sessions;
static pthread_mutex_t sessions_lock = PTHREAD_MUTEX_INITIALIZER;

static int open_session(const char *dir, void **handle)
{
    struct session *s = calloc(1, sizeof *s);
    if (s == NULL) return fail(ZY_ERR_IO, "out of memory");
    strcpy(s->dir, dir);
    pthread_mutex_lock(&sessions_lock);
    s->next = sessions;
    sessions = s;
    pthread_mutex_unlock(&sessions_lock);
    *handle = s;
    return ok();
}

/* The session of a handle, or NULL (with the error set) for an unknown handle or a key that was pulled out. */
static struct session *session_of(void *handle)
{
    struct session *s;
    pthread_mutex_lock(&sessions_lock);
    for (s = sessions; s != NULL && s != handle; s = s->next) {}
    pthread_mutex_unlock(&sessions_lock);
    if (s == NULL) {
        fail(ZY_ERR_HANDLE, "invalid device handle");
        return NULL;
    }
    if (!ks_is_key(s->dir)) {
        fail(ZY_ERR_NODEVICE, "the USB key was removed");
        return NULL;
    }
    return s;
}

static struct session *logged_in_session(void *handle)
{
    struct session *s = session_of(handle);
    if (s != NULL && !s->logged_in) {
        fail(ZY_ERR_NOT_LOGGED_IN, "the user PIN has not been verified");
        return NULL;
    }
    return s;
}

/* ---- small helpers ---- */

static void utf16_to_utf8(const uint16_t *in, char *out, size_t cap)
{
    size_t n = 0;
    while (in != NULL && *in != 0) {
        uint32_t c = *in++;
        char buf[4];
        size_t len;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80) { buf[0] = (char)c; len = 1; }
        else if (c < 0x800) { buf[0] = (char)(0xC0 | c >> 6); buf[1] = (char)(0x80 | (c & 0x3F)); len = 2; }
        else if (c < 0x10000) { buf[0] = (char)(0xE0 | c >> 12); buf[1] = (char)(0x80 | ((c >> 6) & 0x3F)); buf[2] = (char)(0x80 | (c & 0x3F)); len = 3; }
        else { buf[0] = (char)(0xF0 | c >> 18); buf[1] = (char)(0x80 | ((c >> 12) & 0x3F)); buf[2] = (char)(0x80 | ((c >> 6) & 0x3F)); buf[3] = (char)(0x80 | (c & 0x3F)); len = 4; }
        if (n + len >= cap) break;
        memcpy(out + n, buf, len);
        n += len;
    }
    out[n] = '\0';
}

static int write_all(const char *path, const unsigned char *data, size_t len)
{
    char tmp[PATH_MAX];
    FILE *f;
    snprintf(tmp, sizeof tmp, "%s.%d", path, (int)getpid());
    f = fopen(tmp, "wb");
    if (f == NULL) return -1;
    if (fwrite(data, 1, len, f) != len || fclose(f) != 0 || rename(tmp, path) != 0) {
        unlink(tmp);
        return -1;
    }
    return 0;
}

/* Writes names as name\0name\0\0 into out (capacity *len); *len becomes the length written or needed. */
static int put_name_list(char names[][256], int count, unsigned char *out, uint32_t *len)
{
    uint32_t need = 1, at = 0;
    int i;
    for (i = 0; i < count; i++) need += (uint32_t)strlen(names[i]) + 1;
    if (count == 0) need = 2;
    if (*len < need) {
        *len = need;
        return fail(ZY_ERR_BUFFER, "buffer too small: %u bytes needed", need);
    }
    for (i = 0; i < count; i++) {
        size_t n = strlen(names[i]) + 1;
        memcpy(out + at, names[i], n);
        at += (uint32_t)n;
    }
    memset(out + at, 0, need - at);
    *len = need;
    return ok();
}

static int valid_name(const char *name)
{
    return name != NULL && name[0] != '\0' && name[0] != '.' && strchr(name, '/') == NULL;
}

static int file_exists(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0;
}

/* ---- containers ---- */

#define MAX_CONTAINERS 32

/* Container names of a key, those holding a signing certificate first (the code takes the first as the signer). */
static int list_containers(const char *dir, char names[][256])
{
    char path[PATH_MAX];
    struct dirent **entries;
    int n, i, pass, count = 0;
    snprintf(path, sizeof path, "%s/containers", dir);
    n = scandir(path, &entries, NULL, alphasort);
    if (n < 0) return 0;
    for (pass = 0; pass < 2; pass++) {
        for (i = 0; i < n; i++) {
            char cert[PATH_MAX];
            if (!valid_name(entries[i]->d_name) || strlen(entries[i]->d_name) >= 256 || count >= MAX_CONTAINERS) continue;
            snprintf(cert, sizeof cert, "%s/%s/sign.cer", path, entries[i]->d_name);
            if (file_exists(cert) == (pass == 0)) strcpy(names[count++], entries[i]->d_name);
        }
    }
    for (i = 0; i < n; i++) free(entries[i]);
    free(entries);
    return count;
}

/* Path of a file in a container; an empty container name means the first (signing) container. */
static int container_file(const char *dir, const char *container, const char *file, char *path, size_t cap)
{
    char names[MAX_CONTAINERS][256];
    if (container == NULL || container[0] == '\0') {
        if (list_containers(dir, names) == 0) return fail(ZY_ERR_NOTFOUND, "the key holds no container");
        container = names[0];
    }
    if (!valid_name(container)) return fail(ZY_ERR_PARAM, "invalid container name");
    snprintf(path, cap, "%s/containers/%s/%s", dir, container, file);
    if (!file_exists(path)) return fail(ZY_ERR_NOTFOUND, "container %s holds no %s", container, file);
    return ok();
}

static EVP_PKEY *load_private_key(const char *dir, const char *container)
{
    char path[PATH_MAX];
    EVP_PKEY *key;
    FILE *f;
    if (container_file(dir, container, "sign.key", path, sizeof path) != ZY_OK) return NULL;
    f = fopen(path, "r");
    if (f == NULL) {
        fail(ZY_ERR_IO, "cannot read %s", path);
        return NULL;
    }
    key = PEM_read_PrivateKey(f, NULL, NULL, NULL);
    fclose(f);
    if (key == NULL) fail(ZY_ERR_CRYPTO, "cannot read the private key of the container");
    return key;
}

/* ---- SM2 / SM3 ---- */

static int sm3(const unsigned char *a, size_t alen, const unsigned char *b, size_t blen, unsigned char out[32])
{
    EVP_MD_CTX *md = EVP_MD_CTX_new();
    unsigned int n = 32;
    int r = md != NULL && EVP_DigestInit_ex(md, EVP_sm3(), NULL) && EVP_DigestUpdate(md, a, alen)
            && EVP_DigestUpdate(md, b, blen) && EVP_DigestFinal_ex(md, out, &n);
    EVP_MD_CTX_free(md);
    return r;
}

/* e = SM3(Z || message), Z = SM3(ENTL || ID || a || b || xG || yG || xA || yA) with the default ID (GM/T 0003). */
static int sm2_digest(EVP_PKEY *pub, const unsigned char *msg, size_t len, unsigned char e[32])
{
    unsigned char z_in[2 + 16 + 32 * 6], point[133], z[32];
    size_t point_len = 0;
    EC_GROUP *group = EC_GROUP_new_by_curve_name(NID_sm2);
    EC_POINT *pa = NULL;
    BN_CTX *bn = BN_CTX_new();
    BIGNUM *p = BN_new(), *a = BN_new(), *b = BN_new(), *x = BN_new(), *y = BN_new();
    int r = 0;
    if (group == NULL || bn == NULL || p == NULL || a == NULL || b == NULL || x == NULL || y == NULL) goto done;
    if (!EVP_PKEY_is_a(pub, "SM2")
        || !EVP_PKEY_get_octet_string_param(pub, OSSL_PKEY_PARAM_PUB_KEY, point, sizeof point, &point_len))
        goto done;
    z_in[0] = 0x00;
    z_in[1] = 0x80;
    memcpy(z_in + 2, SM2_ID, 16);
    pa = EC_POINT_new(group);
    if (pa == NULL || !EC_POINT_oct2point(group, pa, point, point_len, bn) || !EC_GROUP_get_curve(group, p, a, b, bn)
        || BN_bn2binpad(a, z_in + 18, 32) < 0 || BN_bn2binpad(b, z_in + 50, 32) < 0
        || !EC_POINT_get_affine_coordinates(group, EC_GROUP_get0_generator(group), x, y, bn)
        || BN_bn2binpad(x, z_in + 82, 32) < 0 || BN_bn2binpad(y, z_in + 114, 32) < 0
        || !EC_POINT_get_affine_coordinates(group, pa, x, y, bn)
        || BN_bn2binpad(x, z_in + 146, 32) < 0 || BN_bn2binpad(y, z_in + 178, 32) < 0)
        goto done;
    r = sm3(z_in, sizeof z_in, NULL, 0, z) && sm3(z, 32, msg, len, e);
done:
    EC_POINT_free(pa);
    BN_free(p); BN_free(a); BN_free(b); BN_free(x); BN_free(y);
    BN_CTX_free(bn);
    EC_GROUP_free(group);
    return r;
}

static X509 *parse_cert(const unsigned char *der, long len)
{
    const unsigned char *p = der;
    X509 *cert = der != NULL && len > 0 ? d2i_X509(NULL, &p, len) : NULL;
    if (cert == NULL) fail(ZY_ERR_PARAM, "not a DER certificate");
    return cert;
}

/* ---- errors ---- */

EXPORT uint32_t QueryLastError(void)
{
    return last_error;
}

/* The runtime frees the returned text. */
EXPORT char *QueryLastErrorDetail(void)
{
    return strdup(last_text);
}

/* Path of the resource DLL that the Windows middleware loads; nothing to load here. */
EXPORT int SetDllResPath(const char *dll_path)
{
    (void)dll_path;
    return 1;
}

/* ---- enumeration and connection ---- */

/* CSP names of the keys plugged in (each once, \0-separated, \0\0 at the end, into 1024 bytes); returns the
 * number of keys. */
EXPORT int32_t GetDevs(unsigned char *csp_names)
{
    struct ks_key keys[KS_MAX_KEYS];
    char names[KS_MAX_KEYS][256];
    uint32_t len = 1024;
    int n = ks_list(keys, KS_MAX_KEYS), count = 0, i, j;
    for (i = 0; i < n; i++) {
        for (j = 0; j < count && strcmp(names[j], keys[i].csp) != 0; j++) {}
        if (j == count) strcpy(names[count++], keys[i].csp);
    }
    if (put_name_list(names, count, csp_names, &len) != ZY_OK) return -1;
    if (n == 0) fail(ZY_ERR_NODEVICE, "no USB key");
    return n;
}

/* Device names of the keys of one CSP (\0-separated, \0\0 at the end, into 1024 bytes). */
EXPORT int32_t ListHWNamesByCsp(unsigned char *device_names, const uint16_t *csp_name)
{
    struct ks_key keys[KS_MAX_KEYS];
    char names[KS_MAX_KEYS][256], csp[256];
    uint32_t len = 1024;
    int n = ks_list(keys, KS_MAX_KEYS), count = 0, i;
    utf16_to_utf8(csp_name, csp, sizeof csp);
    for (i = 0; i < n; i++)
        if (strcmp(keys[i].csp, csp) == 0) strcpy(names[count++], keys[i].device);
    if (put_name_list(names, count, device_names, &len) != ZY_OK) return last_error;
    if (count == 0) return fail(ZY_ERR_NODEVICE, "no USB key of CSP %s", csp);
    return ok();
}

/* The device name comes as bytes without a terminator: it is compared as far as each known name goes. */
EXPORT int32_t ConnectDev(const unsigned char *device_name, const uint16_t *csp_name, void **handle)
{
    struct ks_key keys[KS_MAX_KEYS];
    char csp[256];
    size_t best_len = 0;
    int n = ks_list(keys, KS_MAX_KEYS), best = -1, i;
    if (device_name == NULL || handle == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    utf16_to_utf8(csp_name, csp, sizeof csp);
    for (i = 0; i < n; i++) {
        size_t j;
        if (strcmp(keys[i].csp, csp) != 0) continue;
        for (j = 0; keys[i].device[j] != '\0' && device_name[j] == (unsigned char)keys[i].device[j]; j++) {}
        if (keys[i].device[j] == '\0' && j > best_len) {
            best = i;
            best_len = j;
        }
    }
    if (best < 0) return fail(ZY_ERR_NODEVICE, "no such USB key");
    return open_session(keys[best].dir, handle);
}

/* Name of the first key plugged in (into a StringBuilder of 128); returns the number of keys. */
EXPORT int32_t ListHW(char *device_name)
{
    struct ks_key keys[KS_MAX_KEYS];
    int n = ks_list(keys, KS_MAX_KEYS);
    if (device_name != NULL) {
        device_name[0] = '\0';
        if (n > 0) snprintf(device_name, 128, "%s", keys[0].device);
    }
    if (n == 0) fail(ZY_ERR_NODEVICE, "no USB key");
    return n;
}

EXPORT int32_t ConnectDevAndBeginTransaction(const char *device_name, void **handle)
{
    struct ks_key keys[KS_MAX_KEYS];
    int n = ks_list(keys, KS_MAX_KEYS), i;
    if (handle == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    for (i = 0; i < n; i++)
        if (device_name != NULL && strcmp(keys[i].device, device_name) == 0) return open_session(keys[i].dir, handle);
    if (n == 1 && (device_name == NULL || device_name[0] == '\0')) return open_session(keys[0].dir, handle);
    return fail(ZY_ERR_NODEVICE, "no such USB key");
}

EXPORT int32_t DisconnectDevAndRelease(void *handle)
{
    struct session **s;
    pthread_mutex_lock(&sessions_lock);
    for (s = &sessions; *s != NULL && *s != handle; s = &(*s)->next) {}
    if (*s != NULL) {
        struct session *gone = *s;
        *s = gone->next;
        free(gone);
    }
    pthread_mutex_unlock(&sessions_lock);
    return ok();
}

/* The serial number, UTF-8 with a terminator, into 128 bytes. */
EXPORT int32_t GetSerialID(void *handle, unsigned char *serial)
{
    struct session *s = session_of(handle);
    char value[128];
    if (s == NULL) return last_error;
    if (ks_get(s->dir, "serial", value, sizeof value) != 0) return fail(ZY_ERR_IO, "the key has no serial number");
    memcpy(serial, value, strlen(value) + 1);
    return ok();
}

/* ---- applications, containers, certificates ---- */

EXPORT int32_t GetApplicationName(void *handle, unsigned char *names, int32_t *len)
{
    struct session *s = session_of(handle);
    char app[1][256];
    uint32_t cap;
    int r;
    if (s == NULL) return last_error;
    if (len == NULL || *len < 0) return fail(ZY_ERR_PARAM, "invalid length");
    if (ks_get(s->dir, "app", app[0], sizeof app[0]) != 0) return fail(ZY_ERR_NOTFOUND, "the key holds no application");
    cap = (uint32_t)*len;
    r = put_name_list(app, 1, names, &cap);
    *len = (int32_t)cap;
    return r;
}

EXPORT int32_t GetContainerName(void *handle, const char *app_name, unsigned char *names, int32_t *len)
{
    struct session *s = session_of(handle);
    char app[256], containers[MAX_CONTAINERS][256];
    uint32_t cap;
    int r;
    if (s == NULL) return last_error;
    if (len == NULL || *len < 0) return fail(ZY_ERR_PARAM, "invalid length");
    if (app_name == NULL || ks_get(s->dir, "app", app, sizeof app) != 0 || strcmp(app, app_name) != 0)
        return fail(ZY_ERR_NOTFOUND, "no application %s", app_name != NULL ? app_name : "");
    cap = (uint32_t)*len;
    r = put_name_list(containers, list_containers(s->dir, containers), names, &cap);
    *len = (int32_t)cap;
    return r;
}

EXPORT int32_t GetKeyContainerName(void *handle, unsigned char *names, uint32_t *len)
{
    struct session *s = session_of(handle);
    char containers[MAX_CONTAINERS][256];
    if (s == NULL) return last_error;
    if (len == NULL) return fail(ZY_ERR_PARAM, "invalid length");
    return put_name_list(containers, list_containers(s->dir, containers), names, len);
}

static int read_container_file(void *handle, const char *container, const char *file, unsigned char *out, uint32_t *len)
{
    struct session *s = session_of(handle);
    char path[PATH_MAX];
    unsigned char *data;
    size_t size;
    if (s == NULL) return last_error;
    if (out == NULL || len == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    if (container_file(s->dir, container, file, path, sizeof path) != ZY_OK) return last_error;
    if (ks_read_all(path, &data, &size) != 0) return fail(ZY_ERR_IO, "cannot read %s", path);
    if (size > *len) {
        free(data);
        *len = (uint32_t)size;
        return fail(ZY_ERR_BUFFER, "buffer too small: %u bytes needed", (unsigned)size);
    }
    memcpy(out, data, size);
    *len = (uint32_t)size;
    free(data);
    return ok();
}

/* The DER signing certificate of a container (an empty name: the first container). */
EXPORT int32_t ReadCertFromUKey(void *handle, const char *container, unsigned char *cert, uint32_t *len)
{
    return read_container_file(handle, container, "sign.cer", cert, len);
}

/* ---- key files by id ---- */

static int key_file(struct session *s, uint32_t id, char *path, size_t cap)
{
    snprintf(path, cap, "%s/files/%u", s->dir, id);
    return file_exists(path) ? ok() : fail(ZY_ERR_NOTFOUND, "file %u does not exist", id);
}

EXPORT int32_t GetFileSizeFromUKey(void *handle, uint32_t id, uint32_t *len)
{
    struct session *s = session_of(handle);
    char path[PATH_MAX];
    struct stat st;
    if (s == NULL) return last_error;
    if (key_file(s, id, path, sizeof path) != ZY_OK) return last_error;
    if (stat(path, &st) != 0) return fail(ZY_ERR_IO, "cannot read file %u", id);
    if (len != NULL) *len = (uint32_t)st.st_size;
    return ok();
}

static int read_key_file(struct session *s, uint32_t id, unsigned char *out, uint32_t *len)
{
    char path[PATH_MAX];
    unsigned char *data;
    size_t size;
    if (s == NULL) return last_error;
    if (out == NULL || len == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    if (key_file(s, id, path, sizeof path) != ZY_OK) return last_error;
    if (ks_read_all(path, &data, &size) != 0) return fail(ZY_ERR_IO, "cannot read file %u", id);
    if (size > *len) {
        free(data);
        *len = (uint32_t)size;
        return fail(ZY_ERR_BUFFER, "buffer too small: %u bytes needed", (unsigned)size);
    }
    memcpy(out, data, size);
    *len = (uint32_t)size;
    free(data);
    return ok();
}

/* A public file: readable without the PIN. */
EXPORT int32_t ReadCommonFileFromUKey(void *handle, uint32_t id, unsigned char *data, uint32_t *len)
{
    return read_key_file(session_of(handle), id, data, len);
}

/* A private file: the same files, after the user PIN. */
EXPORT int32_t ReadFileFromUKey(void *handle, uint32_t id, unsigned char *data, uint32_t *len)
{
    return read_key_file(logged_in_session(handle), id, data, len);
}

EXPORT int32_t WriteCommonFileToUKey(void *handle, uint32_t id, const unsigned char *data, uint32_t len)
{
    struct session *s = logged_in_session(handle);
    char path[PATH_MAX];
    if (s == NULL) return last_error;
    if (data == NULL && len > 0) return fail(ZY_ERR_PARAM, "invalid parameter");
    snprintf(path, sizeof path, "%s/files", s->dir);
    if (mkdir(path, 0755) != 0 && errno != EEXIST) return fail(ZY_ERR_IO, "cannot create %s", path);
    snprintf(path, sizeof path, "%s/files/%u", s->dir, id);
    if (write_all(path, data, len) != 0) return fail(ZY_ERR_IO, "cannot write file %u", id);
    return ok();
}

/* A private file: written the same way, after the user PIN. */
EXPORT int32_t WriteFileToUKey(void *handle, uint32_t id, const unsigned char *data, uint32_t len)
{
    return WriteCommonFileToUKey(handle, id, data, len);
}

/* Deletes a file by its name in the application: the seal and the seal information have names. */
EXPORT int32_t DeleteUKeyFile(void *handle, const char *app_name, const char *file_name)
{
    struct session *s = logged_in_session(handle);
    char app[256], path[PATH_MAX];
    uint32_t id;
    if (s == NULL) return last_error;
    if (app_name == NULL || ks_get(s->dir, "app", app, sizeof app) != 0 || strcmp(app, app_name) != 0)
        return fail(ZY_ERR_NOTFOUND, "no application %s", app_name != NULL ? app_name : "");
    if (file_name != NULL && strcmp(file_name, "SESeal.asn1") == 0) id = 10;
    else if (file_name != NULL && strcmp(file_name, "SealInfo.xml") == 0) id = 11;
    else return fail(ZY_ERR_NOTFOUND, "no file %s", file_name != NULL ? file_name : "");
    if (key_file(s, id, path, sizeof path) != ZY_OK) return last_error;
    if (unlink(path) != 0) return fail(ZY_ERR_IO, "cannot delete file %u", id);
    return ok();
}

/* ---- user PIN ---- */

/* Checks the user PIN; a wrong one costs a try and at none left the PIN is locked. */
static int check_user_pin(struct session *s, const char *pin, uint32_t *retry)
{
    char right[128], count[16];
    int max = ks_get_int(s->dir, "usermaxretries", 10), left = ks_get_int(s->dir, "userretries", max);
    if (left <= 0) {
        if (retry != NULL) *retry = 0;
        return fail(ZY_ERR_PIN_LOCKED, "the user PIN is locked");
    }
    if (ks_get(s->dir, "userpin", right, sizeof right) != 0) return fail(ZY_ERR_IO, "the key has no user PIN");
    if (pin != NULL && strcmp(pin, right) == 0) {
        if (left != max) {
            snprintf(count, sizeof count, "%d", max);
            ks_set(s->dir, "userretries", count);
        }
        if (retry != NULL) *retry = (uint32_t)max;
        return ok();
    }
    left--;
    snprintf(count, sizeof count, "%d", left);
    if (ks_set(s->dir, "userretries", count) != 0) return fail(ZY_ERR_IO, "cannot update the key");
    if (retry != NULL) *retry = (uint32_t)left;
    s->logged_in = 0;
    if (left == 0) return fail(ZY_ERR_PIN_LOCKED, "wrong user PIN, the PIN is now locked");
    return fail(ZY_ERR_PIN_INCORRECT, "wrong user PIN, %d tries left", left);
}

EXPORT int32_t VerifyUserPincode(void *handle, const char *pin, uint32_t *retry)
{
    struct session *s = session_of(handle);
    if (s == NULL) return last_error;
    if (check_user_pin(s, pin, retry) != ZY_OK) return last_error;
    s->logged_in = 1;
    return ok();
}

EXPORT int32_t ChangeUserPincode(void *handle, const char *old_pin, const char *new_pin, uint32_t *retry)
{
    struct session *s = session_of(handle);
    if (s == NULL) return last_error;
    if (new_pin == NULL || new_pin[0] == '\0' || strlen(new_pin) > 64 || strpbrk(new_pin, "\r\n") != NULL)
        return fail(ZY_ERR_PARAM, "invalid new PIN");
    if (check_user_pin(s, old_pin, retry) != ZY_OK) return last_error;
    if (ks_set(s->dir, "userpin", new_pin) != 0) return fail(ZY_ERR_IO, "cannot update the key");
    s->logged_in = 1;
    return ok();
}

/* ---- SM3, SM2 and RSA ---- */

/* hash (32 bytes) = SM3(Z || data) with Z from the certificate's SM2 key; returns 1. */
EXPORT int32_t ComputeSM3(const unsigned char *cert_der, int32_t cert_len, const unsigned char *data, int32_t data_len,
                          unsigned char *hash)
{
    X509 *cert = parse_cert(cert_der, cert_len);
    int r;
    if (cert == NULL) return 0;
    if (hash == NULL || data_len < 0 || (data == NULL && data_len > 0)) {
        X509_free(cert);
        fail(ZY_ERR_PARAM, "invalid parameter");
        return 0;
    }
    r = sm2_digest(X509_get0_pubkey(cert), data != NULL ? data : (const unsigned char *)"", (size_t)data_len, hash);
    X509_free(cert);
    if (!r) {
        fail(ZY_ERR_CRYPTO, "the certificate holds no SM2 key");
        return 0;
    }
    ok();
    return 1;
}

/* Signs a 32-byte SM2 digest with the container's key: 128 bytes out, r in 32..63 and s in 96..127. */
EXPORT int32_t ComputeSM2Signature(void *handle, const char *container, const unsigned char *hash,
                                   unsigned char *signature, uint32_t *sig_len)
{
    struct session *s = logged_in_session(handle);
    EVP_PKEY *key;
    EVP_PKEY_CTX *ctx = NULL;
    ECDSA_SIG *sig = NULL;
    unsigned char der[80];
    const unsigned char *p = der;
    size_t der_len = sizeof der;
    int r = ZY_ERR_CRYPTO;
    if (s == NULL) return last_error;
    if (hash == NULL || signature == NULL || sig_len == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    if (*sig_len < 128) {
        *sig_len = 128;
        return fail(ZY_ERR_BUFFER, "buffer too small: 128 bytes needed");
    }
    key = load_private_key(s->dir, container);
    if (key == NULL) return last_error;
    if (!EVP_PKEY_is_a(key, "SM2")) {
        EVP_PKEY_free(key);
        return fail(ZY_ERR_PARAM, "the container holds no SM2 key");
    }
    ctx = EVP_PKEY_CTX_new(key, NULL);
    if (ctx != NULL && EVP_PKEY_sign_init(ctx) > 0 && EVP_PKEY_sign(ctx, der, &der_len, hash, 32) > 0
        && (sig = d2i_ECDSA_SIG(NULL, &p, (long)der_len)) != NULL) {
        memset(signature, 0, 128);
        if (BN_bn2binpad(ECDSA_SIG_get0_r(sig), signature + 32, 32) == 32
            && BN_bn2binpad(ECDSA_SIG_get0_s(sig), signature + 96, 32) == 32) {
            *sig_len = 128;
            r = ZY_OK;
        }
    }
    ECDSA_SIG_free(sig);
    EVP_PKEY_CTX_free(ctx);
    EVP_PKEY_free(key);
    return r == ZY_OK ? ok() : fail(r, "SM2 signing failed");
}

/* Verifies an SM2 signature over data (digested here with Z): the 128-byte layout above, a DER signature or
 * r || s (64 bytes). Returns 1 when it is valid. */
EXPORT int32_t VerifySM2Signature(const unsigned char *signature, const unsigned char *data, int32_t data_len,
                                  const unsigned char *cert_der, int32_t cert_len)
{
    X509 *cert = parse_cert(cert_der, cert_len);
    ECDSA_SIG *sig = NULL;
    EVP_PKEY_CTX *ctx = NULL;
    unsigned char e[32], *der = NULL;
    int der_len = 0, valid = 0;
    static const unsigned char zero[32];
    if (cert == NULL) return 0;
    if (signature == NULL || data_len < 0 || (data == NULL && data_len > 0)) {
        fail(ZY_ERR_PARAM, "invalid parameter");
        goto done;
    }
    if (!sm2_digest(X509_get0_pubkey(cert), data != NULL ? data : (const unsigned char *)"", (size_t)data_len, e)) {
        fail(ZY_ERR_CRYPTO, "the certificate holds no SM2 key");
        goto done;
    }
    if (signature[0] == 0x30) {
        const unsigned char *p = signature;
        sig = d2i_ECDSA_SIG(NULL, &p, 2 + (long)signature[1]);
    } else {
        const unsigned char *r = memcmp(signature, zero, 32) == 0 ? signature + 32 : signature;
        const unsigned char *sv = r == signature ? signature + 32 : signature + 96;
        BIGNUM *br = BN_bin2bn(r, 32, NULL), *bs = BN_bin2bn(sv, 32, NULL);
        sig = ECDSA_SIG_new();
        if (sig == NULL || br == NULL || bs == NULL || !ECDSA_SIG_set0(sig, br, bs)) {
            BN_free(br);
            BN_free(bs);
            ECDSA_SIG_free(sig);
            sig = NULL;
        }
    }
    if (sig == NULL || (der_len = i2d_ECDSA_SIG(sig, &der)) <= 0) {
        fail(ZY_ERR_PARAM, "not an SM2 signature");
        goto done;
    }
    ctx = EVP_PKEY_CTX_new(X509_get0_pubkey(cert), NULL);
    valid = ctx != NULL && EVP_PKEY_verify_init(ctx) > 0 && EVP_PKEY_verify(ctx, der, (size_t)der_len, e, 32) == 1;
    if (valid) ok();
    else fail(ZY_ERR_CRYPTO, "the SM2 signature is not valid");
done:
    OPENSSL_free(der);
    EVP_PKEY_CTX_free(ctx);
    ECDSA_SIG_free(sig);
    X509_free(cert);
    return valid;
}

/* RSA PKCS#1 v1.5 signature of a SHA-1 digest (the callers pass SHA-1, with a length of 100). */
EXPORT int32_t ComputeRSASignature(void *handle, const char *container, const unsigned char *hash, int32_t hash_len,
                                   unsigned char *signature, uint32_t *sig_len)
{
    struct session *s = logged_in_session(handle);
    EVP_PKEY *key;
    EVP_PKEY_CTX *ctx;
    size_t len;
    int r = ZY_ERR_CRYPTO;
    (void)hash_len;
    if (s == NULL) return last_error;
    if (hash == NULL || signature == NULL || sig_len == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    key = load_private_key(s->dir, container);
    if (key == NULL) return last_error;
    if (!EVP_PKEY_is_a(key, "RSA")) {
        EVP_PKEY_free(key);
        return fail(ZY_ERR_PARAM, "the container holds no RSA key");
    }
    len = (size_t)EVP_PKEY_get_size(key);
    if (*sig_len < len) {
        EVP_PKEY_free(key);
        *sig_len = (uint32_t)len;
        return fail(ZY_ERR_BUFFER, "buffer too small: %u bytes needed", (unsigned)len);
    }
    ctx = EVP_PKEY_CTX_new(key, NULL);
    if (ctx != NULL && EVP_PKEY_sign_init(ctx) > 0 && EVP_PKEY_CTX_set_rsa_padding(ctx, RSA_PKCS1_PADDING) > 0
        && EVP_PKEY_CTX_set_signature_md(ctx, EVP_sha1()) > 0 && EVP_PKEY_sign(ctx, signature, &len, hash, 20) > 0) {
        *sig_len = (uint32_t)len;
        r = ZY_OK;
    }
    EVP_PKEY_CTX_free(ctx);
    EVP_PKEY_free(key);
    return r == ZY_OK ? ok() : fail(r, "RSA signing failed");
}

/* ---- PFX ---- */

static pthread_once_t legacy_once = PTHREAD_ONCE_INIT;

/* Older PFX files are encrypted with RC2, which is in OpenSSL's legacy provider. */
static void load_legacy(void)
{
    OSSL_PROVIDER_try_load(NULL, "legacy", 1);
}

static int read_pfx(const char *file, const char *password, EVP_PKEY **key, X509 **cert)
{
    FILE *f;
    PKCS12 *p12;
    int r;
    pthread_once(&legacy_once, load_legacy);
    f = file != NULL ? fopen(file, "rb") : NULL;
    if (f == NULL) return fail(ZY_ERR_NOTFOUND, "cannot open %s", file != NULL ? file : "");
    p12 = d2i_PKCS12_fp(f, NULL);
    fclose(f);
    if (p12 == NULL) return fail(ZY_ERR_PARAM, "%s is not a PFX file", file);
    r = PKCS12_parse(p12, password != NULL ? password : "", key, cert, NULL);
    PKCS12_free(p12);
    if (!r || *key == NULL || *cert == NULL) {
        EVP_PKEY_free(*key);
        X509_free(*cert);
        return fail(ZY_ERR_CRYPTO, "cannot open the PFX file (wrong password?)");
    }
    return ok();
}

static int write_pair(const char *dir, const char *container, const char *prefix, EVP_PKEY *key, X509 *cert)
{
    char path[PATH_MAX];
    unsigned char *der = NULL;
    int der_len;
    FILE *f;
    if (!valid_name(container)) return fail(ZY_ERR_PARAM, "invalid container name");
    snprintf(path, sizeof path, "%s/containers", dir);
    mkdir(path, 0755);
    snprintf(path, sizeof path, "%s/containers/%s", dir, container);
    if (mkdir(path, 0755) != 0 && errno != EEXIST) return fail(ZY_ERR_IO, "cannot create %s", path);
    if (key != NULL) {
        snprintf(path, sizeof path, "%s/containers/%s/%s.key", dir, container, prefix);
        f = fopen(path, "w");
        if (f == NULL || !PEM_write_PrivateKey(f, key, NULL, NULL, 0, NULL, NULL)) {
            if (f != NULL) fclose(f);
            return fail(ZY_ERR_IO, "cannot write %s", path);
        }
        fclose(f);
    }
    if (cert != NULL) {
        snprintf(path, sizeof path, "%s/containers/%s/%s.cer", dir, container, prefix);
        der_len = i2d_X509(cert, &der);
        if (der_len <= 0 || write_all(path, der, (size_t)der_len) != 0) {
            OPENSSL_free(der);
            return fail(ZY_ERR_IO, "cannot write %s", path);
        }
        OPENSSL_free(der);
    }
    return ok();
}

/* Imports the key and certificate of a PFX file into a container, as the signing or the encryption pair. */
EXPORT int32_t ImportPfxCert(void *handle, const char *pfx_file, const char *password, const char *container,
                             int sign)
{
    struct session *s = logged_in_session(handle);
    EVP_PKEY *key = NULL;
    X509 *cert = NULL;
    int r;
    if (s == NULL) return last_error;
    if (read_pfx(pfx_file, password, &key, &cert) != ZY_OK) return last_error;
    r = write_pair(s->dir, container, sign ? "sign" : "enc", key, cert);
    EVP_PKEY_free(key);
    X509_free(cert);
    return r;
}

/* Reads a PFX file: the DER certificate (cert, capacity *cert_len), its public key (SubjectPublicKeyInfo DER,
 * into pub_key, 2048 bytes as the caller has it) and the key type (SGD_SM2_1 or SGD_RSA). */
EXPORT int32_t AnalyzePFXFile(const char *pfx_file, const char *password, unsigned char *pub_key,
                              unsigned char *pri_key, unsigned char *cert_out, int64_t *cert_len, int64_t *key_type)
{
    EVP_PKEY *key = NULL;
    X509 *cert = NULL;
    unsigned char *der = NULL;
    int der_len, r = ZY_OK;
    (void)pri_key;
    if (cert_out == NULL || cert_len == NULL || key_type == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    if (read_pfx(pfx_file, password, &key, &cert) != ZY_OK) return last_error;
    der_len = i2d_X509(cert, &der);
    if (der_len <= 0) {
        r = fail(ZY_ERR_CRYPTO, "cannot encode the certificate");
    } else if (der_len > *cert_len) {
        *cert_len = der_len;
        r = fail(ZY_ERR_BUFFER, "buffer too small: %d bytes needed", der_len);
    } else {
        memcpy(cert_out, der, (size_t)der_len);
        *cert_len = der_len;
        *key_type = EVP_PKEY_is_a(key, "SM2") ? SGD_SM2_1 : SGD_RSA;
    }
    OPENSSL_free(der);
    der = NULL;
    if (r == ZY_OK && pub_key != NULL && (der_len = i2d_PUBKEY(key, &der)) > 0 && der_len <= 2048)
        memcpy(pub_key, der, (size_t)der_len);
    OPENSSL_free(der);
    EVP_PKEY_free(key);
    X509_free(cert);
    return r == ZY_OK ? ok() : r;
}

/* ---- certificate requests made on a key, and the issued certificate installed ---- */

/* The first key plugged in with this CSP. */
static int key_of_csp(const uint16_t *csp_name, char *dir)
{
    struct ks_key keys[KS_MAX_KEYS];
    char csp[256];
    int n = ks_list(keys, KS_MAX_KEYS), i;
    utf16_to_utf8(csp_name, csp, sizeof csp);
    for (i = 0; i < n; i++) {
        if (strcmp(keys[i].csp, csp) == 0) {
            strcpy(dir, keys[i].dir);
            return ok();
        }
    }
    return fail(ZY_ERR_NODEVICE, "no USB key of CSP %s", csp);
}

/* A subject such as "CN=name,O=org,C=CN" (or "/CN=name/O=org"). */
static X509_NAME *parse_subject(const char *text)
{
    X509_NAME *name = X509_NAME_new();
    char *copy = strdup(text), *part, *save = NULL;
    int parts = 0;
    if (name == NULL || copy == NULL) goto bad;
    for (part = strtok_r(copy, ",/", &save); part != NULL; part = strtok_r(NULL, ",/", &save)) {
        char *eq = strchr(part, '=');
        while (*part == ' ') part++;
        if (*part == '\0') continue;
        if (eq == NULL) goto bad;
        *eq = '\0';
        if (!X509_NAME_add_entry_by_txt(name, part, MBSTRING_UTF8, (unsigned char *)eq + 1, -1, -1, 0)) goto bad;
        parts++;
    }
    if (parts == 0) goto bad;
    free(copy);
    return name;
bad:
    free(copy);
    X509_NAME_free(name);
    return NULL;
}

/* Makes a key pair (SM2, or RSA 2048 for alg 0) in a new container of the CSP's key and a request for it:
 * the container name (UTF-8, terminated) and the request (Base64 of the DER, terminated; *csr_len its length). */
static int make_request(const uint16_t *csp_name, int sm2, const uint16_t *subject_text, unsigned char *container_out,
                        unsigned char *csr_out, uint32_t *csr_len)
{
    char dir[PATH_MAX], subject[1024], container[64];
    unsigned char random[8], *der = NULL;
    EVP_PKEY *key = NULL;
    X509_REQ *req = NULL;
    X509_NAME *name = NULL;
    EVP_MD_CTX *md = NULL;
    EVP_PKEY_CTX *pctx = NULL;
    int der_len, b64_len, r = ZY_ERR_CRYPTO, i;
    if (csr_out == NULL || csr_len == NULL) return fail(ZY_ERR_PARAM, "invalid parameter");
    if (key_of_csp(csp_name, dir) != ZY_OK) return last_error;
    utf16_to_utf8(subject_text, subject, sizeof subject);
    name = parse_subject(subject);
    if (name == NULL) return fail(ZY_ERR_PARAM, "invalid subject: %s", subject);
    key = sm2 ? EVP_PKEY_Q_keygen(NULL, NULL, "SM2") : EVP_PKEY_Q_keygen(NULL, NULL, "RSA", (size_t)2048);
    req = X509_REQ_new();
    md = EVP_MD_CTX_new();
    if (key == NULL || req == NULL || md == NULL || !X509_REQ_set_version(req, 0) || !X509_REQ_set_subject_name(req, name)
        || !X509_REQ_set_pubkey(req, key))
        goto done;
    if (sm2) {
        pctx = EVP_PKEY_CTX_new(key, NULL);
        if (pctx == NULL || EVP_PKEY_CTX_set1_id(pctx, SM2_ID, 16) <= 0) goto done;
        EVP_MD_CTX_set_pkey_ctx(md, pctx);
    }
    if (!EVP_DigestSignInit(md, NULL, sm2 ? EVP_sm3() : EVP_sha256(), NULL, key) || X509_REQ_sign_ctx(req, md) <= 0)
        goto done;
    der_len = i2d_X509_REQ(req, &der);
    if (der_len <= 0) goto done;
    b64_len = 4 * ((der_len + 2) / 3);
    if (*csr_len != 0 && *csr_len < (uint32_t)b64_len + 1) {
        *csr_len = (uint32_t)b64_len + 1;
        r = ZY_ERR_BUFFER;
        goto done;
    }
    if (RAND_bytes(random, sizeof random) != 1) goto done;
    strcpy(container, "csr-");
    for (i = 0; i < 8; i++) sprintf(container + 4 + 2 * i, "%02x", random[i]);
    if (write_pair(dir, container, "sign", key, NULL) != ZY_OK) {
        r = (int)last_error;
        goto done;
    }
    EVP_EncodeBlock(csr_out, der, der_len);
    *csr_len = (uint32_t)b64_len;
    if (container_out != NULL) memcpy(container_out, container, strlen(container) + 1);
    r = ZY_OK;
done:
    OPENSSL_free(der);
    EVP_MD_CTX_free(md);
    EVP_PKEY_CTX_free(pctx);
    X509_REQ_free(req);
    X509_NAME_free(name);
    EVP_PKEY_free(key);
    if (r == ZY_OK) return ok();
    return r == ZY_ERR_CRYPTO || r == ZY_ERR_BUFFER ? fail(r, "cannot make the certificate request") : r;
}

/* alg: 0 RSA, otherwise SM2. */
EXPORT int32_t CreateRequestCSR(const uint16_t *csp_name, int32_t alg, const uint16_t *subject,
                                unsigned char *container_name, unsigned char *csr, uint32_t *csr_len)
{
    return make_request(csp_name, alg != 0, subject, container_name, csr, csr_len);
}

EXPORT int32_t CreateSM2RequestCSR(const uint16_t *csp_name, const uint16_t *subject, unsigned char *csr,
                                   uint32_t *csr_len)
{
    return make_request(csp_name, 1, subject, NULL, csr, csr_len);
}

/* Installs an issued certificate (Base64 DER or PEM) into the container whose key it certifies. */
EXPORT int32_t InstallCertOffLine(const uint16_t *csp_name, const uint16_t *container_name, int32_t alg,
                                  const uint16_t *cert_text)
{
    char dir[PATH_MAX], container[256], *text, *in, *out;
    size_t cap = 16384;
    unsigned char *der;
    int der_len, r;
    EVP_PKEY *key;
    X509 *cert;
    (void)alg;
    if (key_of_csp(csp_name, dir) != ZY_OK) return last_error;
    utf16_to_utf8(container_name, container, sizeof container);
    key = load_private_key(dir, container);
    if (key == NULL) return last_error;
    text = malloc(cap);
    der = malloc(cap);
    if (text == NULL || der == NULL) {
        free(text);
        free(der);
        EVP_PKEY_free(key);
        return fail(ZY_ERR_IO, "out of memory");
    }
    utf16_to_utf8(cert_text, text, cap);
    in = strstr(text, "-----BEGIN CERTIFICATE-----");
    in = in != NULL ? in + 27 : text;
    for (out = text; *in != '\0' && *in != '-'; in++)
        if (*in != '\r' && *in != '\n' && *in != ' ') *out++ = *in;
    *out = '\0';
    der_len = EVP_DecodeBlock(der, (unsigned char *)text, (int)(out - text));
    while (der_len > 0 && out > text && *--out == '=') der_len--;
    cert = der_len > 0 ? parse_cert(der, der_len) : NULL;
    if (cert == NULL) r = fail(ZY_ERR_PARAM, "not a certificate");
    else if (EVP_PKEY_eq(X509_get0_pubkey(cert), key) != 1) r = fail(ZY_ERR_PARAM, "the certificate is not for the key of %s", container);
    else r = write_pair(dir, container, "sign", NULL, cert);
    X509_free(cert);
    EVP_PKEY_free(key);
    free(text);
    free(der);
    return r;
}
