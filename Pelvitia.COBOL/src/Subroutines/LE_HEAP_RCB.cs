using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    internal static class LE_HEAP_RCB
    {
        internal static void AsmLoad(RCB zarcba)
        {
            PCB zpcba = zarcba.RCBWPCBA;
            // When a driver object is already stored on the PCB, this returns at once and skips
            // both StaticLock calls.
            if (zpcba.PCBWLEHPOBJ != null)
            {
                return;
            }
            try
            {
                StaticLock.JMP1SSYC(zpcba, 1, 66);
                // Rechecked after the StaticLock call, so a driver stored by another caller in the
                // meantime is reused rather than loaded a second time.
                if (zpcba.PCBWLEHPOBJ != null)
                {
                    return;
                }
                GetAssembly.JMP1ASMLOAD(zarcba, "Subroutines.CompatibleLE", out var asmCompatibleLE);
                // The assembly handle is stored before the object is created, so it stays set even
                // if creation or the cast below throws.
                zpcba.PCBWLEHPAHD = asmCompatibleLE;
                GetAssembly.JMP1CREATEOBJ(zarcba, asmCompatibleLE, "Pelvitia.COBOL.Runtime.Subroutines.CompatibleLE", out var driver);
                zpcba.PCBWLEHPOBJ = (IComCompatibleLEDriver)driver;
            }
            finally
            {
                // Runs on every exit, including the early return and any exception from loading.
                StaticLock.JMP1SSYC(zpcba, 3, 66);
            }
        }

        internal static RCB GetRCBwithAsm()
        {
            var zrcba = Management.JMP1GRCB(1);
            // Returns null without calling AsmLoad when there is no RCB or its RCBWCILI is null.
            if (zrcba == null || zrcba.RCBWCILI == null)
                return null;
            AsmLoad(zrcba);
            return zrcba;
        }

        internal static int Invoke(Func<RCB, int> task)
        {
            var zrcba = ObjectManagement.LEInstance.RCB;
            // Returns -1 without running the task when there is no RCB.
            if (zrcba == null) return -1;
            return task(zrcba);
        }
    }
}
