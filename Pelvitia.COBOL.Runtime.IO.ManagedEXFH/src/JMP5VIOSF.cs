using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;
using System.Resources;
using System.Reflection;

using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.IO;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{
//++
// --------------------------------------------------------------------------------
//                            JMP5VIOSF
// --------------------------------------------------------------------------------
//++

// -------------------------------
// Overrides to the main program
// -------------------------------
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.ThisReference", "DC0003:Code should not refer to 'this' or 'Me'", Justification = "Refactored from Java")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.ParameterName", "DC0006:Parameter name should not contain an underscore")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.Singular", "DC0010:Method name should not be singular")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.VariableStart", "DC0015:Field or Variable name should not start with an underscore")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.NumericInName", "DC0013:Parameter name should not contain a number")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.AcronymLengthCheck", "DC0019:Acronym length is incorrect")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("DC.ByteBuffer", "DC0001:Consider using System.IO.Stream instead of byte buffers")]
#pragma warning disable 642
sealed class JMP5VIOSF : JMP5VIOSC
{

    const byte ZCADVDOW = (byte)7;

// -------------
// Static tables
// -------------

    static readonly string[,] ZCTATRIB = {
                                         {"ESDS", "ESDS"},
                                         {"RRDS", "RRDS"},
                                         {"KSDS", "KSDS"},
                                         {"TEXT", "TEXT"}
                                     };

    static readonly byte[] ZCTATRIBi = {
                                            1,
                                            2,
                                            3,
                                            17
                                        };


//++
// --------------------------------------------------------------------------------
// Override define error reference from dummy method defined in JMP5VIOS
// --------------------------------------------------------------------------------
//++

public override int override_zcseterr (RCB zarcb, FMB1cm zafmb1ref, ACBX zsacbxa)
{

    // Status characters are joined directly after "ERFLD=", for example "ERFLD=9A". The return
    // value 2 is stored as fm1intfs.
    IComExfhDriver fHandler = (IComExfhDriver) zsacbxa.a_sysflh;
    zafmb1ref.fm1insch = "ERFLD=" + fHandler.FileStatusHigh + fHandler.FileStatusLow;
    return 2;

}


//++
// --------------------------------------------------------------------------------
// Override define FDBK reference from dummy method defined in JMP5VIOS
// --------------------------------------------------------------------------------
//++

public override int override_zcsetfdb (RCB zarcb, FMB1cm zafmb1ref, ACBX zsacbxa)
{

    // Same format as the ERFLD reference, with FDBK instead. The return value 4 is stored as
    // fm1intfs.
    IComExfhDriver fHandler = (IComExfhDriver) zsacbxa.a_sysflh;
    zafmb1ref.fm1insch = "FDBK=" + fHandler.FileStatusHigh + fHandler.FileStatusLow;
    return 4;

}


//++
// --------------------------------------------------------------------------------
// Override entry with runtime system and build stack entry after close
// --------------------------------------------------------------------------------
//++

public override int override_zcclsunt(RCB zarcba, ACBX zsacbxa)
{

    int work_return = 0;

    // We do not re-close the underlying connector if underlying name is in use by further FDs

    if(zsacbxa.axrbacbx == null)
    {
        work_return = yclssys(zarcba, zsacbxa, zarcba.RCBWPCBA);
    }
    else
    {
        zsacbxa.axcerror = zsacbxa.axrbacbx.axcerror;
    }

    // When the close does not fail, the error is cleared. When it does fail, the error that
    // yclssys stored is kept.
    if (work_return >= 0)
    {
        zsacbxa.axcerror = 0;
    }

    return work_return;
}


//++
// --------------------------------------------------------------------------------
// Override unlock from dummy method defined in JMP5VIOS
// --------------------------------------------------------------------------------
//++

public override int override_zcunlock(RCB zarcba, ACBX zsacbxa)
{

    IComExfhDriver fHandler = (IComExfhDriver) zsacbxa.a_sysflh;
    // The status code is returned as it is, so zero means success and any other value is the
    // handler's own code.
    fHandler.m_funcnum = 3834;
    fHandler.CallFileSystem();

    return fHandler.FileStatusCode;
}


//++
// --------------------------------------------------------------------------------
//  Override method to generate access control block,called from JMP5VIOS
// --------------------------------------------------------------------------------
//++

public override int ygenacb(RCB zarcba, ACBX zaacbxa)
{

    int work_return;
    
    IComExfhDriver fHandler;

    // If there is no alternate index within the file, simply create an object to handle
    // the file
    if(zaacbxa.axrbacbx == null)
    {
        fHandler = yCreateObject(zarcba, zaacbxa);
    }
    else
    {
        fHandler = (IComExfhDriver) zaacbxa.axrbacbx.a_sysflh;
    }
    
    work_return = 0;
    zaacbxa.a_sysflh = fHandler;
    zaacbxa.a_rectyp = 0;
    zaacbxa.a_kydup = 0;
    zaacbxa.a_kyrkp = 0;
    zaacbxa.a_kylen = (short) 0;
    zaacbxa.a_kytyp = 0;
    zaacbxa.a_lrecl = 0;
    zaacbxa.a_recln = 0;
    zaacbxa.a_bufsz = 0;
    zaacbxa.a_syscl = 0;

    // ZCTATRIB and ZCTATRIBi are parallel tables and must keep the same row count and order.
    // Length/2 is the row count of the two-column table, here 8/2 = 4. An attribute that matches
    // no row leaves axcatrb and the organisation codes unchanged.
    for (int work_loop = 0;work_loop <= (JMP5VIOSF.ZCTATRIB.Length/2)-1; work_loop++)
    {

        if (zaacbxa.axratrb == ZCTATRIB[work_loop,0])
        {
            zaacbxa.axcatrb = ZCTATRIB[work_loop,1];
            zaacbxa.axrorgcd = ZCTATRIBi[work_loop];
            zaacbxa.axcorgcd = zaacbxa.axrorgcd;
            break;
        }
        
    }

    return work_return;

}


//++
// -------------------------------------------
//  Build the common part of an RPL
// -------------------------------------------
//++

public override int ygenrpl(RCB zarcba, RPLX zarplxa)
{

    zarplxa.r_bufad = System.IntPtr.Zero;
    zarplxa.r_bufln = 0;
    zarplxa.r_areasz = 0;
    
    return 0;
}


//++
// --------------------------------------------------------
//   set information using filename system for sequential
// --------------------------------------------------------
//++

public override int yshwfile(int zafunccd, RCB zarcba, ACBX zaacbxa)
{

    IComExfhDriver fHandler;

    // Although information is cached when the FMB1 structure
    // is built, we need to refresh them after open

    fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    
    // Only bit 7 set with bit 6 clear in axcacbxs logs error 21. Having both bits set does not log
    // it.
    if( (zaacbxa.axcacbxs & 192) == 128)
    {
        ylogerr(21L, zarcba, zaacbxa);
    }

    switch(zafunccd) {

        case 2:
            // The handler reports the length as uint, and the cast to int assumes it stays within
            // int range.
            uint work_val = fHandler.MaxRecordLength;
            zaacbxa.a_lrecl = (int) work_val ;
            zaacbxa.axcsarea = zaacbxa.a_lrecl ;
            break;
            
        case 1:
    
            if( (zaacbxa.axrfmba.fm2flag2 & 8) == 8 )
            {
                zaacbxa.axcsarea = (byte) 1;
            }
            else
            {
                zaacbxa.axcsarea = (byte) 0;
            }
            break;
            
        case 5:
            zaacbxa.axcsarea = zaacbxa.axrrplxa.r_areasz;
            break;
    }
    return 0;
}


//++
// --------------------------------------------------------
//   set information using filename system for indexed
// --------------------------------------------------------
//++

public override int yshwkey(int zafunccd, RCB zarcba, ACBX zaacbxa)
{

    // Bit 1 of a_infst records that the key information has been cached. It is added once so the
    // copy from axrkyinf is not repeated, and yidxsys clears it for alternate-index connectors so
    // they cache their own key.
    if((zaacbxa.a_infst & 2) != 2)
    {
        IndexedFile.fk1kyinf work_kyinfo = zaacbxa.axrkyinf;
        zaacbxa.a_kylen = work_kyinfo.fk1reckl;
        zaacbxa.a_kyrkp = (short) work_kyinfo.fk1reckd;
        // Only a flag value of exactly 128 marks duplicates. A value with other bits set as well
        // counts as no duplicates.
        if(work_kyinfo.fk1flag == 128)
        {
            zaacbxa.a_kydup = (byte) 1;
        }   
        else
        {
            zaacbxa.a_kydup = (byte) 0;
        }
        zaacbxa.a_kytyp = 0;
        zaacbxa.a_infst = (byte)(zaacbxa.a_infst + 2);
        
    }

    switch(zafunccd) {
    
        case 1:
            zaacbxa.axcsarea = zaacbxa.a_kyrkp;
            break;
            
        case 2:
            zaacbxa.axcsarea = zaacbxa.a_kylen;
            break;
            
        case 3:
            zaacbxa.axcsarea = zaacbxa.a_kytyp;
            break;
    }
    return 0;

}



//++
// --------------------------------------------------------
//  Check for new input/output flags to be reset
// --------------------------------------------------------
//++
public override int yshwocer(RCB zarcba, ACBX zaacbxa, PCB zapcba)
{
    int work_return = 0;

    FMB1cm work_fmb1ref;

    // Retest the filename system and the record info block
    // after each open/close despite that the info is cached !

    work_fmb1ref = zaacbxa.axrfmba;

    // Don't update FMB1 information if we have hit an unknown error

    if( (zaacbxa.axcacbxs & 1) == 0)
    {

        IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
        char work_erfd1 = fHandler.FileStatusHigh;
        char work_erfd2 = fHandler.FileStatusLow;

        if ( (work_fmb1ref.fm1sttu2 & 64) == 0)
        {
            if(work_fmb1ref.fm1fsdata.Block != null)
            {
                // The two status characters go straight into the caller's status area at Offset
                // and Offset + 1. The area must hold at least two bytes from Offset.
                work_fmb1ref.fm1fsdata.Block[work_fmb1ref.fm1fsdata.Offset] = (byte) work_erfd1;
                work_fmb1ref.fm1fsdata.Block[work_fmb1ref.fm1fsdata.Offset + 1] = (byte) work_erfd2;
                work_fmb1ref.fm1ioflg = (byte)(work_fmb1ref.fm1ioflg | 1);
            }
        }

        // Status "35" becomes runtime code 32516 and is not recorded as an error reference. Every
        // other status is recorded once, while bit 64 is still clear.
        if( (char) 0x33 == work_erfd1 && (char) 0x35 == work_erfd2)
        {
            zaacbxa.axcerror = 32516;
        }
        else if( (work_fmb1ref.fm1sttu2 & 64) == 0)
        {
            work_fmb1ref.fm1intfs = (short) override_zcseterr(zarcba, zaacbxa.axrfmba, zaacbxa);
            work_fmb1ref.fm1sttu2 = (byte)(work_fmb1ref.fm1sttu2 | 4);
            work_fmb1ref.fm1sttu2 = (byte)(work_fmb1ref.fm1sttu2 | 64);
            work_fmb1ref.fm1sttu2 = (byte)(work_fmb1ref.fm1sttu2 | 8);
            work_fmb1ref.fm1sttu2 = (byte)(work_fmb1ref.fm1sttu2 | 1);
        }

        zaacbxa.axcacbxs = (byte)(zaacbxa.axcacbxs | 1);
    }
    else
    {
        zaacbxa.axcacbxs = (byte)(zaacbxa.axcacbxs & ~1);
    }

    return work_return;

}



//++
// --------------------------------------------------------
// Check for new input/output flags after read/write
// --------------------------------------------------------
//++

public override int yshwioer(RCB zarcba, RPLX zarplxa)
{
    int work_return = 0;

    FMB1cm work_fmb1ref;
    ACBX work_acbxa2;

    work_fmb1ref = zarplxa.rxracbxa.axrfmba;

    // Use lower level for get/put

    if (zarplxa.rxracbxa.axrbacbx == null)
    {
        work_acbxa2 = zarplxa.rxracbxa;
    }
    else
    {
        work_acbxa2 = zarplxa.rxracbxa.axrbacbx;
    }
    
    IComExfhDriver work_handler = (IComExfhDriver) work_acbxa2.a_sysflh;
    char work_erfd1 = work_handler.FileStatusHigh;
    char work_erfd2 = work_handler.FileStatusLow;

    // A status whose first character is '0' counts as success here, whatever the second character
    // is, so the return code is cleared.
    if ((char) 0x30 == work_erfd1)
    {
        zarplxa.rxciortn = 0;
    }
    else 
    {
        // A non-zero return packs the two status characters into one int, high character in the
        // upper byte. For status "9A" that is (0x39 << 8) | 0x41 = 0x3941.
        zarplxa.rxciortn = (work_erfd1 << 8) | work_erfd2;
    }

    // Bit 64 of fm1sttu2 acts as a latch. Once an error reference has been recorded, later calls
    // no longer overwrite the status bytes or the reference.
    if ( (work_fmb1ref.fm1sttu2 & 64) == 0)
    {
        if(work_fmb1ref.fm1fsdata.Block != null)
        {
            work_fmb1ref.fm1fsdata.Block[work_fmb1ref.fm1fsdata.Offset] = (byte)work_erfd1;
            work_fmb1ref.fm1fsdata.Block[work_fmb1ref.fm1fsdata.Offset + 1] = (byte)work_erfd2;

            if ((char) 0x30 != work_erfd1)
            {
                work_fmb1ref.fm1ioflg |= 1;
            }   
        }
    }

    // Statuses "10", "23" and "22" are given fixed runtime codes before the general error path.
    // The general path is only reached for other statuses while bit 64 of fm1sttu2 is still clear.
    if( (char) 0x31 == work_erfd1 && (char) 0x30 == work_erfd2)
    {
        zarplxa.rxciortn = 32513;
    }
    else if( (char) 0x32 == work_erfd1 &&
            (char) 0x33 == work_erfd2)
    {
        zarplxa.rxciortn = 32516;
    }
    else if( (char) 0x32 == work_erfd1 &&
            (char) 0x32 == work_erfd2)
    {
        zarplxa.rxciortn = 32514;
    }
    else if( (work_fmb1ref.fm1sttu2 & 64) == 0)
    {

        // override method of JMP5VIOS call defining reference in FMB
        // for error reported (if any) since we have an enhanced method
        // to handle this for EXFH

        work_fmb1ref.fm1intfs = (short) override_zcsetfdb(zarcba, zarplxa.rxracbxa.axrfmba, zarplxa.rxracbxa);
        // These are the same four bits set in one statement elsewhere (4 | 64 | 8 | 1). Setting 64
        // here stops later calls from recording again.
        work_fmb1ref.fm1sttu2 = (byte) ((work_fmb1ref.fm1sttu2) | 4);
        work_fmb1ref.fm1sttu2 = (byte) ((work_fmb1ref.fm1sttu2) | 64);
        work_fmb1ref.fm1sttu2 = (byte) ((work_fmb1ref.fm1sttu2) | 8);
        work_fmb1ref.fm1sttu2 = (byte) ((work_fmb1ref.fm1sttu2) | 1);
    }

    // The physical error is always cleared after the status has been mapped, so a leftover value
    // never survives into the next request.
    zarplxa.rxracbxa.axcpherr = 0;

    return work_return;

}


//++
// --------------------------------------------------------
//   Do the system open!
// --------------------------------------------------------
//++

public override int yopnsys (RCB zarcba, ACBX zaacbxa)
{

    long work_wkretn;
    
    FMB1cm work_fmb1ref;
    
    // Open file and examine success
    // Call open routine and pass the ACB

    work_wkretn = 0;

    // Set global pointer to FMB
    // We also refresh fields in FMB (like OPTIONAL and other new parms passed at open)

    work_fmb1ref = zaacbxa.axrfmba;

    IComExfhDriver fHandler = ((IComExfhDriver) zaacbxa.a_sysflh);

    fHandler.SetFileControlDescriptor(zarcba, zaacbxa.axrfmba);

    // The open mode and options are set up only on the first open of the connector. A reopen with
    // bit 7 set in axcacbxs fails at once with -1.
    if (zaacbxa.axcacbxs == 0)
    {
        
        fHandler.SetOpenMode();

        // The exclusive option is taken from bit 2 of the second byte of fm1stprm.
        if((work_fmb1ref.fm1stprm[1] & 4) != 0)
        {
            fHandler.SetExclusive();
        }

        // Bit 7 of fm2flag2 selects the optional-file variants. Open modes 2 and 4 share one
        // modifier, and mode 3 adds none.
        if( (work_fmb1ref.fm2flag2 & 128) == 128 )
        {

            switch(work_fmb1ref.fm1omode)
            {
                case 1:
                    fHandler.AddOptionalInput();
                    break;
                case 2:
                    fHandler.AddOptionalIOExtend();
                    break;
                case 4:
                    fHandler.AddOptionalIOExtend();
                    break;
            }

        }
        else
        {

            switch(work_fmb1ref.fm1omode)
            {
                case 2:
                    fHandler.AddNotOptionalIOExtend();
                    break;
                case 4:
                    fHandler.AddNotOptionalIOExtend();
                    break;
            }

        }


        fHandler.FileNameLength = zaacbxa.axcflnml;

    }
    else
    {
        if( (zaacbxa.axcacbxs & 128) == 128)
        {
            return -1;
        }
    }

    zaacbxa.axcerror = 0;
    zaacbxa.axcpherr = 0;

    // A file system value of 16 skips the handler checks, the load and the open call. The status
    // stays 0, so the connector is marked open without calling the handler.
    if(zaacbxa.a_flsys != 16)
    {
        // Check that we have an INF file
        if (fHandler.InfFile != null && !fHandler.InfFile.Exists)
        {
            zaacbxa.axrfmba.fm1intfs = 142;
            zaacbxa.axrfmba.fm1insch = "EXFH-INF  ";
            zaacbxa.axrfmba.fm1sttu2 |= 4 | 64 | 8 | 1;
            return -1;  // Error
        }

        // Check that we have a Load mechanism
        if (fHandler.ExfhKey == null)
        {
            zaacbxa.axrfmba.fm1intfs = 141;
            zaacbxa.axrfmba.fm1insch = "LOAD-EXFH ";
            zaacbxa.axrfmba.fm1sttu2 |= 4 | 64 | 8 | 1;
            
            //EXIT
            return -1;
        }

        // Load failing
        if (fHandler.LoadFileHandler(zarcba, zaacbxa) < 0)
        {
            zaacbxa.axrfmba.fm1intfs = 141;
            if (zaacbxa.axrfmba.fm1excep != null)
            {
                zaacbxa.axrfmba.fm1insch = "LOAD-EXFH(" + zaacbxa.axrfmba.fm1excep.Message + ")";
            }
            else
            {
                zaacbxa.axrfmba.fm1insch = "LOAD-EXFH ";
            }
            zaacbxa.axrfmba.fm1sttu2 |= 4 | 64 | 8 | 1;

            //EXIT
            return -1;
        }

        // Any other open mode leaves m_funcnum as it was before the call.
        switch(work_fmb1ref.fm1omode)
        {
            case 1:
                    fHandler.m_funcnum = 250;
                break;
            case 3:
                    fHandler.m_funcnum = 506;
                break;
            case 2:
                    fHandler.m_funcnum = 762;
                break;
            case 4:
                    fHandler.m_funcnum = 1018;
                break;
        }
            
        // Make the call to EXFH
        fHandler.CallFileSystem();

        work_wkretn = fHandler.FileStatusCode;
        zaacbxa.axcerror = (int)work_wkretn;
        
    }

    // Any non-zero handler status becomes -1 for the caller. The real status stays in axcerror.
    if(work_wkretn == 0)
    {
        // Mark system is open for this fd
        zaacbxa.a_syscl = 1;
    }
    else
    {
        // Failed open on this connector
        work_wkretn = -1;
    }

    return (int) work_wkretn;

}

        
        
//++
// --------------------------------------------------------
//   Do the system close!
// --------------------------------------------------------
//++

public override int yclssys (RCB zarcba, ACBX zaacbxa, PCB zapcba)
{
    long work_wkretn = 0;

    zaacbxa.axcerror = 0;

    // Close file and examine success
    // Call close routine and pass the ACB

    work_wkretn = 0;

    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    
    // Assume simple close, using modifiers if they are set
    fHandler.m_funcnum = 33018;

    // fm1stprm[1] equal to 8 selects the alternate close. Every other value keeps the default
    // close set just above.
    switch(zaacbxa.axrfmba.fm1stprm[1])
    {
        case 0:
            fHandler.m_funcnum = 33018;
            break;
        case 8:
            fHandler.m_funcnum = 33274;
            break;
    }

    fHandler.CallFileSystem();

    work_wkretn = fHandler.FileStatusCode;
    zaacbxa.axcerror = (int)work_wkretn;

    // The handler is freed only after a successful close. After a failed close it stays loaded for
    // a retry or for error handling.
    if (work_wkretn == 0)
    {
        work_wkretn = 0;

        // Unload the handler since we don't need it anymore
        fHandler.FreeFileHandler();
        fHandler = null;
    }

    if (work_wkretn == 0)
    {    // Mark system is closed for this fd
        zaacbxa.a_syscl = 2;
    }
    else
    {    // Failed close
        work_wkretn = -1;
    }

    return (int)work_wkretn;
}


//++
// --------------------------------------------------------
//  Copy variable structure for accessing alternate index
// --------------------------------------------------------
//++

public override int yidxsys (RCB zarcba, ACBX zaacbxa)
{

    int work_flag = 0;

    zaacbxa.axcfldes = System.IntPtr.Zero;
    zaacbxa.a_flsys = zaacbxa.axrbacbx.a_flsys;
    zaacbxa.a_sysvl = zaacbxa.axrbacbx.a_sysvl;
    zaacbxa.a_flinf = zaacbxa.axrbacbx.a_flinf;
    // The alternate index takes the base file's settings but clears the cached-key bit, so yshwkey
    // loads this connector's own key.
    zaacbxa.a_infst = (byte) (zaacbxa.axrbacbx.a_infst & (~2));
    zaacbxa.a_rectyp = zaacbxa.axrbacbx.a_rectyp;
    zaacbxa.a_lrecl = zaacbxa.axrbacbx.a_lrecl;
    // It is marked open because it shares the base connector's handler, which is already open.
    zaacbxa.a_syscl = 1;

    return work_flag;

}



//++
// ----------------------------------------
//        JMP5VIOS reference override section
// ----------------------------------------
//++

//++
// Get INF file name from runtime system
//++

public override long ygetinfn(RCB zarcba, ACBX zaacbxa, string zaflnmad, short zaflnmln, ref string zainfnm)
{
    string data_source;
    bool data_delimit = false;
    short cn;
    short cl;
    string tbuffer = new string('\0', 1024);
    tbuffer = "";
    
    // Get FILENAME clause if present

    // Ignore "ASSIGN TO" (1:10) 
    
    cn = (short)JMP5VIOSC.yschcnm(zaflnmad, zaflnmln, 2);
    if(-1 == cn)
    {
        return -1;
    }
    cn++;
    // With no INF( clause, 0 is returned and zainfnm is set to an empty string.
    if((cn + 4) < zaflnmln && zaflnmad[cn]=='I' && zaflnmad[cn+1]=='N' &&
        zaflnmad[cn+2]=='F' && zaflnmad[cn+3]=='(')
    {
        string INF = "INF(";
        cn += (short)INF.Length;
        cl = 0;
        
        // Check for delimit option in environment
        data_source = COBOLEnvironment.JMP1GENV(zarcba.RCBWCILI.ILILIAA.LIAPCBA,
                                                "@CBR_EXFH_INFPATH_DELIMITSPACE",0);
        if(data_source != null)
        {
            data_source = data_source.ToUpper();
            data_delimit = data_source.Equals("YES");
        }
        
        // When @CBR_EXFH_INFPATH_DELIMITSPACE is YES in any case, the path ends at the first blank
        // or ')'. Otherwise it runs to the last quote or the last ')'.
        if(data_delimit)
        {
            // Delimit option (spaces allowed in path)

            while(cn < zaflnmln && zaflnmad[cn]!=' ' && zaflnmad[cn]!=')')
            {
                tbuffer += zaflnmad[cn];
                cn++;
                cl++;
            }

            // File name cannot be blank - ERROR
            if(cl <= 0)
            {
                return -1;
            }

            // Ignore blanks

            while(cn < zaflnmln && zaflnmad[cn] == ' ')
            {
                cn++;
            }
            
            if(cn < zaflnmln && zaflnmad[cn]==')')
            {
                cn++;
            }
            else
            {
                //Error we have not found the end of the filename
                zaacbxa.axrfmba.fm1intfs = 142;
                zaacbxa.axrfmba.fm1insch = "EXFH-INF  ";
                zaacbxa.axrfmba.fm1sttu2 |= 4 | 64 | 8 | 1;
                return -1;

            }
                
        }
        else
        {
            // If CONTAINS Quote, strip off quotes
            bool data_hasquote = zaflnmad.Contains("\"");
            short e_quote = -1;
            
            if(data_hasquote)
            {
                // Quotes are searched across the whole string, not from the INF( position. For
                // INF("a b") the path is a b.
                cn = (short)zaflnmad.IndexOf("\"");
                cn++;
                e_quote = (short)zaflnmad.LastIndexOf("\"");
            }
            else
            {
                // Without quotes the last ')' in the whole string ends the path, so a later ')' in
                // the name is taken into it.
                e_quote = (short)zaflnmad.LastIndexOf(")");
            }
            
            if (e_quote == -1)
            {
                return -1;
            }

            // A closing quote or bracket at or before the path start gives cl = 0, which fails as
            // a blank name.
            while(cn < e_quote)
            {
                tbuffer += zaflnmad[cn];
                cn++;
                cl++;
            }

            // File name cannot be blank - ERROR
            if(cl <= 0)
            {
                return -1;
            }

            // Ignore blanks

            while(cn < zaflnmln && zaflnmad[cn] == ' ')
            {
                cn++;
            }
            
            // If we have quote, skip this to get final ")"

            if(data_hasquote)
            {
                if(cn < zaflnmln && zaflnmad[cn] == '"')
                {
                    cn++;
                }
                else
                {
                    zaacbxa.axrfmba.fm1intfs = 142;
                    zaacbxa.axrfmba.fm1insch = "EXFH-INF  ";
                    zaacbxa.axrfmba.fm1sttu2 |= 4 | 64 | 8 | 1;
                    return -1;
                }
                    
            }
            else
            {
                // If we find ending bracket, jump over this to
                // test for CREATE
            
                if(cn < zaflnmln && zaflnmad[cn]==')')
                {
                    cn++;
                }
                else
                {
                    zaacbxa.axrfmba.fm1intfs = 142;
                    zaacbxa.axrfmba.fm1insch = "EXFH-INF  ";
                    zaacbxa.axrfmba.fm1sttu2 |= 4 | 64 | 8 | 1;
                    return -1;
                }
            }
        }
    }
    
    zainfnm = tbuffer ;

    return 0;

}

//++
// This method overrides the version in JMP5VIOS so that we can return the length of
// the record read / records effective in a sequential indexed read.  Eg. where we use
// "ASSOCIATE WITH..." we insert the data into the logical record as well as the
// associated one, but we report back the logical record length - that can then be
// set into the DR area.
//++
public override int ygetreclen(RCB zarcb,ACBX zaacbxa)
{
    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    return (int) fHandler.RecordLength;
}

//++
// This method is the setter analogue to ygetreclen
//++
public override void ysetreclen(ACBX zaacbxa,int zareclen)
{
    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    // A negative length wraps to a large uint. Callers pass the record length, which is never
    // negative.
    fHandler.RecordLength = (uint) zareclen;
    return;
}

//++
// Get relative number used in MCRNT calculations
//++

public override long ygetrelnum(RCB zarcb,ACBX zaacbxa)
{
    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    return (long) fHandler.RelativeNumber;
}

public override void ysetrelnum(ACBX zaacbxa,int zarelnum)
{
    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    // A negative relative number wraps to a very large ulong.
    fHandler.RelativeNumber = (ulong) zarelnum;
    return;
}


//-----------------------------------------------------
//  Set keynum
//  (required during add/delete/update for XFH)
//-----------------------------------------------------

public override void ysetkeynum(ACBX zaacbxa,int zakeynum)
{
    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    fHandler.KeyNumber = zakeynum;
    return;
}

//-----------------------------------------------------
//  Set keylen
//-----------------------------------------------------
public override void ysetkeylen(ACBX zaacbxa,int zakeylen)
{
    IComExfhDriver fHandler = (IComExfhDriver) zaacbxa.a_sysflh;
    fHandler.KeyLength = (ushort) zakeylen;
    return;
}

//-----------------------------------------------------
//
// Erase record (delete at current open position)
//
//-----------------------------------------------------

public override int yerase (RCB zarcb , RPLX zarplx)
{

    int re = 0;
    int zawrkrtn = 0;
    ACBX work_acb1;

    if (zarplx.rxracbxa.axrbacbx == null)
    {
        work_acb1 = zarplx.rxracbxa;
    }
    else
    {
        work_acb1 = zarplx.rxracbxa.axrbacbx;
    }
    
    IComExfhDriver work_handler = (IComExfhDriver) work_acb1.a_sysflh;

    // We need relative number set else we will delete the wrong record
    if((zarplx.rxroptcd & 134217728u) == 134217728u)
    {
        if(work_acb1.axratrb[0] == 'R')
        {
            // For a relative file the relative number must be set before the delete, or another
            // record is deleted.
            ysetrelnum(work_acb1, ((FWAvr)work_acb1.axrfmba.fm1fwa).fwrarg);
        }
    }

    work_handler.m_funcnum = 63482;
    work_handler.CallFileSystem();
    zawrkrtn = work_handler.FileStatusCode;
    
    if(zawrkrtn == 0)
    {
        zarplx.rxcsyscl = 64;
        zarplx.rxciortn = zawrkrtn;
        re = 0;
    }
    else
    {
        zarplx.rxrfldcd = 1;
        // On failure, base service 36 maps the status. Its result, read back from rxcsarea, is
        // what the caller gets.
        base.JMP5VIOS(zarcb, work_acb1.axrfmba, 36u, zarplx);
        zawrkrtn = zarplx.rxcsarea;
        re = zawrkrtn;
    }

    return re;

}


//-----------------------------------------------------
//
// Get from file (do read)
// Specify also how the read stores the record and key
//
//-----------------------------------------------------

public override int yget(RCB zarcb, RPLX zarplx)
{

    int re = 0;
    ACBX work_acb1;

    if (zarplx.rxracbxa.axrbacbx == null)
    {
        work_acb1 = zarplx.rxracbxa;
    }
    else
    {
        work_acb1 = zarplx.rxracbxa.axrbacbx;
    }
    
    IComExfhDriver work_handler = (IComExfhDriver) work_acb1.a_sysflh;

    zarplx.rxrsyscl = 16;

    // Option bit 28 selects the sequential-read family and bit 27 the keyed-read family. Within
    // each, rxroptex bits 18 and 19 and axrmacex bits 30 and 31 pick the variant code. With
    // neither bit set, m_funcnum keeps its previous value.
    if ((zarplx.rxroptcd & 268435456u) == 268435456u)
    {

        if ((zarplx.rxroptcd & 16384u) == 16384u)
        {
            if ((zarplx.rxroptex & 262144u) == 262144u)
            {
                work_handler.m_funcnum = 36346;
            }
            else if ((zarplx.rxroptex & 524288u) == 524288u)
            {
                if ((work_acb1.axrmacex & 1073741824u) == 1073741824u)
                {
                    work_handler.m_funcnum = 55546;
                }
                else if ((work_acb1.axrmacex & 2147483648u) == 2147483648u)
                {
                    work_handler.m_funcnum = 55802;
                }
                else
                {
                    work_handler.m_funcnum = 62970;
                }
            }
            else
            {
                work_handler.m_funcnum = 62970;
            }
        }
        else if ( (zarplx.rxroptex & 262144u) == 262144u)
        {
            work_handler.m_funcnum = 36090;
        }
        else if ( (zarplx.rxroptex & 524288u) == 524288u)
        {
            if((work_acb1.axrmacex & 1073741824u) == 1073741824u)
            {
                work_handler.m_funcnum = 57082;
            }   
            else if ((work_acb1.axrmacex & 2147483648u) == 2147483648u)
            {
                work_handler.m_funcnum = 57338;
            }
            else
            {
                work_handler.m_funcnum = 63994;
            }
        }
        else
        {
            work_handler.m_funcnum = 63994;
        }
    }
    else if ((zarplx.rxroptcd & 134217728u) == 134217728u)
    {

        // Set key number / relative number according to how dynamically defined
        // otherwise we always read on the current record

        if(zarplx.rxracbxa.axratrb[0] == 'R')
        {
            ysetrelnum(work_acb1, ((FWAvr)work_acb1.axrfmba.fm1fwa).fwrarg);
        }
        else if(work_acb1.axratrb[0] == 'K')
        {
            ysetkeynum(work_acb1, ((FWAvk)work_acb1.axrfmba.fm1fwa).fwkkeyno);
        }
   
        // Map the Runtime system's options to additional modifier codes

        if((zarplx.rxroptex & 262144u) == 262144u)
        {
            work_handler.m_funcnum = 36602;
        }
        else if((zarplx.rxroptex & 524288u) == 524288u)
        {

            if((work_acb1.axrmacex & 1073741824u) == 1073741824u)
            {
                work_handler.m_funcnum = 56058;
            }
            else if((work_acb1.axrmacex & 2147483648u) == 2147483648u)
            {
                work_handler.m_funcnum = 56314;
            }
            else
            {
                work_handler.m_funcnum = 63226;
            }
        }
        else
        {
            work_handler.m_funcnum = 63226;
        }

    }

    work_handler.CallFileSystem();
    
    if(work_handler.FileStatusCode == 0x00000000)
    {
        zarplx.rxcsyscl = 16;
        re = 0;

        // Set relative number
        // (Update to FMB-relkeynum)

        if(zarplx.rxracbxa.axratrb[0] == 'R')
        {
            // After a successful read of a relative file, the handler's relative number is copied
            // to rxcrrn so the caller sees the record that was read.
            zarplx.rxcrrn = (int) ygetrelnum(zarcb, work_acb1);
        }

    }
    else
    {
        zarplx.rxrfldcd = 1;
        base.JMP5VIOS(zarcb, work_acb1.axrfmba, 36u, zarplx);
        re = zarplx.rxcsarea;
    }

    return re;

}


//-----------------------------------------------------
//
// Point to a dataset to position the file
//
//-----------------------------------------------------

public override int ypoint(RCB zarcb, RPLX zarplx)
{

    int re = 0;
    ACBX work_acb1;

    if (zarplx.rxracbxa.axrbacbx == null)
    {
        work_acb1 = zarplx.rxracbxa;
    }
    else
    {
        work_acb1 = zarplx.rxracbxa.axrbacbx;
    }
    
    IComExfhDriver work_handler = (IComExfhDriver) work_acb1.a_sysflh;

    // The tests run in priority order, and the first matching option sets the code. With no match,
    // the previous code is used.
    if ((zarplx.rxroptcd & 1048576u) == 1048576u)
    {
        work_handler.m_funcnum = 59898;
    }
    else if ((zarplx.rxroptex & 134217728u) == 134217728u)
    {
        work_handler.m_funcnum = 60154;
    }
    else if ((zarplx.rxroptcd & 524288u) == 524288u)
    {
        work_handler.m_funcnum = 60410;
    }
    else if ((zarplx.rxroptex & 33554432u) == 33554432u)
    {
        work_handler.m_funcnum = 65274;
    }
    else if ((zarplx.rxroptex & 67108864u) == 67108864u)
    {
        work_handler.m_funcnum = 65530;
    }

    //++
    // Update the record number or key before the point
    //++

    if(work_acb1.axratrb[0] == 'R')
    {
        int work_relnum = ((FWAvr)work_acb1.axrfmba.fm1fwa).fwrarg;
        ysetrelnum(work_acb1, work_relnum);
    }
    else if(work_acb1.axratrb[0] == 'K')
    {
        ysetkeynum(work_acb1, ((FWAvk)work_acb1.axrfmba.fm1fwa).fwkkeyno);
        // The key length comes from the third byte of fm1stprm, so the handler compares only that
        // many key bytes.
        ysetkeylen(work_acb1, (int) ((IndexedFile) work_acb1.axrfmba).fm1stprm[2]);
    }

    zarplx.rxcsyscl = 80;
    work_handler.CallFileSystem();
    
    if( (long)work_handler.FileStatusCode == 0)
    {

        zarplx.rxcsyscl = 80;
        re = 0;

        if(zarplx.rxracbxa.axratrb[0] == 'R')
        {
            zarplx.rxcrrn = (int) ygetrelnum (zarcb, work_acb1);
        }

    }
    else
    {

        zarplx.rxrfldcd = 1;
        base.JMP5VIOS(zarcb, work_acb1.axrfmba, 36u, zarplx);
        re = (int) zarplx.rxcsarea;

    }

    return re;

}


//-----------------------------------------------------
//
// Put a record to the database
//
//-----------------------------------------------------

public override int yput(RCB zarcb, RPLX zarplx)
{

    int re = 0;
    ACBX work_acb1;

    if (zarplx.rxracbxa.axrbacbx == null)
    {
        work_acb1 = zarplx.rxracbxa;
    }
    else
    {
        work_acb1 = zarplx.rxracbxa.axrbacbx;
    }
    
    IComExfhDriver work_handler = (IComExfhDriver) work_acb1.a_sysflh;

    // EXFH requires the current record number set for any relative
    // file that is not positioned.
    ysetreclen(work_acb1, zarplx.rxrrecle);

    if(work_acb1.axratrb[0] == 'R')
    {
        int work_rrn = ((FWAvr)work_acb1.axrfmba.fm1fwa).fwrarg;
        ysetrelnum(work_acb1, work_rrn);
    }

    zarplx.rxrsyscl = 32;

    if ((zarplx.rxroptcd & 4194304u) == 4194304u)
    {
        work_handler.m_funcnum = 62714;
    }
    else
    {
        work_handler.m_funcnum = 62458;
    }

    // For a write with advancing, the line count and the advance code replace the plain write code
    // set just above.
    if((zarplx.rxrmodcb & 2) == 2)
    {

        work_handler.LineCount = zarplx.rxradvno;

        if( (zarplx.rxradvcd & 16) == 16)
        {
            if((zarplx.rxradvcd & 15) == 8)
            {
                work_handler.m_funcnum = 58874;
            }
            else
            {
                work_handler.m_funcnum = 57850;
            }
        }
        else if( (zarplx.rxradvcd & 15) == 8 ||
                ((zarplx.rxradvcd & 15) == 15
                && (zarplx.rxracbxa.axrfmba.fm1stprm[1] & ZCADVDOW) == 1) )
        {
            work_handler.m_funcnum = 59130;
        }
        else
        {
            work_handler.m_funcnum = 58106;
        }

    }

    work_handler.CallFileSystem();

    if (work_handler.FileStatusCode == 0x00000000)
    {
        zarplx.rxrsyscl = 32;
        re = 0;

        // Set relative number

        if(zarplx.rxracbxa.axratrb[0] == 'R')
        {
            zarplx.rxcrrn = (int) ygetrelnum (zarcb, work_acb1);
        }
        
    }
    else
    {
        zarplx.rxrfldcd = 1;
        base.JMP5VIOS(zarcb, work_acb1.axrfmba, 36u, zarplx);
        re = zarplx.rxcsarea;
    }

    return re;

}



//-----------------------------------------------------
//
// Close Special
// ----------------
// Closes external file handles - does not close
// the logical connector for the FD
//
//-----------------------------------------------------

public override void override_open_after_ERROR(ACBX zaacbxa)
{

    IComExfhDriver work_handler = (IComExfhDriver) zaacbxa.a_sysflh;

    // If we have an error and we have opened the dataset,
    // free the resource

    work_handler.FreeFileHandler();

    return ;

}


//-----------------------------------------------------
//
// Prepare a dataset
//
//-----------------------------------------------------

public override int override_open_after_NOENTRY(ACBX zsacbxa)
{
    int work_return = 0;
    // An axcacbxs value of exactly 16 means the extra 16 was already added, so a second call
    // reports error 32517 instead of adding it again.
    if (16 == zsacbxa.axcacbxs)
    {

        zsacbxa.axcerror = 32517;
        return work_return;

    }    
    if ( (zsacbxa.axrmacex & 134217728u ) == 134217728u)
    {
        zsacbxa.axcacbxs += 16;
    }
    return work_return;

}


//-----------------------------------------------------
//
// Build ManagedFileHandler
//
//-----------------------------------------------------


IComExfhDriver yCreateObject (RCB zarcba, ACBX zaacbxa)
{

    String datasource;
    short srcln;
    ushort fln;
    string inffile = new string(' ', 1024);

    // Systems environment - filename FD string

    string FD_FILENAME = new string(' ', 1024);
    // With file-info type 0 the FD name is looked up in the environment. Types 1, 3 and 4 use it
    // directly. Any other type keeps a 1024-blank name.
    switch(zaacbxa.axrfiinf & 15)
    {
        case 0:
            FD_FILENAME = COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA, zaacbxa.axrfmba.fm1fwa.fwaflid, 1u);
            break;
        case 1:
        case 3:
        case 4:
            FD_FILENAME = zaacbxa.axrfmba.fm1fwa.fwaflid;
            break;
    }
    
    datasource = FD_FILENAME;
    srcln = (short)FD_FILENAME.Length;
    // A -1 return from ygetinfn becomes 65535 in ushort. Any non-zero value uses the environment
    // settings instead of an INF.
    fln = (ushort)ygetinfn(zarcba, zaacbxa, datasource, srcln, ref inffile);


    // First, test whether we have an INF in the normal place
    // We define the exfhkey from here, or any EXFH_API/CLASS
    // in the environment

    bool USE_LOAD_CLASS = false;

    string envtest = null;
    string loadenv = null;

    System.IO.FileInfo handle_INF = null;

    // We handle the INF position and load environment variable by searching the CBR_EXFH environment.

    if(fln == 0 && !string.IsNullOrEmpty(inffile))
    {
        // Standard test  (EXFH_API)
       
        handle_INF = new FileInfo(inffile);

        if (handle_INF.Exists)
        {

            // An API entry in the INF selects the loadable class path. A CLASS entry alone, or
            // neither, uses the managed handler.
            if(COBOLEnvironment.JMP1GPPS(zarcba.RCBWPCBA,
                                    "EXFH",
                                    "@CBR_EXFH_API",
                                    out envtest,
                                    handle_INF.FullName,
                                    3u) <= 0)
            {

                // If no API defined, use CLASS

                if(COBOLEnvironment.JMP1GPPS(zarcba.RCBWPCBA,
                                "EXFH",
                                "@CBR_EXFH_CLASS",
                                out envtest,
                                handle_INF.FullName,
                                3u) <=0)
                {
                    envtest = null;
                }

            }
            else
            {
                USE_LOAD_CLASS = true;
            }

            if(COBOLEnvironment.JMP1GPPS(zarcba.RCBWPCBA,
                            "EXFH",
                            "@CBR_EXFH_LOAD",
                            out loadenv,
                            handle_INF.FullName,
                            3u) <= 0)
            {
                loadenv = null;
            }  

        }

    }
    else
    {
        envtest = COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA,
                                            "@CBR_EXFH_API",0,out zaacbxa.axrfmba.fm1excep);
        if(envtest == null)
        {
            envtest = COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA,
                                            "@CBR_EXFH_CLASS",0,out zaacbxa.axrfmba.fm1excep);
        }
        else
        {
            USE_LOAD_CLASS = true;
        }
        
        loadenv = COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA,
                                        "@CBR_EXFH_LOAD",0,out zaacbxa.axrfmba.fm1excep);
    }

    IComExfhDriver full_obj;

    // Use the location of the class if we know where it is

    if(USE_LOAD_CLASS)
    {
        // Double-checked loading under static lock 62 loads the assembly once per PCB, even when
        // several connectors open at the same time.
        if(zarcba.RCBWPCBA.PCBWNEXFAHD == (Assembly)null)
        {
            Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zarcba.RCBWPCBA,
                            1,
                            62);
            try
            {
                if(zarcba.RCBWPCBA.PCBWNEXFAHD == (Assembly)null)
                {
                    Assembly EXFHAssmbl;

                    GetAssembly.JMP1ASMLOAD(zarcba.RCBWPCBA, "IO.EXFH", out EXFHAssmbl);
                    
                    zarcba.RCBWPCBA.PCBWNEXFAHD = EXFHAssmbl;
                    
                }
            }
            finally
            {
            // The lock is released in finally, so a failed assembly load never leaves lock 62
            // held.
            Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zarcba.RCBWPCBA,
                            3,
                            62);
            }
        }
        
        // Create an object loaded from the ExternalFileHandler assembly - this is a proxy
        // so can only be accessed via the interface definition
        Object RemoteObject;
        GetAssembly.JMP1CREATEOBJ(zarcba, zarcba.RCBWPCBA.PCBWNEXFAHD,
            "Pelvitia.COBOL.Runtime.IO.FileSystem.ExternalFileHandler", out RemoteObject);

        // The created object is reachable only through the interface, so the cast must be to
        // IComExfhDriver.
        full_obj = (IComExfhDriver)RemoteObject;
    }
    else
    {
        full_obj = new ManagedFileHandler(zaacbxa.axrfmba);
    }

    full_obj.ExfhKey = envtest;
    full_obj.ExfhLoad = loadenv;
    // handle_INF stays null when environment variables were used, and yopnsys then skips the INF
    // existence check.
    full_obj.InfFile = handle_INF;

    return full_obj;
    
}
   
       
}

}
