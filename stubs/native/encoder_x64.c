/* Stand-in for the video encoder library that FunctionRecode loads through LoadLibrary (outside code that
 * can't be had; the code does not state its file name, so it is encoder_x64.dll here, built to
 * libencoder_x64.so). Only the entries FunctionRecode calls:
 * DoEncodeHD5 hands the encode on to ffmpeg (Debian's, on the PATH): the video elementary stream in_file_v is
 * cropped, scaled to the output size, set to the output frame rate and encoded as MPEG-2 (codec 0), H.264 (1)
 * or HEVC (2) into the elementary stream out_file, in the rate mode given (0 CBR, 1 constant quantizer,
 * 2 VBR, 3 quality-based, with the bit rate in kbit/s or the quantizer), the performance level picking the
 * encoder preset (H.264 0-15, HEVC 1-30); with add_demo_logo a demo logo (a light box at the lower right) is
 * drawn in. It logs the command and result to logfile and returns 0, or -1 when the encode fails.
 * GetCurrentFrame gives the frame being encoded; CancelEncoding ends the encode. */
#include <signal.h>
#include <stdio.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

static volatile int current_frame;
static volatile pid_t child;

int GetCurrentFrame(void)
{
    return current_frame;
}

/* Ends the running encode once; called again, it does nothing more. */
void CancelEncoding(void)
{
    pid_t pid = child;
    if (pid > 0 && __sync_bool_compare_and_swap(&child, pid, -pid))
        kill(pid, SIGTERM);
}

int DoEncodeHD5(const char *logfile, int add_demo_logo, const char *in_file_v, int codec_input, int in_width,
                int in_height, double in_frame_rate, const char *out_file, int codec_output, double out_frame_rate,
                int out_width, int out_height, int sar_width, int sar_height, int crop_x, int crop_y, int crop_right,
                int crop_bottom, int out_vid_profile, int encoder_mode, int bitrate, int quant_parameter,
                int perf_quality)
{
    static const char *codecs[] = { "mpeg2video", "libx264", "libx265" }, *formats[] = { "mpeg2video", "h264", "hevc" };
    static const char *presets[] = { "ultrafast", "superfast", "veryfast", "faster", "fast", "medium", "slow", "slower", "veryslow" };
    char filter[512], fps[32], rate[32], qp[16], line[8192] = "";
    const char *argv[48];
    int argc = 0, fd[2], status = -1, i, preset;
    pid_t pid = -1;
    FILE *log, *progress;

    if (codec_output < 0 || codec_output > 2 || !in_file_v || !out_file || out_width <= 0 || out_height <= 0)
        return -1;
    snprintf(filter, sizeof filter, "crop=iw-%d:ih-%d:%d:%d,scale=%d:%d%s", crop_x + crop_right, crop_y + crop_bottom,
             crop_x, crop_y, out_width, out_height,
             add_demo_logo ? ",drawbox=x=iw*3/4:y=ih*7/8:w=iw/5:h=ih/10:color=white@0.6:t=fill" : "");
    /* in 1/1001 units, so that the NTSC rates (x * 1000 / 1001) stay exact */
    snprintf(fps, sizeof fps, "%.0f/1001", 1001 * (out_frame_rate > 0 ? out_frame_rate : in_frame_rate > 0 ? in_frame_rate : 25.0));
    snprintf(rate, sizeof rate, "%dk", bitrate);
    snprintf(qp, sizeof qp, "%d", codec_output == 0 && quant_parameter > 31 ? 31 : quant_parameter < 1 ? 1 : quant_parameter);
    const char *head[] = { "ffmpeg", "-y", "-loglevel", "error", "-nostats", "-progress", "pipe:1", "-i", in_file_v,
                           "-an", "-vf", filter, "-r", fps, "-c:v", codecs[codec_output] };
    for (i = 0; i < (int)(sizeof head / sizeof *head); i++)
        argv[argc++] = head[i];
    if (encoder_mode == 1 || encoder_mode == 3) {
        argv[argc++] = codec_output == 0 ? "-q:v" : encoder_mode == 1 ? "-qp" : "-crf";
        argv[argc++] = qp;
    } else {
        argv[argc++] = "-b:v";
        argv[argc++] = rate;
        if (encoder_mode == 0) {
            const char *cbr[] = { "-minrate", rate, "-maxrate", rate, "-bufsize", rate };
            for (i = 0; i < 6; i++)
                argv[argc++] = cbr[i];
        }
    }
    if (codec_output > 0) {
        preset = codec_output == 1 ? perf_quality * 8 / 15 : (perf_quality - 1) * 8 / 29;
        argv[argc++] = "-preset";
        argv[argc++] = presets[preset < 0 ? 0 : preset > 8 ? 8 : preset];
    }
    if (codec_output == 2) {
        argv[argc++] = "-x265-params";
        argv[argc++] = "log-level=error";
    }
    argv[argc++] = "-f";
    argv[argc++] = formats[codec_output];
    argv[argc++] = out_file;
    argv[argc] = NULL;
    for (i = 0; i < argc; i++)
        snprintf(line + strlen(line), sizeof line - strlen(line), "%s ", argv[i]);

    current_frame = 0;
    if (pipe(fd) == 0 && (pid = fork()) == 0) {
        dup2(fd[1], 1);
        close(fd[0]);
        execvp("ffmpeg", (char *const *)argv);
        _exit(127);
    }
    child = pid;
    close(fd[1]);
    if (pid > 0) {
        char text[256];
        progress = fdopen(fd[0], "r");
        while (fgets(text, sizeof text, progress))
            sscanf(text, "frame=%d", (int *)&current_frame);
        fclose(progress);
        waitpid(pid, &status, 0);
        child = 0;
    }
    if ((log = (logfile && logfile[0]) ? fopen(logfile, "a") : NULL)) {
        fprintf(log, "DoEncodeHD5 input codec %d %dx%d, profile %d: %s-> %s\n", codec_input, in_width, in_height,
                out_vid_profile, line, status == 0 ? "done" : "failed");
        fclose(log);
    }
    return status == 0 ? 0 : -1;
}
