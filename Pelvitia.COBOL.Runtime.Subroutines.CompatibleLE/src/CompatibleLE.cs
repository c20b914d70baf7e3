/*
 * Converts between a date/time value held in _TIME and the text laid out by a picture string, in
 * both directions. Formatting takes two passes: setTimeInfoFromTime walks the picture and fills
 * one _TIME_OUT_INFO per token, leaving two- and three-digit years and hours as placeholders, and
 * setTimeStrFromTimeInfo then completes those from the chosen _REGIN entry and the AM/PM flag and
 * joins all pieces into at most 80 output characters. Parsing runs the other way:
 * setStrToTimeInInfo turns a substring into a numeric _TIME_IN_INFO, and setTimeFromTimeInfo
 * builds and range-checks a _TIME from a fixed-slot array of those. Each -1 return comes after a
 * feedback code block has been copied into the caller's FC, and 0 means success.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Subroutines;
using Pelvitia.COBOL.Subroutines;
using FilePtr = System.IntPtr;


namespace Pelvitia.COBOL.Runtime.Subroutines
{
    sealed partial class CompatibleLE : IComCompatibleLEDriver
    {

        internal static partial class DateTimeCommon
        {
            /****************************************************************************/
            /*                                                                          */
            /*  NAME          setTimeInfoFromTime                                      */
            /*                                                                          */
            /*  FUNCTION      convert TIME to TIME_OUT_INFO                             */
            /*  INPUT        time_info                                                  */
            /*              length_ptr                                                   */
            /*               regin_ptr                                                   */
            /*               ap_ptr                                                   */
            /*              time                                                        */
            /*               pic_string                                                  */
            /*          FC                                                             */
            /*  OUTPUT       time_info,length_ptr,regin_ptr,ap_ptr                       */
            /*  RETURN    SETTIMEINFOFROMTIME =  0 SUCCESS                                */
            /*                            <> 0 ERROR                                */
            /*                                                                          */
            /****************************************************************************/
            internal static int setTimeInfoFromTime(ref _TIME_OUT_INFO[] time_info, ref int length_ptr, ref _REGIN regin_ptr, ref int ap_ptr, _TIME time, ref _VSTRING pic_string, ref COBOLData FC, bool isDate)
            {
                // int_i sums the output characters produced so far, k per token, and limits the
                // walk. ws_j is the picture position and advances by length, the number of picture
                // characters the last token used. no counts the filled time_info entries, and flag
                // receives the lowercase indicator from getNextSpTokenType.
                int int_i = 0, no = 0, length = 0, flag = 0;
                int str_length = 0, k = 0;
                int ws_j = 0;
                // Scratch buffer for month and weekday names shaped by setSpTokenStr, reused by
                // every MX, MXZ, WX and WXZ token; it is one character longer than the
                // 20-character name arrays.
                char[] str = new char[21];
                // Created with a null name; in the M and W branches only its type is written
                // before it is read.
                _TOKEN_KEYWORD keyword = new _TOKEN_KEYWORD();

                // Table entry found by a bracket token in this call; it is compared with the
                // caller's regin_ptr so that one picture resolves to a single entry.
                _REGIN _regin_ptr = null;

                // Outputs start cleared. ap_ptr becomes 1 only if an AM/PM token appears, and
                // length_ptr is set to the entry count only on success, so after an error the
                // caller sees 0 entries.
                length_ptr = 0; ap_ptr = 0;
                str_length = pic_string.length;
                // The walk stops when the picture is used up or once more than 80 output
                // characters have been produced; 80 is also the cap that setTimeStrFromTimeInfo
                // enforces.
                for (; ws_j < str_length && int_i < 81; int_i += k, ws_j += length)
                {
                    // The first character picks a token family; getKeyWord or getNextSpTokenType
                    // then decides how many picture characters belong to the token.
                    switch (pic_string._string[ws_j])
                    {
                        case '9':
                        case 'H':
                        case 'D':
                        case 'Y':
                        case 'S':
                        case 'Z':
                        case 'R':
                            // The keyword name's length is how far ws_j moves after this token.
                            keyword = getKeyWord(ref pic_string._string, str_length, ws_j);
                            length = keyword.name.Length;
                            switch (keyword.type)
                            {
                                // A family character that forms no keyword is kept as a
                                // one-character literal.
                                case _KEYOWORD_TYPE.TYPE_SPLIT:
                                    goto OTHER;
                                case _KEYOWORD_TYPE.TYPE_YYYY:
                                    // A four-digit year needs no table entry, so it is formatted
                                    // at once, zero padded to the token length.
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.year, length);
                                    break;
                                // Two- and three-digit years are stored as 0 for now because their
                                // value depends on whether a bracket token appears anywhere in the
                                // picture; setTimeStrFromTimeInfo rewrites these entries.
                                case _KEYOWORD_TYPE.TYPE_YY:
                                case _KEYOWORD_TYPE.TYPE_YYY:
                                case _KEYOWORD_TYPE.TYPE_ZYY:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, 0, length);
                                    break;
                                // Only the last digit of the year is kept: 2024 gives 4.
                                case _KEYOWORD_TYPE.TYPE_Y:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, (time.year % 10), length);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_ZM:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.month, length);
                                    break;
                                // time.month must be 1 to 12, since it indexes MONTHS directly.
                                // RRRR copies as many characters of rm_name as the token is long,
                                // while RRRZ copies rm_length characters, so the Z form can come
                                // out shorter.
                                case _KEYOWORD_TYPE.TYPE_RRRR:
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref _DATE_VALUES.MONTHS[time.month - 1].rm_name, length, 0);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_RRRZ:
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref _DATE_VALUES.MONTHS[time.month - 1].rm_name, _DATE_VALUES.MONTHS[time.month - 1].rm_length, 0);
                                    break;
                                // The value returned by getDayNumYear for this time, zero padded
                                // to the token length.
                                case _KEYOWORD_TYPE.TYPE_DDD:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, getDayNumYear(time), length);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_DD:
                                case _KEYOWORD_TYPE.TYPE_ZD:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.day, length);
                                    break;
                                // Hours are placeholders for the same reason as years: the 12-hour
                                // adjustment needs ap_ptr, and an AM/PM token later in the picture
                                // may still set it.
                                case _KEYOWORD_TYPE.TYPE_HH:
                                case _KEYOWORD_TYPE.TYPE_ZH:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, 0, length);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_SS:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.second, length);
                                    break;
                                // Fractional seconds are cut down from milliseconds: 456 gives 4
                                // for one digit, 45 for two and 456 for three. setStrToTimeInInfo
                                // reverses this by scaling 4 to 400 and 45 to 450.
                                case _KEYOWORD_TYPE.TYPE_9:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.msecond / 100, length);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_99:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.msecond / 10, length);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_999:
                                    k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.msecond, length);
                                    break;
                            }
                            break;
                        case 'A':
                            keyword = getKeyWord(ref pic_string._string, str_length, ws_j);
                            length = keyword.name.Length;
                            switch (keyword.type)
                            {
                                case _KEYOWORD_TYPE.TYPE_APP:
                                    // An hour from 0 through 12 selects the AM text and a greater
                                    // hour the PM text. Setting ap_ptr makes
                                    // setTimeStrFromTimeInfo print hours above 12 in 12-hour form.
                                    char[] temp_char = ((time.hour >= 0 && time.hour <= 12) ? "A.M." : "P.M.").ToCharArray();
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref temp_char, length, 0);
                                    ap_ptr = 1;
                                    break;
                                case _KEYOWORD_TYPE.TYPE_AP:
                                    char[] temp_char1 = ((time.hour >= 0 && time.hour <= 12) ? "AM" : "PM").ToCharArray();
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref temp_char1, length, 0);
                                    ap_ptr = 1;
                                    break;
                                case _KEYOWORD_TYPE.TYPE_SPLIT:
                                    // Under an uppercase A, a split token is rejected with the
                                    // CEE2EM feedback instead of being kept as a literal.
                                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                                    return -1;
                            }
                            break;
                        case 'M':
                            // getNextSpTokenType sets length to the picture characters consumed
                            // and flag to 1 when the rest of the name is to be lowercased; types
                            // other than the special forms fall back to getKeyWord.
                            keyword.type = getNextSpTokenType(ref pic_string._string, str_length, ws_j, ref length, ref flag);
                            switch (keyword.type)
                            {
                                case _KEYOWORD_TYPE.TYPE_MX:
                                    {
                                        // MX copies exactly length characters of the English month
                                        // name, with the first one as stored, so the output width
                                        // follows the picture.
                                        k = setSpTokenStr(ref str, ref _DATE_VALUES.MONTHS[time.month - 1].en_name, length, flag, 0);
                                        k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref str, k, 0);
                                        break;
                                    }
                                case _KEYOWORD_TYPE.TYPE_MXZ:
                                    {
                                        // MXZ caps the width at the stored name length and also
                                        // stops at the first blank, so padding is dropped: a token
                                        // longer than the name prints only the name.
                                        k = setSpTokenStr(ref str, ref _DATE_VALUES.MONTHS[time.month - 1].en_name, (_DATE_VALUES.MONTHS[time.month - 1].en_length < length) ? _DATE_VALUES.MONTHS[time.month - 1].en_length : length, flag, 1);
                                        k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref str, k, 0);
                                        break;
                                    }
                                default:
                                    // Neither special form matched, so the token is read again as
                                    // an ordinary keyword; an M that is neither MM nor MI becomes
                                    // a literal.
                                    keyword = getKeyWord(ref pic_string._string, str_length, ws_j);
                                    length = keyword.name.Length;
                                    switch (keyword.type)
                                    {
                                        case _KEYOWORD_TYPE.TYPE_MM:
                                            k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.month, length);
                                            break;
                                        case _KEYOWORD_TYPE.TYPE_MI:
                                            k = setIntToTimeOutInfo(ref time_info[no++], keyword.type, time.minute, length);
                                            break;
                                        default:
                                            goto OTHER;
                                    }
                                    break;
                            }
                            break;
                        case 'W':
                            keyword.type = getNextSpTokenType(ref pic_string._string, str_length, ws_j, ref length, ref flag);
                            switch (keyword.type)
                            {
                                case _KEYOWORD_TYPE.TYPE_W:
                                    // getWeekNo yields 1 to 7, hence the minus one for the WEEKS
                                    // index.
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref _DATE_VALUES.WEEKS[getWeekNo(ref time) - 1].en_name, length, 0);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_WX:
                                    {
                                        k = setSpTokenStr(ref str, ref _DATE_VALUES.WEEKS[getWeekNo(ref time) - 1].en_name, length, flag, 0);
                                        k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref str, k, 0);
                                        break;
                                    }
                                case _KEYOWORD_TYPE.TYPE_WXZ:
                                    {
                                        // Same capping and blank trimming as MXZ, applied to the
                                        // weekday name.
                                        k = setSpTokenStr(ref str, ref _DATE_VALUES.WEEKS[getWeekNo(ref time) - 1].en_name, (_DATE_VALUES.WEEKS[getWeekNo(ref time) - 1].en_length < length) ? _DATE_VALUES.WEEKS[getWeekNo(ref time) - 1].en_length : length, flag, 1);
                                        k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref str, k, 0);
                                        break;
                                    }
                                default:
                                    goto OTHER;
                            }
                            break;
                        case '<':
                            keyword = getKeyWord(ref pic_string._string, str_length, ws_j);
                            length = keyword.name.Length;
                            switch (keyword.type)
                            {
                                case _KEYOWORD_TYPE.TYPE_J4:
                                    // getValidReginPtr returns an entry of the named table for
                                    // this time, or null, which is treated as no match.
                                    _regin_ptr = getValidReginPtr(time, _DATE_VALUES.REGINS_J4);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_C4:
                                    _regin_ptr = getValidReginPtr(time, _DATE_VALUES.REGINS_C4);
                                    break;
                                case _KEYOWORD_TYPE.TYPE_C8:
                                    _regin_ptr = getValidReginPtr(time, _DATE_VALUES.REGINS_C8);
                                    break;
                                default:
                                    goto OTHER;
                            }
                            // No entry matched. The feedback block depends on isDate: CEE2EQ when
                            // it is set, CEE2EA otherwise.
                            if (_regin_ptr == null)
                            {
                                if (isDate)
                                {
                                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EQ, 0, FC.Block, FC.Offset, FC.Length);
                                    return -1;
                                }
                                Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EA, 0, FC.Block, FC.Offset, FC.Length);
                                return -1;
                            }

                            // The reference comparison rejects a picture whose bracket tokens
                            // resolve to different entries, and also a call where the caller
                            // passed in a different entry beforehand.
                            if (regin_ptr != null && regin_ptr != _regin_ptr)
                            {
                                Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                                return -1;
                            }
                            regin_ptr = _regin_ptr;
                            // The output for this token is the entry's full name, whatever the
                            // token's length.
                            k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref regin_ptr.name, regin_ptr.name.Length, 0);
                            break;
                        case 'a':
                            keyword = getKeyWord(ref pic_string._string, str_length, ws_j);
                            length = keyword.name.Length;
                            switch (keyword.type)
                            {
                                case _KEYOWORD_TYPE.TYPE_SPLIT:
                                    goto OTHER;
                                case _KEYOWORD_TYPE.TYPE_APP:
                                    // A lowercase picture letter gives lowercase AM/PM text, and
                                    // under a lowercase a a split is kept as a literal, unlike
                                    // under A.
                                    char[] temp_char = ((time.hour >= 0 && time.hour <= 12) ? "a.m." : "p.m.").ToCharArray();
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref temp_char, length, 0);
                                    ap_ptr = 1;
                                    break;

                                case _KEYOWORD_TYPE.TYPE_AP:
                                    char[] temp_char1 = ((time.hour >= 0 && time.hour <= 12) ? "am" : "pm").ToCharArray();
                                    k = setStrToTimeOutInfo(ref time_info[no++], keyword.type, ref temp_char1, length, 0);
                                    ap_ptr = 1;
                                    break;
                            }
                            break;
                        default:
                            goto OTHER;
                    }
                    continue;
                // Literal path: one picture character is copied as a TYPE_SPLIT entry and both
                // counters advance by one. Many branches jump here, so every character that forms
                // no token reaches the output unchanged.
                OTHER:
                    setStrToTimeOutInfo(ref time_info[no++], _KEYOWORD_TYPE.TYPE_SPLIT, ref pic_string._string, 1, ws_j);
                    k = 1; length = 1;
                    continue;
                }

                // On success length_ptr holds the count of filled entries, which is the length
                // setTimeStrFromTimeInfo walks.
                length_ptr = no;
                return 0;
            }

            /****************************************************************************/
            /*  NAME          setSpTokenStr                                              */
            /*                                                                          */
            /*  FUNCTION      process special strings                                     */
            /*  INPUT        dest_str                                                  */
            /*               orign_str                                                   */
            /*               length                                                  */
            /*              lowflag ,zflag                                              */
            /*  OUTPUT       dest_str                                                   */
            /*  RETURN    SETTIMEINFOFROMTIME =  i                                      */
            /*                                                                          */
            /****************************************************************************/
            internal static int setSpTokenStr(ref char[] dest_str, ref char[] orign_str, int length, int lowflag, int zflag)
            {
                int i = 0;

                // The first character is copied unchanged even when length is 0, so the result is
                // at least 1 and the initial letter keeps its stored case.
                dest_str[i] = orign_str[i];
                i = 1;
                // The loop stops at the shorter of the stored name and length, and with zflag 1
                // also at the first blank. For a name of M, A, Y followed by blanks, with length
                // 9, lowflag 1 and zflag 1, it writes May and returns 3.
                for (; i < orign_str.Length && i < length; i++)
                {
                    if (zflag == 1 && orign_str[i] == ' ')
                        break;
                    if (lowflag == 1)
                    {
                        dest_str[i] = char.ToLower(orign_str[i]);
                    }
                    else
                    {
                        dest_str[i] = orign_str[i];
                    }
                }
                // The returned count is what callers pass to setStrToTimeOutInfo as the entry
                // length.
                return i;
            }
            /****************************************************************************/
            /*  NAME            setTimeStrFromTimeInfo                                      */
            /*     FUNCTION       create string base on pic string and time/date      */
            /*     INPUT      *time_Info    : context of TIME/DATE                   */
            /*              length ;                                               */
            /*              time       : TIME/DATE VALUE                             */
            /*               *regin_ptr   : regin base on pic string                */
            /*                apflag     :                                       */
            /*            vstring    :                                           */
            /*          FC        :                                               */
            /*      OUTPUT                                                          */
            /*              vstring                                                 */
            /*      RETURN                                                          */
            /*           SETTIMEINFOFROMTIME =  0 SUCCESS                              */
            /*                            <> 0 ERROR                                */
            /****************************************************************************/
            internal static int setTimeStrFromTimeInfo(_TIME_OUT_INFO[] time_Info, int length, _TIME time, ref _REGIN regin_ptr, int apflag, ref char[] vstring, ref COBOLData FC)
            {
                // ws_i is the write position in vstring and grows by each entry's length.
                int i = 0;
                short ws_i;
                ws_i = 0;
                // Second pass over the entries filled by setTimeInfoFromTime; only the placeholder
                // year and hour types are rewritten.
                for (i = 0; i < length; i++)
                {
                    switch (time_Info[i].type)
                    {
                        // Without a table entry the year shows as its last two digits, so 2024
                        // gives 24. With one, the year is counted from the entry's start year: a
                        // start of 2000 and a year of 2024 give 25, and a result over 99 fails
                        // with CEE2EM.
                        case _KEYOWORD_TYPE.TYPE_YY:
                            if (regin_ptr == null)
                            {
                                setIntToTimeOutInfo(ref time_Info[i], time_Info[i].type, time.year % 100, 2);
                            }
                            else
                            {
                                if (time.year - regin_ptr.start_date.year + 1 > 99)
                                {
                                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                                    return -1;
                                }
                                else
                                    setIntToTimeOutInfo(ref time_Info[i], time_Info[i].type, time.year - regin_ptr.start_date.year + 1, 2);
                            }
                            break;
                        case _KEYOWORD_TYPE.TYPE_YYY:
                        case _KEYOWORD_TYPE.TYPE_ZYY:
                            // Three-digit years exist only relative to an entry, so having no
                            // entry or a count over 999 returns CEE2EM. ZYY goes through the
                            // unpadded branch of setIntToTimeOutInfo, so 5 prints as 5 while YYY
                            // prints 005.
                            if (regin_ptr != null && (time.year - regin_ptr.start_date.year + 1 <= 999))
                            {
                                setIntToTimeOutInfo(ref time_Info[i], time_Info[i].type, time.year - regin_ptr.start_date.year + 1, 3);
                            }
                            else
                            {
                                Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                                return -1;
                            }
                            break;
                        case _KEYOWORD_TYPE.TYPE_HH:
                        case _KEYOWORD_TYPE.TYPE_ZH:
                            // With an AM/PM token present, hour 15 becomes 3, printed as 03 by HH
                            // and as 3 by ZH. Hours 0 through 12 pass unchanged.
                            if (apflag == 1 && time.hour > 12)
                            {
                                setIntToTimeOutInfo(ref time_Info[i], time_Info[i].type, time.hour - 12, 2);
                            }
                            else
                            {
                                setIntToTimeOutInfo(ref time_Info[i], time_Info[i].type, time.hour, 2);
                            }
                            break;
                        default:
                            break;
                    }
                    // Output is capped at 80 characters. The part that fits is still copied before
                    // CEE2EU and -1, so vstring is left holding the truncated text, and it must
                    // have room for 80 characters.
                    if (ws_i + time_Info[i].length > 80)
                    {
                        Array.Copy(time_Info[i].value, 0, vstring, ws_i, 80 - ws_i);
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EU, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }

                    Array.Copy(time_Info[i].value, 0, vstring, ws_i, time_Info[i].length);
                    // Other entry types were fully formatted in the first pass and are copied as
                    // they are.
                    ws_i += (short)time_Info[i].length;
                }
                return 0;
            }

            /****************************************************************************/
            /*  NAME          setStrToTimeOutInfo                                         */
            /*  FUNCTION       copy string to time_info.value ,set time_info type and length        */
            /*  INPUT      time_info     :                                             */
            /*             type      : FC                                             */
            /*             str      :                                                */
            /*             length :                                                   */
            /*             current_index :                                             */
            /*  OUTPUT      time_info.value                                            */
            /*  RETURNS      setStrToTimeOutInfo     =   i                              */
            /****************************************************************************/
            internal static int setStrToTimeOutInfo(ref _TIME_OUT_INFO time_info_ptr, _KEYOWORD_TYPE type, ref char[] str, int length, int current_index = 0)
            {
                // Copies length characters of str, starting at current_index, into the entry's
                // buffer; the literal path uses current_index to take a single picture character.
                // Array.Copy throws if either range is too short, so length must fit the
                // 20-character buffer the field initializer allocates.
                time_info_ptr.type = type;
                time_info_ptr.length = length;
                Array.Copy(str, current_index, time_info_ptr.value, 0, length);
                return time_info_ptr.length;
            }

            /****************************************************************************/
            /*  NAME          zsprintf                                      */
            /*  FUNCTION        changge the style from int to 0xxxx string       */
            /*  INPUT        char_array  :                                      */
            /*              value   :                                   */
            /*             length   :                              */
            /*          offset  :                                      */
            /*      OUTPUT                                                          */
            /*              char_array                                              */
            /*      RETURN                                                          */
            /*           zsprintf     =   0                               */
            /****************************************************************************/
            internal static int zsprintf(char[] char_array, int value, int length = 0, int offset = 0)
            {
                int int_i = 0;
                String str = value.ToString();

                // When length does not exceed the digit count, the digits are written unpadded and
                // their count is returned: 123 with length 2 writes 123 and returns 3. The default
                // length 0 always takes this path.
                if (length <= str.Length)
                {
                    Array.Copy(str.ToCharArray(), 0, char_array, offset, str.Length);
                    return str.Length;
                }

                // Otherwise zeros fill the gap from offset first: 7 with length 3 writes 007 and
                // returns 3.
                for (int_i = offset; int_i < (length - str.Length + offset); int_i++)
                {
                    char_array[int_i] = '0';
                }
                Array.Copy(str.ToCharArray(), 0, char_array, int_i, str.Length);
                return length;
            }

            /****************************************************************************/
            /*  NAME          setIntToTimeOutInfo                                      */
            /*  FUNCTION        changge the style from int to 0xxxx string           */
            /*  INPUT        time_info_ptr  :                                      */
            /*              type   :                                           */
            /*               value :                                          */
            /*          length :                                              */
            /*      OUTPUT                                                          */
            /*              void                                                    */
            /*      RETURN                                                          */
            /*           setIntToTimeOutInfo     =   time_info_ptr.length           */
            /****************************************************************************/
            internal static int setIntToTimeOutInfo(ref _TIME_OUT_INFO time_info_ptr, _KEYOWORD_TYPE type, int value, int length)
            {
                time_info_ptr.type = type;

                // Z-prefixed types leave out the length, so zsprintf writes no leading zeros:
                // month 3 prints as 3 under ZM but as 03 under MM with length 2.
                switch (type)
                {
                    case _KEYOWORD_TYPE.TYPE_ZYY:
                    case _KEYOWORD_TYPE.TYPE_ZM:
                    case _KEYOWORD_TYPE.TYPE_ZD:
                    case _KEYOWORD_TYPE.TYPE_ZH:
                        time_info_ptr.length = zsprintf(time_info_ptr.value, value);
                        break;
                    default:
                        time_info_ptr.length = zsprintf(time_info_ptr.value, value, length);
                        break;
                }
                return time_info_ptr.length;
            }

            /****************************************************************************/
            /*  NAME          setStrToTimeInInfo                                      */
            /*  FUNCTION       copy int no to time_Info.no ,copy int value to time_info.value        */
            /*  INPUT      time_info_ptr    :                                      */
            /*             no      :                                               */
            /*             type                                       */
            /*             length :                                               */
            /*             current_index                                             */
            /*  OUTPUT      time_info_ptr.value                                            */
            /*  RETURNS      setStrToTimeInInfo     =   0                              */
            /****************************************************************************/
            internal static int setStrToTimeInInfo(ref _TIME_IN_INFO time_info_ptr, int no, _KEYOWORD_TYPE type, ref char[] str, int current_index, int length)
            {
                string strin;
                // The substring must be decimal text; otherwise Convert.ToInt32 throws a
                // FormatException, after no and type have already been written.
                strin = new string(str, current_index, length);
                // no is stored as given; setTimeFromTimeInfo treats -1 as an absent slot and
                // compares other no values to decide which of two sources takes precedence.
                time_info_ptr.no = no;
                time_info_ptr.type = type;
                // One and two fractional digits are scaled to milliseconds so that the slot is
                // uniform: 4 becomes 400 and 45 becomes 450.
                if (type == _KEYOWORD_TYPE.TYPE_9)
                    time_info_ptr.value = Convert.ToInt32(strin) * 100;
                else if (type == _KEYOWORD_TYPE.TYPE_99)
                    time_info_ptr.value = Convert.ToInt32(strin) * 10;
                else
                    time_info_ptr.value = Convert.ToInt32(strin);
                return 0;
            }
            /****************************************************************************/
            /*  NAME          setTimeFromTimeInfo                                       */
            /*  FUNCTION       create TIME value from TIME_IN_INF                */
            /*  INPUT        time_Infos  :                                             */
            /*               regin_ptr  :                                     */
            /*              date_ptr   :                                       */
            /*              FC     :                                           */
            /*  OUTPUT       regin_ptr,date_ptr                                            */
            /*  RETURNS         setStrToTimeInInfo     =   0  SUCCESS            */
            /*                                   <> 0 ERROR                 */
            /****************************************************************************/
            internal static int setTimeFromTimeInfo(_TIME_IN_INFO[] time_Infos, ref _REGIN regin_ptr, ref _TIME date_ptr, COBOLData FC)
            {
                // Scratch value for deriving month and day from slot 4 and for checking the day
                // without touching date_ptr.
                _TIME compare = new _TIME(0, 0, 0, 0, 0, 0, 0);
                // Set when slot 4 cannot be converted; it only changes which feedback is reported
                // if the month then turns out to be missing.
                int annoymous = 0;
                int num_minExist_Year = 0;

                // Slots are fixed by position: 0 year, 2 month, 3 day, 4 a number that
                // setDateFromNumYear turns into month and day, 5 hour, 6 minute, 7 second, 8
                // millisecond, 9 an AM/PM indicator where 2 adds 12, and 10 a weekday number. A no
                // of -1 marks an empty slot, and a year is required.
                if (time_Infos[0].no == -1)
                {

                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                    return -1;
                }

                switch (time_Infos[0].type)
                {
                    // A four-digit year is taken as is.
                    case _KEYOWORD_TYPE.TYPE_YYYY:
                        date_ptr.year = time_Infos[0].value;
                        break;
                    case _KEYOWORD_TYPE.TYPE_YYY:
                    case _KEYOWORD_TYPE.TYPE_ZYY:
                        // An entry-relative year counts from 1, with value 1 being the entry's
                        // start year, so 0 is rejected with CEE2EP: a start of 2000 and a value of
                        // 25 give 2024.
                        if (regin_ptr != null)
                        {
                            if (time_Infos[0].value == 0)
                            {
                                Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EP, 0, FC.Block, FC.Offset, FC.Length);
                                return -1;
                            }
                            date_ptr.year = time_Infos[0].value + regin_ptr.start_date.year - 1;
                        }
                        else
                        {
                            Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                            return -1;
                        }
                        break;
                    case _KEYOWORD_TYPE.TYPE_YY:
                        if (regin_ptr != null)
                        {
                            if (time_Infos[0].value == 0)
                            {
                                Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EP, 0, FC.Block, FC.Offset, FC.Length);
                                return -1;
                            }
                            date_ptr.year = time_Infos[0].value + regin_ptr.start_date.year - 1;
                        }
                        else
                        {
                            // Without an entry, the two-digit value is converted by getYYyear.
                            date_ptr.year = getYYyear(time_Infos[0].value);
                        }
                        break;
                    default:
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                }

                // setDateFromNumYear signals success by returning 0.
                if (time_Infos[4].no != -1)
                {
                    compare.year = date_ptr.year;
                    if (setDateFromNumYear(compare.year, time_Infos[4].value, ref compare.month, ref compare.day) == 0)
                    {
                        // Math.Min gives -1 if either month or day is absent, and the derived
                        // values then fill both slots; they also fill them when slot 4's no is
                        // smaller than both of theirs. Otherwise the explicit month and day are
                        // kept.
                        num_minExist_Year = Math.Min(time_Infos[3].no, time_Infos[2].no);
                        if (num_minExist_Year == -1 || time_Infos[4].no < num_minExist_Year)
                        {
                            time_Infos[3].no = time_Infos[4].no;
                            time_Infos[3].type = _KEYOWORD_TYPE.TYPE_DD;
                            time_Infos[3].value = compare.day;

                            time_Infos[2].no = time_Infos[4].no;
                            time_Infos[2].type = _KEYOWORD_TYPE.TYPE_MM;
                            time_Infos[2].value = compare.month;
                        }
                    }
                    else
                    {
                        annoymous = 1;
                    }
                }

                // A month is required, and one outside 1 to 12 gives CEE2EL. A missing month
                // reports CEE2EC if the slot 4 conversion failed, and CEE2EM otherwise.
                if (time_Infos[2].no != -1)
                {
                    if (1 <= time_Infos[2].value && time_Infos[2].value <= 12)
                        date_ptr.month = time_Infos[2].value;
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EL, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }
                else
                {
                    if (annoymous > 0)
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EC, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }

                // The day is checked against the month length for the year and month already
                // chosen, so 29 in month 2 passes only in a leap year.
                if (time_Infos[3].no != -1)
                {
                    compare.year = date_ptr.year;
                    compare.month = date_ptr.month;
                    compare.day = time_Infos[3].value;
                    if (isDateValid(compare))
                        date_ptr.day = compare.day;
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EC, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }
                else
                {
                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                    return -1;
                }

                // A weekday given in the text must agree with the one computed for the assembled
                // date, which is why this check runs after the day is set.
                if (time_Infos[10].no != -1 && getWeekNo(ref date_ptr) != time_Infos[10].value)
                {
                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EM, 0, FC.Block, FC.Offset, FC.Length);
                    return -1;
                }

                // With slot 9 present the hour must be 0 to 12, and an indicator value of 2 adds
                // 12, so 3 becomes 15; without it 0 to 23 is accepted. A missing hour becomes 0,
                // as do a missing minute, second and millisecond below.
                if (time_Infos[5].no != -1)
                {
                    if (time_Infos[9].no != -1 && 0 <= time_Infos[5].value && time_Infos[5].value <= 12)
                        date_ptr.hour = time_Infos[5].value + (time_Infos[9].value == 2 ? 12 : 0);
                    else if (time_Infos[9].no == -1 && 0 <= time_Infos[5].value && time_Infos[5].value <= 23)
                        date_ptr.hour = time_Infos[5].value;
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EE, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }
                else
                    date_ptr.hour = 0;

                if (time_Infos[6].no != -1)
                {
                    if (0 <= time_Infos[6].value && time_Infos[6].value <= 59)
                        date_ptr.minute = time_Infos[6].value;
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EK, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }
                else
                    date_ptr.minute = 0;

                if (time_Infos[7].no != -1)
                {
                    if (0 <= time_Infos[7].value && time_Infos[7].value <= 59)
                        date_ptr.second = time_Infos[7].value;
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EN, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }
                else
                    date_ptr.second = 0;

                // Slot 8 already holds milliseconds, because setStrToTimeInInfo scaled one- and
                // two-digit input.
                if (time_Infos[8].no != -1)
                {
                    if (0 <= time_Infos[8].value && time_Infos[8].value <= 999)
                        date_ptr.msecond = time_Infos[8].value;
                    else
                    {
                        Buffer.BlockCopy(FEEDBACK_VALUES.CEE2EJ, 0, FC.Block, FC.Offset, FC.Length);
                        return -1;
                    }
                }
                else
                    date_ptr.msecond = 0;

                return 0;
            }
            /****************************************************************************/
            /*  NAME            isDateValid                                      */
            /*  FUNCTION       judge whether year month day  is valid                        */
            /*  INPUT        date :                                            */
            /*  OUTPUT       true : date is valid                                   */
            /*               false: date is invalid                                   */
            /*  RETURNS      none                                     */
            /****************************************************************************/
            internal static bool isDateValid(_TIME date)
            {
                // The || order checks the month range before the month is used as a table index;
                // isLeapYear's result selects the MONTH_DAY row.
                if (1 > date.month || date.month > 12 || 1 > date.day || date.day > _DATE_VALUES.MONTH_DAY[isLeapYear(date.year), date.month - 1])
                {
                    return false;
                }
                return true;
            }
            /****************************************************************************/
            /*  NAME          getWeekNo                                   */
            /*  FUNCTION        get week number from a data                            */
            /*  INPUT        date :                                                       */
            /*  OUTPUT       week number                                                   */
            /*  RETURNS      none                                                 */
            /****************************************************************************/
            internal static int getWeekNo(ref _TIME date)
            {
                int ret = 0;
                // ret is getDayNum from the earlier to the later of this fixed reference and date,
                // negated when date comes first, and 0 when they are equal.
                _TIME temp_time = new _TIME(1970, 1, 1, 0, 0, 0, 0);

                if (isDateLess(temp_time, date))
                    ret = getDayNum(temp_time, date);
                else if (isDateLess(date, temp_time))
                    ret = -getDayNum(date, temp_time);
                else
                    ret = 0;

                // In C# the % result takes the dividend's sign, so ret % 7 lies between -6 and 6,
                // and adding 10 keeps it non-negative. The reference date gives 4, one day later
                // gives 5 and one day earlier gives 3, so the result is always 1 to 7.
                return ((10 + ret % 7) % 7) + 1;
            }
        }

        /**************************************************************/
        /*                                                            */
        /*  Types used by date/time routines                          */
        /*                                                            */
        /**************************************************************/
        #region type
        public class _TOKEN_KEYWORD
        {
            #region member
            /// <summary>
            /// The length of name is how far setTimeInfoFromTime advances in the picture; this
            /// array is replaced by the constructor argument, which is null by default.
            /// </summary>
            internal char[] name = new char[20];
            internal _KEYOWORD_TYPE type;
            internal _KEYWORD_SAVE_TYPE savetype;
            internal int maxlast;
            #endregion

            #region constructor
            /// <summary>
            /// Every constructor assigns name, so the initializer's array never survives, and new
            /// _TOKEN_KEYWORD() leaves name null.
            /// </summary>
            public _TOKEN_KEYWORD(char[] name = null, _KEYOWORD_TYPE type = _KEYOWORD_TYPE.TYPE_Y, _KEYWORD_SAVE_TYPE savetype = _KEYWORD_SAVE_TYPE.S_TYPE_Y, int maxlast = 0)
            {
                this.name = name;
                this.type = type;
                this.savetype = savetype;
                this.maxlast = maxlast;
            }
            /// <summary>
            /// Copies field by field; the name array is shared with tok_obj, not duplicated.
            /// </summary>
            public _TOKEN_KEYWORD(_TOKEN_KEYWORD tok_obj)
            {
                this.name = tok_obj.name;
                this.type = tok_obj.type;
                this.savetype = tok_obj.savetype;
                this.maxlast = tok_obj.maxlast;
            }
            #endregion
        }
        /// <summary>
        /// Mutable reference type passed between the routines. Month, and the weekday number from
        /// getWeekNo, count from 1 wherever they index tables.
        /// </summary>
        public class _TIME
        {
            #region member
            internal int year;
            internal int month;
            internal int day;
            internal int hour;
            internal int minute;
            internal int second;
            internal int msecond;
            #endregion

            #region constructor
            public _TIME(int year = 0, int month = 0, int day = 0,
                          int hour = 0, int minute = 0, int second = 0, int msecond = 0)
            {
                this.year = year;
                this.month = month;
                this.day = day;
                this.hour = hour;
                this.minute = minute;
                this.second = second;
                this.msecond = msecond;
            }
            #endregion

            /****************************************************************************/
            /*  NAME          ObjectCopy.                                                */
            /*  FUNCTION        Copy instance of _TIME class             */
            /*  INPUT        none                                                  */
            /*  OUTPUT       none                                                   */
            /*  RETURN      _TIME object                                            */
            /****************************************************************************/
            internal _TIME ObjectCopy()
            {
                // All fields are ints, so the shallow MemberwiseClone yields a fully independent
                // copy.
                return (_TIME)this.MemberwiseClone();
            }
        }
        /// <summary>
        /// en_name is read by W, WX and WXZ tokens, and en_length caps the WXZ output.
        /// </summary>
        public class _WEEK
        {
            #region member
            internal int no;
            internal char[] en_name = new char[20];
            internal int en_length;
            #endregion

            #region constructor
            public _WEEK(int no, char[] en_name, int en_length)
            {
                this.no = no;
                this.en_name = en_name;
                this.en_length = en_length;
            }
            #endregion
        }
        /// <summary>
        /// en_name serves MX and MXZ tokens and rm_name serves RRRR and RRRZ tokens; the stored
        /// lengths bound the Z forms.
        /// </summary>
        public class _MONTH
        {
            #region member
            internal int no;
            internal char[] en_name = new char[20];
            internal int en_length;
            internal char[] rm_name = new char[4];
            internal int rm_length;
            #endregion

            #region constructor
            public _MONTH(int no, char[] en_name, int en_length, char[] rm_name, int rm_length)
            {
                this.no = no;
                this.en_name = en_name;
                this.en_length = en_length;
                this.rm_name = rm_name;
                this.rm_length = rm_length;

            }
            #endregion
        }
        /****************************************************************************/
        /*  NAME          _DATE_VALUES class.                                        */
        /*  FUNCTION        Constants that are used by NT series of functions       */
        /*  VALUE          INITVALUE = -1                                               */
        /*                  MAXSAVENUM = 12 .                                        */
        /*                  MAXOUTNUM = 80.                                        */
        /*                                                                          */
        /****************************************************************************/

        public static partial class _DATE_VALUES
        {
            /// <summary>
            /// Equals the -1 that marks an empty slot in _TIME_IN_INFO.no.
            /// </summary>
            internal const int INITVALUE = -1;

            internal const int MAXSAVENUM = 12;

            /// <summary>
            /// Equals the 80-character output cap in setTimeStrFromTimeInfo and the limit on the
            /// formatting walk.
            /// </summary>
            internal const int MAXOUTNUM = 80;
        }
        /// <summary>
        /// Table entry chosen by a bracket token: its name is copied into the output, and
        /// start_date.year is the origin for relative years.
        /// </summary>
        public class _REGIN
        {
            #region member
            internal char[] name = new char[19];
            internal _TIME start_date;
            internal _TIME end_date;
            #endregion

            #region constructor
            public _REGIN(char[] name, _TIME start_date, _TIME end_date)
            {
                this.name = name;
                // The dates are cloned so that later changes to the caller's _TIME objects do not
                // alter the entry; the name array is shared.
                this.start_date = start_date.ObjectCopy();
                this.end_date = end_date.ObjectCopy();
            }
            public _REGIN(char[] name)
            {
                this.name = name;
                // With zeroed dates the start year is 0, so relative year arithmetic gives year
                // plus 1.
                this.start_date = new _TIME(0, 0, 0, 0, 0, 0, 0);
                this.end_date = new _TIME(0, 0, 0, 0, 0, 0, 0);
            }
            #endregion
        }
        /// <summary>
        /// One parsed picture element: a no of -1 means absent, and value is numeric, with
        /// fractional seconds already in milliseconds.
        /// </summary>
        public class _TIME_IN_INFO
        {
            #region member
            internal int no;
            internal _KEYOWORD_TYPE type;
            internal int value;
            #endregion
        }
        /// <summary>
        /// One formatted piece: value holds length characters of output text, at most 20 with the
        /// initializer's buffer.
        /// </summary>
        public class _TIME_OUT_INFO
        {
            #region member
            internal _KEYOWORD_TYPE type;
            internal int length;
            internal char[] value = new char[20];
            #endregion
        }
        #endregion
    }
}
