/* Stand-in for ConverterLib.dll (ViewersLib: DocControl.cs, DocxControl.cs,
 * ParsingStopperWrapper.cs, CsStreamWrapper.cs, ViewerLibException.cs). The document converter is
 * not rebuilt: the stopper and the stream wrapper work, each conversion answers with an error
 * whose text is "Not supported" and sends no text. */
#include <stdint.h>
#include <stdlib.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct { const char *what; } ConvError;
static ConvError notSupported = { "Not supported" };

EXPORT void What_ViewerLibException(ConvError *e, void (*receiver)(const char *)) { receiver(e->what); }
EXPORT void dtor_ViewerLibException(ConvError *e) { (void)e; } /* static object */

EXPORT void *CreateParsingStopper(int32_t **self)
{
    *self = calloc(1, sizeof(int32_t));
    return NULL;
}
EXPORT void *SetParsingStopper(int32_t *self, int32_t val) { *self = val; return NULL; }
EXPORT void *DestroyParsingStopper(int32_t *self) { free(self); return NULL; }

/* Native face of a managed stream: its read and seek callbacks. */
typedef struct { void *read, *seek; } CsStream;
EXPORT void *CreateCsStreamWrapper(void *read, void *seek, CsStream **self)
{
    *self = malloc(sizeof **self);
    (*self)->read = read;
    (*self)->seek = seek;
    return NULL;
}
EXPORT void *DestroyCsStreamWrapper(CsStream *self) { free(self); return NULL; }

EXPORT void *docConvertToRtf(CsStream *stream, void *receiver, void *stopper)
{
    (void)stream; (void)receiver; (void)stopper;
    return &notSupported;
}
EXPORT void *docxConvertToRtf(CsStream *stream, void *receiver, void *stopper)
{
    (void)stream; (void)receiver; (void)stopper;
    return &notSupported;
}
