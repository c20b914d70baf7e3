/*
 * Declares the attributes and small types that describe compiled COBOL programs and their
 * routines, plus COBOLData, a window over a byte array given by block, offset and length.
 * Subroutine classes such as ASCII2HEX derive from Program and tag their static Procedure with
 * CBLRoutine, AcRoutine and CBLRoutineParam. COBOLModuleAttribute records a compiler version and
 * build time for a module, and COBOLData serializes only the bytes in its window.
 */
using System;
using System.Runtime.Serialization;

namespace Pelvitia.COBOL {
	/// <summary>
	/// データが値対応で渡されることを表す属性。
	/// メソッドの戻り値、引数に指定する
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
	public sealed class ByValueAttribute : Attribute {
		public ByValueAttribute() {
		}
	}

	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
	public sealed class COBOLDebugExceptionInfoAttribute : Attribute {
		private int[] localNumbers;

		/// <summary>
		/// Parses a comma-separated list of integers, e.g. "3,7" gives {3, 7}; an empty string or a
		/// non-numeric entry makes Int32.Parse throw, and a null list throws from Split.
		/// </summary>
		public COBOLDebugExceptionInfoAttribute(String localNumberList) {
			var numbers = localNumberList.Split(',');
			localNumbers = new int[numbers.Length];
			for (var i = 0; i < localNumbers.Length; i++) {
				localNumbers[i] = Int32.Parse(numbers[i]);
			}
		}

		public int[] LocalNumbers {
			get {
				return localNumbers;
			}
		}

		/// <summary>
		/// Indexes the parsed list; an index outside 0 to count-1 throws IndexOutOfRangeException.
		/// </summary>
		public int this[int index] {
			get {
				return localNumbers[index];
			}
		}
	}

	/// <summary>
	/// サブルーチンであることを表す属性。
	/// メソッドに指定する
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class AcRoutineAttribute : Attribute {
		public AcRoutineAttribute() {
		}
	}

	/// <summary>
	/// サブルーチンであることを表す属性。
	/// メソッドに指定する
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class CBLRoutineAttribute : Attribute {
		/// <summary>
		/// The name is fixed by the constructor; Returning, TypeName and Hidden are set as named
		/// arguments, as in Returning = "STATUS-CODE".
		/// </summary>
		public string Value { get { return name; } }
		public string Returning;
		public string TypeName;
		public bool Hidden;

		private string name;
		public CBLRoutineAttribute(string name) {
			this.name = name;
		}
	}

	/// <summary>
	/// プログラムのパラメタ定義を表す属性。
	/// メソッドの引数に指定する
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
	public sealed class CBLRoutineParamAttribute : Attribute {
		public string Value { get { return name; } }
		public string TypeName;
		private string name;
		public CBLRoutineParamAttribute(string name) {
			this.name = name;
		}
	}

	static public class CLRUtil {
		public const bool False = false;
		public const bool True = true;
		public const string EmptyString = "";

		/// <summary>
		/// Only tests equality: it gives 1 when the values differ and 0 when they match, never a
		/// negative result, so it cannot order true against false.
		/// </summary>
		static public int Compare(bool arg1, bool arg2) {
			return arg1 != arg2 ? 1 : 0;
		}
	}

	[Serializable()]
	public struct COBOLData : System.Runtime.Serialization.ISerializable {

		const string blockSerializingName = "block";

		/// <summary>
		/// The first constructor stores the given array reference itself; Offset and Length pick
		/// the bytes within it that this value stands for.
		/// </summary>
		public byte[] Block;
		public int Offset;
		public int Length;
		public COBOLData(byte[] block, int offset, int length) {
			this.Block = block;
			this.Offset = offset;
			this.Length = length;
		}
		/// <summary>
		/// Rebuilds the value as a window over the whole stored array: Offset 0 and Length equal to
		/// the array length, or 0 when the stored value is null.
		/// </summary>
		public COBOLData(SerializationInfo info, StreamingContext context) {
			if(info == null) {
				throw new ArgumentNullException("info");
			}
			this.Block = (byte[]) info.GetValue(blockSerializingName, typeof(byte[]));
			this.Offset = 0;
			this.Length = this.Block != null ? this.Block.Length : 0;
		}
		/// <summary>
		/// Writes only the Length bytes starting at Offset into a new array, so a 4-byte window at
		/// offset 10 of a 100-byte block serializes as 4 bytes and reads back with Offset 0. With
		/// Length 0 the copy is skipped and an empty array is stored.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			if(info == null) {
				throw new ArgumentNullException("info");
			}
			var bytes = new byte[Length];
			if(0 < Length) {
				System.Buffer.BlockCopy(Block, Offset, bytes, 0, Length);
			}
			info.AddValue(blockSerializingName, bytes);
		}
	}

	/// <summary>
	///	PROGRAM ATTRIBUTE AND COMMON ATTRIBUTE
	/// </summary>
	public abstract class Program {
		protected Program() {
		}
	}

	/// <summary>
	/// COMP-5サイズ修飾ただし符号付き
	/// </summary>
	public sealed class	IsComp5Modifier {
		public IsComp5Modifier() {
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class	IsCommonAttribute : Attribute {
		public IsCommonAttribute() {
		}
	}

	/// <summary>
	///	識別子の内部名を保持する属性
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class COBOLInternalNameAttribute : Attribute {
		public string Value { get { return name; } }

		private string name;
		public COBOLInternalNameAttribute(String name) {
			this.name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false)]
	public class COBOLModuleAttribute : Attribute {
		private Int32 compilerMajorVersion;
		private Int32 compilerMinorVersion;
		private Int32 compilerBuild;
		private Int32 compilerRevision;

		private Int32 compiledYear;
		private Int32 compiledMonth;
		private Int32 compiledDay;
		private Int32 compiledHour;
		private Int32 compiledMinute;
		private Int32 compiledSecond;
		private String note;

		public Int32 CompilerMajorVersion {
			get { return compilerMajorVersion; }
			set { compilerMajorVersion = value; }
		}
		public Int32 CompilerMinorVersion {
			get { return compilerMinorVersion; }
			set { compilerMinorVersion = value; }
		}
		public Int32 CompilerBuild {
			get { return compilerBuild; }
			set { compilerBuild = value; }
		}
		public Int32 CompilerRevision {
			get { return compilerRevision; }
			set { compilerRevision = value; }
		}
		/// <summary>
		/// Built anew on each read; System.Version throws if any of the four parts is negative.
		/// </summary>
		public Version CompilerVersion {
			get {
				return new Version(compilerMajorVersion, compilerMinorVersion, compilerBuild, compilerRevision);
			}
		}

		public Int32 CompiledYear {
			get { return compiledYear; }
			set { compiledYear = value; }
		}
		public Int32 CompiledMonth {
			get { return compiledMonth; }
			set { compiledMonth = value; }
		}
		public Int32 CompiledDay {
			get { return compiledDay; }
			set { compiledDay = value; }
		}
		public Int32 CompiledHour {
			get { return compiledHour; }
			set { compiledHour = value; }
		}
		public Int32 CompiledMinute {
			get { return compiledMinute; }
			set { compiledMinute = value; }
		}
		public Int32 CompiledSecond {
			get { return compiledSecond; }
			set { compiledSecond = value; }
		}
		/// <summary>
		/// The fields are checked only here: a month of 0 or a day past the month's end throws
		/// ArgumentOutOfRangeException on read, not when the attribute is built.
		/// </summary>
		public DateTime CompiledDate {
			get {
				return new DateTime(compiledYear, compiledMonth, compiledDay, compiledHour, compiledMinute, compiledSecond);
			}
		}
		/// <summary>
		/// CompiledDate has DateTimeKind.Unspecified, which ToLocalTime treats as UTC, so the
		/// stored fields are read as a UTC time.
		/// </summary>
		public DateTime CompiledLocalDate {
			get {
				return CompiledDate.ToLocalTime();
			}
		}
		public String Note {
			get { return note; }
			set { note = value; }
		}

		/// <summary>
		/// Note is not a constructor parameter; it stays null unless set as a named argument.
		/// </summary>
		public COBOLModuleAttribute(Int32 compilerMajorVersion, Int32 compilerMinorVersion, Int32 compilerBuild, Int32 compilerRevision,
									Int32 compiledYear, Int32 compiledMonth, Int32 compiledDay, Int32 compiledHour, Int32 compiledMinute, Int32 compiledSecond) {
			this.compilerMajorVersion = compilerMajorVersion;
			this.compilerMinorVersion = compilerMinorVersion;
			this.compilerBuild = compilerBuild;
			this.compilerRevision = compilerRevision;

			this.compiledYear = compiledYear;
			this.compiledMonth = compiledMonth;
			this.compiledDay = compiledDay;
			this.compiledHour = compiledHour;
			this.compiledMinute = compiledMinute;
			this.compiledSecond = compiledSecond;
		}
	}

	[Serializable()]
	public class COBOLRuntimeException : ApplicationException {
		public COBOLRuntimeException() : base() {
		}
		public COBOLRuntimeException(string zamessage) :
			base(zamessage) {
		}
		public COBOLRuntimeException(string zamessage, Exception zaexception) :
			base(zamessage, zaexception) {
		}
		protected COBOLRuntimeException(SerializationInfo zainfo,
										StreamingContext zacontext) :
			base(zainfo, zacontext) {
		}
	}
}
