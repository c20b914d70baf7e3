using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.ExternalFileHandler;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Xunit;
using static Pelvitia.COBOL.Tests.File1;
using static Pelvitia.COBOL.Tests.KeyedFileTests;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// A user's external file handler, written as a user writes one against IHandler: it keeps
    /// each file's records in memory under the file name the runtime hands it, an indexed file's
    /// in the order of its first key, and logs the operations it gets and, at OPEN OUTPUT, how
    /// the runtime describes the file.
    /// </summary>
    public sealed class MemoryFileHandler : IHandler
    {
        internal static readonly List<string> Log = new List<string>();
        private static readonly Dictionary<string, List<byte[]>> files = new Dictionary<string, List<byte[]>>();
        private List<byte[]> records;
        private int next;

        public void HandleFileOpCode(OpCode opCode, FileControlDescriptor fcd)
        {
            Log.Add(opCode.ToString());
            fcd.UserFileStatus = FileStatusCodes.NormSuccessful;
            byte[] record = new byte[fcd.MaxRecordLength];
            Array.Copy(fcd.RecordArea.Block, fcd.RecordArea.Offset, record, 0, record.Length);
            switch (opCode)
            {
                case OpCode.OpenOutput:
                    Log.Add(fcd.FileOrganization + " " + fcd.RecordingMode + string.Concat((fcd.KeyDefinitions ?? new KeyDefinition[0])
                        .Select(k => " " + k.KeyFlags + string.Concat(k.KeyComponents.Select(c => " " + c.Offset + "/" + c.Length
                        + " " + ((int)c.Type).ToString("X2") + " " + c.Ordering)))));
                    files[fcd.FileName] = records = new List<byte[]>();
                    break;
                case OpCode.OpenInput:
                    next = 0;
                    if (!files.TryGetValue(fcd.FileName, out records)) fcd.UserFileStatus = FileStatusCodes.PermNotOptional;
                    break;
                case OpCode.Write:
                    int at = fcd.KeyDefinitions == null ? records.Count
                        : records.TakeWhile(r => string.CompareOrdinal(Key(fcd, r, 0), Key(fcd, record, 0)) < 0).Count();
                    if (fcd.KeyDefinitions != null && at < records.Count && Key(fcd, records[at], 0) == Key(fcd, record, 0))
                        fcd.UserFileStatus = FileStatusCodes.KeyDupKeyWrite;
                    else records.Insert(at, record);
                    break;
                case OpCode.ReadRnd:
                    next = records.FindIndex(r => Key(fcd, r, fcd.KeyOfReference) == Key(fcd, record, fcd.KeyOfReference));
                    if (next >= 0) goto case OpCode.Read;
                    fcd.UserFileStatus = FileStatusCodes.KeyNotExistStartRead;
                    next = records.Count;
                    break;
                case OpCode.Read:
                    if (next >= records.Count) fcd.UserFileStatus = FileStatusCodes.ReadAtEnd;
                    else Array.Copy(records[next], 0, fcd.RecordArea.Block, fcd.RecordArea.Offset, records[next++].Length);
                    break;
            }
        }

        private static string Key(FileControlDescriptor fcd, byte[] record, int keyno)
        {
            return string.Concat(fcd.KeyDefinitions[keyno].KeyComponents.Select(c => Encoding.ASCII.GetString(record, c.Offset, c.Length)));
        }
    }

    /// <summary>
    /// From a compiled program's OPEN: a file assigned with ",EXFH" goes to the external
    /// file handler the configuration names (a managed IHandler, or a native entry through the
    /// bridge f4fhexfh), one assigned with ",BTRV" to the Btrieve engine (stubs/W3BTRV7).
    /// </summary>
    public class ExternalFileTests : TestFolder
    {
        public ExternalFileTests()
        {
            MemoryFileHandler.Log.Clear();
        }

        private void ManagedHandler(string className)
        {
            Set("@CBR_EXFH_CLASS", className);
            Set("@CBR_EXFH_LOAD", typeof(MemoryFileHandler).Assembly.Location);
        }

        /// <summary>
        /// A user's native handler, built with gcc into the test folder: record sequential files
        /// of fixed length records, kept in the file the FCD names, with its FILE in the FCD's
        /// handle slot. Numbers in the FCD are big-endian; the bridge fills the pointer slots.
        /// </summary>
        private void NativeHandler(string entry)
        {
            File.WriteAllText(Path.Combine(Dir, "userexfh.c"), @"
#include <stdio.h>
#include <string.h>
int USEREXFH(unsigned char *op, unsigned char *fcd)
{
    FILE **file = (FILE **)(fcd + 152);
    unsigned char *record = *(unsigned char **)(fcd + 160);
    unsigned length = fcd[96] << 24 | fcd[97] << 16 | fcd[98] << 8 | fcd[99];
    char name[1024];
    memcpy(name, *(char **)(fcd + 168), fcd[54] << 8 | fcd[55]);
    name[fcd[54] << 8 | fcd[55]] = 0;
    fcd[0] = fcd[1] = '0';
    switch (op[1]) {
    case 0x00: if (!(*file = fopen(name, ""rb""))) fcd[0] = '3', fcd[1] = '5'; break;
    case 0x01: *file = fopen(name, ""wb""); break;
    case 0xF3: fwrite(record, 1, length, *file); break;
    case 0xF5: if (fread(record, 1, length, *file) != length) fcd[0] = '1'; break;
    case 0x80: fclose(*file); break;
    }
    return 0;
}");
            Process gcc = Process.Start(new ProcessStartInfo("gcc", "-shared -fPIC -o libuserexfh.so userexfh.c")
            {
                WorkingDirectory = Dir,
                UseShellExecute = false
            });
            gcc.WaitForExit();
            Assert.Equal(0, gcc.ExitCode);
            Set("@CBR_EXFH_API", entry);
            Set("@CBR_EXFH_LOAD", Path.Combine(Dir, "libuserexfh.so"));
        }

        /// <summary>A record sequential file of 8-byte records.</summary>
        private byte[] SequentialFile(string suffix)
        {
            return new FileDescription(FileDescription.Sequential, FMB1cm.FC2SQN, 8, 8, "SEQ-FILE", DD("seq.dat" + suffix)).Bytes;
        }

        /// <summary>OPEN OUTPUT, two WRITEs, CLOSE, OPEN INPUT, READ to AT END, CLOSE.</summary>
        private static List<string> WriteAndReadBack(byte[] fmb2)
        {
            var log = new List<string>();
            KeyedProgram.Procedure(fmb2, p =>
            {
                log.Add(p.Open(OUTPUT));
                foreach (string record in new[] { "REC1", "REC2" })
                {
                    p.Move(record);
                    log.Add(p.Run(WRITE));
                }
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(INPUT));
                log.Add(p.Run(READ) + " " + p.Text());
                log.Add(p.Run(READ) + " " + p.Text());
                log.Add(p.Run(READ));
                log.Add(p.Run(CLOSE));
            });
            return log;
        }

        /// <summary>
        /// The managed handler named by @CBR_EXFH_CLASS/@CBR_EXFH_LOAD gets the statements of
        /// a sequential and of an indexed file with the file described as FileInitialize reads
        /// the FMB2; its statuses and records reach the program's FILE STATUS and record area.
        /// </summary>
        [Fact]
        public void ManagedHandlerGetsTheProgramsStatements()
        {
            ManagedHandler(typeof(MemoryFileHandler).FullName);
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "00 REC1", "00 REC2", "10", "00" }, WriteAndReadBack(SequentialFile(",EXFH")));

            var log = new List<string>();
            byte[] fmb2 = IndexedDescription(FMB1cm.FC2DYN, 8, DD("idx.dat,EXFH"), (0, 4, false), (4, 4, true));
            KeyedProgram.Procedure(fmb2, p =>
            {
                log.Add(p.Open(OUTPUT));
                foreach (string record in new[] { "K003BBBB", "K001AAAA", "K002AAAA", "K001ZZZZ" })
                {
                    p.Move(record);
                    log.Add(p.Run(WRITE));
                }
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(INPUT));
                p.Move("K002");
                log.Add(p.Run(READ, KEYED, 0, 0) + " " + p.Text());
                log.Add(p.Run(READ) + " " + p.Text());
                p.Move("K009");
                log.Add(p.Run(READ, KEYED, 0, 0));
                p.Move("    BBBB");
                log.Add(p.Run(READ, KEYED, 0, 1) + " " + p.Text());
                log.Add(p.Run(CLOSE));
            });
            Assert.Equal(new[] { "00", "00", "00", "00", "22", "00", "00", "00 K002AAAA", "00 K003BBBB", "23", "00 K003BBBB", "00" }, log);
            Assert.Equal(new[] { "OpenOutput", "Sequential FixedLength", "Write", "Write", "Close", "OpenInput", "Read", "Read", "Read", "Close",
                "OpenOutput", "Indexed FixedLength Primary 0/4 00 0 Duplicates 4/4 00 DuplicatesInOrder", "Write", "Write", "Write", "Write", "Close",
                "OpenInput", "ReadRnd", "Read", "ReadRnd", "ReadRnd", "Close" }, MemoryFileHandler.Log);
        }

        /// <summary>
        /// The native handler named by @CBR_EXFH_API/@CBR_EXFH_LOAD is loaded through 018's
        /// kernel32 calls and called through JMP5CLEX; the file it wrote holds the records.
        /// </summary>
        [Fact]
        public void NativeHandlerGetsTheProgramsStatements()
        {
            NativeHandler("USEREXFH");
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "00 REC1", "00 REC2", "10", "00" }, WriteAndReadBack(SequentialFile(",EXFH")));
            Assert.Equal("REC1    REC2    ", File.ReadAllText(Path.Combine(Dir, "seq.dat")));
        }

        /// <summary>
        /// A handler class or entry that is not there: the OPEN fails with 90 and the handler
        /// library is let go.
        /// </summary>
        [Theory]
        [InlineData(true, "Pelvitia.COBOL.Tests.NoSuchHandler")]
        [InlineData(false, "NOSUCHENTRY")]
        public void HandlerThatCannotBeLoaded(bool managed, string name)
        {
            if (managed) ManagedHandler(name);
            else NativeHandler(name);
            string status = null;
            KeyedProgram.Procedure(SequentialFile(",EXFH"), p => status = p.Open(OUTPUT));
            Assert.Equal("90", status);
        }

        /// <summary>
        /// The key component a managed handler gets for a key segment's attribute code and flags
        /// (0x80 signed, 0x20 separate, 0x40 leading sign) is the type the native handler gets in
        /// its FCD for the same segment: binary, COMP-5, packed, display numeric, alphanumeric.
        /// </summary>
        [Theory]
        [InlineData(0x02, 0x80, KeyComponentType.Numeric | KeyComponentType.Signed | KeyComponentType.NonDisplay | KeyComponentType.Binary)]
        [InlineData(0x01, 0x00, KeyComponentType.Numeric | KeyComponentType.NonDisplay | KeyComponentType.Comp5)]
        [InlineData(0x08, 0x80, KeyComponentType.Numeric | KeyComponentType.Signed | KeyComponentType.NonDisplay | KeyComponentType.PackedDecimal)]
        [InlineData(0x0C, 0x00, KeyComponentType.Numeric)]
        [InlineData(0x0C, 0xA0, KeyComponentType.Numeric | KeyComponentType.Signed | KeyComponentType.TrailingSeparate)]
        [InlineData(0x0C, 0xC0, KeyComponentType.Numeric | KeyComponentType.Signed | KeyComponentType.Leading)]
        [InlineData(0x84, 0x00, (KeyComponentType)0)]
        public void KeyComponentTypes(byte attribute, byte flags, KeyComponentType type)
        {
            ManagedHandler(typeof(MemoryFileHandler).FullName);
            byte[] fmb2 = IndexedDescription(FMB1cm.FC2DYN, 8, DD("idx.dat,EXFH"), (0, 4, false));
            // the segment list follows the 8-byte extension head and the 16-byte key entry
            int segment = BitConverter.ToInt16(fmb2, 6) + 8 + 16;
            fmb2[segment + 4] = attribute;
            fmb2[segment + 6] = flags;
            KeyedProgram.Procedure(fmb2, p => p.Open(OUTPUT));
            Assert.Equal("Indexed FixedLength Primary 0/4 " + ((int)type).ToString("X2") + " 0", MemoryFileHandler.Log[1]);
        }

        /// <summary>Writes the records to a new indexed ,BTRV file (keys at 0 and, with duplicates, at 4).</summary>
        private string WriteBtrieve(byte access, params string[] records)
        {
            string ddname = DD("btrv.dat,BTRV");
            KeyedProgram.WriteAll(BtrieveDescription(access, ddname), records);
            return ddname;
        }

        private static byte[] BtrieveDescription(byte access, string ddname)
        {
            return IndexedDescription(access, 8, ddname, (0, 4, false), (4, 4, true));
        }

        /// <summary>
        /// An indexed ,BTRV file: WRITE (a duplicate key 22), READ by key, READ NEXT,
        /// REWRITE, a missing key (23), DELETE, READ by the alternate key, and the file read back
        /// by a second program's OPEN.
        /// </summary>
        [Fact]
        public void BtrieveIndexedFile()
        {
            string ddname = WriteBtrieve(FMB1cm.FC2DYN, "K003BBBB", "K001AAAA", "K002AAAA", "K004CCCC");
            var log = new List<string>();
            KeyedProgram.Procedure(BtrieveDescription(FMB1cm.FC2DYN, ddname), p =>
            {
                log.Add(p.Open(IO));
                p.Move("K001ZZZZ");
                log.Add(p.Run(WRITE));
                p.Move("K002");
                log.Add(p.Run(READ, KEYED, 0, 0) + " " + p.Text());
                log.Add(p.Run(READ) + " " + p.Text());
                p.Move("K003BXBX");
                log.Add(p.Run(REWRITE));
                p.Move("K009");
                log.Add(p.Run(READ, KEYED, 0, 0));
                p.Move("K001");
                log.Add(p.Run(DELETE));
                p.Move("    AAAA");
                log.Add(p.Run(READ, KEYED, 0, 1) + " " + p.Text());
                log.Add(p.Run(CLOSE));
            });
            KeyedProgram.Procedure(BtrieveDescription(FMB1cm.FC2SQN, ddname), p =>
            {
                log.Add(p.Open(INPUT));
                string status;
                while ((status = p.Run(READ)) == "00") log.Add(p.Text());
                log.Add(status);
                log.Add(p.Run(CLOSE));
            });
            Assert.Equal(new[] { "00", "22", "00 K002AAAA", "00 K003BBBB", "00", "23", "00", "00 K002AAAA", "00",
                "00", "K002AAAA", "K003BXBX", "K004CCCC", "10", "00" }, log);
        }

        /// <summary>
        /// START on a ,BTRV file and the READ after it: the read takes the key of the record the
        /// engine found, on the primary and on the alternate key.
        /// </summary>
        [Theory]
        [InlineData(GT, "K003", 0, "00 K004CCCC")]
        [InlineData(LT, "K003", 0, "00 K002AAAA")]
        [InlineData(GT, "    AAAA", 1, "00 K003BBBB")]
        [InlineData(GE, "K005", 0, "23")]
        public void BtrieveStart(byte relation, string key, byte keyno, string expected)
        {
            string ddname = WriteBtrieve(FMB1cm.FC2RND, "K003BBBB", "K001AAAA", "K002AAAA", "K004CCCC");
            string result = null;
            KeyedProgram.Procedure(BtrieveDescription(FMB1cm.FC2DYN, ddname), p =>
            {
                p.Open(INPUT);
                p.Move(key);
                result = p.Run(START, relation, 4, keyno);
                if (result == "00") result = p.Run(READ) + " " + p.Text();
                p.Run(CLOSE);
            });
            Assert.Equal(expected, result);
        }

        /// <summary>
        /// Errors of ,BTRV files: OPEN INPUT of a file that is not there (35), a sequential WRITE
        /// out of key order (21).
        /// </summary>
        [Fact]
        public void BtrieveFileErrors()
        {
            var log = new List<string>();
            KeyedProgram.Procedure(BtrieveDescription(FMB1cm.FC2SQN, DD("none.dat,BTRV")), p =>
            {
                log.Add(p.Open(INPUT));
                log.Add(p.Open(OUTPUT));
                foreach (string record in new[] { "K001AAAA", "K003AAAA", "K002AAAA" })
                {
                    p.Move(record);
                    log.Add(p.Run(WRITE));
                }
                log.Add(p.Run(CLOSE));
            });
            Assert.Equal(new[] { "35", "00", "00", "00", "21", "00" }, log);
        }

        /// <summary>
        /// A record sequential ,BTRV file, read in the order written: OUTPUT, EXTEND, and a
        /// REWRITE of the record just read.
        /// </summary>
        [Fact]
        public void BtrieveSequentialFile()
        {
            byte[] fmb2 = SequentialFile(",BTRV");
            var log = WriteAndReadBack(fmb2);
            KeyedProgram.Procedure(fmb2, p =>
            {
                log.Add(p.Open(4));
                p.Move("REC3");
                log.Add(p.Run(WRITE));
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(IO));
                log.Add(p.Run(READ) + " " + p.Text());
                p.Move("REC1NEW");
                log.Add(p.Run(REWRITE));
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(INPUT));
                string status;
                while ((status = p.Run(READ)) == "00") log.Add(p.Text());
                log.Add(status);
                log.Add(p.Run(CLOSE));
            });
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "00 REC1", "00 REC2", "10", "00",
                "00", "00", "00", "00", "00 REC1", "00", "00", "00", "REC1NEW", "REC2", "REC3", "10", "00" }, log);
        }

        /// <summary>
        /// An assignment with a second comma but no INF( clause after it: the handler is still
        /// the one the environment names.
        /// </summary>
        [Fact]
        public void HandlerFromTheEnvironmentWithoutInf()
        {
            ManagedHandler(typeof(MemoryFileHandler).FullName);
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "00 REC1", "00 REC2", "10", "00" }, WriteAndReadBack(SequentialFile(",EXFH,")));
        }
    }
}
