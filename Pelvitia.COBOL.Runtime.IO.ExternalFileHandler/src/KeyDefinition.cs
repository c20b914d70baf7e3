using System;
using System.Linq;
namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    /// <summary>
    /// Containing information of a key of an indexed file.
    /// </summary>
    public class KeyDefinition
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public KeyDefinition(KeyComponent[] keycomps)
        {
            // The array is stored as given and may be null. One key can be made of several
            // separate segments of the record.
            KeyComponents = keycomps;
        }

        /// <summary>
        /// A key consists of a set of segments defined by components.
        /// </summary>
        public KeyComponent[] KeyComponents
        { get; private set; }

        /// <summary>
        /// Flags of a key.
        /// Duplicates
        /// Primary*
        /// </summary>
        public KeyFlags KeyFlags
        { get; set; }
    }

    /// <summary>
    /// This shows the component element constituting the key of an indexed file.
    /// </summary>
    public class KeyComponent
    {
        /// <summary>
        /// The order flags for the key.
        /// DuplicatesInOrder
        /// Descending
        /// </summary>
        public KeyComponentOrdering Ordering
        { get; set; }

        /// <summary>
        /// Description on the kind of the key
        /// </summary>
        public KeyComponentType Type
        { get; set; }

        /// <summary>
        /// This indicates the offset from the beginning of the record in bytes.
        /// </summary>
        public ushort Offset
        { get; set; }

        /// <summary>
        /// Indicate the length of the key in byte.
        /// </summary>
        public ushort Length
        { get; set; }
    }
}
