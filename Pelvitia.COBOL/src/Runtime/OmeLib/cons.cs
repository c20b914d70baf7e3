/*
 * Defines unsigned 128-bit constants, each split into a HIGH and a LOW ulong so that the value is
 * HIGH times 2^64 plus LOW, plus a sixteen-entry byte table. They come in groups of four: the 1,
 * 2, 4 and 8 multiples of each power of ten from 10^19 to 10^38, ending with 2×10^38. Each
 * multiple is the one before it doubled, and a bit shifted out of the top of LOW is carried into
 * HIGH. A subset of one power's four multiples gives any multiple from 0 to 15 of it; for example,
 * 9×10^20 is C_8E20 plus C_1E20.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Const values are compiled into each caller as literals, so callers in other assemblies keep
    /// the old values until they are rebuilt; SGNTB, being static readonly, is read at run time
    /// instead.
    /// </summary>
    public static class cons
    {
        /// <summary>
        /// 10^19 is below 2^64 (about 1.84×10^19), so HIGH is 0; it is also above 2^63, making it
        /// the smallest power of ten too large for a signed long.
        /// </summary>
        public const ulong C_1E19_HIGH = 0x0000_0000UL;
        public const ulong C_1E19_LOW = 0x8ac7230489e80000UL;
        /// <summary>
        /// Doubling 10^19 overflows 64 bits: 2×10^19 minus 2^64 leaves this LOW, and the carried
        /// bit makes HIGH 1.
        /// </summary>
        public const ulong C_2E19_HIGH = 0x0000_0001UL;
        public const ulong C_2E19_LOW = 1553255926290448384UL;
        public const ulong C_4E19_HIGH = 0x0000_0002UL;
        public const ulong C_4E19_LOW = 3106511852580896768UL;
        public const ulong C_8E19_HIGH = 0x0000_0004UL;
        public const ulong C_8E19_LOW = 6213023705161793536UL;
        /// <summary>
        /// Check: 5×2^64 is 92233720368547758080, and adding LOW 0x6bc75e2d63100000
        /// (7766279631452241920) gives exactly 10^20.
        /// </summary>
        public const ulong C_1E20_HIGH = 0x0000_0005UL;
        public const ulong C_1E20_LOW = 0x6bc75e2d63100000UL;
        /// <summary>
        /// Doubling without a carry: the top bit of LOW 0x6bc75e2d63100000 is clear, so it becomes
        /// 0xd78ebc5ac6200000 and HIGH goes from 5 to 0xa.
        /// </summary>
        public const ulong C_2E20_HIGH = 0x0000_000aUL;
        public const ulong C_2E20_LOW = 0xd78ebc5ac6200000UL;
        /// <summary>
        /// Doubling 0xd78ebc5ac6200000 sets a 65th bit, so LOW becomes 0xaf1d78b58c400000 and HIGH
        /// becomes 2×0xa plus 1, which is 0x15.
        /// </summary>
        public const ulong C_4E20_HIGH = 0x0000_0015UL;
        public const ulong C_4E20_LOW = 0xaf1d78b58c400000UL;
        public const ulong C_8E20_HIGH = 0x0000_002bUL;
        public const ulong C_8E20_LOW = 0x5e3af16b18800000UL;
        public const ulong C_1E21_HIGH = 0x0000_0036UL;
        public const ulong C_1E21_LOW = 0x35c9adc5dea00000UL;
        public const ulong C_2E21_HIGH = 0x0000_006cUL;
        public const ulong C_2E21_LOW = 0x6b935b8bbd400000UL;
        public const ulong C_4E21_HIGH = 0x0000_00d8UL;
        public const ulong C_4E21_LOW = 15503280078736850944UL;
        public const ulong C_8E21_HIGH = 0x0000_01b1UL;
        public const ulong C_8E21_LOW = 12559816083764150272UL;
        public const ulong C_1E22_HIGH = 0x0000_021eUL;
        public const ulong C_1E22_LOW = 0x19e0c9bab2400000UL;
        /// <summary>
        /// This decimal literal equals 0x43c, twice 0x21e; decimal and hex literals here denote the
        /// same kind of ulong.
        /// </summary>
        public const ulong C_2E22_HIGH = 1084UL;
        public const ulong C_2E22_LOW = 3729424098846048256UL;
        public const ulong C_4E22_HIGH = 0x0000_0878UL;
        public const ulong C_4E22_LOW = 7458848197692096512UL;
        public const ulong C_8E22_HIGH = 0x0000_10f0UL;
        public const ulong C_8E22_LOW = 14917696395384193024UL;
        public const ulong C_1E23_HIGH = 0x0000_152dUL;
        public const ulong C_1E23_LOW = 200376420520689664UL;
        public const ulong C_2E23_HIGH = 0x0000_2a5aUL;
        public const ulong C_2E23_LOW = 400752841041379328UL;
        public const ulong C_4E23_HIGH = 0x0000_54b4UL;
        public const ulong C_4E23_LOW = 801505682082758656UL;
        public const ulong C_8E23_HIGH = 43368UL;
        public const ulong C_8E23_LOW = 1603011364165517312UL;
        public const ulong C_1E24_HIGH = 0x0000_d3c2UL;
        public const ulong C_1E24_LOW = 2003764205206896640UL;
        public const ulong C_2E24_HIGH = 0x0001_a784UL;
        public const ulong C_2E24_LOW = 4007528410413793280UL;
        public const ulong C_4E24_HIGH = 216840UL;
        public const ulong C_4E24_LOW = 8015056820827586560UL;
        public const ulong C_8E24_HIGH = 433680UL;
        public const ulong C_8E24_LOW = 16030113641655173120UL;
        public const ulong C_1E25_HIGH = 542101UL;
        public const ulong C_1E25_LOW = 1590897978359414784UL;
        public const ulong C_2E25_HIGH = 1084202UL;
        public const ulong C_2E25_LOW = 3181795956718829568UL;
        public const ulong C_4E25_HIGH = 2168404UL;
        public const ulong C_4E25_LOW = 6363591913437659136UL;
        public const ulong C_8E25_HIGH = 4336808UL;
        public const ulong C_8E25_LOW = 12727183826875318272UL;
        public const ulong C_1E26_HIGH = 5421010UL;
        public const ulong C_1E26_LOW = 15908979783594147840UL;
        public const ulong C_2E26_HIGH = 10842021UL;
        public const ulong C_2E26_LOW = 13371215493478744064UL;
        public const ulong C_4E26_HIGH = 21684043UL;
        public const ulong C_4E26_LOW = 8295686913247936512UL;
        public const ulong C_8E26_HIGH = 43368086UL;
        public const ulong C_8E26_LOW = 16591373826495873024UL;
        public const ulong C_1E27_HIGH = 54210108UL;
        public const ulong C_1E27_LOW = 11515845246265065472UL;
        public const ulong C_2E27_HIGH = 108420217UL;
        public const ulong C_2E27_LOW = 4584946418820579328UL;
        public const ulong C_4E27_HIGH = 216840434UL;
        public const ulong C_4E27_LOW = 9169892837641158656UL;
        public const ulong C_8E27_HIGH = 433680868UL;
        public const ulong C_8E27_LOW = 18339785675282317312UL;
        public const ulong C_1E28_HIGH = 542101086UL;
        public const ulong C_1E28_LOW = 4477988020393345024UL;
        public const ulong C_2E28_HIGH = 1084202172UL;
        public const ulong C_2E28_LOW = 8955976040786690048UL;
        public const ulong C_4E28_HIGH = 2168404344UL;
        public const ulong C_4E28_LOW = 17911952081573380096UL;
        /// <summary>
        /// The carry case again: 8×542101086 is 4336808688, and the bit carried out of LOW when
        /// C_4E28_LOW (above 2^63) is doubled raises HIGH to 4336808689.
        /// </summary>
        public const ulong C_8E28_HIGH = 4336808689UL;
        public const ulong C_8E28_LOW = 17377160089437208576UL;

        public const ulong C_1E29_HIGH = 5421010862UL;
        public const ulong C_1E29_LOW = 7886392056514347008UL;
        public const ulong C_2E29_HIGH = 10842021724UL;
        public const ulong C_2E29_LOW = 15772784113028694016UL;
        public const ulong C_4E29_HIGH = 21684043449UL;
        public const ulong C_4E29_LOW = 13098824152347836416UL;
        public const ulong C_8E29_HIGH = 43368086899UL;
        public const ulong C_8E29_LOW = 7750904230986121216UL;

        public const ulong C_1E30_HIGH = 54210108624UL;
        public const ulong C_1E30_LOW = 5076944270305263616UL;
        public const ulong C_2E30_HIGH = 108420217248UL;
        public const ulong C_2E30_LOW = 10153888540610527232UL;
        public const ulong C_4E30_HIGH = 216840434497UL;
        public const ulong C_4E30_LOW = 1861033007511502848UL;
        public const ulong C_8E30_HIGH = 433680868994UL;
        public const ulong C_8E30_LOW = 3722066015023005696UL;

        public const ulong C_1E31_HIGH = 542101086242UL;
        public const ulong C_1E31_LOW = 13875954555633532928UL;
        public const ulong C_2E31_HIGH = 1084202172485UL;
        public const ulong C_2E31_LOW = 9305165037557514240UL;
        public const ulong C_4E31_HIGH = 2168404344971UL;
        public const ulong C_4E31_LOW = 163586001405476864UL;
        public const ulong C_8E31_HIGH = 4336808689942UL;
        public const ulong C_8E31_LOW = 327172002810953728UL;

        public const ulong C_1E32_HIGH = 5421010862427UL;
        public const ulong C_1E32_LOW = 9632337040368467968UL;
        public const ulong C_2E32_HIGH = 10842021724855UL;
        public const ulong C_2E32_LOW = 817930007027384320UL;
        public const ulong C_4E32_HIGH = 21684043449710UL;
        public const ulong C_4E32_LOW = 1635860014054768640UL;
        public const ulong C_8E32_HIGH = 43368086899420UL;
        public const ulong C_8E32_LOW = 3271720028109537280UL;

        public const ulong C_1E33_HIGH = 54210108624275UL;
        public const ulong C_1E33_LOW = 4089650035136921600UL;
        public const ulong C_2E33_HIGH = 108420217248550UL;
        public const ulong C_2E33_LOW = 8179300070273843200UL;
        public const ulong C_4E33_HIGH = 216840434497100UL;
        public const ulong C_4E33_LOW = 16358600140547686400UL;
        public const ulong C_8E33_HIGH = 433680868994201UL;
        public const ulong C_8E33_LOW = 14270456207385821184UL;

        public const ulong C_1E34_HIGH = 542101086242752UL;
        public const ulong C_1E34_LOW = 4003012203950112768UL;
        public const ulong C_2E34_HIGH = 1084202172485504UL;
        public const ulong C_2E34_LOW = 8006024407900225536UL;
        public const ulong C_4E34_HIGH = 2168404344971008UL;
        public const ulong C_4E34_LOW = 16012048815800451072UL;
        public const ulong C_8E34_HIGH = 4336808689942017UL;
        public const ulong C_8E34_LOW = 13577353557891350528UL;

        public const ulong C_1E35_HIGH = 5421010862427522UL;
        public const ulong C_1E35_LOW = 3136633892082024448UL;
        public const ulong C_2E35_HIGH = 10842021724855044UL;
        public const ulong C_2E35_LOW = 6273267784164048896UL;
        public const ulong C_4E35_HIGH = 21684043449710088UL;
        public const ulong C_4E35_LOW = 12546535568328097792UL;
        public const ulong C_8E35_HIGH = 43368086899420177UL;
        public const ulong C_8E35_LOW = 6646327062946643968UL;

        public const ulong C_1E36_HIGH = 54210108624275221UL;
        public const ulong C_1E36_LOW = 12919594847110692864UL;
        public const ulong C_2E36_HIGH = 108420217248550443UL;
        public const ulong C_2E36_LOW = 7392445620511834112UL;
        public const ulong C_4E36_HIGH = 216840434497100886UL;
        public const ulong C_4E36_LOW = 14784891241023668224UL;
        public const ulong C_8E36_HIGH = 433680868994201773UL;
        public const ulong C_8E36_LOW = 11123038408337784832UL;

        public const ulong C_1E37_HIGH = 542101086242752217UL;
        public const ulong C_1E37_LOW = 68739955140067328UL;
        public const ulong C_2E37_HIGH = 1084202172485504434UL;
        public const ulong C_2E37_LOW = 137479910280134656UL;
        public const ulong C_4E37_HIGH = 2168404344971008868UL;
        public const ulong C_4E37_LOW = 274959820560269312UL;
        public const ulong C_8E37_HIGH = 4336808689942017736UL;
        public const ulong C_8E37_LOW = 549919641120538624UL;

        /// <summary>
        /// 10^38 is the largest power of ten that fits in 128 unsigned bits, since 2^128 is about
        /// 3.40×10^38.
        /// </summary>
        public const ulong C_1E38_HIGH = 5421010862427522170UL;
        public const ulong C_1E38_LOW = 687399551400673280UL;
        /// <summary>
        /// The series ends here because 4×10^38 exceeds 2^128 and could not be held in a HIGH/LOW
        /// pair; this HIGH already has the top bit of its ulong set.
        /// </summary>
        public const ulong C_2E38_HIGH = 10842021724855044340UL;
        public const ulong C_2E38_LOW = 1374799102801346560UL;

        /// <summary>
        /// Sixteen entries, so any 4-bit index from 0 to 15 stays in range.
        /// </summary>
        public static readonly byte[] SGNTB = { 0xc, 0xc, 0xc, 0xc, 0xc, 0xc, 0xc, 0xc, 0xc, 0xc, 0xc, 0xd, 0xc, 0xd, 0xc, 0xc };
    }
}
