/*
 * Stand-in for the vendor's seal codec in the USB-key middleware ZySESeal.dll (here libZySESeal.so), written
 * from the project's callers (Zalriza.License CardApi.cs, Ukey.cs; Zalriza.SESeal SESealOper.cs, frmSESealSignature.cs,
 * SESealInfoForm.cs): the SESealParse_* functions and the SESeal_* seal-making authorization ones.
 *
 * The ASN.1 structures and the XML element names are those of the project's own classes in
 * Zalriza.SESeal/src/asn1, so that what is written here the C# side reads, and back:
 *   SESSeal      ::= SEQUENCE { esealInfo SESSealInfo, signInfo SESSignInfo }
 *   SESSealInfo  ::= SEQUENCE { header SESHeader, esID IA5String, property SESESPropertyInfo,
 *                               picture SESESPictureInfo, extDatas OCTET STRING (XML of PhysicalSealInfo) }
 *   SESHeader    ::= SEQUENCE { sesID IA5String, version INTEGER, makerid IA5String }
 *   SESESPropertyInfo ::= SEQUENCE { type INTEGER, name UTF8String, certList SEQUENCE OF OCTET STRING,
 *                               createDate UTCTime, validStart UTCTime, validEnd UTCTime }
 *   SESESPictureInfo  ::= SEQUENCE { type IA5String, data OCTET STRING, width INTEGER, height INTEGER }
 *   SESSignInfo  ::= SEQUENCE { cert OCTET STRING, signatureAlgorithm OID, signData BIT STRING }
 *   TBSSign      ::= SEQUENCE { version INTEGER, eseal SESSeal, timeInfo BIT STRING, dataHash BIT STRING,
 *                               propertyInfo IA5String, cert OCTET STRING, signatureAlgorithm OID }
 *   SESSignature ::= SEQUENCE { toSign TBSSign, signature BIT STRING }
 * The seal's signData is the signature over the DER of esealInfo as the key gave it (SM2: the 128-byte
 * ECCSIGNATUREBLOB, r at 32..63 and s at 96..127, of SM3 with the ID "1234567812345678"; RSA: PKCS#1 SHA-1).
 * Dates in the XML are "yyyy-MM-dd HH:mm:ss", stored as UTCTime of the same clock values, as the C# classes do.
 * Boolean functions return 1/0. The seal-making authorization decrypt and the making by authorization always
 * refuse, as a licence decoder: the authorization check stays in force.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#include <libxml/parser.h>
#include <libxml/tree.h>
#include <openssl/ec.h>
#include <openssl/evp.h>
#include <openssl/objects.h>
#include <openssl/x509.h>

#define EXPORT __attribute__((visibility("default")))

#define OID_SM2_SM3 "1.2.156.10197.1.501"
#define OID_RSA_SHA1 "1.2.840.113549.1.1.5"
#define SM2_ID "1234567812345678"
/* The callers' XML buffers: 1024*60 (Zalriza.SESeal SESealOper) for a seal, 1024*64 for a signature. */
#define SEAL_XML_CAP (1024 * 60)
#define SIGN_XML_CAP (1024 * 64)

typedef unsigned char u8;

/* ---- growing buffer ---- */
struct buf { u8 *p; size_t n, cap; int err; };

static void b_put(struct buf *b, const void *d, size_t n)
{
    if (b->err) return;
    if (b->n + n + 1 > b->cap) {
        size_t cap = (b->n + n + 1) * 2;
        u8 *p = realloc(b->p, cap);
        if (!p) { b->err = 1; return; }
        b->p = p; b->cap = cap;
    }
    if (n) memcpy(b->p + b->n, d, n);
    b->n += n;
    b->p[b->n] = 0;
}

static void b_str(struct buf *b, const char *s) { b_put(b, s, strlen(s)); }

static int b_out(struct buf *b, u8 *out, int *outLen)
{
    int ok = !b->err && out && outLen && *outLen >= 0 && b->n <= (size_t)*outLen;
    if (ok) memcpy(out, b->p, b->n);
    if (outLen) *outLen = ok ? (int)b->n : 0;
    free(b->p);
    return ok;
}

static int b_xml_out(struct buf *b, u8 *out, size_t cap)
{
    int ok = !b->err && out && b->n < cap;
    if (ok) memcpy(out, b->p, b->n + 1);
    free(b->p);
    return ok;
}

/* ---- base64 ---- */
static void b64_put(struct buf *b, const u8 *d, size_t n)
{
    char *s = malloc(4 * ((n + 2) / 3) + 1);
    if (!s) { b->err = 1; return; }
    EVP_EncodeBlock((u8 *)s, d, (int)n);
    b_str(b, s);
    free(s);
}

static int b64_get(const char *s, struct buf *out)
{
    unsigned v = 0; int bits = 0;
    for (; s && *s && *s != '='; s++) {
        int c = (u8)*s, x;
        if (isspace(c)) continue;
        if (c >= 'A' && c <= 'Z') x = c - 'A';
        else if (c >= 'a' && c <= 'z') x = c - 'a' + 26;
        else if (c >= '0' && c <= '9') x = c - '0' + 52;
        else if (c == '+') x = 62;
        else if (c == '/') x = 63;
        else return -1;
        v = (v << 6) | (unsigned)x; bits += 6;
        if (bits >= 8) { u8 o = (u8)(v >> (bits - 8)); bits -= 8; b_put(out, &o, 1); }
    }
    return out->err ? -1 : 0;
}

/* ---- DER writing ---- */
static void d_hdr(struct buf *b, int tag, size_t n)
{
    u8 h[6]; int k = 0;
    h[k++] = (u8)tag;
    if (n < 0x80) h[k++] = (u8)n;
    else if (n < 0x100) { h[k++] = 0x81; h[k++] = (u8)n; }
    else if (n < 0x10000) { h[k++] = 0x82; h[k++] = (u8)(n >> 8); h[k++] = (u8)n; }
    else { h[k++] = 0x83; h[k++] = (u8)(n >> 16); h[k++] = (u8)(n >> 8); h[k++] = (u8)n; }
    b_put(b, h, (size_t)k);
}

static void d_tlv(struct buf *b, int tag, const void *d, size_t n) { d_hdr(b, tag, n); b_put(b, d, n); }

static void d_wrap(struct buf *b, int tag, struct buf *in)
{
    if (in->err) b->err = 1;
    d_tlv(b, tag, in->p, in->n);
    free(in->p);
    memset(in, 0, sizeof *in);
}

static void d_int(struct buf *b, long v)
{
    u8 t[9];
    int k = 9;
    do { t[--k] = (u8)(v & 0xff); v >>= 8; }
    while (k > 1 && !((v == 0 && !(t[k] & 0x80)) || (v == -1 && (t[k] & 0x80))));
    d_tlv(b, 0x02, t + k, (size_t)(9 - k));
}

static void d_bits(struct buf *b, const void *d, size_t n)
{
    u8 z = 0;
    d_hdr(b, 0x03, n + 1);
    b_put(b, &z, 1);
    b_put(b, d, n);
}

static void d_oid(struct buf *b, const char *dotted)
{
    ASN1_OBJECT *o = OBJ_txt2obj(dotted, 1);
    u8 *der = NULL;
    int n = o ? i2d_ASN1_OBJECT(o, &der) : -1;
    if (n > 0) b_put(b, der, (size_t)n); else b->err = 1;
    OPENSSL_free(der);
    ASN1_OBJECT_free(o);
}

/* "yyyy-MM-dd HH:mm:ss" (or with '/', 'T', without the time) as UTCTime of the same clock values, as the
 * C# classes store it (BouncyCastle's DerUtcTime(DateTime) takes the DateTime as it is). */
static int d_utc(struct buf *b, const char *s)
{
    struct tm tm = {0}, u;
    int y, mo, d, h = 0, mi = 0, se = 0;
    char t[64];
    time_t tt;
    if (!s || sscanf(s, " %d%*[-/]%d%*[-/]%d%*[ T]%d:%d:%d", &y, &mo, &d, &h, &mi, &se) < 3) return -1;
    tm.tm_year = y - 1900; tm.tm_mon = mo - 1; tm.tm_mday = d;
    tm.tm_hour = h; tm.tm_min = mi; tm.tm_sec = se;
    if ((tt = timegm(&tm)) == (time_t)-1 || !gmtime_r(&tt, &u) || u.tm_year < 50 || u.tm_year > 149) return -1;
    snprintf(t, sizeof t, "%02d%02d%02d%02d%02d%02dZ", u.tm_year % 100, u.tm_mon + 1, u.tm_mday,
             u.tm_hour, u.tm_min, u.tm_sec);
    d_tlv(b, 0x17, t, 13);
    return 0;
}

/* ---- DER reading ---- */
struct tlv { int tag; const u8 *v; size_t n; const u8 *raw; size_t rawn; };

static int d_next(const u8 **pp, const u8 *end, struct tlv *t)
{
    const u8 *p = *pp;
    size_t n = 0;
    if (end - p < 2) return -1;
    t->raw = p;
    t->tag = *p++;
    if (*p < 0x80) n = *p++;
    else {
        int k = *p++ & 0x7f;
        if (k < 1 || k > 4 || end - p < k) return -1;
        while (k--) n = (n << 8) | *p++;
    }
    if ((size_t)(end - p) < n) return -1;
    t->v = p; t->n = n; t->rawn = (size_t)(p + n - t->raw);
    *pp = p + n;
    return 0;
}

/* The one TLV of the whole input, of the given tag. */
static int d_whole(const u8 *p, long n, int tag, struct tlv *t)
{
    const u8 *q = p;
    return p && n > 0 && d_next(&q, p + n, t) == 0 && q == p + n && t->tag == tag ? 0 : -1;
}

/* The items of a SEQUENCE, which must be exactly count and of the tags given (0: any). */
static int d_seq(const struct tlv *s, struct tlv *it, int count, const int *tags)
{
    const u8 *p = s->v, *end = s->v + s->n;
    int i;
    if (s->tag != 0x30) return -1;
    for (i = 0; i < count; i++)
        if (d_next(&p, end, &it[i]) || (tags[i] && it[i].tag != tags[i])) return -1;
    return p == end ? 0 : -1;
}

static long d_long(const struct tlv *t)
{
    long v = (t->n && (t->v[0] & 0x80)) ? -1 : 0;
    size_t i;
    for (i = 0; i < t->n && i < 8; i++) v = (long)(((unsigned long)v << 8) | t->v[i]);
    return v;
}

/* The parsed structures: each field is the TLV as found, so that signed parts keep their bytes. */
struct sealinfo { struct tlv raw, f[5], head[3], prop[6], pic[4]; };
struct seal { struct tlv raw, f[2], sign[3]; struct sealinfo info; };
struct tbs { struct tlv raw, f[7]; struct seal seal; };
struct signature { struct tlv raw, f[2]; struct tbs tbs; };

static int parse_sealinfo(const struct tlv *t, struct sealinfo *s)
{
    static const int tf[5] = {0x30, 0x16, 0x30, 0x30, 0x04}, th[3] = {0x16, 0x02, 0x16},
                     tp[6] = {0x02, 0x0c, 0x30, 0x17, 0x17, 0x17}, tc[4] = {0x16, 0x04, 0x02, 0x02};
    const u8 *p, *end;
    struct tlv c;
    s->raw = *t;
    if (d_seq(t, s->f, 5, tf) || d_seq(&s->f[0], s->head, 3, th) || d_seq(&s->f[2], s->prop, 6, tp)
        || d_seq(&s->f[3], s->pic, 4, tc)) return -1;
    for (p = s->prop[2].v, end = p + s->prop[2].n; p < end;)
        if (d_next(&p, end, &c) || c.tag != 0x04) return -1;
    return 0;
}

static int parse_seal(const struct tlv *t, struct seal *s)
{
    static const int tf[2] = {0x30, 0x30}, ts[3] = {0x04, 0x06, 0x03};
    s->raw = *t;
    if (d_seq(t, s->f, 2, tf) || parse_sealinfo(&s->f[0], &s->info) || d_seq(&s->f[1], s->sign, 3, ts)
        || s->sign[2].n < 1) return -1;
    return 0;
}

static int parse_tbs(const struct tlv *t, struct tbs *s)
{
    static const int tf[7] = {0x02, 0x30, 0x03, 0x03, 0x16, 0x04, 0x06};
    s->raw = *t;
    if (d_seq(t, s->f, 7, tf) || parse_seal(&s->f[1], &s->seal) || s->f[2].n < 1 || s->f[3].n < 1) return -1;
    return 0;
}

static int parse_signature(const u8 *p, long n, struct signature *s)
{
    static const int tf[2] = {0x30, 0x03};
    if (d_whole(p, n, 0x30, &s->raw) || d_seq(&s->raw, s->f, 2, tf) || parse_tbs(&s->f[0], &s->tbs)
        || s->f[1].n < 1) return -1;
    return 0;
}

static int oid_text(const struct tlv *t, char *out, int cap)
{
    const u8 *p = t->raw;
    ASN1_OBJECT *o = d2i_ASN1_OBJECT(NULL, &p, (long)t->rawn);
    int n = o ? OBJ_obj2txt(out, cap, o, 1) : -1;
    ASN1_OBJECT_free(o);
    return n > 0 && n < cap ? 0 : -1;
}

/* ---- XML writing ---- */
/* json: quotes and backslashes too, for the XML the callers get: they put it into JSON strings as it is. */
static void x_esc(struct buf *b, const u8 *s, size_t n, int json)
{
    size_t i;
    for (i = 0; i < n; i++) {
        if (s[i] == '&') b_str(b, "&amp;");
        else if (s[i] == '<') b_str(b, "&lt;");
        else if (s[i] == '>') b_str(b, "&gt;");
        else if (s[i] == '"' && json) b_str(b, "&quot;");
        else if (s[i] == '\\' && json) b_str(b, "&#92;");
        else b_put(b, s + i, 1);
    }
}

static void x_open(struct buf *b, const char *name) { b_str(b, "<"); b_str(b, name); b_str(b, ">"); }
static void x_close(struct buf *b, const char *name) { b_str(b, "</"); b_str(b, name); b_str(b, ">"); }

static void x_text(struct buf *b, const char *name, const void *s, size_t n)
{
    x_open(b, name); x_esc(b, s, n, 1); x_close(b, name);
}

static void x_b64(struct buf *b, const char *name, const u8 *d, size_t n)
{
    x_open(b, name); b64_put(b, d, n); x_close(b, name);
}

static void x_long(struct buf *b, const char *name, const struct tlv *t)
{
    char s[32];
    snprintf(s, sizeof s, "%ld", d_long(t));
    x_text(b, name, s, strlen(s));
}

static void x_oid(struct buf *b, const char *name, const struct tlv *t)
{
    char s[128];
    if (oid_text(t, s, sizeof s)) b->err = 1;
    else x_text(b, name, s, strlen(s));
}

static void x_time(struct buf *b, const char *name, const struct tlv *t)
{
    int f[6] = {0}, i, off = 0;
    char s[80];
    const u8 *v = t->v;
    if (t->n < 11) { b->err = 1; return; }
    for (i = 0; i < 6 && 2 * i + 1 < (int)t->n && isdigit(v[2 * i]) && isdigit(v[2 * i + 1]); i++)
        f[i] = (v[2 * i] - '0') * 10 + v[2 * i + 1] - '0';
    if (i < 5) { b->err = 1; return; }
    if ((v[2 * i] == '+' || v[2 * i] == '-') && t->n >= (size_t)(2 * i + 5)) {
        off = (v[2 * i + 1] - '0') * 600 + (v[2 * i + 2] - '0') * 60 + (v[2 * i + 3] - '0') * 10 + v[2 * i + 4] - '0';
        if (v[2 * i] == '-') off = -off;
    }
    {
        struct tm tm = {0}, u;
        time_t tt;
        tm.tm_year = (f[0] < 50 ? 2000 : 1900) + f[0] - 1900; tm.tm_mon = f[1] - 1; tm.tm_mday = f[2];
        tm.tm_hour = f[3]; tm.tm_min = f[4] - off; tm.tm_sec = f[5];
        tt = timegm(&tm);
        gmtime_r(&tt, &u);
        snprintf(s, sizeof s, "%04d-%02d-%02d %02d:%02d:%02d", u.tm_year + 1900, u.tm_mon + 1, u.tm_mday,
                 u.tm_hour, u.tm_min, u.tm_sec);
    }
    x_text(b, name, s, strlen(s));
}

static const char *const phys_names[9] = {"phySealCode", "phySealName", "phyApprDept", "phyApprDate",
    "enterprise", "orgCodeCert", "legalPerson", "sealWidth", "sealHeight"};

/* ---- XML reading (libxml2) ---- */

/* The length of the XML the callers pass with no length and no terminator: up to the end of its root. */
static size_t xml_span(const u8 *p)
{
    size_t i = 0, max = (size_t)64 << 20;
    int depth = 0;
    if (!p) return 0;
    if (p[0] == 0xef && p[1] == 0xbb && p[2] == 0xbf) i = 3;
    while (i < max && p[i]) {
        const char *close = NULL;
        size_t j;
        if (p[i] != '<') { i++; continue; }
        if (p[i + 1] == '?') close = "?>";
        else if (!strncmp((const char *)p + i, "<!--", 4)) close = "-->";
        else if (!strncmp((const char *)p + i, "<![CDATA[", 9)) close = "]]>";
        else if (p[i + 1] == '!') close = ">";
        if (close) {
            for (j = i + 2; j < max && p[j] && strncmp((const char *)p + j, close, strlen(close)); j++) {}
            if (!p[j]) return j;
            i = j + strlen(close);
            continue;
        }
        {
            int quote = 0, end_tag = p[i + 1] == '/';
            for (j = i + 1; j < max && p[j] && (quote || p[j] != '>'); j++)
                if (p[j] == '"' || p[j] == '\'') quote = quote == p[j] ? 0 : (quote ? quote : p[j]);
            if (!p[j]) return j;
            if (end_tag) depth--;
            else if (p[j - 1] != '/') depth++;
            i = j + 1;
            if (depth <= 0) return i;
        }
    }
    return i;
}

static xmlDocPtr xml_read(const u8 *xml)
{
    size_t n = xml_span(xml);
    return n ? xmlReadMemory((const char *)xml, (int)n, NULL, "UTF-8", XML_PARSE_NONET | XML_PARSE_NOERROR
                             | XML_PARSE_NOWARNING) : NULL;
}

/* The first element of that name below root, in document order, as XmlUtil.GetElement finds it. */
static xmlNodePtr x_find(xmlNodePtr root, const char *name)
{
    xmlNodePtr c, r;
    for (c = root ? root->children : NULL; c; c = c->next) {
        if (c->type != XML_ELEMENT_NODE) continue;
        if (!strcmp((const char *)c->name, name)) return c;
        if ((r = x_find(c, name))) return r;
    }
    return NULL;
}

/* The inner text of that element, NULL when it is missing or empty (string.IsNullOrEmpty). */
static char *x_get(xmlNodePtr root, const char *name)
{
    xmlNodePtr n = x_find(root, name);
    char *s = n ? (char *)xmlNodeGetContent(n) : NULL;
    if (s && !*s) { xmlFree(s); s = NULL; }
    return s;
}

static char *x_get2(xmlNodePtr root, const char *name, const char *other)
{
    char *s = x_get(root, name);
    return s || !other ? s : x_get(root, other);
}

static int x_long_of(xmlNodePtr root, const char *name, const char *other, long *v)
{
    char *s = x_get2(root, name, other), *e;
    int ok = s != NULL;
    if (ok) { *v = strtol(s, &e, 10); while (isspace((u8)*e)) e++; ok = e != s && !*e; }
    xmlFree(s);
    return ok ? 0 : -1;
}

/* The PhysicalSealInfo of extDatas: as the XML text that SESESData writes into the octets (json 0), or out. */
static void phys_xml(struct buf *b, xmlNodePtr from, int json)
{
    int i;
    x_open(b, "PhysicalSealInfo");
    for (i = 0; i < 9; i++) {
        char *s = from ? x_get(from, phys_names[i]) : NULL;
        x_open(b, phys_names[i]);
        x_esc(b, (const u8 *)(s ? s : ""), s ? strlen(s) : 0, json);
        x_close(b, phys_names[i]);
        xmlFree(s);
    }
    x_close(b, "PhysicalSealInfo");
}

/* extDatas octets (XML text) back to <extDatas><PhysicalSealInfo>...</PhysicalSealInfo></extDatas>. */
static void x_ext(struct buf *b, const struct tlv *t)
{
    struct buf w = {0};
    xmlDocPtr doc;
    b_str(&w, "<r>"); b_put(&w, t->v, t->n); b_str(&w, "</r>");
    doc = w.err ? NULL : xmlReadMemory((const char *)w.p, (int)w.n, NULL, "UTF-8",
                                       XML_PARSE_NONET | XML_PARSE_NOERROR | XML_PARSE_NOWARNING);
    x_open(b, "extDatas");
    if (doc) {
        xmlNodePtr r = xmlDocGetRootElement(doc), ps = x_find(r, "PhysicalSealInfo");
        phys_xml(b, ps ? ps : r, 1);
        xmlFreeDoc(doc);
    } else x_esc(b, t->v, t->n, 1);
    x_close(b, "extDatas");
    free(w.p);
}

static void x_sealinfo(struct buf *b, const struct sealinfo *s)
{
    const u8 *p, *end;
    struct tlv c;
    x_open(b, "esealInfo");
    x_open(b, "header");
    x_text(b, "sesID", s->head[0].v, s->head[0].n);
    x_long(b, "version", &s->head[1]);
    x_text(b, "makerid", s->head[2].v, s->head[2].n);
    x_close(b, "header");
    x_text(b, "esID", s->f[1].v, s->f[1].n);
    x_open(b, "property");
    x_long(b, "type", &s->prop[0]);
    x_text(b, "name", s->prop[1].v, s->prop[1].n);
    x_open(b, "certList");
    for (p = s->prop[2].v, end = p + s->prop[2].n; p < end && !d_next(&p, end, &c);) x_b64(b, "cert", c.v, c.n);
    x_close(b, "certList");
    x_time(b, "createDate", &s->prop[3]);
    x_time(b, "validStart", &s->prop[4]);
    x_time(b, "validEnd", &s->prop[5]);
    x_close(b, "property");
    x_open(b, "picture");
    x_text(b, "type", s->pic[0].v, s->pic[0].n);
    x_b64(b, "data", s->pic[1].v, s->pic[1].n);
    x_long(b, "width", &s->pic[2]);
    x_long(b, "height", &s->pic[3]);
    x_close(b, "picture");
    x_ext(b, &s->f[4]);
    x_close(b, "esealInfo");
}

static void x_seal(struct buf *b, const struct seal *s, const char *root)
{
    x_open(b, root);
    x_sealinfo(b, &s->info);
    x_open(b, "signInfo");
    x_b64(b, "cert", s->sign[0].v, s->sign[0].n);
    x_oid(b, "signatureAlgorithm", &s->sign[1]);
    x_b64(b, "signData", s->sign[2].v + 1, s->sign[2].n - 1);
    x_close(b, "signInfo");
    x_close(b, root);
}

/* The DER length of a certificate passed with no length (0: none). */
static size_t der_span(const u8 *p)
{
    size_t n = 0;
    int k;
    if (!p || p[0] != 0x30) return 0;
    if (p[1] < 0x80) return 2 + (size_t)p[1];
    k = p[1] & 0x7f;
    if (k < 1 || k > 3) return 0;
    for (int i = 0; i < k; i++) n = (n << 8) | p[2 + i];
    return 2 + (size_t)k + n;
}

/* SESSealInfo from the seal XML (<eseal><esealInfo>... as SESealOper.GetSealInfoDataFormat lays it out),
 * with extra (when given) added to the certificate list. */
static int sealinfo_from_xml(const u8 *xml, const u8 *extra, struct buf *out)
{
    xmlDocPtr doc = xml_read(xml);
    xmlNodePtr root = doc ? xmlDocGetRootElement(doc) : NULL, info, head, prop, pic, list, c, ps;
    struct buf h = {0}, pr = {0}, cl = {0}, pi = {0}, ex = {0}, in = {0};
    char *s = NULL, *t = NULL;
    long v, w = 0, hh = 0;
    size_t extra_n = der_span(extra);
    int rc = -1, extra_in = 0;

    if (!root) goto done;
    info = x_find(root, "esealInfo");
    if (!info) info = x_find(root, "SESSealInfo");
    if (!info && (!strcmp((const char *)root->name, "esealInfo") || !strcmp((const char *)root->name, "SESSealInfo")))
        info = root;
    if (!info || !(head = x_find(info, "header"))) goto done;
    prop = x_find(info, "property");
    if (!prop) prop = x_find(info, "SESESPropertyInfo");
    pic = x_find(info, "picture");
    if (!pic) pic = x_find(info, "SESESPictureInfo");
    if (!prop || !pic) goto done;

    /* header */
    if (!(s = x_get(head, "sesID"))) goto done;
    d_tlv(&h, 0x16, s, strlen(s)); xmlFree(s); s = NULL;
    if (x_long_of(head, "version", NULL, &v)) goto done;
    d_int(&h, v);
    if (!(s = x_get(head, "makerid"))) goto done;
    d_tlv(&h, 0x16, s, strlen(s)); xmlFree(s); s = NULL;

    /* property */
    if (x_long_of(prop, "type", "sealType", &v)) goto done;
    d_int(&pr, v);
    if (!(s = x_get2(prop, "name", "sealName"))) goto done;
    d_tlv(&pr, 0x0c, s, strlen(s)); xmlFree(s); s = NULL;
    if ((list = x_find(prop, "certList")))
        for (c = list->children; c; c = c->next) {
            struct buf der = {0};
            const u8 *q;
            X509 *x;
            if (!(s = (char *)xmlNodeGetContent(c)) || !*s || b64_get(s, &der)) { xmlFree(s); s = NULL; free(der.p); continue; }
            xmlFree(s); s = NULL;
            q = der.p;
            if ((x = d2i_X509(NULL, &q, (long)der.n))) {   /* as X509Certificate2.RawData: the certificate's bytes */
                d_tlv(&cl, 0x04, der.p, (size_t)(q - der.p));
                if (extra_n == (size_t)(q - der.p) && !memcmp(extra, der.p, extra_n)) extra_in = 1;
                X509_free(x);
            }
            free(der.p);
        }
    if (extra_n && !extra_in) {
        const u8 *q = extra;
        X509 *x = d2i_X509(NULL, &q, (long)extra_n);
        if (!x) goto done;
        X509_free(x);
        d_tlv(&cl, 0x04, extra, extra_n);
    }
    d_wrap(&pr, 0x30, &cl);
    if ((s = x_get(prop, "createDate"), d_utc(&pr, s))) goto done;
    xmlFree(s);
    if ((s = x_get(prop, "validStart"), d_utc(&pr, s))) goto done;
    xmlFree(s);
    if ((s = x_get(prop, "validEnd"), d_utc(&pr, s))) goto done;
    xmlFree(s); s = NULL;

    /* picture */
    if (!(s = x_get2(pic, "type", "picType"))) goto done;
    d_tlv(&pi, 0x16, s, strlen(s)); xmlFree(s); s = NULL;
    {
        struct buf img = {0};
        s = x_get2(pic, "data", "picData");
        if (s && b64_get(s, &img)) { free(img.p); goto done; }
        d_tlv(&pi, 0x04, img.p, img.n);
        free(img.p);
        xmlFree(s); s = NULL;
    }
    if (x_long_of(pic, "width", "picWidth", &w) && (s = x_get2(pic, "width", "picWidth"))) goto done;
    if (x_long_of(pic, "height", "picHeight", &hh) && (s = x_get2(pic, "height", "picHeight"))) goto done;
    d_int(&pi, w);
    d_int(&pi, hh);

    /* extDatas: the PhysicalSealInfo element, or the XML text inside <extDatas> */
    ps = x_find(root, "PhysicalSealInfo");
    if (!ps && (t = x_get(info, "extDatas"))) {
        struct buf ft = {0};
        xmlDocPtr d2;
        b_str(&ft, "<r>"); b_str(&ft, t); b_str(&ft, "</r>");
        d2 = xmlReadMemory((const char *)ft.p, (int)ft.n, NULL, "UTF-8", XML_PARSE_NONET | XML_PARSE_NOERROR | XML_PARSE_NOWARNING);
        phys_xml(&ex, d2 ? xmlDocGetRootElement(d2) : NULL, 0);
        if (d2) xmlFreeDoc(d2);
        free(ft.p);
    } else phys_xml(&ex, ps, 0);

    d_wrap(&in, 0x30, &h);
    if (!(s = x_get(info, "esID"))) goto done;
    d_tlv(&in, 0x16, s, strlen(s));
    d_wrap(&in, 0x30, &pr);
    d_wrap(&in, 0x30, &pi);
    d_tlv(&in, 0x04, ex.p, ex.n);
    d_wrap(out, 0x30, &in);
    rc = out->err ? -1 : 0;
done:
    xmlFree(s); xmlFree(t);
    free(h.p); free(pr.p); free(cl.p); free(pi.p); free(ex.p); free(in.p);
    if (doc) xmlFreeDoc(doc);
    return rc;
}

/* ---- signatures ---- */

/* The signature as DER: the key's 128-byte ECCSIGNATUREBLOB (r at 32..63, s at 96..127), r||s, or DER. */
static int sm2_sig_der(const u8 *sig, size_t n, u8 **der)
{
    const u8 *q = sig;
    ECDSA_SIG *es = d2i_ECDSA_SIG(NULL, &q, (long)n);
    int len;
    if (es && q != sig + n) { ECDSA_SIG_free(es); es = NULL; }
    if (!es && (n == 128 || n == 64)) {
        es = ECDSA_SIG_new();
        if (!es || !ECDSA_SIG_set0(es, BN_bin2bn(sig + (n == 128 ? 32 : 0), 32, NULL),
                                   BN_bin2bn(sig + (n == 128 ? 96 : 32), 32, NULL))) { ECDSA_SIG_free(es); return -1; }
    }
    if (!es) return -1;
    *der = NULL;
    len = i2d_ECDSA_SIG(es, der);
    ECDSA_SIG_free(es);
    return len;
}

/* 1 when sig is the certificate holder's signature of msg: SM2 with SM3 and the ID, or RSA with SHA-1. */
static int verify_sig(const u8 *cert, size_t certn, const char *alg, const u8 *msg, size_t msgn,
                      const u8 *sig, size_t sign)
{
    const u8 *q = cert;
    X509 *x = d2i_X509(NULL, &q, (long)certn);
    EVP_PKEY *pk = x ? X509_get0_pubkey(x) : NULL;
    EVP_MD_CTX *m = EVP_MD_CTX_new();
    EVP_PKEY_CTX *pc = NULL;
    u8 *der = NULL;
    int ok = 0, dern;
    if (!pk || !m) goto done;
    if (!strcmp(alg, OID_SM2_SM3) && EVP_PKEY_is_a(pk, "SM2")) {
        if ((dern = sm2_sig_der(sig, sign, &der)) <= 0 || !(pc = EVP_PKEY_CTX_new(pk, NULL))
            || EVP_PKEY_CTX_set1_id(pc, SM2_ID, strlen(SM2_ID)) <= 0) goto done;
        EVP_MD_CTX_set_pkey_ctx(m, pc);
        ok = EVP_DigestVerifyInit(m, NULL, EVP_sm3(), NULL, pk) == 1
             && EVP_DigestVerify(m, der, (size_t)dern, msg, msgn) == 1;
    } else if (!strcmp(alg, OID_RSA_SHA1) && EVP_PKEY_is_a(pk, "RSA")) {
        ok = EVP_DigestVerifyInit(m, NULL, EVP_sha1(), NULL, pk) == 1
             && EVP_DigestVerify(m, sig, sign, msg, msgn) == 1;
    }
done:
    EVP_MD_CTX_free(m);
    EVP_PKEY_CTX_free(pc);
    OPENSSL_free(der);
    X509_free(x);
    return ok;
}

static const char *alg_oid(int alg) { return alg == 1 ? OID_SM2_SM3 : OID_RSA_SHA1; }

/* SESSeal from the DER of SESSealInfo (kept as it is: it is what was signed), the signer and the signature. */
static int seal_make(const u8 *info, int infoLen, const u8 *cert, int certLen, int alg, const u8 *sig,
                     int sigLen, u8 *out, int *outLen)
{
    struct buf sign = {0}, body = {0}, seal = {0};
    struct tlv t;
    struct sealinfo si;
    if (d_whole(info, infoLen, 0x30, &t) || parse_sealinfo(&t, &si) || !cert || certLen <= 0 || !sig
        || sigLen <= 0) {
        if (outLen) *outLen = 0;
        return 0;
    }
    d_tlv(&sign, 0x04, cert, (size_t)certLen);
    d_oid(&sign, alg_oid(alg));
    d_bits(&sign, sig, (size_t)sigLen);
    b_put(&body, info, (size_t)infoLen);
    d_wrap(&body, 0x30, &sign);
    d_wrap(&seal, 0x30, &body);
    return b_out(&seal, out, outLen);
}

/* The time and property strings come with no length: the time is "yyyy-MM-dd HH:mm:ss", the property
 * information a JSON object (Zalriza.SESeal) or a word (the older copy in Zalriza/). */
static size_t time_len(const u8 *s)
{
    static const char pat[] = "dddd-dd-dd dd:dd:dd";
    size_t i;
    for (i = 0; i < 19 && (pat[i] == 'd' ? isdigit(s[i]) : s[i] == pat[i]); i++) {}
    if (i == 19) return 19;
    for (i = 0; i < 64 && s[i] >= 0x20 && s[i] < 0x7f; i++) {}
    return i;
}

static size_t prop_len(const u8 *s)
{
    size_t i;
    int depth = 0, str = 0;
    if (s && s[0] == '{') {
        for (i = 0; i < 65536 && s[i]; i++) {
            if (str) { if (s[i] == '\\' && s[i + 1]) i++; else if (s[i] == '"') str = 0; }
            else if (s[i] == '"') str = 1;
            else if (s[i] == '{') depth++;
            else if (s[i] == '}' && --depth == 0) return i + 1;
        }
        return i;
    }
    for (i = 0; s && i < 65536 && s[i] >= 0x20 && s[i] < 0x7f; i++) {}
    return i;
}

static int tbs_make(const u8 *seal, int sealLen, int version, const u8 *timeInfo, const u8 *hash, int hashLen,
                    const u8 *prop, const u8 *cert, int certLen, int alg, struct buf *out)
{
    struct tlv t;
    struct seal s;
    struct buf b = {0};
    size_t hn = hashLen == 100 ? 20 : (size_t)hashLen;   /* 100: SHA-1, as the RSA callers pass it */
    if (d_whole(seal, sealLen, 0x30, &t) || parse_seal(&t, &s) || !timeInfo || !hash || hashLen <= 0
        || hn > 64 || !cert || certLen <= 0) return -1;
    d_int(&b, version);
    b_put(&b, seal, (size_t)sealLen);
    d_bits(&b, timeInfo, time_len(timeInfo));
    d_bits(&b, hash, hn);
    d_tlv(&b, 0x16, prop, prop_len(prop));
    d_tlv(&b, 0x04, cert, (size_t)certLen);
    d_oid(&b, alg_oid(alg));
    d_wrap(out, 0x30, &b);
    return out->err ? -1 : 0;
}

static int signature_make(const u8 *tbs, size_t tbsLen, const u8 *sig, int sigLen, u8 *out, int *outLen)
{
    struct buf b = {0}, o = {0};
    struct tlv t;
    struct tbs tb;
    if (d_whole(tbs, (long)tbsLen, 0x30, &t) || parse_tbs(&t, &tb) || !sig || sigLen <= 0) {
        if (outLen) *outLen = 0;
        return 0;
    }
    b_put(&b, tbs, tbsLen);
    d_bits(&b, sig, (size_t)sigLen);
    d_wrap(&o, 0x30, &b);
    return b_out(&o, out, outLen);
}

static int copy_out(const struct tlv *t, size_t skip, u8 *out, int *len)
{
    size_t n = t->n - skip;
    if (!out || !len || *len < 0 || n > (size_t)*len) return -1;
    memcpy(out, t->v + skip, n);
    *len = (int)n;
    return 0;
}

static void copy_str(const struct tlv *t, size_t skip, u8 *out)
{
    if (!out) return;
    memcpy(out, t->v + skip, t->n - skip);
    out[t->n - skip] = 0;
}

/* ==== exported ==== */

EXPORT int SESealParse_SESealDataASNToXml(const u8 *asn, int len, u8 *xml)
{
    struct tlv t;
    struct seal s;
    struct buf b = {0};
    if (d_whole(asn, len, 0x30, &t) || parse_seal(&t, &s)) return 0;
    x_seal(&b, &s, "SESeal");
    return b_xml_out(&b, xml, SEAL_XML_CAP);
}

EXPORT int SESealParse_SESealInfoDataXmlToASN(const u8 *xml, const u8 *publicKey, u8 *asn, int *asnLen)
{
    struct buf b = {0};
    if (sealinfo_from_xml(xml, publicKey, &b)) b.err = 1;
    return b_out(&b, asn, asnLen);
}

EXPORT int SESealParse_UnSignSESealXmlToASN(const u8 *xml, u8 *asn, int *asnLen)
{
    return SESealParse_SESealInfoDataXmlToASN(xml, NULL, asn, asnLen);
}

EXPORT int SESealParse_SignSESealToASN(const u8 *asnUnSign, int asnLen, const u8 *cert, int certLen, int certAlgorithm,
                                       const u8 *sign, int signLen, u8 *out, int *outLen)
{
    return seal_make(asnUnSign, asnLen, cert, certLen, certAlgorithm, sign, signLen, out, outLen);
}

EXPORT int SESealParse_SESealDataToASN(const u8 *asnSealInfo, int asnLen, const u8 *cert, int certLen, const u8 *sign,
                                       int signLen, u8 *out, int *outLen, int certAlgorithm)
{
    return seal_make(asnSealInfo, asnLen, cert, certLen, certAlgorithm, sign, signLen, out, outLen);
}

/* 0 when the seal is well formed and signInfo's signature over esealInfo verifies with signInfo's cert. */
EXPORT int SESealParse_VerifySESealASNData(const u8 *asn, int len)
{
    struct tlv t;
    struct seal s;
    char alg[128];
    if (d_whole(asn, len, 0x30, &t) || parse_seal(&t, &s) || oid_text(&s.sign[1], alg, sizeof alg)) return -1;
    return verify_sig(s.sign[0].v, s.sign[0].n, alg, s.info.raw.raw, s.info.raw.rawn, s.sign[2].v + 1,
                      s.sign[2].n - 1) ? 0 : -2;
}

EXPORT int SESealParse_TBSSignDataToASN(const u8 *seal, int sealLen, int version, const u8 *timeInfo, const u8 *dataHash,
                                        int dataHashLen, const u8 *propertyInfo, const u8 *signCert, int signCertLen,
                                        int signatureAlgorithm, u8 *out, int *outLen)
{
    struct buf b = {0};
    if (tbs_make(seal, sealLen, version, timeInfo, dataHash, dataHashLen, propertyInfo, signCert, signCertLen,
                 signatureAlgorithm, &b)) b.err = 1;
    return b_out(&b, out, outLen);
}

EXPORT int SESealParse_SESignatureToASNByUnSign(const u8 *tbs, int tbsLen, const u8 *sign, int signLen, u8 *out,
                                                int *outLen)
{
    return signature_make(tbs, tbsLen > 0 ? (size_t)tbsLen : 0, sign, signLen, out, outLen);
}

EXPORT int SESealParse_SESignatureDataToASN(const u8 *seal, int sealLen, int version, const u8 *timeInfo,
                                            const u8 *dataHash, int dataHashLen, const u8 *propertyInfo,
                                            const u8 *signCert, int signCertLen, const u8 *sign, int signLen,
                                            int signatureAlgorithm, u8 *out, int *outLen)
{
    struct buf b = {0};
    int ok;
    if (tbs_make(seal, sealLen, version, timeInfo, dataHash, dataHashLen, propertyInfo, signCert, signCertLen,
                 signatureAlgorithm, &b)) {
        free(b.p);
        if (outLen) *outLen = 0;
        return 0;
    }
    ok = signature_make(b.p, b.n, sign, signLen, out, outLen);
    free(b.p);
    return ok;
}

EXPORT int SESealParse_SESignatureDataASNToXml(const u8 *asn, int len, u8 *xml)
{
    struct signature s;
    struct buf b = {0};
    const struct tlv *f;
    if (parse_signature(asn, len, &s)) return 0;
    f = s.tbs.f;
    x_open(&b, "SESSignature");
    x_open(&b, "toSign");
    x_long(&b, "version", &f[0]);
    x_seal(&b, &s.tbs.seal, "eseal");
    x_text(&b, "timeInfo", f[2].v + 1, f[2].n - 1);
    x_b64(&b, "dataHash", f[3].v + 1, f[3].n - 1);
    x_text(&b, "propertyInfo", f[4].v, f[4].n);
    x_b64(&b, "cert", f[5].v, f[5].n);
    x_oid(&b, "signatureAlgorithm", &f[6]);
    x_close(&b, "toSign");
    x_b64(&b, "signature", s.f[1].v + 1, s.f[1].n - 1);
    x_close(&b, "SESSignature");
    return b_xml_out(&b, xml, SIGN_XML_CAP);
}

/* SESSignature into its parts: the TBSSign DER that was signed, the signature, the version, the seal DER,
 * the time (text), the data hash, the property information (text), the signer's certificate and the
 * signature algorithm OID (text). */
EXPORT int SESealParse_DecodeSESignatureASNData(const u8 *asn, int len, u8 *tbs, int *tbsLen, u8 *sign, int *signLen,
                                                int *version, u8 *seal, int *sealLen, u8 *timeInfo, u8 *hash,
                                                int *hashLen, u8 *propertyInfo, u8 *cert, int *certLen,
                                                u8 *signatureAlgorithm)
{
    struct signature s;
    const struct tlv *f;
    struct tlv tb, se;
    char alg[128];
    if (parse_signature(asn, len, &s) || oid_text(&s.tbs.f[6], alg, sizeof alg)) return 0;
    f = s.tbs.f;
    tb.v = s.tbs.raw.raw; tb.n = s.tbs.raw.rawn;
    se.v = f[1].raw; se.n = f[1].rawn;
    if (copy_out(&tb, 0, tbs, tbsLen) || copy_out(&s.f[1], 1, sign, signLen) || copy_out(&se, 0, seal, sealLen)
        || copy_out(&f[3], 1, hash, hashLen) || copy_out(&f[5], 0, cert, certLen)) return 0;
    if (version) *version = (int)d_long(&f[0]);
    copy_str(&f[2], 1, timeInfo);
    copy_str(&f[4], 0, propertyInfo);
    if (signatureAlgorithm) strcpy((char *)signatureAlgorithm, alg);
    return 1;
}

/* The seal-making authorization (key file 16) is the vendor's sealed format: it is not decoded here, so the
 * seal making by authorization is refused, as a licence decoder refuses. */
EXPORT int SESeal_MakeSESealDecryptAuth(const u8 *authInfoBase64, u8 *xmlSESealInfo)
{
    (void)authInfoBase64;
    if (xmlSESealInfo) xmlSESealInfo[0] = 0;
    return 0;
}

EXPORT int SESeal_MakeByAuth(const u8 *authInfoBase64, const u8 *asnSESealInfoBase64, u8 *asnSESealBase64)
{
    (void)authInfoBase64; (void)asnSESealInfoBase64;
    if (asnSESealBase64) asnSESealBase64[0] = 0;
    return 0;
}

EXPORT int SESeal_SESealInfoDataXmlToASNByAuth(const u8 *authInfoBase64, const u8 *xmlSealInfo, u8 *asn, int *asnLen)
{
    (void)authInfoBase64; (void)xmlSealInfo; (void)asn;
    if (asnLen) *asnLen = 0;
    return 0;
}
