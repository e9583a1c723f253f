/*
 * Stand-in for CyviVex.Toast.dll, the native part that shows Windows 8 and early Windows 10 toasts
 * for Windows8NotificationWrapper. It can't be had, so this one does what that part does on a
 * machine without toast support: it shows nothing, logs why through the print callback and reports
 * the failure through the failed callback, which releases the caller's callbacks. Exports ShowToast
 * with the signature and calling convention of the app's DllImport. Built with mingw-w64 by
 * Adjunct.csproj.
 */
#include <windows.h>

typedef void (__cdecl *PrintCallback)(const wchar_t *txt);
typedef void (__cdecl *ActivatedCallback)(void);
typedef void (__cdecl *CallbackWithParam)(int arg);

__declspec(dllexport) void __cdecl ShowToast(PrintCallback print, const wchar_t *heading, const wchar_t *body,
                                             ActivatedCallback activated, CallbackWithParam dismissed,
                                             CallbackWithParam failed)
{
    (void)heading;
    (void)body;
    (void)activated;
    (void)dismissed;
    if (print)
        print(L"no toast support on this machine; the toast is not shown");
    if (failed)
        failed((int)E_NOTIMPL);
}
