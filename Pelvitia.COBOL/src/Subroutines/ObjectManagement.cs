using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    internal sealed class ObjectManagement
    {
        /// <summary>
        /// Per-run driver taken from the current RCB; it is null when no RCB is available, and
        /// callers then throw inside their try blocks.
        /// </summary>
        internal static IComCompatibleADriver Instance {
            get {
                RCB rcb = SRI_IO.GetRCBwithAsm();
                if (rcb == null) {
                    return null;
                }
                return rcb.RCBWPCBA.PCBWACIOOBJ;
            }
        }

        internal static IComCompatibleLEDriver LEInstance {
            get {
                RCB rcb = LE_HEAP_RCB.GetRCBwithAsm();
                if (rcb == null) {
                    return null;
                }
                return rcb.RCBWPCBA.PCBWLEHPOBJ;
            }
        }

        public ObjectManagement()
        {
        }

        // you need to add a new item to the enum type if you want to add another type of object.
        internal enum ObjectType
        {
            REGEX = 0,
            MATCH,
            LIST_DIRECTORY,
            /// <summary>
            /// Keep this last; it equals the number of object types.
            /// </summary>
            OBJECT_TYPE_NUM        // always last element
        }
    }
}
