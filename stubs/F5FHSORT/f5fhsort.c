/*
 * F5FHSORT - sort engine.
 *
 * A replacement for the product's native sort engine (F5FHSORT.dll), written for this project
 * from its callers: part 009 NativeSort declares the exports, part 022 ZGBSRTAD lays out the
 * blocks, and 016 Sort (JMP6SOMG, JMP6RELS, JMP6RETN, JMP6MRGP) drives them. Built with gcc into
 * libF5FHSORT.so, which Mono loads for "F5FHSORT.dll" from the application folder. Records are
 * kept and sorted in memory.
 *
 * The blocks (all numbers little-endian, 8-byte fields unless said otherwise):
 *   function area (64)  put, get, merge, init, term, reserve1, reserve2, handle
 *   prime area (72)     +8 function (115 SORT, 109 MERGE), +9 record form (102 fixed,
 *                       118 variable), +10 options (bit 1 EQUALS), +14 cdmode, +16 maximum record
 *                       length, +24 number of inputs of a MERGE
 *   record area (88)    +0 sort_table (the engine's context, kept by the caller between calls),
 *                       +8 errdetail, +16 in_count, +24 out_count, +32 rec_addr, +40 rec_len,
 *                       +48 rec_status (1 byte: 16 a record, 17 the input has ended),
 *                       +50 mgrec_string (2 bytes: the input of a MERGE), +56 mgrec_addr,
 *                       +64 mgrec_len
 *   key area            count, then 32 bytes a key: +0 offset (0-based), +8 length, +16 type,
 *                       +17 order (16 ascending, 32 descending), +24 collating table address
 * Results: 0 done, 1 end (bsrtget: no record left; bsrtmrge: every input has ended), 8 failure
 * with the reason in errdetail (ERR_*).
 *
 * SORT: bsrtput keeps each record with status 16; status 17 ends the input and sorts (bsrtget
 * also sorts when the input was not ended). With EQUALS records of equal keys keep their input
 * order. bsrtget points rec_addr/rec_len at the next record.
 * MERGE: bsrtmrge takes the next record of an input (16) or the end of that input (17). The
 * inputs are read first in the order 0, 1, ..., then always the input whose record went out
 * last; mgrec_string names the input wanted next. Once every input that has not ended holds a
 * record, the lowest one (the first input on equal keys) goes out through mgrec_addr/mgrec_len;
 * otherwise mgrec_addr is 0.
 *
 * Key types are those Sort.cs maps the SMB2 key attributes to (KT_*): 162 comes from ZDL and ATO,
 * 163/164/165 from ALS, ATS and ALO; the binary attribute SB5 (COMP-5) gives 199/173, FB1 and FB2
 * give 194/198. Type 255 (an attribute with no code) and order 255 (the national sequences) are
 * refused at open (ERR_KEY).
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <time.h>
#include <pthread.h>

/* errdetail values */
#define ERR_PRIME   1   /* function, record length or number of inputs not usable */
#define ERR_KEY     2   /* key type or order not supported, or the key lies outside the record */
#define ERR_MEMORY  3   /* no memory */
#define ERR_STATE   4   /* call out of order (no context, a record after the end of input) */

#define FAILED      8

/* key types */
#define KT_CHAR     161  /* bytes */
#define KT_ZONED    162  /* zoned decimal, sign over the last digit */
#define KT_ZONED_LS 163  /* zoned decimal, leading separate sign */
#define KT_ZONED_TS 164  /* zoned decimal, trailing separate sign */
#define KT_ZONED_LO 165  /* zoned decimal, sign over the first digit */
#define KT_UPACKED  175  /* packed decimal, no sign */
#define KT_BIT      193  /* bit string: bytes */
#define KT_SBIN     194  /* binary, signed, high-order byte first */
#define KT_FLOAT    195  /* floating point, 4 or 8 bytes in machine order */
#define KT_PACKED   197  /* packed decimal, signed */
#define KT_UBIN     198  /* binary, unsigned, high-order byte first */
#define KT_SBIN5    199  /* binary, signed, machine order (COMP-5) */
#define KT_UBIN5    173  /* binary, unsigned, machine order (COMP-5) */
#define KT_COLSEQ   202  /* bytes ranked by the program's collating table */
#define KT_NATIONAL 213  /* UTF-16 units, low byte first */
#define KT_UTF8     215  /* UTF-8 bytes */

typedef struct {
    size_t pos, len;
    uint8_t type, order;
    const uint8_t* table;
} sortkey;

typedef struct {
    size_t len, seq;
    uint8_t data[];
} record;

typedef struct {
    int merge, equals, cdmode, ended, nkeys;
    size_t maxlen, keyend;
    sortkey* keys;
    record** recs;
    size_t count, cap, next;
    /* MERGE */
    size_t inputs, primed, want;
    record** pending;
    uint8_t* done;
    record* out;
} context;

static uint64_t get64(const uint8_t* p) { uint64_t v; memcpy(&v, p, 8); return v; }
static void put64(uint8_t* p, uint64_t v) { memcpy(p, &v, 8); }

static int fail(uint8_t* rec, int detail)
{
    put64(rec + 8, (uint64_t)detail);
    return FAILED;
}

/* A zoned digit with its sign: the low half of the byte, negative as the program's sign
 * convention says (cdmode 239: 'A'..'I' +1..+9, 'J'..'R' -1..-9, '{' +0, '}' -0; otherwise the
 * zones 0x5_ and 0x7_ are negative). */
static int zdigit(uint8_t b, int cdmode, int* neg)
{
    if (cdmode == 239) {
        if (b == 0x7B || b == 0x7D) { *neg = b == 0x7D; return 0; }
        if (b >= 0x4A && b <= 0x52) { *neg = 1; return b - 0x49; }
        *neg = 0;
        return b & 0x0F;
    }
    *neg = (b & 0xF0) == 0x50 || (b & 0xF0) == 0x70;
    return b & 0x0F;
}

/* Compares two signed decimal numbers given as digit strings of equal length. */
static int cmpdec(const uint8_t* da, int nega, const uint8_t* db, int negb, size_t n)
{
    size_t i;
    int za = 1, zb = 1, c;
    for (i = 0; i < n; i++) { if (da[i]) za = 0; if (db[i]) zb = 0; }
    if (za) nega = 0;
    if (zb) negb = 0;
    if (nega != negb) return nega ? -1 : 1;
    c = memcmp(da, db, n);
    return nega ? -c : c;
}

static int cmpzoned(const uint8_t* a, const uint8_t* b, size_t n, uint8_t type, int cdmode)
{
    uint8_t da[64], db[64];
    size_t i, first = 0, last = n, sign;
    int nega = 0, negb = 0, dummy;
    if (n > 64) return memcmp(a, b, n);
    if (type == KT_ZONED_LS) { first = 1; nega = a[0] == '-'; negb = b[0] == '-'; }
    if (type == KT_ZONED_TS) { last = n - 1; nega = a[n - 1] == '-'; negb = b[n - 1] == '-'; }
    sign = type == KT_ZONED ? n - 1 : type == KT_ZONED_LO ? 0 : n;
    for (i = first; i < last; i++) {
        if (i == sign) {
            da[i - first] = (uint8_t)zdigit(a[i], cdmode, &nega);
            db[i - first] = (uint8_t)zdigit(b[i], cdmode, &negb);
        } else {
            da[i - first] = (uint8_t)zdigit(a[i], 0, &dummy);
            db[i - first] = (uint8_t)zdigit(b[i], 0, &dummy);
        }
    }
    return cmpdec(da, nega, db, negb, last - first);
}

static int cmppacked(const uint8_t* a, const uint8_t* b, size_t n, int sign)
{
    uint8_t da[32], db[32];
    int nega, negb;
    if (n > 32) return memcmp(a, b, n);
    memcpy(da, a, n);
    memcpy(db, b, n);
    nega = sign && ((a[n - 1] & 0x0F) == 0x0D || (a[n - 1] & 0x0F) == 0x0B);
    negb = sign && ((b[n - 1] & 0x0F) == 0x0D || (b[n - 1] & 0x0F) == 0x0B);
    da[n - 1] &= 0xF0;
    db[n - 1] &= 0xF0;
    return cmpdec(da, nega, db, negb, n);
}

/* Binary numbers of any length: high-order byte first, or last (machine order). */
static int cmpbinary(const uint8_t* a, const uint8_t* b, size_t n, int sign, int bigendian)
{
    size_t i;
    for (i = 0; i < n; i++) {
        size_t k = bigendian ? i : n - 1 - i;
        int x = a[k], y = b[k];
        if (i == 0 && sign) { x ^= 0x80; y ^= 0x80; }
        if (x != y) return x < y ? -1 : 1;
    }
    return 0;
}

static int cmpfloat(const uint8_t* a, const uint8_t* b, size_t n)
{
    double x, y;
    if (n == 4) { float f, g; memcpy(&f, a, 4); memcpy(&g, b, 4); x = f; y = g; }
    else if (n == 8) { memcpy(&x, a, 8); memcpy(&y, b, 8); }
    else return memcmp(a, b, n);
    return x < y ? -1 : x > y ? 1 : 0;
}

static int cmpkey(const context* c, const sortkey* k, const uint8_t* ra, const uint8_t* rb)
{
    const uint8_t* a = ra + k->pos;
    const uint8_t* b = rb + k->pos;
    size_t i, n = k->len;
    switch (k->type) {
    case KT_COLSEQ:
        for (i = 0; i < n; i++)
            if (k->table[a[i]] != k->table[b[i]]) return k->table[a[i]] < k->table[b[i]] ? -1 : 1;
        return 0;
    case KT_ZONED: case KT_ZONED_LS: case KT_ZONED_TS: case KT_ZONED_LO:
        return cmpzoned(a, b, n, k->type, c->cdmode);
    case KT_PACKED: return cmppacked(a, b, n, 1);
    case KT_UPACKED: return cmppacked(a, b, n, 0);
    case KT_SBIN: return cmpbinary(a, b, n, 1, 1);
    case KT_UBIN: return cmpbinary(a, b, n, 0, 1);
    case KT_SBIN5: return cmpbinary(a, b, n, 1, 0);
    case KT_UBIN5: return cmpbinary(a, b, n, 0, 0);
    case KT_FLOAT: return cmpfloat(a, b, n);
    case KT_NATIONAL:
        for (i = 0; i + 1 < n; i += 2) {
            unsigned x = a[i] | a[i + 1] << 8, y = b[i] | b[i + 1] << 8;
            if (x != y) return x < y ? -1 : 1;
        }
        return 0;
    default: /* KT_CHAR, KT_BIT, KT_UTF8 */
        return memcmp(a, b, n);
    }
}

static int known(uint8_t type)
{
    switch (type) {
    case KT_CHAR: case KT_ZONED: case KT_ZONED_LS: case KT_ZONED_TS: case KT_ZONED_LO:
    case KT_UPACKED: case KT_BIT: case KT_SBIN: case KT_FLOAT: case KT_PACKED: case KT_UBIN:
    case KT_SBIN5: case KT_UBIN5: case KT_COLSEQ: case KT_NATIONAL: case KT_UTF8:
        return 1;
    }
    return 0;
}

static int cmprec(const context* c, const record* a, const record* b)
{
    int i, r;
    for (i = 0; i < c->nkeys; i++) {
        r = cmpkey(c, &c->keys[i], a->data, b->data);
        if (r != 0) return c->keys[i].order == 32 ? -r : r;
    }
    return 0;
}

static int cmpsort(const void* x, const void* y, void* arg)
{
    const context* c = arg;
    const record* a = *(record* const*)x;
    const record* b = *(record* const*)y;
    int r = cmprec(c, a, b);
    if (r == 0 && c->equals) r = a->seq < b->seq ? -1 : a->seq > b->seq ? 1 : 0;
    return r;
}

/* A copy of the record, at least as long as the keys reach. */
static record* keep(const context* c, const uint8_t* rec, size_t seq)
{
    size_t len = get64(rec + 40);
    const uint8_t* data = (const uint8_t*)(uintptr_t)get64(rec + 32);
    record* r;
    if (len > c->maxlen) len = c->maxlen;
    r = calloc(1, sizeof(record) + (len > c->keyend ? len : c->keyend));
    if (r == NULL) return NULL;
    r->len = len;
    r->seq = seq;
    if (len > 0 && data != NULL) memcpy(r->data, data, len);
    return r;
}

static context* ctx(uint8_t* rec)
{
    return (context*)(uintptr_t)get64(rec);
}

static void release(context* c)
{
    size_t i;
    if (c == NULL) return;
    for (i = 0; i < c->count; i++) free(c->recs[i]);
    for (i = 0; i < c->inputs; i++) free(c->pending[i]);
    free(c->recs);
    free(c->pending);
    free(c->done);
    free(c->out);
    free(c->keys);
    free(c);
}

int bsrtput(uint8_t* rec);
int bsrtget(uint8_t* rec);
int bsrtmrge(uint8_t* rec);

int bsrtopen(void* handle, uint8_t* func, uint8_t* prime, uint8_t* rec, uint8_t* key, void* file, uint8_t* opt)
{
    context* c;
    uint64_t i, n = get64(key);
    (void)handle; (void)file; (void)opt;
    put64(rec, 0);
    put64(rec + 8, 0);
    if ((prime[8] != 115 && prime[8] != 109) || get64(prime + 16) == 0 ||
        (prime[8] == 109 && get64(prime + 24) == 0))
        return fail(rec, ERR_PRIME);
    c = calloc(1, sizeof(context));
    if (c == NULL || (c->keys = calloc(n + 1, sizeof(sortkey))) == NULL) {
        free(c);
        return fail(rec, ERR_MEMORY);
    }
    c->merge = prime[8] == 109;
    c->equals = prime[10] & 1;
    c->cdmode = prime[14];
    c->maxlen = get64(prime + 16);
    c->nkeys = (int)n;
    for (i = 0; i < n; i++) {
        const uint8_t* e = key + 8 + 32 * i;
        sortkey* k = &c->keys[i];
        k->pos = get64(e);
        k->len = get64(e + 8);
        k->type = e[16];
        k->order = e[17];
        k->table = (const uint8_t*)(uintptr_t)get64(e + 24);
        if ((k->order != 16 && k->order != 32) || k->pos + k->len > c->maxlen ||
            (k->type == KT_COLSEQ && k->table == NULL) ||
            (k->type == KT_FLOAT && k->len != 4 && k->len != 8) || !known(k->type)) {
            release(c);
            return fail(rec, ERR_KEY);
        }
        if (k->pos + k->len > c->keyend) c->keyend = k->pos + k->len;
    }
    if (c->merge) {
        c->inputs = get64(prime + 24);
        c->pending = calloc(c->inputs, sizeof(record*));
        c->done = calloc(c->inputs, 1);
        if (c->pending == NULL || c->done == NULL) {
            release(c);
            return fail(rec, ERR_MEMORY);
        }
    }
    /* the entries a caller may call through the function area */
    put64(func + 0, (uint64_t)(uintptr_t)bsrtput);
    put64(func + 8, (uint64_t)(uintptr_t)bsrtget);
    put64(func + 16, (uint64_t)(uintptr_t)bsrtmrge);
    put64(rec, (uint64_t)(uintptr_t)c);
    put64(rec + 16, 0);
    put64(rec + 24, 0);
    return 0;
}

int bsrtclse(void* handle, uint8_t* func, uint8_t* prime, uint8_t* rec)
{
    (void)handle; (void)func; (void)prime;
    release(ctx(rec));
    put64(rec, 0);
    return 0;
}

static void sortall(context* c)
{
    c->ended = 1;
    qsort_r(c->recs, c->count, sizeof(record*), cmpsort, c);
}

int bsrtput(uint8_t* rec)
{
    context* c = ctx(rec);
    record* r;
    if (c == NULL || c->merge || c->ended) return fail(rec, ERR_STATE);
    if (rec[48] == 17) {
        sortall(c);
        return 0;
    }
    if (c->count == c->cap) {
        size_t cap = c->cap ? c->cap * 2 : 64;
        record** recs = realloc(c->recs, cap * sizeof(record*));
        if (recs == NULL) return fail(rec, ERR_MEMORY);
        c->recs = recs;
        c->cap = cap;
    }
    if ((r = keep(c, rec, c->count)) == NULL) return fail(rec, ERR_MEMORY);
    c->recs[c->count++] = r;
    put64(rec + 16, c->count);
    return 0;
}

int bsrtget(uint8_t* rec)
{
    context* c = ctx(rec);
    record* r;
    if (c == NULL || c->merge) return fail(rec, ERR_STATE);
    if (!c->ended) sortall(c);
    if (c->next >= c->count) return 1;
    r = c->recs[c->next++];
    put64(rec + 32, (uint64_t)(uintptr_t)r->data);
    put64(rec + 40, r->len);
    put64(rec + 24, c->next);
    return 0;
}

int bsrtmrge(uint8_t* rec)
{
    context* c = ctx(rec);
    size_t i, low = (size_t)-1;
    if (c == NULL || !c->merge || c->want >= c->inputs) return fail(rec, ERR_STATE);
    put64(rec + 56, 0);
    put64(rec + 64, 0);
    if (rec[48] == 17) {
        c->done[c->want] = 1;
    } else {
        record* r = keep(c, rec, 0);
        if (r == NULL) return fail(rec, ERR_MEMORY);
        free(c->pending[c->want]);
        c->pending[c->want] = r;
        put64(rec + 16, get64(rec + 16) + 1);
    }
    if (c->primed < c->inputs) c->primed++;
    if (c->primed < c->inputs) {
        c->want = c->primed;
        rec[50] = (uint8_t)c->want;
        rec[51] = (uint8_t)(c->want >> 8);
        return 0;
    }
    for (i = 0; i < c->inputs; i++)
        if (c->pending[i] != NULL && (low == (size_t)-1 || cmprec(c, c->pending[i], c->pending[low]) < 0))
            low = i;
    if (low == (size_t)-1) return 1;
    free(c->out);
    c->out = c->pending[low];
    c->pending[low] = NULL;
    c->want = low;
    put64(rec + 56, (uint64_t)(uintptr_t)c->out->data);
    put64(rec + 64, c->out->len);
    put64(rec + 24, get64(rec + 24) + 1);
    rec[50] = (uint8_t)low;
    rec[51] = (uint8_t)(low >> 8);
    return 0;
}

/* ---- the process mutex held from the open of a SORT or MERGE to its close ---- */

static pthread_mutex_t mu;
static pthread_once_t muonce = PTHREAD_ONCE_INIT;

static void muinit(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_ERRORCHECK);
    pthread_mutex_init(&mu, &a);
    pthread_mutexattr_destroy(&a);
}

/* Waits Timeout milliseconds for the mutex, for ever when Timeout is negative. Returns 1 when it
 * is held; otherwise 0 with ERRCODE 128 when this thread holds it already (a SORT within a
 * SORT), 258 on a time-out, or the error number. */
unsigned char bsrtlock(int Timeout, int* ERRCODE)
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
        *ERRCODE = rc == 0 ? 0 : rc == EDEADLK ? 128 : rc == ETIMEDOUT ? 258 : rc;
    return rc == 0;
}

unsigned char bsrtunlk(int* ERRCODE)
{
    int rc;
    pthread_once(&muonce, muinit);
    rc = pthread_mutex_unlock(&mu);
    if (ERRCODE != NULL)
        *ERRCODE = rc;
    return rc == 0;
}
