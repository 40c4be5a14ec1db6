/*
 * Stand-in for the kernel32.dll calls that GALVENIX.IO.SmartCard makes (built into libkernel32.so,
 * which Mono finds for [DllImport("kernel32.dll")]): LoadLibrary, GetProcAddress, FreeLibrary and
 * GetLastError, handed on to dlopen/dlsym/dlclose. A module name "Name.dll" is looked for as
 * libname.so, first in this library's own folder (the program's folder), then on the loader's path.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>

#define ERROR_INVALID_HANDLE    6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MOD_NOT_FOUND     126
#define ERROR_PROC_NOT_FOUND    127

#define MAX_MODULES 16

static __thread uint32_t lastError;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct
{
    void *handle;
    int count;
} modules[MAX_MODULES];

/* The slot of a module handle that LoadLibraryA handed out, or -1. */
static int slotOf(void *handle)
{
    int i;
    for (i = 0; i < MAX_MODULES; i++)
    {
        if (handle != NULL && modules[i].handle == handle)
        {
            return i;
        }
    }
    return -1;
}

void *LoadLibraryA(const char *lpLibFileName)
{
    char file[PATH_MAX], path[PATH_MAX];
    const char *name, *slash;
    size_t length, i;
    Dl_info self;
    void *handle = NULL;
    int slot;

    if (lpLibFileName == NULL)
    {
        lastError = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    name = lpLibFileName;
    if ((slash = strrchr(name, '\\')) != NULL || (slash = strrchr(name, '/')) != NULL)
    {
        name = slash + 1;
    }
    length = strlen(name);
    if (length > 4 && strcasecmp(name + length - 4, ".dll") == 0)
    {
        length -= 4;
    }
    if (length + 7 > sizeof file)
    {
        lastError = ERROR_MOD_NOT_FOUND;
        return NULL;
    }
    strcpy(file, "lib");
    for (i = 0; i < length; i++)
    {
        file[3 + i] = (char)tolower((unsigned char)name[i]);
    }
    strcpy(file + 3 + length, ".so");

    if (dladdr((void *)LoadLibraryA, &self) && self.dli_fname != NULL && strrchr(self.dli_fname, '/') != NULL)
    {
        size_t folder = (size_t)(strrchr(self.dli_fname, '/') - self.dli_fname) + 1;
        if (folder + strlen(file) < sizeof path)
        {
            memcpy(path, self.dli_fname, folder);
            strcpy(path + folder, file);
            handle = dlopen(path, RTLD_NOW);
        }
    }
    if (handle == NULL)
    {
        handle = dlopen(file, RTLD_NOW);
    }
    if (handle == NULL)
    {
        lastError = ERROR_MOD_NOT_FOUND;
        return NULL;
    }

    pthread_mutex_lock(&lock);
    slot = slotOf(handle);
    for (i = 0; slot < 0 && i < MAX_MODULES; i++)
    {
        if (modules[i].handle == NULL)
        {
            slot = (int)i;
        }
    }
    if (slot >= 0)
    {
        modules[slot].handle = handle;
        modules[slot].count++;
    }
    pthread_mutex_unlock(&lock);
    if (slot < 0)
    {
        dlclose(handle);
        lastError = ERROR_MOD_NOT_FOUND;
        return NULL;
    }
    return handle;
}

void *GetProcAddress(void *hModule, const char *lpProcName)
{
    void *address;
    int known;

    pthread_mutex_lock(&lock);
    known = slotOf(hModule) >= 0;
    pthread_mutex_unlock(&lock);
    if (!known)
    {
        lastError = ERROR_INVALID_HANDLE;
        return NULL;
    }
    address = lpProcName != NULL ? dlsym(hModule, lpProcName) : NULL;
    if (address == NULL)
    {
        lastError = ERROR_PROC_NOT_FOUND;
    }
    return address;
}

int32_t FreeLibrary(void *hLibModule)
{
    int slot;

    pthread_mutex_lock(&lock);
    slot = slotOf(hLibModule);
    if (slot >= 0 && --modules[slot].count == 0)
    {
        modules[slot].handle = NULL;
    }
    pthread_mutex_unlock(&lock);
    if (slot < 0)
    {
        lastError = ERROR_INVALID_HANDLE;
        return 0;
    }
    dlclose(hLibModule);
    return 1;
}

uint32_t GetLastError(void)
{
    return lastError;
}
