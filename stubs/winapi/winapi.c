/* Stand-in for the Windows host (advapi32 service manager, kernel32 volume manager's DOS device names, drive types, named mutexes, memory and disk figures, Beep,
 * kernel32 file sizes and cluster sizes, shlwapi PathIsNetworkPath,
 * winmm sndPlaySound, shell32 IsUserAnAdmin, user32 SetCursorPos, kernel32 GetCurrentThreadId, user32 SetWindowsHookEx,
 * UnhookWindowsHookEx, and user32 IsChild, GetWindowRect, PostMessage, ShowWindow on Mono's WinForms windows) for programs run under Mono:
 * exports only the functions the code calls. The services and drives it knows come from winapi.ini (beside this library, or the file
 * named by WINAPI_INI): "service NAME STATE" (stopped/running) and "drive LETTER TARGET" lines.
 * A started service or a removed drive letter holds for the life of the process.
 * Errors are set as Windows codes in errno, where Mono's SetLastError reads them. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef uint16_t WCHAR;
#define MAXN 64
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_ALREADY_EXISTS 183
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4

struct service { char name[128]; uint32_t state; };
struct drive { char letter; char target[256]; int present; };
typedef struct { uint32_t type, state, accepted, exit, specific, checkpoint, hint; } SERVICE_STATUS;

static struct service services[MAXN];
static struct drive drives[26];
static int nservices, loaded;
static uint32_t last_error;
static char manager;  /* the one service-manager handle */

static int fail(uint32_t code) { last_error = code; errno = (int)code; return 0; }

static void narrow(const WCHAR *w, char *out, size_t max) {
	size_t i = 0;
	for (; w && w[i] && i + 1 < max; i++) out[i] = w[i] < 128 ? (char)w[i] : '?';
	out[i] = 0;
}

static void load(void) {
	char path[1024], kind[16], a[128], b[256], line[512];
	const char *env = getenv("WINAPI_INI");
	Dl_info info;
	FILE *f;
	if (loaded) return;
	loaded = 1;
	if (env) snprintf(path, sizeof path, "%s", env);
	else if (dladdr((void *)load, &info) && info.dli_fname) {
		snprintf(path, sizeof path, "%s", info.dli_fname);
		char *slash = strrchr(path, '/');
		strcpy(slash ? slash + 1 : path, "winapi.ini");
	} else return;
	if (!(f = fopen(path, "r"))) return;
	while (fgets(line, sizeof line, f)) {
		if (line[0] == '#' || sscanf(line, "%15s %127s %255s", kind, a, b) != 3) continue;
		if (!strcmp(kind, "service") && nservices < MAXN) {
			snprintf(services[nservices].name, sizeof services[0].name, "%s", a);
			services[nservices++].state = strcasecmp(b, "running") ? SERVICE_STOPPED : SERVICE_RUNNING;
		} else if (!strcmp(kind, "drive")) {
			int i = (a[0] | 0x20) - 'a';
			if (i >= 0 && i < 26) { drives[i].letter = (char)('A' + i); snprintf(drives[i].target, sizeof drives[i].target, "%s", b); drives[i].present = 1; }
		}
	}
	fclose(f);
}

/* advapi32 */
void *OpenSCManagerW(const WCHAR *machine, const WCHAR *database, uint32_t access) { load(); return &manager; }

void *OpenServiceW(void *scm, const WCHAR *name, uint32_t access) {
	char n[128];
	narrow(name, n, sizeof n);
	for (int i = 0; i < nservices; i++)
		if (!strcasecmp(services[i].name, n)) return &services[i];
	fail(ERROR_SERVICE_DOES_NOT_EXIST);
	return NULL;
}

int StartServiceW(void *h, uint32_t argc, const WCHAR **argv) {
	struct service *s = h;
	if (s->state == SERVICE_RUNNING) return fail(ERROR_SERVICE_ALREADY_RUNNING);
	s->state = SERVICE_RUNNING;
	return 1;
}

int QueryServiceStatus(void *h, SERVICE_STATUS *st) {
	struct service *s = h;
	memset(st, 0, sizeof *st);
	st->type = 0x10;
	st->state = s->state;
	return 1;
}

int CloseServiceHandle(void *h) { return 1; }

/* kernel32 */
uint32_t GetLastError(void) { return last_error; }

uint32_t GetLogicalDrives(void) {
	uint32_t mask = 0;
	load();
	for (int i = 0; i < 26; i++) if (drives[i].present) mask |= 1u << i;
	return mask;
}

static int drive_index(const WCHAR *name) {
	int i = name ? (name[0] | 0x20) - 'a' : -1;
	return (i >= 0 && i < 26 && name[1] == ':' && name[2] == 0) ? i : -1;
}

uint32_t QueryDosDeviceW(const WCHAR *name, WCHAR *target, uint32_t max) {
	int i;
	size_t n;
	load();
	i = drive_index(name);
	if (i < 0 || !drives[i].present) return fail(ERROR_FILE_NOT_FOUND);
	n = strlen(drives[i].target);
	if (n + 2 > max) return fail(ERROR_INSUFFICIENT_BUFFER);
	for (size_t k = 0; k < n; k++) target[k] = (WCHAR)(unsigned char)drives[i].target[k];
	target[n] = target[n + 1] = 0;
	return (uint32_t)(n + 2);
}

#define DDD_REMOVE_DEFINITION 2
#define DDD_EXACT_MATCH_ON_REMOVE 4
int DefineDosDeviceW(uint32_t flags, const WCHAR *name, const WCHAR *target) {
	char t[256];
	int i;
	load();
	i = drive_index(name);
	narrow(target, t, sizeof t);
	if (i < 0) return fail(ERROR_FILE_NOT_FOUND);
	if (flags & DDD_REMOVE_DEFINITION) {
		if (!drives[i].present || ((flags & DDD_EXACT_MATCH_ON_REMOVE) && strcmp(drives[i].target, t)))
			return fail(ERROR_FILE_NOT_FOUND);
		drives[i].present = 0;
		return 1;
	}
	if (drives[i].present) return fail(ERROR_ALREADY_EXISTS);
	snprintf(drives[i].target, sizeof drives[i].target, "%s", t);
	drives[i].present = 1;
	return 1;
}

/* GetDriveType (the file dialogs' drive icons): a drive letter of winapi.ini is a fixed disk; a
 * Unix mount point (Mono's logical drives) is typed by its file system in /proc/mounts. */
#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_REMOVABLE 2
#define DRIVE_FIXED 3
#define DRIVE_REMOTE 4
#define DRIVE_CDROM 5
#define DRIVE_RAMDISK 6
uint32_t GetDriveType(const char *root) {
	char dir[512], fs[64], line[1024];
	FILE *f;
	uint32_t type = DRIVE_NO_ROOT_DIR;
	load();
	if (!root || !root[0]) return DRIVE_NO_ROOT_DIR;
	if (root[1] == ':') {
		int i = (root[0] | 0x20) - 'a';
		return i >= 0 && i < 26 && drives[i].present ? DRIVE_FIXED : DRIVE_NO_ROOT_DIR;
	}
	if (!(f = fopen("/proc/mounts", "r"))) return access(root, F_OK) ? DRIVE_NO_ROOT_DIR : DRIVE_FIXED;
	while (fgets(line, sizeof line, f)) {
		if (sscanf(line, "%*s %511s %63s", dir, fs) != 2) continue;
		size_t n = strlen(dir);
		if (strcmp(dir, root) && !(strncmp(dir, root, n) == 0 && root[n] == '/' && root[n + 1] == 0)) continue;
		if (!strcmp(fs, "iso9660") || !strcmp(fs, "udf")) type = DRIVE_CDROM;
		else if (!strcmp(fs, "nfs") || !strcmp(fs, "nfs4") || !strcmp(fs, "cifs") || !strcmp(fs, "smb3")) type = DRIVE_REMOTE;
		else if (!strcmp(fs, "tmpfs") || !strcmp(fs, "ramfs")) type = DRIVE_RAMDISK;
		else if (!strcmp(fs, "vfat") || !strcmp(fs, "exfat")) type = DRIVE_REMOVABLE;
		else type = DRIVE_FIXED;
	}
	fclose(f);
	if (type == DRIVE_NO_ROOT_DIR && !access(root, F_OK)) type = DRIVE_FIXED;
	return type;
}

/* winmm sndPlaySound (alarm sounds, the sound chooser's "play"): no sound device here; a sound is
 * "played" when the file is a RIFF WAVE file, NULL stops (nothing is playing). */
int sndPlaySound(const char *name, uint32_t flags) {
	char head[12];
	FILE *f;
	size_t n;
	if (!name) return 1;
	if (!(f = fopen(name, "rb"))) return 0;
	n = fread(head, 1, sizeof head, f);
	fclose(f);
	return n == sizeof head && !memcmp(head, "RIFF", 4) && !memcmp(head + 8, "WAVE", 4);
}

/* shell32 */
int IsUserAnAdmin(void) { return geteuid() == 0; }
/* kernel32 for the plate-recognition suite (Alrelin.BL.WinApi Mutex, Memory, Beeper) */
#include <sys/statvfs.h>
#include <sys/sysinfo.h>
#define ERROR_ALREADY_EXISTS 183
static char mutex_names[16][260];
static int nmutexes;
/* a named mutex of this process: a second CreateMutex of the same name reports ERROR_ALREADY_EXISTS */
int CreateMutex(void *attributes, int initialOwner, const char *name) {
	last_error = 0; errno = 0;
	if (!name) return 1;
	for (int i = 0; i < nmutexes; i++)
		if (!strcmp(mutex_names[i], name)) { last_error = errno = ERROR_ALREADY_EXISTS; return i + 1; }
	if (nmutexes < 16) snprintf(mutex_names[nmutexes++], 260, "%s", name);
	return nmutexes;
}
int GetDiskFreeSpaceEx(const char *dir, uint64_t *avail, uint64_t *total, uint64_t *free_) {
	struct statvfs s;
	if (statvfs(dir && *dir ? dir : "/", &s) != 0) return fail(3 /* ERROR_PATH_NOT_FOUND */);
	if (avail) *avail = (uint64_t)s.f_bavail * s.f_frsize;
	if (total) *total = (uint64_t)s.f_blocks * s.f_frsize;
	if (free_) *free_ = (uint64_t)s.f_bfree * s.f_frsize;
	return 1;
}
/* SIZE_T figures: pointer-sized, as kernel32's MEMORYSTATUS has them */
typedef struct { uint32_t length, load; size_t totalPhys, availPhys, totalPage, availPage, totalVirt, availVirt; } MEMORYSTATUS;
void GlobalMemoryStatus(MEMORYSTATUS *m) {
	struct sysinfo si;
	if (!m || sysinfo(&si) != 0) return;
	uint64_t unit = si.mem_unit ? si.mem_unit : 1, tot = si.totalram * unit, fre = si.freeram * unit;
	m->totalPhys = tot > SIZE_MAX ? SIZE_MAX : (size_t)tot;
	m->availPhys = fre > SIZE_MAX ? SIZE_MAX : (size_t)fre;
	m->load = tot ? (uint32_t)(100 - fre * 100 / tot) : 0;
	m->totalPage = m->totalPhys; m->availPage = m->availPhys; m->totalVirt = m->totalPhys; m->availVirt = m->availPhys;
}
/* no speaker: the beep is not heard */
int Beep(uint32_t freq, uint32_t duration) { return 1; }
/* The archive folder walk (vi.Storage FileSystem/FileInfoHelper): a segment file's size on disk is its size rounded up to
 * whole clusters of its volume; a network path gets its plain length instead. */
#include <sys/stat.h>
#define ERROR_PATH_NOT_FOUND 3
#define INVALID_FILE_SIZE 0xFFFFFFFFu
#include <dirent.h>
/* Windows' file names are case-blind (the folder walk keys them in lower case): a path not found as written is
 * looked up a component at a time ignoring case */
static int stat_nocase(const char *name, struct stat *st) {
	char path[4096], *p, *slash;
	if (stat(name, st) == 0) return 0;
	if (name[0] != '/' || strlen(name) >= sizeof path) return -1;
	snprintf(path, sizeof path, "%s", name);
	for (p = path + 1; *p; p = slash + 1) {
		slash = strchr(p, '/');
		if (slash) *slash = 0;
		struct stat s;
		if (stat(path, &s) != 0) {
			DIR *d;
			struct dirent *e;
			p[-1] = 0;
			d = opendir(p - 1 == path ? "/" : path);
			p[-1] = '/';
			if (!d) return -1;
			while ((e = readdir(d)) && strcasecmp(e->d_name, p)) ;
			if (e && strlen(e->d_name) == strlen(p)) memcpy(p, e->d_name, strlen(p));
			closedir(d);
			if (!e) return -1;
		}
		if (!slash) break;
		*slash = '/';
	}
	return stat(path, st);
}
uint32_t GetCompressedFileSize(const char *name, uint32_t *high) {
	struct stat st;
	if (!name || stat_nocase(name, &st) != 0) { fail(ERROR_FILE_NOT_FOUND); return INVALID_FILE_SIZE; }
	last_error = 0;
	if (high) *high = (uint32_t)((uint64_t)st.st_size >> 32);
	return (uint32_t)st.st_size;
}
/* a cluster is the volume's fragment size, told as 512-byte sectors where it divides */
int GetDiskFreeSpace(const char *root, uint32_t *sectorsPerCluster, uint32_t *bytesPerSector, uint32_t *freeClusters, uint32_t *totalClusters) {
	struct statvfs s;
	if (statvfs(root && *root ? root : "/", &s) != 0) return fail(ERROR_PATH_NOT_FOUND);
	uint32_t sector = s.f_frsize % 512 == 0 ? 512 : (uint32_t)s.f_frsize;
	if (sectorsPerCluster) *sectorsPerCluster = (uint32_t)(s.f_frsize / sector);
	if (bytesPerSector) *bytesPerSector = sector;
	if (freeClusters) *freeClusters = s.f_bavail > 0xFFFFFFFFu ? 0xFFFFFFFFu : (uint32_t)s.f_bavail;
	if (totalClusters) *totalClusters = s.f_blocks > 0xFFFFFFFFu ? 0xFFFFFFFFu : (uint32_t)s.f_blocks;
	return 1;
}
/* shlwapi: a UNC path (\\server\share), or a path on a network file system mounted here (the mount in /proc/mounts
 * that holds it, as GetDriveType types them) */
int PathIsNetworkPath(const char *path) {
	char dir[512], fs[64], line[1024], best[64] = "";
	size_t bestn = 0;
	FILE *f;
	if (!path || !path[0]) return 0;
	if ((path[0] == '\\' || path[0] == '/') && path[1] == path[0]) return 1;
	if (path[0] != '/' || !(f = fopen("/proc/mounts", "r"))) return 0;
	while (fgets(line, sizeof line, f)) {
		if (sscanf(line, "%*s %511s %63s", dir, fs) != 2) continue;
		size_t n = strlen(dir);
		if (strncmp(path, dir, n) || (n > 1 && path[n] && path[n] != '/') || n < bestn) continue;
		bestn = n;
		snprintf(best, sizeof best, "%s", fs);
	}
	fclose(f);
	return !strcmp(best, "nfs") || !strcmp(best, "nfs4") || !strcmp(best, "cifs") || !strcmp(best, "smb3");
}
/* user32 SetCursorPos (ВидеоКлиент PTZLogic centres the pointer on the steered cell): the pointer of the X display the
 * program draws on ($DISPLAY) is moved there, through libX11 (loaded when first asked; no display: fails). As on Windows,
 * the move is done when the call returns (XSync: the program's own connection may ask for the pointer at once). */
int SetCursorPos(int x, int y) {
	static void *x11, *dpy;
	static void *(*open_display)(const char *);
	static unsigned long (*root_window)(void *);
	static int (*warp)(void *, unsigned long, unsigned long, int, int, unsigned, unsigned, int, int), (*sync)(void *, int);
	if (!dpy) {
		if (!x11 && !(x11 = dlopen("libX11.so.6", RTLD_NOW))) return 0;
		open_display = dlsym(x11, "XOpenDisplay");
		root_window = dlsym(x11, "XDefaultRootWindow");
		warp = dlsym(x11, "XWarpPointer");
		sync = dlsym(x11, "XSync");
		if (!open_display || !root_window || !warp || !sync || !(dpy = open_display(NULL))) return 0;
	}
	warp(dpy, 0, root_window(dpy), 0, 0, 0, 0, x, y);
	sync(dpy, 0);
	return 1;
}
/* kernel32 GetCurrentThreadId (ListViewEx MyMenu's thread mouse hook): the calling thread's id */
#include <sys/syscall.h>
uint32_t GetCurrentThreadId(void) { return (uint32_t)syscall(SYS_gettid); }
/* user32 SetWindowsHookEx, UnhookWindowsHookEx (ListViewEx MyMenu, while a submenu's ContextMenu is open): X gives no hook into
 * a program's own message loop, so the hook is not installed (its procedure is never called); it still gets a handle of
 * its own, and its removal succeeds */
static uintptr_t hooks;
void *SetWindowsHookEx(int id, void *proc, void *instance, uint32_t thread) { return proc ? (void *)++hooks : NULL; }
int UnhookWindowsHookEx(void *hook) { return hook != NULL && (uintptr_t)hook <= hooks; }
/* user32 calls on windows (ListViewEx's drop-down editors, Alrelin.AppFramework ViewOptionsStorage, Alrelin.AutoClient FormMain): under Mono a window
 * handle is one of Mono's WinForms windows, so the answer comes from Mono's own window layer, the static methods of
 * System.Windows.Forms.XplatUI, called through Mono's embedding functions. Gives 1 when the method ran and copies its
 * result (when it has one) to result. */
static int xplatui(const char *name, int nargs, void **args, void *result, size_t size) {
	static void *klass, *(*method_of)(void *, const char *, int), *(*invoke)(void *, void *, void **, void **), *(*unbox)(void *);
	void *method, *r, *exc = NULL;
	if (!klass) {
		void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
		void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
		void *image = image_loaded ? image_loaded("System.Windows.Forms") : NULL;
		method_of = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
		invoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
		unbox = dlsym(RTLD_DEFAULT, "mono_object_unbox");
		if (!image || !class_from_name || !method_of || !invoke || !unbox || !(klass = class_from_name(image, "System.Windows.Forms", "XplatUI"))) return 0;
	}
	if (!(method = method_of(klass, name, nargs))) return 0;
	r = invoke(method, NULL, args, &exc);
	if (exc) return 0;
	if (result && r) memcpy(result, unbox(r), size);
	return 1;
}
/* IsChild: the parent chain of the tested window (owners are not parents) */
int IsChild(intptr_t parent, intptr_t child) {
	uint8_t owner = 0;
	void *args[2] = { &child, &owner };
	while (child && xplatui("GetParent", 2, args, &child, sizeof child))
		if (child && child == parent) return 1;
	return 0;
}
/* GetWindowRect: the window's place in its parent's client area (a top-level window's on the screen), turned into
 * screen coordinates, and its whole size */
typedef struct { int32_t left, top, right, bottom; } RECT;
int GetWindowRect(intptr_t window, RECT *rect) {
	intptr_t parent = 0;
	uint8_t owner = 0, toplevel;
	int32_t x, y, width, height, cw, ch;
	void *p[2] = { &window, &owner }, *pos[8] = { &window, &toplevel, &x, &y, &width, &height, &cw, &ch }, *screen[3] = { &parent, &x, &y };
	if (!window || !rect || !xplatui("GetParent", 2, p, &parent, sizeof parent)) return 0;
	toplevel = parent == 0;
	if (!xplatui("GetWindowPos", 8, pos, NULL, 0) || (parent && !xplatui("ClientToScreen", 3, screen, NULL, 0))) return 0;
	rect->left = x; rect->top = y; rect->right = x + width; rect->bottom = y + height;
	return 1;
}
/* PostMessage: into the window's message queue */
int PostMessage(intptr_t window, int32_t msg, intptr_t wparam, intptr_t lparam) {
	uint8_t posted = 0;
	void *args[4] = { &window, &msg, &wparam, &lparam };
	return xplatui("PostMessage", 4, args, &posted, 1) && posted;
}
/* ShowWindow: SW_SHOWMAXIMIZED maximizes; SW_SHOWMINIMIZED, SW_MINIMIZE, SW_SHOWMINNOACTIVE and SW_FORCEMINIMIZE
 * minimize; SW_SHOWNORMAL and SW_RESTORE give the normal state; SW_HIDE hides and the others show the window */
int ShowWindow(intptr_t window, int cmd) {
	int32_t state = cmd == 3 ? 2 : cmd == 2 || cmd == 6 || cmd == 7 || cmd == 11 ? 1 : 0;
	uint8_t visible = cmd != 0, activate = cmd != 0 && cmd != 4 && cmd != 7 && cmd != 8;
	void *show[3] = { &window, &visible, &activate }, *set[2] = { &window, &state };
	if (cmd == 1 || cmd == 2 || cmd == 3 || cmd == 6 || cmd == 7 || cmd == 9 || cmd == 11) return xplatui("SetWindowState", 2, set, NULL, 0);
	return xplatui("SetVisible", 3, show, NULL, 0);
}
