/*
 * Stand-in for the vendor's IPAdminTool.dll, which finds cameras and decoders on the network.
 * The devices it reports are the lines of the device file (device_file.h); a device's
 * information string is its line. GetChangedDevice hands out each device not yet handed out
 * since the last ResetRefreshRemainCount, which reads the file again. No window message can be
 * posted here.
 */
#include "device_file.h"

static int handed_out[MAX_DEVICES];

static void load_search(void)
{
    load_devices();
    memset(handed_out, 0, sizeof handed_out);
}

int IPC2_SetApiMode(int api_mode) { (void)api_mode; return 1; }

int IPC2_InitAdminTool(int mdns_port) { (void)mdns_port; load_search(); return 1; }

int IPC2_SetMessage(void *hwnd, int msg) { (void)hwnd; (void)msg; return 1; }

int IPC2_SetRefreshLoopCount(int count) { (void)count; return 1; }

int IPC2_SetRefreshInterval(int interval_sec) { (void)interval_sec; return 1; }

int IPC2_ResetRefreshRemainCount(void)
{
    load_search();
    return 1;
}

int IPC2_GetChangedDevice(char *device_id)
{
    for (int i = 0; i < device_count; i++) {
        if (!handed_out[i]) {
            handed_out[i] = 1;
            sprintf(device_id, "%d", i);
            return 1;
        }
    }
    device_id[0] = '\0';
    return 0;
}

int IPC2_GetInformation(const char *device_id, char *info, int info_max)
{
    int index = atoi(device_id);

    if (index < 0 || index >= device_count) {
        copy_out(info, "", 0, info_max);
        return 0;
    }
    copy_out(info, devices[index], strlen(devices[index]), info_max);
    return 1;
}

int IPC2_get_info_str(const char *info, const char *name, char *val, int val_max)
{
    const char *value;
    int len = find_value(info, name, &value);

    if (len < 0) {
        copy_out(val, "", 0, val_max);
        return 0;
    }
    copy_out(val, value, (size_t)len, val_max);
    return len > 0 ? len : 0;
}

int IPC2_get_info_str_enc(const char *info, const char *name, char *val, int val_max)
{
    return IPC2_get_info_str(info, name, val, val_max);
}

int IPC2_get_info_int(const char *info, const char *name, int *val)
{
    const char *value;

    if (find_value(info, name, &value) <= 0)
        return 0;
    *val = atoi(value);
    return 1;
}
