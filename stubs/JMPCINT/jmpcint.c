/*
 * Plain stand-in for the native COBOL runtime that compiled programs start and end through the
 * JMPCINT2/3/4 routines (004 InteropServices/Platform/Subroutines.cs). The real runtime is an
 * outside host that is not shipped; this library only keeps the state of its run unit, so that
 * a start and an end pair up, and answers as that runtime does: 0 when the run unit was started
 * or ended, 1 when there is no run unit to end.
 */
#include <pthread.h>

static pthread_mutex_t run_unit_lock = PTHREAD_MUTEX_INITIALIZER;
static int run_unit_depth;

/* Starts the run unit, or enters it once more when it is running. */
int JMPCINT2(void)
{
	pthread_mutex_lock(&run_unit_lock);
	run_unit_depth++;
	pthread_mutex_unlock(&run_unit_lock);
	return 0;
}

/* Ends what one JMPCINT2 started. */
int JMPCINT3(void)
{
	int rc = 1;

	pthread_mutex_lock(&run_unit_lock);
	if (run_unit_depth > 0) {
		run_unit_depth--;
		rc = 0;
	}
	pthread_mutex_unlock(&run_unit_lock);
	return rc;
}

/* Ends the run unit, however many times it was started. */
int JMPCINT4(void)
{
	int rc = 1;

	pthread_mutex_lock(&run_unit_lock);
	if (run_unit_depth > 0) {
		run_unit_depth = 0;
		rc = 0;
	}
	pthread_mutex_unlock(&run_unit_lock);
	return rc;
}
