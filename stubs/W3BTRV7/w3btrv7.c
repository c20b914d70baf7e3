/*
 * W3BTRV7 - a small working stand-in for the Btrieve engine (w3btrv7.dll, BTRCALL).
 *
 * The Btrieve engine is an outside product that is not shipped with the runtime. This library
 * replaces it for part 007 (JMP5VIOSB, files assigned with ",BTRV"), written for this project
 * from that caller, and does only the operations JMP5VIOSB issues: version, create, open, close,
 * stat, insert, update, delete, the get operations by key (equal, next, previous, greater,
 * greater or equal, less, less or equal, first, last, with and without data), step first and
 * next (physical order) and unlock; the lock biases (+100 ... +400) are accepted and ignored.
 * Built with gcc into libw3btrv7.so, which Mono loads for "w3btrv7.dll" from the application
 * folder.
 *
 * Each Btrieve file is a plain file of its own at the path the caller names: a header with the
 * file specification the file was created with (record length, keys and their segments as
 * CREATE received them), then every record with its number and length. It is read at the first
 * OPEN and written again after every change, so what one run writes the next reads back. Keys
 * are ordered by their segments, as the key flags of the specification say: 0x0010 another
 * segment of the key follows, 0x0001 duplicates allowed (kept in the order they were inserted),
 * 0x0040 descending (JMP5VIOSB sends none; its 0x0100 is the extended type flag, under which a
 * segment's type byte applies). Every type compares as its bytes, unsigned.
 *
 * The position block holds the number of this library's cursor, which keeps the file, the key
 * of the last get and a copy of the current record, so that next and previous go on from it
 * even after that record was deleted.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* operations */
#define B_OPEN          0
#define B_CLOSE         1
#define B_INSERT        2
#define B_UPDATE        3
#define B_DELETE        4
#define B_GET_EQUAL     5
#define B_GET_NEXT      6
#define B_GET_PREVIOUS  7
#define B_GET_GREATER   8
#define B_GET_GTEQ      9
#define B_GET_LESS      10
#define B_GET_LTEQ      11
#define B_GET_FIRST     12
#define B_GET_LAST      13
#define B_CREATE        14
#define B_STAT          15
#define B_STEP_NEXT     24
#define B_VERSION       26
#define B_UNLOCK        27
#define B_STEP_FIRST    33
#define B_GET_KEY       50      /* added to a get operation: position only, no data */

/* status codes */
#define S_OK            0
#define S_BAD_OPERATION 1
#define S_IO_ERROR      2
#define S_NOT_OPEN      3
#define S_KEY_NOT_FOUND 4
#define S_DUPLICATE     5
#define S_BAD_KEY       6
#define S_NO_POSITION   8
#define S_END_OF_FILE   9
#define S_NO_FILE       12
#define S_BUFFER_SHORT  22
#define S_BAD_SPEC      26      /* the specification is not a valid one */
#define S_FILE_IN_USE   85

/* file specification: 16-byte header, then 16 bytes a key segment */
#define SPEC_HEAD       16
#define SPEC_SEGMENT    16
#define KEY_DUPLICATES  0x0001
#define KEY_SEGMENTED   0x0010   /* another segment of the same key follows */
#define KEY_DESCENDING  0x0040
#define MAX_KEYS        128
#define OPEN_EXCLUSIVE  (-4)

static const char magic[8] = "W3BTRV7\n";

struct segment {
	uint16_t position;      /* 1-based */
	uint16_t length;
	uint16_t flags;
};

struct record {
	uint32_t id;            /* insertion order; duplicates keep it */
	uint16_t length;
	unsigned char *data;    /* at least keyend bytes, zero padded */
};

struct bfile {
	char *path;
	unsigned char *spec;
	int speclen;
	int nkeys;
	int first[MAX_KEYS];    /* first segment of each key */
	int count[MAX_KEYS];    /* its number of segments */
	struct segment *segments;
	int keyend;             /* end of the furthest segment */
	struct record *records;
	int nrecords;
	uint32_t nextid;
	int opens;
	int exclusive;
	struct bfile *next;
};

struct cursor {
	struct bfile *file;
	int used;
	int key;                /* key of the last get */
	int positioned;         /* current holds a position */
	int exists;             /* the current record is still in the file */
	struct record current;  /* copy of the current record */
};

static pthread_mutex_t engine = PTHREAD_MUTEX_INITIALIZER;
static struct bfile *files;
static struct cursor *cursors;
static int ncursors;

/* ---- the plain file ---- */

/* Reads the key segments of a specification; 0 when it is not a valid one. */
static int parse_spec(struct bfile *f)
{
	int nsegments = 0;
	int k, s;

	f->nkeys = f->spec[4];
	if (f->nkeys > MAX_KEYS)
		return 0;
	for (k = 0; k < f->nkeys; k++) {
		f->first[k] = nsegments;
		do {
			if (SPEC_HEAD + SPEC_SEGMENT * (nsegments + 1) > f->speclen)
				return 0;
		} while (f->spec[SPEC_HEAD + SPEC_SEGMENT * nsegments++ + 4] & KEY_SEGMENTED);
		f->count[k] = nsegments - f->first[k];
	}
	f->segments = calloc(nsegments + 1, sizeof *f->segments);
	f->keyend = 0;
	for (s = 0; s < nsegments; s++) {
		unsigned char *p = f->spec + SPEC_HEAD + SPEC_SEGMENT * s;

		memcpy(&f->segments[s].position, p, 2);
		memcpy(&f->segments[s].length, p + 2, 2);
		memcpy(&f->segments[s].flags, p + 4, 2);
		if (f->segments[s].position == 0)
			return 0;
		if (f->segments[s].position - 1 + f->segments[s].length > f->keyend)
			f->keyend = f->segments[s].position - 1 + f->segments[s].length;
	}
	return 1;
}

static unsigned char *record_data(struct bfile *f, const unsigned char *data, int length)
{
	unsigned char *copy = calloc(length > f->keyend ? length : f->keyend, 1);

	memcpy(copy, data, length);
	return copy;
}

/* Writes the whole file again, through a temporary file; 0 on success. */
static int save(struct bfile *f)
{
	char *temporary = malloc(strlen(f->path) + 5);
	uint32_t value;
	FILE *out;
	int i, ok;

	sprintf(temporary, "%s.new", f->path);
	out = fopen(temporary, "wb");
	if (out == NULL) {
		free(temporary);
		return -1;
	}
	fwrite(magic, 1, sizeof magic, out);
	value = f->speclen;
	fwrite(&value, 4, 1, out);
	fwrite(f->spec, 1, f->speclen, out);
	fwrite(&f->nextid, 4, 1, out);
	value = f->nrecords;
	fwrite(&value, 4, 1, out);
	for (i = 0; i < f->nrecords; i++) {
		fwrite(&f->records[i].id, 4, 1, out);
		fwrite(&f->records[i].length, 2, 1, out);
		fwrite(f->records[i].data, 1, f->records[i].length, out);
	}
	ok = fclose(out) == 0 && rename(temporary, f->path) == 0;
	free(temporary);
	return ok ? 0 : -1;
}

static void free_file(struct bfile *f)
{
	int i;

	for (i = 0; i < f->nrecords; i++)
		free(f->records[i].data);
	free(f->records);
	free(f->segments);
	free(f->spec);
	free(f->path);
	free(f);
}

/* Reads a file; the status of the failure otherwise. */
static int load(const char *path, struct bfile **loaded)
{
	FILE *in = fopen(path, "rb");
	struct bfile *f;
	char head[sizeof magic];
	uint32_t value, n;
	int i;

	if (in == NULL)
		return S_NO_FILE;
	f = calloc(1, sizeof *f);
	f->path = strdup(path);
	if (fread(head, 1, sizeof head, in) != sizeof head || memcmp(head, magic, sizeof magic) != 0
			|| fread(&value, 4, 1, in) != 1 || value < SPEC_HEAD || value > 65535)
		goto bad;
	f->speclen = value;
	f->spec = malloc(value);
	if (fread(f->spec, 1, value, in) != value || !parse_spec(f)
			|| fread(&f->nextid, 4, 1, in) != 1 || fread(&n, 4, 1, in) != 1)
		goto bad;
	f->records = calloc(n + 1, sizeof *f->records);
	for (i = 0; i < (int)n; i++) {
		struct record *r = &f->records[i];
		unsigned char buffer[65536];

		if (fread(&r->id, 4, 1, in) != 1 || fread(&r->length, 2, 1, in) != 1
				|| fread(buffer, 1, r->length, in) != r->length)
			goto bad;
		r->data = record_data(f, buffer, r->length);
		f->nrecords++;
	}
	fclose(in);
	*loaded = f;
	return S_OK;
bad:
	fclose(in);
	free_file(f);
	return S_IO_ERROR;
}

/* ---- keys ---- */

/* Compares the key in a key buffer (its segments one after another) with a record's. */
static int compare_key(struct bfile *f, int k, const unsigned char *key, const unsigned char *data)
{
	int s, c;

	for (s = f->first[k]; s < f->first[k] + f->count[k]; s++) {
		struct segment *g = &f->segments[s];

		c = memcmp(key, data + g->position - 1, g->length);
		if (c != 0)
			return (g->flags & KEY_DESCENDING) ? -c : c;
		key += g->length;
	}
	return 0;
}

static void make_key(struct bfile *f, int k, const unsigned char *data, unsigned char *key)
{
	int s;

	for (s = f->first[k]; s < f->first[k] + f->count[k]; s++) {
		memcpy(key, data + f->segments[s].position - 1, f->segments[s].length);
		key += f->segments[s].length;
	}
}

/* Order of two records on key k: by the key, then duplicates by insertion. */
static int compare_records(struct bfile *f, int k, const struct record *a, const struct record *b)
{
	unsigned char key[65536];
	int c;

	make_key(f, k, a->data, key);
	c = compare_key(f, k, key, b->data);
	if (c != 0)
		return c;
	return a->id < b->id ? -1 : a->id > b->id;
}

/*
 * The record a get operation finds on key k: relation < 0 the last before the key buffer (or
 * the current record), <= 0 the last not after it, 0 the first equal, >= 0 the first not before,
 * > 0 the first after. With from set, the position is the current record instead of a key.
 */
enum { LESS, LESS_EQUAL, EQUAL, GREATER_EQUAL, GREATER };

static int search(struct bfile *f, int k, int relation, const unsigned char *key, const struct record *from)
{
	int best = -1;
	int i;

	for (i = 0; i < f->nrecords; i++) {
		struct record *r = &f->records[i];
		int c = from != NULL ? compare_records(f, k, r, from) : -compare_key(f, k, key, r->data);
		int wanted;

		switch (relation) {
		case LESS: wanted = c < 0; break;
		case LESS_EQUAL: wanted = c <= 0; break;
		case EQUAL: wanted = c == 0; break;
		case GREATER_EQUAL: wanted = c >= 0; break;
		default: wanted = c > 0; break;
		}
		if (!wanted)
			continue;
		if (best < 0)
			best = i;
		else if (relation <= LESS_EQUAL ? compare_records(f, k, r, &f->records[best]) > 0
				: compare_records(f, k, r, &f->records[best]) < 0)
			best = i;
	}
	return best;
}

/* A record that has the same value as data on a key without duplicates, other than skip. */
static int duplicate(struct bfile *f, const unsigned char *data, int skip)
{
	unsigned char key[65536];
	int k, i;

	for (k = 0; k < f->nkeys; k++) {
		if (f->segments[f->first[k]].flags & KEY_DUPLICATES)
			continue;
		make_key(f, k, data, key);
		for (i = 0; i < f->nrecords; i++)
			if (i != skip && compare_key(f, k, key, f->records[i].data) == 0)
				return 1;
	}
	return 0;
}

/* ---- cursors ---- */

static void set_current(struct cursor *c, const struct record *r)
{
	free(c->current.data);
	c->current = *r;
	c->current.data = record_data(c->file, r->data, r->length);
	c->positioned = 1;
	c->exists = 1;
}

static int current_index(struct cursor *c)
{
	int i;

	if (!c->positioned || !c->exists)
		return -1;
	for (i = 0; i < c->file->nrecords; i++)
		if (c->file->records[i].id == c->current.id)
			return i;
	return -1;
}

static struct cursor *cursor_of(const unsigned char *position)
{
	uint32_t number;

	memcpy(&number, position, 4);
	if (number == 0 || (int)number > ncursors || !cursors[number - 1].used)
		return NULL;
	return &cursors[number - 1];
}

static int open_file(unsigned char *position, const char *path, int mode)
{
	struct bfile *f;
	uint32_t number;
	int i, status;

	for (f = files; f != NULL && strcmp(f->path, path) != 0; f = f->next)
		;
	if (f != NULL && (f->exclusive || mode == OPEN_EXCLUSIVE))
		return S_FILE_IN_USE;
	if (f == NULL) {
		status = load(path, &f);
		if (status != S_OK)
			return status;
		f->next = files;
		files = f;
	}
	f->opens++;
	f->exclusive = mode == OPEN_EXCLUSIVE;
	for (i = 0; i < ncursors && cursors[i].used; i++)
		;
	if (i == ncursors)
		cursors = realloc(cursors, ++ncursors * sizeof *cursors);
	memset(&cursors[i], 0, sizeof cursors[i]);
	cursors[i].used = 1;
	cursors[i].file = f;
	number = i + 1;
	memcpy(position, &number, 4);
	return S_OK;
}

static int close_file(unsigned char *position)
{
	struct cursor *c = cursor_of(position);
	struct bfile **link;

	if (c == NULL)
		return S_NOT_OPEN;
	free(c->current.data);
	c->used = 0;
	memset(position, 0, 4);
	if (--c->file->opens > 0) {
		c->file->exclusive = 0;
		return S_OK;
	}
	for (link = &files; *link != c->file; link = &(*link)->next)
		;
	*link = c->file->next;
	free_file(c->file);
	return S_OK;
}

static int create_file(const unsigned char *spec, int length, const char *path)
{
	struct bfile *f;
	int status;

	for (f = files; f != NULL; f = f->next)
		if (strcmp(f->path, path) == 0)
			return S_FILE_IN_USE;
	if (length < SPEC_HEAD)
		return S_BAD_SPEC;
	f = calloc(1, sizeof *f);
	f->path = strdup(path);
	f->speclen = length;
	f->spec = malloc(length);
	memcpy(f->spec, spec, length);
	memset(f->spec + 6, 0, 4);
	f->nextid = 1;
	status = !parse_spec(f) ? S_BAD_SPEC : save(f) != 0 ? S_IO_ERROR : S_OK;
	free_file(f);
	return status;
}

/*
 * The get operations: find the record, make it current, copy it into the data buffer and its
 * key into the key buffer (as far as that reaches), where the caller takes the key of the
 * record a START found to read it.
 */
static int get(struct cursor *c, int operation, unsigned char *data, int16_t *length,
	unsigned char *key, int keylength, int k)
{
	unsigned char value[65536];
	int s, n = 0;
	struct bfile *f = c->file;
	int with_data = operation < B_GET_KEY;
	int found;

	if (!with_data)
		operation -= B_GET_KEY;
	if (k < 0 || k >= f->nkeys)
		return S_BAD_KEY;
	switch (operation) {
	case B_GET_EQUAL: found = search(f, k, EQUAL, key, NULL); break;
	case B_GET_GREATER: found = search(f, k, GREATER, key, NULL); break;
	case B_GET_GTEQ: found = search(f, k, GREATER_EQUAL, key, NULL); break;
	case B_GET_LESS: found = search(f, k, LESS, key, NULL); break;
	case B_GET_LTEQ: found = search(f, k, LESS_EQUAL, key, NULL); break;
	case B_GET_FIRST:
	case B_GET_LAST: found = -1; break;
	default:
		/* next and previous go on from the current record, on the key of the last get */
		if (!c->positioned)
			return S_NO_POSITION;
		k = c->key;
		found = search(f, k, operation == B_GET_NEXT ? GREATER : LESS, NULL, &c->current);
		break;
	}
	if (operation == B_GET_FIRST || operation == B_GET_LAST) {
		int i;

		for (i = 0; i < f->nrecords; i++)
			if (found < 0 || compare_records(f, k, &f->records[i], &f->records[found])
					* (operation == B_GET_FIRST ? -1 : 1) > 0)
				found = i;
	}
	if (found < 0)
		return operation == B_GET_EQUAL ? S_KEY_NOT_FOUND : S_END_OF_FILE;
	c->key = k;
	set_current(c, &f->records[found]);
	make_key(f, k, f->records[found].data, value);
	for (s = f->first[k]; s < f->first[k] + f->count[k]; s++)
		n += f->segments[s].length;
	memcpy(key, value, n < keylength ? n : keylength);
	if (!with_data)
		return S_OK;
	if (f->records[found].length > *length) {
		memcpy(data, f->records[found].data, *length);
		return S_BUFFER_SHORT;
	}
	memcpy(data, f->records[found].data, f->records[found].length);
	*length = f->records[found].length;
	return S_OK;
}

/* Step first and next: physical order, the order the records were inserted in. */
static int step(struct cursor *c, int operation, unsigned char *data, int16_t *length)
{
	struct bfile *f = c->file;
	int found = -1;
	int i;

	if (operation == B_STEP_NEXT && !c->positioned)
		return S_NO_POSITION;
	for (i = 0; i < f->nrecords; i++)
		if ((operation == B_STEP_FIRST || f->records[i].id > c->current.id)
				&& (found < 0 || f->records[i].id < f->records[found].id))
			found = i;
	if (found < 0)
		return S_END_OF_FILE;
	if (f->records[found].length > *length)
		return S_BUFFER_SHORT;
	set_current(c, &f->records[found]);
	memcpy(data, f->records[found].data, f->records[found].length);
	*length = f->records[found].length;
	return S_OK;
}

static int insert(struct cursor *c, const unsigned char *data, int length, int k)
{
	struct bfile *f = c->file;
	struct record *r;

	if (length <= 0)
		return S_BUFFER_SHORT;
	if (duplicate(f, data, -1))
		return S_DUPLICATE;
	f->records = realloc(f->records, (f->nrecords + 1) * sizeof *f->records);
	r = &f->records[f->nrecords++];
	r->id = f->nextid++;
	r->length = length;
	r->data = record_data(f, data, length);
	if (k >= 0 && k < f->nkeys) {
		c->key = k;
		set_current(c, r);
	}
	return save(f) == 0 ? S_OK : S_IO_ERROR;
}

static int update(struct cursor *c, const unsigned char *data, int length)
{
	struct bfile *f = c->file;
	int i = current_index(c);

	if (i < 0)
		return S_NO_POSITION;
	if (length <= 0)
		return S_BUFFER_SHORT;
	if (duplicate(f, data, i))
		return S_DUPLICATE;
	free(f->records[i].data);
	f->records[i].length = length;
	f->records[i].data = record_data(f, data, length);
	set_current(c, &f->records[i]);
	return save(f) == 0 ? S_OK : S_IO_ERROR;
}

static int delete(struct cursor *c)
{
	struct bfile *f = c->file;
	int i = current_index(c);

	if (i < 0)
		return S_NO_POSITION;
	free(f->records[i].data);
	memmove(&f->records[i], &f->records[i + 1], (f->nrecords - i - 1) * sizeof *f->records);
	f->nrecords--;
	c->exists = 0;
	return save(f) == 0 ? S_OK : S_IO_ERROR;
}

/* Stat: the file specification with its number of records. */
static int stat_file(struct cursor *c, unsigned char *data, int16_t *length, unsigned char *key, int keylength)
{
	uint32_t n = c->file->nrecords;

	if (c->file->speclen > *length)
		return S_BUFFER_SHORT;
	memcpy(data, c->file->spec, c->file->speclen);
	memcpy(data + 6, &n, 4);
	*length = c->file->speclen;
	if (keylength > 0)
		key[0] = 0;
	return S_OK;
}

int16_t BTRCALL(uint16_t operation, unsigned char *position, unsigned char *data, int16_t *length,
	unsigned char *key, uint8_t keylength, int8_t keynumber)
{
	int base = operation % 100;     /* without the lock bias */
	struct cursor *c;
	char path[256];
	int status;

	pthread_mutex_lock(&engine);
	if (base == B_OPEN || base == B_CREATE) {
		memcpy(path, key, 255);
		path[255] = 0;
	}
	switch (base) {
	case B_VERSION:
		if (*length >= 5) {
			memcpy(data, "\7\0\0\0N", 5);
			*length = 5;
		}
		status = S_OK;
		break;
	case B_OPEN:
		status = open_file(position, path, keynumber);
		break;
	case B_CREATE:
		status = create_file(data, *length, path);
		break;
	default:
		c = cursor_of(position);
		if (c == NULL) {
			status = S_NOT_OPEN;
			break;
		}
		switch (base) {
		case B_CLOSE: status = close_file(position); break;
		case B_INSERT: status = insert(c, data, *length, keynumber); break;
		case B_UPDATE: status = update(c, data, *length); break;
		case B_DELETE: status = delete(c); break;
		case B_STAT: status = stat_file(c, data, length, key, keylength); break;
		case B_STEP_FIRST:
		case B_STEP_NEXT: status = step(c, base, data, length); break;
		case B_UNLOCK: status = S_OK; break;
		default:
			if ((base >= B_GET_EQUAL && base <= B_GET_LAST)
					|| (base >= B_GET_KEY + B_GET_EQUAL && base <= B_GET_KEY + B_GET_LAST))
				status = get(c, base, data, length, key, keylength, keynumber);
			else
				status = S_BAD_OPERATION;
			break;
		}
		break;
	}
	pthread_mutex_unlock(&engine);
	return (int16_t)status;
}
