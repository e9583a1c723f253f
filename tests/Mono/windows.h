/* The Windows names stubs/Adjunct/adjunct.c uses, so that it builds for the Linux test host (see
   AdjunctForMono in CyviVex.Tests.csproj). Test build only. wchar_t is 16-bit as on Windows, the
   UTF-16 that Mono passes for CharSet.Unicode, so the C headers come first and the wide string
   functions the keystore uses are the 16-bit ones below. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <wchar.h>
typedef int BOOL;
#define TRUE 1
#define FALSE 0
#define MAX_PATH 260
#define __declspec(x) __attribute__((visibility("default")))
#define __cdecl
#define __stdcall
#define ERROR_OPEN_FAILED 110
#define ERROR_WRITE_FAULT 29
#define ERROR_NOT_FOUND 1168
#define ERROR_INSUFFICIENT_BUFFER 122
#define wchar_t unsigned short
#define wcslen utf16_len
#define wcscmp utf16_cmp
#define wcscpy utf16_cpy
static size_t utf16_len(const wchar_t *s) { size_t n = 0; while (s[n]) n++; return n; }
static int utf16_cmp(const wchar_t *a, const wchar_t *b) { while (*a && *a == *b) a++, b++; return *a - *b; }
static wchar_t *utf16_cpy(wchar_t *to, const wchar_t *from) { return memcpy(to, from, (utf16_len(from) + 1) * sizeof *from); }
