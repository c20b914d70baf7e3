/*
 * Implements C$REGEXP, a handle-based regular expression service over .NET Regex. The Procedure
 * overloads differ by argument count, and each accepts only the op codes that fit its arguments: 1
 * level, 2 compile, 3 match, 4 and 5 release a match or a pattern, 6 count sub-patterns, 7
 * sub-pattern offsets, 20 last error. Patterns, matches and the error number are held by the
 * driver from ObjectManagement.Instance, so handles persist across calls until released. Every op
 * except 20 stores an error number, 0 on success.
 */
using System;
using System.Text.RegularExpressions;


namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_REGEXP : Program
    {
        /// <summary>
        /// Op 7 reports success as 1 and failure as 0. Op 6 also returns 0 on failure, which a
        /// caller can tell apart from a match with no sub-patterns only through op 20.
        /// </summary>
        private const int GETMATCH_SUCCESS = 1;
        private const int GETMATCH_ERROR = 0;

        private C_REGEXP() { }

        /// <summary>
        /// Maps an op code to its failure return value: 3 for op 1, -1 for ops 2 and 3, 1 for ops 4
        /// and 5, 0 for ops 6 and 7, and -1 for unknown codes. For op 20 it returns the error
        /// number just stored.
        /// </summary>
        private static int OpCodeErrorReturn(int zaOpCode)
        {
            switch (zaOpCode) {
              case 1:
                return 3;
              case 2:
              case 3:
                return -1;
              case 4:
              case 5:
                return 1;
              case 6:
                return GETMATCH_ERROR;
              case 7:
                return GETMATCH_ERROR;
              case 20:
                  // The callers store 12 or 5 first, so an op 20 sent through the wrong overload
                  // returns that value, not the earlier error.
                  return ObjectManagement.Instance.GetRegexpErrno();
              default:
                return -1;
            }
        }
        private static int OpCodeError(int zaOpCode)
        {
            // 12 marks an op code that does not fit the number of arguments passed.
            ObjectManagement.Instance.SetRegexpErrno(12);
            return OpCodeErrorReturn(zaOpCode);
        }

        private static int ExceptionError(int zaOpCode)
        {
            // 5 marks an exception thrown while running an op.
            ObjectManagement.Instance.SetRegexpErrno(5);
            return OpCodeErrorReturn(zaOpCode);
        }

        [CBLRoutine("C$REGEXP", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaOpCode // parameter 1
        )
        {
            try {
                // With only an op code, the valid ops are 1 and 20.
                switch (zaOpCode) {
                    case 1:
                        return C_REGEXP_1_GET_LEVEL();
                    case 20:
                        return C_REGEXP_20_LAST_ERROR();
                    default:
                        return OpCodeError(zaOpCode);
                }
            }
            catch {
                return ExceptionError(zaOpCode);
            }
        }

        [CBLRoutine("C$REGEXP", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaOpCode // parameter 1
        ,[CBLRoutineParam("REG-EXPR", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaRegExpr // parameter 2
        )
        {
            try {
                if (zaOpCode == 2) {
                    return C_REGEXP_2_COMPILE(zaRegExpr);
                }

                return OpCodeError(zaOpCode);
            }
            catch {
                return ExceptionError(zaOpCode);
            }
        }

        [CBLRoutine("C$REGEXP", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaOpCode // parameter 1
        ,[CBLRoutineParam("HANDLE", TypeName="BINARY-LONG SIGNED")] [ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaHandle // parameter 2
        )
        {
            try {
                switch (zaOpCode) {
                    case 4:
                        return C_REGEXP_4_RELEASE_MATCH(zaHandle);
                    case 5:
                        return C_REGEXP_5_RELEASE(zaHandle);
                    case 6:
                        return C_REGEXP_6_NUMGROUPS(zaHandle);
                    default:
                        return OpCodeError(zaOpCode);
                }
            }
            catch {
                return ExceptionError(zaOpCode);
            }
        }

        [CBLRoutine("C$REGEXP", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaOpCode // parameter 1
        ,[CBLRoutineParam("REG-EXPR", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaRegExpr // parameter 2
        ,[CBLRoutineParam("FLAGS", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaFlags // parameter 3
        )
        {
            try {
                if (zaOpCode == 2) {
                    return C_REGEXP_2_COMPILE(zaRegExpr, zaFlags);
                }

                return OpCodeError(zaOpCode);
            }
            catch {
                return ExceptionError(zaOpCode);
            }
        }

        [CBLRoutine("C$REGEXP", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaOpCode // parameter 1
        ,[CBLRoutineParam("MATCH-HANDLE", TypeName="BINARY-LONG SIGNED")] [ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaMatchHandle // parameter 2
        ,[CBLRoutineParam("SUB-PATTERNS", TypeName="BINARY-LONG SIGNED")] [ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaGroup // parameter 3
        ,[CBLRoutineParam("IDX-START", TypeName="BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] ref int zaIdxStart // parameter 4
        ,[CBLRoutineParam("IDX-END", TypeName="BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] ref int zaIdxEnd // parameter 5
        )
        {
            try {
                if (zaOpCode == 7) {
                    // IDX-START and IDX-END arrive by reference but are passed as out parameters,
                    // so op 7 sets them to 0 before any check can fail.
                    return C_REGEXP_7_GETMATCH(zaMatchHandle, zaGroup, out zaIdxStart, out zaIdxEnd);
                }

                return OpCodeError(zaOpCode);
            }
            catch {
                return ExceptionError(zaOpCode);
            }
        }

        [CBLRoutine("C$REGEXP", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaOpCode // parameter 1
        ,[CBLRoutineParam("REG-EXPR-HANDLE", TypeName="BINARY-LONG SIGNED")] [ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaRegExprHandle // parameter 2
        ,[CBLRoutineParam("SEARCH-STRING", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaString // parameter 3
        ,[CBLRoutineParam("SEARCH-LENGTH", TypeName="BINARY-LONG SIGNED")] [ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaLength // parameter 4
        ,[CBLRoutineParam("MATCH-START", TypeName="BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] ref int zaMatchStart // parameter 5
        ,[CBLRoutineParam("MATCH-END", TypeName="BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] ref int zaMatchEnd // parameter 6
        )
        {
            try {
                if (zaOpCode == 3) {
                    return C_REGEXP_3_MATCH(zaRegExprHandle, zaString, zaLength, out zaMatchStart, out zaMatchEnd);
                }

                return OpCodeError(zaOpCode);
            }
            catch {
                return ExceptionError(zaOpCode);
            }
        }

        public static void __Cancel() { }

        private static int C_REGEXP_1_GET_LEVEL()
        {
            ObjectManagement.Instance.SetRegexpErrno(0);
            return 3;
        }

        private static int C_REGEXP_20_LAST_ERROR()
        {
            return ObjectManagement.Instance.GetRegexpErrno();
        }

        private static int C_REGEXP_2_COMPILE([COBOLData("{;82;;1;;;400}")] COBOLData zaRegExpr)
        {
            return C_REGEXP_2_COMPILE(zaRegExpr, 0);
        }

        private static int C_REGEXP_2_COMPILE([COBOLData("{;82;;1;;;400}")] COBOLData zaRegExpr, Int16 zaFlags)
        {
            RegexOptions regexOptions = RegexOptions.None;
            // Only bit 0 of FLAGS is read, and it turns on case-insensitive matching. The
            // one-argument compile passes 0.
            if ((zaFlags & 0x01) != 0) {
                regexOptions |= RegexOptions.IgnoreCase;
            }

            string sPattern = Commons.CblToStr(zaRegExpr, true);
            Regex  reg = null ;
            try {
                reg = new Regex(sPattern, regexOptions);
            }
            catch(ArgumentException) {

                // An invalid pattern makes the Regex constructor throw ArgumentException. This is
                // reported as error 5 with status -1, and no handle is registered.
                ObjectManagement.Instance.SetRegexpErrno(5);
                return -1;
            }
            ObjectManagement.Instance.SetRegexpErrno(0);
            // The returned handle identifies the Regex for ops 3 and 5.
            return ObjectManagement.Instance.SetObject(ObjectManagement.ObjectType.REGEX, reg);
        }

        private static int C_REGEXP_3_MATCH(int zaRegExprHandle, [COBOLData("{;82;;1;;;400}")] COBOLData zaString, int zaLength, out int zaMatchStart, out int zaMatchEnd)
        {
            zaMatchStart = zaMatchEnd = 0;
            // A handle that is unknown or that does not refer to a Regex fails the type pattern
            // and gives error 11.
            if (!(ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.REGEX, zaRegExprHandle) is Regex reg)) {
                ObjectManagement.Instance.SetRegexpErrno(11);
                return -1;
            }

            string sString = Commons.CblToStr(zaString, true);
            int iLen = zaLength;
            // SEARCH-LENGTH 0 means the whole converted string. Any other value counts characters
            // and must lie between 1 and the string's length, so "ABC" with length 5 gives error
            // 12.
            if (iLen == 0) {
                iLen = sString.Length;
            }
            else if (iLen < 0 || sString.Length < iLen) {
                // a least this check is required to prevent an exception in C# Regex.Match()
                ObjectManagement.Instance.SetRegexpErrno(12);
                return -1;
            }

            Match ma = null ;
            ma = reg.Match(sString, 0, iLen);
              // No match sets error 14 and returns -1, and no match handle is created.
              if (ma == null || !ma.Success) {
                ObjectManagement.Instance.SetRegexpErrno(14);
                return -1;
            }

            // Character indexes become 1-based byte positions by encoding the text with
            // Commons.StrToBytes. A 3-byte prefix and a 2-byte match give MATCH-START 4 and
            // MATCH-END 6, one past the last matched byte.
            string sPrevious = sString.Substring(0, ma.Index);
            zaMatchStart = Commons.StrToBytes(sPrevious).Length + 1;
            zaMatchEnd = zaMatchStart + Commons.StrToBytes(ma.ToString()).Length;
            ObjectManagement.Instance.SetRegexpErrno(0);
            // The Match object itself is stored, so ops 6 and 7 can read its groups until op 4
            // releases it.
            return ObjectManagement.Instance.SetObject(ObjectManagement.ObjectType.MATCH, ma);
        }

        private static int C_REGEXP_4_RELEASE_MATCH(int zaMatchHandle)
        {
            // reason why it checks if Match object exists is,
            // When the Exec is finished abnormally, the program may solve by cancelling this library and retry the Exec.
            // In this case, if the application releases objects at the end of the execution by this subroutine,
            // an illegal call to the Match method occurs due to handle inconsistency that occurred when cancelled.
            // Therefore only check if the Match object exists.

            if (ObjectManagement.Instance.DelObject(ObjectManagement.ObjectType.MATCH, zaMatchHandle) == false) {
                ObjectManagement.Instance.SetRegexpErrno(11);
                return 1;
            }
            ObjectManagement.Instance.SetRegexpErrno(0);
            return 0;
        }

        private static int C_REGEXP_5_RELEASE(int zaRegExprHandle)
        {
            // Returns status 1 with error 11 when no REGEX object has this handle.
            if (ObjectManagement.Instance.DelObject(ObjectManagement.ObjectType.REGEX, zaRegExprHandle) == false) {
                ObjectManagement.Instance.SetRegexpErrno(11);
                return 1;
            }
            ObjectManagement.Instance.SetRegexpErrno(0);
            return 0;
        }

        private static int C_REGEXP_6_NUMGROUPS(int zaMatchHandle)
        {
            if (!(ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.MATCH, zaMatchHandle) is Match m)) {
                ObjectManagement.Instance.SetRegexpErrno(11);
                return GETMATCH_ERROR;
            }

            ObjectManagement.Instance.SetRegexpErrno(0);
            // Groups.Count includes group 0, the whole match, so subtracting 1 gives the number of
            // sub-patterns: the pattern (a)(b) gives 3 - 1 = 2.
            return m.Groups.Count -1;
        }

        /// <summary>
        /// Group 0 here is the first sub-pattern, which is why 1 is added to the index. Offsets are
        /// 1-based bytes measured from the start of the searched string, as the match's are.
        /// </summary>
        private static int C_REGEXP_7_GETMATCH(int zaMatchHandle, int zaGroup, out int zaIdxStart, out int zaIdxEnd)
        {
            zaIdxStart = zaIdxEnd = 0;
            if (!(ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.MATCH, zaMatchHandle) is Match m)) {
                ObjectManagement.Instance.SetRegexpErrno(11);
                return GETMATCH_ERROR;
            }

            int iGroup = zaGroup + 1;
            // Valid SUB-PATTERNS values run from 0 to the op 6 count minus 1. With 2 sub-patterns,
            // 1 maps to group 2, while 2 fails with error 12.
            if (zaGroup < 0 || m.Groups.Count -1 < iGroup) {
                ObjectManagement.Instance.SetRegexpErrno(12);
                return GETMATCH_ERROR;
            }

            // "$`" is the searched text before the match.
            string sPrevious = m.Result("$`") + m.ToString().Substring(0, m.Groups[iGroup].Index - m.Index);
            // The prefix is the text before the match plus the part of the match before the group.
            // For example, pattern a(b) on "xab" gives prefix "xa", so SUB-PATTERNS 0 yields
            // IDX-START 3 and IDX-END 4.
            zaIdxStart = Commons.StrToBytes(sPrevious).Length + 1;
            zaIdxEnd = zaIdxStart + Commons.StrToBytes(m.Groups[iGroup].ToString()).Length;
            ObjectManagement.Instance.SetRegexpErrno(0);
            return GETMATCH_SUCCESS;
        }
    }
}
