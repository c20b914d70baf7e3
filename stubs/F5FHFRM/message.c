/*
 * F5FHFRM - record file manager: messages and the process mutex.
 *
 * A replacement for the product's native record file manager (F5FHFRM.dll), written for this
 * project (see f5fhfrm.h). This file holds the exports that build and scan the messages
 * exchanged with FileManager, and LockMuObject/UnlockMuObject.
 *
 * Message format (requests and responses alike):
 *   byte 0      message type: 1 request, 2 response
 *   byte 1      0x84, then four bytes: the length of the body, big-endian
 *   body        parameters, one after another: type (one byte), value length, value
 * A value length is encoded as FetMsgLen reads it: one byte below 0x80 is the length itself;
 * 0x81 to 0x84 say that one to four big-endian length bytes follow. Numeric parameters
 * (BldNumParm) are four big-endian bytes. String parameters (BldStrParm) are the bytes given;
 * FM_KEY_DESCRIPTION is an array of four-byte zgfmkinf entries (length, flags, offset low byte,
 * offset high byte), one per key segment, a key ending at the first segment without
 * FMKEYF_NOT_LAST_SEGMENT. The parameter types and their values are MiddleFrame's constants.
 *
 * InitReqMsgBuild and the Bld* calls work on a request cursor kept per thread; InitMsgScan and
 * the Scan* calls on a scan cursor kept per thread. The caller keeps the buffer in place from
 * InitReqMsgBuild to its last Bld* call and from InitMsgScan to its last Scan* call.
 */
#include <string.h>
#include <errno.h>
#include <time.h>
#include "f5fhfrm.h"

static __thread msgbuild tbuild;
static __thread msgscan tscan;

static void put32be(uint8_t* p, uint32_t v)
{
    p[0] = (uint8_t)(v >> 24); p[1] = (uint8_t)(v >> 16); p[2] = (uint8_t)(v >> 8); p[3] = (uint8_t)v;
}

/* Encodes a value length; returns the number of bytes used. */
static int enclen(uint32_t len, uint8_t* out)
{
    int n, i;
    if (len < 0x80) {
        out[0] = (uint8_t)len;
        return 1;
    }
    n = len <= 0xff ? 1 : len <= 0xffff ? 2 : len <= 0xffffff ? 3 : 4;
    out[0] = (uint8_t)(0x80 | n);
    for (i = 0; i < n; i++)
        out[1 + i] = (uint8_t)(len >> (8 * (n - 1 - i)));
    return 1 + n;
}

/* Decodes a value length at *p without passing end; returns 0 in *used when it is malformed. */
static uint32_t declen(const uint8_t** p, const uint8_t* end, uint32_t* used)
{
    const uint8_t* q = *p;
    uint32_t len = 0;
    int n, i;
    *used = 0;
    if (q >= end)
        return 0;
    if (q[0] < 0x80) {
        *used = 1;
        *p = q + 1;
        return q[0];
    }
    n = q[0] & 0x7f;
    if (n < 1 || n > 4 || q + 1 + n > end)
        return 0;
    for (i = 0; i < n; i++)
        len = (len << 8) | q[1 + i];
    *used = (uint32_t)(1 + n);
    *p = q + 1 + n;
    return len;
}

void mb_init(msgbuild* b, uint8_t* buf, uint32_t cap, int type)
{
    b->buf = NULL;
    b->cap = b->pos = 0;
    if (buf == NULL || cap < MSG_HDR)
        return;
    buf[0] = (uint8_t)type;
    buf[1] = 0x84;
    put32be(buf + 2, 0);
    b->buf = buf;
    b->cap = cap;
    b->pos = MSG_HDR;
}

int mb_add(msgbuild* b, int type, const void* val, uint32_t len)
{
    uint8_t lb[5];
    int ll = enclen(len, lb);
    if (b->buf == NULL || type < 0 || type >= NUMBER_OF_FM_PARAMETER_TYPES ||
        (len != 0 && val == NULL) || (uint64_t)b->pos + 1 + ll + len > b->cap)
        return 0;
    b->buf[b->pos++] = (uint8_t)type;
    memcpy(b->buf + b->pos, lb, (size_t)ll);
    b->pos += (uint32_t)ll;
    if (len != 0)
        memcpy(b->buf + b->pos, val, len);
    b->pos += len;
    put32be(b->buf + 2, b->pos - MSG_HDR);
    return 1;
}

int mb_num(msgbuild* b, int type, uint32_t value)
{
    uint8_t v[4];
    put32be(v, value);
    return mb_add(b, type, v, 4);
}

int ms_init(msgscan* s, const uint8_t* buf, int type, uint32_t len)
{
    const uint8_t* p;
    uint32_t body, used;
    s->start = s->end = NULL;
    if (buf == NULL || len < 2 || buf[0] != (uint8_t)type)
        return 0;
    p = buf + 1;
    body = declen(&p, buf + len, &used);
    if (used == 0 || (uint64_t)(p - buf) + body > len)
        return 0;
    s->start = p;
    s->end = p + body;
    return 1;
}

int ms_find(const msgscan* s, int type, const uint8_t** val, uint32_t* len)
{
    const uint8_t* p = s->start;
    uint32_t l, used;
    int t;
    if (p == NULL)
        return 0;
    while (p < s->end) {
        t = *p++;
        l = declen(&p, s->end, &used);
        if (used == 0 || l > (uint32_t)(s->end - p))
            return 0;
        if (t == type) {
            *val = p;
            *len = l;
            return 1;
        }
        p += l;
    }
    return 0;
}

uint64_t ms_value(const uint8_t* val, uint32_t len)
{
    uint64_t v = 0;
    uint32_t i;
    if (len > 8)
        return 0;
    for (i = 0; i < len; i++)
        v = (v << 8) | val[i];
    return v;
}

/* ---- exports ---- */

void InitReqMsgBuild(uint8_t* MsgArray, int MsgLength)
{
    mb_init(&tbuild, MsgArray, MsgLength < 0 ? 0 : (uint32_t)MsgLength, FMMT_REQ_MSG);
}

unsigned char BldNumParm(int ParmType, uint32_t ParmValue)
{
    return (unsigned char)mb_num(&tbuild, ParmType, ParmValue);
}

unsigned char BldStrParm(int ParmType, uint32_t Length, const uint8_t* StringPtr)
{
    return (unsigned char)mb_add(&tbuild, ParmType, StringPtr, Length);
}

unsigned char InitMsgScan(const uint8_t* MsgArray, int MsgType, uint32_t MsgArrayLength)
{
    return (unsigned char)ms_init(&tscan, MsgArray, MsgType, MsgArrayLength);
}

unsigned char ScanErrOrInfoCode(int ParmType, int* Error)
{
    const uint8_t* v;
    uint32_t l;
    if ((ParmType != FM_ERROR_RESP_CODE && ParmType != FM_INFO_RESP_CODE) ||
        !ms_find(&tscan, ParmType, &v, &l) || l != 4)
        return 0;
    if (Error != NULL)
        *Error = (int)(uint32_t)ms_value(v, l);
    return 1;
}

/* Finds a parameter of the scanned message: its length, the address of its value in the
 * message and, for values of up to eight bytes, the value as a big-endian number. */
unsigned char ScanParmType(int ParmType, uint32_t* Length, const uint8_t** ValuePtr, uint64_t* Value)
{
    const uint8_t* v;
    uint32_t l;
    if (!ms_find(&tscan, ParmType, &v, &l))
        return 0;
    if (Length != NULL)
        *Length = l;
    if (ValuePtr != NULL)
        *ValuePtr = v;
    if (Value != NULL)
        *Value = ms_value(v, l);
    return 1;
}

/* Decodes the length at *MessagePointer, moves the pointer past it and returns the length. */
uint32_t FetMsgLen(const uint8_t** MessagePointer, uint32_t* LengthLength)
{
    const uint8_t* p;
    uint32_t used = 0, len = 0;
    if (MessagePointer != NULL && *MessagePointer != NULL) {
        p = *MessagePointer;
        len = declen(&p, p + 5, &used);
        if (used != 0)
            *MessagePointer = p;
    }
    if (LengthLength != NULL)
        *LengthLength = used;
    return len;
}

/* ---- the process mutex callers hold around a request ---- */

static pthread_mutex_t mu;
static pthread_once_t muonce = PTHREAD_ONCE_INIT;

static void muinit(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&mu, &a);
    pthread_mutexattr_destroy(&a);
}

/* Waits Timeout milliseconds for the mutex, for ever when Timeout is negative. ERRCODE gets 0,
 * 258 on a time-out, or the error number. */
unsigned char LockMuObject(int Timeout, int* ERRCODE)
{
    struct timespec ts;
    int rc;
    pthread_once(&muonce, muinit);
    if (Timeout < 0) {
        rc = pthread_mutex_lock(&mu);
    } else {
        clock_gettime(CLOCK_REALTIME, &ts);
        ts.tv_sec += Timeout / 1000;
        ts.tv_nsec += (long)(Timeout % 1000) * 1000000L;
        if (ts.tv_nsec >= 1000000000L) {
            ts.tv_sec++;
            ts.tv_nsec -= 1000000000L;
        }
        rc = pthread_mutex_timedlock(&mu, &ts);
    }
    if (ERRCODE != NULL)
        *ERRCODE = rc == 0 ? 0 : rc == ETIMEDOUT ? 258 : rc;
    return rc == 0;
}

unsigned char UnlockMuObject(int* ERRCODE)
{
    int rc;
    pthread_once(&muonce, muinit);
    rc = pthread_mutex_unlock(&mu);
    if (ERRCODE != NULL)
        *ERRCODE = rc;
    return rc == 0;
}
