/*
 * F5FHFRM - record file manager: sessions, FileManager, open and close, locks.
 *
 * A replacement for the product's native record file manager (F5FHFRM.dll), written for this
 * project (see f5fhfrm.h). A caller opens a session with InitFileManager, sends each request to
 * FileManager(session, record area, request buffer, buffer length, run path) and reads the
 * response that FileManager writes back into the request buffer (message format: message.c).
 *
 * Requests (parameters besides FM_REQ_FUNC_CODE; the other function codes answer 32533):
 *   FM_OPEN          FM_ORGANIZATION (FMFO_SEQUENTIAL/RELATIVE/INDEXED), FM_USER_FILE_NAME,
 *                    FM_MIN_REC_LENGTH, FM_MAX_REC_LENGTH, FM_REC_DELIMITER (FMRD_LINE_SEQUENTIAL
 *                    makes a sequential file line sequential), FM_OPEN_FLAGS (FMOF_*),
 *                    FM_KEY_DESCRIPTION (indexed: primary key first, then the alternate keys).
 *                    Answers FM_FILE_HANDLE and the file's FM_MAX_REC_LENGTH, FM_MIN_REC_LENGTH
 *                    and FM_OPEN_FLAGS (FMOF_VARIABLE_LENGTH_RECORDS); info 32516 when the file
 *                    did not exist and was created.
 *   FM_CLOSE, FM_UNLOCK   FM_FILE_HANDLE
 *   FM_READ_NEXT, FM_READ_PREVIOUS, FM_READ_RANDOM
 *                    FM_FILE_HANDLE, FM_MAX_REC_LENGTH (size of the record area), FM_READ_FLAGS,
 *                    relative: FM_REC_NUMBER; indexed: FM_POSITION (key of reference, 0 is the
 *                    primary key) and FM_KEY_VALUE. Answers FM_REC_LENGTH (and FM_REC_NUMBER).
 *   FM_WRITE_NEXT, FM_WRITE_RANDOM, FM_REWRITE_LAST, FM_REWRITE_RANDOM
 *                    FM_FILE_HANDLE, FM_REC_LENGTH, FM_MAX_REC_LENGTH (size of the record area),
 *                    relative: FM_REC_NUMBER; line sequential: FM_ADV_FLAGS (FMAF_* in the low
 *                    byte, the line count in bits 8-23).
 *   FM_DELETE_LAST, FM_DELETE_RANDOM   as rewrite, without the record.
 *   FM_POS_RANDOM    FM_POSITION_FLAGS (FMPF_*), relative: FM_REC_NUMBER; indexed: FM_POSITION
 *                    and FM_KEY_VALUE (shorter than the key: compare that many bytes).
 *   *_LAST work on the record last read; *_RANDOM on the record number or the primary key.
 * A failure answers FM_ERROR_RESP_CODE: a 325xx code (f5fhfrm.h) or a negative error number for
 * a physical error. FileManager itself returns 0, or a negative value when the session is
 * unknown or the messages do not fit.
 *
 * Every file open in the process is kept once (shfile) and shared by all handles opened on it,
 * so the handles see each other's writes. Record locks are kept per file: a read asking for a
 * lock fails with 32532 on a record locked by another handle, as do rewrite and delete.
 * FMOF_LOCK_FILE and FMOF_FORCE_FILE_TO_BE_EMPTY (OPEN OUTPUT) open the file exclusively: such
 * an open answers 32537 while another handle or run has the file open, and so does every other
 * open while the file is open exclusively.
 *
 * Other runs (processes) share the file the same way. Each process holds a flock on its
 * descriptor of the file, exclusive for an exclusive open, shared otherwise, and a record lock
 * as an advisory lock of that descriptor (LK_BASE + record number, f5fhfrm.h). A request on a
 * relative or indexed file runs under the request lock and first reloads what other runs
 * changed (kf_sync, keyed.c).
 */
#define _GNU_SOURCE
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/file.h>
#include "f5fhfrm.h"

typedef struct session { struct session* next; uint32_t id, pool; } session;

static pthread_mutex_t glock = PTHREAD_MUTEX_INITIALIZER;
static session* sessions;
static fhandle* handles;
static shfile* files;
static uint32_t lastsess, lastid;

static session* findsess(uint32_t id)
{
    session* s;
    for (s = sessions; s != NULL; s = s->next)
        if (s->id == id)
            return s;
    return NULL;
}

static fhandle* findhandle(uint32_t id)
{
    fhandle* h;
    for (h = handles; h != NULL; h = h->next)
        if (h->id == id)
            return h;
    return NULL;
}

/* ---- record locks ---- */

/* Takes (F_RDLCK, F_WRLCK) or releases (F_UNLCK) the lock of byte at for the open file
 * description of fd, waiting for it or not; 32532 when another run holds it. */
int fm_bytelock(int fd, off_t at, short type, int wait)
{
    struct flock fl;
    memset(&fl, 0, sizeof fl);
    fl.l_type = type;
    fl.l_whence = SEEK_SET;
    fl.l_start = at;
    fl.l_len = 1;
    while (fcntl(fd, wait ? F_OFD_SETLKW : F_OFD_SETLK, &fl) != 0)
        if (errno != EINTR)
            return errno == EAGAIN || errno == EACCES ? VCFRLOCK : -errno;
    return 0;
}

int lk_check(shfile* f, uint32_t rec, uint32_t me)
{
    struct flock fl;
    rlock* l;
    for (l = f->locks; l != NULL; l = l->next)
        if (l->rec == rec && l->owner != me)
            return 1;
    /* locked by another run */
    memset(&fl, 0, sizeof fl);
    fl.l_type = F_WRLCK;
    fl.l_whence = SEEK_SET;
    fl.l_start = LK_BASE + rec;
    fl.l_len = 1;
    return fcntl(f->fd, F_OFD_GETLK, &fl) == 0 && fl.l_type != F_UNLCK;
}

int lk_take(shfile* f, uint32_t rec, uint32_t me, int perm)
{
    rlock* l;
    int rc;
    for (l = f->locks; l != NULL; l = l->next)
        if (l->rec == rec && l->owner == me) {
            l->perm |= perm;
            return 0;
        }
    l = calloc(1, sizeof *l);
    if (l == NULL)
        return -ENOMEM;
    rc = fm_bytelock(f->fd, LK_BASE + rec, F_WRLCK, 0);
    if (rc != 0) {
        free(l);
        return rc;
    }
    l->rec = rec;
    l->owner = me;
    l->perm = perm;
    l->next = f->locks;
    f->locks = l;
    return 0;
}

/* Releases the locks of handle me: all of them, or only those not taken as permanent. */
void lk_release(shfile* f, uint32_t me, int all)
{
    rlock** pl = &f->locks;
    rlock* l;
    while ((l = *pl) != NULL) {
        if (l->owner == me && (all || !l->perm)) {
            *pl = l->next;
            fm_bytelock(f->fd, LK_BASE + l->rec, F_UNLCK, 0);
            free(l);
        } else {
            pl = &l->next;
        }
    }
}

/* Lock handling of a read: the handle's single locks go, then the record is locked if the read
 * asks for it. */
int fm_rdlock(fhandle* h, uint32_t rec, uint32_t flags)
{
    lk_release(h->f, h->id, 0);
    if (flags & FMRF_RECORD_SHOULD_NOT_BE_LOCKED)
        return 0;
    if (lk_check(h->f, rec, h->id))
        return VCFRLOCK;
    return lk_take(h->f, rec, h->id, (flags & FMRF_LOCK_PERMANENT) != 0);
}

/* ---- open and close ---- */

static void freefile(shfile* f)
{
    shfile** pf;
    for (pf = &files; *pf != NULL; pf = &(*pf)->next)
        if (*pf == f) {
            *pf = f->next;
            break;
        }
    while (f->locks != NULL)
        lk_release(f, f->locks->owner, 1);
    kf_free(f);
    if (f->fd >= 0)
        close(f->fd);
    free(f);
}

static void closehandle(fhandle* h)
{
    fhandle** ph;
    shfile* f = h->f;
    if (f->org == FMFO_SEQUENTIAL)
        sq_close(h);
    lk_release(f, h->id, 1);
    if (f->excl == h->id)
        f->excl = 0;
    for (ph = &handles; *ph != NULL; ph = &(*ph)->next)
        if (*ph == h) {
            *ph = h->next;
            break;
        }
    free(h->rbuf);
    free(h->pkey);
    free(h->wkey);
    free(h);
    if (--f->refs == 0)
        freefile(f);
}

static int fm_open(uint32_t sess, const fmreq* rq, fmresp* rs, const char* runpath)
{
    char path[2 * MAX_PATH_NAME_LENGTH + 2];
    struct stat st;
    uint32_t of = rq->oflags, kmax = 0;
    int exists, created = 0, wr, fd, isnew = 0, fresh = 0, rc, k, excl;
    shfile* f;
    fhandle* h;
    off_t end;
    char last;

    if (rq->org != FMFO_SEQUENTIAL && rq->org != FMFO_RELATIVE && rq->org != FMFO_INDEXED)
        return VCFUNSUP;
    if (rq->name[0] == '\0')
        return VCFNOREC;
    if (rq->name[0] != '/' && runpath != NULL && runpath[0] != '\0')
        snprintf(path, sizeof path, "%s/%s", runpath, rq->name);
    else
        snprintf(path, sizeof path, "%s", rq->name);
    wr = (of & (FMOF_WRITE_OPERATIONS_ALLOWED | FMOF_REWRITE_OPERATIONS_ALLOWED |
                FMOF_DELETE_OPERATIONS_ALLOWED | FMOF_FORCE_FILE_TO_BE_EMPTY)) != 0;
    excl = (of & (FMOF_LOCK_FILE | FMOF_FORCE_FILE_TO_BE_EMPTY)) != 0;
    exists = stat(path, &st) == 0;
    if (exists && S_ISDIR(st.st_mode))
        return -EISDIR;
    if (!exists) {
        if (of & FMOF_FILE_MUST_EXIST)
            return VCFNOREC;
        created = 1;
    }
    fd = open(path, (wr || created ? O_RDWR : O_RDONLY) | (created ? O_CREAT : 0) | O_CLOEXEC, 0666);
    if (fd < 0)
        return errno == ENOENT ? VCFNOREC : -errno;
    if (fstat(fd, &st) != 0) {
        rc = -errno;
        close(fd);
        return rc;
    }
    for (f = files; f != NULL; f = f->next)
        if (f->dev == st.st_dev && f->ino == st.st_ino)
            break;
    if (f != NULL) {
        if (f->excl != 0 || (excl && f->refs > 0)) {
            close(fd);
            return VCFFLLOK;
        }
        if (f->org != rq->org) {
            close(fd);
            return VCFKYSEQ;
        }
        if ((wr || created) && !f->rw) {
            if (flock(fd, LOCK_SH | LOCK_NB) != 0) {
                close(fd);
                return VCFFLLOK;
            }
            close(f->fd);
            f->fd = fd;
            f->rw = 1;
        } else {
            close(fd);
        }
    } else {
        /* other runs: the shared or exclusive lock of the file */
        if (flock(fd, (excl ? LOCK_EX : LOCK_SH) | LOCK_NB) != 0) {
            rc = errno == EWOULDBLOCK ? VCFFLLOK : -errno;
            close(fd);
            return rc;
        }
        f = calloc(1, sizeof *f);
        if (f == NULL) {
            close(fd);
            return -ENOMEM;
        }
        f->dev = st.st_dev;
        f->ino = st.st_ino;
        f->fd = fd;
        f->rw = wr || created;
        f->org = rq->org;
        isnew = fresh = 1;
    }
    if ((of & FMOF_FORCE_FILE_TO_BE_EMPTY) && !created) {
        if (ftruncate(f->fd, 0) != 0) {
            rc = -errno;
            goto fail;
        }
        if (!fresh && f->org != FMFO_SEQUENTIAL) {
            kf_free(f);
            fresh = 1;
        }
    }
    if (f->org != FMFO_SEQUENTIAL) {
        rc = kf_sync(f, f->rw);
        if (rc == 0) {
            rc = kf_open(f, rq, fresh);
            kf_done(f, 0);
        }
        if (rc != 0)
            goto fail;
    }
    h = calloc(1, sizeof *h);
    if (h == NULL) {
        rc = -ENOMEM;
        goto fail;
    }
    if (isnew) {
        f->next = files;
        files = f;
    }
    f->refs++;
    h->id = ++lastid;
    h->sess = sess;
    h->oflags = of;
    h->f = f;
    h->pmode = PM_BOF;
    if (f->org == FMFO_SEQUENTIAL) {
        h->maxrl = rq->maxrl;
        h->minrl = rq->minrl;
        h->varlen = (of & FMOF_VARIABLE_LENGTH_RECORDS) != 0;
        h->linesq = rq->delim == FMRD_LINE_SEQUENTIAL;
        if (h->linesq && (of & FMOF_READ_OPERATIONS_ALLOWED)) {
            h->rcap = fm_poolsize(sess);
            h->rbuf = malloc(h->rcap);
        }
        /* a line sequential file extended after a last line without its line end */
        if (h->linesq && (of & FMOF_WRITE_EXTEND) && (end = lseek(f->fd, 0, SEEK_END)) > 0 &&
            pread(f->fd, &last, 1, end - 1) == 1 && last != '\n')
            h->unterminated = 1;
    } else {
        h->maxrl = f->maxrl;
        h->minrl = f->minrl;
        h->varlen = f->varlen;
        for (k = 0; k < f->nkeys; k++)
            if (f->key[k].len > kmax)
                kmax = f->key[k].len;
        h->pkey = malloc(kmax + 1);
        h->wkey = malloc(kmax + 1);
        kf_reset(h);
    }
    h->next = handles;
    handles = h;
    if (excl)
        f->excl = h->id;
    rs->handle = h->id;
    rs->has_handle = 1;
    rs->maxrl = h->maxrl;
    rs->minrl = h->minrl;
    rs->oflags = h->varlen ? FMOF_VARIABLE_LENGTH_RECORDS : 0;
    rs->has_attr = 1;
    if (created)
        rs->info = VCFNOREC;
    return 0;

fail:
    if (isnew) {
        kf_free(f);
        close(f->fd);
        free(f);
    }
    return rc;
}

/* ---- one request on an open file ---- */

static int fm_do(fhandle* h, const fmreq* rq, fmresp* rs, uint8_t* rec)
{
    uint32_t of = h->oflags;
    int seq = h->f->org == FMFO_SEQUENTIAL;

    switch (rq->func) {
    case FM_CLOSE:
        closehandle(h);
        return 0;
    case FM_UNLOCK:
        lk_release(h->f, h->id, 1);
        return 0;
    case FM_READ_NEXT:
    case FM_READ_PREVIOUS:
    case FM_READ_RANDOM:
        if (!(of & FMOF_READ_OPERATIONS_ALLOWED))
            return VCFUNSUP;
        if (rec == NULL)
            return -EFAULT;
        return seq ? sq_read(h, rq, rs, rec) : kf_read(h, rq, rs, rec);
    case FM_WRITE_NEXT:
    case FM_WRITE_RANDOM:
        if (!(of & FMOF_WRITE_OPERATIONS_ALLOWED))
            return VCFUNSUP;
        if (rec == NULL)
            return -EFAULT;
        return seq ? sq_write(h, rq, rs, rec) : kf_write(h, rq, rs, rec);
    case FM_REWRITE_LAST:
    case FM_REWRITE_RANDOM:
        if (!(of & FMOF_REWRITE_OPERATIONS_ALLOWED))
            return VCFUNSUP;
        if (rec == NULL)
            return -EFAULT;
        return seq ? sq_rewrite(h, rq, rs, rec) : kf_rewrite(h, rq, rs, rec);
    case FM_DELETE_LAST:
    case FM_DELETE_RANDOM:
        if (!(of & FMOF_DELETE_OPERATIONS_ALLOWED) || seq)
            return VCFUNSUP;
        return kf_delete(h, rq, rs, rec);
    case FM_POS_RANDOM:
        if (seq)
            return VCFUNSUP;
        return kf_start(h, rq, rs);
    default:
        return VCFUNSUP;
    }
}

/* A request on a relative or indexed file runs under the request lock of the file, on the
 * indexes as other runs left them. */
static int fm_op(fhandle* h, const fmreq* rq, fmresp* rs, uint8_t* rec)
{
    shfile* f = h->f;
    int upd = rq->func == FM_WRITE_NEXT || rq->func == FM_WRITE_RANDOM || rq->func == FM_REWRITE_LAST ||
              rq->func == FM_REWRITE_RANDOM || rq->func == FM_DELETE_LAST || rq->func == FM_DELETE_RANDOM;
    int rc;

    if (f->org == FMFO_SEQUENTIAL || rq->func == FM_CLOSE || rq->func == FM_UNLOCK)
        return fm_do(h, rq, rs, rec);
    rc = kf_sync(f, upd && f->rw);
    if (rc != 0)
        return rc;
    rc = fm_do(h, rq, rs, rec);
    kf_done(f, upd && rc == 0);
    return rc;
}

static int decode(const uint8_t* msg, uint32_t len, fmreq* rq)
{
    msgscan s;
    const uint8_t* v;
    uint32_t l;

    memset(rq, 0, sizeof *rq);
    if (!ms_init(&s, msg, FMMT_REQ_MSG, len) || !ms_find(&s, FM_REQ_FUNC_CODE, &v, &l))
        return -1;
    rq->func = (uint32_t)ms_value(v, l);
#define NUM(type, field) (ms_find(&s, type, &v, &l) ? ((field) = (uint32_t)ms_value(v, l), 1) : 0)
    NUM(FM_FILE_HANDLE, rq->handle);
    NUM(FM_ORGANIZATION, rq->org);
    NUM(FM_MIN_REC_LENGTH, rq->minrl);
    rq->has_bufcap = NUM(FM_MAX_REC_LENGTH, rq->maxrl);
    NUM(FM_REC_DELIMITER, rq->delim);
    NUM(FM_OPEN_FLAGS, rq->oflags);
    rq->has_keyref = NUM(FM_POSITION, rq->keyref);
    NUM(FM_POSITION_FLAGS, rq->posflags);
    NUM(FM_READ_FLAGS, rq->rdflags);
    rq->has_adv = NUM(FM_ADV_FLAGS, rq->advflags);
    rq->has_reclen = NUM(FM_REC_LENGTH, rq->reclen);
    rq->has_recnum = NUM(FM_REC_NUMBER, rq->recnum);
#undef NUM
    rq->bufcap = rq->maxrl;
    if (ms_find(&s, FM_USER_FILE_NAME, &v, &l) && l <= MAX_PATH_NAME_LENGTH) {
        memcpy(rq->name, v, l);
        rq->name[l] = '\0';
    }
    if (ms_find(&s, FM_KEY_DESCRIPTION, &v, &l)) {
        rq->keydesc = v;
        rq->keydesclen = l;
    }
    if (ms_find(&s, FM_KEY_VALUE, &v, &l)) {
        rq->keyval = v;
        rq->keylen = l;
        rq->has_key = 1;
    }
    return 0;
}

/* ---- exports ---- */

uint32_t InitFileManager(void)
{
    session* s = calloc(1, sizeof *s);
    uint32_t id;
    if (s == NULL)
        return 0;
    pthread_mutex_lock(&glock);
    if (++lastsess == 0)
        ++lastsess;
    s->id = id = lastsess;
    s->pool = 4096;
    s->next = sessions;
    sessions = s;
    pthread_mutex_unlock(&glock);
    return id;
}

/* Closes every file of the session and ends it. The 32-bit and 64-bit bindings both arrive
 * here; session numbers fit in 32 bits. */
int TermFileManager(uint64_t ConnectionEndpointIdentifier)
{
    uint32_t id = (uint32_t)ConnectionEndpointIdentifier;
    session** ps;
    session* s;
    fhandle* h;
    int rc = -1;
    pthread_mutex_lock(&glock);
    for (ps = &sessions; (s = *ps) != NULL; ps = &s->next)
        if (s->id == id) {
            *ps = s->next;
            free(s);
            rc = 0;
            break;
        }
    if (rc == 0) {
        h = handles;
        while (h != NULL) {
            if (h->sess == id) {
                closehandle(h);
                h = handles;
            } else {
                h = h->next;
            }
        }
    }
    pthread_mutex_unlock(&glock);
    return rc;
}

/* Sets the size of the read buffer of the line sequential files the session opens next. */
int SetPoolSize(uint64_t Connection, uint32_t PoolSize)
{
    session* s;
    int rc = -1;
    pthread_mutex_lock(&glock);
    s = findsess((uint32_t)Connection);
    if (s != NULL) {
        s->pool = PoolSize < 256 ? 256 : PoolSize;
        rc = 0;
    }
    pthread_mutex_unlock(&glock);
    return rc;
}

/* called with glock held */
uint32_t fm_poolsize(uint32_t id)
{
    session* s = findsess(id);
    return s != NULL ? s->pool : 4096;
}

int FileManager(uint64_t ConnectionEndpointIdentifier, uint8_t* Record, uint8_t* Request,
                uint32_t Reqlen, const char* Runpath)
{
    uint32_t sess = (uint32_t)ConnectionEndpointIdentifier;
    uint8_t* copy;
    fmreq rq;
    fmresp rs;
    fhandle* h;
    msgbuild b;
    int ok;

    if (Request == NULL || Reqlen < MSG_HDR)
        return -1;
    copy = malloc(Reqlen);
    if (copy == NULL)
        return -1;
    memcpy(copy, Request, Reqlen);
    if (decode(copy, Reqlen, &rq) != 0) {
        free(copy);
        return -2;
    }
    memset(&rs, 0, sizeof rs);
    pthread_mutex_lock(&glock);
    if (findsess(sess) == NULL) {
        pthread_mutex_unlock(&glock);
        free(copy);
        return -1;
    }
    if (rq.func == FM_OPEN) {
        rs.err = fm_open(sess, &rq, &rs, Runpath);
    } else {
        h = findhandle(rq.handle);
        rs.err = (h == NULL || h->sess != sess) ? -EBADF : fm_op(h, &rq, &rs, Record);
    }
    pthread_mutex_unlock(&glock);
    free(copy);

    mb_init(&b, Request, Reqlen, FMMT_RESP_MSG);
    ok = b.buf != NULL;
    if (rs.err != 0)
        ok &= mb_num(&b, FM_ERROR_RESP_CODE, (uint32_t)rs.err);
    if (rs.info != 0)
        ok &= mb_num(&b, FM_INFO_RESP_CODE, (uint32_t)rs.info);
    if (rs.has_handle)
        ok &= mb_num(&b, FM_FILE_HANDLE, rs.handle);
    if (rs.has_reclen)
        ok &= mb_num(&b, FM_REC_LENGTH, rs.reclen);
    if (rs.has_recnum)
        ok &= mb_num(&b, FM_REC_NUMBER, rs.recnum);
    if (rs.has_attr) {
        ok &= mb_num(&b, FM_MAX_REC_LENGTH, rs.maxrl);
        ok &= mb_num(&b, FM_MIN_REC_LENGTH, rs.minrl);
        ok &= mb_num(&b, FM_OPEN_FLAGS, rs.oflags);
    }
    return ok ? 0 : -3;
}

/* Returns the operating system descriptor of an open file handle, -1 if there is none. */
intptr_t GetFileHandleByCOBFS(int64_t FileEntry)
{
    fhandle* h;
    intptr_t fd = -1;
    pthread_mutex_lock(&glock);
    h = findhandle((uint32_t)FileEntry);
    if (h != NULL)
        fd = h->f->fd;
    pthread_mutex_unlock(&glock);
    return fd;
}
