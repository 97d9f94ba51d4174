/*
 * Stand-in for the devices on the network, as the native stand-ins (IPAdminTool.dll, HCNetSDK.dll,
 * Sadp.dll) see them: one shared state, the plain text file named by the environment variable
 * IPADMINTOOL_DEVICES. One device a line, "key=value" pairs separated by ';': the keys the finder
 * reads (prod_sname, eth_ip, eth_mac, eth_subnet, eth_gateway, eth_dns, sys_serialno, web_port,
 * bootmode, firmware, safe_ver, ...) and the device's account, user and password. A line with no
 * password is a device that is not activated yet. A stand-in reads the file at each call and
 * writes back what it changes, so the next search or login sees it.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_DEVICES 64
#define MAX_LINE 2048

static char devices[MAX_DEVICES][MAX_LINE];
static int device_count;

static void load_devices(void)
{
    const char *path = getenv("IPADMINTOOL_DEVICES");
    FILE *file;
    char line[MAX_LINE];

    device_count = 0;
    if (!path || !(file = fopen(path, "r")))
        return;
    while (device_count < MAX_DEVICES && fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '\0')
            continue;
        strcpy(devices[device_count], line);
        device_count++;
    }
    fclose(file);
}

static int save_devices(void)
{
    const char *path = getenv("IPADMINTOOL_DEVICES");
    FILE *file;

    if (!path || !(file = fopen(path, "w")))
        return 0;
    for (int i = 0; i < device_count; i++)
        fprintf(file, "%s\n", devices[i]);
    fclose(file);
    return 1;
}

/* Finds "name=" at the start of a ';'-separated field; returns the value's length or -1. */
static int find_value(const char *info, const char *name, const char **value)
{
    size_t name_len = strlen(name);
    const char *field = info;

    while (field && *field) {
        if (strncmp(field, name, name_len) == 0 && field[name_len] == '=') {
            *value = field + name_len + 1;
            return (int)strcspn(*value, ";");
        }
        field = strchr(field, ';');
        if (field)
            field++;
    }
    return -1;
}

static void copy_out(char *dest, const char *src, size_t len, int max)
{
    if (max <= 0)
        return;
    if (len > (size_t)(max - 1))
        len = (size_t)(max - 1);
    memcpy(dest, src, len);
    dest[len] = '\0';
}

/* Copies a device's value into out (empty when the key is missing). */
static void get_value(int index, const char *name, char *out, int out_max)
{
    const char *value;
    int len = find_value(devices[index], name, &value);

    copy_out(out, len < 0 ? "" : value, len < 0 ? 0 : (size_t)len, out_max);
}

/* Replaces a device's value, or adds the key at the end of its line. */
static void set_value(int index, const char *name, const char *value)
{
    char line[MAX_LINE];
    const char *old;
    int len = find_value(devices[index], name, &old);

    if (len < 0) {
        snprintf(line, sizeof line, "%s%s%s=%s", devices[index], devices[index][0] ? ";" : "", name, value);
    } else {
        int head = (int)(old - devices[index]);
        snprintf(line, sizeof line, "%.*s%s%s", head, devices[index], value, old + len);
    }
    strcpy(devices[index], line);
}

/* The first device whose key holds exactly value, or -1. */
static int find_device(const char *name, const char *value)
{
    char found[MAX_LINE];

    for (int i = 0; i < device_count; i++) {
        get_value(i, name, found, sizeof found);
        if (strcmp(found, value) == 0)
            return i;
    }
    return -1;
}
