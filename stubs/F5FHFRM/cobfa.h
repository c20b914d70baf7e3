/*
 * F5FHFRM - COBOL file access (cobfa): the values, structures and entries of cobfa.c.
 *
 * Written for this project from part 014 (cobfa.cs, CobolFileAccessRoutines.cs), whose values
 * these are. cobfa.c implements the entries; the file utility (stubs/F5FHFUTC) reads and writes
 * record files through them.
 */
#ifndef COBFA_H
#define COBFA_H

#include <stdint.h>

/* open flags (cobfa.cs) */
#define FA_INPUT        1
#define FA_OUTPUT       2
#define FA_INOUT        3
#define FA_EXTEND       4
#define FA_MODEMASK     7
#define FA_RELFILE      0x20
#define FA_SEQFILE      0x30
#define FA_LSEQFILE     0x40
#define FA_IDXFILE      0x50
#define FA_ORGMASK      0x70
#define FA_DYNACC       0x100
#define FA_RNDACC       0x200
#define FA_SEQACC       0x300
#define FA_ACCMASK      0x300
#define FA_AUTOLOCK     0x1000
#define FA_MANULOCK     0x2000
#define FA_EXCLLOCK     0x3000
#define FA_LOCKMASK     0x3000
#define FA_FIXLEN       0x10000
#define FA_VARLEN       0x20000
#define FA_OPTIONAL     0x200000
/* read flags */
#define FA_LOCK         0x100
#define FA_NOLOCK       0x200
#define FA_NEXT         1
#define FA_PREV         2
#define FA_FIRST        3
#define FA_EQUAL        5
#define FA_GREAT        6
#define FA_GTEQ         7
#define FA_LESS         8
#define FA_LTEQ         9
#define FA_CODEMASK     15
#define FA_NODUPS       1
#define FA_DUPS         2
/* limits */
#define FA_NRECSIZE     32760
#define FA_NKEYS        126
#define FA_NPARTS       254
/* errors */
#define FA_ENOERR       0
#define FA_ENOSPC       28
#define FA_EDUPL        100
#define FA_ENOTOPEN     101
#define FA_EBADARG      102
#define FA_EBADKEY      103
#define FA_ETOOMANY     104
#define FA_EBADFILE     105
#define FA_ELOCKED      107
#define FA_EENDFILE     110
#define FA_ENOREC       111
#define FA_ENOCURR      112
#define FA_EFLOCKED     113
#define FA_EFNAME       114
#define FA_EBADMEM      116
#define FA_EKEYSEQ      117
#define FA_EBADACC      118
#define FA_EBADFLAG     120
#define FA_EBADLENG     121
#define FA_EOTHER       999

typedef struct fa_keypart { int16_t kp_start, kp_leng; int32_t kp_flags; } fa_keypart;
typedef struct fa_keydesc { int32_t k_flags, k_nparts; fa_keypart k_part[FA_NPARTS]; } fa_keydesc;
typedef struct fa_keylist { int32_t kl_nkeys; fa_keydesc* kl_key_ptr[FA_NKEYS]; } fa_keylist;
typedef struct fa_dictinfo { int32_t di_nkeys, di_recsize, di_idxsize, di_flags; } fa_dictinfo;

int cobfa_open(const char* fname, int openflg, const fa_keylist* keylist, int reclen);
int cobfa_close(int fd);
int cobfa_closeall(void);
int cobfa_rdnext(int fd, int readflgs, uint8_t* recarea);
int cobfa_rdkey(int fd, int readflg, uint8_t* recarea, const fa_keydesc* keydesc, int keynum);
int cobfa_rdrec(int fd, int readflgs, uint8_t* recarea, uint32_t recnum);
int cobfa_stkey(int fd, int stflgs, const uint8_t* recarea, const fa_keydesc* keydesc, int keynum, int keyleng);
int cobfa_strec(int fd, int stflgs, uint32_t recnum);
int cobfa_wrnext(int fd, const uint8_t* recarea, int reclen);
int cobfa_wrkey(int fd, const uint8_t* recarea, int reclen);
int cobfa_wrrec(int fd, const uint8_t* recarea, int reclen, uint32_t recnum);
int cobfa_rewcurr(int fd, const uint8_t* recarea, int reclen);
int cobfa_rewkey(int fd, const uint8_t* recarea, int reclen);
int cobfa_rewrec(int fd, const uint8_t* recarea, int reclen, uint32_t recnum);
int cobfa_delcurr(int fd);
int cobfa_delkey(int fd, const uint8_t* recarea);
int cobfa_delrec(int fd, uint32_t recnum);
int cobfa_release(int fd);
int cobfa_indexinfo(int fd, void* buffer, int funccode);
int cobfa_errno(void);
int cobfa_stat(void);
int cobfa_stat1(void);
int cobfa_stat2(void);
int cobfa_statx(int statno);
int cobfa_reclen(void);
uint32_t cobfa_recnum(void);
int LOCK_cobfa(const uint32_t* timeout, uint32_t* errcode);
int UNLOCK_cobfa(uint32_t* errcode);

#endif
