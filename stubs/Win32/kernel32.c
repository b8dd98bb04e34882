/*
 * Stand-in for the few kernel32.dll calls that the program's jobs reach under Mono
 * (Windows' own DLL does not exist here): dynamic library loading over dlopen/dlsym and
 * the free space of a disk over statvfs. Mapped to libkernel32shim.so by the <dllmap>
 * lines of each assembly's .dll.config.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <sys/statvfs.h>

void *LoadLibrary(const char *name)
{
    return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : 0;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}

/* A path with no root here (a drive letter) falls back to the current directory's disk. */
int GetDiskFreeSpaceEx(const char *path, uint64_t *freeForCaller, uint64_t *total, uint64_t *totalFree)
{
    struct statvfs st;
    if (statvfs(path && path[0] ? path : ".", &st) != 0 && statvfs(".", &st) != 0)
        return 0;
    *freeForCaller = (uint64_t)st.f_bavail * st.f_frsize;
    *total = (uint64_t)st.f_blocks * st.f_frsize;
    *totalFree = (uint64_t)st.f_bfree * st.f_frsize;
    return 1;
}
