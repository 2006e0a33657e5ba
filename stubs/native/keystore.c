/*
 * The simulated USB keys of the native stand-ins for the USB-key middleware (libZySESeal.so) and the SKF key
 * library (libUSK218_GM.so): a key is "plugged in" while its folder exists.
 *
 * ZYSESEAL_KEYS=<folder>[:<folder>...]   each folder is a key (it holds key.ini) or holds keys as subfolders;
 *                                        unset or empty: no key is plugged in.
 * <key>/key.ini                          name=value lines:
 *     csp=          CSP name (the code probes "Zhong Tian CSP V1.1", "Lin Guo CSP V1.1",
 *                   "Longmai mToken GM3000 CSP V1.1", "HNCA-HaiTai Cryptographic Service Provider")
 *     device=       device name (no device name of a CSP may begin with another one of the same CSP)
 *     serial=       serial number          app=  application name
 *     userpin=, usermaxretries=, userretries=     user PIN and its tries (userretries=0: locked)
 *     adminpin=, adminmaxretries=, adminretries=  administrator PIN
 * <key>/containers/<name>/sign.cer       DER certificate      sign.key  its private key (PEM, SM2 or RSA)
 * <key>/containers/<name>/enc.cer, enc.key                    an encryption pair (optional)
 * <key>/files/<id>                       key file by decimal id (10 seal, 11 seal info, 12 secret, 14 picture,
 *                                        15 registration, 16 seal-making authorization, 17 seal-making card)
 */
#include "keystore.h"

#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

int ks_is_key(const char *dir)
{
    char path[PATH_MAX];
    struct stat st;
    if (snprintf(path, sizeof path, "%s/key.ini", dir) >= (int)sizeof path) return 0;
    return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

static void add_key(struct ks_key *keys, int max, int *count, const char *dir)
{
    struct ks_key *k;
    if (*count >= max || strlen(dir) >= sizeof keys[0].dir) return;
    k = &keys[*count];
    strcpy(k->dir, dir);
    if (ks_get(dir, "csp", k->csp, sizeof k->csp) != 0 || ks_get(dir, "device", k->device, sizeof k->device) != 0)
        return;
    (*count)++;
}

int ks_list(struct ks_key *keys, int max)
{
    const char *env = getenv("ZYSESEAL_KEYS");
    char *list, *entry, *save = NULL;
    int count = 0;
    if (env == NULL || *env == '\0') return 0;
    list = strdup(env);
    if (list == NULL) return 0;
    for (entry = strtok_r(list, ":", &save); entry != NULL; entry = strtok_r(NULL, ":", &save)) {
        struct dirent **names;
        int n, i;
        if (ks_is_key(entry)) {
            add_key(keys, max, &count, entry);
            continue;
        }
        n = scandir(entry, &names, NULL, alphasort);
        for (i = 0; i < n; i++) {
            char dir[PATH_MAX];
            if (names[i]->d_name[0] != '.'
                && snprintf(dir, sizeof dir, "%s/%s", entry, names[i]->d_name) < (int)sizeof dir && ks_is_key(dir))
                add_key(keys, max, &count, dir);
            free(names[i]);
        }
        if (n >= 0) free(names);
    }
    free(list);
    return count;
}

int ks_get(const char *dir, const char *name, char *value, size_t cap)
{
    char path[PATH_MAX], line[1024];
    size_t len = strlen(name);
    int found = -1;
    FILE *f;
    snprintf(path, sizeof path, "%s/key.ini", dir);
    f = fopen(path, "r");
    if (f == NULL) return -1;
    while (found != 0 && fgets(line, sizeof line, f) != NULL) {
        if (strncmp(line, name, len) != 0 || line[len] != '=') continue;
        line[strcspn(line, "\r\n")] = '\0';
        if (strlen(line + len + 1) < cap) {
            strcpy(value, line + len + 1);
            found = 0;
        }
    }
    fclose(f);
    return found;
}

int ks_get_int(const char *dir, const char *name, int fallback)
{
    char value[32];
    return ks_get(dir, name, value, sizeof value) == 0 ? atoi(value) : fallback;
}

/* Rewrites key.ini with name=value replaced (or added), through a temporary file. */
int ks_set(const char *dir, const char *name, const char *value)
{
    char path[PATH_MAX], tmp[PATH_MAX], line[1024];
    size_t len = strlen(name);
    int done = 0;
    FILE *in, *out;
    snprintf(path, sizeof path, "%s/key.ini", dir);
    snprintf(tmp, sizeof tmp, "%s/key.ini.%d", dir, (int)getpid());
    in = fopen(path, "r");
    if (in == NULL) return -1;
    out = fopen(tmp, "w");
    if (out == NULL) {
        fclose(in);
        return -1;
    }
    while (fgets(line, sizeof line, in) != NULL) {
        if (strncmp(line, name, len) == 0 && line[len] == '=') {
            if (!done) fprintf(out, "%s=%s\n", name, value);
            done = 1;
        } else {
            fputs(line, out);
        }
    }
    if (!done) fprintf(out, "%s=%s\n", name, value);
    fclose(in);
    if (fclose(out) != 0 || rename(tmp, path) != 0) {
        unlink(tmp);
        return -1;
    }
    return 0;
}

/* The whole file at path, in a buffer the caller frees. */
int ks_read_all(const char *path, unsigned char **data, size_t *len)
{
    FILE *f = fopen(path, "rb");
    long size;
    if (f == NULL) return -1;
    if (fseek(f, 0, SEEK_END) != 0 || (size = ftell(f)) < 0 || fseek(f, 0, SEEK_SET) != 0) {
        fclose(f);
        return -1;
    }
    *data = malloc(size > 0 ? (size_t)size : 1);
    if (*data == NULL || fread(*data, 1, (size_t)size, f) != (size_t)size) {
        free(*data);
        fclose(f);
        return -1;
    }
    fclose(f);
    *len = (size_t)size;
    return 0;
}
