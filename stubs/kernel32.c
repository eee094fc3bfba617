/*
 * Stand-in for the two KERNEL32.DLL functions that Config/IniConfig.cs calls, GetPrivateProfileStringW and
 * WritePrivateProfileStringW, so that DemoSF keeps its settings in DemoSF.ini when it runs under Mono on Linux.
 * Mono resolves kernel32 imports from the process's own symbols; stubs/run preloads this library (LD_PRELOAD).
 * The file is UTF-16LE with a BOM, as IniConfig creates it; a file without BOM is read and written as 8-bit text.
 * Only the non-null arguments that IniConfig passes are handled.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar; /* a UTF-16 unit, as Mono marshals CharSet.Unicode strings */

struct spot
{
    int section, key;
    size_t line_start, line_end, value_start, value_end, insert;
};

static size_t wlen(const wchar *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return n;
}

static int same(const wchar *a, size_t an, const wchar *b, size_t bn)
{
    size_t i;
    if (an != bn)
        return 0;
    for (i = 0; i < an; i++)
    {
        wchar x = a[i] >= 'A' && a[i] <= 'Z' ? a[i] + 32 : a[i];
        wchar y = b[i] >= 'A' && b[i] <= 'Z' ? b[i] + 32 : b[i];
        if (x != y)
            return 0;
    }
    return 1;
}

static void trim(const wchar *t, size_t *s, size_t *e)
{
    while (*s < *e && (t[*s] == ' ' || t[*s] == '\t'))
        (*s)++;
    while (*e > *s && (t[*e - 1] == ' ' || t[*e - 1] == '\t' || t[*e - 1] == '\r'))
        (*e)--;
}

static char *utf8(const wchar *w)
{
    char *out = malloc(wlen(w) * 3 + 1), *o = out;
    for (; *w; w++)
    {
        uint32_t c = *w;
        if (c >= 0xd800 && c < 0xdc00 && w[1] >= 0xdc00 && w[1] < 0xe000)
        {
            c = 0x10000 + ((c - 0xd800) << 10) + (*++w - 0xdc00);
            *o++ = 0xf0 | (c >> 18);
            *o++ = 0x80 | ((c >> 12) & 0x3f);
        }
        else if (c >= 0x800)
            *o++ = 0xe0 | (c >> 12);
        if (c >= 0x800)
            *o++ = 0x80 | ((c >> 6) & 0x3f);
        else if (c >= 0x80)
            *o++ = 0xc0 | (c >> 6);
        *o++ = c >= 0x80 ? 0x80 | (c & 0x3f) : c;
    }
    *o = 0;
    return out;
}

/* Reads the whole file as UTF-16 units; a missing file reads as empty 8-bit text. */
static wchar *load(const wchar *file, size_t *n, int *unicode)
{
    char *path = utf8(file);
    FILE *f = fopen(path, "rb");
    unsigned char *raw = NULL;
    wchar *t;
    size_t size = 0, i;
    free(path);
    if (f)
    {
        fseek(f, 0, SEEK_END);
        size = ftell(f);
        fseek(f, 0, SEEK_SET);
        raw = malloc(size + 1);
        size = fread(raw, 1, size, f);
        fclose(f);
    }
    *unicode = size >= 2 && raw[0] == 0xff && raw[1] == 0xfe;
    *n = *unicode ? (size - 2) / 2 : size;
    t = malloc((*n + 1) * sizeof(wchar));
    for (i = 0; i < *n; i++)
        t[i] = *unicode ? raw[2 + 2 * i] | raw[3 + 2 * i] << 8 : raw[i];
    free(raw);
    return t;
}

/* Finds the section, the key's line and value in it, and the end of the section's last non-blank line. */
static void find(const wchar *t, size_t n, const wchar *section, const wchar *key, struct spot *p)
{
    size_t pos = 0;
    int in = 0;
    memset(p, 0, sizeof *p);
    while (pos < n)
    {
        size_t start = pos, end = pos, s, e, eq;
        while (end < n && t[end] != '\n')
            end++;
        pos = end < n ? end + 1 : n;
        s = start;
        e = end;
        trim(t, &s, &e);
        if (s < e && t[s] == '[')
        {
            size_t a = s + 1, b = a;
            while (b < e && t[b] != ']')
                b++;
            trim(t, &a, &b);
            in = same(t + a, b - a, section, wlen(section));
            if (in)
            {
                p->section = 1;
                p->insert = pos;
            }
        }
        else if (in && s < e)
        {
            p->insert = pos;
            for (eq = s; eq < e && t[eq] != '='; eq++)
                ;
            if (!p->key && eq < e)
            {
                size_t ks = s, ke = eq;
                trim(t, &ks, &ke);
                if (same(t + ks, ke - ks, key, wlen(key)))
                {
                    p->key = 1;
                    p->line_start = start;
                    p->line_end = end > start && t[end - 1] == '\r' ? end - 1 : end;
                    p->value_start = eq + 1;
                    p->value_end = e;
                    trim(t, &p->value_start, &p->value_end);
                }
            }
        }
    }
}

int GetPrivateProfileStringW(const wchar *section, const wchar *key, const wchar *def, wchar *buffer, int size,
                             const wchar *file)
{
    size_t n, len;
    int unicode;
    struct spot p;
    wchar *t = load(file, &n, &unicode);
    const wchar *value = def;
    find(t, n, section, key, &p);
    len = wlen(def);
    if (p.key)
    {
        value = t + p.value_start;
        len = p.value_end - p.value_start;
    }
    if (size <= 0)
        len = 0;
    else
    {
        if (len > (size_t)size - 1)
            len = size - 1;
        memcpy(buffer, value, len * sizeof(wchar));
        buffer[len] = 0;
    }
    free(t);
    return (int)len;
}

static void put(wchar **o, const wchar *s, size_t n)
{
    memcpy(*o, s, n * sizeof(wchar));
    *o += n;
}

static void puts_ascii(wchar **o, const char *s)
{
    while (*s)
        *(*o)++ = (unsigned char)*s++;
}

int WritePrivateProfileStringW(const wchar *section, const wchar *key, const wchar *value, const wchar *file)
{
    size_t n, from, to, i, total;
    int unicode, ok;
    struct spot p;
    wchar *t = load(file, &n, &unicode), *out, *o;
    char *path;
    FILE *f;
    find(t, n, section, key, &p);
    from = to = p.key ? p.line_start : p.section ? p.insert : n;
    if (p.key)
        to = p.line_end;
    out = o = malloc((n + wlen(section) + wlen(key) + wlen(value) + 16) * sizeof(wchar));
    put(&o, t, from);
    if (!p.key && from > 0 && t[from - 1] != '\n')
        puts_ascii(&o, "\r\n");
    if (!p.section)
    {
        puts_ascii(&o, "[");
        put(&o, section, wlen(section));
        puts_ascii(&o, "]\r\n");
    }
    put(&o, key, wlen(key));
    puts_ascii(&o, "=");
    put(&o, value, wlen(value));
    if (!p.key)
        puts_ascii(&o, "\r\n");
    put(&o, t + to, n - to);
    total = o - out;

    path = utf8(file);
    f = fopen(path, "wb");
    free(path);
    ok = f != NULL;
    if (f)
    {
        if (unicode)
            fputs("\xff\xfe", f);
        for (i = 0; i < total; i++)
        {
            if (unicode)
                fputc(out[i] & 0xff, f);
            fputc(unicode ? out[i] >> 8 : out[i] < 0x100 ? out[i] : '?', f);
        }
        ok = fclose(f) == 0;
    }
    free(out);
    free(t);
    return ok;
}
