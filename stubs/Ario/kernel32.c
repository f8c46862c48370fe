/* Stand-in for Windows' kernel32 LoadLibrary, which Ario.cs calls to load its native modules.
 * Windows' semantics: a bare name is searched for in each folder of the process PATH (the
 * managed process environment, which Ario's static constructor extends with
 * Application.dataPath/Plugins), trying NAME, libNAME.so and NAME.so. The module is loaded
 * RTLD_GLOBAL, so later DllImports of the same name bind to this copy (matched by soname). */
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef char *(*env_reader)(const char *name);
static env_reader reader;

/* Registered by the engine stand-in so that PATH is read from the managed environment. */
void Kernel32_SetEnvironmentReader(env_reader r) { reader = r; }

void *LoadLibrary(const char *name)
{
    if (name == NULL || *name == 0) return NULL;
    if (strchr(name, '/')) return dlopen(name, RTLD_NOW | RTLD_GLOBAL);
    char *managed = reader ? reader("PATH") : NULL;
    const char *path = managed ? managed : getenv("PATH");
    void *handle = NULL;
    if (path) {
        char *copy = strdup(path), *save = NULL;
        for (char *dir = strtok_r(copy, ":", &save); dir && !handle; dir = strtok_r(NULL, ":", &save)) {
            const char *forms[] = { "%s/%s", "%s/lib%s.so", "%s/%s.so" };
            for (int i = 0; i < 3 && !handle; i++) {
                char full[4096];
                snprintf(full, sizeof full, forms[i], dir, name);
                handle = dlopen(full, RTLD_NOW | RTLD_GLOBAL);
            }
        }
        free(copy);
    }
    if (managed) free(managed);
    return handle;
}
