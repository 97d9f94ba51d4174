/*
 * Stand-in for the vendor's HCNetSDK.dll and the SDK devices behind it. A login goes to the line
 * of the device file (device_file.h) whose eth_ip and web_port are asked, with that line's user
 * and password; the network settings read and written are that line's (eth_ip, eth_subnet,
 * eth_gateway, eth_dns), so the next search reports what was set. The decoder's outputs, channels
 * and name (a DS-6401HDI-T) are kept for the process: what a Set stores is what a later Get
 * returns. Init and Cleanup are counted: logins end when the count is back at zero. The structs
 * match stubs/HCNetSDK/CHCNetSDK.cs field for field. Error codes: 1 wrong user or password,
 * 3 not initialised, 7 no device at that address, 17 bad parameter, 47 not logged in,
 * 250 device not activated.
 */
#include <stdint.h>
#include "device_file.h"

#define MAX_DISP_CHAN 8
#define MAX_DISP_MODE 32
#define MAX_JOIN_DEC_CHAN 36
#define STREAM_MODE_UNION_SIZE 300
#define DEC_CHANNELS 16
#define OUTPUTS 4
#define MAX_LOGINS 16

#define ERR_PASSWORD 1
#define ERR_NOT_INIT 3
#define ERR_CONNECT 7
#define ERR_PARAMETER 17
#define ERR_NOT_LOGGED_IN 47
#define ERR_NOT_ACTIVATED 250

#define ABILITY_MATRIX_DECODER_V41 608
#define GET_NET_CFG 1000
#define SET_NET_CFG 1001
#define GET_DEVICE_CFG 1100
#define SET_DEVICE_CFG 1101

enum { STREAM_IP = 1, STREAM_URL = 2 };
/* DecoderLib.DisplayChannelType */
enum { TYPE_BNC = 0, TYPE_VGA = 1, TYPE_HDMI = 2, TYPE_DVI = 3 };

typedef struct {
    uint8_t sSerialNumber[48];
    uint8_t byChanNum, byStartChan, byDecChanNum, byRes;
} NET_DVR_DEVICEINFO_V30;

typedef struct {
    uint8_t byChanNums, byStartChan, byRes[2];
    uint32_t dwSupportResolution[32];
} NET_DVR_DISPINFO;

typedef struct {
    uint8_t byDispMode[MAX_DISP_MODE];
} NET_DVR_DISPMODE;

typedef struct {
    uint32_t dwSize;
    uint8_t byDecChanNums, byRes[3];
    NET_DVR_DISPINFO struVgaInfo, struBncInfo, struHdmiInfo, struDviInfo;
    NET_DVR_DISPMODE struDispMode[4];
} NET_DVR_MATRIX_ABILITY_V41;

typedef struct {
    uint32_t dwSize, dwResolution, dwWindowMode;
    uint8_t byVideoFormat;
    uint8_t byJoinDecChan[MAX_JOIN_DEC_CHAN];
    uint8_t byRes[3];
} NET_DVR_MATRIX_VOUTCFG;

typedef struct {
    uint8_t byDispStatus, byBVGA, byRes[2];
} NET_DVR_DISP_CHAN_STATUS;

typedef struct {
    uint32_t dwSize;
    NET_DVR_DISP_CHAN_STATUS struDispChanStatus[MAX_DISP_CHAN];
} NET_DVR_DECODER_WORK_STATUS;

typedef struct {
    uint32_t dwSize;
    uint8_t byStreamMode, byRes[3];
    uint8_t uDecStreamMode[STREAM_MODE_UNION_SIZE];
} NET_DVR_DEC_CHAN_CFG; /* NET_DVR_MATRIX_DEC_CHAN_INFO_V41 and NET_DVR_PU_STREAM_CFG_V41 */

typedef struct {
    uint8_t byValid, byRes[63];
} NET_DVR_STREAM_MEDIA_SERVER_CFG;

typedef struct {
    uint8_t byChanType;
    char byStreamId[64];
    uint8_t byRes1[3];
    uint32_t dwChannel;
    char byAddress[64];
    uint16_t wDVRPort;
    uint8_t byTransProtocol, byTransMode, byFactoryType, byRes2[3];
    char sUserName[32];
    char sPassword[16];
} NET_DVR_DEV_CHAN_INFO_EX;

typedef struct {
    NET_DVR_STREAM_MEDIA_SERVER_CFG struStreamMediaSvrCfg;
    NET_DVR_DEV_CHAN_INFO_EX struDevChanInfo;
} NET_DVR_DEC_STREAM_DEV_EX;

typedef struct {
    uint8_t byEnable;
    char strURL[240];
    uint8_t byTransPortocol;
    uint16_t wIPID;
    uint8_t byChannel, byRes[7];
} NET_DVR_PU_STREAM_URL;

typedef struct {
    uint32_t dwSize;
    uint8_t sDVRName[32];
    uint32_t dwDVRID;
} NET_DVR_DEVICECFG_V40;

typedef struct {
    char sIpV4[16];
    uint8_t byIPv6[16];
} NET_DVR_IPADDR;

typedef struct {
    NET_DVR_IPADDR struDVRIP, struDVRIPMask;
    uint16_t wDVRPort;
    uint8_t byMACAddr[6];
} NET_DVR_ETHERNET_V30;

typedef struct {
    uint32_t dwSize;
    NET_DVR_ETHERNET_V30 struEtherNet[2];
    NET_DVR_IPADDR struDnsServer1IpAddr, struGatewayIpAddr;
    uint8_t byUseDhcp, byRes[3];
} NET_DVR_NETCFG_V30;

typedef struct {
    uint16_t wPicSize, wPicQuality;
} NET_DVR_JPEGPARA;

typedef struct {
    uint8_t type;
    uint8_t start_channel;
    NET_DVR_MATRIX_VOUTCFG cfg;
} output_t;

static int init_count;
static int state_ready;
static uint32_t last_error;
static int logins[MAX_LOGINS];
/* the eth_ip of each login's device line */
static char login_address[MAX_LOGINS][16];
static output_t outputs[OUTPUTS];
static NET_DVR_DEC_CHAN_CFG channels[DEC_CHANNELS];
static NET_DVR_DEVICECFG_V40 device_cfg;

static void set_ip_channel(int index, const char *address, uint16_t port, uint32_t camera_channel,
                           const char *user, const char *password)
{
    NET_DVR_DEC_STREAM_DEV_EX dev;

    memset(&dev, 0, sizeof dev);
    dev.struDevChanInfo.dwChannel = camera_channel;
    snprintf(dev.struDevChanInfo.byAddress, sizeof dev.struDevChanInfo.byAddress, "%s", address);
    dev.struDevChanInfo.wDVRPort = port;
    snprintf(dev.struDevChanInfo.sUserName, sizeof dev.struDevChanInfo.sUserName, "%s", user);
    snprintf(dev.struDevChanInfo.sPassword, sizeof dev.struDevChanInfo.sPassword, "%s", password);
    channels[index].dwSize = sizeof channels[index];
    channels[index].byStreamMode = STREAM_IP;
    memset(channels[index].uDecStreamMode, 0, STREAM_MODE_UNION_SIZE);
    memcpy(channels[index].uDecStreamMode, &dev, sizeof dev);
}

static void init_state(void)
{
    static const uint8_t types[OUTPUTS] = { TYPE_VGA, TYPE_BNC, TYPE_HDMI, TYPE_DVI };
    NET_DVR_PU_STREAM_URL url;

    if (state_ready)
        return;
    state_ready = 1;
    for (int i = 0; i < OUTPUTS; i++) {
        outputs[i].type = types[i];
        outputs[i].start_channel = (uint8_t)(i + 1);
        outputs[i].cfg.dwSize = sizeof outputs[i].cfg;
        outputs[i].cfg.dwWindowMode = 4;
        for (int j = 0; j < MAX_JOIN_DEC_CHAN; j++)
            outputs[i].cfg.byJoinDecChan[j] = (uint8_t)(j + 1);
    }
    /* HDMI is the active output: the only one with a resolution */
    outputs[2].cfg.dwResolution = 11; /* 1080P_60HZ */

    for (int i = 0; i < DEC_CHANNELS; i++)
        set_ip_channel(i, "", 0, 0, "", "");
    set_ip_channel(0, "127.0.0.41", 8000, 1, "admin", "cam12345");
    memset(&url, 0, sizeof url);
    url.byEnable = 1;
    snprintf(url.strURL, sizeof url.strURL, "%s", "rtsp://127.0.0.42:554/stream1");
    channels[1].byStreamMode = STREAM_URL;
    memset(channels[1].uDecStreamMode, 0, STREAM_MODE_UNION_SIZE);
    memcpy(channels[1].uDecStreamMode, &url, sizeof url);

    device_cfg.dwSize = sizeof device_cfg;
    memcpy(device_cfg.sDVRName, "DS-6401HDI-T", strlen("DS-6401HDI-T"));
}

static int fail(uint32_t code)
{
    last_error = code;
    return 0;
}

static int logged_in(int user_id)
{
    return init_count > 0 && user_id >= 0 && user_id < MAX_LOGINS && logins[user_id];
}

static output_t *find_output(uint32_t display_channel)
{
    for (int i = 0; i < OUTPUTS; i++)
        if (outputs[i].start_channel == display_channel)
            return &outputs[i];
    return NULL;
}

int NET_DVR_Init(void)
{
    init_state();
    init_count++;
    last_error = 0;
    return 1;
}

int NET_DVR_Cleanup(void)
{
    if (init_count == 0)
        return fail(ERR_NOT_INIT);
    if (--init_count == 0)
        memset(logins, 0, sizeof logins);
    return 1;
}

uint32_t NET_DVR_GetLastError(void)
{
    return last_error;
}

int NET_DVR_Login_V30(const char *ip, int port, const char *user, const char *password,
                      NET_DVR_DEVICEINFO_V30 *info)
{
    char value[MAX_LINE];
    int device;

    if (init_count == 0) {
        last_error = ERR_NOT_INIT;
        return -1;
    }
    load_devices();
    device = ip && strlen(ip) < sizeof login_address[0] ? find_device("eth_ip", ip) : -1;
    if (device >= 0) {
        get_value(device, "web_port", value, sizeof value);
        if (value[0] && atoi(value) != port)
            device = -1;
    }
    if (device < 0) {
        last_error = ERR_CONNECT;
        return -1;
    }
    get_value(device, "password", value, sizeof value);
    if (!value[0]) {
        last_error = ERR_NOT_ACTIVATED;
        return -1;
    }
    if (!password || strcmp(password, value) != 0) {
        last_error = ERR_PASSWORD;
        return -1;
    }
    get_value(device, "user", value, sizeof value);
    if (!user || strcmp(user, value) != 0) {
        last_error = ERR_PASSWORD;
        return -1;
    }
    for (int i = 0; i < MAX_LOGINS; i++) {
        if (!logins[i]) {
            logins[i] = 1;
            strcpy(login_address[i], ip);
            if (info) {
                memset(info, 0, sizeof *info);
                get_value(device, "sys_serialno", (char *)info->sSerialNumber, sizeof info->sSerialNumber);
                info->byDecChanNum = DEC_CHANNELS;
            }
            last_error = 0;
            return i;
        }
    }
    last_error = ERR_PARAMETER;
    return -1;
}

int NET_DVR_Logout(int user_id)
{
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    logins[user_id] = 0;
    return 1;
}

int NET_DVR_GetDeviceAbility(int user_id, uint32_t ability_type, void *in_buf, uint32_t in_length,
                             void *out_buf, uint32_t out_length)
{
    NET_DVR_MATRIX_ABILITY_V41 ability;
    NET_DVR_DISPINFO *infos[OUTPUTS];

    (void)in_buf;
    (void)in_length;
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (ability_type != ABILITY_MATRIX_DECODER_V41 || !out_buf || out_length < sizeof ability)
        return fail(ERR_PARAMETER);
    memset(&ability, 0, sizeof ability);
    ability.dwSize = sizeof ability;
    ability.byDecChanNums = DEC_CHANNELS;
    infos[0] = &ability.struVgaInfo;
    infos[1] = &ability.struBncInfo;
    infos[2] = &ability.struHdmiInfo;
    infos[3] = &ability.struDviInfo;
    for (int i = 0; i < OUTPUTS; i++) {
        infos[i]->byChanNums = 1;
        infos[i]->byStartChan = outputs[i].start_channel;
        if (outputs[i].type == TYPE_BNC) {
            infos[i]->dwSupportResolution[0] = 1;  /* SVGA_60HZ */
        } else {
            infos[i]->dwSupportResolution[0] = 3;  /* XGA_60HZ */
            infos[i]->dwSupportResolution[1] = 7;  /* 720P_60HZ */
            infos[i]->dwSupportResolution[2] = 11; /* 1080P_60HZ */
            infos[i]->dwSupportResolution[3] = 12; /* 1080P_50HZ */
        }
    }
    /* layouts 1, 4, 9 and 16 windows, and 1x2 (index 7) on every output */
    for (int i = 0; i < 4; i++) {
        ability.struDispMode[0 + i].byDispMode[1] = 1;
        ability.struDispMode[0 + i].byDispMode[4] = 1;
        ability.struDispMode[0 + i].byDispMode[7] = 1;
        ability.struDispMode[0 + i].byDispMode[9] = 1;
        ability.struDispMode[0 + i].byDispMode[16] = 1;
    }
    memcpy(out_buf, &ability, sizeof ability);
    return 1;
}

int NET_DVR_MatrixGetDeviceStatus(int user_id, NET_DVR_DECODER_WORK_STATUS *status)
{
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    memset(status, 0, sizeof *status);
    status->dwSize = sizeof *status;
    for (int i = 0; i < OUTPUTS; i++) {
        status->struDispChanStatus[i].byBVGA = outputs[i].type;
        status->struDispChanStatus[i].byDispStatus = outputs[i].cfg.dwResolution != 0;
    }
    return 1;
}

int NET_DVR_MatrixGetDisplayCfg_V41(int user_id, uint32_t display_channel, NET_DVR_MATRIX_VOUTCFG *cfg)
{
    output_t *output = find_output(display_channel);

    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (!output || !cfg)
        return fail(ERR_PARAMETER);
    *cfg = output->cfg;
    return 1;
}

int NET_DVR_MatrixSetDisplayCfg_V41(int user_id, uint32_t display_channel, const NET_DVR_MATRIX_VOUTCFG *cfg)
{
    output_t *output = find_output(display_channel);

    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (!output || !cfg)
        return fail(ERR_PARAMETER);
    output->cfg = *cfg;
    output->cfg.dwSize = sizeof output->cfg;
    return 1;
}

int NET_DVR_MatrixGetDecChanInfo_V41(int user_id, uint32_t channel, NET_DVR_DEC_CHAN_CFG *info)
{
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (channel < 1 || channel > DEC_CHANNELS || !info)
        return fail(ERR_PARAMETER);
    *info = channels[channel - 1];
    return 1;
}

int NET_DVR_MatrixStartDynamic_V41(int user_id, uint32_t channel, const NET_DVR_DEC_CHAN_CFG *cfg)
{
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (channel < 1 || channel > DEC_CHANNELS || !cfg
        || (cfg->byStreamMode != STREAM_IP && cfg->byStreamMode != STREAM_URL))
        return fail(ERR_PARAMETER);
    channels[channel - 1] = *cfg;
    channels[channel - 1].dwSize = sizeof channels[channel - 1];
    return 1;
}

int NET_DVR_MatrixStopDynamic(int user_id, uint32_t channel)
{
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (channel < 1 || channel > DEC_CHANNELS)
        return fail(ERR_PARAMETER);
    set_ip_channel((int)channel - 1, "", 0, 0, "", "");
    return 1;
}

/* The line of a login's device, or -1 when it is no longer in the device file. */
static int login_device(int user_id)
{
    load_devices();
    return find_device("eth_ip", login_address[user_id]);
}

int NET_DVR_GetDVRConfig(int user_id, uint32_t command, int channel, void *out_buf,
                         uint32_t out_size, uint32_t *returned)
{
    NET_DVR_NETCFG_V30 net_cfg;
    char port[16];
    int device;

    (void)channel;
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (command == GET_NET_CFG && out_buf && out_size >= sizeof net_cfg) {
        if ((device = login_device(user_id)) < 0)
            return fail(ERR_CONNECT);
        memset(&net_cfg, 0, sizeof net_cfg);
        net_cfg.dwSize = sizeof net_cfg;
        get_value(device, "eth_ip", net_cfg.struEtherNet[0].struDVRIP.sIpV4, 16);
        get_value(device, "eth_subnet", net_cfg.struEtherNet[0].struDVRIPMask.sIpV4, 16);
        get_value(device, "eth_gateway", net_cfg.struGatewayIpAddr.sIpV4, 16);
        get_value(device, "eth_dns", net_cfg.struDnsServer1IpAddr.sIpV4, 16);
        get_value(device, "web_port", port, sizeof port);
        net_cfg.struEtherNet[0].wDVRPort = (uint16_t)atoi(port);
        memcpy(out_buf, &net_cfg, sizeof net_cfg);
        if (returned)
            *returned = sizeof net_cfg;
        return 1;
    }
    if (command == GET_DEVICE_CFG && out_buf && out_size >= sizeof device_cfg) {
        memcpy(out_buf, &device_cfg, sizeof device_cfg);
        if (returned)
            *returned = sizeof device_cfg;
        return 1;
    }
    return fail(ERR_PARAMETER);
}

/* An address field is NUL-padded to 16 bytes; "%.16s" keeps an unterminated one in bounds. */
static void set_address(int device, const char *name, const char *field)
{
    char address[17];

    snprintf(address, sizeof address, "%.16s", field);
    set_value(device, name, address);
}

int NET_DVR_SetDVRConfig(int user_id, uint32_t command, int channel, const void *in_buf, uint32_t in_size)
{
    const NET_DVR_NETCFG_V30 *net_cfg = in_buf;
    int device;

    (void)channel;
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (command == SET_NET_CFG && in_buf && in_size >= sizeof *net_cfg) {
        if ((device = login_device(user_id)) < 0)
            return fail(ERR_CONNECT);
        set_address(device, "eth_ip", net_cfg->struEtherNet[0].struDVRIP.sIpV4);
        set_address(device, "eth_subnet", net_cfg->struEtherNet[0].struDVRIPMask.sIpV4);
        set_address(device, "eth_gateway", net_cfg->struGatewayIpAddr.sIpV4);
        set_address(device, "eth_dns", net_cfg->struDnsServer1IpAddr.sIpV4);
        if (!save_devices())
            return fail(ERR_PARAMETER);
        snprintf(login_address[user_id], sizeof login_address[0], "%.15s", net_cfg->struEtherNet[0].struDVRIP.sIpV4);
        return 1;
    }
    if (command == SET_DEVICE_CFG && in_buf && in_size >= sizeof device_cfg) {
        memcpy(&device_cfg, in_buf, sizeof device_cfg);
        return 1;
    }
    return fail(ERR_PARAMETER);
}

/* Writes a small JPEG (a 1x1 grey image) to file_name. */
int NET_DVR_CaptureJPEGPicture(int user_id, int channel, const NET_DVR_JPEGPARA *para, const char *file_name)
{
    static const uint8_t jpeg[] = {
        0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01,
        0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01,
        0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01,
        0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01,
        0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0xFF, 0xC0, 0x00, 0x0B, 0x08,
        0x00, 0x01, 0x00, 0x01, 0x01, 0x01, 0x11, 0x00, 0xFF, 0xC4, 0x00, 0x14, 0x00, 0x01, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0xFF, 0xC4, 0x00, 0x14, 0x10, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xDA, 0x00, 0x08, 0x01,
        0x01, 0x00, 0x00, 0x3F, 0x00, 0x00, 0xFF, 0xD9
    };
    FILE *file;

    (void)para;
    if (!logged_in(user_id))
        return fail(ERR_NOT_LOGGED_IN);
    if (channel < 1 || !file_name || !(file = fopen(file_name, "wb")))
        return fail(ERR_PARAMETER);
    fwrite(jpeg, 1, sizeof jpeg, file);
    fclose(file);
    return 1;
}
