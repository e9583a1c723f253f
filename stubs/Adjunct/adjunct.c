/*
 * Stand-in for CyviVex.Adjunct.dll, the native video adjunct that the app loads into its own
 * process: in the real one, camera capture, video encode and decode, the images pool that the
 * video views draw from, virtual backgrounds, smart layouts, microphone levels and a credential
 * keystore. It can't be had, so this one stands for one camera (the engine stand-in lists it) with
 * no picture and no call: the camera's frames reach the virtual background, which reports itself
 * capable and keeps the mode, blur and image it is set to, but no stream hands out a frame, there
 * are no audio levels and no layouts, the other settings it is given are kept, and the keystore
 * keeps what is written to it in a file under the base directory. Each export has the signature
 * and calling convention of the app's DllImport of it.
 * Built with mingw-w64 by Adjunct.csproj.
 */
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <wchar.h>

#define EXPORT __declspec(dllexport)

/* 008's ExportedImage; never filled here, since the pool has no frames. */
typedef struct ExportedImage ExportedImage;

typedef struct
{
    void *internal;
} BoundedRef;

typedef struct
{
    int num_values;
    int rms_values[10];
} AudioLevels;

typedef struct
{
    unsigned char initialised;
    unsigned char processed_first_frame;
    unsigned char not_capable;
} VirtualBackgroundStatus;

/* Called as (enabled, layout, counter) when a smart layout arrives; without a call none does. */
typedef void (__cdecl *SignalRendererCallback)(void);

static char pipe_suffix[256];
static char base_dir[MAX_PATH];
static BOOL processing_disabled;
static BOOL created;
static char screen_share_params[1024];
static SignalRendererCallback signal_renderer_callback;
static int mf_encode_mode, hail_decode_mode, force_directshow_capture;
static char fixed_mode_params[256];
static int fixed_camera_mode;
static BOOL capturing;

enum { BACKGROUND_NONE, BACKGROUND_BLUR, BACKGROUND_FILE };
static int background_mode;
static int background_blur;
static char background_file[MAX_PATH];

static void keep(char *setting, size_t size, const char *value)
{
    snprintf(setting, size, "%s", value ? value : "");
}

EXPORT void __cdecl softphone_video_set_pcomms_named_pipe_suffix(const char *suffix)
{
    keep(pipe_suffix, sizeof pipe_suffix, suffix);
}

EXPORT void __cdecl softphone_video_set_base_dir(const char *path)
{
    keep(base_dir, sizeof base_dir, path);
}

EXPORT void __cdecl softphone_video_disable_processing(BOOL disable)
{
    processing_disabled = disable;
}

EXPORT BOOL __cdecl softphone_video_create(int max_encode_kbps, int max_decode_kbps)
{
    created = TRUE;
    return TRUE;
}

/* The app asks for a dump of its own process when the engine dies; the stand-in writes none. */
EXPORT void __cdecl softphone_video_write_minidump(void)
{
}

/* The images pool: no stream has a frame, so none is handed out and none is released. */
EXPORT BOOL __cdecl softphone_video_get_frame(int stream, BOOL have_layout_counter, unsigned layout_counter,
                                              ExportedImage *image)
{
    return FALSE;
}

EXPORT void __cdecl softphone_video_release_frame(ExportedImage *image)
{
}

EXPORT void __cdecl softphone_video_init_bounded_ref(BoundedRef *bounded_ref)
{
    bounded_ref->internal = NULL;
}

EXPORT void __cdecl softphone_video_set_bounded_ref(BoundedRef *bounded_ref, ExportedImage *image)
{
    bounded_ref->internal = NULL;
}

EXPORT void __cdecl softphone_video_start_video_capture(void)
{
    capturing = TRUE;
}

EXPORT void __cdecl softphone_video_stop_video_capture(void)
{
    capturing = FALSE;
}

EXPORT void __cdecl softphone_video_set_screen_share_params(const char *params)
{
    keep(screen_share_params, sizeof screen_share_params, params);
}

EXPORT void __cdecl softphone_video_get_audio_levels(AudioLevels *levels)
{
    levels->num_values = 0;
}

EXPORT void __cdecl softphone_video_change_mf_encode_mode(int mode)
{
    mf_encode_mode = mode;
}

EXPORT void __cdecl softphone_video_change_hail_decode_mode(int mode)
{
    hail_decode_mode = mode;
}

EXPORT void __cdecl softphone_video_force_directshow_capture_switch(int mode)
{
    force_directshow_capture = mode;
}

EXPORT int __stdcall softphone_video_set_fixed_mode_params(const char *value)
{
    keep(fixed_mode_params, sizeof fixed_mode_params, value);
    return 0;
}

/* Prints the modes of each camera; the one camera has no modes to print. */
EXPORT void __stdcall softphone_video_print_camera_modes(void)
{
}

EXPORT void __stdcall softphone_video_set_fixed_camera_mode(int mode_index)
{
    fixed_camera_mode = mode_index;
}

EXPORT void __cdecl sml_set_signal_renderer_callback(SignalRendererCallback callback)
{
    signal_renderer_callback = callback;
}

/* Set up at once, and capable once the camera's first frame has been through it: at once too. */
EXPORT void __cdecl virtual_background_get_status(VirtualBackgroundStatus *status)
{
    status->initialised = 1;
    status->processed_first_frame = 1;
    status->not_capable = 0;
}

EXPORT int __cdecl virtual_background_disable(void)
{
    background_mode = BACKGROUND_NONE;
    return 0;
}

EXPORT int __cdecl virtual_background_set_blur(int blur)
{
    background_mode = BACKGROUND_BLUR;
    background_blur = blur;
    return 0;
}

EXPORT int __cdecl virtual_background_set_background_file(const char *path)
{
    background_mode = BACKGROUND_FILE;
    keep(background_file, sizeof background_file, path);
    return 0;
}

/*
 * The keystore file holds one record a write: id, username and password, each a NUL-terminated
 * UTF-16 string. The last record of an id is the one that counts.
 */
static FILE *open_keystore(const char *mode)
{
    char path[MAX_PATH + 16];
    snprintf(path, sizeof path, "%s%skeystore.dat", base_dir, base_dir[0] ? "\\" : "");
    return fopen(path, mode);
}

EXPORT int __cdecl keystore_write_password_w(const wchar_t *id, const wchar_t *username, const wchar_t *password)
{
    const wchar_t *fields[3] = {id, username, password};
    FILE *f = open_keystore("ab");
    if (!f)
    {
        return ERROR_OPEN_FAILED;
    }

    for (int i = 0; i < 3; i++)
    {
        fwrite(fields[i], sizeof(wchar_t), wcslen(fields[i]) + 1, f);
    }

    return fclose(f) == 0 ? 0 : ERROR_WRITE_FAULT;
}

EXPORT int __cdecl keystore_read_password_w(const wchar_t *id, wchar_t *username_buf, int username_buf_len,
                                            wchar_t *password_buf, int password_buf_len)
{
    FILE *f = open_keystore("rb");
    if (!f)
    {
        return ERROR_NOT_FOUND;
    }

    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    /* One more character than the file holds, so that a cut-off last string still ends. */
    wchar_t *data = calloc(size / sizeof(wchar_t) + 1, sizeof(wchar_t));
    size_t length = fread(data, sizeof(wchar_t), size / sizeof(wchar_t), f);
    fclose(f);

    const wchar_t *record[3], *found[3] = {NULL};
    int field = 0;
    for (const wchar_t *p = data; p < data + length; p += wcslen(p) + 1)
    {
        record[field] = p;
        if (++field == 3)
        {
            if (wcscmp(record[0], id) == 0)
            {
                memcpy(found, record, sizeof record);
            }
            field = 0;
        }
    }

    int result = ERROR_NOT_FOUND;
    if (found[0])
    {
        result = ERROR_INSUFFICIENT_BUFFER;
        if ((int) wcslen(found[1]) < username_buf_len && (int) wcslen(found[2]) < password_buf_len)
        {
            wcscpy(username_buf, found[1]);
            wcscpy(password_buf, found[2]);
            result = 0;
        }
    }

    free(data);
    return result;
}
