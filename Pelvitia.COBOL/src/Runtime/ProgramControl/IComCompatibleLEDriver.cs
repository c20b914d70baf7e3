/*
 * Internal driver contract of CEE-named routines, each returning an int and taking zaFC as its
 * last argument. They cover heap storage, country and language settings, date and time conversion,
 * century settings, parameter and user fields, a platform id and random numbers.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl;

using Pelvitia.COBOL.Runtime.Nucleus;

interface IComCompatibleLEDriver {
	RCB RCB { get;}
	/// <summary>
	/// The five heap routines CEECRHP, CEECZST, CEEFRST, CEEDSHP and CEEGTST share heap ids and
	/// addresses as COBOLData.
	/// </summary>
	int CEECRHP(COBOLData zaHeap_id, COBOLData zaInitial_size, COBOLData zaIncrement, COBOLData zaOptions, COBOLData zaFC);
	int CEECZST(COBOLData zaAddress, COBOLData zaNew_size, COBOLData zaFC);
	int CEEFRST(COBOLData zaAddress, COBOLData zaFC);
	int CEEDSHP(COBOLData zaHeap_id, COBOLData zaFC);
	int CEEGTST(COBOLData zaHeap_id, COBOLData zaSize, COBOLData zaAddress, COBOLData zaFC);
	int CEE3CTY(COBOLData zaFunction, COBOLData zaCountry, COBOLData zaFC);
	int CEE3LNG(COBOLData zaFunction, COBOLData zaLanguage, COBOLData zaFC);
	int CEE3MCS(COBOLData zaCountry, COBOLData zaCurrency, COBOLData zaFC);
	int CEE3MDS(COBOLData zaCountry, COBOLData zaDecimal, COBOLData zaFC);
	int CEE3MTS(COBOLData zaCountry, COBOLData zaThousand, COBOLData zaFC);
	int CEEFMDA(COBOLData zaCountry, COBOLData zaDate_str, COBOLData zaFC);
	int CEEFMDT(COBOLData zaCountry, COBOLData zaDatetime_str, COBOLData zaFC);
	int CEEFMTM(COBOLData zaCountry, COBOLData zaTime_str, COBOLData zaFC);
	int CEECBLDY(COBOLData zaChar_date, COBOLData zaPic_string, COBOLData zaInteger_date, COBOLData zaFC);
	int CEEDAYS(COBOLData zaChar_date, COBOLData zaPic_string, COBOLData zaInteger_date, COBOLData zaFC);
	int CEEDATE(COBOLData zaDaynum_ptr, COBOLData zaPic_string, COBOLData zaOutput_char_date, COBOLData zaFC);
	/// <summary>
	/// Seconds travel as ref double rather than COBOLData, so the callee reads or sets the caller's
	/// own variable; CEEGMT, CEEUTC, CEEGMTO, CEELOCT, CEESECS and CEERAN0 do the same.
	/// </summary>
	int CEEDATM(ref double zaSecondnum_ptr, COBOLData zaPic_string, COBOLData zaOutput_timestamp, COBOLData zaFC);
	int CEEDYWK(COBOLData zaLil_date, COBOLData zaDay_no, COBOLData zaFC);
	int CEEGMT(COBOLData zaLil_date, ref double zaLil_second, COBOLData zaFC);
	int CEEUTC(COBOLData zaLilUTC_date, ref double zaLilUTC_second, COBOLData zaFC);
	int CEEGMTO(COBOLData zaOffset_hours, COBOLData zaOffset_minutes, ref double zaOffset_seconds, COBOLData zaFC);
	/// <summary>
	/// CEEISEC and CEESECI mirror each other: this one takes year through milliseconds and writes
	/// one double, and CEESECI takes that double and fills the seven parts.
	/// </summary>
	int CEEISEC(COBOLData zaYear, COBOLData zaMonth, COBOLData zaDay, COBOLData zaHours, COBOLData zaMinutes, COBOLData zaSeconds, COBOLData zaMillsecs, ref double zaOutput, COBOLData zaFC);
	int CEESECI(ref double zaInput_seconds, COBOLData zaYear, COBOLData zaMonth, COBOLData zaDay, COBOLData zaHours, COBOLData zaMinutes, COBOLData zaSeconds, COBOLData zaMillsecs, COBOLData zaFC);
	int CEELOCT(COBOLData zaLil_date, ref double zaLil_second, COBOLData zaGregorian_date, COBOLData zaFC);
	int CEEQCEN(COBOLData zaCentury_start, COBOLData zaFC);
	int CEESCEN(COBOLData zaCentury_start, COBOLData zaFC);
	int CEESECS(COBOLData zaTimestamp, COBOLData zaPic_string, ref double zaSeconds, COBOLData zaFC);
	int CEE3PRM(COBOLData zaParmstr, COBOLData zaFC);
	int CEE3USR(COBOLData zaFuncode, COBOLData zaFieldno, COBOLData zaInvalue, COBOLData zaFC);
	int CEEGPID(COBOLData zaVersion, COBOLData zaPlatId, COBOLData zaFC);
	int CEERAN0(COBOLData zaseed, ref double zarandom_no, COBOLData zaFC);
}
