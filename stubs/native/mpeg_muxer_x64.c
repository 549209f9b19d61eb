/* Stand-in for mpeg_muxer_x64.dll, the native MPEG-PS/MP4 muxer that TORBENIX.Conversion (Mp4Muxer,
 * MuxMpeg_MC) and TORBENIX.Function (FunctionRecode) call (outside code that can't be had).
 * Plain stand-in: DoMux writes output_file from video_file and the audio files, interleaved in
 * blocks as they are (no container format), and appends what it did and its progress (percent) to
 * the log file. Returns 0, or a negative value when an input can't be read or the output written.
 * One export serves both declarations: 007's (after audio_type1 come audio_file2, audio_type2 ...)
 * and 011's (an audio_langN after each audio_typeN); the argument after audio_type1 tells them
 * apart: an existing file there is 007's audio_file2. Built to libmpeg_muxer_x64.so, which Mono
 * loads for "mpeg_muxer_x64.dll". */
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define MAX_INPUTS 5
#define BLOCK 65536

static void log_text(const char *logfile, const char *text)
{
    FILE *log = (logfile && logfile[0]) ? fopen(logfile, "a") : NULL;
    if (!log) return;
    fprintf(log, "%s\n", text);
    fclose(log);
}

static int is_file(const char *name)
{
    return name && access(name, R_OK) == 0;
}

int DoMux(const char *logfile, int mux_profile, const char *output_file, const char *video_file, int bitrate,
          int type, int n_audio_tracks, const char *audio_file1, int audio_type1, ...)
{
    const char *files[MAX_INPUTS] = { video_file, audio_file1 };
    const char *langs[MAX_INPUTS] = { NULL };
    int types[MAX_INPUTS] = { type, audio_type1 };
    FILE *in[MAX_INPUTS] = { NULL }, *out;
    char line[8192], buf[BLOCK];
    long total = 0, done = 0;
    int n = 1 + (n_audio_tracks < 0 ? 0 : n_audio_tracks > 4 ? 4 : n_audio_tracks), i, open_inputs, percent = -1;

    if (n > 2) {
        va_list ap;
        const char *next;
        int with_langs;
        va_start(ap, audio_type1);
        next = va_arg(ap, const char *);
        with_langs = !is_file(next);
        if (with_langs) langs[1] = next;
        for (i = 2; i < n; i++) {
            files[i] = (i == 2 && !with_langs) ? next : va_arg(ap, const char *);
            types[i] = va_arg(ap, int);
            if (with_langs) langs[i] = va_arg(ap, const char *);
        }
        va_end(ap);
    }

    snprintf(line, sizeof line, "DoMux profile %d -> %s (bitrate %d kbit/s)", mux_profile,
             output_file ? output_file : "(null)", bitrate);
    log_text(logfile, line);
    for (i = 0; i < n; i++) {
        snprintf(line, sizeof line, "%s %s type %d%s%s", i == 0 ? "video" : "audio", files[i] ? files[i] : "(null)",
                 types[i], langs[i] ? " language " : "", langs[i] ? langs[i] : "");
        log_text(logfile, line);
        if (!files[i] || !(in[i] = fopen(files[i], "rb"))) {
            log_text(logfile, "Error: cannot read input");
            while (i-- > 0) fclose(in[i]);
            return -2;
        }
        fseek(in[i], 0, SEEK_END);
        total += ftell(in[i]);
        fseek(in[i], 0, SEEK_SET);
    }
    if (!output_file || !(out = fopen(output_file, "wb"))) {
        log_text(logfile, "Error: cannot write output");
        for (i = 0; i < n; i++) fclose(in[i]);
        return -1;
    }

    /* One block of each input in turn, until all are used up. */
    do {
        open_inputs = 0;
        for (i = 0; i < n; i++) {
            size_t got = in[i] ? fread(buf, 1, BLOCK, in[i]) : 0;
            if (got == 0) continue;
            fwrite(buf, 1, got, out);
            done += (long)got;
            open_inputs++;
        }
        if (total > 0 && done * 100 / total != percent) {
            percent = (int)(done * 100 / total);
            snprintf(line, sizeof line, "progress %d %%", percent);
            log_text(logfile, line);
        }
    } while (open_inputs > 0);

    for (i = 0; i < n; i++) fclose(in[i]);
    fclose(out);
    snprintf(line, sizeof line, "done: %ld bytes written", done);
    log_text(logfile, line);
    return 0;
}
