/* Stands in for the serial-port functions of Windows' kernel32.dll that PInvokePort imports (not to be had off
 * Windows): CreateFile, CloseHandle, GetCommState, SetCommState, SetCommTimeouts, ReadFile, WriteFile and PurgeComm.
 * Each one hands its call to the managed simulated COM ports (stubs/Spectrometer/SimulatedComPorts.cs), which register
 * their callbacks here with simulated_kernel32_register. Until they do, no port opens. App/App.config maps
 * kernel32.dll to this library under Mono; Mono passes CharSet.Auto strings as UTF-8 here. */
#include <stdint.h>
#include <stddef.h>

typedef intptr_t (*open_fn)(const char *name);
typedef int32_t (*handle_fn)(intptr_t handle);
typedef int32_t (*comm_state_fn)(intptr_t handle, void *dcb, int32_t set);
typedef int32_t (*timeouts_fn)(intptr_t handle, const void *timeouts);
typedef int32_t (*transfer_fn)(intptr_t handle, void *buffer, int32_t count, int32_t *done, int32_t write);
typedef int32_t (*purge_fn)(intptr_t handle, int32_t flags);

static open_fn s_open;
static handle_fn s_close;
static comm_state_fn s_comm_state;
static timeouts_fn s_timeouts;
static transfer_fn s_transfer;
static purge_fn s_purge;

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)

void simulated_kernel32_register(open_fn open, handle_fn close, comm_state_fn comm_state, timeouts_fn timeouts,
                                 transfer_fn transfer, purge_fn purge)
{
    s_open = open;
    s_close = close;
    s_comm_state = comm_state;
    s_timeouts = timeouts;
    s_transfer = transfer;
    s_purge = purge;
}

void *CreateFile(const char *fileName, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                 int32_t flags, void *templateFile)
{
    (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)templateFile;
    return s_open != NULL && fileName != NULL ? (void *)s_open(fileName) : INVALID_HANDLE_VALUE;
}

void *CreateFileA(const char *fileName, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                  int32_t flags, void *templateFile)
{
    return CreateFile(fileName, access, share, security, disposition, flags, templateFile);
}

int32_t CloseHandle(void *handle)
{
    return s_close != NULL ? s_close((intptr_t)handle) : 0;
}

int32_t GetCommState(void *handle, void *dcb)
{
    return s_comm_state != NULL ? s_comm_state((intptr_t)handle, dcb, 0) : 0;
}

int32_t SetCommState(void *handle, void *dcb)
{
    return s_comm_state != NULL ? s_comm_state((intptr_t)handle, dcb, 1) : 0;
}

int32_t SetCommTimeouts(void *handle, const void *timeouts)
{
    return s_timeouts != NULL ? s_timeouts((intptr_t)handle, timeouts) : 0;
}

/* The handles are synchronous: an OVERLAPPED structure is not theirs, so a call that passes one fails. */
int32_t ReadFile(void *handle, void *buffer, int32_t count, int32_t *read, void *overlapped)
{
    *read = 0;
    return s_transfer != NULL && overlapped == NULL ? s_transfer((intptr_t)handle, buffer, count, read, 0) : 0;
}

int32_t WriteFile(void *handle, void *buffer, int32_t count, int32_t *written, void *overlapped)
{
    *written = 0;
    return s_transfer != NULL && overlapped == NULL ? s_transfer((intptr_t)handle, buffer, count, written, 1) : 0;
}

int32_t PurgeComm(void *handle, int32_t flags)
{
    return s_purge != NULL ? s_purge((intptr_t)handle, flags) : 0;
}
