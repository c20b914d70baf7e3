/*
 * Bridges COBOL calls to a connector object that is loaded once from another assembly and kept on
 * the process control block. Each nested call class gets the current run control block and returns
 * -203 when the runtime is not set up. It then makes sure the connector exists, copies the
 * caller's fixed-size items into fresh arrays and passes them on. COMMON_CALL_PRDB holds that
 * prologue for START, END and SET, which override only CALLAPI; TRAN and AUTH repeat it for their
 * own signatures. SET alone skips the connector and looks the session name up in a table on the
 * PCB.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using System.Collections;
using System.Reflection;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

public sealed class COBPRDB
{
    /// <summary>
    /// These sizes are byte counts of the caller's items, and every BlockCopy here copies exactly
    /// that many bytes. An item shorter than this from its offset makes the copy throw
    /// ArgumentException.
    /// </summary>
    private const int SESSION_SIZE = 30;
    private const int AUTH_SIZE = 532;
    private const int AUTH_ERR_SIZE = 17;
    private const int LIAPERR_DB_NOLINK = (-201);

    /// <summary>
    /// Creates the connector once per PCB, storing the assembly handle in PCBWPRDBAHD and the
    /// instance in PCBWPRDBOBJ. The instance is cast to IComPrdbconnectorDriver, so a type that
    /// does not implement it throws InvalidCastException before the field is set.
    /// </summary>
    private static void yAsmLoadCreateObj(RCB zarcba)
    {
        Assembly wAssembly = null;
        Object wObj = null;
        PCB wpcb;
        wpcb = zarcba.RCBWPCBA;
        if (wpcb.PCBWPRDBOBJ == null)
        {
            StaticLock.JMP1SSYC(wpcb, 1, 59);
            try
            {
                // The repeated null test stops a second load when PCBWPRDBOBJ was filled between
                // the outer test and the JMP1SSYC call.
                if (wpcb.PCBWPRDBOBJ == null)
                {
                    GetAssembly.JMP1ASMLOAD(zarcba, "Subroutines.PRDBconnector", out wAssembly);
                    wpcb.PCBWPRDBAHD = wAssembly;
                    GetAssembly.JMP1CREATEOBJ(zarcba, wAssembly, "Pelvitia.COBOL.Runtime.Subroutines.PRDBconnector", out wObj);
                    wpcb.PCBWPRDBOBJ = (IComPrdbconnectorDriver)wObj;
                }
            }
            finally
            {
                StaticLock.JMP1SSYC(wpcb, 3, 59);
            }
        }
    }
    public class COMMON_CALL_PRDB
    {
        public Int32 CALL(COBOLData zasession)
        {
            RCB warcb;
            Byte[] wksession = new Byte[SESSION_SIZE];
            warcb = Management.JMP1GRCB(1);
            if (warcb == null || warcb.RCBWCILI == null)
            {
                /* Runtime not call up error. "The program was not executed by the Runtime" */
                return (-203);
            }
            ILI ili = warcb.RCBWCILI;
            // This must run before CALLAPI, because the overrides dereference PCBWPRDBOBJ with the
            // null-forgiving operator and rely on it being set here.
            yAsmLoadCreateObj(warcb);
            System.Buffer.BlockCopy(zasession.Block, zasession.Offset, wksession, 0, SESSION_SIZE);
            return (CALLAPI(wksession, warcb));
        }

        public virtual Int32 CALLAPI(Byte[] zasession, RCB zarcba)
        {
            /* Return value System error(-1):! */
            return (-1);
        }
    }

    public class COB_PRDB_START : COMMON_CALL_PRDB
    {
        public override Int32 CALLAPI(Byte[] zasession, RCB zarcba)
        {
            return (zarcba.RCBWPCBA.PCBWPRDBOBJ!.PRDB_START(zasession, zarcba));
        }
    }
    public class COB_PRDB_END : COMMON_CALL_PRDB
    {
        public override Int32 CALLAPI(Byte[] zasession, RCB zarcba)
        {
            return (zarcba.RCBWPCBA.PCBWPRDBOBJ!.PRDB_END(zasession, zarcba));

        }
    }
    public class COB_PRDB_SET : COMMON_CALL_PRDB
    {
        public override Int32 CALLAPI(Byte[] zasession, RCB zarcba)
        {
            Int32 iret = 0;
            if (zarcba.RCBWPCBA.PCBWPRDB == null)
            {
                iret = (-1);
                return iret;
            }
            Hashtable ht = zarcba.RCBWPCBA.PCBWPRDB;
            // All 30 bytes are decoded, so any padding after the name stays part of the key and
            // must match the stored key exactly.
            string key = zarcba.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zasession);
            if (ht.ContainsKey(key))
            {
                // The stored value is unboxed to IntPtr, so an entry of another type throws
                // InvalidCastException. The handle is written to the RCB and mirrored on the PCB.
                zarcba.RCBGCMPB = (IntPtr)ht[key]!;
                zarcba.RCBWPCBA.PCBGCMPB = zarcba.RCBGCMPB;
            }
            else
            {
                iret = LIAPERR_DB_NOLINK;       // Not get Hashtable entry.
                return iret;
            }

            return iret;
        }
    }
    public class COB_PRDB_TRAN
    {
        public Int32 CALL(COBOLData zasession, Int32 zanumber)
        {
            RCB warcb;
            Byte[] wksession = new Byte[SESSION_SIZE];
            warcb = Management.JMP1GRCB(1);
            if (warcb == null || warcb.RCBWCILI == null)
            {
                /* Runtime not call up error. "The program was not executed by the Runtime" */
                return (-203);
            }
            ILI ili = warcb.RCBWCILI;
            yAsmLoadCreateObj(warcb);
            System.Buffer.BlockCopy(zasession.Block, zasession.Offset, wksession, 0, SESSION_SIZE);
            return (warcb.RCBWPCBA.PCBWPRDBOBJ!.PRDB_TRAN(wksession, zanumber, warcb));

        }

    }
    public class COB_PRDB_AUTH
    {
        public Int32 CALL(COBOLData zasession, COBOLData zaauth, ref COBOLData zaerr)
        {
            RCB warcb;
            Byte[] wksession = new Byte[SESSION_SIZE];
            Byte[] wkauth = new Byte[AUTH_SIZE];
            Byte[] wkauth_err = new Byte[AUTH_ERR_SIZE];
            warcb = Management.JMP1GRCB(1);
            if (warcb == null || warcb.RCBWCILI == null)
            {
                /* Runtime not call up error. "The program was not executed by the Runtime" */
                return (-203);
            }
            ILI ili = warcb.RCBWCILI;
            yAsmLoadCreateObj(warcb);
            System.Buffer.BlockCopy(zasession.Block, zasession.Offset, wksession, 0, SESSION_SIZE);
            System.Buffer.BlockCopy(zaauth.Block, zaauth.Offset, wkauth, 0, AUTH_SIZE);
            System.Buffer.BlockCopy(zaerr.Block, zaerr.Offset, wkauth_err, 0, AUTH_ERR_SIZE);
            // The connector only ever sees copies of the session and auth bytes. The error array
            // is passed by ref, and the 17 bytes copied back come from whatever array wkauth_err
            // holds afterwards, whatever the return code.
            Int32 iRtnCode = warcb.RCBWPCBA.PCBWPRDBOBJ!.PRDB_AUTH(wksession, wkauth, ref wkauth_err, warcb);
            System.Buffer.BlockCopy(wkauth_err, 0, zaerr.Block, zaerr.Offset, AUTH_ERR_SIZE);
            return (iRtnCode);
        }

    }

}
