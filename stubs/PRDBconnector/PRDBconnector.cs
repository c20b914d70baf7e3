using System;
using System.Collections;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Subroutines
{
	/// <summary>
	/// Plain stand-in for the connector to an outside database product that COB_PRDB_START, END,
	/// SET, TRAN and AUTH load (016 COBPRDB). The product itself is not shipped; this connector only
	/// keeps the sessions of the run unit so that the routines act on the session they are given:
	/// START opens a session under its 30-byte name and makes it the current one, END closes it,
	/// TRAN and AUTH act on an open session, and SET (016) switches to an open session through the
	/// same table, PCB.PCBWPRDB (session name to handle). A session that is not open is refused
	/// with -201 (no link), a START of a session already open or of a blank name with -1.
	/// </summary>
	internal sealed class PRDBconnector : IComPrdbconnectorDriver
	{
		private const int LIAPERR_DB_NOLINK = (-201);
		private static long lastHandle;

		public PRDBconnector()
		{
		}

		/// <summary>The session table of the run unit's PCB, made at the first START.</summary>
		private static Hashtable Sessions(RCB zarcba)
		{
			PCB wpcb = zarcba.RCBWPCBA;
			lock (wpcb)
			{
				if (wpcb.PCBWPRDB == null)
				{
					wpcb.PCBWPRDB = Hashtable.Synchronized(new Hashtable());
				}
				return wpcb.PCBWPRDB;
			}
		}

		/// <summary>The session name as COB_PRDB_SET keys it: the 30 bytes in the program's code.</summary>
		private static string Key(byte[] zasession, RCB zarcba)
		{
			return zarcba.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zasession);
		}

		public int PRDB_START(byte[] zasession, RCB zarcba)
		{
			Hashtable ht = Sessions(zarcba);
			string key = Key(zasession, zarcba);
			lock (ht.SyncRoot)
			{
				if (key.Trim(' ', '\0').Length == 0 || ht.ContainsKey(key))
				{
					return (-1);
				}
				IntPtr handle = (IntPtr)System.Threading.Interlocked.Increment(ref lastHandle);
				ht[key] = handle;
				zarcba.RCBGCMPB = handle;
				zarcba.RCBWPCBA.PCBGCMPB = handle;
			}
			return 0;
		}

		public int PRDB_END(byte[] zasession, RCB zarcba)
		{
			Hashtable ht = Sessions(zarcba);
			string key = Key(zasession, zarcba);
			lock (ht.SyncRoot)
			{
				if (!ht.ContainsKey(key))
				{
					return LIAPERR_DB_NOLINK;
				}
				IntPtr handle = (IntPtr)ht[key];
				ht.Remove(key);
				// The current session ends with it.
				if (zarcba.RCBGCMPB == handle)
				{
					zarcba.RCBGCMPB = IntPtr.Zero;
				}
				if (zarcba.RCBWPCBA.PCBGCMPB == handle)
				{
					zarcba.RCBWPCBA.PCBGCMPB = IntPtr.Zero;
				}
			}
			return 0;
		}

		/// <summary>Ends the transaction of an open session; the number is the product's and not read here.</summary>
		public int PRDB_TRAN(byte[] zasession, int zanumber, RCB zarcba)
		{
			return Sessions(zarcba).ContainsKey(Key(zasession, zarcba)) ? 0 : LIAPERR_DB_NOLINK;
		}

		/// <summary>
		/// Takes the sign-on of an open session. The error area's first four bytes (a native
		/// binary number) get the return code.
		/// </summary>
		public int PRDB_AUTH(byte[] zasession, byte[] zaauth, ref byte[] zaerr, RCB zarcba)
		{
			int rc = Sessions(zarcba).ContainsKey(Key(zasession, zarcba)) ? 0 : LIAPERR_DB_NOLINK;
			Array.Clear(zaerr, 0, zaerr.Length);
			BitConverter.GetBytes(rc).CopyTo(zaerr, 0);
			return rc;
		}
	}
}
