/* The few Windows names stubs/Adjunct/adjunct.c uses, so that it builds for the Linux test host
   (see AdjunctForMono in CyviVex.Tests.csproj). Test build only. */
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
