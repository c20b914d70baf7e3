/*
 * F5FHFRM - COBOL file access (cobfa): record files by number, for programs that are not COBOL
 * file descriptions (I$IO, R$IO and S$IO of part 005 go through it).
 *
 * A replacement for the product's native file access functions, written for this project from
 * their callers: part 014 (cobfa.cs, CobolFileAccessRoutines.cs) declares them and gives the FA_*
 * values, part 005 (CompatibleA) uses them. They are a client of this library's FileManager, as
 * the runtime's record-file driver is: every call is one request on a session of their own, so
 * the files are the file manager's (formats in sequential.c and keyed.c) and a file a COBOL
 * program writes is read here, and the other way round.
 *
 * cobfa_open(name, flags, key list, record length) returns a file number (0 and up) or -1. Flags:
 *   mode        FA_INPUT, FA_OUTPUT (creates or empties the file), FA_INOUT, FA_EXTEND
 *   organisation FA_SEQFILE (also 0), FA_LSEQFILE, FA_RELFILE, FA_IDXFILE
 *   access      FA_SEQACC, FA_RNDACC, FA_DYNACC (FA_SEQACC makes keyed writes ascending)
 *   locks       FA_AUTOLOCK: a read in I-O locks its record until the next call; FA_MANULOCK:
 *               only reads with FA_LOCK lock, until cobfa_release; FA_EXCLLOCK: the file alone
 *   format      FA_FIXLEN, FA_VARLEN; neither: an existing file's own format (a new relative or
 *               indexed file: variable length up to the record length)
 *   FA_OPTIONAL a missing file is created instead of refused
 * A relative or indexed file opened without a key list or with record length 0 takes them from
 * the file. Key descriptions: k_flags FA_NODUPS or FA_DUPS, k_nparts parts of kp_leng bytes at
 * kp_start; the primary key first. Key numbers count from 1.
 * Reads and starts take FA_NEXT, FA_PREV, FA_FIRST, FA_EQUAL, FA_GREAT, FA_GTEQ, FA_LESS or
 * FA_LTEQ, with FA_LOCK or FA_NOLOCK; a read by key takes the key value from the record area,
 * which holds at least the record length. The file keeps the current record (the one last read)
 * and the position for the next read, as the file manager does for a COBOL file.
 * Every other call returns 0, or -1 on failure. Then, in the calling thread, cobfa_errno() holds
 * the FA_E* reason, cobfa_stat() the FILE STATUS of the call as a number (0, 2 a duplicate
 * alternate key, 4 a record longer than the area, 10, 21, 22, 23, 30, 34, 35, 39, 42-49, 51
 * record locked, 61 file locked, 90 a wrong argument), cobfa_stat1()/cobfa_stat2() its digits;
 * cobfa_reclen() and cobfa_recnum() give the length and the relative record number of the record
 * last read or written.
 */
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include "f5fhfrm.h"
#include "cobfa.h"

#define FMOF_RANDOM_ACCESS  0x00008000
#define FMOF_DYNAMIC_ACCESS 0x0000c000

#define NFILES          256
#define MSGCAP          (2 * MAX_PATH_NAME_LENGTH + 4 * MAXKEY * MAXSEG + 256)

/* the exports of filemanager.c and message.c this file calls */
uint32_t InitFileManager(void);
int FileManager(uint64_t ConnectionEndpointIdentifier, uint8_t* Record, uint8_t* Request,
                uint32_t Reqlen, const char* Runpath);
unsigned char LockMuObject(int Timeout, int* ERRCODE);
unsigned char UnlockMuObject(int* ERRCODE);

/* one open file */
typedef struct cfile {
    uint32_t handle, flags, org, reclen, maxrl;
    int varlen, nkeys;
    keydef* key;
} cfile;

/* a request being built, and the answer to it */
typedef struct request { msgbuild b; int ok; uint8_t buf[MSGCAP]; } request;
typedef struct answer { int err, info; uint32_t reclen, recnum, maxrl, oflags, handle; int has_recnum; } answer;

/* the kind of call, for the FILE STATUS of a failure */
enum { OP_OPEN, OP_CLOSE, OP_READ, OP_WRITE, OP_REWRITE, OP_DELETE };

static pthread_mutex_t cflock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t sessonce = PTHREAD_ONCE_INIT;
static uint32_t session;
static cfile* files[NFILES];

static __thread int t_errno, t_stat;
static __thread uint32_t t_reclen, t_recnum;

static void opensession(void)
{
    session = InitFileManager();
}

static int fail(int err, int stat)
{
    t_errno = err;
    t_stat = stat;
    return -1;
}

/* ---- requests ---- */

static void rq_start(request* r, uint32_t func, const cfile* f)
{
    mb_init(&r->b, r->buf, sizeof r->buf, FMMT_REQ_MSG);
    r->ok = r->b.buf != NULL && mb_num(&r->b, FM_REQ_FUNC_CODE, func);
    if (f != NULL)
        r->ok = r->ok && mb_num(&r->b, FM_FILE_HANDLE, f->handle) && mb_num(&r->b, FM_MAX_REC_LENGTH, f->reclen);
}

static void rq_num(request* r, int type, uint32_t v)
{
    r->ok = r->ok && mb_num(&r->b, type, v);
}

static void rq_str(request* r, int type, const void* v, uint32_t len)
{
    r->ok = r->ok && mb_add(&r->b, type, v, len);
}

/* Sends the request to the file manager and reads the answer it writes back. */
static void rq_send(request* r, uint8_t* rec, answer* a)
{
    msgscan s;
    const uint8_t* v;
    uint32_t l;
    memset(a, 0, sizeof *a);
    pthread_once(&sessonce, opensession);
    if (!r->ok || FileManager(session, rec, r->buf, sizeof r->buf, NULL) != 0 ||
        !ms_init(&s, r->buf, FMMT_RESP_MSG, sizeof r->buf)) {
        a->err = -EIO;
        return;
    }
#define GET(type, field) if (ms_find(&s, type, &v, &l)) (field) = (uint32_t)ms_value(v, l)
    GET(FM_ERROR_RESP_CODE, a->err);
    GET(FM_INFO_RESP_CODE, a->info);
    GET(FM_REC_LENGTH, a->reclen);
    GET(FM_MAX_REC_LENGTH, a->maxrl);
    GET(FM_OPEN_FLAGS, a->oflags);
    GET(FM_FILE_HANDLE, a->handle);
    a->has_recnum = ms_find(&s, FM_REC_NUMBER, &v, &l);
    if (a->has_recnum)
        a->recnum = (uint32_t)ms_value(v, l);
#undef GET
}

/* The outcome of a call: 0 or -1, with the errno and FILE STATUS it gives. last: the call works
 * on the current record. */
static int result(int op, int last, const answer* a)
{
    int e = a->err;
    if (e == 0) {
        t_errno = FA_ENOERR;
        t_stat = a->info == VCFDUPKY ? 2 : a->info == VCFTRUNC ? 4 : 0;
        if (a->has_recnum)
            t_recnum = a->recnum;
        return 0;
    }
    if (op == OP_OPEN) {
        if (e == VCFNOREC || e == -ENOENT || e == -ENOTDIR || e == -EISDIR || e == -ENAMETOOLONG)
            return fail(FA_EFNAME, 35);
        if (e == -EACCES || e == -EPERM || e == -EROFS)
            return fail(FA_EFNAME, 37);
        if (e == VCFFLLOK)
            return fail(FA_EFLOCKED, 61);
        if (e == VCFNOSPC)
            return fail(FA_ENOSPC, 34);
        return e > 0 ? fail(FA_EBADFILE, 39) : fail(e == -ENOMEM ? FA_EBADMEM : FA_EOTHER, 30);
    }
    switch (e) {
    case VCFEOD: return fail(FA_EENDFILE, 10);
    case VCFNOREC: return last ? fail(FA_ENOCURR, 43) : fail(FA_ENOREC, 23);
    case VCFNPOST: return fail(FA_ENOCURR, op == OP_READ ? 46 : 43);
    case VCFDUPKY: return fail(FA_EDUPL, 22);
    case VCFKYSEQ:
    case VCFCHGKY: return fail(FA_EKEYSEQ, 21);
    case VCFINVRL:
    case VCFCHGRL: return fail(FA_EBADLENG, 44);
    case VCFRLOCK: return fail(FA_ELOCKED, 51);
    case VCFFLLOK: return fail(FA_EFLOCKED, 61);
    case VCFNOSPC: return fail(FA_ENOSPC, 34);
    case VCFUNSUP: return fail(FA_EBADACC, op == OP_WRITE ? 48 : op == OP_REWRITE || op == OP_DELETE ? 49 : 47);
    case -ENOMEM: return fail(FA_EBADMEM, 30);
    }
    return fail(FA_EOTHER, 30);
}

/* The file open under number fd, or NULL with FA_ENOTOPEN and the status of the call. */
static cfile* getfile(int fd, int op)
{
    if (fd >= 0 && fd < NFILES && files[fd] != NULL)
        return files[fd];
    fail(FA_ENOTOPEN, op == OP_CLOSE ? 42 : op == OP_WRITE ? 48 : op == OP_REWRITE || op == OP_DELETE ? 49 : 47);
    return NULL;
}

/* ---- keys ---- */

/* Encodes a key list as FM_KEY_DESCRIPTION; returns its length, 0 if a key is not valid. */
static uint32_t kencode(const fa_keylist* kl, uint32_t reclen, uint8_t* out)
{
    const fa_keydesc* k;
    const fa_keypart* p;
    uint32_t n = 0;
    int i, j;
    if (kl->kl_nkeys < 1 || kl->kl_nkeys > MAXKEY)
        return 0;
    for (i = 0; i < kl->kl_nkeys; i++) {
        k = kl->kl_key_ptr[i];
        if (k == NULL || k->k_nparts < 1 || k->k_nparts > MAXSEG)
            return 0;
        for (j = 0; j < k->k_nparts; j++) {
            p = &k->k_part[j];
            if (p->kp_leng < 1 || p->kp_leng > 255 || p->kp_start < 0 ||
                (reclen != 0 && (uint32_t)p->kp_start + (uint32_t)p->kp_leng > reclen))
                return 0;
            out[n] = (uint8_t)p->kp_leng;
            out[n + 1] = (uint8_t)(((k->k_flags & FA_DUPS) ? FMKEYF_DUPLICATES_ALLOWED : 0) |
                                   (j + 1 < k->k_nparts ? FMKEYF_NOT_LAST_SEGMENT : 0));
            out[n + 2] = (uint8_t)p->kp_start;
            out[n + 3] = (uint8_t)(p->kp_start >> 8);
            n += 4;
        }
    }
    return n;
}

/* The index of the key given by number (from 1) or, with number 0, by its description; -1 if
 * the file has no such key. */
static int keyindex(const cfile* f, const fa_keydesc* kd, int keynum)
{
    int k, s;
    if (f->org != FA_IDXFILE)
        return -1;
    if (keynum > 0)
        return keynum <= f->nkeys ? keynum - 1 : -1;
    if (kd == NULL)
        return -1;
    for (k = 0; k < f->nkeys; k++) {
        if (kd->k_nparts != f->key[k].nseg)
            continue;
        for (s = 0; s < kd->k_nparts; s++)
            if ((uint32_t)kd->k_part[s].kp_start != f->key[k].seg[s].off ||
                (uint32_t)kd->k_part[s].kp_leng != f->key[k].seg[s].len)
                break;
        if (s == kd->k_nparts)
            return k;
    }
    return -1;
}

/* The value of key k in the record area, its parts one after another. */
static uint32_t keyvalue(const cfile* f, int k, const uint8_t* rec, uint8_t* out)
{
    kx(&f->key[k], rec, UINT32_MAX, out);
    return f->key[k].len;
}

/* The header of a relative or indexed file (keyed.c): 1 with its record format and key
 * description, 0 when the file is missing or empty, -1 when it is not of the organisation. */
static int header(const char* name, uint32_t org, uint32_t* maxrl, int* varlen, uint8_t* kd, uint32_t* kdlen)
{
    uint8_t hd[32];
    uint32_t nseg;
    ssize_t n;
    int fd = open(name, O_RDONLY | O_CLOEXEC), rc = 1;
    if (fd < 0)
        return 0;
    n = rdfull(fd, hd, sizeof hd, 0);
    if (n == 0) {
        rc = 0;
    } else if (n != sizeof hd || memcmp(hd, org == FA_IDXFILE ? "PVINDEX1" : "PVRELAT1", 8) != 0) {
        rc = -1;
    } else {
        *maxrl = get32le(hd + 8);
        *varlen = (get32le(hd + 16) & 1) != 0;
        nseg = get32le(hd + 24);
        *kdlen = 4 * nseg;
        if (nseg > MAXKEY * MAXSEG || rdfull(fd, kd, *kdlen, sizeof hd) != (ssize_t)*kdlen)
            rc = -1;
    }
    close(fd);
    return rc;
}

/* ---- open and close ---- */

int cobfa_open(const char* fname, int openflg, const fa_keylist* keylist, int reclen)
{
    static uint8_t kd[4 * MAXKEY * MAXSEG];
    uint32_t fl = (uint32_t)openflg, mode = fl & FA_MODEMASK, org = fl & FA_ORGMASK;
    uint32_t of, kdlen = 0, hmaxrl = 0, rl;
    int keyed, varlen = -1, hvarlen = 0, has, fd, nk = 0;
    keydef* keys = NULL;
    request r;
    answer a;
    cfile* f;

    if (fname == NULL || fname[0] == '\0' || strlen(fname) > MAX_PATH_NAME_LENGTH)
        return fail(FA_EFNAME, 35);
    if (org == 0)
        org = FA_SEQFILE;
    if (mode < FA_INPUT || mode > FA_EXTEND || org < FA_RELFILE)
        return fail(FA_EBADFLAG, 90);
    if (reclen < 0 || reclen > FA_NRECSIZE)
        return fail(FA_EBADLENG, 90);
    keyed = org == FA_RELFILE || org == FA_IDXFILE;
    if (fl & FA_VARLEN)
        varlen = 1;
    else if (fl & FA_FIXLEN)
        varlen = 0;
    rl = (uint32_t)reclen;

    pthread_mutex_lock(&cflock);
    for (fd = 0; fd < NFILES && files[fd] != NULL; fd++)
        ;
    if (fd == NFILES) {
        pthread_mutex_unlock(&cflock);
        return fail(FA_ETOOMANY, 90);
    }
    /* a relative or indexed file gives what the caller leaves out */
    has = keyed ? header(fname, org, &hmaxrl, &hvarlen, kd, &kdlen) : 0;
    if (has < 0) {
        pthread_mutex_unlock(&cflock);
        return fail(FA_EBADFILE, 39);
    }
    if (has == 0 && mode != FA_OUTPUT && !(fl & FA_OPTIONAL) && access(fname, F_OK) != 0) {
        pthread_mutex_unlock(&cflock);
        return fail(FA_EFNAME, 35);
    }
    if (has > 0) {
        if (varlen < 0)
            varlen = hvarlen;
        if (rl == 0)
            rl = hmaxrl;
    }
    if (varlen < 0)
        varlen = keyed;
    if (org == FA_IDXFILE && keylist != NULL)
        kdlen = kencode(keylist, rl, kd);
    else if (org != FA_IDXFILE)
        kdlen = 0;
    if (rl == 0 || (org == FA_IDXFILE && kdlen == 0)) {
        pthread_mutex_unlock(&cflock);
        return rl == 0 ? fail(FA_EBADLENG, 90) : fail(FA_EBADKEY, 90);
    }
    if (org == FA_IDXFILE) {
        keys = malloc(MAXKEY * sizeof *keys);
        if (keys == NULL || kd_parse(kd, kdlen, keys, &nk) != 0 || nk < 1) {
            free(keys);
            pthread_mutex_unlock(&cflock);
            return keys == NULL ? fail(FA_EBADMEM, 30) : fail(FA_EBADFILE, 39);
        }
    }

    switch (mode) {
    case FA_INPUT: of = FMOF_READ_OPERATIONS_ALLOWED; break;
    case FA_OUTPUT: of = FMOF_WRITE_OPERATIONS_ALLOWED | FMOF_FORCE_FILE_TO_BE_EMPTY; break;
    case FA_INOUT:
        of = FMOF_READ_OPERATIONS_ALLOWED | FMOF_REWRITE_OPERATIONS_ALLOWED |
             (keyed ? FMOF_WRITE_OPERATIONS_ALLOWED | FMOF_DELETE_OPERATIONS_ALLOWED : 0);
        break;
    default: of = FMOF_WRITE_OPERATIONS_ALLOWED | FMOF_WRITE_EXTEND; break;
    }
    if (mode != FA_OUTPUT && !(fl & FA_OPTIONAL))
        of |= FMOF_FILE_MUST_EXIST;
    switch (fl & FA_ACCMASK) {
    case FA_SEQACC: of |= FMOF_SEQUENTIAL_ACCESS; break;
    case FA_RNDACC: of |= FMOF_RANDOM_ACCESS; break;
    case FA_DYNACC: of |= FMOF_DYNAMIC_ACCESS; break;
    }
    if ((fl & FA_LOCKMASK) == FA_EXCLLOCK)
        of |= FMOF_LOCK_FILE;
    if (varlen)
        of |= FMOF_VARIABLE_LENGTH_RECORDS;

    rq_start(&r, FM_OPEN, NULL);
    rq_num(&r, FM_ORGANIZATION, org == FA_IDXFILE ? FMFO_INDEXED : org == FA_RELFILE ? FMFO_RELATIVE : FMFO_SEQUENTIAL);
    rq_str(&r, FM_USER_FILE_NAME, fname, (uint32_t)strlen(fname));
    rq_num(&r, FM_MIN_REC_LENGTH, varlen ? 1 : rl);
    rq_num(&r, FM_MAX_REC_LENGTH, rl);
    rq_num(&r, FM_REC_DELIMITER, org == FA_LSEQFILE ? FMRD_LINE_SEQUENTIAL : 0);
    rq_num(&r, FM_OPEN_FLAGS, of);
    if (kdlen > 0)
        rq_str(&r, FM_KEY_DESCRIPTION, kd, kdlen);
    rq_send(&r, NULL, &a);
    f = a.err == 0 ? calloc(1, sizeof *f) : NULL;
    if (a.err == 0 && f == NULL) {
        rq_start(&r, FM_CLOSE, NULL);
        rq_num(&r, FM_FILE_HANDLE, a.handle);
        rq_send(&r, NULL, &a);
        a.err = -ENOMEM;
    }
    if (result(OP_OPEN, 0, &a) != 0) {
        free(keys);
        pthread_mutex_unlock(&cflock);
        return -1;
    }
    f->handle = a.handle;
    f->flags = fl;
    f->org = org;
    f->maxrl = a.maxrl;
    f->varlen = (a.oflags & FMOF_VARIABLE_LENGTH_RECORDS) != 0;
    f->reclen = keyed && rl > a.maxrl ? a.maxrl : rl;
    f->nkeys = nk;
    f->key = keys;
    files[fd] = f;
    pthread_mutex_unlock(&cflock);
    return fd;
}

static int closefile(int fd)
{
    cfile* f = getfile(fd, OP_CLOSE);
    request r;
    answer a;
    if (f == NULL)
        return -1;
    rq_start(&r, FM_CLOSE, f);
    rq_send(&r, NULL, &a);
    files[fd] = NULL;
    free(f->key);
    free(f);
    return result(OP_CLOSE, 0, &a);
}

int cobfa_close(int fd)
{
    int rc;
    pthread_mutex_lock(&cflock);
    rc = closefile(fd);
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_closeall(void)
{
    int fd, rc = 0;
    pthread_mutex_lock(&cflock);
    for (fd = 0; fd < NFILES; fd++)
        if (files[fd] != NULL && closefile(fd) != 0)
            rc = -1;
    if (rc == 0)
        t_errno = t_stat = 0;
    pthread_mutex_unlock(&cflock);
    return rc;
}

/* ---- reads and starts ---- */

/* FM_READ_FLAGS of a read: whether it locks its record, from the open's lock mode. */
static uint32_t lockflags(const cfile* f, int flags)
{
    uint32_t lk = f->flags & FA_LOCKMASK;
    if ((f->flags & FA_MODEMASK) != FA_INOUT || lk == 0 || lk == FA_EXCLLOCK || (flags & FA_NOLOCK))
        return FMRF_RECORD_SHOULD_NOT_BE_LOCKED;
    if (lk == FA_MANULOCK)
        return (flags & FA_LOCK) ? FMRF_LOCK_PERMANENT : FMRF_RECORD_SHOULD_NOT_BE_LOCKED;
    return 0;
}

static uint32_t condition(int code)
{
    switch (code) {
    case FA_EQUAL: return FMPF_EQUAL;
    case FA_GREAT: return FMPF_GREATER;
    case FA_GTEQ: return FMPF_GREATER_EQUAL;
    case FA_LESS: return FMPF_LESS;
    case FA_LTEQ: return FMPF_LESS_EQUAL;
    default: return FMPF_FIRST;
    }
}

/* Positions by key k (keyed: key value of keylen bytes) or by record number n. */
static int position(cfile* f, int code, int k, const uint8_t* key, uint32_t keylen, uint32_t n)
{
    request r;
    answer a;
    rq_start(&r, FM_POS_RANDOM, f);
    rq_num(&r, FM_POSITION_FLAGS, condition(code));
    if (f->org == FA_IDXFILE) {
        rq_num(&r, FM_POSITION, (uint32_t)k);
        rq_str(&r, FM_KEY_VALUE, key, keylen);
    } else {
        rq_num(&r, FM_REC_NUMBER, n);
    }
    rq_send(&r, NULL, &a);
    return result(OP_READ, 0, &a);
}

/* One read: code FA_NEXT or FA_PREV reads on from the position, FA_EQUAL reads the record with
 * the key value or number, the other codes position and read the record found. */
static int readrec(cfile* f, int flags, uint8_t* rec, int k, uint32_t n)
{
    uint8_t key[MAXSEG * 255];
    uint32_t keylen = 0;
    int code = flags & FA_CODEMASK;
    request r;
    answer a;
    if (rec == NULL)
        return fail(FA_EBADARG, 90);
    if (code < FA_NEXT || code > FA_LTEQ || code == 4)
        return fail(FA_EBADFLAG, 90);
    if (f->org == FA_IDXFILE && code >= FA_FIRST)
        keylen = keyvalue(f, k, rec, key);
    if (code >= FA_FIRST && code != FA_EQUAL && position(f, code, k, key, keylen, n) != 0)
        return -1;
    rq_start(&r, code == FA_PREV ? FM_READ_PREVIOUS : code == FA_EQUAL ? FM_READ_RANDOM : FM_READ_NEXT, f);
    rq_num(&r, FM_READ_FLAGS, lockflags(f, flags));
    if (code == FA_EQUAL) {
        if (f->org == FA_IDXFILE) {
            rq_num(&r, FM_POSITION, (uint32_t)k);
            rq_str(&r, FM_KEY_VALUE, key, keylen);
        } else {
            rq_num(&r, FM_REC_NUMBER, n);
        }
    }
    rq_send(&r, rec, &a);
    if (a.err == 0)
        t_reclen = a.reclen;
    return result(OP_READ, 0, &a);
}

int cobfa_rdnext(int fd, int readflgs, uint8_t* recarea)
{
    cfile* f;
    int rc = -1, code = readflgs & FA_CODEMASK;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f != NULL)
        rc = code == FA_NEXT || code == FA_PREV ? readrec(f, readflgs, recarea, 0, 0) : fail(FA_EBADFLAG, 90);
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_rdkey(int fd, int readflg, uint8_t* recarea, const fa_keydesc* keydesc, int keynum)
{
    cfile* f;
    int rc = -1, k;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f != NULL) {
        k = keyindex(f, keydesc, keynum);
        rc = k < 0 ? fail(f->org == FA_IDXFILE ? FA_EBADKEY : FA_EBADACC, f->org == FA_IDXFILE ? 90 : 47)
                   : readrec(f, readflg, recarea, k, 0);
    }
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_rdrec(int fd, int readflgs, uint8_t* recarea, uint32_t recnum)
{
    cfile* f;
    int rc = -1;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f != NULL)
        rc = f->org != FA_RELFILE ? fail(FA_EBADACC, 47) : readrec(f, readflgs, recarea, 0, recnum);
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_stkey(int fd, int stflgs, const uint8_t* recarea, const fa_keydesc* keydesc, int keynum, int keyleng)
{
    uint8_t key[MAXSEG * 255];
    uint32_t keylen;
    int rc = -1, k, code = stflgs & FA_CODEMASK;
    cfile* f;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f != NULL) {
        k = keyindex(f, keydesc, keynum);
        if (k < 0) {
            fail(f->org == FA_IDXFILE ? FA_EBADKEY : FA_EBADACC, f->org == FA_IDXFILE ? 90 : 47);
        } else if (recarea == NULL || keyleng < 0 || (uint32_t)keyleng > f->key[k].len) {
            fail(FA_EBADARG, 90);
        } else if (code < FA_FIRST || code > FA_LTEQ || code == 4) {
            fail(FA_EBADFLAG, 90);
        } else {
            keylen = keyvalue(f, k, recarea, key);
            rc = position(f, code, k, key, keyleng > 0 ? (uint32_t)keyleng : keylen, 0);
        }
    }
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_strec(int fd, int stflgs, uint32_t recnum)
{
    int rc = -1, code = stflgs & FA_CODEMASK;
    cfile* f;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f != NULL) {
        if (f->org != FA_RELFILE)
            fail(FA_EBADACC, 47);
        else if (code < FA_FIRST || code > FA_LTEQ || code == 4)
            fail(FA_EBADFLAG, 90);
        else
            rc = position(f, code, 0, NULL, 0, recnum);
    }
    pthread_mutex_unlock(&cflock);
    return rc;
}

/* ---- writes, rewrites, deletes ---- */

/* func on the record area of reclen bytes (0: the open's record length); by record number n
 * when bynum, by the primary key in the area when bykey. */
static int update(int fd, int op, uint32_t func, const uint8_t* rec, int reclen, int bynum, uint32_t n, int bykey)
{
    uint8_t key[MAXSEG * 255];
    uint32_t len;
    int rc = -1, last = func == FM_REWRITE_LAST || func == FM_DELETE_LAST;
    request r;
    answer a;
    cfile* f;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, op);
    if (f == NULL)
        goto out;
    len = reclen > 0 ? (uint32_t)reclen : f->reclen;
    if ((bynum && f->org != FA_RELFILE) || (bykey && f->org != FA_IDXFILE)) {
        fail(FA_EBADACC, op == OP_WRITE ? 48 : 49);
        goto out;
    }
    if ((op != OP_DELETE && rec == NULL) || (bykey && rec == NULL) || reclen < 0) {
        fail(FA_EBADARG, 90);
        goto out;
    }
    rq_start(&r, func, NULL);
    rq_num(&r, FM_FILE_HANDLE, f->handle);
    if (op != OP_DELETE) {
        rq_num(&r, FM_REC_LENGTH, len);
        rq_num(&r, FM_MAX_REC_LENGTH, len);
    }
    if (bynum)
        rq_num(&r, FM_REC_NUMBER, n);
    if (bykey && op == OP_DELETE)
        rq_str(&r, FM_KEY_VALUE, key, keyvalue(f, 0, rec, key));
    rq_send(&r, (uint8_t*)rec, &a);
    rc = result(op, last, &a);
    if (rc == 0 && op != OP_DELETE)
        t_reclen = len;
out:
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_wrnext(int fd, const uint8_t* recarea, int reclen)
{
    return update(fd, OP_WRITE, FM_WRITE_NEXT, recarea, reclen, 0, 0, 0);
}

int cobfa_wrkey(int fd, const uint8_t* recarea, int reclen)
{
    return update(fd, OP_WRITE, FM_WRITE_RANDOM, recarea, reclen, 0, 0, 1);
}

int cobfa_wrrec(int fd, const uint8_t* recarea, int reclen, uint32_t recnum)
{
    return update(fd, OP_WRITE, FM_WRITE_RANDOM, recarea, reclen, 1, recnum, 0);
}

int cobfa_rewcurr(int fd, const uint8_t* recarea, int reclen)
{
    return update(fd, OP_REWRITE, FM_REWRITE_LAST, recarea, reclen, 0, 0, 0);
}

int cobfa_rewkey(int fd, const uint8_t* recarea, int reclen)
{
    return update(fd, OP_REWRITE, FM_REWRITE_RANDOM, recarea, reclen, 0, 0, 1);
}

int cobfa_rewrec(int fd, const uint8_t* recarea, int reclen, uint32_t recnum)
{
    return update(fd, OP_REWRITE, FM_REWRITE_RANDOM, recarea, reclen, 1, recnum, 0);
}

int cobfa_delcurr(int fd)
{
    return update(fd, OP_DELETE, FM_DELETE_LAST, NULL, 0, 0, 0, 0);
}

int cobfa_delkey(int fd, const uint8_t* recarea)
{
    return update(fd, OP_DELETE, FM_DELETE_RANDOM, recarea, 0, 0, 0, 1);
}

int cobfa_delrec(int fd, uint32_t recnum)
{
    return update(fd, OP_DELETE, FM_DELETE_RANDOM, NULL, 0, 1, recnum, 0);
}

/* Releases the record locks the file holds. */
int cobfa_release(int fd)
{
    cfile* f;
    request r;
    answer a;
    int rc = -1;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f != NULL) {
        rq_start(&r, FM_UNLOCK, f);
        rq_send(&r, NULL, &a);
        rc = result(OP_READ, 0, &a);
    }
    pthread_mutex_unlock(&cflock);
    return rc;
}

/* ---- what the file and the last call tell ---- */

/* funccode 0: the file's fa_dictinfo (number of keys, record length, longest key, FA_FIXLEN or
 * FA_VARLEN); funccode n: the fa_keydesc of key n. */
int cobfa_indexinfo(int fd, void* buffer, int funccode)
{
    fa_dictinfo* di = buffer;
    fa_keydesc* kd = buffer;
    int rc = -1, k, s;
    uint32_t longest = 0;
    cfile* f;
    pthread_mutex_lock(&cflock);
    f = getfile(fd, OP_READ);
    if (f == NULL) {
    } else if (buffer == NULL || funccode < 0) {
        fail(FA_EBADARG, 90);
    } else if (funccode == 0) {
        for (k = 0; k < f->nkeys; k++)
            if (f->key[k].len > longest)
                longest = f->key[k].len;
        di->di_nkeys = f->nkeys;
        di->di_recsize = (int32_t)(f->org == FA_RELFILE || f->org == FA_IDXFILE ? f->maxrl : f->reclen);
        di->di_idxsize = (int32_t)longest;
        di->di_flags = f->varlen ? FA_VARLEN : FA_FIXLEN;
        rc = 0;
    } else if (funccode > f->nkeys) {
        fail(FA_EBADKEY, 90);
    } else {
        k = funccode - 1;
        memset(kd, 0, sizeof *kd);
        kd->k_flags = f->key[k].dup ? FA_DUPS : FA_NODUPS;
        kd->k_nparts = f->key[k].nseg;
        for (s = 0; s < f->key[k].nseg; s++) {
            kd->k_part[s].kp_start = (int16_t)f->key[k].seg[s].off;
            kd->k_part[s].kp_leng = (int16_t)f->key[k].seg[s].len;
        }
        rc = 0;
    }
    if (rc == 0)
        t_errno = t_stat = 0;
    pthread_mutex_unlock(&cflock);
    return rc;
}

int cobfa_errno(void)
{
    return t_errno;
}

int cobfa_stat(void)
{
    return t_stat;
}

int cobfa_stat1(void)
{
    return t_stat / 10;
}

int cobfa_stat2(void)
{
    return t_stat % 10;
}

/* Digit statno (1 or 2) of the FILE STATUS, the whole status for 0, -1 otherwise. */
int cobfa_statx(int statno)
{
    return statno == 0 ? t_stat : statno == 1 ? t_stat / 10 : statno == 2 ? t_stat % 10 : -1;
}

int cobfa_reclen(void)
{
    return (int)t_reclen;
}

uint32_t cobfa_recnum(void)
{
    return t_recnum;
}

/* The file access lock: the process mutex of LockMuObject, waited for at most *timeout
 * milliseconds (0xffffffff: for ever); *errcode gets 0, 258 on a time-out or the error number. */
int LOCK_cobfa(const uint32_t* timeout, uint32_t* errcode)
{
    int err = 0, ok = LockMuObject(timeout == NULL ? -1 : (int)*timeout, &err);
    if (errcode != NULL)
        *errcode = (uint32_t)err;
    return ok ? 0 : -1;
}

int UNLOCK_cobfa(uint32_t* errcode)
{
    int err = 0, ok = UnlockMuObject(&err);
    if (errcode != NULL)
        *errcode = (uint32_t)err;
    return ok ? 0 : -1;
}
