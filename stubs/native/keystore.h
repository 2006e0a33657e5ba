/*
 * The simulated USB keys shared by the native stand-ins libZySESeal.so and libUSK218_GM.so (devices that
 * can't be had here). A key is a folder holding key.ini; ZYSESEAL_KEYS names one or more folders
 * (separated by ':'), each either a key itself or a folder of keys. See keystore.c for the layout.
 */
#ifndef KEYSTORE_H
#define KEYSTORE_H

#include <limits.h>
#include <stddef.h>

#define KS_MAX_KEYS 16

struct ks_key {
    char dir[PATH_MAX];
    char csp[256];
    char device[256];
};

int ks_list(struct ks_key *keys, int max);
int ks_is_key(const char *dir);
int ks_get(const char *dir, const char *name, char *value, size_t cap);
int ks_get_int(const char *dir, const char *name, int fallback);
int ks_set(const char *dir, const char *name, const char *value);
int ks_read_all(const char *path, unsigned char **data, size_t *len);

#endif
