/* Stand-in for kernel32's GetShortPathNameW, which Linux lacks; mono is started with it in LD_PRELOAD.
   Under Mono on Linux the path and the StringBuilder arrive as UTF-8 char *, the size as its capacity.
   Each part of the path that is not a valid 8.3 name is written as its alias: the allowed characters
   only, six upper-case ones, ~N (N counted among the names of that folder with the same alias) and
   an extension of three. Build: gcc -shared -fPIC -o stubs/kernel32.so stubs/kernel32.c */
#include <ctype.h>
#include <dirent.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

static int allowed(unsigned char c)
{
    return c < 128 && (isalnum(c) || (c && strchr("!#$%&'()-@^_`{}~", c)));
}

/* Fills stem (6) and ext (3) with the alias of name; returns 1 when name is already a valid 8.3 name. */
static int alias(const char *name, char *stem, char *ext)
{
    const char *dot = strrchr(name, '.'), *c;
    size_t s = 0, e = 0;
    int valid = !dot || (dot > name && strlen(dot + 1) <= 3);
    for (c = name; *c; c++) {
        if (c == dot)
            continue;
        if (!allowed(*c))
            valid = 0;
        else if (dot && c > dot) {
            if (e < 3)
                ext[e++] = toupper((unsigned char)*c);
        } else {
            if (c - name >= 8)
                valid = 0;
            if (s < 6)
                stem[s++] = toupper((unsigned char)*c);
        }
    }
    stem[s] = ext[e] = 0;
    return valid && c != name;
}

unsigned int GetShortPathNameW(const char *path, char *out, unsigned int size)
{
    char result[4096], dir[4096], part[256], stem[8], ext[4], other_stem[8], other_ext[4];
    const char *p = path;
    size_t r = 0, n;
    struct stat st;

    if (!path || stat(path, &st) != 0)
        return 0;
    while (*p) {
        n = strcspn(p, "/");
        if (n >= sizeof part || r + n + 24 >= sizeof result)
            return 0;
        memcpy(part, p, n);
        part[n] = 0;
        if (n == 0 || !strcmp(part, ".") || !strcmp(part, "..") || alias(part, stem, ext))
            r += sprintf(result + r, "%s", part);
        else {
            DIR *d;
            struct dirent *entry;
            int number = 1;
            snprintf(dir, sizeof dir, "%.*s", (int)(p - path), path);
            if ((d = opendir(p == path ? "." : dir)) != NULL) {
                while ((entry = readdir(d)) != NULL)
                    if (!alias(entry->d_name, other_stem, other_ext) && strcmp(entry->d_name, part) < 0
                        && !strcmp(stem, other_stem) && !strcmp(ext, other_ext))
                        number++;
                closedir(d);
            }
            r += sprintf(result + r, "%s~%d%s%s", stem, number, *ext ? "." : "", ext);
        }
        p += n;
        if (*p == '/')
            result[r++] = *p++;
    }
    result[r] = 0;
    if (r + 1 > size)
        return r + 1;
    memcpy(out, result, r + 1);
    return r;
}
