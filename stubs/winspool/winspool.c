/*
 * Stand-in for winspool.Drv (the Windows spooler), with only the seven calls that
 * 003_EvriRio/src/RawPrinter.cs makes. Each document is handed to CUPS unchanged, as a raw job
 * (CUPS_FORMAT_RAW) on the named queue. Mono loads it in place of "winspool.Drv" through the
 * dllmap in EvriRio.dll.config; EvriRio.csproj builds it with cc.
 */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <cups/cups.h>

typedef struct { char *pDocName; char *pOutputFile; char *pDataType; } DOCINFOA;
typedef struct { char *name; int job; } printer;

int OpenPrinterA(const char *name, void **handle, void *defaults)
{
    cups_dest_t *dest = name ? cupsGetNamedDest(CUPS_HTTP_DEFAULT, name, NULL) : NULL;
    (void)defaults;
    *handle = NULL;
    if (!dest) { errno = ENOENT; return 0; }
    cupsFreeDests(1, dest);
    printer *p = calloc(1, sizeof *p);
    p->name = strdup(name);
    *handle = p;
    return 1;
}

int StartDocPrinterA(void *handle, int level, DOCINFOA *di)
{
    printer *p = handle;
    const char *title = di && di->pDocName ? di->pDocName : "";
    (void)level;
    p->job = cupsCreateJob(CUPS_HTTP_DEFAULT, p->name, title, 0, NULL);
    if (p->job <= 0) { errno = EIO; return 0; }
    if (cupsStartDocument(CUPS_HTTP_DEFAULT, p->name, p->job, title, CUPS_FORMAT_RAW, 1) != HTTP_STATUS_CONTINUE)
    {
        cupsCancelJob2(CUPS_HTTP_DEFAULT, p->name, p->job, 0);
        p->job = 0;
        errno = EIO;
        return 0;
    }
    return p->job;
}

int StartPagePrinter(void *handle)
{
    return ((printer *)handle)->job > 0;
}

int WritePrinter(void *handle, const void *bytes, int count, int *written)
{
    printer *p = handle;
    *written = 0;
    if (p->job <= 0 || cupsWriteRequestData(CUPS_HTTP_DEFAULT, bytes, (size_t)count) != HTTP_STATUS_CONTINUE)
    {
        errno = EIO;
        return 0;
    }
    *written = count;
    return 1;
}

int EndPagePrinter(void *handle)
{
    return ((printer *)handle)->job > 0;
}

int EndDocPrinter(void *handle)
{
    printer *p = handle;
    int ok = p->job > 0 && cupsFinishDocument(CUPS_HTTP_DEFAULT, p->name) <= IPP_STATUS_OK_CONFLICTING;
    p->job = 0;
    if (!ok) errno = EIO;
    return ok;
}

int ClosePrinter(void *handle)
{
    printer *p = handle;
    free(p->name);
    free(p);
    return 1;
}
