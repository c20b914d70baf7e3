/*
 * Ten byte fields and one byte array; embedded as zgchar in ZGSTRN and ZGUNST.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus;


public struct B2CHAR
{
	public byte chdelmtr;
	public byte chdblqt;
	public byte chblka;
	public byte chplus;
	public byte chminus;
	public byte chdecpnt;
	public byte chzero;
	public byte chnine;
	public byte chnsppls;
	public byte chnspmns;
	public byte[] chblkn;
}
