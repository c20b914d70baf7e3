/*
 * Holds a snapshot of the matching files and subdirectories of one directory and hands them out
 * one at a time. The four-argument constructor fills the arrays chosen by a search attribute, sets
 * the matching count and mode flag, and reports status through its ref parameter. GetNextFiles and
 * GetNextDir then walk the arrays with forward-only cursors and return null once each is
 * exhausted. Entries come from GetFiles and GetDirectories with the pattern, so only the top
 * directory is searched.
 */
using System;
using Pelvitia.COBOL.Subroutines;

namespace Pelvitia.COBOL.Subroutines;

internal class DirectoryFileList
{

    public System.IO.FileInfo[] zsfiles;
    public System.IO.DirectoryInfo[] zsdir;
    private UInt32 zsfileindex;
    private UInt32 zsdirindex;

    public int zsFilecount;
    public int zsDircount;

    public bool zsFileinfoFlag;
    public bool zsDirinfoFlag;
    public bool zsFileDirinfoFlag;

    public DirectoryFileList()
    {
    }

    /// <summary>
    /// Fills both arrays but leaves counts and mode flags at their defaults.
    /// </summary>
    public DirectoryFileList(string zaDirName, string zaPattern)
    {
        var zsDirectory = new System.IO.DirectoryInfo(zaDirName);

        zsfiles = zsDirectory.GetFiles(zaPattern);
        zsdir = zsDirectory.GetDirectories(zaPattern);

        zsfileindex = 0;
        zsdirindex = 0;
    }

    public DirectoryFileList(string zaDirName, string zaPattern, short zaSearchAttribute, ref int zaStatus)
    {
        var zsDirectory = new System.IO.DirectoryInfo(zaDirName);

        zaStatus = CBLCommons.CBL_DIR_SCAN_SUCCESS;
        // Only the arrays the attribute asks for are created and the other stays null, so
        // GetNextFiles or GetNextDir should only be called in modes that filled their array.
        switch (zaSearchAttribute)
        {
            case CBLCommons.SEARCH_FILE:
                zsfiles = zsDirectory.GetFiles(zaPattern);
                zsfileindex = 0;
                zsFilecount = zsfiles.Length;
                zsFileinfoFlag = true;
                if (zsfiles.Length == 0)
                {
                    zaStatus = CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
                    return;
                }
                break;
            case CBLCommons.SEARCG_DIRECTORY:
                zsdir = zsDirectory.GetDirectories(zaPattern);
                zsdirindex = 0;
                zsDircount = zsdir.Length;
                zsDirinfoFlag = true;
                if (zsdir.Length == 0)
                {
                    zaStatus = CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
                    return;
                }
                break;
            case CBLCommons.SEARCH_FILE_DIR:
                zsFileDirinfoFlag = true;
                zsfiles = zsDirectory.GetFiles(zaPattern);
                zsdir = zsDirectory.GetDirectories(zaPattern);
                zsFilecount = zsfiles.Length;
                zsDircount = zsdir.Length;
                if ((zsfiles.Length == 0) && (zsdir.Length == 0))
                {
                    zaStatus = CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
                    return;
                }
                break;
            // Any other attribute sets status 1 and enumerates nothing.
            default:
                zaStatus = CBLCommons.CBL_DIR_SCAN_UNABLE_START_SEARCH;
                break;
        }
    }

    public System.IO.FileInfo GetNextFiles()
    {
        // The cursor only increases, so each entry is returned once and later calls return null.
        if (zsfileindex < zsfiles.Length)
        {
            return zsfiles[zsfileindex++];
        }
        else
        {
            return null;
        }
    }
    public System.IO.DirectoryInfo GetNextDir()
    {
        if (zsdirindex < zsdir.Length)
        {
            return zsdir[zsdirindex++];
        }
        else
        {
            return null;
        }
    }
}
