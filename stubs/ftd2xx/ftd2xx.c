/*
 * STAND-IN for the Dormelia GP1 and its FTDI D2XX driver (FTD2XX.dll).
 *
 * Neither the device nor the driver exists on the machines this project is built and tested
 * on. This library takes the driver's place: Mono loads it as libFTD2XX.so for
 * DllImport("FTD2XX.dll") in Dormelia/d2xx.cs (beside the program, or on LD_LIBRARY_PATH).
 * It exports the FT_* entry points d2xx.cs reaches, with the argument shapes d2xx.cs declares,
 * and behind them simulates one plain GP1: a device with real memory that answers the sdcomm
 * protocol and, when started that way, the MSP430 bootloader. It is not a rebuilt firmware,
 * and it records nothing by itself.
 *
 * Settings (environment, read each time the device is listed or opened):
 *   FTD2XX_STANDIN_DIR     folder holding the memory files (default $HOME/.ftd2xx-standin)
 *   FTD2XX_STANDIN_SERIAL  serial number of the device, at most 15 characters (default DG000001)
 * The device's button reads pressed while a file named "button" exists in FTD2XX_STANDIN_DIR.
 * Another folder or serial is another device: opening it unplugs the one before and plugs it
 * in (power-up state).
 *
 * The device: FTDI ID 0x0403B938 (VID 0x0403, PID 0xB938), description "Dormelia GP1".
 * Its memories are plain files in FTD2XX_STANDIN_DIR, created blank when absent, mapped
 * shared so every process sees the same device, and written back after each write. A new FRAM
 * gets what the factory writes there (device info with the serial and the day, caps), a new
 * data flash the factory calibration (offset 2048, the gains of counts_per_g on every range):
 *   fram.bin   8192 bytes     FRAM. SensorDevice's map ends with the caps record at 0x1900 and
 *                             its protect value 0x84 (BP0) guards the upper quarter from 0x1800,
 *                             so 8 KiB. Blank is 0x00.
 *   flash.bin  1081344 bytes  data flash (AT45DB081B): 4096 pages of 264 bytes. Pages 0-255 hold
 *                             the calibration and are write-protected unless unprotected;
 *                             data pages start at 256. Blank is 0xFF (erased).
 *   code.bin   65536 bytes    MSP430 address space 0x0000-0xFFFF; flash from 0x1000 (info
 *                             memory 0x1000-0x10FF, main memory 0x1100-0xFFFF). Blank is 0x00,
 *                             which reads as firmware version 0.0.0.0.
 *
 * Firmware version: 5 bytes at code address 0xFF80 (FW_VERSION_ADDR): major, minor, revision,
 * build (U16 big-endian). Identify reports them; a firmware package puts its version there.
 * Code CRC: SensorDevice.computecrc16 over code 0x4000-0xFFFF; the verify flag tells whether
 * it equals the CRC stored big-endian at 0x1000, where a firmware update writes it.
 *
 * Behaviour worth knowing:
 *   - At power-up, and on the password command's lock request, the device locks when the FRAM
 *     password record is valid and enabled. Locked, it answers ping, identify, announce,
 *     protocol, password and code CRC, and every other command with the "locked" frame (0x05).
 *   - Bytes reach the MCU only at its line settings: 125000 baud, no parity for the
 *     application; 9600 baud (38400 after the baud command), even parity for the bootloader.
 *   - A command with a bad checksum, a wrong parameter length or an unknown function byte gets
 *     no answer (the host times out and resends).
 *   - Changing the accelerometer range and enabling tracking need a valid calibration record
 *     (data flash from page 0). Samples accrue at 100 Hz from power-up or the purge command;
 *     up to 50 are buffered, the rest are counted as missed. Each follows the device's clock:
 *     it lies with 1 g on Z and swings on X, 0.5 g at 0.5 Hz.
 *   - The GP1 recorders (Dormelia.ttr): monitor enable writes a fresh monitor info record and
 *     waits for the software trigger when the ttr config asks for a remote or delayed start,
 *     else records; streaming on and off; erase clears the monitor info record. The status
 *     reports the state and the page counts of the monitor info record. To give a download
 *     something, put into memory what a recording would leave: the counts in the monitor info
 *     record, epoch records packed from flash page 256, event pages after the data recorder's
 *     pages (layouts in ttr.cs).
 *
 * Layout of this file:
 *   1. constants and the device state (struct device d)
 *   2. small helpers: byte order, CRC, clock
 *   3. memory: files, access helpers, records
 *   4. sdcomm framing: the receive parser and the reply builder
 *   5. application: command handlers and the dispatch switch (new commands go there)
 *   6. MSP430 bootloader
 *   7. MCU start, bit-bang pins (bootloader entry and reset), host bytes
 *   8. FT_* entry points
 *
 * To add a command: its function byte in the enum, any state it keeps in struct device (reset
 * in mcu_start), and a case in the switch in command().
 *
 * Build: gcc -shared -fPIC -fvisibility=hidden -O2 -o libFTD2XX.so ftd2xx.c -lpthread -lm
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

/* ---------------------------------------------------------------- 1. constants and state */

#define DEVICE_ID        0x0403B938u
#define DEVICE_DESC      "Dormelia GP1"
#define DEFAULT_SERIAL   "DG000001"
#define DEFAULT_DIRNAME  ".ftd2xx-standin"

#define FRAM_SIZE        8192
#define PAGE_SIZE        264
#define FLASH_PAGES      4096
#define FLASH_SIZE       (PAGE_SIZE * FLASH_PAGES)
#define CODE_SIZE        65536

/* FRAM map and record lengths (SensorDevice.cs); each record is a CRC16 then its data. */
#define FRAM_CONFIG      0x0000   /* 348 bytes */
#define FRAM_TIMESTAMP   0x0400   /* 8 bytes */
#define FRAM_TRACKINFO   0x0500   /* two records of 12 bytes */
#define FRAM_PASSWORD    0x0900   /* 19 bytes: CRC, enabled, 16-byte password */
#define FRAM_DEVINFO     0x1800   /* 67 bytes */
#define FRAM_DEVCAPS     0x1900   /* 4 bytes */
#define CONFIG_LEN       348
#define TRACKINFO_LEN    12

/* Dormelia.ttr's records, in the room SensorDevice's map leaves. */
#define FRAM_GP1_CONFIG  0x0A00   /* 399 bytes: remote start at +2, delayed start U32 at +3 */
#define FRAM_MONITORINFO 0x0C00   /* 16 bytes: epoch, data pages, data records, event pages, event samples */
#define GP1_CONFIG_LEN   399
#define MONITORINFO_LEN  16

/* Data flash: calibration record from page 0, data pages from page 256. */
#define CAL_LEN          4839
#define DATA_FIRST_PAGE  256
#define DATA_PAGES       3840

/* Code memory. */
#define FW_VERSION_ADDR  0xFF80
#define CODE_CRC_ADDR    0x1000
#define APP_START        0x4000
#define INFO_START       0x1000
#define MAIN_START       0x1100
#define VECTORS          0xFFE0

/* UART settings of the two programs the MCU can run. */
#define APP_BAUD         125000
#define PARITY_NONE      0
#define PARITY_EVEN      2

/* sdcomm framing and function bytes (sdcomm.cs, SensorDevice.cs). */
#define START_CMD        0xF1
#define STOP             0xF2
#define STUFF            0xF3
#define START_RESP       0xF4

enum {
	CMD_PING = 0x01, CMD_IDENTIFY = 0x02, CMD_ANNOUNCE = 0x04, CMD_LOCKED = 0x05,
	CMD_PROTOCOL = 0x06,
	CMD_TBR = 0x10, CMD_FREERAM, CMD_LED, CMD_RECORDDATA, CMD_FRAM_READ, CMD_FRAM_WRITE,
	CMD_FRAM_ERASE, CMD_FLASH_READ, CMD_FLASH_WRITE, CMD_FLASH_ERASE, CMD_TEMP, CMD_ADC,
	CMD_SAMPBUF, CMD_VBAT, CMD_ACCELGRANGE, CMD_ACCELPURGE, CMD_TRACKING, CMD_SAMPLES,
	CMD_CHECKCRC, CMD_FILT_HP, CMD_FILT_LP, CMD_FILTERTEST, CMD_PAGEBUFFER, CMD_STORE_SAMPLE,
	CMD_FLASH_PBLANK, CMD_INIT_SAMPLE, CMD_TSTATUS, CMD_FRAM_READSR, CMD_FRAM_WRITESR,
	CMD_INIT_SAMPLE_RAW, CMD_STORE_SAMPLE_RAW, CMD_ALERT, CMD_BUTTON, CMD_ERASEDATA,
	CMD_STATUS, CMD_PASSWORD, CMD_SWSTART, CMD_FLASHWP, CMD_FILTERDATA, CMD_SWITCH,
	CMD_ACCELSLEEP, CMD_RAWSAMPLES, CMD_GETACCELGRANGE, CMD_CODECRC, CMD_MEMORY_READ,
	CMD_RTSAMPLES,                                           /* 0x3D */
	/* Dormelia.ttr */
	CMD_MONITOR_STATUS = 0x40, CMD_MONITOR, CMD_STREAMING, CMD_SIMSAMPLES, CMD_SIMTEMP,
	CMD_SINGLESTEP                                           /* 0x45 */
};

/* Monitor states as ttr.MonitorState numbers them. */
enum { MON_IDLE, MON_WAIT_TRIGGER, MON_WAIT_PREPROCESS, MON_RECORD, MON_STREAMING };

/* MSP430 bootloader (MspBootloader.cs). */
#define BSL_SYNC         0x80
#define BSL_HDR          0x80
#define BSL_ACK          0x90
#define BSL_NAK          0xA0
#define BSL_TXPWORD      0x10
#define BSL_TXBLK        0x12
#define BSL_RXBLK        0x14
#define BSL_ERASE        0x16
#define BSL_MERAS        0x18
#define BSL_LOADPC       0x1A
#define BSL_ERASCK       0x1C
#define BSL_VERSION      0x1E
#define BSL_BAUD         0x20

/* The accelerometer at rest: 1 g on Z, in mg; it swings on X (motion_mg). Samples are sent in
 * mg plus 16348, or as 12-bit counts around 2048 with a sensitivity per range (MMA7260: 800/600/300/200 mV/g on a 3.0 V,
 * 12-bit converter). The device takes 100 samples a second and buffers up to 50. */
#define SAMPLE_OFFSET    16348
#define SAMPLE_MS        10
#define SAMPLE_BUF       50
#define ORT_Z_POS        0x04
static const int rest_mg[3] = { 0, 0, 1000 };
static const int counts_per_g[4] = { 1092, 819, 410, 273 };

#define FRAME_MAX        4096            /* one command frame from the host, unstuffed */
#define OUT_MAX          (65536 + 64)    /* one reply's data */
#define RX_MAX           (1 << 18)       /* bytes waiting for FT_Read */

enum { MCU_APP, MCU_BSL };

struct filter_state { int32_t x1, x2, y1, y2; };

static struct device {
	pthread_mutex_t lock;

	/* The device plugged in: its folder, serial and memories. */
	char dir[PATH_MAX];
	char serial[16];
	uint8_t *fram, *flash, *code;

	/* Host side of the FTDI chip. The handle is the plug-in count, so plugging in another
	 * device leaves the old handle invalid, as pulling a USB device does. */
	uintptr_t plugged;
	int open;
	uint32_t baud;
	uint8_t parity;
	uint32_t read_timeout;          /* ms */
	uint8_t bitmode;                /* 0 UART, 1 asynchronous bit-bang */
	uint8_t rx[RX_MAX];             /* what the device has sent */
	size_t rx_len;

	/* MSP430 */
	int mcu;                        /* MCU_APP or MCU_BSL */
	int tck, rst;                   /* line levels, 1 = high */
	int tck_pulses;                 /* TCK pulses while RST is held low */

	/* Application state (cleared at each start). */
	struct { int in, stuffed; size_t len; uint8_t buf[FRAME_MAX]; } frame;
	int locked;
	uint8_t fram_sr;                /* FRAM status register: WPEN and BP1:BP0 */
	int flash_wp;                   /* calibration pages write-protected */
	uint8_t led[6];                 /* last LED command */
	int accel_range, accel_sleep;
	int16_t temperature;            /* 1/128 degC */
	uint16_t vbat_mv;
	int tracking, triggered;
	int monitor;                    /* MON_* */
	uint16_t seconds_till_epoch;    /* hundredths */
	int button;                     /* button flag as set by the host */
	int16_t filt_coef[2][3];        /* [HP, LP][gamma, alpha, beta], scaled by 512 */
	struct filter_state filt[2];
	uint64_t sample_ms;             /* time of the oldest sample not yet taken */
	struct { uint8_t data[PAGE_SIZE]; int page, count, raw; } pagebuf;

	/* Bootloader state (cleared at each start). */
	struct { int synced; size_t len; uint8_t buf[262]; } bsl;
	uint32_t bsl_baud;
	int bsl_unlocked;
} d = { .lock = PTHREAD_MUTEX_INITIALIZER };

/* ---------------------------------------------------------------- 2. small helpers */

static uint16_t be16(const uint8_t *p) { return (uint16_t)(p[0] << 8 | p[1]); }
static uint32_t be32(const uint8_t *p) { return (uint32_t)be16(p) << 16 | be16(p + 2); }
static uint16_t le16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }
static void put16(uint8_t *p, unsigned v) { p[0] = (uint8_t)(v >> 8); p[1] = (uint8_t)v; }
static void put32(uint8_t *p, uint32_t v) { put16(p, v >> 16); put16(p + 2, v & 0xFFFF); }

/* SensorDevice.computecrc16: nibble table, low nibble first, initial value 0. */
static const uint16_t crc16_table[16] = {
	0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401,
	0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400
};

static uint16_t crc16(const uint8_t *p, size_t n)
{
	uint16_t crc = 0;
	for (size_t i = 0; i < n; i++) {
		crc = (crc >> 4) ^ crc16_table[crc & 0xF] ^ crc16_table[p[i] & 0xF];
		crc = (crc >> 4) ^ crc16_table[crc & 0xF] ^ crc16_table[p[i] >> 4];
	}
	return crc;
}

static uint64_t now_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (uint64_t)ts.tv_sec * 1000 + (uint64_t)ts.tv_nsec / 1000000;
}

/* ---------------------------------------------------------------- 3. memory */

/* Maps one memory file, creating it or filling a short one with the blank value; *created, if
 * asked, tells a new (empty) file. */
static uint8_t *map_file(const char *name, size_t size, int blank, int *created)
{
	char path[PATH_MAX + 32];
	struct stat st;
	uint8_t *mem;
	int fd;

	snprintf(path, sizeof path, "%s/%s", d.dir, name);
	fd = open(path, O_RDWR | O_CREAT, 0644);
	if (fd < 0 || fstat(fd, &st) != 0 || ((size_t)st.st_size < size && ftruncate(fd, size) != 0)) {
		fprintf(stderr, "ftd2xx stand-in: cannot use %s: %s\n", path, strerror(errno));
		if (fd >= 0) close(fd);
		return NULL;
	}
	mem = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
	close(fd);
	if (mem == MAP_FAILED) return NULL;
	if (created) *created = st.st_size == 0;
	if ((size_t)st.st_size < size) {
		memset(mem + st.st_size, blank, size - st.st_size);
		msync(mem, size, MS_SYNC);
	}
	return mem;
}

static void unmap_all(void)
{
	if (d.fram) munmap(d.fram, FRAM_SIZE);
	if (d.flash) munmap(d.flash, FLASH_SIZE);
	if (d.code) munmap(d.code, CODE_SIZE);
	d.fram = d.flash = d.code = NULL;
	d.dir[0] = d.serial[0] = 0;
}

/* FRAM: addresses wrap like the SPI part's. Protected bytes keep their value, so a write into
 * them fails its verify. */
static int fram_protected(unsigned a)
{
	static const unsigned from[4] = { FRAM_SIZE, FRAM_SIZE * 3 / 4, FRAM_SIZE / 2, 0 };
	return a >= from[(d.fram_sr >> 2) & 3];
}

static void fram_read(unsigned addr, size_t n, uint8_t *out)
{
	for (size_t i = 0; i < n; i++) out[i] = d.fram[(addr + i) % FRAM_SIZE];
}

static int fram_write(unsigned addr, const uint8_t *p, size_t n)
{
	int ok = 1;
	for (size_t i = 0; i < n; i++) {
		unsigned a = (addr + i) % FRAM_SIZE;
		if (!fram_protected(a)) d.fram[a] = p[i];
		ok &= d.fram[a] == p[i];
	}
	msync(d.fram, FRAM_SIZE, MS_SYNC);
	return ok;
}

static void fram_clear(unsigned from, unsigned to)
{
	static const uint8_t zero[FRAM_SIZE];
	fram_write(from, zero, to - from);
}

/* Data flash: byte addresses wrap; pages below DATA_FIRST_PAGE are write-protected while
 * flash_wp is set. Writing a page replaces its bytes (buffer-to-page program with erase). */
static void flash_read(uint32_t addr, size_t n, uint8_t *out)
{
	for (size_t i = 0; i < n; i++) out[i] = d.flash[(addr + i) % FLASH_SIZE];
}

static int flash_writable(unsigned page)
{
	return page < FLASH_PAGES && !(d.flash_wp && page < DATA_FIRST_PAGE);
}

static int flash_write(unsigned page, const uint8_t *p, size_t n)
{
	if (!flash_writable(page)) return 0;
	memcpy(d.flash + page * PAGE_SIZE, p, n < PAGE_SIZE ? n : PAGE_SIZE);
	msync(d.flash, FLASH_SIZE, MS_SYNC);
	return 1;
}

static void flash_erase(unsigned first, unsigned last)
{
	for (unsigned page = first; page < last; page++)
		if (flash_writable(page)) memset(d.flash + page * PAGE_SIZE, 0xFF, PAGE_SIZE);
	msync(d.flash, FLASH_SIZE, MS_SYNC);
}

static int flash_page_blank(unsigned page)
{
	if (page >= FLASH_PAGES) return 0;
	for (unsigned i = 0; i < PAGE_SIZE; i++)
		if (d.flash[page * PAGE_SIZE + i] != 0xFF) return 0;
	return 1;
}

/* Code memory: below 0x1000 (peripherals, RAM) bytes are stored as written; flash bits can
 * only be programmed from 1 to 0, an erase sets them back to 1. */
static void code_program(unsigned addr, const uint8_t *p, size_t n)
{
	for (size_t i = 0; i < n; i++) {
		unsigned a = (addr + i) % CODE_SIZE;
		d.code[a] = a < INFO_START ? p[i] : (d.code[a] & p[i]);
	}
	msync(d.code, CODE_SIZE, MS_SYNC);
}

static void code_erase(unsigned from, unsigned to)
{
	memset(d.code + from, 0xFF, to - from);
	msync(d.code, CODE_SIZE, MS_SYNC);
}

static uint16_t code_crc(void)
{
	return crc16(d.code + APP_START, CODE_SIZE - APP_START);
}

/* Records: a big-endian CRC16 over the bytes that follow it. */
static int record_ok(const uint8_t *rec, size_t len)
{
	return be16(rec) == crc16(rec + 2, len - 2);
}

static int config_ok(void) { return record_ok(d.fram + FRAM_CONFIG, CONFIG_LEN); }
static int devinfo_ok(void) { return record_ok(d.fram + FRAM_DEVINFO, 67); }
static int cal_ok(void) { return record_ok(d.flash, CAL_LEN); }

/* What the factory writes into a new device: device info (serial, day of manufacture) and caps
 * (MMA7260 accelerometer, AT45DB081B flash: both 0) in FRAM. */
static void factory_fram(void)
{
	uint8_t *info = d.fram + FRAM_DEVINFO, *caps = d.fram + FRAM_DEVCAPS;
	time_t t = time(NULL);

	memcpy(info + 2, d.serial, strlen(d.serial));
	strftime((char *)info + 34, 32, "%m/%d/%Y", gmtime(&t));
	put16(info, crc16(info + 2, 65));
	put16(caps, crc16(caps + 2, 2));
	msync(d.fram, FRAM_SIZE, MS_SYNC);
}

/* The factory calibration in data flash from page 0 (SensorDevice.DeviceCal): temperature, low
 * battery threshold, then for each range offset and slope of X, Y and Z at every temperature.
 * g = (count - 2048) / -slope on X and Y, / slope on Z, so the slopes are the gains. */
static void factory_cal(void)
{
	uint8_t *c = d.flash;
	time_t t = time(NULL);

	memset(c, 0, CAL_LEN);
	put16(c + 2, 25 * 128);
	put16(c + 4, 1800 * 4095 / 3000);
	for (int r = 0; r < 4; r++)
		for (int a = 0; a < 3; a++)
			for (int i = 0; i < 100; i++) {
				put16(c + 6 + (r * 6 + a * 2) * 200 + i * 2, 2048);
				put16(c + 206 + (r * 6 + a * 2) * 200 + i * 2, (uint16_t)(a == 2 ? counts_per_g[r] : -counts_per_g[r]));
			}
	strftime((char *)c + 4806, 32, "%m/%d/%Y %H:%M:%S", gmtime(&t));
	put16(c, crc16(c + 2, CAL_LEN - 2));
	msync(d.flash, FLASH_SIZE, MS_SYNC);
}

static int password_enabled(void)
{
	return record_ok(d.fram + FRAM_PASSWORD, 19) && d.fram[FRAM_PASSWORD + 2] != 0;
}

/* The newer of the two track info records, chosen as SensorDevice.GetTrackInfo does. */
static const uint8_t *track_info(void)
{
	const uint8_t *t1 = d.fram + FRAM_TRACKINFO, *t2 = t1 + TRACKINFO_LEN;
	int ok1 = record_ok(t1, TRACKINFO_LEN), ok2 = record_ok(t2, TRACKINFO_LEN);

	if (ok1 && ok2) {
		if (t1[2] == 0 && t2[2] == 0xFF) return t1;
		if (t1[2] == 0xFF && t2[2] == 0) return t2;
		return t1[2] > t2[2] ? t1 : t2;
	}
	return ok1 ? t1 : ok2 ? t2 : NULL;
}

/* ---------------------------------------------------------------- 4. sdcomm framing */

static void rx_put(uint8_t b)
{
	if (d.rx_len < RX_MAX) d.rx[d.rx_len++] = b;
}

static void put_stuffed(uint8_t b, uint16_t *sum)
{
	if (sum) *sum += b;
	if (b >= 0xF0) {
		rx_put(STUFF);
		rx_put(b & 0x0F);
	} else {
		rx_put(b);
	}
}

/* Response frame: F4, stuffed [function][length U16][data][byte sum U16], F2. */
static void reply(uint8_t fn, const uint8_t *data, size_t n)
{
	uint16_t sum = 0;

	rx_put(START_RESP);
	put_stuffed(fn, &sum);
	put_stuffed((uint8_t)(n >> 8), &sum);
	put_stuffed((uint8_t)n, &sum);
	for (size_t i = 0; i < n; i++) put_stuffed(data[i], &sum);
	put_stuffed((uint8_t)(sum >> 8), NULL);
	put_stuffed((uint8_t)sum, NULL);
	rx_put(STOP);
}

static void command(uint8_t fn, const uint8_t *p, size_t n);

/* A whole command frame: [function][length U16][params][byte sum U16]. A bad sum or length
 * gets no answer; the host resends after its timeout. */
static void frame_done(const uint8_t *f, size_t n)
{
	uint16_t sum = 0;

	if (n < 5) return;
	for (size_t i = 0; i < n - 2; i++) sum += f[i];
	if (sum != be16(f + n - 2) || be16(f + 1) != n - 5) return;
	command(f[0], f + 3, n - 5);
}

/* One byte from the host while the application runs. */
static void app_rx(uint8_t b)
{
	switch (b) {
	case START_CMD:
		d.frame.in = 1;
		d.frame.stuffed = 0;
		d.frame.len = 0;
		return;
	case STUFF:
		if (d.frame.in) {
			if (d.frame.stuffed) d.frame.in = 0;
			d.frame.stuffed = 1;
		}
		return;
	case STOP:
		if (d.frame.in && !d.frame.stuffed) frame_done(d.frame.buf, d.frame.len);
		d.frame.in = 0;
		return;
	}
	if (!d.frame.in) return;
	if (b >= 0xF0 || d.frame.len == FRAME_MAX) {
		d.frame.in = 0;                 /* framing error: drop the frame */
		return;
	}
	d.frame.buf[d.frame.len++] = d.frame.stuffed ? (b | 0xF0) : b;
	d.frame.stuffed = 0;
}

/* ---------------------------------------------------------------- 5. application */

/* Samples taken at 100 Hz since the last call, the first at *first ms; beyond the buffer they
 * are missed. */
static int take_samples(int max, int *missed, uint64_t *first)
{
	uint64_t now = now_ms();
	uint64_t k = (now - d.sample_ms) / SAMPLE_MS;

	*first = d.sample_ms;
	d.sample_ms += k * SAMPLE_MS;
	if (d.accel_sleep) k = 0;
	*missed = k > (uint64_t)max ? (k - max > 0xFFFF ? 0xFFFF : (int)(k - max)) : 0;
	return k > (uint64_t)max ? max : (int)k;
}

/* The device's motion in mg at a time of its clock: at rest, and swinging on X. */
static int motion_mg(int axis, uint64_t ms)
{
	return rest_mg[axis] + (axis ? 0 : (int)lround(500 * sin(M_PI * (double)(ms % 2000) / 1000.0)));
}

static unsigned accel_count(int axis, uint64_t ms)
{
	return (unsigned)(2048 + motion_mg(axis, ms) * counts_per_g[d.accel_range] / 1000);
}

static uint16_t vbat_raw(void)
{
	return (uint16_t)(d.vbat_mv * 4095u / 3000u);
}

/* Three 12-bit counts in 5 bytes (SensorDevice.RawDataRecord). */
static void pack_counts(uint8_t *o, unsigned x, unsigned y, unsigned z)
{
	o[0] = (uint8_t)(x >> 4);
	o[1] = (uint8_t)((x & 0xF) << 4 | y >> 8);
	o[2] = (uint8_t)y;
	o[3] = (uint8_t)(z >> 4);
	o[4] = (uint8_t)((z & 0xF) << 4);
}

/* Second-order filter in the form SensorDevice.SetFilters computes, coefficients (gamma,
 * alpha, beta) scaled by 512: y = 2 (gamma (x +- 2 x1 + x2) + beta y1 - alpha y2). */
static int filter(const int16_t *c, int highpass, struct filter_state *s, int x)
{
	int32_t mid = highpass ? -2 * s->x1 : 2 * s->x1;
	int32_t y = 2 * (c[0] * (x + mid + s->x2) + c[2] * s->y1 - c[1] * s->y2) / 512;

	s->x2 = s->x1;
	s->x1 = x;
	s->y2 = s->y1;
	s->y1 = y;
	return y;
}

/* The RAM page buffer: a data page being filled by INIT_SAMPLE / STORE_SAMPLE (epoch records
 * of 21 bytes from offset 6, 12 a page) or their RAW forms (5-byte records from offset 12 after
 * the time offset and temperature, 50 a page). A full page goes to flash. */
static void page_start(int page, int raw)
{
	memset(d.pagebuf.data, 0, PAGE_SIZE);
	d.pagebuf.page = page;
	d.pagebuf.count = 0;
	d.pagebuf.raw = raw;
}

static void page_seal(void)
{
	uint8_t *p = d.pagebuf.data;

	put16(p + 2, d.pagebuf.page);
	put16(p + 4, d.pagebuf.count);
	if (d.pagebuf.raw) put16(p + 10, (uint16_t)d.temperature);
	put16(p, crc16(p + 2, PAGE_SIZE - 2));
}

static int page_store(const uint8_t *rec, size_t len)
{
	int size = d.pagebuf.raw ? 5 : 21, first = d.pagebuf.raw ? 12 : 6, per = d.pagebuf.raw ? 50 : 12;

	if (d.pagebuf.page >= DATA_PAGES) return 1;   /* data flash full */
	memcpy(d.pagebuf.data + first + d.pagebuf.count * size, rec, len);
	if (++d.pagebuf.count == per) {
		page_seal();
		flash_write(DATA_FIRST_PAGE + d.pagebuf.page, d.pagebuf.data, PAGE_SIZE);
		page_start(d.pagebuf.page + 1, d.pagebuf.raw);
	}
	return 0;
}

/* Answered even while the device is locked. */
static int allowed_when_locked(uint8_t fn)
{
	return fn == CMD_PING || fn == CMD_IDENTIFY || fn == CMD_ANNOUNCE || fn == CMD_PROTOCOL ||
		fn == CMD_PASSWORD || fn == CMD_CODECRC;
}

#define NEED(k) if (n != (k)) return   /* wrong parameter length: no answer */

/* One command from the host. Replies use the layouts SensorDevice/sdcomm parse. */
static void command(uint8_t fn, const uint8_t *p, size_t n)
{
	static uint8_t out[OUT_MAX];
	const uint8_t *ti = track_info();
	int remote = config_ok() && d.fram[FRAM_CONFIG + 325];
	int k, miss, i, a, v[3];
	uint64_t t;

	if (d.locked && !allowed_when_locked(fn)) {
		reply(CMD_LOCKED, NULL, 0);
		return;
	}
	memset(out, 0, 512);

	/* One case per function byte. New commands go here. */
	switch (fn) {
	case CMD_PING:
		reply(fn, p, n);
		break;
	case CMD_IDENTIFY:      /* type U16, firmware major/minor/revision, build U16, revision, serial[32] */
		NEED(0);
		put16(out, 1);
		memcpy(out + 2, d.code + FW_VERSION_ADDR, 5);
		out[7] = devinfo_ok() ? d.fram[FRAM_DEVINFO + 66] : 0;
		memcpy(out + 8, d.serial, strlen(d.serial));
		reply(fn, out, 40);
		break;
	case CMD_ANNOUNCE:      /* blink green so the user can tell which device it is */
		NEED(0);
		memcpy(d.led, (const uint8_t[]){ 4, 15, 2, 5, 5, 3 }, 6);
		reply(fn, NULL, 0);
		break;
	case CMD_PROTOCOL:
		NEED(0);
		out[0] = 1;
		reply(fn, out, 2);
		break;

	case CMD_TBR:           /* DCO tuned to 4 MHz: 122 cycles per 32768 Hz tick */
		NEED(0);
		put16(out, 122);
		out[2] = 3;
		out[3] = 7;
		reply(fn, out, 4);
		break;
	case CMD_FREERAM:
		NEED(0);
		put16(out, 512);
		reply(fn, out, 2);
		break;
	case CMD_LED:
		NEED(6);
		memcpy(d.led, p, 6);
		reply(fn, NULL, 0);
		break;
	case CMD_RECORDDATA:    /* no record sample ready: the stand-in records nothing */
		NEED(0);
		reply(fn, NULL, 0);
		break;

	case CMD_FRAM_READ:
		NEED(4);
		fram_read(be16(p), be16(p + 2), out);
		reply(fn, out, be16(p + 2));
		break;
	case CMD_FRAM_WRITE:
		if (n < 2) return;
		out[0] = (uint8_t)fram_write(be16(p), p + 2, n - 2);
		reply(fn, out, 1);
		break;
	case CMD_FRAM_ERASE:    /* 0: all below the device info, 1: everything */
		NEED(1);
		fram_clear(0, p[0] ? FRAM_SIZE : FRAM_DEVINFO);
		reply(fn, NULL, 0);
		break;
	case CMD_FRAM_READSR:
		NEED(0);
		out[0] = d.fram_sr;
		reply(fn, out, 1);
		break;
	case CMD_FRAM_WRITESR:
		NEED(1);
		d.fram_sr = p[0] & 0x8C;
		reply(fn, NULL, 0);
		break;

	case CMD_FLASH_READ:    /* byte address U32, count U16 */
		NEED(6);
		flash_read(be32(p), be16(p + 4), out);
		reply(fn, out, be16(p + 4));
		break;
	case CMD_FLASH_WRITE:   /* page U16, data */
		if (n < 2) return;
		out[0] = (uint8_t)flash_write(be16(p), p + 2, n - 2);
		reply(fn, out, 1);
		break;
	case CMD_FLASH_ERASE:   /* 0: data pages, 1: every page not protected */
		NEED(1);
		flash_erase(p[0] ? 0 : DATA_FIRST_PAGE, FLASH_PAGES);
		reply(fn, NULL, 0);
		break;
	case CMD_FLASH_PBLANK:
		NEED(2);
		out[0] = (uint8_t)flash_page_blank(be16(p));
		reply(fn, out, 1);
		break;
	case CMD_FLASHWP:
		NEED(1);
		d.flash_wp = p[0] != 0;
		reply(fn, NULL, 0);
		break;
	case CMD_MEMORY_READ:   /* MSP430 address space */
		NEED(4);
		for (i = 0; i < be16(p + 2); i++) out[i] = d.code[(be16(p) + i) % CODE_SIZE];
		reply(fn, out, be16(p + 2));
		break;

	case CMD_TEMP:
		NEED(0);
		put16(out, (uint16_t)d.temperature);
		reply(fn, out, 2);
		break;
	case CMD_VBAT:          /* 12-bit reading of a 3.0 V scale */
		NEED(0);
		put16(out, vbat_raw());
		reply(fn, out, 2);
		break;
	case CMD_ADC:           /* valid, X, Y, Z, battery, then sample buffer miss/count/head/tail */
		NEED(0);
		out[0] = 1;
		for (a = 0; a < 3; a++) put16(out + 1 + a * 2, accel_count(a, now_ms()));
		put16(out + 7, vbat_raw());
		reply(fn, out, 17);
		break;
	case CMD_SAMPBUF:
		NEED(0);
		k = (int)((now_ms() - d.sample_ms) / SAMPLE_MS);
		put16(out + 2, (unsigned)(k > SAMPLE_BUF ? SAMPLE_BUF : k));
		reply(fn, out, 8);
		break;

	case CMD_ACCELGRANGE:   /* changing the range needs a valid calibration */
		NEED(1);
		out[0] = p[0] <= 3 && cal_ok();
		if (out[0]) d.accel_range = p[0];
		reply(fn, out, 1);
		break;
	case CMD_GETACCELGRANGE:
		NEED(0);
		out[0] = (uint8_t)d.accel_range;
		reply(fn, out, 1);
		break;
	case CMD_ACCELPURGE:
		NEED(0);
		d.sample_ms = now_ms();
		reply(fn, NULL, 0);
		break;
	case CMD_ACCELSLEEP:
		NEED(1);
		d.accel_sleep = p[0] != 0;
		out[0] = 1;
		reply(fn, out, 1);
		break;

	case CMD_SAMPLES:       /* lp, hp, g flags; count, orientation, 0, then X Y Z VM in mg + 16348 */
		NEED(3);
		k = take_samples(SAMPLE_BUF, &miss, &t);
		out[0] = (uint8_t)k;
		out[1] = ORT_Z_POS;
		for (i = 0; i < k; i++) {
			/* the high-pass removes the 1 g at rest and keeps the swing */
			for (a = 0; a < 3; a++) v[a] = motion_mg(a, t + i * SAMPLE_MS) - (p[1] ? rest_mg[a] : 0);
			for (a = 0; a < 3; a++) put16(out + 3 + i * 8 + a * 2, (uint16_t)(SAMPLE_OFFSET + v[a]));
			put16(out + 9 + i * 8, (uint16_t)lround(sqrt((double)v[0] * v[0] + v[1] * v[1] + v[2] * v[2])));
		}
		reply(fn, out, 3 + k * 8);
		break;
	case CMD_RAWSAMPLES:    /* count, missed U16, temperature, range, then 5-byte count records */
		NEED(0);
		k = take_samples(SAMPLE_BUF, &miss, &t);
		out[0] = (uint8_t)k;
		put16(out + 1, (unsigned)miss);
		put16(out + 3, (uint16_t)d.temperature);
		out[5] = (uint8_t)d.accel_range;
		for (i = 0; i < k; i++, t += SAMPLE_MS) pack_counts(out + 6 + i * 5, accel_count(0, t), accel_count(1, t), accel_count(2, t));
		reply(fn, out, 6 + k * 5);
		break;
	case CMD_RTSAMPLES:     /* current X Y Z in mg + 16348 */
		NEED(0);
		for (a = 0; a < 3; a++) put16(out + a * 2, (uint16_t)(SAMPLE_OFFSET + motion_mg(a, now_ms())));
		reply(fn, out, 6);
		break;

	case CMD_FILT_HP:
	case CMD_FILT_LP:
		NEED(6);
		for (a = 0; a < 3; a++) d.filt_coef[fn == CMD_FILT_LP][a] = (int16_t)be16(p + a * 2);
		reply(fn, NULL, 0);
		break;
	case CMD_FILTERDATA:    /* reset flag, filter (0 HP, 1 LP), sample S16 */
		NEED(4);
		if (p[0]) memset(d.filt, 0, sizeof d.filt);
		put16(out, (uint16_t)filter(d.filt_coef[p[1] != 0], p[1] == 0, &d.filt[p[1] != 0], (int16_t)be16(p + 2)));
		reply(fn, out, 2);
		break;
	case CMD_FILTERTEST: {  /* the at-rest Z signal: none, HP, LP, HP then LP */
		struct filter_state hp = { 0 }, lp = { 0 }, hlp1 = { 0 }, hlp2 = { 0 };
		NEED(0);
		out[0] = 10;
		for (i = 0; i < 10; i++) {
			int x = rest_mg[2];
			put16(out + 3 + i * 8, SAMPLE_OFFSET + x);
			put16(out + 5 + i * 8, (uint16_t)(SAMPLE_OFFSET + filter(d.filt_coef[0], 1, &hp, x)));
			put16(out + 7 + i * 8, (uint16_t)(SAMPLE_OFFSET + filter(d.filt_coef[1], 0, &lp, x)));
			put16(out + 9 + i * 8, (uint16_t)(SAMPLE_OFFSET + filter(d.filt_coef[1], 0, &hlp2,
				filter(d.filt_coef[0], 1, &hlp1, x))));
		}
		reply(fn, out, 3 + 10 * 8);
		break;
	}

	case CMD_INIT_SAMPLE:
		NEED(2);
		page_start(be16(p), 0);
		reply(fn, NULL, 0);
		break;
	case CMD_INIT_SAMPLE_RAW:
		NEED(0);
		page_start(0, 1);
		reply(fn, NULL, 0);
		break;
	case CMD_STORE_SAMPLE:  /* the 17 bytes fill the front of a 21-byte record slot */
	case CMD_STORE_SAMPLE_RAW:
		NEED(fn == CMD_STORE_SAMPLE ? 17u : 5u);
		if ((fn == CMD_STORE_SAMPLE_RAW) != d.pagebuf.raw) page_start(d.pagebuf.page, fn == CMD_STORE_SAMPLE_RAW);
		out[0] = (uint8_t)page_store(p, n);
		reply(fn, out, 1);
		break;
	case CMD_PAGEBUFFER:
		NEED(0);
		page_seal();
		reply(fn, d.pagebuf.data, PAGE_SIZE);
		break;

	case CMD_TRACKING:      /* enable, seconds till epoch U16; status 4 not erased, 3 info, 2 config, 1 cal */
		NEED(3);
		out[0] = 0;
		if (p[0]) {
			if (ti && (be16(ti + 8) || be16(ti + 10))) out[0] = 4;
			else if (!devinfo_ok()) out[0] = 3;
			else if (!config_ok()) out[0] = 2;
			else if (!cal_ok()) out[0] = 1;
		}
		if (out[0] == 0) {
			d.tracking = p[0] != 0;
			d.triggered = 0;
			d.seconds_till_epoch = be16(p + 1);
		}
		reply(fn, out, 1);
		break;
	case CMD_SWSTART:
		NEED(0);
		d.triggered = d.tracking;
		if (d.monitor == MON_WAIT_TRIGGER) d.monitor = MON_RECORD;
		reply(fn, NULL, 0);
		break;
	case CMD_STATUS:        /* mode, active, armed, tracking, processing, flash count, sample count */
		NEED(0);
		out[0] = config_ok() ? d.fram[FRAM_CONFIG + 320] : 0;
		out[1] = d.tracking && (d.triggered || !remote);
		out[2] = d.tracking && remote && !d.triggered;
		out[3] = out[4] = (uint8_t)d.tracking;
		put16(out + 5, ti ? be16(ti + 8) : 0);
		put16(out + 7, ti ? be16(ti + 10) : 0);
		reply(fn, out, 9);
		break;
	case CMD_TSTATUS:       /* remote, count, block, page, delay, start, seconds till epoch, raw start */
		NEED(0);
		out[0] = (uint8_t)remote;
		out[1] = ti ? ti[2] : 0;
		put16(out + 4, ti ? be16(ti + 8) : 0);
		put32(out + 6, config_ok() ? be32(d.fram + FRAM_CONFIG + 326) : 0);
		put16(out + 14, d.seconds_till_epoch);
		reply(fn, out, 20);
		break;
	case CMD_ALERT:
		NEED(0);
		put32(out, ti ? be32(ti + 4) : 0);
		reply(fn, out, 4);
		break;
	case CMD_CHECKCRC:      /* cal, devinfo, config, timestamp, trackinfo 1 and 2, password, caps */
		NEED(0);
		out[0] = (uint8_t)cal_ok();
		out[1] = (uint8_t)devinfo_ok();
		out[2] = (uint8_t)config_ok();
		out[3] = (uint8_t)record_ok(d.fram + FRAM_TIMESTAMP, 8);
		out[4] = (uint8_t)record_ok(d.fram + FRAM_TRACKINFO, TRACKINFO_LEN);
		out[5] = (uint8_t)record_ok(d.fram + FRAM_TRACKINFO + TRACKINFO_LEN, TRACKINFO_LEN);
		out[6] = (uint8_t)record_ok(d.fram + FRAM_PASSWORD, 19);
		out[7] = (uint8_t)record_ok(d.fram + FRAM_DEVCAPS, 4);
		reply(fn, out, 8);
		break;
	case CMD_ERASEDATA:     /* data pages, time stamp, track info and page buffers */
		NEED(0);
		flash_erase(DATA_FIRST_PAGE, FLASH_PAGES);
		fram_clear(FRAM_TIMESTAMP, FRAM_PASSWORD);
		fram_clear(FRAM_MONITORINFO, FRAM_MONITORINFO + MONITORINFO_LEN);
		d.tracking = d.triggered = 0;
		d.monitor = MON_IDLE;
		page_start(0, 0);
		reply(fn, NULL, 0);
		break;

	case CMD_BUTTON:        /* set flag, value; answers the button flag */
		NEED(2);
		if (p[0]) d.button = p[1] != 0;
		out[0] = (uint8_t)d.button;
		reply(fn, out, 1);
		break;
	case CMD_SWITCH: {      /* 1: the button is not pressed, 0 while the file "button" exists */
		char path[PATH_MAX + 8];
		NEED(0);
		snprintf(path, sizeof path, "%s/button", d.dir);
		out[0] = access(path, F_OK) != 0;
		reply(fn, out, 1);
		break;
	}

	case CMD_PASSWORD:      /* 0 status, 1 unlock with the 16-byte password, 2 lock if enabled */
		NEED(17);
		if (p[0] == 2) d.locked = password_enabled();
		if (p[0] == 1 && (!password_enabled() || memcmp(p + 1, d.fram + FRAM_PASSWORD + 3, 16) == 0))
			d.locked = 0;
		out[0] = (uint8_t)d.locked;
		reply(fn, out, 1);
		break;
	case CMD_CODECRC:       /* CRC U16 of 0x4000-0xFFFF, and whether it matches the stored one */
		NEED(0);
		put16(out, code_crc());
		out[2] = code_crc() == be16(d.code + CODE_CRC_ADDR);
		reply(fn, out, 3);
		break;

	case CMD_MONITOR_STATUS: /* state, then data and event pages U16 from the monitor info record */
		NEED(0);
		out[0] = (uint8_t)d.monitor;
		if (record_ok(d.fram + FRAM_MONITORINFO, MONITORINFO_LEN)) {
			memcpy(out + 1, d.fram + FRAM_MONITORINFO + 4, 2);
			memcpy(out + 3, d.fram + FRAM_MONITORINFO + 10, 2);
		}
		reply(fn, out, 5);
		break;
	case CMD_MONITOR: {     /* enable, epoch U16: starts a monitor info record with no data */
		const uint8_t *c = d.fram + FRAM_GP1_CONFIG;
		NEED(3);
		d.monitor = MON_IDLE;
		if (p[0]) {
			memcpy(out + 2, p + 1, 2);
			put16(out, crc16(out + 2, MONITORINFO_LEN - 2));
			fram_write(FRAM_MONITORINFO, out, MONITORINFO_LEN);
			d.monitor = record_ok(c, GP1_CONFIG_LEN) && (c[2] || be32(c + 3)) ? MON_WAIT_TRIGGER : MON_RECORD;
		}
		reply(fn, NULL, 0);
		break;
	}
	case CMD_STREAMING:
		NEED(1);
		d.monitor = p[0] ? MON_STREAMING : MON_IDLE;
		reply(fn, NULL, 0);
		break;
	case CMD_SIMTEMP:       /* enable, whole degrees S16; off is the 25 degC at rest */
		NEED(3);
		d.temperature = (int16_t)(p[0] ? (int16_t)be16(p + 1) * 128 : 25 * 128);
		reply(fn, NULL, 0);
		break;
	case CMD_SIMSAMPLES:    /* accepted: the stand-in has no sample simulator or single step */
	case CMD_SINGLESTEP:
		NEED(1);
		reply(fn, NULL, 0);
		break;

	default:                /* unknown function: no answer */
		break;
	}
}

/* ---------------------------------------------------------------- 6. MSP430 bootloader */

/* XOR of the little-endian words, inverted (MspBootloader.BSL_CalcChecksum). */
static uint16_t bsl_checksum(const uint8_t *p, size_t n)
{
	uint16_t sum = 0;
	for (size_t i = 0; i + 1 < n; i += 2) sum ^= le16(p + i);
	return sum ^ 0xFFFF;
}

/* A data frame: 80 00 L L data checksum. */
static void bsl_send(const uint8_t *data, size_t n)
{
	uint8_t f[256];
	uint16_t sum;

	f[0] = BSL_HDR;
	f[1] = 0;
	f[2] = f[3] = (uint8_t)n;
	memcpy(f + 4, data, n);
	sum = bsl_checksum(f, n + 4);
	f[n + 4] = (uint8_t)sum;
	f[n + 5] = (uint8_t)(sum >> 8);
	for (size_t i = 0; i < n + 6; i++) rx_put(f[i]);
}

/* Commands that need the password first. */
static int bsl_protected(uint8_t cmd)
{
	return cmd == BSL_TXBLK || cmd == BSL_RXBLK || cmd == BSL_ERASE || cmd == BSL_ERASCK ||
		cmd == BSL_LOADPC;
}

static void mcu_start(int mcu);

/* A whole frame: 80 CMD L L AL AH LL LH data CKL CKH. */
static void bsl_frame(const uint8_t *f)
{
	size_t l = f[2];
	uint8_t cmd = f[1];
	unsigned addr = le16(f + 4), len = le16(f + 6);
	const uint8_t *data = f + 8;
	size_t ndata = l - 4;
	uint8_t out[16] = { 0 };
	unsigned i;

	if (bsl_checksum(f, l + 4) != le16(f + l + 4) || (bsl_protected(cmd) && !d.bsl_unlocked)) {
		rx_put(BSL_NAK);
		return;
	}
	switch (cmd) {
	case BSL_TXPWORD:       /* the password is the interrupt vector table */
		d.bsl_unlocked = ndata >= 32 && memcmp(data, d.code + VECTORS, 32) == 0;
		rx_put(d.bsl_unlocked ? BSL_ACK : BSL_NAK);
		break;
	case BSL_TXBLK:
		code_program(addr, data, len < ndata ? len : ndata);
		rx_put(BSL_ACK);
		break;
	case BSL_RXBLK:
		if (len > 248) {
			rx_put(BSL_NAK);
			break;
		}
		{
			uint8_t buf[248];
			for (i = 0; i < len; i++) buf[i] = d.code[(addr + i) % CODE_SIZE];
			bsl_send(buf, len);
		}
		break;
	case BSL_ERASE:         /* one segment: 128 bytes of info memory, 512 of main memory */
		if (addr >= INFO_START && addr < MAIN_START)
			code_erase(addr & ~127u, (addr & ~127u) + 128);
		else if (addr >= MAIN_START)
			code_erase((addr & ~511u) < MAIN_START ? MAIN_START : (addr & ~511u), (addr & ~511u) + 512);
		rx_put(BSL_ACK);
		break;
	case BSL_MERAS:         /* info and main memory */
		code_erase(INFO_START, CODE_SIZE);
		rx_put(BSL_ACK);
		break;
	case BSL_ERASCK:        /* ACK if addr..addr+len is erased */
		for (i = 0; i < len && d.code[(addr + i) % CODE_SIZE] == 0xFF; i++)
			;
		rx_put(i == len ? BSL_ACK : BSL_NAK);
		break;
	case BSL_VERSION:       /* chip F149, bootloader 1.61 in bytes 10-11 */
		out[0] = 0xF1;
		out[1] = 0x49;
		out[10] = 0x01;
		out[11] = 0x61;
		bsl_send(out, 16);
		break;
	case BSL_BAUD:          /* length field: 0 9600, 1 19200, 2 38400; acknowledged at the old rate */
		if (len > 2) {
			rx_put(BSL_NAK);
			break;
		}
		rx_put(BSL_ACK);
		d.bsl_baud = 9600u << len;
		break;
	case BSL_LOADPC:        /* run the application */
		rx_put(BSL_ACK);
		mcu_start(MCU_APP);
		break;
	default:
		rx_put(BSL_NAK);
		break;
	}
}

/* One byte from the host while the bootloader runs: a sync, then one frame. */
static void bsl_rx(uint8_t b)
{
	if (!d.bsl.synced) {
		if (b == BSL_SYNC) {
			rx_put(BSL_ACK);
			d.bsl.synced = 1;
			d.bsl.len = 0;
		}
		return;
	}
	d.bsl.buf[d.bsl.len++] = b;
	if (d.bsl.buf[0] != BSL_HDR || (d.bsl.len == 4 && (d.bsl.buf[2] != d.bsl.buf[3] || d.bsl.buf[2] < 4))) {
		rx_put(BSL_NAK);
		d.bsl.synced = 0;
		return;
	}
	if (d.bsl.len >= 4 && d.bsl.len == (size_t)d.bsl.buf[2] + 6) {
		d.bsl.synced = 0;
		bsl_frame(d.bsl.buf);
	}
}

/* ---------------------------------------------------------------- 7. MCU start, pins, host bytes */

/* The MCU comes out of reset into the application or the bootloader. */
static void mcu_start(int mcu)
{
	d.mcu = mcu;
	memset(&d.bsl, 0, sizeof d.bsl);
	d.bsl_baud = 9600;
	d.bsl_unlocked = 0;

	memset(&d.frame, 0, sizeof d.frame);
	d.locked = password_enabled();
	d.fram_sr = 0;
	d.flash_wp = 1;
	memset(d.led, 0, sizeof d.led);
	d.accel_range = d.accel_sleep = 0;
	d.temperature = 25 * 128;
	d.vbat_mv = 3000;
	d.tracking = d.triggered = 0;
	d.monitor = MON_IDLE;
	d.seconds_till_epoch = 0;
	d.button = 0;
	memset(d.filt_coef, 0, sizeof d.filt_coef);
	memset(d.filt, 0, sizeof d.filt);
	d.sample_ms = now_ms();
	page_start(0, 0);
}

/* RST and TCK as driven in bit-bang mode. RST low holds the MCU in reset; released after two
 * or more TCK pulses with TCK low, it starts the bootloader, otherwise the application. */
static void pins(int tck, int rst)
{
	if (d.rst && !rst) d.tck_pulses = 0;
	if (!d.rst && !rst && d.tck && !tck) d.tck_pulses++;
	if (!d.rst && rst) mcu_start(d.tck_pulses >= 2 && !tck ? MCU_BSL : MCU_APP);
	d.tck = tck;
	d.rst = rst;
}

/* Bytes reach the MCU's UART only when the host's line settings match the program running. */
static int uart_matches(void)
{
	if (d.mcu == MCU_APP) return d.baud == APP_BAUD && d.parity == PARITY_NONE;
	return d.baud == d.bsl_baud && d.parity == PARITY_EVEN;
}

static void host_byte(uint8_t b)
{
	if (d.bitmode == 1) {
		pins(!(b & 0x40), !(b & 0x20));   /* a set bit drives the line low */
	} else if (uart_matches()) {
		if (d.mcu == MCU_APP) app_rx(b);
		else bsl_rx(b);
	}
}

/* Plugs in the device named by the settings: maps its memories and powers it up. */
static int plug_in(const char *dir, const char *serial)
{
	int new_fram, new_flash;

	unmap_all();
	d.plugged++;
	d.open = 0;
	snprintf(d.dir, sizeof d.dir, "%s", dir);
	snprintf(d.serial, sizeof d.serial, "%s", serial);
	mkdir(d.dir, 0755);
	d.fram = map_file("fram.bin", FRAM_SIZE, 0x00, &new_fram);
	d.flash = map_file("flash.bin", FLASH_SIZE, 0xFF, &new_flash);
	d.code = map_file("code.bin", CODE_SIZE, 0x00, NULL);
	if (!d.fram || !d.flash || !d.code) {
		unmap_all();
		return -1;
	}
	if (new_fram) factory_fram();
	if (new_flash) factory_cal();
	d.tck = d.rst = 1;
	mcu_start(MCU_APP);
	return 0;
}

static void settings(char *dir, size_t dirlen, char *serial)
{
	const char *e = getenv("FTD2XX_STANDIN_DIR");
	const char *home = getenv("HOME");

	if (e && *e) snprintf(dir, dirlen, "%s", e);
	else snprintf(dir, dirlen, "%s/%s", home ? home : ".", DEFAULT_DIRNAME);
	e = getenv("FTD2XX_STANDIN_SERIAL");
	snprintf(serial, 16, "%s", e && *e ? e : DEFAULT_SERIAL);
}

/* ---------------------------------------------------------------- 8. FT_* entry points */

typedef uint32_t DWORD;            /* 32 bits, as d2xx.cs passes uint and int */
typedef DWORD FT_STATUS;
typedef void *FT_HANDLE;

#define FT_OK                  0
#define FT_INVALID_HANDLE      1
#define FT_DEVICE_NOT_FOUND    2
#define FT_DEVICE_NOT_OPENED   3
#define FT_OPEN_BY_SERIAL      1
#define FT_OPEN_BY_DESCRIPTION 2
#define FT_DEVICE_232R         5
#define STANDIN_VERSION        0x00010000u

#define EXPORT __attribute__((visibility("default")))

/* Takes the lock and checks the handle; on failure returns with the lock released. */
static int enter(FT_HANDLE h)
{
	pthread_mutex_lock(&d.lock);
	if (h == (FT_HANDLE)d.plugged && d.open) return 1;
	pthread_mutex_unlock(&d.lock);
	return 0;
}

#define ENTER(h) if (!enter(h)) return FT_INVALID_HANDLE
#define LEAVE() do { pthread_mutex_unlock(&d.lock); return FT_OK; } while (0)

EXPORT FT_STATUS FT_CreateDeviceInfoList(DWORD *num)
{
	*num = 1;
	return FT_OK;
}

EXPORT FT_STATUS FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id,
	DWORD *locid, char *serial, char *desc, DWORD *handle)
{
	char dir[PATH_MAX], sn[16];

	if (index != 0) return FT_DEVICE_NOT_FOUND;
	settings(dir, sizeof dir, sn);
	pthread_mutex_lock(&d.lock);
	*flags = d.open ? 1 : 0;
	pthread_mutex_unlock(&d.lock);
	*type = FT_DEVICE_232R;
	*id = DEVICE_ID;
	*locid = 0x0111;
	strcpy(serial, sn);
	strcpy(desc, DEVICE_DESC);
	*handle = 0;                    /* 4 bytes, as d2xx.cs declares it */
	return FT_OK;
}

EXPORT FT_STATUS FT_OpenEx(const char *key, DWORD flags, FT_HANDLE *handle)
{
	char dir[PATH_MAX], sn[16];

	settings(dir, sizeof dir, sn);
	if (!key || !(flags == FT_OPEN_BY_SERIAL ? strcmp(key, sn) == 0 :
		flags == FT_OPEN_BY_DESCRIPTION && strcmp(key, DEVICE_DESC) == 0))
		return FT_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&d.lock);
	if ((strcmp(dir, d.dir) || strcmp(sn, d.serial) || !d.fram) && plug_in(dir, sn) != 0) {
		pthread_mutex_unlock(&d.lock);
		return FT_DEVICE_NOT_OPENED;
	}
	if (d.open) {
		pthread_mutex_unlock(&d.lock);
		return FT_DEVICE_NOT_OPENED;
	}
	d.open = 1;
	d.baud = 9600;
	d.parity = PARITY_NONE;
	d.read_timeout = 0;
	d.bitmode = 0;
	d.rx_len = 0;
	*handle = (FT_HANDLE)d.plugged;
	pthread_mutex_unlock(&d.lock);
	return FT_OK;
}

EXPORT FT_STATUS FT_Close(FT_HANDLE h)
{
	ENTER(h);
	d.open = 0;
	d.rx_len = 0;
	LEAVE();
}

EXPORT FT_STATUS FT_GetDeviceInfo(FT_HANDLE h, DWORD *type, DWORD *id, char *serial, char *desc,
	int reserved)
{
	(void)reserved;
	ENTER(h);
	*type = FT_DEVICE_232R;
	*id = DEVICE_ID;
	strcpy(serial, d.serial);
	strcpy(desc, DEVICE_DESC);
	LEAVE();
}

EXPORT FT_STATUS FT_ResetDevice(FT_HANDLE h)
{
	ENTER(h);
	d.rx_len = 0;
	LEAVE();
}

EXPORT FT_STATUS FT_SetBaudRate(FT_HANDLE h, DWORD baud)
{
	ENTER(h);
	d.baud = baud;
	LEAVE();
}

EXPORT FT_STATUS FT_SetDataCharacteristics(FT_HANDLE h, unsigned char bits, unsigned char stop,
	unsigned char parity)
{
	(void)bits;
	(void)stop;
	ENTER(h);
	d.parity = parity;
	LEAVE();
}

EXPORT FT_STATUS FT_SetFlowControl(FT_HANDLE h, unsigned short flow, unsigned char xon,
	unsigned char xoff)
{
	(void)flow;
	(void)xon;
	(void)xoff;
	ENTER(h);
	LEAVE();
}

EXPORT FT_STATUS FT_SetChars(FT_HANDLE h, unsigned char event, unsigned char event_on,
	unsigned char error, unsigned char error_on)
{
	(void)event;
	(void)event_on;
	(void)error;
	(void)error_on;
	ENTER(h);
	LEAVE();
}

EXPORT FT_STATUS FT_SetTimeouts(FT_HANDLE h, DWORD read_ms, DWORD write_ms)
{
	(void)write_ms;
	ENTER(h);
	d.read_timeout = read_ms;
	LEAVE();
}

EXPORT FT_STATUS FT_SetLatencyTimer(FT_HANDLE h, unsigned char ms)
{
	(void)ms;
	ENTER(h);
	LEAVE();
}

EXPORT FT_STATUS FT_SetUSBParameters(FT_HANDLE h, DWORD in_size, DWORD out_size)
{
	(void)in_size;
	(void)out_size;
	ENTER(h);
	LEAVE();
}

/* Mode 1 is asynchronous bit-bang; leaving it releases RST and TCK (pulled high). */
EXPORT FT_STATUS FT_SetBitMode(FT_HANDLE h, unsigned char mask, unsigned char mode)
{
	(void)mask;
	ENTER(h);
	d.bitmode = mode;
	if (mode != 1) pins(1, 1);
	LEAVE();
}

EXPORT FT_STATUS FT_Purge(FT_HANDLE h, DWORD mask)
{
	ENTER(h);
	if (mask & 1) d.rx_len = 0;
	LEAVE();
}

EXPORT FT_STATUS FT_GetQueueStatus(FT_HANDLE h, DWORD *rx)
{
	ENTER(h);
	*rx = (DWORD)d.rx_len;
	LEAVE();
}

/* Returns what the device has sent, waiting up to the read timeout for the rest. */
EXPORT FT_STATUS FT_Read(FT_HANDLE h, unsigned char *buf, DWORD n, DWORD *got)
{
	uint64_t deadline;
	size_t k;

	ENTER(h);
	deadline = now_ms() + d.read_timeout;
	while (d.rx_len < n && now_ms() < deadline) {
		pthread_mutex_unlock(&d.lock);
		usleep(1000);
		pthread_mutex_lock(&d.lock);
	}
	k = d.rx_len < n ? d.rx_len : n;
	memcpy(buf, d.rx, k);
	memmove(d.rx, d.rx + k, d.rx_len - k);
	d.rx_len -= k;
	*got = (DWORD)k;
	LEAVE();
}

EXPORT FT_STATUS FT_Write(FT_HANDLE h, const unsigned char *buf, DWORD n, DWORD *written)
{
	ENTER(h);
	for (DWORD i = 0; i < n; i++) host_byte(buf[i]);
	*written = n;
	LEAVE();
}

EXPORT FT_STATUS FT_GetDriverVersion(FT_HANDLE h, DWORD *version)
{
	ENTER(h);
	*version = STANDIN_VERSION;
	LEAVE();
}

/* Two arguments, as d2xx.cs declares it. */
EXPORT FT_STATUS FT_GetLibraryVersion(FT_HANDLE h, DWORD *version)
{
	(void)h;
	*version = STANDIN_VERSION;
	return FT_OK;
}
