/*
 * fmodce.c - stand-in for the FMOD CE sound library, which the game
 * P/Invokes as "fmodce.dll" (see SoundManager.cs).
 *
 * It keeps the state of each stream handle (open, playing on a channel,
 * stopped, closed, its length and position) but plays no sound: this
 * port runs on machines with no audio device.
 *
 * Only the entry points SoundManager.cs uses are provided.  Boolean
 * results are returned as int (C# marshals bool as a 4-byte BOOL).
 *
 * Build: gcc -shared -fPIC -O2 -o <outdir>/libfmodce.so stubs/fmodce/fmodce.c
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>

#define FSOUND_LOADMEMORY 0x8000   /* name_or_data points to memory */
#define FSOUND_FREE       (-1)     /* Play: pick a free channel */
#define MAX_STREAMS       256
#define DEFAULT_CHANNELS  32

typedef struct {
    int in_use;          /* 1 = open, 0 = free / closed */
    int playing;         /* 1 = playing on 'channel' */
    int channel;
    unsigned int length; /* bytes */
    unsigned int position;
} stream_t;

static stream_t streams[MAX_STREAMS];
static int initialised = 0;
static int num_channels = DEFAULT_CHANNELS;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Map a handle back to its table entry; NULL if it is not an open stream. */
static stream_t *lookup(void *handle)
{
    uintptr_t p = (uintptr_t)handle, base = (uintptr_t)streams;
    stream_t *s;
    if (p < base || p >= base + sizeof(streams) || (p - base) % sizeof(stream_t))
        return NULL;
    s = &streams[(p - base) / sizeof(stream_t)];
    return s->in_use ? s : NULL;
}

/* Size of the file 'name', or -1 if it is not there. */
static long long file_size(const char *name)
{
    struct stat st;

    if (stat(name, &st) != 0 || !S_ISREG(st.st_mode))
        return -1;
    return (long long)st.st_size;
}

int FSOUND_Init(int mixrate, int maxsoftwarechannels, unsigned int flags)
{
    (void)mixrate;
    (void)flags;
    pthread_mutex_lock(&lock);
    num_channels = maxsoftwarechannels > 0 ? maxsoftwarechannels : DEFAULT_CHANNELS;
    initialised = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Shuts the sound system down: every stream stops, but handles stay open
 * until FSOUND_Stream_Close (the game reuses them after Close + Init). */
void FSOUND_Close(void)
{
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_STREAMS; i++)
        streams[i].playing = 0;
    initialised = 0;
    pthread_mutex_unlock(&lock);
}

void *FSOUND_Stream_Open(const char *name_or_data, unsigned int mode,
                         int offset, int length)
{
    long long len;
    stream_t *s = NULL;
    int i;

    if (name_or_data == NULL || offset < 0)
        return NULL;
    if (mode & FSOUND_LOADMEMORY) {
        if (length <= 0)
            return NULL;
        len = length;                 /* memory block: never read */
    } else {
        len = file_size(name_or_data);
        if (len < 0)
            return NULL;              /* no such file */
        len = (offset < len) ? len - offset : 0;
        if (length > 0 && length < len)
            len = length;
    }

    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_STREAMS; i++) {
        if (!streams[i].in_use) {
            s = &streams[i];
            s->in_use = 1;
            s->playing = 0;
            s->channel = -1;
            s->length = (len > 0x7fffffffLL) ? 0x7fffffffU : (unsigned int)len;
            s->position = 0;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return s;                         /* NULL if the table is full */
}

int FSOUND_Stream_Play(int channel, void *stream)
{
    stream_t *s;
    int ch = -1;

    pthread_mutex_lock(&lock);
    s = lookup(stream);
    if (s != NULL && initialised) {
        if (channel == FSOUND_FREE)
            ch = (int)(s - streams) % num_channels;
        else if (channel >= 0 && channel < num_channels)
            ch = channel;
        if (ch >= 0) {
            s->playing = 1;
            s->channel = ch;
        }
    }
    pthread_mutex_unlock(&lock);
    return ch;
}

int FSOUND_Stream_Stop(void *stream)
{
    stream_t *s;
    int ok = 0;

    pthread_mutex_lock(&lock);
    s = lookup(stream);
    if (s != NULL) {
        s->playing = 0;
        s->channel = -1;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int FSOUND_Stream_Close(void *stream)
{
    stream_t *s;
    int ok = 0;

    pthread_mutex_lock(&lock);
    s = lookup(stream);
    if (s != NULL) {
        memset(s, 0, sizeof(*s));
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int FSOUND_Stream_GetLength(void *stream)
{
    stream_t *s;
    int len = 0;

    pthread_mutex_lock(&lock);
    s = lookup(stream);
    if (s != NULL)
        len = (int)s->length;
    pthread_mutex_unlock(&lock);
    return len;
}

unsigned int FSOUND_Stream_GetPosition(void *stream)
{
    stream_t *s;
    unsigned int pos = 0;

    pthread_mutex_lock(&lock);
    s = lookup(stream);
    if (s != NULL)
        pos = s->position;
    pthread_mutex_unlock(&lock);
    return pos;
}

int FSOUND_Stream_SetPosition(void *stream, unsigned int position)
{
    stream_t *s;
    int ok = 0;

    pthread_mutex_lock(&lock);
    s = lookup(stream);
    if (s != NULL && position <= s->length) {
        s->position = position;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}
