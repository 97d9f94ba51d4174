/*
 * Stand-in for the vendor's Sadp.dll, which activates devices: a device is activated by its full
 * serial number and a new password. Activation succeeds for a non-empty serial and a password of
 * at least 8 characters holding both a letter and a digit; an activated serial stays activated
 * for the process. Error codes: 1 not started, 2 empty serial, 3 weak password, 4 already
 * activated.
 */
#include <ctype.h>
#include <stdint.h>
#include <string.h>

#define MAX_ACTIVATED 64

typedef int (*device_found_callback)(void *device_info, void *user_data);

static int started;
static uint32_t last_error;
static char activated[MAX_ACTIVATED][64];
static int activated_count;

int SADP_Start_V30(device_found_callback callback, int install_npf, void *user_data)
{
    (void)callback;
    (void)install_npf;
    (void)user_data;
    started = 1;
    return 1;
}

uint32_t SADP_GetLastError(void)
{
    return last_error;
}

static int strong_enough(const char *password)
{
    int letters = 0, digits = 0;

    for (const char *c = password; *c; c++) {
        letters |= isalpha((unsigned char)*c) != 0;
        digits |= isdigit((unsigned char)*c) != 0;
    }
    return strlen(password) >= 8 && letters && digits;
}

int SADP_ActivateDevice(const char *serial, const char *password)
{
    if (!started) {
        last_error = 1;
        return 0;
    }
    if (!serial || !*serial) {
        last_error = 2;
        return 0;
    }
    if (!password || !strong_enough(password)) {
        last_error = 3;
        return 0;
    }
    for (int i = 0; i < activated_count; i++) {
        if (strcmp(activated[i], serial) == 0) {
            last_error = 4;
            return 0;
        }
    }
    if (activated_count < MAX_ACTIVATED) {
        strncpy(activated[activated_count], serial, sizeof activated[0] - 1);
        activated_count++;
    }
    last_error = 0;
    return 1;
}
