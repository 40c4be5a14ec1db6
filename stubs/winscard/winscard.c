/*
 * Stand-in for winscard.dll, the Windows smart-card API, on machines that have none (built into
 * libwinscard.so, which Mono finds for [DllImport("winscard.dll")]). It exports only the calls that
 * GALVENIX.IO.SmartCard makes, with the 32-bit handles and DWORDs of its P/Invoke signatures.
 *
 * The device is one reader, "Virtual Reader 0", holding one card with a fixed ATR that offers T=0 and
 * T=1. The card is a loopback card: it answers a command with the command's data field followed by
 * 90 00, and a command without data with 90 00 alone. Unknown readers, bad handles and short buffers
 * get the real SCARD_E_* codes. SCardGetStatusChange without a change sleeps until a change, the
 * release of its context, or its timeout.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint32_t DWORD;
typedef int32_t LONG;

#define SCARD_S_SUCCESS             0
#define SCARD_E_CANCELLED           ((LONG)0x80100002)
#define SCARD_E_INVALID_HANDLE      ((LONG)0x80100003)
#define SCARD_E_INVALID_PARAMETER   ((LONG)0x80100004)
#define SCARD_E_NO_MEMORY           ((LONG)0x80100006)
#define SCARD_E_INSUFFICIENT_BUFFER ((LONG)0x80100008)
#define SCARD_E_UNKNOWN_READER      ((LONG)0x80100009)
#define SCARD_E_TIMEOUT             ((LONG)0x8010000A)
#define SCARD_E_SHARING_VIOLATION   ((LONG)0x8010000B)
#define SCARD_E_PROTO_MISMATCH      ((LONG)0x8010000F)
#define SCARD_E_INVALID_VALUE       ((LONG)0x80100011)

#define SCARD_PROTOCOL_T0    1
#define SCARD_PROTOCOL_T1    2
#define SCARD_PROTOCOL_RAW   4

#define SCARD_SHARE_EXCLUSIVE 1
#define SCARD_SHARE_DIRECT    3

#define SCARD_STATE_IGNORE    0x0001
#define SCARD_STATE_CHANGED   0x0002
#define SCARD_STATE_UNKNOWN   0x0004
#define SCARD_STATE_PRESENT   0x0020
#define SCARD_STATE_EXCLUSIVE 0x0080
#define SCARD_STATE_INUSE     0x0100

#define SCARD_SPECIFIC 6
#define INFINITE 0xFFFFFFFFu

typedef struct
{
    DWORD dwProtocol;
    DWORD cbPciLength;
} SCARD_IO_REQUEST;

typedef struct
{
    const char *szReader;
    void *pvUserData;
    DWORD dwCurrentState;
    DWORD dwEventState;
    DWORD cbAtr;
    unsigned char rgbAtr[36];
} SCARD_READERSTATEA;

/* The protocol control blocks that callers look up with GetProcAddress. */
const SCARD_IO_REQUEST g_rgSCardT0Pci = { SCARD_PROTOCOL_T0, sizeof(SCARD_IO_REQUEST) };
const SCARD_IO_REQUEST g_rgSCardT1Pci = { SCARD_PROTOCOL_T1, sizeof(SCARD_IO_REQUEST) };
const SCARD_IO_REQUEST g_rgSCardRawPci = { SCARD_PROTOCOL_RAW, sizeof(SCARD_IO_REQUEST) };

/* The reader list is a multi-string: the name, its NUL and a closing NUL. */
static const char READERS[] = "Virtual Reader 0\0";
/* TS 3B, T0 80 (TD1 follows), TD1 80 (T=0, TD2 follows), TD2 01 (T=1), TCK 01. */
static const unsigned char ATR[] = { 0x3B, 0x80, 0x80, 0x01, 0x01 };

/* A context or a card connection. */
struct handle
{
    DWORD id;
    int isCard;
    DWORD shareMode;
    DWORD protocol;
    struct handle *next;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed;
static struct handle *handles;
static DWORD lastId = 0x1000;

__attribute__((constructor)) static void init(void)
{
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&changed, &attr);
    pthread_condattr_destroy(&attr);
}

static struct handle *find(DWORD id, int isCard)
{
    struct handle *h;
    for (h = handles; h != NULL; h = h->next)
    {
        if (h->id == id && h->isCard == isCard)
        {
            return h;
        }
    }
    return NULL;
}

static struct handle *add(int isCard)
{
    struct handle *h = calloc(1, sizeof *h);
    if (h != NULL)
    {
        h->id = ++lastId;
        h->isCard = isCard;
        h->next = handles;
        handles = h;
    }
    return h;
}

static void drop(struct handle *gone)
{
    struct handle **p;
    for (p = &handles; *p != NULL; p = &(*p)->next)
    {
        if (*p == gone)
        {
            *p = gone->next;
            free(gone);
            return;
        }
    }
}

/* The reader's state as SCardGetStatusChange reports it. */
static DWORD readerState(void)
{
    DWORD state = SCARD_STATE_PRESENT;
    struct handle *h;
    for (h = handles; h != NULL; h = h->next)
    {
        if (h->isCard)
        {
            state |= SCARD_STATE_INUSE;
            if (h->shareMode == SCARD_SHARE_EXCLUSIVE)
            {
                state |= SCARD_STATE_EXCLUSIVE;
            }
        }
    }
    return state;
}

/* An exclusive connection excludes every other one. */
static int sharingAllowed(const struct handle *self, DWORD shareMode)
{
    struct handle *h;
    for (h = handles; h != NULL; h = h->next)
    {
        if (h->isCard && h != self && (shareMode == SCARD_SHARE_EXCLUSIVE || h->shareMode == SCARD_SHARE_EXCLUSIVE))
        {
            return 0;
        }
    }
    return 1;
}

/* Offered both, the card takes T=1; a direct connection needs no protocol. */
static LONG negotiate(DWORD shareMode, DWORD preferred, DWORD *protocol)
{
    if (preferred & SCARD_PROTOCOL_T1)
    {
        *protocol = SCARD_PROTOCOL_T1;
    }
    else if (preferred & SCARD_PROTOCOL_T0)
    {
        *protocol = SCARD_PROTOCOL_T0;
    }
    else if (shareMode == SCARD_SHARE_DIRECT)
    {
        *protocol = 0;
    }
    else
    {
        return SCARD_E_PROTO_MISMATCH;
    }
    return SCARD_S_SUCCESS;
}

/* Copies a value into a caller's buffer of *length bytes, or reports the length it needs. */
static LONG copyOut(const void *value, DWORD size, void *buffer, DWORD *length)
{
    if (length == NULL)
    {
        return SCARD_S_SUCCESS;
    }
    if (buffer != NULL && *length < size)
    {
        *length = size;
        return SCARD_E_INSUFFICIENT_BUFFER;
    }
    if (buffer != NULL)
    {
        memcpy(buffer, value, size);
    }
    *length = size;
    return SCARD_S_SUCCESS;
}

LONG SCardEstablishContext(DWORD dwScope, const void *pvReserved1, const void *pvReserved2, DWORD *phContext)
{
    struct handle *h;
    if (phContext == NULL)
    {
        return SCARD_E_INVALID_PARAMETER;
    }
    if (dwScope > 2)
    {
        return SCARD_E_INVALID_VALUE;
    }
    pthread_mutex_lock(&lock);
    h = add(0);
    if (h != NULL)
    {
        *phContext = h->id;
    }
    pthread_mutex_unlock(&lock);
    return h != NULL ? SCARD_S_SUCCESS : SCARD_E_NO_MEMORY;
}

LONG SCardReleaseContext(DWORD hContext)
{
    struct handle *h;
    pthread_mutex_lock(&lock);
    h = find(hContext, 0);
    if (h != NULL)
    {
        drop(h);
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return h != NULL ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}

LONG SCardListReadersA(DWORD hContext, const char *mszGroups, char *mszReaders, DWORD *pcchReaders)
{
    LONG rc;
    pthread_mutex_lock(&lock);
    if (find(hContext, 0) == NULL)
    {
        rc = SCARD_E_INVALID_HANDLE;
    }
    else if (pcchReaders == NULL)
    {
        rc = SCARD_E_INVALID_PARAMETER;
    }
    else
    {
        rc = copyOut(READERS, sizeof READERS, mszReaders, pcchReaders);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardGetStatusChangeA(DWORD hContext, DWORD dwTimeout, SCARD_READERSTATEA *rgReaderStates, DWORD cReaders)
{
    struct timespec deadline;
    LONG rc = SCARD_S_SUCCESS;
    DWORD i;

    if (cReaders != 0 && rgReaderStates == NULL)
    {
        return SCARD_E_INVALID_PARAMETER;
    }
    clock_gettime(CLOCK_MONOTONIC, &deadline);
    deadline.tv_sec += dwTimeout / 1000;
    deadline.tv_nsec += (long)(dwTimeout % 1000) * 1000000L;
    if (deadline.tv_nsec >= 1000000000L)
    {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000L;
    }

    pthread_mutex_lock(&lock);
    if (find(hContext, 0) == NULL)
    {
        pthread_mutex_unlock(&lock);
        return SCARD_E_INVALID_HANDLE;
    }
    for (i = 0; i < cReaders; i++)
    {
        SCARD_READERSTATEA *r = &rgReaderStates[i];
        if (!(r->dwCurrentState & SCARD_STATE_IGNORE) && (r->szReader == NULL || strcmp(r->szReader, READERS) != 0))
        {
            r->dwEventState = SCARD_STATE_UNKNOWN | SCARD_STATE_CHANGED;
            pthread_mutex_unlock(&lock);
            return SCARD_E_UNKNOWN_READER;
        }
    }

    for (;;)
    {
        int anyChange = 0;
        DWORD now = readerState();
        for (i = 0; i < cReaders; i++)
        {
            SCARD_READERSTATEA *r = &rgReaderStates[i];
            if (r->dwCurrentState & SCARD_STATE_IGNORE)
            {
                continue;
            }
            r->dwEventState = now;
            if ((r->dwCurrentState & 0xFFFF & ~(DWORD)(SCARD_STATE_CHANGED | SCARD_STATE_IGNORE)) != now)
            {
                r->dwEventState |= SCARD_STATE_CHANGED;
                anyChange = 1;
            }
            r->cbAtr = sizeof ATR;
            memcpy(r->rgbAtr, ATR, sizeof ATR);
        }
        if (anyChange)
        {
            break;
        }
        if (dwTimeout == 0)
        {
            rc = SCARD_E_TIMEOUT;
            break;
        }
        if (dwTimeout == INFINITE)
        {
            pthread_cond_wait(&changed, &lock);
        }
        else if (pthread_cond_timedwait(&changed, &lock, &deadline) == ETIMEDOUT)
        {
            rc = SCARD_E_TIMEOUT;
            break;
        }
        if (find(hContext, 0) == NULL)
        {
            rc = SCARD_E_CANCELLED;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardConnectA(DWORD hContext, const char *szReader, DWORD dwShareMode, DWORD dwPreferredProtocols,
                   DWORD *phCard, DWORD *pdwActiveProtocol)
{
    struct handle *card;
    DWORD protocol = 0;
    LONG rc;

    if (phCard == NULL || pdwActiveProtocol == NULL)
    {
        return SCARD_E_INVALID_PARAMETER;
    }
    pthread_mutex_lock(&lock);
    if (find(hContext, 0) == NULL)
    {
        rc = SCARD_E_INVALID_HANDLE;
    }
    else if (szReader == NULL || strcmp(szReader, READERS) != 0)
    {
        rc = SCARD_E_UNKNOWN_READER;
    }
    else if (dwShareMode < SCARD_SHARE_EXCLUSIVE || dwShareMode > SCARD_SHARE_DIRECT)
    {
        rc = SCARD_E_INVALID_VALUE;
    }
    else if (!sharingAllowed(NULL, dwShareMode))
    {
        rc = SCARD_E_SHARING_VIOLATION;
    }
    else if ((rc = negotiate(dwShareMode, dwPreferredProtocols, &protocol)) == SCARD_S_SUCCESS)
    {
        card = add(1);
        if (card == NULL)
        {
            rc = SCARD_E_NO_MEMORY;
        }
        else
        {
            card->shareMode = dwShareMode;
            card->protocol = protocol;
            *phCard = card->id;
            *pdwActiveProtocol = protocol;
            pthread_cond_broadcast(&changed);
        }
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardReconnect(DWORD hCard, DWORD dwShareMode, DWORD dwPreferredProtocols, DWORD dwInitialization,
                    DWORD *pdwActiveProtocol)
{
    struct handle *card;
    DWORD protocol = 0;
    LONG rc;

    if (pdwActiveProtocol == NULL)
    {
        return SCARD_E_INVALID_PARAMETER;
    }
    pthread_mutex_lock(&lock);
    card = find(hCard, 1);
    if (card == NULL)
    {
        rc = SCARD_E_INVALID_HANDLE;
    }
    else if (dwShareMode < SCARD_SHARE_EXCLUSIVE || dwShareMode > SCARD_SHARE_DIRECT)
    {
        rc = SCARD_E_INVALID_VALUE;
    }
    else if (!sharingAllowed(card, dwShareMode))
    {
        rc = SCARD_E_SHARING_VIOLATION;
    }
    else if ((rc = negotiate(dwShareMode, dwPreferredProtocols, &protocol)) == SCARD_S_SUCCESS)
    {
        /* The fixed card comes back from any reset with the same ATR. */
        card->shareMode = dwShareMode;
        card->protocol = protocol;
        *pdwActiveProtocol = protocol;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardDisconnect(DWORD hCard, DWORD dwDisposition)
{
    struct handle *card;
    pthread_mutex_lock(&lock);
    card = find(hCard, 1);
    if (card != NULL)
    {
        drop(card);
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return card != NULL ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}

LONG SCardStatusA(DWORD hCard, char *mszReaderNames, DWORD *pcchReaderLen, DWORD *pdwState, DWORD *pdwProtocol,
                  unsigned char *pbAtr, DWORD *pcbAtrLen)
{
    struct handle *card;
    LONG rc;

    pthread_mutex_lock(&lock);
    card = find(hCard, 1);
    if (card == NULL)
    {
        rc = SCARD_E_INVALID_HANDLE;
    }
    else if ((rc = copyOut(READERS, sizeof READERS, mszReaderNames, pcchReaderLen)) == SCARD_S_SUCCESS
             && (rc = copyOut(ATR, sizeof ATR, pbAtr, pcbAtrLen)) == SCARD_S_SUCCESS)
    {
        if (pdwState != NULL)
        {
            *pdwState = SCARD_SPECIFIC;
        }
        if (pdwProtocol != NULL)
        {
            *pdwProtocol = card->protocol;
        }
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardTransmit(DWORD hCard, const SCARD_IO_REQUEST *pioSendPci, const unsigned char *pbSendBuffer,
                   DWORD cbSendLength, SCARD_IO_REQUEST *pioRecvPci, unsigned char *pbRecvBuffer,
                   DWORD *pcbRecvLength)
{
    struct handle *card;
    unsigned char response[258];
    DWORD length = 0;
    LONG rc;

    pthread_mutex_lock(&lock);
    card = find(hCard, 1);
    if (card == NULL)
    {
        rc = SCARD_E_INVALID_HANDLE;
    }
    else if (pioSendPci == NULL || pbSendBuffer == NULL || pcbRecvLength == NULL)
    {
        rc = SCARD_E_INVALID_PARAMETER;
    }
    else if (pioSendPci->dwProtocol != card->protocol)
    {
        rc = SCARD_E_PROTO_MISMATCH;
    }
    else
    {
        /* CLA INS P1 P2 [Le] carries no data; CLA INS P1 P2 Lc data [Le] carries Lc bytes. */
        unsigned int sw = 0x9000;
        if (cbSendLength < 4 || (cbSendLength > 5 && cbSendLength != 5u + pbSendBuffer[4]
                                 && cbSendLength != 6u + pbSendBuffer[4]))
        {
            sw = 0x6700;
        }
        else if (cbSendLength > 5)
        {
            length = pbSendBuffer[4];
            memcpy(response, pbSendBuffer + 5, length);
        }
        response[length++] = (unsigned char)(sw >> 8);
        response[length++] = (unsigned char)sw;
        rc = pbRecvBuffer == NULL ? SCARD_E_INVALID_PARAMETER : copyOut(response, length, pbRecvBuffer, pcbRecvLength);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}
