/* Stand-in for spclib.dll, the subpicture compiler that SPC32 drives (outside code that can't be had).
 * Plain stand-in: reads the script, writes the output file from it (stream number, then the script's
 * lines), then the marker "<script path with extension .ver>" that SPC32 waits for ("failed" in it when
 * the script or the output could not be opened). Built to libspclib.so. */
#include <stdio.h>
#include <string.h>

void fuSPCScript(void *hwnd, const char *script, const char *spcPath, int streamNo)
{
    FILE *in = fopen(script, "rb"), *out = NULL, *ver;
    char buf[65536], marker[4096], *dot, *slash;
    size_t n;
    (void)hwnd;
    if (in) {
        out = fopen(spcPath, "wb");
        if (out) {
            fprintf(out, "SPC stream %d\n", streamNo);
            while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
            fclose(out);
        }
        fclose(in);
    }
    snprintf(marker, sizeof marker - 4, "%s", script);
    dot = strrchr(marker, '.');
    slash = strrchr(marker, '/');
    if (dot && (!slash || dot > slash)) *dot = '\0';
    strcat(marker, ".ver");
    ver = fopen(marker, "w");
    if (ver) { fprintf(ver, "%s\n", out ? "ok" : "failed"); fclose(ver); }
}
