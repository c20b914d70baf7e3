/*
 * Internal contract for a compatibility driver. It exposes the RCB, separate error numbers for
 * file and regular-expression work, per-handle record length and extend settings, and a table of
 * objects keyed by ObjectType and an int handle. File operations go through three overloaded
 * families, S_IO, R_IO and I_IO, each taking an operation code first.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl;

using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.Nucleus;
using static Pelvitia.COBOL.Subroutines.ObjectManagement;

interface IComCompatibleADriver {
	bool SpaceAllowedInFilename();
	RCB RCB { get; }
	void SetFileErrno(short zaErrno);
	short GetFileErrno();
	void SetRegexpErrno(short zaErrno);
	short GetRegexpErrno();
	/// <summary>
	/// Records minimum and maximum lengths for a handle; the extend flag is false when omitted.
	/// </summary>
	void SetFileInfo(int zaHandle, int zamin, int zamax, bool za_ri_extend = false);
	void RemoveFileReclen(int zaHandle);
	int GetFileWriteLen(int zaHandle, int zaCobfaReclen);
	bool GetExtendFlag(int zaHandle);
	/// <summary>
	/// Returns an int that ObjectExist, GetObject and DelObject accept as the handle, together with
	/// the same ObjectType.
	/// </summary>
	int SetObject(ObjectType zaType, object zaObject);
	bool ObjectExist(ObjectType zaType, int zaHandle);
	object GetObject(ObjectType zaType, int zaHandle);
	bool DelObject(ObjectType zaType, int zaHandle);

	int C_F_ERRNO();
	int C_COBFA_ERRNO();
	int C_COBFA_STAT();
	/// <summary>
	/// Overloads pick the file by handle or by COBOLData name; the name forms add mode, record
	/// size, type, blocking, padding and pipe name in that order as they grow.
	/// </summary>
	int S_IO(short zaOpCode, int zaFileHandle);
	int S_IO(short zaOpCode, COBOLData zaName);
	int S_IO(short zaOpCode, COBOLData zaName, COBOLData zaLParms);
	int S_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord);
	int S_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, short zaSizeOrLockFlag);
	int S_IO(short zaOpCode, COBOLData zaName, short zaMode, short zaRecSize, short zaType);
	int S_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, short zaRecSize, short zaCrcntrl);
	int S_IO(short zaOpCode, COBOLData zaName, short zaMode, short zaRecSize, short zaType, short zaBlocking);
	int S_IO(short zaOpCode, COBOLData zaName, short zaMode, short zaRecSize, short zaType, short zaBlocking, short zaPadding);
	int S_IO(short zaOpCode, COBOLData zaName, short zaMode, short zaRecSize, short zaType, short zaBlocking, short zaPadding, COBOLData zaPipeName);
	int R_IO(short zaOpCode, int zaFileHandle);
	int R_IO(short zaOpCode, COBOLData zaName);
	int R_IO(short zaOpCode, COBOLData zaName, COBOLData zaLParms);
	int R_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord);
	int R_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, short zaLockMode);
	int R_IO(short zaOpCode, int zaFileHandle, int zaKeyVal);
	int R_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, int zaKeyVal);
	/// <summary>
	/// The key is passed by ref, so the callee can write a new key value back into the caller's
	/// variable.
	/// </summary>
	int R_IO(short zaOpCode, int zaFileHandle, ref int zaKeyVal, short zaMode);
	int R_IO(short zaOpCode, COBOLData zaName, short zaMode, short zaMaxRecSize, short zaMinRecSize);
	int R_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, int zaLengthOrKeyVal, int zaKeyValOrLockMode);
	int R_IO(short zaOpCode, COBOLData zaName, COBOLData zaLParms, short zaBlocks);
	int R_IO(short zaOpCode, COBOLData zaName, short zaMode, short zaMaxRecSize, short zaMinRecSize, short zaBlocks);
	/// <summary>
	/// Key numbers here are shorts, and the two longest overloads take five and six COBOLData
	/// arguments after the operation code.
	/// </summary>
	int I_IO(short zaOpCode, int zaFileHandle);
	int I_IO(short zaOpCode, COBOLData zaName);
	int I_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord);
	int I_IO(short zaOpCode, COBOLData zaName, short zaMode);
	int I_IO(short zaOpCode, COBOLData zaName, short zaMode, COBOLData zaLParms);
	int I_IO(short zaOpCode, int zaFileHandle, short zaMode, COBOLData zaResult);
	int I_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, short zaKeyNumOrSizeOrLockFlag);
	int I_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, short zaKeyNum, short zaSizeOrLockMode);
	int I_IO(short zaOpCode, int zaFileHandle, COBOLData zaRecord, short zaKeyNum, short zaSize, short zaMode);
	int I_IO(short zaOpCode, COBOLData zaName, COBOLData zaComment, COBOLData zaPParms, COBOLData zaLParms, COBOLData zaKeys);
	int I_IO(short zaOpCode, COBOLData zaName, COBOLData zaComment, COBOLData zaPParms, COBOLData zaLParms, COBOLData zaKeys, COBOLData zaTrans);
}
