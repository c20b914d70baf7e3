/*
 * Allocates and frees memory for a COBOL POINTER item. Alloc stores the 32-bit value returned by
 * hPointerManager.NewCOBOLBytes in the item's four bytes, and Free reads those bytes back for
 * DeleteCOBOLBytes. Both return 0 on success and 1 on failure.
 */
using System.Security.Permissions;
using System.Security.Principal;

using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.OmeLib;

namespace Pelvitia.COBOL.Runtime.Subroutine
{
public sealed class MemoryAllocator
{
	//--------------------------------------
	// コンストラクタ
	//--------------------------------------
	private MemoryAllocator ()
	{
	}


	//**************************************
	//*  public methods
	//**************************************

	public static short Alloc (	
		COBOLData	hPointer,
		int			iSize)
	{
		uint		wPointer;					//Pointer
		int			iOffset;
		byte[]		bBuff	= null;

		//** アドレスの格納位置を退避
		bBuff	= hPointer.Block;					//占領域を取得
		iOffset	= hPointer.Offset;					//オフセットを取得

		wPointer = hPointerManager.NewCOBOLBytes(iSize);
		if (wPointer == 0)
		{
			return 1;
		}

		// Stored low byte first, so 0x00012345 is written as 45 23 01 00, the same order Free
		// reassembles; the item needs four bytes starting at its Offset.
		bBuff[iOffset]		= (byte)(wPointer);
		bBuff[iOffset + 1]	= (byte)(wPointer >> 8);
		bBuff[iOffset + 2]	= (byte)(wPointer >> 16);
		bBuff[iOffset + 3]	= (byte)(wPointer >> 24);

		return 0;
	}

	public static short Free (	
		COBOLData 	hPointer)
	{
		int			iOffset;
		byte[]		bBuff	= null;

		//** アドレスの格納位置を退避
		bBuff	= hPointer.Block;					//占領域を取得
		iOffset	= hPointer.Offset;					//オフセットを取得

		if (!hPointerManager.DeleteCOBOLBytes(
			bBuff[iOffset] 
			+ ((uint)bBuff[iOffset + 1] * 0x100) 
			+ ((uint)bBuff[iOffset + 2] * 0x10000)
			+ ((uint)bBuff[iOffset + 3] * 0x1000000)))
		{
			return 1;
		}
		return 0;
	}

}
}
