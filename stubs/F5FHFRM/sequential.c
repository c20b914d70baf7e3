/*
 * F5FHFRM - record file manager: record sequential and line sequential files.
 *
 * A replacement for the product's native record file manager (F5FHFRM.dll), written for this
 * project (see f5fhfrm.h). The files are plain, with no header:
 *   record sequential, fixed length     the records one after another, each exactly the maximum
 *                                       record length long
 *   record sequential, variable length  each record is a four-byte little-endian length followed
 *                                       by that many bytes
 *   line sequential                     text: each record is one line ending in LF; a CR before
 *                                       the LF and form feeds at the start of a line are dropped
 *                                       on reading, trailing blanks are left to the caller
 * Writing always appends; REWRITE replaces the record last read, with the same length.
 */
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <unistd.h>
#include "f5fhfrm.h"

/* Reads up to n bytes at off; returns how many, fewer only at the end of the file. */
ssize_t rdfull(int fd, void* buf, size_t n, off_t off)
{
    size_t got = 0;
    ssize_t r;
    while (got < n) {
        r = pread(fd, (char*)buf + got, n - got, off + (off_t)got);
        if (r < 0) {
            if (errno == EINTR)
                continue;
            return -1;
        }
        if (r == 0)
            break;
        got += (size_t)r;
    }
    return (ssize_t)got;
}

/* Writes n bytes at off; returns 0, VCFNOSPC or a negative error number. */
int wrfull(int fd, const void* buf, size_t n, off_t off)
{
    size_t put = 0;
    ssize_t r;
    while (put < n) {
        r = pwrite(fd, (const char*)buf + put, n - put, off + (off_t)put);
        if (r < 0) {
            if (errno == EINTR)
                continue;
            return errno == ENOSPC || errno == EFBIG ? VCFNOSPC : -errno;
        }
        put += (size_t)r;
    }
    return 0;
}

static int appendfile(int fd, const void* buf, size_t n)
{
    off_t end = lseek(fd, 0, SEEK_END);
    if (end < 0)
        return -errno;
    return wrfull(fd, buf, n, end);
}

/* Reads one line into rec, at most cap bytes of it. */
static int ls_read(fhandle* h, fmresp* rs, uint8_t* rec, uint32_t cap)
{
    uint32_t out = 0, dropped = 0;
    int got = 0, c = -1;
    ssize_t n;

    if (h->rbuf == NULL)
        return -ENOMEM;
    for (;;) {
        if (h->roff == h->rlen) {
            h->rlen = h->roff = 0;
            n = pread(h->f->fd, h->rbuf, h->rcap, h->pos);
            if (n < 0)
                return -errno;
            if (n == 0)
                break;
            h->rlen = (uint32_t)n;
        }
        c = h->rbuf[h->roff++];
        h->pos++;
        got = 1;
        if (c == '\n')
            break;
        if (c == '\f' && out == 0 && dropped == 0)
            continue;
        if (out < cap)
            rec[out++] = (uint8_t)c;
        else
            dropped++;
        c = -1;
    }
    if (!got)
        return VCFEOD;
    if (out + dropped > 0) {
        /* the CR of a CR LF line end */
        if (dropped > 0 && c == '\n') {
            uint8_t prev = 0;
            if (pread(h->f->fd, &prev, 1, h->pos - 2) == 1 && prev == '\r')
                dropped--;
        } else if (dropped == 0 && rec[out - 1] == '\r') {
            out--;
        }
    }
    rs->reclen = out;
    rs->has_reclen = 1;
    if (dropped > 0)
        rs->info = VCFTRUNC;
    return 0;
}

int sq_read(fhandle* h, const fmreq* rq, fmresp* rs, uint8_t* rec)
{
    uint32_t cap = rq->has_bufcap ? rq->bufcap : h->maxrl, lim, len;
    uint8_t hd[4];
    ssize_t n;
    off_t end;

    if (rq->func != FM_READ_NEXT)
        return VCFUNSUP;
    if (h->linesq)
        return ls_read(h, rs, rec, cap);
    lim = cap < h->maxrl ? cap : h->maxrl;
    if (!h->varlen) {
        end = lseek(h->f->fd, 0, SEEK_END);
        if (end < 0)
            return -errno;
        if (h->pos >= end)
            return VCFEOD;
        len = end - h->pos < (off_t)h->maxrl ? (uint32_t)(end - h->pos) : h->maxrl;
        n = rdfull(h->f->fd, rec, len < lim ? len : lim, h->pos);
        if (n < 0)
            return -errno;
        /* a last record cut short is completed with binary zeros */
        if ((uint32_t)n < lim)
            memset(rec + n, 0, lim - (uint32_t)n);
        rs->reclen = lim;
        if (lim < h->maxrl)
            rs->info = VCFTRUNC;
    } else {
        n = rdfull(h->f->fd, hd, 4, h->pos);
        if (n < 0)
            return -errno;
        if (n < 4)
            return VCFEOD;
        len = get32le(hd);
        n = rdfull(h->f->fd, rec, len < cap ? len : cap, h->pos + 4);
        if (n < 0)
            return -errno;
        if ((uint32_t)n < (len < cap ? len : cap))
            return -EIO;
        rs->reclen = (uint32_t)n;
        if (len > cap)
            rs->info = VCFTRUNC;
    }
    rs->has_reclen = 1;
    h->lastpos = h->pos;
    h->lastlen = h->varlen ? len : h->maxrl;
    h->haslast = 1;
    h->pos += h->varlen ? 4 + (off_t)len : (off_t)len;
    return 0;
}

/* Builds a record of maxrl bytes (a fixed-length record, a slot's data): the record area,
 * completed with zeros when the area is shorter than the record. */
uint8_t* fixedrec(const fmreq* rq, const uint8_t* rec, uint32_t maxrl)
{
    uint32_t cap = rq->has_bufcap ? rq->bufcap : maxrl;
    uint8_t* b = calloc(1, maxrl ? maxrl : 1);
    if (b != NULL)
        memcpy(b, rec, cap < maxrl ? cap : maxrl);
    return b;
}

/* Line sequential write with the advancing phrase. The line end of a record is written before
 * the next record (or at close), so that AFTER ADVANCING n puts the record n lines further on:
 *   no phrase   the record on the next line      BEFORE n    the record, then n line ends
 *   AFTER n     n line ends, then the record     AFTER PAGE  form feed, then the record
 *   BEFORE PAGE the record, its line end and a form feed before the next record
 * h->unterminated is set while the line end of the last record is owed; an advance of zero
 * lines overprints with CR. */
static int ls_write(fhandle* h, const fmreq* rq, const uint8_t* rec)
{
    uint32_t len = rq->has_reclen ? rq->reclen : h->maxrl;
    uint32_t cap = rq->has_bufcap ? rq->bufcap : len;
    uint32_t adv = rq->advflags, cnt = (adv >> 8) & 0xffff, i, p = 0;
    int page = rq->has_adv && (adv & FMAF_PAGE_SLEW), after = rq->has_adv && !(adv & FMAF_SLEW_AFTER_PRINT);
    uint8_t* b;
    int rc;

    if (len > cap)
        len = cap;
    b = malloc((size_t)len + cnt + 4);
    if (b == NULL)
        return -ENOMEM;
    if (after && page) {
        if (h->unterminated)
            b[p++] = '\n';
        b[p++] = '\f';
    } else if (after) {
        if (h->pendff)
            b[p++] = '\f';
        if (cnt == 0 && h->unterminated)
            b[p++] = '\r';
        for (i = 0; i < cnt; i++)
            b[p++] = '\n';
    } else {
        if (h->unterminated)
            b[p++] = '\n';
        if (h->pendff)
            b[p++] = '\f';
    }
    h->pendff = 0;
    memcpy(b + p, rec, len);
    p += len;
    h->unterminated = 0;
    if (!rq->has_adv || after) {
        h->unterminated = 1;
    } else if (page) {
        b[p++] = '\n';
        h->pendff = 1;
    } else if (cnt == 0) {
        b[p++] = '\r';
    } else {
        for (i = 0; i < cnt; i++)
            b[p++] = '\n';
    }
    rc = appendfile(h->f->fd, b, p);
    free(b);
    return rc;
}

int sq_write(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec)
{
    uint32_t len = rq->has_reclen ? rq->reclen : h->maxrl;
    uint32_t cap = rq->has_bufcap ? rq->bufcap : len;
    uint8_t* b;
    int rc;

    (void)rs;
    if (rq->func != FM_WRITE_NEXT)
        return VCFUNSUP;
    if (h->linesq)
        return ls_write(h, rq, rec);
    if (!h->varlen) {
        b = fixedrec(rq, rec, h->maxrl);
        if (b == NULL)
            return -ENOMEM;
        rc = appendfile(h->f->fd, b, h->maxrl);
    } else {
        if (len > h->maxrl || len > cap || len < h->minrl || len == 0)
            return VCFINVRL;
        b = malloc((size_t)len + 4);
        if (b == NULL)
            return -ENOMEM;
        put32le(b, len);
        memcpy(b + 4, rec, len);
        rc = appendfile(h->f->fd, b, (size_t)len + 4);
    }
    free(b);
    return rc;
}

int sq_rewrite(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec)
{
    uint32_t len = rq->has_reclen ? rq->reclen : h->maxrl;
    uint32_t cap = rq->has_bufcap ? rq->bufcap : len;
    uint8_t* b;
    int rc;

    (void)rs;
    if (h->linesq || rq->func != FM_REWRITE_LAST)
        return VCFUNSUP;
    if (!h->haslast)
        return VCFNPOST;
    if (!h->varlen) {
        b = fixedrec(rq, rec, h->maxrl);
        if (b == NULL)
            return -ENOMEM;
        rc = wrfull(h->f->fd, b, h->maxrl, h->lastpos);
        free(b);
        return rc;
    }
    if (len != h->lastlen || len > cap)
        return VCFCHGRL;
    return wrfull(h->f->fd, rec, len, h->lastpos + 4);
}

/* Writes the line end still owed by the last line of a line sequential file. */
int sq_close(fhandle* h)
{
    if (h->linesq && h->unterminated && (h->oflags & FMOF_WRITE_OPERATIONS_ALLOWED))
        return appendfile(h->f->fd, "\n", 1);
    return 0;
}
