using System;
using System.Text;
using System.Runtime;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.Intrinsics;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// This module contains the code to get a Unicode code value of a character.
    /// </summary>
    public sealed class Unicode
    {
        /// <summary>
        /// Double-byte space value.
        /// </summary>
        private const Char ZCUCSNSP = (Char) 0x3000;

        /// <summary>
        /// Single byte space value.
        /// </summary>
        private const Char ZCUCSASP = (Char) 0x20;

        /// <summary>
        /// Value specifying Japanese characters in the working/unsigned value conversion library from the compiler.
        /// </summary>
        private const UInt32 ZCJAPAN = 0x80;

        /// <summary>
        /// Value specifying "remaining alphanumeric data is spaces" in working/unsigned value conversion library from the compiler.
        /// </summary>
        private const UInt32 ZCJBLNK = 0x40;

        /// <summary>
        /// Invalid code page.
        /// </summary>
        private const String ZCINVCP = "INV-CODEPAGE";

        /// <summary>
        /// Invalid encode.
        /// </summary>
        private const String ZCINVEN = "INV-ENCODE";

        /// <summary>
        /// Invalid char.
        /// </summary>
        private const String ZCINVCHR = "INV-CHAR";

        /// <summary>
        /// Value specifying "one byte extension from SJIS to Shift_JIS" in working/unsigned value conversion library from the compiler.
        /// </summary>
        private const UInt32 ZCJHALF = 0x40;

        /// <summary>
        /// Private constructor to prevent the class being constructed.
        /// </summary>
        private Unicode()
        {
        }

        /// <summary>
        /// Converts a UTF-16 encoded COBOLData buffer to the corresponding UTF-8 encoded COBOLData buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL UTF-16 buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL UTF-8 buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8UTF8(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            Byte[] ibuf;
            Int32 ioff;
            Byte[] obuf;
            Int32 ooff;
            Byte[] overflowBuf;
            Int32 actualLength;

            // A zero input length returns before either buffer is read, so callers may pass an
            // empty or unset input for a zero-length field.
            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }

            // Set input buffer
            ibuf = zaindat.Block;
            ioff = zaindat.Offset;

            // Set output buffer
            obuf = zaoutdat.Block;
            ooff = zaoutdat.Offset;

            // The UTF-16 input is read as little-endian (Encoding.Unicode), and zainlen counts
            // bytes, not characters. For example, "ABC" is 6 input bytes and becomes 3 UTF-8
            // bytes.
            overflowBuf = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, ibuf, ioff, zainlen);
            actualLength = overflowBuf.Length;
            // zacnvlna reports the converted byte count, not the padded field length. With "ABC"
            // and zaoutlen 5, two spaces are written after the 3 bytes and zacnvlna stays 3.
            zacnvlna = actualLength;
            if (actualLength == 0) {
                return;
            }
            // Only a longer target is padded. An equal or shorter target receives the first
            // zaoutlen converted bytes, cut byte by byte, and zacnvlna is capped to zaoutlen.
            if (zaoutlen > actualLength) {
                if (actualLength > 0) {
                    ByteBlock.Copy(obuf, ooff, overflowBuf, 0, actualLength);
                }
                // Padding uses single-byte ASCII spaces, which are valid one-byte UTF-8
                // characters, so the field stays readable as UTF-8.
                ByteBlock.Set(obuf, ooff + actualLength, (Byte)' ', (zaoutlen - actualLength));
            } else {
                ByteBlock.Copy(obuf, ooff, overflowBuf, 0, zaoutlen);
                zacnvlna = zaoutlen;
            }
        }

        /// <summary>
        /// Converts a UTF-16 encoded buffer to the corresponding UTF-8 encoded COBOLData buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL UTF-16 buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes (2*number of chars).
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL UTF-8 buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8UTF8(ProgramControl.ILI zaili, ref Char zaindat, Int32 zainlen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            COBOLData indata;

            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }
            // Wraps the char in a COBOLData so the COBOLData overload does the conversion and
            // padding. That keeps both entry points on one set of rules.
            indata = new COBOLData(BitConverter.GetBytes(zaindat), 0, zainlen);
            JMP8UTF8(zaili, indata, zainlen, zaoutdat, zaoutlen, out zacnvlna);
        }

        /// <summary>
        /// Converts a UTF8 encoded COBOLData buffer to the corresponding UTF-16 encoded COBOLData buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL UTF-8 buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL UTF-16 buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8UCS2(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            Byte[] ibuf;
            Int32 ioff;
            Byte[] obuf;
            Int32 ooff;
            Byte[] overflowBuf;
            Int32 actualLength;
            Char[] spaces;

            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }

            // Set input buffer
            ibuf = zaindat.Block;
            ioff = zaindat.Offset;

            // Set output buffer
            obuf = zaoutdat.Block;
            ooff = zaoutdat.Offset;

            // The output is little-endian UTF-16, two bytes per BMP character. For example, 3
            // UTF-8 bytes "ABC" become 6 output bytes.
            overflowBuf = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, ibuf, ioff, zainlen);
            actualLength = overflowBuf.Length;
            zacnvlna = actualLength;
            if (actualLength == 0) {
                return;
            }
            if (zaoutlen > actualLength) {
                if (actualLength > 0) {
                    ByteBlock.Copy(obuf, ooff, overflowBuf, 0, actualLength);
                }


                // This decode only produces a char array sized to the pad area. Its contents are
                // overwritten below. For an even pad length of n bytes it holds n/2 chars; for
                // example, zaoutlen 10 with 6 converted bytes gives 2 pad chars.
                spaces = Encoding.Unicode.GetChars(obuf,ooff + actualLength, zaoutlen - actualLength);
                // LIABASP chooses the pad character. When set, the pad is the single-byte-width
                // space U+0020; otherwise it is the ideographic space U+3000. Either one takes two
                // bytes in UTF-16.
                if (zaili.ILILIAA.LIABASP == true) {
                    ByteBlock.Set(spaces,0,ZCUCSASP,spaces.Length);
                } else {
                    ByteBlock.Set(spaces, 0, ZCUCSNSP, spaces.Length);
                }
                // Buffer.ByteLength gives the pad in bytes (chars * 2), so the copy fills exactly
                // the gap between the converted text and zaoutlen.
                ByteBlock.Copy(obuf, ooff + actualLength, spaces, 0, Buffer.ByteLength(spaces));
            } else {
                // Truncation is byte-wise, and zacnvlna is capped to zaoutlen as in the UTF-8
                // routine.
                ByteBlock.Copy(obuf, ooff, overflowBuf, 0, zaoutlen);
                zacnvlna = zaoutlen;
            }
        }

        /// <summary>
        /// Converts a buffer of arbitrary code page characters to the corresponding UTF8 or UTF16 encoded COBOLData buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL arbitrary code page buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zaininf">
        /// Bitmap of input data (nat-category, Blank check and Japanese code system)
        /// </param>
        /// <param name="zacodepg">
        /// Code page for the input data.
        /// </param>
        /// <param name="zacdpgln">
        /// Length of the code page for the input data.
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL UTF-8 or UTF-16 buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CUNI(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, UInt32 zaininf, COBOLData zacodepg, Int32 zacdpgln, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            Byte[] ibuf;
            Int32 ioff;
            Byte[] obuf;
            Int32 ooff;
            Int32 cvlen = 0;
            String cpstr;
            Encoding icodepg;
            Encoding ocodepg;
            Byte[] realoutdat = null;
            Int32 i;

            if (zainlen == 0)
            {
                zacnvlna = 0;
                return;
            }

            cpstr = null;

            // Set code pages.
            icodepg = null;
            ocodepg = null;

            // Set input buffer
            ibuf = zaindat.Block;
            ioff = zaindat.Offset;

            // Set output buffer
            obuf = zaoutdat.Block;
            ooff = zaoutdat.Offset;

            // A zero code page length means no code page was named, so the runtime default
            // encoding is used. A named code page is resolved below.
            if (zacdpgln == 0)
            {
                // Code page is just a default, so get current codepage from current culture.
                try
                {
#pragma warning disable 618
                    // The exception fallbacks make any unmappable byte throw during conversion.
                    // That throw is caught and reported as INV-CHAR instead of being silently
                    // replaced.
                    icodepg = Encoding.GetEncoding(Pelvitia.COBOL.Runtime.Environment.Encoding.Default.CodePage, new EncoderExceptionFallback(), new DecoderExceptionFallback());
#pragma warning restore 618
                }
                catch (Exception wex)
                {
                    // Did not recognise this code page as specified in the registry or codepage environment variable.
                    String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCP };
                    String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                    ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
                }
            }
            else
            {
                // Strip off trailing spaces.

                // Set cpstr to record read from file without trailing spaces *** NOTE: Have to assume ASCII here.
                for (i = zacdpgln; i > 0 && zacodepg.Block[zacodepg.Offset + i - 1] == 0x20; i--) { }
                cpstr = Encoding.ASCII.GetString(zacodepg.Block, zacodepg.Offset, i);
                try
                {
                    // The trimmed text is tried first as an encoding name.
                    icodepg = Encoding.GetEncoding(cpstr, new EncoderExceptionFallback(), new DecoderExceptionFallback());
                }
                catch
                {
                    try
                    {
#pragma warning disable 618
                        // If the name is not recognised, the whole untrimmed field is parsed as a
                        // numeric code page. Convert.ToInt32 accepts surrounding whitespace, so
                        // trailing blanks in the field do not block a value such as "932".
                        icodepg = Encoding.GetEncoding(Convert.ToInt32(zaili.ILILIAA.LIAENCODING_X.GetString(zacodepg.Block, zacodepg.Offset, zacodepg.Length)), new EncoderExceptionFallback(), new DecoderExceptionFallback());
#pragma warning restore 618
                    }
                    catch (Exception wex)
                    {
                        // Did not recognise this code page as specified in the registry or codepage environment variable.
                        String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCP };
                        String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                        ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
                    }
                }                
            }

            // Set the code page to convert to.
            if ((zaininf & Unicode.ZCJAPAN) != 0)
            {
                ocodepg = Encoding.Unicode;
            }
            else
            {
                ocodepg = Encoding.UTF8;
            }
            
            try
            {
                // Fallback exceptions raised by the chosen encodings surface here and are reported
                // as INV-CHAR. Any other failure goes to the general abend with code 9999.
                realoutdat = Encoding.Convert(icodepg, ocodepg, ibuf, ioff, zainlen);

                cvlen = realoutdat.Length;
            }
            catch (EncoderFallbackException wex)
            {
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            }
            catch (DecoderFallbackException wex)
            {
                // Did not recognise the character from the local codepage.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            } catch (Exception wex)
            {
                // Serious dangerous problem trying to convert.
                ProgramControl.Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 9999, null, wex);
            }
            if (cvlen == 0)
            {
                // Converted nothing so return
                zacnvlna = 0;
                return;
            }

            // The output is never truncated or padded. A converted result longer than zaoutlen
            // ends in an INV-ENCODE abend, and bytes past cvlen in a longer target are left as
            // they were.
            if (zaoutlen < cvlen)
            {
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVEN };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, null, emergencymessageparameters);         
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
            }

            // This applies only to Japanese data from Shift_JIS (code page 932) when the
            // remaining-blanks flag is clear.
            if ((zaininf & Unicode.ZCJAPAN) != 0 && (zaininf & Unicode.ZCJBLNK) == 0
                && icodepg.CodePage == 932)
            {
                // Replace trailing double-byte spaces with single-byte spaces.
                for (i = cvlen; i >= 2; i -= 2)
                {
                    if (realoutdat[i - 2] != 0x00 || realoutdat[i - 1] != 0x30) break;
                    realoutdat[i - 2] = 0x20;
                    realoutdat[i - 1] = 0x00;
                }
            }

            ByteBlock.Copy(obuf, ooff, realoutdat, 0, cvlen);

            // zacnvlna is the full converted length, which the check above keeps within zaoutlen.
            zacnvlna = cvlen;
        }

        /// <summary>
        /// Converts a buffer of arbitrary code page characters to the corresponding UTF8 or UTF16 encoded COBOLData buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// Arbitrary code page buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes (chars * 2).
        /// </param>
        /// <param name="zaininf">
        /// Bitmap of input data (nat-category, Blank check and Japanese code system)
        /// </param>
        /// <param name="zacodepg">
        /// Code page for the input data.
        /// </param>
        /// <param name="zacdpgln">
        /// Length of the code page for the input data.
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL UTF-8 or UTF-16 buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CUNI(ProgramControl.ILI zaili, ref Char zaindat, Int32 zainlen, UInt32 zaininf, COBOLData zacodepg, Int32 zacdpgln, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            COBOLData indata;

            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }
            // Routed through the COBOLData overload so code page lookup, blank handling and abends
            // follow the same rules.
            indata = new COBOLData(BitConverter.GetBytes(zaindat), 0, zainlen);
            JMP8CUNI(zaili, indata, zainlen, zaininf, zacodepg, zacdpgln, zaoutdat, zaoutlen, out zacnvlna);
        }
        
        /// <summary>
        /// Converts UTF buffer to buffer of arbitrary code page characters up to the relevant number of characters. 
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL UTF-8 or UTF-16 buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zaininf">
        /// Bitmap of input data (nat-category, Blank check and Japanese code system)
        /// </param>
        /// <param name="zacodepg">
        /// Code page for the output data.
        /// </param>
        /// <param name="zacdpgln">
        /// Length of the code page for the output data.
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL arbitrary code page buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CACP(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, UInt32 zaininf, COBOLData zacodepg, Int32 zacdpgln, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            Byte[] ibuf;
            Int32 ioff;
            Byte[] obuf;
            Int32 ooff;
            Int32 cvlen = 0;
            String cpstr;
            Encoding icodepg;
            Encoding ocodepg;
            Byte[] realoutdat = null;
            Int32 i;
            Byte[] inBytes;
            Int32 ciskipped;

            if (zainlen == 0)
            {
                zacnvlna = 0;
                return;
            }

            cpstr = null;

            // Set code pages.
            icodepg = null;
            ocodepg = null;

            // Set input buffer
            ibuf = zaindat.Block;
            ioff = zaindat.Offset;

            // Set output buffer
            obuf = zaoutdat.Block;
            ooff = zaoutdat.Offset;

            // With no code page named, the default encoding becomes the output code page. Here the
            // UTF form is always the input.
            if (zacdpgln == 0)
            {
                // Code page is just a default, so get current codepage from current culture.
                try
                {
#pragma warning disable 618
                            ocodepg = Encoding.GetEncoding(Pelvitia.COBOL.Runtime.Environment.Encoding.Default.CodePage, new EncoderExceptionFallback(), new DecoderExceptionFallback());
#pragma warning restore 618
                }
                catch (Exception wex)
                {
                    // Did not recognise this code page as specified in the registry or codepage environment variable.
                    String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCP };
                    String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                    ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
                }
            }
            else
            {
                // Strip off trailing spaces.

                // Set cpstr to record read from file without trailing spaces *** NOTE: Have to assume ASCII here.
                for (i = zacdpgln; i > 0 && zacodepg.Block[zacodepg.Offset + i - 1] == 0x20; i--) { }
                cpstr = Encoding.ASCII.GetString(zacodepg.Block, zacodepg.Offset, i);
                try
                {
                    // The name is tried first, then the untrimmed field as a number, matching the
                    // lookup order in JMP8CUNI.
                    ocodepg = Encoding.GetEncoding(cpstr, new EncoderExceptionFallback(), new DecoderExceptionFallback());
                }
                catch
                {
                    try
                    {
#pragma warning disable 618
                        ocodepg = Encoding.GetEncoding(Convert.ToInt32(zaili.ILILIAA.LIAENCODING_X.GetString(zacodepg.Block, zacodepg.Offset, zacodepg.Length)), new EncoderExceptionFallback(), new DecoderExceptionFallback());
#pragma warning restore 618
                    }
                    catch (Exception wex)
                    {
                        // Did not recognise this code page as specified in the registry or codepage environment variable.
                        String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCP };
                        String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                        ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
                    }
                }
            }

            // Set the code page to convert from.
            if ((zaininf & Unicode.ZCJAPAN) != 0)
            {
                icodepg = Encoding.Unicode;
            }
            else
            {
                icodepg = Encoding.UTF8;
            }

            // Convert
            inBytes = new Byte[zainlen];
            ByteBlock.Copy(inBytes, 0, ibuf, ioff, zainlen);

            ciskipped = 0;
            // This does not depend on the remaining-blanks flag. Any Japanese input bound for
            // Shift_JIS has its trailing spaces widened.
            if ((zaininf & Unicode.ZCJAPAN) != 0 && ocodepg.CodePage == 932) // Shift_JIS
            {
                // Replace trailing single-byte spaces with double-byte spaces.
                for (i = zainlen; i >= 2; i -= 2)
                {
                    if (inBytes[i - 2] != 0x20 || inBytes[i - 1] != 0x00) break;
                    inBytes[i - 2] = 0x00;
                    inBytes[i - 1] = 0x30;
                }
                ciskipped = zainlen - i;
            }

            try
            {
                // Conversion covers the whole copied input, trailing blanks included.
                realoutdat = Encoding.Convert(icodepg, ocodepg, inBytes);
                cvlen = realoutdat.Length;
            }
            catch (EncoderFallbackException wex)
            {
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            } catch (DecoderFallbackException wex)
            {
                // Did not recognise the character from the local codepage.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            } catch (Exception wex)
            {
                // Serious dangerous problem trying to convert.
                ProgramControl.Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 9999, null, wex);
            }
            if (cvlen == 0)
            {
                zacnvlna = 0;
                return;
            }

            // For Japanese data without the blanks flag, the output byte count must equal the
            // UTF-16 byte count, meaning every character must become a two-byte character. For
            // example, "ＡＢ" is 4 bytes in and 4 out and passes, while "AB" gives 2 out of 4 and
            // abends with INV-CHAR.
            if ((zaininf & Unicode.ZCJAPAN) != 0 && (zaininf & Unicode.ZCJBLNK) == 0
                && cvlen != zainlen)
            {
                // It may be treated as an abend error.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, null, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
            }

            // As in JMP8CDSP, a short target gets the first zaoutlen bytes.
            ByteBlock.Copy(obuf, ooff, realoutdat, 0, Math.Min(cvlen, zaoutlen));

            // Nat-category support
            zacnvlna = cvlen;
            // With the blanks flag set, the widened trailing spaces are left out of the reported
            // length. In the example above, zacnvlna is reduced by 4 bytes.
            if ((zaininf & Unicode.ZCJAPAN) != 0 && (zaininf & Unicode.ZCJBLNK) != 0)
            {
                zacnvlna = zacnvlna - ciskipped;
            }
        }

        /// <summary>
        /// Converts UTF buffer to buffer of arbitrary code page characters up to the relevant number of characters. 
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL UTF-8 or UTF-16 buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zaininf">
        /// Bitmap of input data (nat-category, Blank check and Japanese code system)
        /// </param>
        /// <param name="zacodepg">
        /// Code page for the output data.
        /// </param>
        /// <param name="zacdpgln">
        /// Length of the code page for the output data.
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL arbitrary code page buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CACP(ProgramControl.ILI zaili, ref Char zaindat, Int32 zainlen, UInt32 zaininf, COBOLData zacodepg, Int32 zacdpgln, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            COBOLData indata;

            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }
            // Routed through the COBOLData overload so the same Shift_JIS space handling and
            // length checks apply.
            indata = new COBOLData(BitConverter.GetBytes(zaindat), 0, zainlen);
            Unicode.JMP8CACP(zaili, indata, zainlen, zaininf, zacodepg, zacdpgln, zaoutdat, zaoutlen, out zacnvlna);
        }

        /// <summary>
        /// Converts National buffer to buffer of default code page characters up to the relevant number of characters. 
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL national buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zachgdat">
        /// Replacement string for unmappable input characters
        /// </param>
        /// <param name="zachglen">
        /// Replacement string length
        /// </param>
        /// <param name="zaoutdat">
        /// Default COBOL code page buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CDSP(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, COBOLData zachgdat, Int32 zachglen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            Int32 cvlen = 0;
            Encoding icodepg;
            Encoding ocodepg;
            Byte[] realoutdat = null;
            Int32 i;
            EncoderFallback fallback;
            DecoderFallback dfallback;

            if (zainlen == 0)
            {
                zacnvlna = 0;
                return;
            }

            // Drops trailing national blanks two bytes at a time, matching LIABLKN[0] then
            // LIABLKN[1]. For example, zainlen 6 with the last pair blank leaves i = 4.
            for (i = zainlen; i > 0; i -= 2)
            {
                if (zaindat.Block[zaindat.Offset + i - 1] != zaili.ILILIAA.LIABLKN[1]
                    || zaindat.Block[zaindat.Offset + i - 2] != zaili.ILILIAA.LIABLKN[0])
                {
                    break;
                }
            }
            // A field that is entirely national blanks converts to nothing. zacnvlna is set to 0
            // and the output is not touched.
            if (i <= 0)
            {
                zacnvlna = 0;
                return;
            }

            // Set code pages.
            icodepg = null;
            ocodepg = null;

            // A zero replacement length makes unmappable characters abend. Otherwise each
            // unmappable character becomes the replacement text, decoded from the alphanumeric
            // encoding.
            if (zachglen == 0)
            {
                fallback = new EncoderExceptionFallback();
                dfallback = new DecoderExceptionFallback();
            }
            else
            {
                String replace_string = zaili.ILILIAA.LIAENCODING_X.GetString(zachgdat.Block, zachgdat.Offset, zachglen);
                fallback = new EncoderReplacementFallback(replace_string);
                dfallback = new DecoderReplacementFallback(replace_string);
            }

            // Both directions use the same fallbacks: national encoding in and alphanumeric
            // encoding out.
            try {
                // Input code page.
                icodepg = Encoding.GetEncoding(zaili.ILILIAA.LIAENCODING_N.CodePage, fallback, dfallback);
                // Output code page.
                ocodepg = Encoding.GetEncoding(zaili.ILILIAA.LIAENCODING_X.CodePage, fallback, dfallback);
            } catch (Exception wex) {
                // Did not recognise this code page as specified in the registry or codepage environment variable.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCP };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
            }

            realoutdat = null;
            try {
                // Only the first i bytes are converted, so trailing blanks never reach the output.
                realoutdat = Encoding.Convert(icodepg, ocodepg, zaindat.Block, zaindat.Offset, i);
                cvlen = realoutdat.Length;
            }

            catch (EncoderFallbackException wex){
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            }
            catch (DecoderFallbackException wex){
                // Did not recognise the character from the national codepage.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            } catch (Exception wex){
                // Serious dangerous problem trying to convert.
                ProgramControl.Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 9999, null, wex);
            }
            if (cvlen == 0) {
                // Zeroise just in case.
                zacnvlna = 0;
                return;
            }
            // A short target gets the first zaoutlen bytes. zacnvlna still reports cvlen in that
            // case, so it can exceed zaoutlen.
            if (zaoutlen >= cvlen) {
                // Zero out character should have been done by calling caller
                ByteBlock.Copy(zaoutdat.Block, zaoutdat.Offset, realoutdat, 0, cvlen);
            } else {
                ByteBlock.Copy(zaoutdat.Block, zaoutdat.Offset, realoutdat, 0, zaoutlen);
            }
            zacnvlna = cvlen;
        }

        /// <summary>
        /// Converts National buffer to buffer of default code page characters up to the relevant number of characters. 
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// COBOL national buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zachgdat">
        /// Replacement string for unmappable input characters
        /// </param>
        /// <param name="zachglen">
        /// Replacement string length
        /// </param>
        /// <param name="zaoutdat">
        /// Default COBOL code page buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CDSP(ProgramControl.ILI zaili, ref Char zaindat, Int32 zainlen, COBOLData zachgdat, Int32 zachglen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            COBOLData indata;

            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }
            indata = new COBOLData(BitConverter.GetBytes(zaindat), 0, zainlen);
            JMP8CDSP(zaili, indata, zainlen, zachgdat, zachglen, zaoutdat, zaoutlen, out zacnvlna);
        }

        /// <summary>
        /// Converts a buffer of default code page characters to the corresponding National buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// Default Code Page class/alphanumeric buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zachgdat">
        /// Replacement string for unmappable input characters
        /// </param>
        /// <param name="zachglen">
        /// Replacement string length
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL national buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CNTN(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, COBOLData zachgdat, Int32 zachglen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            Int32 cvlen = 0;
            Encoding icodepg;
            Encoding ocodepg;
            Byte[] realoutdat = null;
            Int32 i;
            EncoderFallback fallback;
            DecoderFallback dfallback;

            if (zainlen == 0)
            {
                zacnvlna = 0;
                return;
            }
            
            // Drops trailing alphanumeric blanks one byte at a time against LIABLKX[0]. For
            // example, "AB  " with zainlen 4 leaves i = 2.
            for (i = zainlen; i > 0; i--)
            {
                if (zaindat.Block[zaindat.Offset + i - 1] != zaili.ILILIAA.LIABLKX[0])
                {
                    break;
                }
            }
            // An all-blank field converts to nothing and leaves the output untouched.
            if (i <= 0)
            {
                zacnvlna = 0;
                return;
            }

            // Set code pages.
            icodepg = null;
            ocodepg = null;

            if (zachglen == 0)
            {
                fallback = new EncoderExceptionFallback();
                dfallback = new DecoderExceptionFallback();
            }
            else
            {
                // The replacement text is read in the national encoding, and the same fallback
                // applies in both directions.
                String replace_string = zaili.ILILIAA.LIAENCODING_N.GetString(zachgdat.Block, zachgdat.Offset, zachglen);
                fallback = new EncoderReplacementFallback(replace_string);
                dfallback = new DecoderReplacementFallback(replace_string);
            }

            try {
                // Input code page.
#pragma warning disable 618
                icodepg = Encoding.GetEncoding(zaili.ILILIAA.LIAENCODING_X.CodePage, fallback, dfallback);
                // Output code page.
                ocodepg = Encoding.GetEncoding(zaili.ILILIAA.LIAENCODING_N.CodePage, fallback, dfallback);
#pragma warning restore 618
            } catch (Exception wex) {
                // Did not recognise this code page as specified in the registry or codepage environment variable.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCP };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);
            }

            realoutdat = null;
            try {
                // Only the first i non-blank bytes are converted.
                realoutdat = Encoding.Convert(icodepg, ocodepg, zaindat.Block, zaindat.Offset, i);
                cvlen = realoutdat.Length;
            }
            catch (EncoderFallbackException wex)
            {
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            }
            catch (DecoderFallbackException wex)
            {
                // Did not recognise the character from the local codepage.
                String[] emergencymessageparameters = new String[2] { "U", Unicode.ZCINVCHR };
                String cError = ProgramControl.COBOLMessage.JMP1MESS(zaili.ILIRCBA, 86, 0x00, wex, emergencymessageparameters);
                ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA, 86, cError);

            }
            catch (Exception wex)
            {
                // Serious dangerous problem trying to convert.
                ProgramControl.Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 9999, null, wex);
            }
            if (cvlen == 0)
            {
                // Zeroise just in case.
                zacnvlna = 0;
                return;
            }
            // As in JMP8CDSP, a short target gets the first zaoutlen bytes while zacnvlna reports
            // the full cvlen.
            if (zaoutlen >= cvlen)
            {
                // Zero out character should have been done by calling caller
                ByteBlock.Copy(zaoutdat.Block, zaoutdat.Offset, realoutdat, 0, cvlen);
            }
            else
            {
                ByteBlock.Copy(zaoutdat.Block, zaoutdat.Offset, realoutdat, 0, zaoutlen);
            }
            zacnvlna = cvlen;
        }

        /// <summary>
        /// Converts a buffer of default code page characters to the corresponding National buffer.
        /// </summary>
        /// <param name="zaili">
        /// Interlanguage interface.
        /// </param>
        /// <param name="zaindat">
        /// Default Code Page class/alphanumeric buffer.
        /// </param>
        /// <param name="zainlen">
        /// Input buffer length in bytes.
        /// </param>
        /// <param name="zachgdat">
        /// Replacement string for unmappable input characters
        /// </param>
        /// <param name="zachglen">
        /// Replacement string length
        /// </param>
        /// <param name="zaoutdat">
        /// COBOL national buffer.
        /// </param>
        /// <param name="zaoutlen">
        /// Output buffer length in bytes.
        /// </param>
        /// <param name="zacnvlna">
        /// Output buffer length in bytes written.
        /// </param>
        public static void JMP8CNTN(ProgramControl.ILI zaili, COBOLData zaindat, Int32 zainlen, ref Char zachgdat, Int32 zachglen, COBOLData zaoutdat, Int32 zaoutlen, out Int32 zacnvlna)
        {
            COBOLData tmpdata;

            if (zainlen == 0) {
                zacnvlna = 0;
                return;
            }
            // With no replacement string, an empty COBOLData is passed. The main overload then
            // picks exception fallbacks and never reads its block.
            if (zachglen == 0) {
                tmpdata = new COBOLData(null, 0, 0);
            } else {
                // The replacement char is wrapped as bytes so the main overload can read it as
                // national text.
                tmpdata = new COBOLData(BitConverter.GetBytes(zachgdat), 0, zachglen);
            }
            JMP8CNTN(zaili, zaindat, zainlen, tmpdata, zachglen, zaoutdat, zaoutlen, out zacnvlna);
        }
    }
}
