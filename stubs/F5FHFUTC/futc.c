/*
 * F5FHFUTC - file utility: COB_FILE_CONVERT, COB_FILE_LOAD, COB_FILE_UNLOAD, COB_FILE_SORT,
 * COB_FILE_REORGANIZE, COB_FILE_COPY, COB_FILE_MOVE, COB_FILE_DELETE and CFURCOV.
 *
 * A replacement for the product's native file utility (F5FHFUTC.dll), written for this project
 * from its callers: part 009 NativeFileUtility declares the entries and their return codes, part
 * 016 COBFUTY and COB_FILE_COPY lay out the parameter block. Built into libF5FHFUTC.so and linked
 * to libF5FHFRM.so, the record file manager: the records are read and written through its file
 * access functions (cobfa.h), so the utility works on the files COBOL programs write.
 *
 * The parameter block COBFINF (7734 bytes, numbers little-endian):
 *   0     SrcFileName[520]  the input file, its name ended by a NUL or blanks
 *   520   SrcFileAtrb       'S' record sequential, 'L' line sequential, 'R' relative, 'I' indexed;
 *                           blank: relative or indexed as the file's header says, else 'S'
 *   521   SrcRecFm          'F' fixed, 'V' variable length records; blank: 'L' variable, relative
 *                           and indexed files as their header says, 'S' fixed
 *   524   SrcMaxLen (4)     the record length, the largest one for variable records; 0: a
 *                           relative or indexed file's own, 32760 for 'L'
 *   528   DstFileName[520], 1048 DstFileAtrb, 1049 DstRecFm, 1056 DstMaxLen (4): the output file
 *                           the same way; blank or 0: as the input file (SORT and REORGANIZE
 *                           write the input file itself when there is no output name)
 *   1060  DstKeyItemNum (2) the number of keys of an indexed output file; 0: the input file's
 *                           keys when it is indexed, else the output file's own
 *   1062  DstUseExtKey      '1': DstExtKey says which keys allow duplicates
 *   1064  DstKey[255]       8 bytes each: KeyOffset (4, counted from 0), KeyLength (2), KeyCont and
 *                           KeyDataAtrb (not used); the first is the record key, the others are
 *                           alternate keys
 *   3108  SortKeyItemNum (2)
 *   3112  SortKey[64]       16 bytes each: KeyDataAtrb (2), 2 unused, KeyOffset (4, from 0),
 *                           KeyLength (4), KeySequence ('D' or 1: descending), 3 unused. Key data
 *                           attributes: 0 or 1 alphanumeric (bytes compared), 2 binary (big-endian
 *                           two's complement), 3 native binary (little-endian), 4 packed decimal
 *   4142  ConvItemNum (2)   code conversion items: not done by this utility, refused
 *   6200  CobfMessage[1024] the utility's message, UTF-8, ended by a NUL
 *   7224  DstExtKey[255]    2 bytes each: KeyType 1 no duplicates, 2 duplicates allowed
 * Records equal in their sort keys keep their order. An indexed output file takes its records
 * by key, a relative one from a relative input keeps their record numbers.
 *
 * UNLOAD format (what UNLOAD writes and LOAD reads): a text file with one line, ended by LF, per
 * record; bytes from 0x20 to 0x7e stand for themselves except '\', written "\\"; every other
 * byte is written "\xHH" (two hexadecimal digits).
 *
 * Return codes (NativeFileUtility.cs):
 *   CONVERT, REORGANIZE  0; 4 records refused (duplicate key, length); 8 error; 12 system error
 *   LOAD, UNLOAD         0; 4 records refused or none at all; 8 an error after records were
 *                        written; 12 nothing done (the input cannot be read, a system error)
 *   SORT                 0; 4 a file or system error; 8 the sort keys are wrong
 *   COPY, MOVE           0; 4 a system error (the input file missing included)
 *   DELETE               0; 8 the file is not there; 12 it cannot be deleted
 *   CFURCOV              0 the file is sound (NCV0001); 4 a backup information file (.bbk)
 *                        lies beside it; 8 the file is broken (NCV0003); 12 it cannot be read
 *                        (NSE0001, no message). It checks a relative or indexed file: header,
 *                        size and every record slot. The dummy file name is not used.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <pthread.h>
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/stat.h>
#include "../F5FHFRM/cobfa.h"

#define FILEMAX     520
#define O_SRCATRB   520
#define O_SRCRECFM  521
#define O_SRCMAXLEN 524
#define O_DST       528
#define O_DSTATRB   1048
#define O_DSTRECFM  1049
#define O_DSTMAXLEN 1056
#define O_DSTKEYNUM 1060
#define O_DSTUSEEXT 1062
#define O_DSTKEY    1064
#define O_SORTNUM   3108
#define O_SORTKEY   3112
#define O_CONVNUM   4142
#define O_MESSAGE   6200
#define O_EXTKEY    7224
#define MSGLEN      1024
#define MAXREC      FA_NRECSIZE

/* the failures of a command, each with its return code */
enum { C_OK, C_WARN, C_ERR, C_SYS, C_NOIN, C_KEY };
enum { CONVERT, LOAD, UNLOAD, SORT, REORG, COPY, MOVE, DELETE };
static const int rcs[8][6] = {
    { 0, 4, 8, 12, 8, 8 },      /* CONVERT */
    { 0, 4, 8, 12, 12, 12 },    /* LOAD */
    { 0, 4, 8, 12, 12, 12 },    /* UNLOAD */
    { 0, 0, 4, 4, 4, 8 },       /* SORT */
    { 0, 4, 8, 12, 8, 8 },      /* REORGANIZE */
    { 0, 0, 4, 4, 4, 4 },       /* COPY */
    { 0, 0, 4, 4, 4, 4 },       /* MOVE */
    { 0, 0, 12, 12, 8, 12 },    /* DELETE */
};
static const char* const names[8] = { "COB_FILE_CONVERT", "COB_FILE_LOAD", "COB_FILE_UNLOAD",
    "COB_FILE_SORT", "COB_FILE_REORGANIZE", "COB_FILE_COPY", "COB_FILE_MOVE", "COB_FILE_DELETE" };

/* a file of the block */
typedef struct fspec { char name[FILEMAX * 2 + 1]; char org, recfm; uint32_t maxlen; } fspec;

/* the records read, in memory */
typedef struct rec { uint8_t* data; uint32_t len, num; size_t seq; } rec;
typedef struct recs { rec* r; size_t n, cap; uint32_t longest; } recs;

/* one command under way */
typedef struct job {
    int cmd;
    uint8_t* b;             /* the block */
    fspec src, dst;
    char* msg;
    int inkeys;             /* keys of the indexed input file */
    fa_keydesc* inkey;
    size_t refused;
} job;

static uint32_t get16(const uint8_t* p) { return p[0] | (uint32_t)p[1] << 8; }
static uint32_t get32(const uint8_t* p) { return p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24; }

/* Writes the message and returns the return code of the failure. */
static int say(job* j, int failure, const char* fmt, ...)
{
    va_list ap;
    int n = snprintf(j->msg, MSGLEN, "%s: ", names[j->cmd]);
    va_start(ap, fmt);
    vsnprintf(j->msg + n, MSGLEN - (size_t)n, fmt, ap);
    va_end(ap);
    return rcs[j->cmd][failure];
}

/* The text of a cobfa error. */
static const char* faerror(void)
{
    switch (cobfa_errno()) {
    case FA_EFNAME: return "the file is not there or cannot be opened";
    case FA_EBADFILE: return "the file does not have the organisation, record format or keys given";
    case FA_EDUPL: return "duplicate key";
    case FA_EKEYSEQ: return "key out of sequence";
    case FA_EBADLENG: return "wrong record length";
    case FA_EBADKEY: return "wrong or missing keys";
    case FA_EFLOCKED: return "the file is locked";
    case FA_ELOCKED: return "a record is locked";
    case FA_ENOSPC: return "no space left";
    default: return "file error";
    }
}

/* A name of the block: up to the first NUL, trailing blanks dropped, quotes taken off. */
static void getname(const uint8_t* p, char* out)
{
    size_t n = 0;
    while (n < FILEMAX && p[n] != 0)
        n++;
    while (n > 0 && p[n - 1] == ' ')
        n--;
    if (n >= 2 && p[0] == '"' && p[n - 1] == '"') {
        p++;
        n -= 2;
    }
    memcpy(out, p, n);
    out[n] = '\0';
}

static void getspec(const uint8_t* b, int name, int atrb, int recfm, int maxlen, fspec* f)
{
    getname(b + name, f->name);
    f->org = (char)(b[atrb] == 0 ? ' ' : b[atrb]);
    f->recfm = (char)(b[recfm] == 0 ? ' ' : b[recfm]);
    f->maxlen = get32(b + maxlen);
}

/* Starts a command on the block: its message emptied, its input and output files read. */
static void startjob(job* j, uint8_t* b, int cmd)
{
    memset(j, 0, sizeof *j);
    j->cmd = cmd;
    j->b = b;
    j->msg = (char*)b + O_MESSAGE;
    memset(j->msg, 0, MSGLEN);
    getspec(b, 0, O_SRCATRB, O_SRCRECFM, O_SRCMAXLEN, &j->src);
    getspec(b, O_DST, O_DSTATRB, O_DSTRECFM, O_DSTMAXLEN, &j->dst);
}

/* The organisation of a file of blank attribute: 'R' or 'I' from its header, else 'S'. */
static char detect(const char* name)
{
    char magic[8];
    int fd = open(name, O_RDONLY | O_CLOEXEC);
    ssize_t n = fd < 0 ? -1 : pread(fd, magic, 8, 0);
    if (fd >= 0)
        close(fd);
    if (n == 8 && memcmp(magic, "PVINDEX1", 8) == 0)
        return 'I';
    if (n == 8 && memcmp(magic, "PVRELAT1", 8) == 0)
        return 'R';
    return 'S';
}

/* cobfa open flags of a file spec (organisation and record format) */
static int faflags(const fspec* f)
{
    int fl = f->org == 'I' ? FA_IDXFILE : f->org == 'R' ? FA_RELFILE : f->org == 'L' ? FA_LSEQFILE : FA_SEQFILE;
    if (f->recfm == 'V' || (f->recfm == ' ' && f->org == 'L'))
        fl |= FA_VARLEN;
    else if (f->recfm == 'F' || (f->recfm == ' ' && f->org == 'S'))
        fl |= FA_FIXLEN;
    return fl;
}

static int addrec(recs* v, const uint8_t* d, uint32_t len, uint32_t num)
{
    rec* nr;
    if (v->n == v->cap) {
        nr = realloc(v->r, (v->cap ? v->cap * 2 : 64) * sizeof *nr);
        if (nr == NULL)
            return -1;
        v->r = nr;
        v->cap = v->cap ? v->cap * 2 : 64;
    }
    v->r[v->n].data = malloc(len ? len : 1);
    if (v->r[v->n].data == NULL)
        return -1;
    memcpy(v->r[v->n].data, d, len);
    v->r[v->n].len = len;
    v->r[v->n].num = num;
    v->r[v->n].seq = v->n;
    if (len > v->longest)
        v->longest = len;
    v->n++;
    return 0;
}

static void freerecs(recs* v)
{
    size_t i;
    for (i = 0; i < v->n; i++)
        free(v->r[i].data);
    free(v->r);
    memset(v, 0, sizeof *v);
}

/* ---- reading ---- */

/* Reads every record of the input file (an indexed file in record key order) and keeps its
 * keys for an indexed output file. */
static int readfile(job* j, recs* v)
{
    fspec* s = &j->src;
    uint8_t* buf = malloc(MAXREC);
    fa_dictinfo di;
    int fd, k, rc = C_OK;
    if (buf == NULL)
        return say(j, C_SYS, "out of memory");
    if (s->org == ' ')
        s->org = detect(s->name);
    fd = cobfa_open(s->name, FA_INPUT | FA_SEQACC | faflags(s), NULL, s->maxlen == 0 && s->org == 'L' ? MAXREC : (int)s->maxlen);
    if (fd < 0) {
        free(buf);
        return say(j, C_NOIN, "cannot open the input file %s: %s", s->name, faerror());
    }
    if (cobfa_indexinfo(fd, &di, 0) == 0 && (s->org == 'I' || s->org == 'R')) {
        s->maxlen = (uint32_t)di.di_recsize;
        s->recfm = (di.di_flags & FA_VARLEN) ? 'V' : 'F';
        j->inkeys = di.di_nkeys;
        j->inkey = di.di_nkeys > 0 ? calloc((size_t)di.di_nkeys, sizeof *j->inkey) : NULL;
        for (k = 0; k < di.di_nkeys && j->inkey != NULL; k++)
            cobfa_indexinfo(fd, &j->inkey[k], k + 1);
    }
    while (rc == C_OK && cobfa_rdnext(fd, FA_NEXT, buf) == 0)
        if (addrec(v, buf, (uint32_t)cobfa_reclen(), s->org == 'R' ? cobfa_recnum() : 0) != 0)
            rc = say(j, C_SYS, "out of memory");
    if (rc == C_OK && cobfa_errno() != FA_EENDFILE)
        rc = say(j, C_ERR, "cannot read the input file %s: %s", s->name, faerror());
    cobfa_close(fd);
    free(buf);
    if (s->maxlen == 0)
        s->maxlen = v->longest;
    return rc;
}

static int hexval(int c)
{
    return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
}

/* Reads a file in UNLOAD format. */
static int readtext(job* j, recs* v)
{
    FILE* fp = fopen(j->src.name, "rb");
    uint8_t* out = malloc(MAXREC);
    uint32_t n = 0;
    int c, h, l, rc = C_OK, bad = 0;
    if (fp == NULL || out == NULL) {
        free(out);
        if (fp != NULL)
            fclose(fp);
        return fp == NULL ? say(j, C_NOIN, "cannot open the input file %s: %s", j->src.name, strerror(errno))
                          : say(j, C_SYS, "out of memory");
    }
    while (rc == C_OK && (c = getc(fp)) != EOF) {
        if (c == '\n') {
            if (bad)
                j->refused++;
            else if (addrec(v, out, n, 0) != 0)
                rc = say(j, C_SYS, "out of memory");
            n = 0;
            bad = 0;
            continue;
        }
        if (c == '\\') {
            c = getc(fp);
            if (c == 'x') {
                h = hexval(getc(fp));
                l = hexval(getc(fp));
                c = h < 0 || l < 0 ? (bad = 1, 0) : h * 16 + l;
            } else if (c != '\\') {
                bad = 1;
            }
        }
        if (n < MAXREC)
            out[n++] = (uint8_t)c;
        else
            bad = 1;
    }
    if (rc == C_OK && n > 0 && addrec(v, out, n, 0) != 0)
        rc = say(j, C_SYS, "out of memory");
    if (rc == C_OK && ferror(fp))
        rc = say(j, C_NOIN, "cannot read the input file %s", j->src.name);
    fclose(fp);
    free(out);
    if (j->src.maxlen == 0)
        j->src.maxlen = v->longest;
    return rc;
}

/* ---- writing ---- */

/* The key list of an indexed output file: DstKey, else the input file's keys, else none (the
 * output file's own). */
static int keylist(job* j, fa_keylist* kl, fa_keydesc* kd)
{
    uint32_t n = get16(j->b + O_DSTKEYNUM), i;
    const uint8_t* e;
    int useext = j->b[O_DSTUSEEXT] == '1' || j->b[O_DSTUSEEXT] == 1;
    memset(kl, 0, sizeof *kl);
    if (n == 0) {
        for (i = 0; i < (uint32_t)j->inkeys && j->inkey != NULL; i++)
            kl->kl_key_ptr[i] = &j->inkey[i];
        kl->kl_nkeys = j->inkey != NULL ? j->inkeys : 0;
        return kl->kl_nkeys;
    }
    if (n > FA_NKEYS)
        return -1;
    for (i = 0; i < n; i++) {
        e = j->b + O_DSTKEY + 8 * i;
        memset(&kd[i], 0, sizeof kd[i]);
        kd[i].k_flags = useext && get16(j->b + O_EXTKEY + 2 * i) == 2 ? FA_DUPS : FA_NODUPS;
        kd[i].k_nparts = 1;
        kd[i].k_part[0].kp_start = (int16_t)get32(e);
        kd[i].k_part[0].kp_leng = (int16_t)get16(e + 4);
        kl->kl_key_ptr[i] = &kd[i];
    }
    kl->kl_nkeys = (int)n;
    return kl->kl_nkeys;
}

/* Writes the records to the output file, which it creates or empties. */
static int writefile(job* j, recs* v)
{
    fspec* d = &j->dst;
    fa_keylist kl;
    fa_keydesc* kd = calloc(FA_NKEYS, sizeof *kd);
    uint8_t* buf = malloc(MAXREC);
    fa_dictinfo di;
    uint32_t len;
    size_t i;
    int fd, w, varlen, rc = C_OK;
    if (kd == NULL || buf == NULL) {
        free(kd);
        free(buf);
        return say(j, C_SYS, "out of memory");
    }
    /* an output file of blank attribute: an existing file's organisation, else the input's */
    if (d->org == ' ')
        d->org = access(d->name, F_OK) == 0 ? detect(d->name) : j->src.org == ' ' ? 'S' : j->src.org;
    if (d->recfm == ' ' && d->org == j->src.org)
        d->recfm = j->src.recfm;
    if (d->maxlen == 0 && (d->org == 'S' || d->org == 'L' || access(d->name, F_OK) != 0))
        d->maxlen = j->src.maxlen;
    if (d->org == 'I' && keylist(j, &kl, kd) < 0) {
        free(kd);
        free(buf);
        return say(j, C_KEY, "wrong number of keys for the output file %s", d->name);
    }
    fd = cobfa_open(d->name, FA_OUTPUT | FA_DYNACC | faflags(d), d->org == 'I' && kl.kl_nkeys > 0 ? &kl : NULL, (int)d->maxlen);
    if (fd < 0) {
        rc = say(j, cobfa_errno() == FA_EBADKEY ? C_KEY : C_ERR, "cannot open the output file %s: %s", d->name, faerror());
    } else {
        /* the record format of the file as opened */
        cobfa_indexinfo(fd, &di, 0);
        d->maxlen = (uint32_t)di.di_recsize;
        varlen = (di.di_flags & FA_VARLEN) != 0;
        for (i = 0; i < v->n && rc == C_OK; i++) {
            /* a fixed length record is completed with blanks or cut */
            len = v->r[i].len < d->maxlen ? v->r[i].len : d->maxlen;
            memcpy(buf, v->r[i].data, len);
            if (!varlen) {
                memset(buf + len, ' ', d->maxlen - len);
                len = d->maxlen;
            }
            if (d->org == 'I')
                w = cobfa_wrkey(fd, buf, (int)len);
            else if (d->org == 'R' && v->r[i].num != 0)
                w = cobfa_wrrec(fd, buf, (int)len, v->r[i].num);
            else
                w = cobfa_wrnext(fd, buf, (int)len);
            if (w == 0)
                continue;
            if (cobfa_errno() == FA_EDUPL || cobfa_errno() == FA_EBADLENG)
                j->refused++;
            else
                rc = say(j, i > 0 || j->cmd != LOAD ? C_ERR : C_SYS, "cannot write the output file %s: %s", d->name, faerror());
        }
        if (cobfa_close(fd) != 0 && rc == C_OK)
            rc = say(j, C_ERR, "cannot close the output file %s", d->name);
    }
    if (rc == C_OK && j->refused > 0)
        rc = say(j, C_WARN, "%lu records refused", (unsigned long)j->refused);
    else if (rc == C_OK && v->n == 0 && j->cmd == LOAD)
        rc = say(j, C_WARN, "no records loaded");
    free(kd);
    free(buf);
    return rc;
}

/* Writes the records in UNLOAD format. */
static int writetext(job* j, recs* v)
{
    FILE* fp = fopen(j->dst.name, "wb");
    size_t i;
    uint32_t k;
    int c;
    if (fp == NULL)
        return say(j, C_SYS, "cannot create the output file %s: %s", j->dst.name, strerror(errno));
    for (i = 0; i < v->n; i++) {
        for (k = 0; k < v->r[i].len; k++) {
            c = v->r[i].data[k];
            if (c == '\\')
                fputs("\\\\", fp);
            else if (c >= 0x20 && c <= 0x7e)
                putc(c, fp);
            else
                fprintf(fp, "\\x%02x", c);
        }
        putc('\n', fp);
    }
    if (fclose(fp) != 0)
        return say(j, C_ERR, "cannot write the output file %s: %s", j->dst.name, strerror(errno));
    return C_OK;
}

/* ---- sorting ---- */

typedef struct skey { uint32_t atrb, off, len; int desc; } skey;
static skey sk[64];
static int nsk;

/* Compares two values of one sort key. */
static int keycmp(const skey* k, const uint8_t* a, const uint8_t* b)
{
    uint8_t x[256], y[256];
    uint32_t i;
    int na, nb, c;
    switch (k->atrb) {
    case 2:
    case 3:
        /* two's complement: the bytes from the most significant, sign bit flipped */
        for (i = 0; i < k->len; i++) {
            x[i] = a[k->atrb == 2 ? i : k->len - 1 - i];
            y[i] = b[k->atrb == 2 ? i : k->len - 1 - i];
        }
        x[0] ^= 0x80;
        y[0] ^= 0x80;
        return memcmp(x, y, k->len);
    case 4:
        na = (a[k->len - 1] & 0x0f) == 0x0d || (a[k->len - 1] & 0x0f) == 0x0b;
        nb = (b[k->len - 1] & 0x0f) == 0x0d || (b[k->len - 1] & 0x0f) == 0x0b;
        memcpy(x, a, k->len);
        memcpy(y, b, k->len);
        x[k->len - 1] &= 0xf0;
        y[k->len - 1] &= 0xf0;
        c = memcmp(x, y, k->len);
        if (na == nb)
            return na ? -c : c;
        /* signs differ: the negative value is the lower one, unless both are zero */
        for (i = 0; c == 0 && i < k->len && x[i] == 0; i++)
            ;
        return c == 0 && i == k->len ? 0 : na ? -1 : 1;
    default:
        return memcmp(a, b, k->len);
    }
}

static int reccmp(const void* pa, const void* pb)
{
    const rec* a = pa;
    const rec* b = pb;
    int i, c;
    for (i = 0; i < nsk; i++) {
        c = keycmp(&sk[i], a->data + sk[i].off, b->data + sk[i].off);
        if (c != 0)
            return sk[i].desc ? -c : c;
    }
    return a->seq < b->seq ? -1 : a->seq > b->seq;
}

static int sortrecs(job* j, recs* v)
{
    uint32_t n = get16(j->b + O_SORTNUM), i, end = 0;
    const uint8_t* e;
    uint8_t* d;
    if (n == 0 || n > 64)
        return say(j, C_KEY, "%u sort keys", n);
    for (i = 0; i < n; i++) {
        e = j->b + O_SORTKEY + 16 * i;
        sk[i].atrb = get16(e);
        sk[i].off = get32(e + 4);
        sk[i].len = get32(e + 8);
        sk[i].desc = e[12] == 'D' || e[12] == 1;
        if (sk[i].atrb > 4 || sk[i].len == 0 || sk[i].len > 256 || sk[i].off + sk[i].len > j->src.maxlen)
            return say(j, C_KEY, "sort key %u is not valid", i + 1);
        if (sk[i].off + sk[i].len > end)
            end = sk[i].off + sk[i].len;
    }
    /* records shorter than the keys reach are completed with blanks */
    for (i = 0; i < v->n; i++) {
        if (v->r[i].len >= end)
            continue;
        d = realloc(v->r[i].data, end);
        if (d == NULL)
            return say(j, C_SYS, "out of memory");
        memset(d + v->r[i].len, ' ', end - v->r[i].len);
        v->r[i].data = d;
    }
    nsk = (int)n;
    qsort(v->r, v->n, sizeof *v->r, reccmp);
    return C_OK;
}

/* ---- the record commands ---- */

static pthread_mutex_t joblock = PTHREAD_MUTEX_INITIALIZER;

static int records(uint8_t* b, int cmd)
{
    job j;
    recs v;
    int rc;
    if (b == NULL)
        return rcs[cmd][C_SYS];
    startjob(&j, b, cmd);
    memset(&v, 0, sizeof v);
    if (j.dst.name[0] == '\0' && (cmd == SORT || cmd == REORG))
        strcpy(j.dst.name, j.src.name);
    if (j.src.name[0] == '\0' || j.dst.name[0] == '\0')
        return say(&j, C_SYS, "a file name is missing");
    if (get16(b + O_CONVNUM) != 0)
        return say(&j, C_ERR, "code conversion is not supported");
    pthread_mutex_lock(&joblock);
    rc = cmd == LOAD ? readtext(&j, &v) : readfile(&j, &v);
    if (rc == C_OK && cmd == SORT)
        rc = sortrecs(&j, &v);
    if (rc == C_OK)
        rc = cmd == UNLOAD ? writetext(&j, &v) : writefile(&j, &v);
    pthread_mutex_unlock(&joblock);
    freerecs(&v);
    free(j.inkey);
    return rc == C_OK ? 0 : rc;
}

/* say() returns the code of the failure, C_OK (0) is success; the exports give them back. */

int COB_FILE_CONVERT(uint8_t* cobfinf) { return records(cobfinf, CONVERT); }
int COB_FILE_LOAD(uint8_t* cobfinf) { return records(cobfinf, LOAD); }
int COB_FILE_UNLOAD(uint8_t* cobfinf) { return records(cobfinf, UNLOAD); }
int COB_FILE_SORT(uint8_t* cobfinf) { return records(cobfinf, SORT); }
int COB_FILE_REORGANIZE(uint8_t* cobfinf) { return records(cobfinf, REORG); }

/* ---- the file commands ---- */

static int copybytes(job* j, const char* from, const char* to)
{
    char buf[65536];
    int in = open(from, O_RDONLY | O_CLOEXEC), out;
    ssize_t n = 0;
    if (in < 0)
        return say(j, C_NOIN, "cannot open the input file %s: %s", from, strerror(errno));
    out = open(to, O_WRONLY | O_CREAT | O_TRUNC | O_CLOEXEC, 0666);
    if (out < 0) {
        close(in);
        return say(j, C_ERR, "cannot create the output file %s: %s", to, strerror(errno));
    }
    while ((n = read(in, buf, sizeof buf)) > 0)
        if (write(out, buf, (size_t)n) != n) {
            n = -1;
            break;
        }
    close(in);
    if (close(out) != 0 || n < 0)
        return say(j, C_ERR, "cannot copy %s to %s: %s", from, to, strerror(errno));
    return C_OK;
}

static int files(uint8_t* b, int cmd)
{
    job j;
    int rc = C_OK;
    if (b == NULL)
        return rcs[cmd][C_SYS];
    startjob(&j, b, cmd);
    if (j.src.name[0] == '\0' || (cmd != DELETE && j.dst.name[0] == '\0'))
        return say(&j, C_SYS, "a file name is missing");
    switch (cmd) {
    case COPY:
        rc = copybytes(&j, j.src.name, j.dst.name);
        break;
    case MOVE:
        if (rename(j.src.name, j.dst.name) == 0)
            break;
        if (errno != EXDEV)
            rc = say(&j, errno == ENOENT ? C_NOIN : C_ERR, "cannot move %s to %s: %s", j.src.name, j.dst.name, strerror(errno));
        else if ((rc = copybytes(&j, j.src.name, j.dst.name)) == C_OK && unlink(j.src.name) != 0)
            rc = say(&j, C_ERR, "cannot remove %s: %s", j.src.name, strerror(errno));
        break;
    default:
        if (unlink(j.src.name) != 0)
            rc = say(&j, errno == ENOENT ? C_NOIN : C_ERR, "cannot delete %s: %s", j.src.name, strerror(errno));
        break;
    }
    return rc == C_OK ? 0 : rc;
}

int COB_FILE_COPY(uint8_t* cobfinf) { return files(cobfinf, COPY); }
int COB_FILE_MOVE(uint8_t* cobfinf) { return files(cobfinf, MOVE); }
int COB_FILE_DELETE(uint8_t* cobfinf) { return files(cobfinf, DELETE); }

/* ---- CFURCOV ---- */

/* Checks a relative or indexed file against its format (keyed.c). */
int CFURCOV(const char* recovfile, const char* dmyfile, char* message)
{
    uint8_t hd[32], st[5];
    char bbk[FILEMAX * 2 + 8];
    uint32_t maxrl, nkeys, nseg, slot, used = 0, len;
    const char* why = NULL;
    struct stat sb;
    off_t size, hdr, off;
    int fd;

    (void)dmyfile;
    if (message == NULL || recovfile == NULL || recovfile[0] == '\0' || strlen(recovfile) > FILEMAX * 2)
        return 12;
    memset(message, 0, MSGLEN);
    snprintf(bbk, sizeof bbk, "%s.bbk", recovfile);
    if (stat(bbk, &sb) == 0) {
        snprintf(message, MSGLEN, "the backup information file %.900s is there", bbk);
        return 4;
    }
    fd = open(recovfile, O_RDONLY | O_CLOEXEC);
    if (fd < 0 || fstat(fd, &sb) != 0) {
        if (fd >= 0)
            close(fd);
        return 12;
    }
    size = sb.st_size;
    if (pread(fd, hd, sizeof hd, 0) != (ssize_t)sizeof hd ||
        (memcmp(hd, "PVINDEX1", 8) != 0 && memcmp(hd, "PVRELAT1", 8) != 0)) {
        why = "it is not a relative or indexed file";
    } else {
        maxrl = get32(hd + 8);
        nkeys = get32(hd + 20);
        nseg = get32(hd + 24);
        hdr = 32 + 4 * (off_t)nseg;
        slot = 5 + 4 * nkeys + maxrl;
        if (maxrl == 0 || maxrl > FA_NRECSIZE || nkeys > FA_NKEYS || nseg < nkeys || hdr > size)
            why = "its header is damaged";
        else if ((size - hdr) % slot != 0)
            why = "its last record is incomplete";
        for (off = hdr; why == NULL && off + slot <= size; off += slot) {
            if (pread(fd, st, sizeof st, off) != (ssize_t)sizeof st) {
                why = "it cannot be read";
                break;
            }
            len = get32(st + 1);
            if (st[0] > 1 || (st[0] == 1 && (len == 0 || len > maxrl)))
                why = "a record slot is damaged";
            used += st[0];
        }
    }
    close(fd);
    if (why != NULL) {
        snprintf(message, MSGLEN, "NCV0003 %.900s: the file is broken: %s", recovfile, why);
        return 8;
    }
    snprintf(message, MSGLEN, "NCV0001 %.900s: the file is sound, %u records", recovfile, used);
    return 0;
}
