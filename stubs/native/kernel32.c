/*
 * Stand-in for Windows' DLL loader (kernel32.dll): the four calls the code imports to load a
 * vendor DLL and bind its exports by name, over dlopen/dlsym/dlclose. Mono maps kernel32.dll
 * to this library through each assembly's .dll.config.
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *path)
{
    return path ? dlopen(path, RTLD_NOW | RTLD_LOCAL) : NULL;
}

void *GetProcAddress(void *lib, const char *name)
{
    return (lib && name) ? dlsym(lib, name) : NULL;
}

int FreeLibrary(void *lib)
{
    return lib && dlclose(lib) == 0;
}

int UnmapViewOfFile(void *lib)
{
    (void)lib;
    return 0;
}
