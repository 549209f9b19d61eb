/* Stand-in for dvdlibx_x64.dll, the DVD authoring engine behind Soldevik.AuthorDvd (outside code that can't
 * be had). Plain stand-in: fuAuthor_Script_VB reads the authoring script (lines "key=value"; OUTPUT= names
 * the disc folder, each VOB= an MPEG-PS title) and writes the disc folder: VIDEO_TS with VIDEO_TS.IFO/.BUP
 * and per title VTS_nn_0.IFO/.BUP and VTS_nn_1.VOB (the title copied unchanged), AUDIO_TS empty. No menus or
 * real IFO tables are built. fuProgress gives percent done, fuStatus the state. Built to libdvdlibx_x64.so. */
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/types.h>

enum { STATUS_IDLE = 0, STATUS_RUNNING = 1, STATUS_DONE = 2, STATUS_ABORTED = 3, STATUS_ERROR = -1 };

static volatile int progress, status = STATUS_IDLE, aborted;

static void trim(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r' || s[n - 1] == ' ')) s[--n] = 0;
}

static int write_ifo(const char *path, const char *id, int titles)
{
    FILE *f = fopen(path, "wb");
    char block[2048];
    if (!f) return -1;
    memset(block, 0, sizeof block);
    memcpy(block, id, strlen(id));
    block[0x3e] = (char)titles;
    fwrite(block, 1, sizeof block, f);
    fclose(f);
    return 0;
}

static long file_size(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 ? (long)st.st_size : 0;
}

void fuAuthor_Script_VB(void *hwnd, const char *script)
{
    FILE *in = script ? fopen(script, "r") : NULL;
    char line[4096], output[4096] = "", vobs[99][4096], path[8192], bup[8192];
    int titles = 0, t;
    long total = 0, done = 0;
    (void)hwnd;
    progress = 0;
    aborted = 0;
    status = STATUS_RUNNING;
    if (!in) { status = STATUS_ERROR; return; }
    while (fgets(line, sizeof line, in)) {
        trim(line);
        if (strncmp(line, "OUTPUT=", 7) == 0) snprintf(output, sizeof output, "%s", line + 7);
        else if (strncmp(line, "VOB=", 4) == 0 && titles < 99) snprintf(vobs[titles++], sizeof vobs[0], "%s", line + 4);
    }
    fclose(in);
    if (!output[0] || titles == 0) { status = STATUS_ERROR; return; }
    for (t = 0; t < titles; t++) total += file_size(vobs[t]);

    mkdir(output, 0755);
    snprintf(path, sizeof path, "%s/AUDIO_TS", output);
    mkdir(path, 0755);
    snprintf(path, sizeof path, "%s/VIDEO_TS", output);
    mkdir(path, 0755);
    snprintf(path, sizeof path, "%s/VIDEO_TS/VIDEO_TS.IFO", output);
    snprintf(bup, sizeof bup, "%s/VIDEO_TS/VIDEO_TS.BUP", output);
    if (write_ifo(path, "DVDVIDEO-VMG", titles) || write_ifo(bup, "DVDVIDEO-VMG", titles)) { status = STATUS_ERROR; return; }

    for (t = 0; t < titles; t++) {
        FILE *src = fopen(vobs[t], "rb"), *dst;
        char buf[65536];
        size_t n;
        if (!src) { status = STATUS_ERROR; return; }
        snprintf(path, sizeof path, "%s/VIDEO_TS/VTS_%02d_0.IFO", output, t + 1);
        snprintf(bup, sizeof bup, "%s/VIDEO_TS/VTS_%02d_0.BUP", output, t + 1);
        write_ifo(path, "DVDVIDEO-VTS", 1);
        write_ifo(bup, "DVDVIDEO-VTS", 1);
        snprintf(path, sizeof path, "%s/VIDEO_TS/VTS_%02d_1.VOB", output, t + 1);
        dst = fopen(path, "wb");
        if (!dst) { fclose(src); status = STATUS_ERROR; return; }
        while (!aborted && (n = fread(buf, 1, sizeof buf, src)) > 0) {
            fwrite(buf, 1, n, dst);
            done += (long)n;
            progress = total > 0 ? (int)(done * 99 / total) : 99;
        }
        fclose(src);
        fclose(dst);
        if (aborted) { status = STATUS_ABORTED; return; }
    }
    progress = 100;
    status = STATUS_DONE;
}

void fuAbort_VB(void)
{
    aborted = 1;
}

int fuProgress(void)
{
    return progress;
}

int fuStatus(void)
{
    return status;
}
