/*
 * F5FHFRM - record file manager: relative and indexed files.
 *
 * A replacement for the product's native record file manager (F5FHFRM.dll), written for this
 * project (see f5fhfrm.h). On-disk format, shared by both organisations:
 *   header  0   8 bytes  "PVRELAT1" (relative) or "PVINDEX1" (indexed)
 *           8   4 bytes  maximum record length   (all numbers little-endian)
 *           12  4 bytes  minimum record length
 *           16  4 bytes  flags: bit 0 variable-length records
 *           20  4 bytes  number of keys (indexed), primary key first
 *           24  4 bytes  number of key segments
 *           28  4 bytes  update count: zero when the file is made, one more after each WRITE,
 *                        REWRITE and DELETE
 *           32  the key segments, four bytes each as in FM_KEY_DESCRIPTION: length, flags
 *               (0x10 duplicates allowed, 0x20 not the last segment of its key), offset low
 *               byte, offset high byte
 *   slots   then one slot per record: a state byte (0 empty, 1 record), the record length
 *           (4 bytes), for indexed files one 4-byte sequence number per key, and the maximum
 *           record length of data.
 * Relative files keep record n in slot n; a slot never written or deleted is empty, and reading
 * in sequence skips it. Indexed files append every record in a new slot and never reuse one;
 * the indexes live in memory, one sorted array per key, rebuilt from the slots when the file is
 * opened. Records with equal key values are kept in the order of their sequence numbers, which
 * a write gives to every key of the record and a rewrite to each key whose value it changes, so
 * duplicates come back in the order they were written.
 * Runs (processes) that share the file take the request lock for each request (kf_sync) and,
 * when the update count moved since their last request, reload the slots and the indexes.
 */
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <unistd.h>
#include <fcntl.h>
#include "f5fhfrm.h"

#define HDR_FIXED 32

void put32le(uint8_t* p, uint32_t v)
{
    p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); p[2] = (uint8_t)(v >> 16); p[3] = (uint8_t)(v >> 24);
}

uint32_t get32le(const uint8_t* p)
{
    return p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

/* Reads n bytes at off; what lies past the end of the file reads as zeros. */
static int prall(int fd, void* b, size_t n, off_t off)
{
    ssize_t got = rdfull(fd, b, n, off);
    if (got < 0)
        return -errno;
    memset((char*)b + got, 0, n - (size_t)got);
    return 0;
}

/* ---- key descriptions ---- */

int kd_parse(const uint8_t* d, uint32_t len, keydef* k, int* nk)
{
    keydef* cur = NULL;
    uint32_t i;
    int n = 0;
    if (len % 4 != 0)
        return VCFKEYSEG;
    for (i = 0; i < len; i += 4) {
        if (cur == NULL) {
            if (n >= MAXKEY)
                return VCFKEYSEG;
            cur = &k[n++];
            memset(cur, 0, sizeof *cur);
        }
        if (cur->nseg >= MAXSEG || d[i] == 0)
            return VCFKEYSEG;
        cur->seg[cur->nseg].len = d[i];
        cur->seg[cur->nseg].off = d[i + 2] | (uint32_t)d[i + 3] << 8;
        cur->len += d[i];
        cur->nseg++;
        if (d[i + 1] & FMKEYF_DUPLICATES_ALLOWED)
            cur->dup = 1;
        if (!(d[i + 1] & FMKEYF_NOT_LAST_SEGMENT))
            cur = NULL;
    }
    if (cur != NULL)
        return VCFKEYSEG;
    *nk = n;
    return 0;
}

static uint32_t kd_encode(const keydef* k, int nk, uint8_t* out)
{
    uint32_t p = 0;
    int i, j;
    for (i = 0; i < nk; i++)
        for (j = 0; j < k[i].nseg; j++) {
            out[p] = (uint8_t)k[i].seg[j].len;
            out[p + 1] = (uint8_t)((k[i].dup ? FMKEYF_DUPLICATES_ALLOWED : 0) |
                                   (j + 1 < k[i].nseg ? FMKEYF_NOT_LAST_SEGMENT : 0));
            out[p + 2] = (uint8_t)k[i].seg[j].off;
            out[p + 3] = (uint8_t)(k[i].seg[j].off >> 8);
            p += 4;
        }
    return p;
}

/* Key k of a record; bytes past the record length count as zeros. */
void kx(const keydef* k, const uint8_t* rec, uint32_t reclen, uint8_t* out)
{
    uint32_t p = 0, j;
    int s;
    for (s = 0; s < k->nseg; s++)
        for (j = 0; j < k->seg[s].len; j++, p++)
            out[p] = k->seg[s].off + j < reclen ? rec[k->seg[s].off + j] : 0;
}

/* ---- in-memory indexes: entries sorted by key, then by sequence number ---- */

static int ecmp(const ientry* e, const uint8_t* key, uint32_t cmplen, uint32_t seq, int useseq)
{
    int c = memcmp(e->key, key, cmplen);
    if (c != 0 || !useseq)
        return c;
    return e->seq < seq ? -1 : e->seq > seq;
}

/* First entry not below the probe (upper == 0) or above it (upper == 1). */
static uint32_t ix_bound(const kindex* x, const uint8_t* key, uint32_t cmplen, uint32_t seq, int useseq, int upper)
{
    uint32_t lo = 0, hi = x->n, mid;
    int c;
    while (lo < hi) {
        mid = lo + (hi - lo) / 2;
        c = ecmp(&x->e[mid], key, cmplen, seq, useseq);
        if (c < 0 || (upper && c == 0))
            lo = mid + 1;
        else
            hi = mid;
    }
    return lo;
}

/* Makes room for one more entry. */
static int ix_grow(kindex* x)
{
    ientry* ne;
    if (x->n == x->cap) {
        ne = realloc(x->e, (x->cap ? x->cap * 2 : 64) * sizeof *ne);
        if (ne == NULL)
            return -ENOMEM;
        x->e = ne;
        x->cap = x->cap ? x->cap * 2 : 64;
    }
    return 0;
}

static int ix_insert(kindex* x, uint32_t klen, const uint8_t* key, uint32_t slot, uint32_t seq)
{
    uint32_t i;
    uint8_t* k;
    if (ix_grow(x) != 0)
        return -ENOMEM;
    k = malloc(klen ? klen : 1);
    if (k == NULL)
        return -ENOMEM;
    memcpy(k, key, klen);
    i = ix_bound(x, key, klen, seq, 1, 0);
    memmove(&x->e[i + 1], &x->e[i], (x->n - i) * sizeof *x->e);
    x->e[i].key = k;
    x->e[i].slot = slot;
    x->e[i].seq = seq;
    x->n++;
    return 0;
}

static void ix_remove(kindex* x, uint32_t klen, const uint8_t* key, uint32_t seq)
{
    uint32_t i = ix_bound(x, key, klen, seq, 1, 0);
    if (i < x->n && x->e[i].seq == seq) {
        free(x->e[i].key);
        memmove(&x->e[i], &x->e[i + 1], (x->n - i - 1) * sizeof *x->e);
        x->n--;
    }
}

/* Number of entries of the index with this key value. */
static uint32_t ix_count(const kindex* x, const uint8_t* key, uint32_t klen)
{
    return ix_bound(x, key, klen, 0, 0, 1) - ix_bound(x, key, klen, 0, 0, 0);
}

static uint32_t sortlen;

static int sortcmp(const void* a, const void* b)
{
    const ientry* x = a;
    const ientry* y = b;
    int c = memcmp(x->key, y->key, sortlen);
    return c != 0 ? c : x->seq < y->seq ? -1 : x->seq > y->seq;
}

/* ---- slots ---- */

static off_t soff(const shfile* f, uint32_t n)
{
    return (off_t)f->hdr + (off_t)(n - 1) * f->slot;
}

static int setused(shfile* f, uint32_t n, uint8_t v)
{
    uint8_t* nu;
    uint32_t cap;
    if (n >= f->usedcap) {
        cap = f->usedcap ? f->usedcap : 64;
        while (cap <= n)
            cap *= 2;
        nu = realloc(f->used, cap);
        if (nu == NULL)
            return -ENOMEM;
        memset(nu + f->usedcap, 0, cap - f->usedcap);
        f->used = nu;
        f->usedcap = cap;
    }
    f->used[n] = v;
    if (n > f->nslots)
        f->nslots = n;
    return 0;
}

static int isused(const shfile* f, uint32_t n)
{
    return n >= 1 && n <= f->nslots && n < f->usedcap && f->used[n];
}

/* Reads slot n: its record length, its sequence numbers (seqs may be NULL) and maxrl bytes of
 * data. */
static int sread(shfile* f, uint32_t n, uint32_t* len, uint32_t* seqs, uint8_t* data)
{
    uint32_t sl = 5 + 4 * (uint32_t)f->nkeys;
    uint8_t hd[5 + 4 * MAXKEY];
    int rc = prall(f->fd, hd, sl, soff(f, n)), k;
    if (rc == 0)
        rc = prall(f->fd, data, f->maxrl, soff(f, n) + sl);
    *len = get32le(hd + 1);
    if (*len > f->maxrl)
        *len = f->maxrl;
    for (k = 0; seqs != NULL && k < f->nkeys; k++)
        seqs[k] = get32le(hd + 5 + 4 * k);
    return rc;
}

static int swrite(shfile* f, uint32_t n, uint32_t len, const uint32_t* seqs, const uint8_t* data)
{
    uint32_t sl = 5 + 4 * (uint32_t)f->nkeys;
    uint8_t* b = calloc(1, f->slot);
    int rc, k;
    if (b == NULL)
        return -ENOMEM;
    b[0] = 1;
    put32le(b + 1, len);
    for (k = 0; k < f->nkeys; k++)
        put32le(b + 5 + 4 * k, seqs[k]);
    memcpy(b + sl, data, f->maxrl);
    rc = wrfull(f->fd, b, f->slot, soff(f, n));
    free(b);
    return rc;
}

static int sclear(shfile* f, uint32_t n)
{
    uint8_t z = 0;
    return wrfull(f->fd, &z, 1, soff(f, n));
}

static int reclen_ok(const shfile* f, const fmreq* rq, uint32_t* len)
{
    uint32_t cap = rq->has_bufcap ? rq->bufcap : f->maxrl;
    *len = rq->has_reclen ? rq->reclen : f->maxrl;
    if (!f->varlen)
        *len = f->maxrl;
    return !(*len == 0 || *len > f->maxrl || (f->varlen && (*len > cap || *len < f->minrl)));
}

/* ---- open ---- */

static int loadindexes(shfile* f)
{
    uint8_t* data = malloc(f->maxrl ? f->maxrl : 1);
    uint32_t n, len, seqs[MAXKEY];
    int k, rc = 0;
    uint8_t st;
    if (data == NULL)
        return -ENOMEM;
    for (n = 1; n <= f->nslots && rc == 0; n++) {
        rc = prall(f->fd, &st, 1, soff(f, n));
        if (rc != 0 || st != 1)
            continue;
        rc = setused(f, n, 1);
        if (f->org != FMFO_INDEXED || rc != 0)
            continue;
        rc = sread(f, n, &len, seqs, data);
        for (k = 0; k < f->nkeys && rc == 0; k++) {
            kindex* x = &f->idx[k];
            rc = ix_grow(x);
            if (rc != 0)
                break;
            x->e[x->n].key = malloc(f->key[k].len);
            if (x->e[x->n].key == NULL) {
                rc = -ENOMEM;
                break;
            }
            kx(&f->key[k], data, len, x->e[x->n].key);
            x->e[x->n].slot = n;
            x->e[x->n].seq = seqs[k];
            if (seqs[k] >= f->seq)
                f->seq = seqs[k] + 1;
            x->n++;
        }
    }
    for (k = 0; k < f->nkeys; k++) {
        sortlen = f->key[k].len;
        if (f->idx[k].n > 1)
            qsort(f->idx[k].e, f->idx[k].n, sizeof(ientry), sortcmp);
    }
    free(data);
    return rc;
}

/* Loads the file (fresh) or checks the request against the file already loaded. */
int kf_open(shfile* f, const fmreq* rq, int fresh)
{
    keydef rk[MAXKEY];
    uint8_t hd[HDR_FIXED], *segs;
    const char* magic = f->org == FMFO_INDEXED ? "PVINDEX1" : "PVRELAT1";
    uint32_t nseg = 0;
    off_t size;
    int rn = 0, k, s, rc;

    if (f->org == FMFO_INDEXED) {
        rc = kd_parse(rq->keydesc, rq->keydesclen, rk, &rn);
        if (rc != 0)
            return rc;
        if (rn == 0)
            return VCFKEYSEG;
    }
    if (fresh) {
        size = lseek(f->fd, 0, SEEK_END);
        if (size < 0)
            return -errno;
        if (size == 0) {
            if (rq->maxrl == 0)
                return VCFINVRL;
            f->maxrl = rq->maxrl;
            f->minrl = rq->minrl;
            f->varlen = (rq->oflags & FMOF_VARIABLE_LENGTH_RECORDS) != 0;
            f->nkeys = rn;
            for (k = 0; k < rn; k++) {
                f->key[k] = rk[k];
                nseg += (uint32_t)rk[k].nseg;
            }
            f->hdr = HDR_FIXED + 4 * nseg;
            f->slot = 5 + 4 * (uint32_t)f->nkeys + f->maxrl;
            f->nslots = 0;
            f->seq = 1;
            f->gen = 0;
            if (f->rw) {
                segs = calloc(1, f->hdr);
                if (segs == NULL)
                    return -ENOMEM;
                memcpy(segs, magic, 8);
                put32le(segs + 8, f->maxrl);
                put32le(segs + 12, f->minrl);
                put32le(segs + 16, f->varlen ? 1 : 0);
                put32le(segs + 20, (uint32_t)f->nkeys);
                put32le(segs + 24, nseg);
                kd_encode(f->key, f->nkeys, segs + HDR_FIXED);
                rc = wrfull(f->fd, segs, f->hdr, 0);
                free(segs);
                if (rc != 0)
                    return rc;
            }
        } else {
            rc = prall(f->fd, hd, HDR_FIXED, 0);
            if (rc != 0)
                return rc;
            if (size < HDR_FIXED || memcmp(hd, magic, 8) != 0)
                return VCFKYSEQ;
            f->maxrl = get32le(hd + 8);
            f->minrl = get32le(hd + 12);
            f->varlen = (get32le(hd + 16) & 1) != 0;
            nseg = get32le(hd + 24);
            if (f->maxrl == 0 || nseg > MAXKEY * MAXSEG || get32le(hd + 20) > MAXKEY)
                return VCFKYSEQ;
            f->hdr = HDR_FIXED + 4 * nseg;
            if (nseg > 0) {
                segs = malloc(4 * nseg);
                if (segs == NULL)
                    return -ENOMEM;
                rc = prall(f->fd, segs, 4 * nseg, HDR_FIXED);
                if (rc == 0)
                    rc = kd_parse(segs, 4 * nseg, f->key, &f->nkeys);
                free(segs);
                if (rc != 0)
                    return VCFKYSEQ;
            }
            f->slot = 5 + 4 * (uint32_t)f->nkeys + f->maxrl;
            f->seq = 1;
            f->gen = get32le(hd + 28);
            f->nslots = size > (off_t)f->hdr ? (uint32_t)((size - f->hdr) / f->slot) : 0;
            rc = loadindexes(f);
            if (rc != 0)
                return rc;
        }
    }
    /* the program's record and keys against the file's */
    if (((rq->oflags & FMOF_VARIABLE_LENGTH_RECORDS) != 0) != (f->varlen != 0))
        return VCFRECMD;
    if (f->varlen ? f->maxrl < rq->maxrl : f->maxrl != rq->maxrl)
        return VCFINVRL;
    if (f->org == FMFO_INDEXED) {
        if (rn != f->nkeys)
            return VCFKEYSEG;
        for (k = 0; k < rn; k++) {
            if (rk[k].nseg != f->key[k].nseg)
                return VCFKEYSEG;
            for (s = 0; s < rk[k].nseg; s++) {
                if (rk[k].seg[s].off != f->key[k].seg[s].off)
                    return VCFNPOST;
                if (rk[k].seg[s].len != f->key[k].seg[s].len)
                    return VCFKEYLEN;
            }
            if (rk[k].dup != f->key[k].dup)
                return k == 0 && f->key[0].dup ? VCFNOTUNQ : VCFKEYSEG;
        }
    }
    return 0;
}

void kf_free(shfile* f)
{
    uint32_t i;
    int k;
    for (k = 0; k < f->nkeys; k++) {
        for (i = 0; i < f->idx[k].n; i++)
            free(f->idx[k].e[i].key);
        free(f->idx[k].e);
        f->idx[k].e = NULL;
        f->idx[k].n = f->idx[k].cap = 0;
    }
    free(f->used);
    f->used = NULL;
    f->usedcap = f->nslots = 0;
}

/* Takes the request lock of the file, shared (wr == 0) or exclusive, and reloads the slots and
 * the indexes when other runs updated the file since the last request. */
int kf_sync(shfile* f, int wr)
{
    uint8_t b[4];
    off_t size;
    int rc = fm_bytelock(f->fd, LK_BASE, wr ? F_WRLCK : F_RDLCK, 1);
    if (rc != 0 || f->hdr == 0)
        return rc;
    rc = prall(f->fd, b, 4, 28);
    if (rc == 0 && get32le(b) != f->gen) {
        size = lseek(f->fd, 0, SEEK_END);
        if (size < 0) {
            rc = -errno;
        } else {
            kf_free(f);
            f->seq = 1;
            f->gen = get32le(b);
            f->nslots = size > (off_t)f->hdr ? (uint32_t)((size - f->hdr) / f->slot) : 0;
            rc = loadindexes(f);
        }
    }
    if (rc != 0)
        fm_bytelock(f->fd, LK_BASE, F_UNLCK, 0);
    return rc;
}

/* Counts an update of the file in its header and releases the request lock. */
void kf_done(shfile* f, int changed)
{
    uint8_t b[4];
    if (changed) {
        put32le(b, ++f->gen);
        wrfull(f->fd, b, 4, 28);
    }
    fm_bytelock(f->fd, LK_BASE, F_UNLCK, 0);
}

void kf_reset(fhandle* h)
{
    h->pmode = PM_BOF;
    h->kref = 0;
    h->cur = 0;
    h->wnext = 0;
    h->haswkey = 0;
}

/* ---- positioning ---- */

/* Relative: the first record at or after n going up (dir > 0), or at or before n going down. */
static uint32_t rel_seek(const shfile* f, uint32_t n, int dir)
{
    if (dir > 0) {
        for (; n <= f->nslots; n++)
            if (isused(f, n))
                return n;
    } else {
        if (n > f->nslots)
            n = f->nslots;
        for (; n >= 1; n--)
            if (isused(f, n))
                return n;
    }
    return 0;
}

/* Reads slot n into the record area for handle h, with the read's lock handling. */
static int fetch(fhandle* h, const fmreq* rq, fmresp* rs, uint32_t n, uint8_t* rec)
{
    shfile* f = h->f;
    uint32_t cap = rq->has_bufcap ? rq->bufcap : f->maxrl, len;
    uint8_t* data;
    int rc = fm_rdlock(h, n, rq->rdflags);
    if (rc != 0)
        return rc;
    data = malloc(f->maxrl);
    if (data == NULL)
        return -ENOMEM;
    rc = sread(f, n, &len, NULL, data);
    if (rc == 0) {
        memcpy(rec, data, len < cap ? len : cap);
        rs->reclen = len < cap ? len : cap;
        rs->has_reclen = 1;
        if (len > cap)
            rs->info = VCFTRUNC;
        h->cur = n;
    }
    free(data);
    return rc;
}

int kf_read(fhandle* h, const fmreq* rq, fmresp* rs, uint8_t* rec)
{
    shfile* f = h->f;
    int dir = rq->func == FM_READ_PREVIOUS ? -1 : 1, k, rc;
    uint32_t n = 0, i = 0, klen, cl;
    kindex* x;

    if (f->org == FMFO_RELATIVE) {
        if (rq->func == FM_READ_RANDOM) {
            n = rq->has_recnum ? rq->recnum : 0;
            if (!isused(f, n)) {
                h->pmode = PM_NONE;
                return VCFNOREC;
            }
        } else {
            switch (h->pmode) {
            case PM_NONE: return VCFNPOST;
            case PM_BOF: n = dir > 0 ? rel_seek(f, 1, 1) : 0; break;
            case PM_AT: n = dir > 0 ? rel_seek(f, h->pslot + 1, 1) : h->pslot > 1 ? rel_seek(f, h->pslot - 1, -1) : 0; break;
            case PM_PENDING: n = rel_seek(f, h->pslot, dir); break;
            default: n = 0; break;
            }
            if (n == 0) {
                h->pmode = PM_EOF;
                return VCFEOD;
            }
        }
        h->pmode = PM_AT;
        h->pslot = n;
        rs->recnum = n;
        rs->has_recnum = 1;
        return fetch(h, rq, rs, n, rec);
    }

    k = rq->func == FM_READ_RANDOM || h->pmode == PM_BOF ? (rq->has_keyref ? (int)rq->keyref : 0) : h->kref;
    if (k < 0 || k >= f->nkeys)
        return VCFUNSUP;
    x = &f->idx[k];
    klen = f->key[k].len;
    if (rq->func == FM_READ_RANDOM) {
        cl = rq->keylen < klen ? rq->keylen : klen;
        if (!rq->has_key || cl == 0)
            return VCFNOREC;
        i = ix_bound(x, rq->keyval, cl, 0, 0, 0);
        if (i >= x->n || memcmp(x->e[i].key, rq->keyval, cl) != 0) {
            h->pmode = PM_NONE;
            return VCFNOREC;
        }
    } else {
        switch (h->pmode) {
        case PM_NONE: return VCFNPOST;
        case PM_BOF: i = dir > 0 ? 0 : x->n; break;
        case PM_AT:
            i = dir > 0 ? ix_bound(x, h->pkey, klen, h->pseq, 1, 1) : ix_bound(x, h->pkey, klen, h->pseq, 1, 0) - 1;
            break;
        case PM_PENDING:
            i = dir > 0 ? ix_bound(x, h->pkey, klen, h->pseq, 1, 0) : ix_bound(x, h->pkey, klen, h->pseq, 1, 1) - 1;
            break;
        default: i = x->n; break;
        }
        if (i >= x->n) {
            h->pmode = PM_EOF;
            return VCFEOD;
        }
    }
    h->kref = k;
    h->pmode = PM_AT;
    memcpy(h->pkey, x->e[i].key, klen);
    h->pseq = x->e[i].seq;
    n = x->e[i].slot;
    rc = fetch(h, rq, rs, n, rec);
    if (rc == 0 && i + 1 < x->n && memcmp(x->e[i + 1].key, x->e[i].key, klen) == 0)
        rs->info = VCFDUPKY;
    return rc;
}

int kf_start(fhandle* h, const fmreq* rq, fmresp* rs)
{
    shfile* f = h->f;
    uint32_t cond = rq->posflags & FMPF_CONDITION_MASK, n = rq->has_recnum ? rq->recnum : 0;
    uint32_t klen, cl, i;
    long j = -1;
    kindex* x;
    int k;

    h->pmode = PM_NONE;
    if (f->org == FMFO_RELATIVE) {
        switch (cond) {
        case FMPF_EQUAL: n = isused(f, n) ? n : 0; break;
        case FMPF_GREATER_EQUAL: n = rel_seek(f, n ? n : 1, 1); break;
        case FMPF_GREATER: n = rel_seek(f, n + 1, 1); break;
        case FMPF_LESS_EQUAL: n = n ? rel_seek(f, n, -1) : 0; break;
        case FMPF_LESS: n = n > 1 ? rel_seek(f, n - 1, -1) : 0; break;
        default: n = rel_seek(f, 1, 1); break;
        }
        if (n == 0)
            return VCFNOREC;
        h->pmode = PM_PENDING;
        h->pslot = n;
        rs->recnum = n;
        rs->has_recnum = 1;
        return 0;
    }

    k = rq->has_keyref ? (int)rq->keyref : 0;
    if (k < 0 || k >= f->nkeys)
        return VCFUNSUP;
    x = &f->idx[k];
    klen = f->key[k].len;
    cl = rq->has_key && rq->keylen < klen ? rq->keylen : klen;
    if (cond != FMPF_FIRST && (!rq->has_key || cl == 0))
        return VCFNOREC;
    switch (cond) {
    case FMPF_EQUAL:
        i = (rq->posflags & FMPF_EQ_LAST_DUPLICATE) ? ix_bound(x, rq->keyval, cl, 0, 0, 1) - 1
                                                     : ix_bound(x, rq->keyval, cl, 0, 0, 0);
        if (i < x->n && memcmp(x->e[i].key, rq->keyval, cl) == 0)
            j = i;
        break;
    case FMPF_GREATER_EQUAL: j = ix_bound(x, rq->keyval, cl, 0, 0, 0); break;
    case FMPF_GREATER: j = ix_bound(x, rq->keyval, cl, 0, 0, 1); break;
    case FMPF_LESS_EQUAL: j = (long)ix_bound(x, rq->keyval, cl, 0, 0, 1) - 1; break;
    case FMPF_LESS: j = (long)ix_bound(x, rq->keyval, cl, 0, 0, 0) - 1; break;
    default: j = 0; break;
    }
    if (j < 0 || (uint32_t)j >= x->n)
        return VCFNOREC;
    h->kref = k;
    h->pmode = PM_PENDING;
    memcpy(h->pkey, x->e[j].key, klen);
    h->pseq = x->e[j].seq;
    return 0;
}

/* ---- updates ---- */

/* The slot of a *_RANDOM or *_LAST request: the record number, the primary key value (given, or
 * taken from the record area) or the record last read. */
static uint32_t target(fhandle* h, const fmreq* rq, const uint8_t* rec, uint32_t len)
{
    shfile* f = h->f;
    uint8_t* key;
    uint32_t i, n = 0;
    int last = rq->func == FM_REWRITE_LAST || rq->func == FM_DELETE_LAST;
    if (last)
        return isused(f, h->cur) ? h->cur : 0;
    if (f->org == FMFO_RELATIVE)
        return rq->has_recnum && isused(f, rq->recnum) ? rq->recnum : 0;
    if (rq->has_key && rq->keylen == f->key[0].len) {
        key = (uint8_t*)rq->keyval;
    } else {
        if (rec == NULL)
            return 0;
        key = malloc(f->key[0].len);
        if (key == NULL)
            return 0;
        kx(&f->key[0], rec, len, key);
    }
    i = ix_bound(&f->idx[0], key, f->key[0].len, 0, 0, 0);
    if (i < f->idx[0].n && memcmp(f->idx[0].e[i].key, key, f->key[0].len) == 0)
        n = f->idx[0].e[i].slot;
    if (key != rq->keyval)
        free(key);
    return n;
}

/* The keys of a record, one after another. */
static uint8_t* allkeys(const shfile* f, const uint8_t* data, uint32_t len)
{
    uint32_t p = 0, t = 0;
    uint8_t* b;
    int k;
    for (k = 0; k < f->nkeys; k++)
        t += f->key[k].len;
    b = malloc(t ? t : 1);
    if (b == NULL)
        return NULL;
    for (k = 0; k < f->nkeys; k++) {
        kx(&f->key[k], data, len, b + p);
        p += f->key[k].len;
    }
    return b;
}

/* Info 32514 when an alternate key allowing duplicates now has more than one record. */
static int dupinfo(const shfile* f, const uint8_t* keys)
{
    uint32_t p = f->key[0].len;
    int k;
    for (k = 1; k < f->nkeys; k++) {
        if (f->key[k].dup && ix_count(&f->idx[k], keys + p, f->key[k].len) > 1)
            return VCFDUPKY;
        p += f->key[k].len;
    }
    return 0;
}

int kf_write(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec)
{
    shfile* f = h->f;
    uint32_t len, n, p, k0, seqs[MAXKEY];
    uint8_t *data, *keys = NULL;
    kindex* x0;
    int k, rc;

    if (!reclen_ok(f, rq, &len))
        return VCFINVRL;
    data = fixedrec(rq, rec, f->maxrl);
    if (data == NULL)
        return -ENOMEM;
    if (f->org == FMFO_RELATIVE) {
        if (rq->func == FM_WRITE_RANDOM) {
            n = rq->has_recnum ? rq->recnum : 0;
            rc = n == 0 ? VCFNOREC : isused(f, n) ? VCFDUPKY : lk_check(f, n, h->id) ? VCFRLOCK : 0;
        } else {
            n = h->wnext ? h->wnext : rel_seek(f, f->nslots, -1) + 1;
            rc = 0;
        }
        if (rc == 0)
            rc = swrite(f, n, len, NULL, data);
        if (rc == 0)
            rc = setused(f, n, 1);
        if (rc == 0) {
            if (rq->func == FM_WRITE_NEXT)
                h->wnext = n + 1;
            rs->recnum = n;
            rs->has_recnum = 1;
            lk_release(f, h->id, 0);
        }
        free(data);
        return rc;
    }

    keys = allkeys(f, data, len);
    if (keys == NULL) {
        free(data);
        return -ENOMEM;
    }
    x0 = &f->idx[0];
    k0 = f->key[0].len;
    rc = 0;
    /* a sequential load (sequential access, or OPEN EXTEND) takes ascending primary keys only */
    if (rq->func == FM_WRITE_NEXT &&
        ((h->oflags & FMOF_ACCESS_MASK) == FMOF_SEQUENTIAL_ACCESS || (h->oflags & FMOF_WRITE_EXTEND))) {
        if (h->haswkey ? memcmp(keys, h->wkey, k0) <= 0
                       : (h->oflags & FMOF_WRITE_EXTEND) && x0->n > 0 && memcmp(keys, x0->e[x0->n - 1].key, k0) <= 0)
            rc = VCFKYSEQ;
    }
    for (k = 0, p = 0; k < f->nkeys && rc == 0; p += f->key[k].len, k++)
        if (!f->key[k].dup && ix_count(&f->idx[k], keys + p, f->key[k].len) > 0)
            rc = VCFDUPKY;
    n = f->nslots + 1;
    for (k = 0; k < f->nkeys; k++)
        seqs[k] = f->seq;
    if (rc == 0)
        rc = swrite(f, n, len, seqs, data);
    if (rc == 0)
        rc = setused(f, n, 1);
    for (k = 0, p = 0; k < f->nkeys && rc == 0; p += f->key[k].len, k++)
        rc = ix_insert(&f->idx[k], f->key[k].len, keys + p, n, seqs[k]);
    if (rc == 0) {
        f->seq++;
        if (rq->func == FM_WRITE_NEXT) {
            memcpy(h->wkey, keys, k0);
            h->haswkey = 1;
        }
        rs->info = dupinfo(f, keys);
        lk_release(f, h->id, 0);
    }
    free(keys);
    free(data);
    return rc;
}

int kf_rewrite(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec)
{
    shfile* f = h->f;
    uint32_t len, oldlen, n, p, i, oseqs[MAXKEY], seqs[MAXKEY];
    uint8_t *data, *old = NULL, *keys = NULL, *okeys = NULL;
    int k, rc;

    if (!reclen_ok(f, rq, &len))
        return VCFINVRL;
    data = fixedrec(rq, rec, f->maxrl);
    if (data == NULL)
        return -ENOMEM;
    n = target(h, rq, data, len);
    rc = n == 0 ? VCFNOREC : lk_check(f, n, h->id) ? VCFRLOCK : 0;
    if (rc == 0 && f->org == FMFO_INDEXED) {
        old = malloc(f->maxrl);
        rc = old == NULL ? -ENOMEM : sread(f, n, &oldlen, oseqs, old);
        if (rc == 0) {
            keys = allkeys(f, data, len);
            okeys = allkeys(f, old, oldlen);
            if (keys == NULL || okeys == NULL)
                rc = -ENOMEM;
        }
        if (rc == 0 && memcmp(keys, okeys, f->key[0].len) != 0)
            rc = VCFCHGKY;
        for (k = 1, p = f->key[0].len; k < f->nkeys && rc == 0; p += f->key[k].len, k++) {
            if (f->key[k].dup || memcmp(keys + p, okeys + p, f->key[k].len) == 0)
                continue;
            i = ix_bound(&f->idx[k], keys + p, f->key[k].len, 0, 0, 0);
            if (i < f->idx[k].n && memcmp(f->idx[k].e[i].key, keys + p, f->key[k].len) == 0)
                rc = VCFDUPKY;
        }
    }
    /* a key whose value changes gets a new sequence number: it goes after its new duplicates */
    for (k = 0, p = 0; rc == 0 && k < f->nkeys; p += f->key[k].len, k++)
        seqs[k] = memcmp(keys + p, okeys + p, f->key[k].len) == 0 ? oseqs[k] : f->seq;
    if (rc == 0)
        rc = swrite(f, n, len, seqs, data);
    if (rc == 0 && f->org == FMFO_INDEXED) {
        for (k = 1, p = f->key[0].len; k < f->nkeys && rc == 0; p += f->key[k].len, k++) {
            if (seqs[k] == oseqs[k])
                continue;
            ix_remove(&f->idx[k], f->key[k].len, okeys + p, oseqs[k]);
            rc = ix_insert(&f->idx[k], f->key[k].len, keys + p, n, seqs[k]);
        }
        f->seq++;
        if (rc == 0)
            rs->info = dupinfo(f, keys);
    }
    if (rc == 0)
        lk_release(f, h->id, 0);
    free(okeys);
    free(keys);
    free(old);
    free(data);
    return rc;
}

int kf_delete(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec)
{
    shfile* f = h->f;
    uint32_t n, len, p, seqs[MAXKEY];
    uint8_t *data = NULL, *keys = NULL;
    int k, rc;

    (void)rs;
    n = target(h, rq, rec, rq->has_reclen ? rq->reclen : f->maxrl);
    rc = n == 0 ? VCFNOREC : lk_check(f, n, h->id) ? VCFRLOCK : 0;
    if (rc == 0 && f->org == FMFO_INDEXED) {
        data = malloc(f->maxrl);
        rc = data == NULL ? -ENOMEM : sread(f, n, &len, seqs, data);
        if (rc == 0 && (keys = allkeys(f, data, len)) == NULL)
            rc = -ENOMEM;
    }
    if (rc == 0)
        rc = sclear(f, n);
    if (rc == 0) {
        f->used[n] = 0;
        if (f->org == FMFO_INDEXED)
            for (k = 0, p = 0; k < f->nkeys; p += f->key[k].len, k++)
                ix_remove(&f->idx[k], f->key[k].len, keys + p, seqs[k]);
        lk_release(f, h->id, 0);
    }
    free(keys);
    free(data);
    return rc;
}
