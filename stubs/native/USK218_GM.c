/*
 * libUSK218_GM.so: a stand-in for USK218_GM.dll, an SKF (GM/T 0016) USB-key library (a device) that
 * Zalriza.Common.gm.UkeyOper loads by path (TestNet's device-event thread, Zalriza.SESeal SESealOper.UKeyIsExist).
 * Its devices are the simulated keys of keystore.c (ZYSESEAL_KEYS); no key is ever plugged in or pulled out
 * while a program runs, so the event wait waits without events.
 */
#include "keystore.h"

#include <dlfcn.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

#define SAR_OK 0x00000000
#define SAR_INVALIDPARAMERR 0x0A000006
#define SAR_BUFFER_TOO_SMALL 0x0A000020
#define SAR_FAIL 0x0A000001

/* Device names of the keys (bPresent: those plugged in, here all), name\0name\0\0 into szNameList
 * (capacity *pulSize); a null list asks for the size. */
EXPORT uint32_t SKF_EnumDev(int bPresent, char *szNameList, uint32_t *pulSize)
{
    struct ks_key keys[KS_MAX_KEYS];
    int n = ks_list(keys, KS_MAX_KEYS), i;
    uint32_t need = 1, at = 0;
    (void)bPresent;
    if (pulSize == NULL) return SAR_INVALIDPARAMERR;
    for (i = 0; i < n; i++) need += (uint32_t)strlen(keys[i].device) + 1;
    if (n == 0) need = 2;
    if (szNameList == NULL) {
        *pulSize = need;
        return SAR_OK;
    }
    if (*pulSize < need) {
        *pulSize = need;
        return SAR_BUFFER_TOO_SMALL;
    }
    for (i = 0; i < n; i++) {
        size_t len = strlen(keys[i].device) + 1;
        memcpy(szNameList + at, keys[i].device, len);
        at += (uint32_t)len;
    }
    memset(szNameList + at, 0, need - at);
    *pulSize = need;
    return SAR_OK;
}

/* Waits for a key to be plugged in (event 1) or pulled out (event 2): none comes. The wait ends only when the
 * hosting Mono runtime shuts down (it interrupts its threads with signals and waits for them to leave native
 * code), so that a program can exit while a thread waits here. */
EXPORT uint32_t SKF_WaitForDevEvent(char *szDevName, uint32_t *pulDevNameLen, uint32_t *pulEvent)
{
    int (*shutting_down)(void) = (int (*)(void))dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
    (void)szDevName;
    (void)pulDevNameLen;
    (void)pulEvent;
    for (;;) {
        pause();
        if (shutting_down != NULL && shutting_down()) return SAR_FAIL;
    }
}
