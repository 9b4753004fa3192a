/*
 * Stand-in for the phone's native libraries, which this machine lacks: coredll, aygshell,
 * ossvcs and the imaging COM library behind ole32's CoCreateInstance. It is built into
 * libcoredll.so, libaygshell.so, libossvcs.so and libole32.so beside the exe.
 * The device's state comes from the DEVICE_* variables (see README); each call that changes
 * the device writes one line to the file named by DEVICE_LOG, else to stderr.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define E_NOTIMPL 0x80004001
#define E_NOINTERFACE 0x80004002
#define E_FAIL 0x80004005
#define E_INVALIDARG 0x80070057
#define FILE_NOT_FOUND 0x80070002
#define CLASS_NOT_REGISTERED 0x80040154

static void device_log(const char *format, ...)
{
	const char *path = getenv("DEVICE_LOG");
	FILE *log = path ? fopen(path, "a") : NULL;
	FILE *out = log ? log : stderr;
	va_list args;

	va_start(args, format);
	vfprintf(out, format, args);
	va_end(args);
	fputc('\n', out);
	if (log)
		fclose(log);
}

static const char *env(const char *name, const char *fallback)
{
	const char *value = getenv(name);
	return value ? value : fallback;
}

/* coredll */

int AlphaBlend(void *hdcDest, int xDest, int yDest, int cxDest, int cyDest, void *hdcSrc,
	int xSrc, int ySrc, int cxSrc, int cySrc, uint32_t blendFunction)
{
	/* No public libgdiplus call leads from a DC back to its bitmap, so nothing is drawn. */
	return 1;
}

int SetSystemPowerState(const char *state, uint32_t flags, uint32_t options)
{
	if (flags & 0x00800000)
		device_log("power state reset");
	else if (flags & 0x00100000)
		device_log("power state idle");
	else
		device_log("power state 0x%08x", flags);
	return 0;
}

static uint32_t volume = 0xFFFFFFFF;

int waveOutSetVolume(void *device, uint32_t value)
{
	volume = value;
	device_log("volume 0x%08x", value);
	return 0;
}

int waveOutGetVolume(void *device, uint32_t *value)
{
	*value = volume;
	return 0;
}

typedef struct {
	uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
	uint32_t BatteryLifeTime, BatteryFullLifeTime;
	uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
	uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime, BatteryVoltage, BatteryCurrent,
		BatteryAverageCurrent, BatteryAverageInterval, BatterymAHourConsumed,
		BatteryTemperature, BackupBatteryVoltage;
	uint8_t BatteryChemistry;
} SYSTEM_POWER_STATUS_EX2;

uint32_t GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 *status, uint32_t length, int update)
{
	const char *state = env("DEVICE_BATTERY_STATE", "Normal");
	int charging = !strcasecmp(state, "Charging");

	if (length < sizeof *status)
		return 0;
	memset(status, 0, sizeof *status);
	status->BatteryLifePercent = (uint8_t)atoi(env("DEVICE_BATTERY", "80"));
	status->ACLineStatus = charging;
	status->BatteryFlag = charging ? 0x08 : !strcasecmp(state, "Critical") ? 0x04 : 0;
	status->BatteryChemistry = 0xFF;
	return sizeof *status;
}

typedef struct {
	int32_t LedNum, OffOnBlink, TotalCycleTime, OnTime, OffTime, MetaCycleOn, MetaCycleOff;
} NLED_SETTINGS_INFO;

int NLedSetDevice(uint32_t deviceId, NLED_SETTINGS_INFO *info)
{
	device_log("led %d %s", info->LedNum, info->OffOnBlink ? "on" : "off");
	return 1;
}

/* aygshell: the struct's strings are ANSI here, as Mono marshals CharSet.Auto. */

typedef struct {
	char szPathName[260];
	char szDisplayName[260];
	int32_t sstType;
} SNDFILEINFO;

int SndGetSound(int soundEvent, SNDFILEINFO *info)
{
	static const char *types[] = { "On", "File", "Vibrate", "None" };
	const char *sound = env("DEVICE_SOUND", "On");
	int i;

	memset(info, 0, sizeof *info);
	for (i = 0; i < 4; i++)
		if (!strcasecmp(sound, types[i]))
			info->sstType = i;
	return 0;
}

/* ossvcs: the radios, by type: 1 Wi-Fi, 2 phone, 3 Bluetooth. */

typedef struct RDD {
	uint16_t *pszDeviceName;
	uint16_t *pszDisplayName;
	uint32_t dwState;
	uint32_t dwDesired;
	int32_t DeviceType;
	struct RDD *pNext;
} RDD;

static const char *radio_names[] = { NULL, "wifi", "phone", "bluetooth" };
static int radio_states[4] = { 0, -1, -1, -1 };

static int radio_state(int type)
{
	if (radio_states[type] < 0)
		radio_states[type] = strstr(env("DEVICE_RADIOS", "phone"), radio_names[type]) != NULL;
	return radio_states[type];
}

static uint16_t *utf16(const char *text)
{
	size_t i, length = strlen(text);
	uint16_t *result = calloc(length + 1, sizeof *result);

	for (i = 0; i < length; i++)
		result[i] = (uint16_t)text[i];
	return result;
}

uint32_t GetWirelessDevice(RDD **list, int flags) __asm__("\"#276\"");
uint32_t ChangeRadioState(RDD *device, uint32_t state, int saveAction) __asm__("\"#273\"");
uint32_t FreeDeviceList(RDD *list) __asm__("\"#280\"");

uint32_t GetWirelessDevice(RDD **list, int flags)
{
	int type;

	*list = NULL;
	for (type = 3; type >= 1; type--) {
		RDD *device = calloc(1, sizeof *device);
		device->pszDeviceName = utf16(radio_names[type]);
		device->pszDisplayName = utf16(radio_names[type]);
		device->dwState = device->dwDesired = radio_state(type);
		device->DeviceType = type;
		device->pNext = *list;
		*list = device;
	}
	return 0;
}

uint32_t ChangeRadioState(RDD *device, uint32_t state, int saveAction)
{
	int type = device->DeviceType;

	if (type < 1 || type > 3)
		return E_INVALIDARG;
	radio_states[type] = state != 0;
	device_log("radio %s %s", radio_names[type], state ? "on" : "off");
	return 0;
}

uint32_t FreeDeviceList(RDD *list)
{
	while (list) {
		RDD *next = list->pNext;
		free(list->pszDeviceName);
		free(list->pszDisplayName);
		free(list);
		list = next;
	}
	return 0;
}

/* ole32 and the imaging library: the factory and its images, drawn through libgdiplus. */

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

int GdipLoadImageFromFile(const uint16_t *file, void **image);
int GdipDisposeImage(void *image);
int GdipGetImageWidth(void *image, uint32_t *width);
int GdipGetImageHeight(void *image, uint32_t *height);
int GdipGetImageHorizontalResolution(void *image, float *resolution);
int GdipGetImageVerticalResolution(void *image, float *resolution);
int GdipGetImagePixelFormat(void *image, int32_t *format);
int GdipGetImageRawFormat(void *image, GUID *format);
int GdipGetImageFlags(void *image, uint32_t *flags);
int GdipCreateFromHDC(void *hdc, void **graphics);
int GdipDrawImageRectI(void *graphics, void *image, int x, int y, int width, int height);
int GdipDeleteGraphics(void *graphics);

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IImagingFactory = { 0x327ABDA7, 0x072B, 0x11D3, { 0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E } };
static const GUID CLSID_ImagingFactory = { 0x327ABDA8, 0x072B, 0x11D3, { 0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E } };
static const GUID IID_IImage = { 0x327ABDA9, 0x072B, 0x11D3, { 0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E } };

typedef struct {
	void **vtable;
	const GUID *iid;
	uint32_t references;
	void *image;
} Object;

typedef struct {
	GUID RawDataFormat;
	int32_t PixelFormat;
	uint32_t Width, Height, TileWidth, TileHeight;
	double Xdpi, Ydpi;
	uint32_t Flags;
} ImageInfo;

static uint32_t QueryInterface(Object *self, const GUID *iid, void **result)
{
	if (memcmp(iid, &IID_IUnknown, sizeof *iid) && memcmp(iid, self->iid, sizeof *iid)) {
		*result = NULL;
		return E_NOINTERFACE;
	}
	self->references++;
	*result = self;
	return 0;
}

static uint32_t AddRef(Object *self)
{
	return ++self->references;
}

static uint32_t Release(Object *self)
{
	if (--self->references)
		return self->references;
	if (self->image)
		GdipDisposeImage(self->image);
	free(self);
	return 0;
}

static uint32_t NotImplemented(void)
{
	return E_NOTIMPL;
}

static uint32_t GetImageInfo(Object *self, ImageInfo *info)
{
	float x, y;

	memset(info, 0, sizeof *info);
	GdipGetImageRawFormat(self->image, &info->RawDataFormat);
	GdipGetImagePixelFormat(self->image, &info->PixelFormat);
	GdipGetImageWidth(self->image, &info->Width);
	GdipGetImageHeight(self->image, &info->Height);
	GdipGetImageHorizontalResolution(self->image, &x);
	GdipGetImageVerticalResolution(self->image, &y);
	GdipGetImageFlags(self->image, &info->Flags);
	info->TileWidth = info->Width;
	info->TileHeight = info->Height;
	info->Xdpi = x;
	info->Ydpi = y;
	return 0;
}

/* The physical size is in hundredths of a millimetre. */
static uint32_t GetPhysicalDimension(Object *self, int32_t size[2])
{
	ImageInfo info;

	GetImageInfo(self, &info);
	size[0] = (int32_t)(info.Width * 2540 / info.Xdpi);
	size[1] = (int32_t)(info.Height * 2540 / info.Ydpi);
	return 0;
}

/* Under Mono the hdc of Graphics.GetHdc is libgdiplus' own graphics. */
static uint32_t Draw(Object *self, void *hdc, const int32_t rect[4], const int32_t *source)
{
	void *graphics;

	if (GdipCreateFromHDC(hdc, &graphics))
		return E_FAIL;
	GdipDrawImageRectI(graphics, self->image, rect[0], rect[1], rect[2] - rect[0], rect[3] - rect[1]);
	GdipDeleteGraphics(graphics);
	return 0;
}

static void *image_vtable[] = { QueryInterface, AddRef, Release, GetPhysicalDimension,
	GetImageInfo, NotImplemented, Draw, NotImplemented, NotImplemented };

static Object *create_object(void **vtable, const GUID *iid, void *image)
{
	Object *self = calloc(1, sizeof *self);

	self->vtable = vtable;
	self->iid = iid;
	self->references = 1;
	self->image = image;
	return self;
}

static uint32_t CreateImageFromFile(Object *self, const uint16_t *file, Object **image)
{
	void *loaded;

	*image = NULL;
	if (GdipLoadImageFromFile(file, &loaded))
		return FILE_NOT_FOUND;
	*image = create_object(image_vtable, &IID_IImage, loaded);
	return 0;
}

static void *factory_vtable[] = { QueryInterface, AddRef, Release, NotImplemented,
	CreateImageFromFile };

uint32_t CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid,
	void **result)
{
	Object *factory;
	uint32_t status;

	if (memcmp(clsid, &CLSID_ImagingFactory, sizeof *clsid)) {
		*result = NULL;
		return CLASS_NOT_REGISTERED;
	}
	factory = create_object(factory_vtable, &IID_IImagingFactory, NULL);
	status = QueryInterface(factory, iid, result);
	Release(factory);
	return status;
}
