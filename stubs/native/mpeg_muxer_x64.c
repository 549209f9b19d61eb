/* Stand-in for mpeg_muxer_x64.dll, the native MPEG-PS/MP4 muxer that TORBENIX.Conversion (Mp4Muxer,
 * MuxMpeg_MC) and TORBENIX.Function (FunctionRecode) call (outside code that can't be had).
 * Plain stand-in: DoMux writes output_file from video_file and the audio files, interleaved in
 * blocks as they are (no container format), and appends what it did and its progress (percent) to
 * the log file. Returns 0, or a negative value when an input can't be read or the output written.
 * TORBENIX.Conversion declares DoMux with (audio_fileN, audio_typeN) pairs; TORBENIX.Function (FunctionRecode) declares it with
 * an audio_langN after each audio_typeN, which TORBENIX.Function.dll.config maps to DoMuxWithLanguages.
 * Built to libmpeg_muxer_x64.so, which Mono loads for "mpeg_muxer_x64.dll". */
#include <stdio.h>
#include <string.h>

#define MAX_INPUTS 5
#define BLOCK 65536

static void log_text(const char *logfile, const char *text)
{
    FILE *log = (logfile && logfile[0]) ? fopen(logfile, "a") : NULL;
    if (!log) return;
    fprintf(log, "%s\n", text);
    fclose(log);
}

static int mux(const char *logfile, int mux_profile, const char *output_file, int bitrate, int n_audio_tracks,
               const char **files, const int *types, const char **langs)
{
    FILE *in[MAX_INPUTS] = { NULL }, *out;
    char line[8192], buf[BLOCK];
    long total = 0, done = 0;
    int n = 1 + (n_audio_tracks < 0 ? 0 : n_audio_tracks > 4 ? 4 : n_audio_tracks), i, open_inputs, percent = -1;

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

int DoMux(const char *logfile, int mux_profile, const char *output_file, const char *video_file, int bitrate,
          int type, int n_audio_tracks, const char *audio_file1, int audio_type1, const char *audio_file2,
          int audio_type2, const char *audio_file3, int audio_type3, const char *audio_file4, int audio_type4)
{
    const char *files[MAX_INPUTS] = { video_file, audio_file1, audio_file2, audio_file3, audio_file4 };
    const char *langs[MAX_INPUTS] = { NULL };
    int types[MAX_INPUTS] = { type, audio_type1, audio_type2, audio_type3, audio_type4 };
    return mux(logfile, mux_profile, output_file, bitrate, n_audio_tracks, files, types, langs);
}

int DoMuxWithLanguages(const char *logfile, int mux_profile, const char *output_file, const char *video_file,
                       int bitrate, int type, int n_audio_tracks, const char *audio_file1, int audio_type1,
                       const char *audio_lang1, const char *audio_file2, int audio_type2, const char *audio_lang2,
                       const char *audio_file3, int audio_type3, const char *audio_lang3, const char *audio_file4,
                       int audio_type4, const char *audio_lang4)
{
    const char *files[MAX_INPUTS] = { video_file, audio_file1, audio_file2, audio_file3, audio_file4 };
    const char *langs[MAX_INPUTS] = { NULL, audio_lang1, audio_lang2, audio_lang3, audio_lang4 };
    int types[MAX_INPUTS] = { type, audio_type1, audio_type2, audio_type3, audio_type4 };
    return mux(logfile, mux_profile, output_file, bitrate, n_audio_tracks, files, types, langs);
}
