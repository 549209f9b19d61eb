/* Stand-in for ct3.dll, the DVD shrink engine that Compress32 drives (outside code that can't be had).
 * Plain stand-in: Shrink writes dst from src (a file, or each file of a folder, unshrunk) and appends
 * what it did to the log file named in Setup. Built to libct3.so, which Mono loads for "ct3.dll". */
#include <dirent.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

static int target_size;
static char log_name[4096];
static volatile int progress, cancelled;

static void log_line(const char *what, const char *a, const char *b)
{
    FILE *log = log_name[0] ? fopen(log_name, "a") : NULL;
    if (!log) return;
    fprintf(log, "%s %s -> %s (target %d MB)\n", what, a, b ? b : "", target_size);
    fclose(log);
}

static long copy_file(const char *src, const char *dst)
{
    FILE *in = fopen(src, "rb"), *out;
    char buf[65536];
    size_t n;
    long total = 0;
    if (!in) { log_line("cannot read", src, NULL); return -1; }
    out = fopen(dst, "wb");
    if (!out) { fclose(in); log_line("cannot write", dst, NULL); return -1; }
    while (!cancelled && (n = fread(buf, 1, sizeof buf, in)) > 0) { fwrite(buf, 1, n, out); total += (long)n; }
    fclose(in);
    fclose(out);
    return total;
}

static void copied(const char *src, const char *dst)
{
    char size[32];
    long n = copy_file(src, dst);
    if (n < 0) return;
    snprintf(size, sizeof size, "%ld bytes", n);
    log_line("copied", src, dst);
    log_line("size", src, size);
}

void Setup(int size, const char *logFile)
{
    target_size = size;
    snprintf(log_name, sizeof log_name, "%s", logFile ? logFile : "");
    progress = 0;
    cancelled = 0;
    log_line("setup", logFile ? logFile : "", NULL);
}

void SetVtsSize(int nVTS, int nPercent)
{
    char a[32], b[32];
    snprintf(a, sizeof a, "VTS %d", nVTS);
    snprintf(b, sizeof b, "%d %%", nPercent);
    log_line("vts size", a, b);
}

void Shrink(const char *src, const char *dst)
{
    struct stat st;
    char s[4096], d[4096];
    if (stat(src, &st) != 0) { log_line("missing source", src, dst); return; }
    if (S_ISDIR(st.st_mode)) {
        DIR *dir = opendir(src);
        struct dirent *e;
        mkdir(dst, 0755);
        while (dir && !cancelled && (e = readdir(dir)) != NULL) {
            snprintf(s, sizeof s, "%s/%s", src, e->d_name);
            if (stat(s, &st) != 0 || !S_ISREG(st.st_mode)) continue;
            snprintf(d, sizeof d, "%s/%s", dst, e->d_name);
            copied(s, d);
        }
        if (dir) closedir(dir);
    } else {
        copied(src, dst);
    }
    progress = 100;
    log_line(cancelled ? "cancelled" : "done", src, dst);
}

int GetProgress(void) { return progress; }

void CancelShrink(void) { cancelled = 1; }
