/* Stand-in for Windows' kernel32.dll loader entries that TORBENIX.Function (NativeMethods) calls to load the
 * encoder library: LoadLibrary, GetProcAddress and FreeLibrary, handed on to this machine's loader
 * (dlopen, dlsym, dlclose). A library named "<dir>/<name>.dll" is loaded as "<dir>/lib<name>.so", the name
 * Mono gives a "<name>.dll" it imports. Built to libkernel32.so, which Mono loads for "kernel32.dll". */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

void *LoadLibrary(const char *name)
{
    char path[4096];
    const char *slash = strrchr(name, '/'), *file = slash ? slash + 1 : name;
    size_t len = strlen(file);
    if (len > 4 && strcasecmp(file + len - 4, ".dll") == 0) {
        snprintf(path, sizeof path, "%.*slib%.*s.so", (int)(file - name), name, (int)(len - 4), file);
        name = path;
    }
    return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
