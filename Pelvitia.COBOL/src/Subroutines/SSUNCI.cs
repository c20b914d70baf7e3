/*
 * Exposes memory allocation to COBOL programs. CBL_ALLOC_MEM and CBL_FREE_MEM2 are callable
 * routines that return a two-byte status, and a second MemoryAllocator class offers the same two
 * calls with an int result. Each Procedure, Alloc and Free forwards to
 * Pelvitia.COBOL.Runtime.Subroutine.MemoryAllocator, which does the work.
 */
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security.Principal;
using System.Resources;

using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.Subroutine;

namespace Pelvitia.COBOL.Subroutines
{
public sealed class CBL_ALLOC_MEM : Program
{
	private CBL_ALLOC_MEM ()
	{
	}

	[CBLRoutine("CBL_ALLOC_MEM",
		Returning="state", 
		TypeName="PIC S9(4) COMP-5")] 
	[return:COBOLData ("{;1;;2;8:4:0;15}")]
	public static short Procedure (
		[CBLRoutineParam("pointer",
			TypeName="POINTER")]
		[COBOLData ("{;87;;4;;11}")] 
		COBOLData hPointer ,
		[CBLRoutineParam("size",
			TypeName="PIC S9(9) COMP-5")]
		[ByValue]
		[COBOLData ("{;1;;4;8:9:0;15}")] 
		int iSize ,
		[CBLRoutineParam("flag",
			TypeName="PIC S9(9) COMP-5")]
		[ByValue]
		[COBOLData ("{;1;;4;8:9:0;15}")] 
		int iFlag )
	{
		// Fully qualified because inside this namespace the simple name MemoryAllocator resolves
		// to the local class below, which takes precedence over the using directive.
		return Pelvitia.COBOL.Runtime.Subroutine.MemoryAllocator.Alloc(hPointer, iSize);
	}

	public static void __Cancel()
	{
 	}
}
}

namespace Pelvitia.COBOL.Subroutines
{
public sealed class CBL_FREE_MEM2 : Program
{
	private CBL_FREE_MEM2 ()
	{
	}

	[CBLRoutine("CBL_FREE_MEM2",
		Returning="state", 
		TypeName="PIC S9(4) COMP-5")] 
	[return:COBOLData ("{;1;;2;8:4:0;15}")]
	public static short Procedure (
		[CBLRoutineParam("pointer",
			TypeName="POINTER")]
		[COBOLData ("{;87;;4;;11}")] 
		COBOLData hPointer )
	{
		return Pelvitia.COBOL.Runtime.Subroutine.MemoryAllocator.Free(hPointer);
	}

	public static void __Cancel()
	{
 	}
}
}

namespace Pelvitia.COBOL.Subroutines
{
public sealed class MemoryAllocator
{
	private MemoryAllocator ()
	{
	}

	public static int Alloc (
		[COBOLData ("{;87;;4;;11}")]COBOLData hPointer, int iSize)
	{
		// The short status of 0 or 1 widens to int unchanged.
		return Pelvitia.COBOL.Runtime.Subroutine.MemoryAllocator.Alloc (hPointer, iSize);
	}

	public static int Free ([COBOLData ("{;87;;4;;11}")]COBOLData hPointer)
	{
		return Pelvitia.COBOL.Runtime.Subroutine.MemoryAllocator.Free (hPointer);
	}
}
}
