/*
 * Stand-in for the vendor's Sadp.dll, which activates devices: a device is activated by its full
 * serial number and a new password. The devices are the lines of the device file (device_file.h):
 * activation succeeds for a serial that a line holds (sys_serialno) and that is not activated yet
 * (the line has no password), and records the password there. Error codes: 1 not started,
 * 2 empty serial or password, 3 no device has that serial, 4 already activated, 5 the device file
 * can't be written.
 */
#include <stdint.h>
#include "device_file.h"

typedef int (*device_found_callback)(void *device_info, void *user_data);

static int started;
static uint32_t last_error;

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

static int fail(uint32_t code)
{
    last_error = code;
    return 0;
}

int SADP_ActivateDevice(const char *serial, const char *password)
{
    char current[MAX_LINE];
    int index;

    if (!started)
        return fail(1);
    if (!serial || !*serial || !password || !*password)
        return fail(2);
    load_devices();
    index = find_device("sys_serialno", serial);
    if (index < 0)
        return fail(3);
    get_value(index, "password", current, sizeof current);
    if (current[0])
        return fail(4);
    set_value(index, "password", password);
    if (!save_devices())
        return fail(5);
    last_error = 0;
    return 1;
}
