/*
 * F5FHFRM - record file manager.
 *
 * A replacement for the product's native record file manager (F5FHFRM.dll), written for this
 * project from its callers: part 009 NativeFrame declares the exports, part 017 MiddleFrame the
 * message constants, and the default driver JMP5VIOSCOB builds the requests. Built with gcc into
 * libF5FHFRM.so, which Mono loads for "F5FHFRM.dll" from the application folder.
 *
 * This header holds the declarations shared by the source files:
 *   message.c     sessions, the request/response message format, the process mutex
 *   filemanager.c FileManager: request decoding, OPEN/CLOSE/UNLOCK, shared files, locks
 *   sequential.c  record sequential (fixed and variable) and line sequential files
 *   keyed.c       relative and indexed files
 *   cobfa.c       the COBOL file access functions (cobfa.h), a client of FileManager
 */
#ifndef F5FHFRM_H
#define F5FHFRM_H

#include <stdint.h>
#include <sys/types.h>
#include <pthread.h>

/* message types */
#define FMMT_REQ_MSG                1
#define FMMT_RESP_MSG               2
/* message header: type byte, 0x84 and the body length in four big-endian bytes */
#define MSG_HDR                     6

/* parameter types (MiddleFrame.FM_*) */
#define FM_REQ_FUNC_CODE            0
#define FM_ERROR_RESP_CODE          1
#define FM_INFO_RESP_CODE           2
#define FM_ORGANIZATION             3
#define FM_FILE_HANDLE              5
#define FM_USER_FILE_NAME           6
#define FM_MIN_REC_LENGTH           9
#define FM_MAX_REC_LENGTH           10
#define FM_REC_DELIMITER            16
#define FM_POSITION                 17
#define FM_KEY_DESCRIPTION          18
#define FM_OPEN_FLAGS               22
#define FM_POSITION_FLAGS           24
#define FM_READ_FLAGS               25
#define FM_ADV_FLAGS                27
#define FM_REC_LENGTH               30
#define FM_REC_NUMBER               31
#define FM_KEY_VALUE                32
#define NUMBER_OF_FM_PARAMETER_TYPES 54

/* function codes */
#define FM_OPEN                     1
#define FM_CLOSE                    3
#define FM_DELETE_RANDOM            5
#define FM_DELETE_LAST              6
#define FM_POS_RANDOM               7
#define FM_READ_RANDOM              9
#define FM_READ_NEXT                10
#define FM_REWRITE_RANDOM           11
#define FM_REWRITE_LAST             12
#define FM_UNLOCK                   13
#define FM_WRITE_RANDOM             14
#define FM_WRITE_NEXT               15
#define FM_READ_PREVIOUS            18

/* organisations */
#define FMFO_SEQUENTIAL             0x02
#define FMFO_RELATIVE               0x04
#define FMFO_INDEXED                0x06

/* record delimiters */
#define FMRD_LINE_SEQUENTIAL        1

/* key description flags */
#define FMKEYF_DUPLICATES_ALLOWED   0x10
#define FMKEYF_NOT_LAST_SEGMENT     0x20

/* open flags */
#define FMOF_WRITE_EXTEND           0x00000020
#define FMOF_LOCK_FILE              0x00000080
#define FMOF_FILE_MUST_EXIST        0x00000100
#define FMOF_DELETE_OPERATIONS_ALLOWED  0x00000400
#define FMOF_READ_OPERATIONS_ALLOWED    0x00000800
#define FMOF_REWRITE_OPERATIONS_ALLOWED 0x00001000
#define FMOF_WRITE_OPERATIONS_ALLOWED   0x00002000
#define FMOF_SEQUENTIAL_ACCESS      0x00004000
#define FMOF_ACCESS_MASK            0x0000c000
#define FMOF_FORCE_FILE_TO_BE_EMPTY 0x00010000
#define FMOF_VARIABLE_LENGTH_RECORDS 0x00400000

/* position flags */
#define FMPF_EQ_LAST_DUPLICATE      0x04
#define FMPF_FIRST                  0x00
#define FMPF_GREATER                0x10
#define FMPF_EQUAL                  0x20
#define FMPF_GREATER_EQUAL          0x30
#define FMPF_LESS                   0x40
#define FMPF_LESS_EQUAL             0x60
#define FMPF_CONDITION_MASK         0x70

/* read flags */
#define FMRF_LOCK_PERMANENT              0x08
#define FMRF_RECORD_SHOULD_NOT_BE_LOCKED 0x80

/* advancing flags; the line count travels in bits 8-23 of the same value */
#define FMAF_PAGE_SLEW              4
#define FMAF_SLEW_AFTER_PRINT       128

#define MAX_PATH_NAME_LENGTH        1024

/* response codes, as the record classes read them (RPLX.VCF*, the open errors of the classes) */
#define VCFEOD      32513   /* at end */
#define VCFDUPKY    32514   /* duplicate key; as info: the next record has the same key */
#define VCFKYSEQ    32515   /* key sequence error; at open: organisation does not match */
#define VCFNOREC    32516   /* record not found; at open: file not found (as info: file created) */
#define VCFCHGKY    32519   /* primary key changed on rewrite */
#define VCFINVRL    32520   /* invalid record length */
#define VCFRECMD    32521   /* record mode (fixed/variable) does not match */
#define VCFNOTUNQ   32528   /* file allows duplicate primary keys, program does not */
#define VCFNPOST    32529   /* no current position; at open: key position does not match */
#define VCFKEYLEN   32530   /* at open: key length does not match */
#define VCFKEYSEG   32531   /* at open: key segments or count do not match */
#define VCFRLOCK    32532   /* record locked by another file connector */
#define VCFUNSUP    32533   /* function not supported */
#define VCFFLLOK    32537   /* file locked by another file connector */
#define VCFTRUNC    32550   /* info: record longer than the area, truncated */
#define VCFCHGRL    32766   /* rewrite changed the record length */
#define VCFNOSPC    32518   /* no space */

#define MAXKEY      120
#define MAXSEG      32

/* the internal functions are not exported */
#pragma GCC visibility push(hidden)

/* message building and scanning (message.c) */
typedef struct msgbuild { uint8_t* buf; uint32_t cap, pos; } msgbuild;
typedef struct msgscan { const uint8_t* start; const uint8_t* end; } msgscan;
void mb_init(msgbuild* b, uint8_t* buf, uint32_t cap, int type);
int mb_add(msgbuild* b, int type, const void* val, uint32_t len);
int mb_num(msgbuild* b, int type, uint32_t value);
int ms_init(msgscan* s, const uint8_t* buf, int type, uint32_t len);
int ms_find(const msgscan* s, int type, const uint8_t** val, uint32_t* len);
uint64_t ms_value(const uint8_t* val, uint32_t len);
uint32_t fm_poolsize(uint32_t session);

/* one decoded request */
typedef struct fmreq {
    uint32_t func, handle, org, minrl, maxrl, delim, oflags, keyref, posflags;
    uint32_t rdflags, advflags, reclen, recnum, bufcap;
    int has_keyref, has_adv, has_reclen, has_recnum, has_bufcap;
    char name[MAX_PATH_NAME_LENGTH + 1];
    const uint8_t* keydesc; uint32_t keydesclen;
    const uint8_t* keyval; uint32_t keylen; int has_key;
} fmreq;

/* the response to it */
typedef struct fmresp {
    int err, info;
    uint32_t handle, reclen, recnum, maxrl, minrl, oflags;
    int has_handle, has_reclen, has_recnum, has_attr;
} fmresp;

/* files */
typedef struct keyseg { uint32_t off, len; } keyseg;
typedef struct keydef { int nseg, dup; uint32_t len; keyseg seg[MAXSEG]; } keydef;
typedef struct ientry { uint8_t* key; uint32_t slot, seq; } ientry;
typedef struct kindex { ientry* e; uint32_t n, cap; } kindex;
typedef struct rlock { struct rlock* next; uint32_t owner, rec; int perm; } rlock;

/* one file open in the process, shared by every handle opened on it */
typedef struct shfile {
    struct shfile* next;
    dev_t dev; ino_t ino;
    int fd, rw, refs;
    uint32_t excl;              /* handle holding the file exclusively, 0 if none */
    uint32_t org;
    /* relative and indexed: attributes from the header */
    uint32_t maxrl, minrl; int varlen;
    uint32_t hdr, slot, nslots; /* header size, slot size, number of slots */
    uint32_t seq;               /* indexed: next write sequence number */
    uint8_t* used; uint32_t usedcap;
    int nkeys; keydef key[MAXKEY]; kindex idx[MAXKEY];
    rlock* locks;
    uint32_t gen;               /* relative and indexed: the header's update count last seen */
} shfile;

/* position modes of a handle */
#define PM_NONE     0   /* undefined */
#define PM_BOF      1   /* before the first record */
#define PM_AT       2   /* at the record last read: the next read moves on */
#define PM_PENDING  3   /* at the record found by START: the next read returns it */
#define PM_EOF      4   /* past the end */

typedef struct fhandle {
    struct fhandle* next;
    uint32_t id, sess, oflags;
    shfile* f;
    uint32_t maxrl, minrl; int varlen, linesq;
    /* sequential files */
    off_t pos, lastpos; uint32_t lastlen; int haslast, unterminated, pendff;
    uint8_t* rbuf; uint32_t rcap, rlen, roff;
    /* relative and indexed files */
    uint32_t cur;               /* record number or slot of the current record, 0 if none */
    int pmode, kref;            /* position mode (PM_*), indexed: its key of reference */
    uint32_t pslot;             /* relative: record number of the position */
    uint8_t* pkey; uint32_t pseq; /* indexed: key value and sequence number of the position */
    uint32_t wnext;             /* relative: next record number of a sequential write */
    uint8_t* wkey; int haswkey; /* indexed: key of the last sequential write */
} fhandle;

/* Advisory locks of the open file description (F_OFD_SETLK), taken by every run on the data
 * file far past its end: byte LK_BASE for one request on a relative or indexed file, byte
 * LK_BASE + n for the lock of record n. */
#define LK_BASE                     ((off_t)1 << 62)

/* filemanager.c */
int fm_bytelock(int fd, off_t at, short type, int wait);
int lk_check(shfile* f, uint32_t rec, uint32_t me);
int lk_take(shfile* f, uint32_t rec, uint32_t me, int perm);
void lk_release(shfile* f, uint32_t me, int all);
int fm_rdlock(fhandle* h, uint32_t rec, uint32_t flags);

/* sequential.c */
ssize_t rdfull(int fd, void* buf, size_t n, off_t off);
int wrfull(int fd, const void* buf, size_t n, off_t off);
uint8_t* fixedrec(const fmreq* rq, const uint8_t* rec, uint32_t maxrl);
int sq_read(fhandle* h, const fmreq* rq, fmresp* rs, uint8_t* rec);
int sq_write(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec);
int sq_rewrite(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec);
int sq_close(fhandle* h);

/* keyed.c */
void put32le(uint8_t* p, uint32_t v);
uint32_t get32le(const uint8_t* p);
int kd_parse(const uint8_t* d, uint32_t len, keydef* k, int* nk);
void kx(const keydef* k, const uint8_t* rec, uint32_t reclen, uint8_t* out);
int kf_open(shfile* f, const fmreq* rq, int fresh);
void kf_free(shfile* f);
int kf_sync(shfile* f, int wr);
void kf_done(shfile* f, int changed);
void kf_reset(fhandle* h);
int kf_read(fhandle* h, const fmreq* rq, fmresp* rs, uint8_t* rec);
int kf_write(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec);
int kf_rewrite(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec);
int kf_delete(fhandle* h, const fmreq* rq, fmresp* rs, const uint8_t* rec);
int kf_start(fhandle* h, const fmreq* rq, fmresp* rs);

#pragma GCC visibility pop

#endif
