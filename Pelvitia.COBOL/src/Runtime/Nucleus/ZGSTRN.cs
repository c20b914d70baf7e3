/*
 * Three plain field layouts: ZGSTRN and ZGUNST are public and hold COBOLData references, byte
 * arrays, counts and an embedded B2CHAR, while ZVLIST is internal.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus;

using System;

/// <summary>
/// Being a struct, assigning it copies the fields, but the COBOLData references and arrays stay
/// shared between copies.
/// </summary>
public struct ZGSTRN
{
	public byte zgnumflg;
	public byte zgchrflg;
	public byte zgspcflg;
	public byte unuse1;
	public int zgsyserr;
	public COBOLData zgoutadr;
	public int zgelmcnt;
	public int zgentcnt;
	public int zgnumber;
	public byte[] zgedtadr;
	public B2CHAR zgchar;
}

public struct ZGUNST
{
	public COBOLData zgsndadr;
	public int zgsndlen;
	public byte[] zgdivadr;
	public int zgdivlen;
	public COBOLData zgrcvadr;
	public int[] zgentrya;
	public int zgnumber;
	public int zgsyserr;
	public B2CHAR zgchar;
}

struct ZVLIST
{
	internal byte zvkkyodr;

	internal byte zvksignf;
	internal byte zvkkkind;
	internal byte zvkckind;
	internal UInt32 zvkkdisp;

	internal Int16 zvkkdecn;

	internal Int16 zvkklen;
	internal COBOLData zvkcadr;

	internal int zvkclen;
}
