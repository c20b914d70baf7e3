using System;
using System.Collections.Generic;
using Pelvitia.COBOL.Runtime.OmeLib;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Subroutines;


namespace Pelvitia.COBOL.Runtime.Subroutines
{
    /// <summary>
    /// The driver half of the language-environment services: heap storage, country and language
    /// settings, Lilian date and time conversions and the enclave queries. The runtime creates
    /// one instance per PCB (LE_HEAP_RCB.AsmLoad) and calls it through IComCompatibleLEDriver.
    /// Every member writes a 12-byte feedback code into zaFC and returns 0 when that code is
    /// CEE000, else -1.
    /// </summary>
    sealed partial class CompatibleLE
    {
        /// <summary>
        /// The first Lilian day, 15 October 1582, is day 1; day 0 is the day before it.
        /// </summary>
        private const int LILIAN_MAX = 3074324;            // 31 December 9999
        private const double LILIAN_SECOND_MIN = 86400.0;   // 15 October 1582 00:00:00
        private const double LILIAN_SECOND_MAX = 265621679999.999; // 31 December 9999 23:59:59.999

        /// <summary>
        /// CEERAN0 generator: seed = seed * 950706376 mod (2**31 - 1).
        /// </summary>
        private const long RANDOM_MODULUS = 2147483647;
        private const long RANDOM_MULTIPLIER = 950706376;

        // Constructor
        public CompatibleLE()
        {
            // Heap 0 is the default user heap and always exists; created heaps get 1, 2, ...
            heaps = new Dictionary<int, List<uint>>();
            heaps.Add(0, new List<uint>());
            next_heap_id = 1;
            country = _DATE_VALUES.COUNTRIES[0];
            language = _DATE_VALUES.LANGUAGES[0];
            user_fields = new int[2];
        }

        /// <summary>
        /// The RCB of the calling thread's run unit: the driver is shared by every thread.
        /// </summary>
        public RCB RCB
        {
            get
            {
                return Management.JMP1GRCB(1);
            }
        }

        private readonly Dictionary<int, List<uint>> heaps;
        private int next_heap_id;
        private _COUNTRY country;
        private string language;
        private readonly int[] user_fields;

        #region heap storage
        /****************************************************************************/
        /*  NAME          CEECRHP                                                   */
        /*  FUNCTION      create a heap and return its identifier                    */
        /*                The heap grows as storage is taken from it, so the initial  */
        /*                size, the increment and the options are accepted as given.  */
        /****************************************************************************/
        public int CEECRHP(COBOLData zaHeap_id, COBOLData zaInitial_size, COBOLData zaIncrement, COBOLData zaOptions, COBOLData zaFC)
        {
            try
            {
                int heap_id;
                lock (heaps)
                {
                    heap_id = next_heap_id++;
                    heaps.Add(heap_id, new List<uint>());
                }
                LE_COMMON.Int32toCbl(heap_id, ref zaHeap_id);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEGTST                                                   */
        /*  FUNCTION      get storage of zaSize bytes from a heap; the POINTER gets    */
        /*                the runtime's handle, as MemoryAllocator.Alloc writes it     */
        /****************************************************************************/
        public int CEEGTST(COBOLData zaHeap_id, COBOLData zaSize, COBOLData zaAddress, COBOLData zaFC)
        {
            try
            {
                int heap_id = LE_COMMON.CblToInt32(zaHeap_id);
                int size = LE_COMMON.CblToInt32(zaSize);
                lock (heaps)
                {
                    if (!heaps.TryGetValue(heap_id, out List<uint> heap))
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0P3);
                    }
                    if (size <= 0)
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0P8);
                    }
                    if (Subroutine.MemoryAllocator.Alloc(zaAddress, size) != 0)
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0PD);
                    }
                    heap.Add(getPointer(zaAddress));
                }
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEFRST                                                   */
        /*  FUNCTION      free storage taken with CEEGTST or CEECZST                  */
        /****************************************************************************/
        public int CEEFRST(COBOLData zaAddress, COBOLData zaFC)
        {
            try
            {
                uint handle = getPointer(zaAddress);
                lock (heaps)
                {
                    List<uint> heap = findHeap(handle);
                    if (heap == null)
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0PA);
                    }
                    heap.Remove(handle);
                    hPointerManager.DeleteCOBOLBytes(handle);
                }
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEECZST                                                   */
        /*  FUNCTION      change the size of storage: new storage of zaNew_size bytes  */
        /*                in the same heap gets the old contents, as far as they fit,  */
        /*                and the old storage is freed                                 */
        /****************************************************************************/
        public int CEECZST(COBOLData zaAddress, COBOLData zaNew_size, COBOLData zaFC)
        {
            try
            {
                uint handle = getPointer(zaAddress);
                int size = LE_COMMON.CblToInt32(zaNew_size);
                lock (heaps)
                {
                    List<uint> heap = findHeap(handle);
                    if (heap == null)
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0PA);
                    }
                    if (size <= 0)
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0P8);
                    }
                    if (Subroutine.MemoryAllocator.Alloc(zaAddress, size) != 0)
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0PD);
                    }
                    uint new_handle = getPointer(zaAddress);
                    COBOLData old_area = hPointerManager.hPointerToCOBOLData(handle);
                    COBOLData new_area = hPointerManager.hPointerToCOBOLData(new_handle);
                    Buffer.BlockCopy(old_area.Block, old_area.Offset, new_area.Block, new_area.Offset, Math.Min(old_area.Length, new_area.Length));
                    heap.Remove(handle);
                    hPointerManager.DeleteCOBOLBytes(handle);
                    heap.Add(new_handle);
                }
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEDSHP                                                   */
        /*  FUNCTION      discard a created heap and all storage taken from it; the    */
        /*                default heap 0 cannot be discarded                           */
        /****************************************************************************/
        public int CEEDSHP(COBOLData zaHeap_id, COBOLData zaFC)
        {
            try
            {
                int heap_id = LE_COMMON.CblToInt32(zaHeap_id);
                lock (heaps)
                {
                    if (heap_id == 0 || !heaps.TryGetValue(heap_id, out List<uint> heap))
                    {
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE0P3);
                    }
                    foreach (uint handle in heap)
                    {
                        hPointerManager.DeleteCOBOLBytes(handle);
                    }
                    heaps.Remove(heap_id);
                }
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        private List<uint> findHeap(uint handle)
        {
            foreach (List<uint> heap in heaps.Values)
            {
                if (heap.Contains(handle))
                {
                    return heap;
                }
            }
            return null;
        }

        // The handle is kept little-endian in the 4-byte POINTER, as MemoryAllocator.Alloc writes it.
        private static uint getPointer(COBOLData zaAddress)
        {
            return zaAddress.Block[zaAddress.Offset]
                + ((uint)zaAddress.Block[zaAddress.Offset + 1] << 8)
                + ((uint)zaAddress.Block[zaAddress.Offset + 2] << 16)
                + ((uint)zaAddress.Block[zaAddress.Offset + 3] << 24);
        }
        #endregion

        #region country and language
        /****************************************************************************/
        /*  NAME          CEE3CTY                                                   */
        /*  FUNCTION      1: query the current country code into zaCountry           */
        /*                2: set the current country code from zaCountry             */
        /*                An unknown country leaves the current one unchanged.       */
        /****************************************************************************/
        public int CEE3CTY(COBOLData zaFunction, COBOLData zaCountry, COBOLData zaFC)
        {
            try
            {
                switch (LE_COMMON.CblToInt32(zaFunction))
                {
                    case 1:
                        strToCbl(country.code, zaCountry);
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
                    case 2:
                        _COUNTRY found = findCountry(cblToStr(zaCountry));
                        if (found == null)
                        {
                            return setFC(ref zaFC, FEEDBACK_VALUES.CEE3BQ);
                        }
                        country = found;
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
                    default:
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE3BR);
                }
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEE3LNG                                                   */
        /*  FUNCTION      1: query the current national language into zaLanguage     */
        /*                2: set it from zaLanguage                                  */
        /****************************************************************************/
        public int CEE3LNG(COBOLData zaFunction, COBOLData zaLanguage, COBOLData zaFC)
        {
            try
            {
                switch (LE_COMMON.CblToInt32(zaFunction))
                {
                    case 1:
                        strToCbl(language, zaLanguage);
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
                    case 2:
                        string value = cblToStr(zaLanguage).ToUpperInvariant();
                        if (Array.IndexOf(_DATE_VALUES.LANGUAGES, value) < 0)
                        {
                            return setFC(ref zaFC, FEEDBACK_VALUES.CEE3BS);
                        }
                        language = value;
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
                    default:
                        return setFC(ref zaFC, FEEDBACK_VALUES.CEE3BR);
                }
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        public int CEE3MCS(COBOLData zaCountry, COBOLData zaCurrency, COBOLData zaFC)
        {
            return countryValue(zaCountry, zaCurrency, zaFC, c => c.currency);
        }

        public int CEE3MDS(COBOLData zaCountry, COBOLData zaDecimal, COBOLData zaFC)
        {
            return countryValue(zaCountry, zaDecimal, zaFC, c => c.decimal_separator);
        }

        public int CEE3MTS(COBOLData zaCountry, COBOLData zaThousand, COBOLData zaFC)
        {
            return countryValue(zaCountry, zaThousand, zaFC, c => c.thousands_separator);
        }

        public int CEEFMDA(COBOLData zaCountry, COBOLData zaDate_str, COBOLData zaFC)
        {
            return countryValue(zaCountry, zaDate_str, zaFC, c => c.date_picture);
        }

        public int CEEFMDT(COBOLData zaCountry, COBOLData zaDatetime_str, COBOLData zaFC)
        {
            return countryValue(zaCountry, zaDatetime_str, zaFC, c => c.date_picture + " " + c.time_picture);
        }

        public int CEEFMTM(COBOLData zaCountry, COBOLData zaTime_str, COBOLData zaFC)
        {
            return countryValue(zaCountry, zaTime_str, zaFC, c => c.time_picture);
        }

        /****************************************************************************/
        /*  NAME          countryValue                                               */
        /*  FUNCTION      write one setting of the country named in zaCountry, or of   */
        /*                the current country when zaCountry is blank. An unknown      */
        /*                country gets the current country's setting and CEE3BQ.       */
        /****************************************************************************/
        private int countryValue(COBOLData zaCountry, COBOLData zaOutput, COBOLData zaFC, Func<_COUNTRY, string> value)
        {
            try
            {
                string code = cblToStr(zaCountry);
                _COUNTRY found = code.Length == 0 ? country : findCountry(code);
                strToCbl(value(found ?? country), zaOutput);
                return setFC(ref zaFC, found == null ? FEEDBACK_VALUES.CEE3BQ : FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        private static _COUNTRY findCountry(string code)
        {
            foreach (_COUNTRY c in _DATE_VALUES.COUNTRIES)
            {
                if (string.Equals(c.code, code, StringComparison.OrdinalIgnoreCase))
                {
                    return c;
                }
            }
            return null;
        }
        #endregion

        #region date and time
        /****************************************************************************/
        /*  NAME          CEEDAYS                                                   */
        /*  FUNCTION      convert a date string to its Lilian day number              */
        /*  INPUT         zaChar_date, zaPic_string : VSTRING                         */
        /*  OUTPUT        zaInteger_date : PIC S9(9) BINARY, 0 on error               */
        /****************************************************************************/
        public int CEEDAYS(COBOLData zaChar_date, COBOLData zaPic_string, COBOLData zaInteger_date, COBOLData zaFC)
        {
            return dateToDays(zaChar_date, zaPic_string, zaInteger_date, zaFC, 0);
        }

        /****************************************************************************/
        /*  NAME          CEECBLDY                                                  */
        /*  FUNCTION      as CEEDAYS, but the day number counts from 31 December 1600, */
        /*                as the COBOL integer date does (1 January 1601 is day 1)     */
        /****************************************************************************/
        public int CEECBLDY(COBOLData zaChar_date, COBOLData zaPic_string, COBOLData zaInteger_date, COBOLData zaFC)
        {
            return dateToDays(zaChar_date, zaPic_string, zaInteger_date, zaFC, DateTimeCommon.getDayNum(_DATE_VALUES.LILIAN_BASE, _DATE_VALUES.COBOL_BASE));
        }

        private int dateToDays(COBOLData zaChar_date, COBOLData zaPic_string, COBOLData zaInteger_date, COBOLData zaFC, int base_days)
        {
            try
            {
                LE_COMMON.Int32toCbl(0, ref zaInteger_date);
                _TIME date = new _TIME();
                if (DateTimeCommon.setTimeFromStr(zaChar_date, getPicture(zaPic_string, country.date_picture), ref date, ref zaFC) != 0)
                {
                    return -1;
                }
                int days = DateTimeCommon.getLilian(date) - base_days;
                if (days < 1)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EH);
                }
                LE_COMMON.Int32toCbl(days, ref zaInteger_date);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEDATE                                                   */
        /*  FUNCTION      format a Lilian day number with a picture string into the    */
        /*                80-character zaOutput_char_date                              */
        /****************************************************************************/
        public int CEEDATE(COBOLData zaDaynum_ptr, COBOLData zaPic_string, COBOLData zaOutput_char_date, COBOLData zaFC)
        {
            try
            {
                strToCbl("", zaOutput_char_date);
                int lilian = LE_COMMON.CblToInt32(zaDaynum_ptr);
                if (lilian < 1 || lilian > LILIAN_MAX)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EG);
                }
                return formatTime(DateTimeCommon.getTimeFromLilian(lilian), getPicture(zaPic_string, country.date_picture), zaOutput_char_date, ref zaFC, true);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEDATM                                                   */
        /*  FUNCTION      format Lilian seconds with a picture string into the         */
        /*                80-character zaOutput_timestamp                              */
        /****************************************************************************/
        public int CEEDATM(ref double zaSecondnum_ptr, COBOLData zaPic_string, COBOLData zaOutput_timestamp, COBOLData zaFC)
        {
            try
            {
                strToCbl("", zaOutput_timestamp);
                if (zaSecondnum_ptr < LILIAN_SECOND_MIN || zaSecondnum_ptr > LILIAN_SECOND_MAX)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2E9);
                }
                return formatTime(DateTimeCommon.getTimeFromSeconds(zaSecondnum_ptr), getPicture(zaPic_string, country.date_picture + " " + country.time_picture), zaOutput_timestamp, ref zaFC, false);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEESECS                                                   */
        /*  FUNCTION      convert a timestamp string to Lilian seconds                */
        /****************************************************************************/
        public int CEESECS(COBOLData zaTimestamp, COBOLData zaPic_string, ref double zaSeconds, COBOLData zaFC)
        {
            try
            {
                zaSeconds = 0;
                _TIME time = new _TIME();
                if (DateTimeCommon.setTimeFromStr(zaTimestamp, getPicture(zaPic_string, country.date_picture + " " + country.time_picture), ref time, ref zaFC) != 0)
                {
                    return -1;
                }
                int lilian = DateTimeCommon.getLilian(time);
                if (lilian < 1)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EH);
                }
                zaSeconds = DateTimeCommon.getSeconds(lilian, time);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEDYWK                                                   */
        /*  FUNCTION      day of the week of a Lilian day: 1 Sunday ... 7 Saturday     */
        /****************************************************************************/
        public int CEEDYWK(COBOLData zaLil_date, COBOLData zaDay_no, COBOLData zaFC)
        {
            try
            {
                LE_COMMON.Int32toCbl(0, ref zaDay_no);
                int lilian = LE_COMMON.CblToInt32(zaLil_date);
                if (lilian < 1 || lilian > LILIAN_MAX)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EG);
                }
                _TIME date = DateTimeCommon.getTimeFromLilian(lilian);
                // getWeekNo counts from Monday (1) to Sunday (7); CEEDYWK counts from Sunday.
                LE_COMMON.Int32toCbl(DateTimeCommon.getWeekNo(ref date) % 7 + 1, ref zaDay_no);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEGMT / CEEUTC                                           */
        /*  FUNCTION      current Greenwich Mean Time as Lilian day and seconds        */
        /****************************************************************************/
        public int CEEGMT(COBOLData zaLil_date, ref double zaLil_second, COBOLData zaFC)
        {
            return currentTime(DateTime.UtcNow, zaLil_date, ref zaLil_second, zaFC);
        }

        public int CEEUTC(COBOLData zaLilUTC_date, ref double zaLilUTC_second, COBOLData zaFC)
        {
            return currentTime(DateTime.UtcNow, zaLilUTC_date, ref zaLilUTC_second, zaFC);
        }

        /****************************************************************************/
        /*  NAME          CEELOCT                                                   */
        /*  FUNCTION      current local time as Lilian day, Lilian seconds and the     */
        /*                17-character Gregorian form YYYYMMDDHHMISS999               */
        /****************************************************************************/
        public int CEELOCT(COBOLData zaLil_date, ref double zaLil_second, COBOLData zaGregorian_date, COBOLData zaFC)
        {
            try
            {
                DateTime now = DateTime.Now;
                strToCbl(now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture), zaGregorian_date);
                return currentTime(now, zaLil_date, ref zaLil_second, zaFC);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        private static int currentTime(DateTime now, COBOLData zaLil_date, ref double zaLil_second, COBOLData zaFC)
        {
            try
            {
                _TIME time = new _TIME(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
                int lilian = DateTimeCommon.getLilian(time);
                LE_COMMON.Int32toCbl(lilian, ref zaLil_date);
                zaLil_second = DateTimeCommon.getSeconds(lilian, time);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEGMTO                                                   */
        /*  FUNCTION      offset of local time from GMT: signed hours, minutes 0-59    */
        /*                and the signed offset in seconds                             */
        /****************************************************************************/
        public int CEEGMTO(COBOLData zaOffset_hours, COBOLData zaOffset_minutes, ref double zaOffset_seconds, COBOLData zaFC)
        {
            try
            {
                TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                LE_COMMON.Int32toCbl(offset.Hours, ref zaOffset_hours);
                LE_COMMON.Int32toCbl(Math.Abs(offset.Minutes), ref zaOffset_minutes);
                zaOffset_seconds = offset.TotalSeconds;
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEISEC                                                   */
        /*  FUNCTION      convert year, month, day, hours, minutes, seconds and        */
        /*                milliseconds (PIC S9(9) BINARY each) to Lilian seconds      */
        /****************************************************************************/
        public int CEEISEC(COBOLData zaYear, COBOLData zaMonth, COBOLData zaDay, COBOLData zaHours, COBOLData zaMinutes, COBOLData zaSeconds, COBOLData zaMillsecs, ref double zaOutput, COBOLData zaFC)
        {
            try
            {
                zaOutput = 0;
                _TIME time = new _TIME(LE_COMMON.CblToInt32(zaYear), LE_COMMON.CblToInt32(zaMonth), LE_COMMON.CblToInt32(zaDay),
                                       LE_COMMON.CblToInt32(zaHours), LE_COMMON.CblToInt32(zaMinutes), LE_COMMON.CblToInt32(zaSeconds), LE_COMMON.CblToInt32(zaMillsecs));
                if (time.year < 1582 || time.year > 9999)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EI);
                }
                if (time.month < 1 || time.month > 12)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EL);
                }
                if (!DateTimeCommon.isDateValid(time))
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EF);
                }
                if (time.hour < 0 || time.hour > 23)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EE);
                }
                if (time.minute < 0 || time.minute > 59)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EK);
                }
                if (time.second < 0 || time.second > 59)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EN);
                }
                if (time.msecond < 0 || time.msecond > 999)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EJ);
                }
                int lilian = DateTimeCommon.getLilian(time);
                if (lilian < 1)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2EI);
                }
                zaOutput = DateTimeCommon.getSeconds(lilian, time);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEESECI                                                   */
        /*  FUNCTION      convert Lilian seconds to year, month, day, hours, minutes,  */
        /*                seconds and milliseconds                                    */
        /****************************************************************************/
        public int CEESECI(ref double zaInput_seconds, COBOLData zaYear, COBOLData zaMonth, COBOLData zaDay, COBOLData zaHours, COBOLData zaMinutes, COBOLData zaSeconds, COBOLData zaMillsecs, COBOLData zaFC)
        {
            try
            {
                _TIME time = new _TIME();
                if (zaInput_seconds >= LILIAN_SECOND_MIN && zaInput_seconds <= LILIAN_SECOND_MAX)
                {
                    time = DateTimeCommon.getTimeFromSeconds(zaInput_seconds);
                }
                LE_COMMON.Int32toCbl(time.year, ref zaYear);
                LE_COMMON.Int32toCbl(time.month, ref zaMonth);
                LE_COMMON.Int32toCbl(time.day, ref zaDay);
                LE_COMMON.Int32toCbl(time.hour, ref zaHours);
                LE_COMMON.Int32toCbl(time.minute, ref zaMinutes);
                LE_COMMON.Int32toCbl(time.second, ref zaSeconds);
                LE_COMMON.Int32toCbl(time.msecond, ref zaMillsecs);
                return setFC(ref zaFC, time.year == 0 ? FEEDBACK_VALUES.CEE2E9 : FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEQCEN / CEESCEN                                         */
        /*  FUNCTION      query or set the century window: two-digit years fall in    */
        /*                the 100 years that start zaCentury_start years before now   */
        /****************************************************************************/
        public int CEEQCEN(COBOLData zaCentury_start, COBOLData zaFC)
        {
            try
            {
                LE_COMMON.Int32toCbl(DateTimeCommon.century_window, ref zaCentury_start);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        public int CEESCEN(COBOLData zaCentury_start, COBOLData zaFC)
        {
            try
            {
                int window = LE_COMMON.CblToInt32(zaCentury_start);
                if (window < 0 || window > 100)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2F5);
                }
                DateTimeCommon.century_window = window;
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          formatTime                                                 */
        /*  FUNCTION      format a TIME with a picture into an 80-character field      */
        /*                through setTimeInfoFromTime and setTimeStrFromTimeInfo      */
        /****************************************************************************/
        private static int formatTime(_TIME time, _VSTRING pic_string, COBOLData zaOutput, ref COBOLData zaFC, bool isDate)
        {
            _TIME_OUT_INFO[] time_info = new _TIME_OUT_INFO[81];
            for (int i = 0; i < time_info.Length; i++)
            {
                time_info[i] = new _TIME_OUT_INFO();
            }
            int length = 0, ap = 0;
            _REGIN regin = null;
            if (DateTimeCommon.setTimeInfoFromTime(ref time_info, ref length, ref regin, ref ap, time, ref pic_string, ref zaFC, isDate) != 0)
            {
                return -1;
            }
            char[] vstring = new char[_DATE_VALUES.MAXOUTNUM];
            for (int i = 0; i < vstring.Length; i++)
            {
                vstring[i] = ' ';
            }
            // A truncated result is still written out; the feedback code tells of the truncation.
            int ret = DateTimeCommon.setTimeStrFromTimeInfo(time_info, length, time, ref regin, ap, ref vstring, ref zaFC);
            strToCbl(new string(vstring), zaOutput);
            if (ret != 0)
            {
                return -1;
            }
            return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
        }

        /// <summary>
        /// The picture of a call, or the given country default when its length is 0.
        /// </summary>
        private static _VSTRING getPicture(COBOLData zaPic_string, string default_picture)
        {
            _VSTRING pic_string = _VSTRING.CblToVString(zaPic_string);
            if (pic_string.length == 0)
            {
                pic_string = new _VSTRING(default_picture.Length, default_picture.ToCharArray());
            }
            return pic_string;
        }
        #endregion

        #region enclave
        /****************************************************************************/
        /*  NAME          CEE3PRM                                                   */
        /*  FUNCTION      the parameter string the program was started with, in 80     */
        /*                characters                                                   */
        /****************************************************************************/
        public int CEE3PRM(COBOLData zaParmstr, COBOLData zaFC)
        {
            try
            {
                string[] args = System.Environment.GetCommandLineArgs();
                strToCbl(args.Length > 1 ? string.Join(" ", args, 1, args.Length - 1) : "", zaParmstr);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEE3USR                                                   */
        /*  FUNCTION      1: set user field zaFieldno (1 or 2) to zaInvalue           */
        /*                2: query it into zaInvalue                                  */
        /****************************************************************************/
        public int CEE3USR(COBOLData zaFuncode, COBOLData zaFieldno, COBOLData zaInvalue, COBOLData zaFC)
        {
            try
            {
                int function = LE_COMMON.CblToInt32(zaFuncode);
                int field = LE_COMMON.CblToInt32(zaFieldno);
                if (function != 1 && function != 2)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE3BR);
                }
                if (field < 1 || field > user_fields.Length)
                {
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE3BU);
                }
                if (function == 1)
                {
                    user_fields[field - 1] = LE_COMMON.CblToInt32(zaInvalue);
                }
                else
                {
                    LE_COMMON.Int32toCbl(user_fields[field - 1], ref zaInvalue);
                }
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEEGPID                                                   */
        /*  FUNCTION      version of this runtime (bytes 0, version, release,         */
        /*                modification) and the platform it runs on                   */
        /****************************************************************************/
        public int CEEGPID(COBOLData zaVersion, COBOLData zaPlatId, COBOLData zaFC)
        {
            try
            {
                Version version = typeof(CompatibleLE).Assembly.GetName().Version;
                LE_COMMON.Int32toCbl((version.Major & 0xff) << 16 | (version.Minor & 0xff) << 8 | (version.Build & 0xff), ref zaVersion);
                LE_COMMON.Int32toCbl((int)System.Environment.OSVersion.Platform, ref zaPlatId);
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }

        /****************************************************************************/
        /*  NAME          CEERAN0                                                   */
        /*  FUNCTION      next pseudo-random number 0 < zarandom_no < 1; the seed     */
        /*                (0 .. 2147483646, 0 takes one from the clock) is updated    */
        /****************************************************************************/
        public int CEERAN0(COBOLData zaseed, ref double zarandom_no, COBOLData zaFC)
        {
            try
            {
                long seed = LE_COMMON.CblToInt32(zaseed);
                if (seed < 0 || seed >= RANDOM_MODULUS)
                {
                    zarandom_no = -1;
                    return setFC(ref zaFC, FEEDBACK_VALUES.CEE2ES);
                }
                if (seed == 0)
                {
                    seed = DateTime.Now.Ticks % (RANDOM_MODULUS - 1) + 1;
                }
                seed = seed * RANDOM_MULTIPLIER % RANDOM_MODULUS;
                LE_COMMON.Int32toCbl((int)seed, ref zaseed);
                zarandom_no = (double)seed / RANDOM_MODULUS;
                return setFC(ref zaFC, FEEDBACK_VALUES.CEE000);
            }
            catch (Exception)
            {
                return setFC(ref zaFC, FEEDBACK_VALUES.FJX998);
            }
        }
        #endregion

        #region field helpers
        /// <summary>
        /// Copies a feedback code into FC and gives the result every member returns: 0 for
        /// CEE000, else -1.
        /// </summary>
        private static int setFC(ref COBOLData zaFC, byte[] code)
        {
            Buffer.BlockCopy(code, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
            return code == FEEDBACK_VALUES.CEE000 ? 0 : -1;
        }

        /// <summary>
        /// Writes text into a PIC X field in the runtime's encoding: cut at the field length and
        /// padded with spaces.
        /// </summary>
        private static void strToCbl(string value, COBOLData zaData)
        {
            byte[] bytes = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(value);
            int count = Math.Min(bytes.Length, zaData.Length);
            Buffer.BlockCopy(bytes, 0, zaData.Block, zaData.Offset, count);
            for (int i = count; i < zaData.Length; i++)
            {
                zaData.Block[zaData.Offset + i] = (byte)' ';
            }
        }

        /// <summary>
        /// Reads a PIC X field in the runtime's encoding, without trailing spaces.
        /// </summary>
        private static string cblToStr(COBOLData zaData)
        {
            return Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(zaData.Block, zaData.Offset, zaData.Length).TrimEnd(' ', '\0');
        }
        #endregion

        internal static partial class DateTimeCommon
        {
            /// <summary>
            /// CEESCEN's century window, shared by the run unit: two-digit years fall in the 100
            /// years starting this many years before the current year.
            /// </summary>
            internal static int century_window = 80;

            /****************************************************************************/
            /*  NAME          getKeyWord                                                */
            /*  FUNCTION      the longest keyword of the picture at index, or a           */
            /*                one-character TYPE_SPLIT token when none starts there       */
            /****************************************************************************/
            internal static _TOKEN_KEYWORD getKeyWord(ref char[] str, int str_length, int index)
            {
                foreach (_TOKEN_KEYWORD keyword in _DATE_VALUES.KEYWORDS)
                {
                    int length = keyword.name.Length;
                    if (index + length > str_length)
                    {
                        continue;
                    }
                    int i = 0;
                    while (i < length && str[index + i] == keyword.name[i])
                    {
                        i++;
                    }
                    if (i == length)
                    {
                        return new _TOKEN_KEYWORD(keyword);
                    }
                }
                return new _TOKEN_KEYWORD(new char[] { str[index] }, _KEYOWORD_TYPE.TYPE_SPLIT, _KEYWORD_SAVE_TYPE.S_TYPE_SPLIT, 1);
            }

            /****************************************************************************/
            /*  NAME          getNextSpTokenType                                        */
            /*  FUNCTION      month and weekday name tokens: MMM..M, Mmm..m, WWW..W,      */
            /*                Www..w, each optionally ended by Z, or z after the lower    */
            /*                case form (trailing blanks cut).                            */
            /*  OUTPUT        length : picture characters of the token (with the Z)      */
            /*                flag   : 1 when the name is written in lower case after     */
            /*                         its first letter                                  */
            /*  RETURN        TYPE_MX, TYPE_MXZ, TYPE_W, TYPE_WX, TYPE_WXZ, or TYPE_SPLIT */
            /*                when fewer than three letters make the run                  */
            /****************************************************************************/
            internal static _KEYOWORD_TYPE getNextSpTokenType(ref char[] str, int str_length, int index, ref int length, ref int flag)
            {
                char first = str[index];
                char lower = char.ToLower(first);
                int i = index + 1;
                flag = (i < str_length && str[i] == lower) ? 1 : 0;
                char next = flag == 1 ? lower : first;
                while (i < str_length && str[i] == next)
                {
                    i++;
                }
                length = i - index;
                if (length < 3)
                {
                    length = 1;
                    return _KEYOWORD_TYPE.TYPE_SPLIT;
                }
                bool zflag = i < str_length && str[i] == (flag == 1 ? 'z' : 'Z');
                if (zflag)
                {
                    length++;
                }
                if (first == 'M')
                {
                    return zflag ? _KEYOWORD_TYPE.TYPE_MXZ : _KEYOWORD_TYPE.TYPE_MX;
                }
                if (zflag)
                {
                    return _KEYOWORD_TYPE.TYPE_WXZ;
                }
                return flag == 1 ? _KEYOWORD_TYPE.TYPE_WX : _KEYOWORD_TYPE.TYPE_W;
            }

            /****************************************************************************/
            /*  NAME          getValidReginPtr                                          */
            /*  FUNCTION      the era of the table that holds the date, or null           */
            /****************************************************************************/
            internal static _REGIN getValidReginPtr(_TIME time, _REGIN[] regins)
            {
                foreach (_REGIN regin in regins)
                {
                    if (!isDateLess(time, regin.start_date) && !isDateLess(regin.end_date, time))
                    {
                        return regin;
                    }
                }
                return null;
            }

            /****************************************************************************/
            /*  NAME          isDateLess                                                */
            /*  FUNCTION      true when the date (year, month, day) of a is before b's    */
            /****************************************************************************/
            internal static bool isDateLess(_TIME a, _TIME b)
            {
                if (a.year != b.year)
                {
                    return a.year < b.year;
                }
                if (a.month != b.month)
                {
                    return a.month < b.month;
                }
                return a.day < b.day;
            }

            /****************************************************************************/
            /*  NAME          getDayNum                                                 */
            /*  FUNCTION      days from date 'from' to the later date 'to'                */
            /****************************************************************************/
            internal static int getDayNum(_TIME from, _TIME to)
            {
                int days = 0;
                for (int year = from.year; year < to.year; year++)
                {
                    days += 365 + isLeapYear(year);
                }
                return days + getDayNumYear(to) - getDayNumYear(from);
            }

            /****************************************************************************/
            /*  NAME          getDayNumYear                                             */
            /*  FUNCTION      day of the year, 1 for 1 January                           */
            /****************************************************************************/
            internal static int getDayNumYear(_TIME time)
            {
                int days = time.day;
                for (int month = 1; month < time.month; month++)
                {
                    days += _DATE_VALUES.MONTH_DAY[isLeapYear(time.year), month - 1];
                }
                return days;
            }

            /****************************************************************************/
            /*  NAME          setDateFromNumYear                                        */
            /*  FUNCTION      month and day of day number num of the year                 */
            /*  RETURN        0 SUCCESS, -1 when num is not a day of that year            */
            /****************************************************************************/
            internal static int setDateFromNumYear(int year, int num, ref int month, ref int day)
            {
                int leap = isLeapYear(year);
                if (num < 1 || num > 365 + leap)
                {
                    return -1;
                }
                month = 1;
                while (num > _DATE_VALUES.MONTH_DAY[leap, month - 1])
                {
                    num -= _DATE_VALUES.MONTH_DAY[leap, month - 1];
                    month++;
                }
                day = num;
                return 0;
            }

            /****************************************************************************/
            /*  NAME          isLeapYear                                                */
            /*  FUNCTION      1 for a Gregorian leap year, else 0 (the MONTH_DAY row)     */
            /****************************************************************************/
            internal static int isLeapYear(int year)
            {
                return ((year % 4 == 0 && year % 100 != 0) || year % 400 == 0) ? 1 : 0;
            }

            /****************************************************************************/
            /*  NAME          getYYyear                                                 */
            /*  FUNCTION      widen a two-digit year into the century window              */
            /****************************************************************************/
            internal static int getYYyear(int yy)
            {
                int start = DateTime.Now.Year - century_window;
                int year = start - start % 100 + yy;
                if (year < start)
                {
                    year += 100;
                }
                return year;
            }

            /****************************************************************************/
            /*  NAME          getLilian / getTimeFromLilian                             */
            /*  FUNCTION      Lilian day number of a date and back                        */
            /****************************************************************************/
            internal static int getLilian(_TIME date)
            {
                if (isDateLess(date, _DATE_VALUES.LILIAN_BASE))
                {
                    return -getDayNum(date, _DATE_VALUES.LILIAN_BASE);
                }
                return getDayNum(_DATE_VALUES.LILIAN_BASE, date);
            }

            internal static _TIME getTimeFromLilian(int lilian)
            {
                _TIME time = new _TIME(_DATE_VALUES.LILIAN_BASE.year, 1, 1);
                int num = lilian + getDayNumYear(_DATE_VALUES.LILIAN_BASE);
                while (num > 365 + isLeapYear(time.year))
                {
                    num -= 365 + isLeapYear(time.year);
                    time.year++;
                }
                setDateFromNumYear(time.year, num, ref time.month, ref time.day);
                return time;
            }

            /****************************************************************************/
            /*  NAME          getSeconds / getTimeFromSeconds                           */
            /*  FUNCTION      Lilian seconds (from 14 October 1582 00:00:00) of a time    */
            /*                and back, to the millisecond                                */
            /****************************************************************************/
            internal static double getSeconds(int lilian, _TIME time)
            {
                return lilian * 86400.0 + time.hour * 3600 + time.minute * 60 + time.second + time.msecond / 1000.0;
            }

            internal static _TIME getTimeFromSeconds(double seconds)
            {
                long msecs = (long)Math.Round(seconds * 1000);
                _TIME time = getTimeFromLilian((int)(msecs / 86400000));
                int rest = (int)(msecs % 86400000);
                time.hour = rest / 3600000;
                time.minute = rest / 60000 % 60;
                time.second = rest / 1000 % 60;
                time.msecond = rest % 1000;
                return time;
            }

            /****************************************************************************/
            /*  NAME          setTimeFromStr                                             */
            /*  FUNCTION      read a date/time VSTRING with a picture into TIME: each     */
            /*                token of the picture takes its field from the input into    */
            /*                TIME_IN_INFO, then setTimeFromTimeInfo checks and joins     */
            /*                them. A literal of the picture skips one input character.   */
            /*  RETURN        0 SUCCESS, -1 ERROR with FC set                             */
            /****************************************************************************/
            internal static int setTimeFromStr(COBOLData zaInput, _VSTRING pic_string, ref _TIME date, ref COBOLData FC)
            {
                // The input is decoded, not taken byte by byte, so that era names in a
                // double-byte encoding compare as characters.
                int in_length = Math.Max(0, Math.Min(LE_COMMON.CblToInt16(zaInput), zaInput.Length - 2));
                char[] input = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(zaInput.Block, zaInput.Offset + 2, in_length).ToCharArray();
                in_length = input.Length;

                _TIME_IN_INFO[] time_infos = new _TIME_IN_INFO[_DATE_VALUES.MAXSAVENUM];
                for (int i = 0; i < time_infos.Length; i++)
                {
                    time_infos[i] = new _TIME_IN_INFO();
                    time_infos[i].no = _DATE_VALUES.INITVALUE;
                }
                _REGIN regin_ptr = null;
                int no = 0, pos = 0, length = 0, flag = 0;
                int str_length = pic_string.length;
                for (int ws_j = 0; ws_j < str_length; ws_j += length)
                {
                    _TOKEN_KEYWORD keyword;
                    char c = pic_string._string[ws_j];
                    if (c == 'M' || c == 'W')
                    {
                        _KEYOWORD_TYPE type = getNextSpTokenType(ref pic_string._string, str_length, ws_j, ref length, ref flag);
                        if (type != _KEYOWORD_TYPE.TYPE_SPLIT)
                        {
                            bool isMonth = c == 'M';
                            bool trimmed = type == _KEYOWORD_TYPE.TYPE_MXZ || type == _KEYOWORD_TYPE.TYPE_WXZ;
                            int value = 0, used = 0;
                            int count = isMonth ? _DATE_VALUES.MONTHS.Length : _DATE_VALUES.WEEKS.Length;
                            for (int n = 0; n < count && value == 0; n++)
                            {
                                char[] name = isMonth ? _DATE_VALUES.MONTHS[n].en_name : _DATE_VALUES.WEEKS[n].en_name;
                                int name_length = isMonth ? _DATE_VALUES.MONTHS[n].en_length : _DATE_VALUES.WEEKS[n].en_length;
                                used = trimmed ? Math.Min(name_length, length) : length;
                                if (matchName(input, in_length, pos, name, used))
                                {
                                    value = n + 1;
                                }
                            }
                            if (value == 0)
                            {
                                return setFC(ref FC, FEEDBACK_VALUES.CEE2EH);
                            }
                            setIntToTimeInInfo(ref time_infos[(int)(isMonth ? _KEYWORD_SAVE_TYPE.S_TYPE_M : _KEYWORD_SAVE_TYPE.S_TYPE_W)], no++, type, value);
                            pos += used;
                            continue;
                        }
                    }
                    keyword = getKeyWord(ref pic_string._string, str_length, ws_j);
                    length = keyword.name.Length;
                    switch (keyword.type)
                    {
                        case _KEYOWORD_TYPE.TYPE_SPLIT:
                            // A separator of the picture stands for any one input character.
                            if (pos < in_length)
                            {
                                pos++;
                            }
                            break;
                        case _KEYOWORD_TYPE.TYPE_RRRR:
                        case _KEYOWORD_TYPE.TYPE_RRRZ:
                            {
                                // The longest Roman numeral that matches wins, so XII is not
                                // read as XI or X.
                                int value = 0, used = 0;
                                for (int n = 0; n < _DATE_VALUES.MONTHS.Length; n++)
                                {
                                    int rm_length = keyword.type == _KEYOWORD_TYPE.TYPE_RRRR ? 4 : _DATE_VALUES.MONTHS[n].rm_length;
                                    if (rm_length > used && matchName(input, in_length, pos, _DATE_VALUES.MONTHS[n].rm_name, rm_length))
                                    {
                                        value = n + 1;
                                        used = rm_length;
                                    }
                                }
                                if (value == 0)
                                {
                                    return setFC(ref FC, FEEDBACK_VALUES.CEE2EH);
                                }
                                setIntToTimeInInfo(ref time_infos[(int)keyword.savetype], no++, keyword.type, value);
                                pos += used;
                                break;
                            }
                        case _KEYOWORD_TYPE.TYPE_AP:
                        case _KEYOWORD_TYPE.TYPE_APP:
                            {
                                // 1 is before noon and 2 after, as setTimeFromTimeInfo reads it.
                                int value = 0;
                                if (matchName(input, in_length, pos, keyword.type == _KEYOWORD_TYPE.TYPE_AP ? "AM".ToCharArray() : "A.M.".ToCharArray(), length))
                                {
                                    value = 1;
                                }
                                else if (matchName(input, in_length, pos, keyword.type == _KEYOWORD_TYPE.TYPE_AP ? "PM".ToCharArray() : "P.M.".ToCharArray(), length))
                                {
                                    value = 2;
                                }
                                if (value == 0)
                                {
                                    return setFC(ref FC, FEEDBACK_VALUES.CEE2EH);
                                }
                                setIntToTimeInInfo(ref time_infos[(int)keyword.savetype], no++, keyword.type, value);
                                pos += length;
                                break;
                            }
                        case _KEYOWORD_TYPE.TYPE_J4:
                        case _KEYOWORD_TYPE.TYPE_C4:
                        case _KEYOWORD_TYPE.TYPE_C8:
                            {
                                _REGIN[] regins = keyword.type == _KEYOWORD_TYPE.TYPE_J4 ? _DATE_VALUES.REGINS_J4 : keyword.type == _KEYOWORD_TYPE.TYPE_C4 ? _DATE_VALUES.REGINS_C4 : _DATE_VALUES.REGINS_C8;
                                _REGIN found = null;
                                foreach (_REGIN regin in regins)
                                {
                                    if (matchName(input, in_length, pos, regin.name, regin.name.Length))
                                    {
                                        found = regin;
                                        break;
                                    }
                                }
                                if (found == null)
                                {
                                    return setFC(ref FC, FEEDBACK_VALUES.CEE2ED);
                                }
                                regin_ptr = found;
                                setIntToTimeInInfo(ref time_infos[(int)keyword.savetype], no++, keyword.type, 0);
                                pos += found.name.Length;
                                break;
                            }
                        case _KEYOWORD_TYPE.TYPE_ZYY:
                        case _KEYOWORD_TYPE.TYPE_ZM:
                        case _KEYOWORD_TYPE.TYPE_ZD:
                        case _KEYOWORD_TYPE.TYPE_ZH:
                            {
                                // Z fields have no leading zeros, so they take one digit up to
                                // maxlast digits.
                                int digits = 0;
                                while (digits < keyword.maxlast && pos + digits < in_length && char.IsDigit(input[pos + digits]))
                                {
                                    digits++;
                                }
                                if (digits == 0)
                                {
                                    return setFC(ref FC, FEEDBACK_VALUES.CEE2EH);
                                }
                                setStrToTimeInInfo(ref time_infos[(int)keyword.savetype], no++, keyword.type, ref input, pos, digits);
                                pos += digits;
                                break;
                            }
                        default:
                            {
                                for (int i = 0; i < length; i++)
                                {
                                    if (pos + i >= in_length || !char.IsDigit(input[pos + i]))
                                    {
                                        return setFC(ref FC, FEEDBACK_VALUES.CEE2EH);
                                    }
                                }
                                setStrToTimeInInfo(ref time_infos[(int)keyword.savetype], no++, keyword.type, ref input, pos, length);
                                pos += length;
                                break;
                            }
                    }
                }
                // Only blanks may follow the last field.
                for (; pos < in_length; pos++)
                {
                    if (input[pos] != ' ')
                    {
                        return setFC(ref FC, FEEDBACK_VALUES.CEE2EH);
                    }
                }
                return setTimeFromTimeInfo(time_infos, ref regin_ptr, ref date, FC);
            }

            private static void setIntToTimeInInfo(ref _TIME_IN_INFO time_info_ptr, int no, _KEYOWORD_TYPE type, int value)
            {
                time_info_ptr.no = no;
                time_info_ptr.type = type;
                time_info_ptr.value = value;
            }

            /// <summary>
            /// True when the input at pos holds the first length characters of name, letters in
            /// any case.
            /// </summary>
            private static bool matchName(char[] input, int in_length, int pos, char[] name, int length)
            {
                if (pos + length > in_length || length > name.Length)
                {
                    return false;
                }
                for (int i = 0; i < length; i++)
                {
                    if (char.ToUpperInvariant(input[pos + i]) != char.ToUpperInvariant(name[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #region type
        /// <summary>
        /// The tokens of a date/time picture string.
        /// </summary>
        public enum _KEYOWORD_TYPE
        {
            TYPE_SPLIT,     // any other character: a literal
            TYPE_Y,         // Y     last digit of the year
            TYPE_YY,        // YY    two-digit year, or the year within an era
            TYPE_YYY,       // YYY   year within an era
            TYPE_YYYY,      // YYYY  four-digit year
            TYPE_ZYY,       // ZYY   year within an era without leading zero
            TYPE_MM,        // MM    month 01-12
            TYPE_ZM,        // ZM    month 1-12
            TYPE_RRRR,      // RRRR  Roman numeral month, padded to 4
            TYPE_RRRZ,      // RRRZ  Roman numeral month, trailing blanks cut
            TYPE_MX,        // MMM, Mmm ...    month name
            TYPE_MXZ,       // MMMMMMMMMZ ...  month name, trailing blanks cut
            TYPE_DD,        // DD    day 01-31
            TYPE_ZD,        // ZD    day 1-31
            TYPE_DDD,       // DDD   day of the year
            TYPE_HH,        // HH    hour 00-23
            TYPE_ZH,        // ZH    hour 0-23
            TYPE_MI,        // MI    minute
            TYPE_SS,        // SS    second
            TYPE_9,         // 9     tenths of a second
            TYPE_99,        // 99    hundredths of a second
            TYPE_999,       // 999   milliseconds
            TYPE_AP,        // AP, ap       AM/PM
            TYPE_APP,       // A.P., a.p.   A.M./P.M.
            TYPE_W,         // WWW ...      weekday name in capitals
            TYPE_WX,        // Www ...      weekday name
            TYPE_WXZ,       // WWWWWWWWWZ ... weekday name, trailing blanks cut
            TYPE_J4,        // <JJJJ>       Japanese era
            TYPE_C4,        // <CCCC>       Republic of China era
            TYPE_C8         // <CCCCCCCC>   Republic of China era, long name
        }

        /// <summary>
        /// The TIME_IN_INFO slot that a token fills when a string is read; the values are the
        /// slot numbers setTimeFromTimeInfo reads (MAXSAVENUM slots in all).
        /// </summary>
        public enum _KEYWORD_SAVE_TYPE
        {
            S_TYPE_Y = 0,
            S_TYPE_ERA = 1,
            S_TYPE_M = 2,
            S_TYPE_D = 3,
            S_TYPE_DDD = 4,
            S_TYPE_H = 5,
            S_TYPE_MI = 6,
            S_TYPE_S = 7,
            S_TYPE_MS = 8,
            S_TYPE_AP = 9,
            S_TYPE_W = 10,
            S_TYPE_SPLIT = 11
        }

        /// <summary>
        /// The settings of one country: code, currency symbol, decimal and thousands separators
        /// and the default date and time pictures.
        /// </summary>
        public class _COUNTRY
        {
            internal string code;
            internal string currency;
            internal string decimal_separator;
            internal string thousands_separator;
            internal string date_picture;
            internal string time_picture;

            public _COUNTRY(string code, string currency, string decimal_separator, string thousands_separator, string date_picture, string time_picture)
            {
                this.code = code;
                this.currency = currency;
                this.decimal_separator = decimal_separator;
                this.thousands_separator = thousands_separator;
                this.date_picture = date_picture;
                this.time_picture = time_picture;
            }
        }

        public static partial class _DATE_VALUES
        {
            /// <summary>
            /// Names are kept in capitals and padded with blanks to 20 characters, the width of
            /// TIME_OUT_INFO.value; en_length is the length of the name itself.
            /// </summary>
            internal static readonly _MONTH[] MONTHS =
            {
                new _MONTH(1, "JANUARY".PadRight(20).ToCharArray(), 7, "I   ".ToCharArray(), 1),
                new _MONTH(2, "FEBRUARY".PadRight(20).ToCharArray(), 8, "II  ".ToCharArray(), 2),
                new _MONTH(3, "MARCH".PadRight(20).ToCharArray(), 5, "III ".ToCharArray(), 3),
                new _MONTH(4, "APRIL".PadRight(20).ToCharArray(), 5, "IV  ".ToCharArray(), 2),
                new _MONTH(5, "MAY".PadRight(20).ToCharArray(), 3, "V   ".ToCharArray(), 1),
                new _MONTH(6, "JUNE".PadRight(20).ToCharArray(), 4, "VI  ".ToCharArray(), 2),
                new _MONTH(7, "JULY".PadRight(20).ToCharArray(), 4, "VII ".ToCharArray(), 3),
                new _MONTH(8, "AUGUST".PadRight(20).ToCharArray(), 6, "VIII".ToCharArray(), 4),
                new _MONTH(9, "SEPTEMBER".PadRight(20).ToCharArray(), 9, "IX  ".ToCharArray(), 2),
                new _MONTH(10, "OCTOBER".PadRight(20).ToCharArray(), 7, "X   ".ToCharArray(), 1),
                new _MONTH(11, "NOVEMBER".PadRight(20).ToCharArray(), 8, "XI  ".ToCharArray(), 2),
                new _MONTH(12, "DECEMBER".PadRight(20).ToCharArray(), 8, "XII ".ToCharArray(), 3)
            };

            /// <summary>
            /// In getWeekNo order, which counts from Monday: 1970-01-01, a Thursday, is 4.
            /// </summary>
            internal static readonly _WEEK[] WEEKS =
            {
                new _WEEK(1, "MONDAY".PadRight(20).ToCharArray(), 6),
                new _WEEK(2, "TUESDAY".PadRight(20).ToCharArray(), 7),
                new _WEEK(3, "WEDNESDAY".PadRight(20).ToCharArray(), 9),
                new _WEEK(4, "THURSDAY".PadRight(20).ToCharArray(), 8),
                new _WEEK(5, "FRIDAY".PadRight(20).ToCharArray(), 6),
                new _WEEK(6, "SATURDAY".PadRight(20).ToCharArray(), 8),
                new _WEEK(7, "SUNDAY".PadRight(20).ToCharArray(), 6)
            };

            /// <summary>
            /// Days of each month: row 0 for common years, row 1 for leap years.
            /// </summary>
            internal static readonly int[,] MONTH_DAY =
            {
                { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 },
                { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 }
            };

            /// <summary>
            /// The eras of <JJJJ>: Meiji, Taisho, Showa, Heisei and Reiwa, by their first and
            /// last days.
            /// </summary>
            internal static readonly _REGIN[] REGINS_J4 =
            {
                new _REGIN("\u660E\u6CBB".ToCharArray(), new _TIME(1868, 9, 8), new _TIME(1912, 7, 29)),
                new _REGIN("\u5927\u6B63".ToCharArray(), new _TIME(1912, 7, 30), new _TIME(1926, 12, 24)),
                new _REGIN("\u662D\u548C".ToCharArray(), new _TIME(1926, 12, 25), new _TIME(1989, 1, 7)),
                new _REGIN("\u5E73\u6210".ToCharArray(), new _TIME(1989, 1, 8), new _TIME(2019, 4, 30)),
                new _REGIN("\u4EE4\u548C".ToCharArray(), new _TIME(2019, 5, 1), new _TIME(9999, 12, 31))
            };

            /// <summary>
            /// The Republic of China era of <CCCC> (Minguo) and of <CCCCCCCC> (Zhonghua Minguo),
            /// from 1912.
            /// </summary>
            internal static readonly _REGIN[] REGINS_C4 =
            {
                new _REGIN("\u6C11\u570B".ToCharArray(), new _TIME(1912, 1, 1), new _TIME(9999, 12, 31))
            };

            internal static readonly _REGIN[] REGINS_C8 =
            {
                new _REGIN("\u4E2D\u83EF\u6C11\u570B".ToCharArray(), new _TIME(1912, 1, 1), new _TIME(9999, 12, 31))
            };

            /// <summary>
            /// The picture keywords, longest first within each starting letter, so getKeyWord
            /// takes YYYY before YY and DDD before DD.
            /// </summary>
            internal static readonly _TOKEN_KEYWORD[] KEYWORDS =
            {
                new _TOKEN_KEYWORD("<CCCCCCCC>".ToCharArray(), _KEYOWORD_TYPE.TYPE_C8, _KEYWORD_SAVE_TYPE.S_TYPE_ERA, 10),
                new _TOKEN_KEYWORD("<JJJJ>".ToCharArray(), _KEYOWORD_TYPE.TYPE_J4, _KEYWORD_SAVE_TYPE.S_TYPE_ERA, 6),
                new _TOKEN_KEYWORD("<CCCC>".ToCharArray(), _KEYOWORD_TYPE.TYPE_C4, _KEYWORD_SAVE_TYPE.S_TYPE_ERA, 6),
                new _TOKEN_KEYWORD("YYYY".ToCharArray(), _KEYOWORD_TYPE.TYPE_YYYY, _KEYWORD_SAVE_TYPE.S_TYPE_Y, 4),
                new _TOKEN_KEYWORD("YYY".ToCharArray(), _KEYOWORD_TYPE.TYPE_YYY, _KEYWORD_SAVE_TYPE.S_TYPE_Y, 3),
                new _TOKEN_KEYWORD("YY".ToCharArray(), _KEYOWORD_TYPE.TYPE_YY, _KEYWORD_SAVE_TYPE.S_TYPE_Y, 2),
                new _TOKEN_KEYWORD("Y".ToCharArray(), _KEYOWORD_TYPE.TYPE_Y, _KEYWORD_SAVE_TYPE.S_TYPE_Y, 1),
                new _TOKEN_KEYWORD("ZYY".ToCharArray(), _KEYOWORD_TYPE.TYPE_ZYY, _KEYWORD_SAVE_TYPE.S_TYPE_Y, 3),
                new _TOKEN_KEYWORD("ZM".ToCharArray(), _KEYOWORD_TYPE.TYPE_ZM, _KEYWORD_SAVE_TYPE.S_TYPE_M, 2),
                new _TOKEN_KEYWORD("ZD".ToCharArray(), _KEYOWORD_TYPE.TYPE_ZD, _KEYWORD_SAVE_TYPE.S_TYPE_D, 2),
                new _TOKEN_KEYWORD("ZH".ToCharArray(), _KEYOWORD_TYPE.TYPE_ZH, _KEYWORD_SAVE_TYPE.S_TYPE_H, 2),
                new _TOKEN_KEYWORD("RRRR".ToCharArray(), _KEYOWORD_TYPE.TYPE_RRRR, _KEYWORD_SAVE_TYPE.S_TYPE_M, 4),
                new _TOKEN_KEYWORD("RRRZ".ToCharArray(), _KEYOWORD_TYPE.TYPE_RRRZ, _KEYWORD_SAVE_TYPE.S_TYPE_M, 4),
                new _TOKEN_KEYWORD("MM".ToCharArray(), _KEYOWORD_TYPE.TYPE_MM, _KEYWORD_SAVE_TYPE.S_TYPE_M, 2),
                new _TOKEN_KEYWORD("MI".ToCharArray(), _KEYOWORD_TYPE.TYPE_MI, _KEYWORD_SAVE_TYPE.S_TYPE_MI, 2),
                new _TOKEN_KEYWORD("DDD".ToCharArray(), _KEYOWORD_TYPE.TYPE_DDD, _KEYWORD_SAVE_TYPE.S_TYPE_DDD, 3),
                new _TOKEN_KEYWORD("DD".ToCharArray(), _KEYOWORD_TYPE.TYPE_DD, _KEYWORD_SAVE_TYPE.S_TYPE_D, 2),
                new _TOKEN_KEYWORD("HH".ToCharArray(), _KEYOWORD_TYPE.TYPE_HH, _KEYWORD_SAVE_TYPE.S_TYPE_H, 2),
                new _TOKEN_KEYWORD("SS".ToCharArray(), _KEYOWORD_TYPE.TYPE_SS, _KEYWORD_SAVE_TYPE.S_TYPE_S, 2),
                new _TOKEN_KEYWORD("999".ToCharArray(), _KEYOWORD_TYPE.TYPE_999, _KEYWORD_SAVE_TYPE.S_TYPE_MS, 3),
                new _TOKEN_KEYWORD("99".ToCharArray(), _KEYOWORD_TYPE.TYPE_99, _KEYWORD_SAVE_TYPE.S_TYPE_MS, 2),
                new _TOKEN_KEYWORD("9".ToCharArray(), _KEYOWORD_TYPE.TYPE_9, _KEYWORD_SAVE_TYPE.S_TYPE_MS, 1),
                new _TOKEN_KEYWORD("A.P.".ToCharArray(), _KEYOWORD_TYPE.TYPE_APP, _KEYWORD_SAVE_TYPE.S_TYPE_AP, 4),
                new _TOKEN_KEYWORD("AP".ToCharArray(), _KEYOWORD_TYPE.TYPE_AP, _KEYWORD_SAVE_TYPE.S_TYPE_AP, 2),
                new _TOKEN_KEYWORD("a.p.".ToCharArray(), _KEYOWORD_TYPE.TYPE_APP, _KEYWORD_SAVE_TYPE.S_TYPE_AP, 4),
                new _TOKEN_KEYWORD("ap".ToCharArray(), _KEYOWORD_TYPE.TYPE_AP, _KEYWORD_SAVE_TYPE.S_TYPE_AP, 2)
            };

            /// <summary>
            /// Day 0 of the Lilian count (14 October 1582) and of the COBOL integer date
            /// (31 December 1600).
            /// </summary>
            internal static readonly _TIME LILIAN_BASE = new _TIME(1582, 10, 14);
            internal static readonly _TIME COBOL_BASE = new _TIME(1600, 12, 31);

            /// <summary>
            /// The countries CEE3CTY knows; the first is the default.
            /// </summary>
            internal static readonly _COUNTRY[] COUNTRIES =
            {
                new _COUNTRY("US", "$", ".", ",", "MM/DD/YY", "HH:MI:SS"),
                new _COUNTRY("JP", "\u00A5", ".", ",", "YYYY/MM/DD", "HH:MI:SS"),
                new _COUNTRY("GB", "\u00A3", ".", ",", "DD/MM/YY", "HH:MI:SS"),
                new _COUNTRY("DE", "\u20AC", ",", ".", "DD.MM.YY", "HH:MI:SS"),
                new _COUNTRY("FR", "\u20AC", ",", " ", "DD/MM/YY", "HH:MI:SS")
            };

            /// <summary>
            /// The national languages CEE3LNG knows; the first is the default: mixed-case
            /// English, upper-case English, Japanese, German and French.
            /// </summary>
            internal static readonly string[] LANGUAGES = { "ENU", "UEN", "JPN", "DEU", "FRA" };
        }
        #endregion
    }
}
