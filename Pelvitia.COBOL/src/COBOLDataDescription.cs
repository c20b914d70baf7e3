using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Pelvitia.COBOL {
    /// <summary>
    /// This class represents COBOL variable specification for debugger.
    /// </summary>
    [DebuggerDisplay("Symbol={Symbol},Category={Category}")]
    public class COBOLDataDescription {
        /// <summary>
        /// Variable Name
        /// </summary>
        string SymbolName;
        /// <summary>
        /// Variable Category
        /// </summary>
        byte DataCategory;
        /// <summary>
        /// Variable Relative Address
        /// </summary>
        int DataOffset;
        /// <summary>
        /// Variable memory footprint data span
        /// </summary>
        int DataLength;
        /// <summary>
        /// COBOL symbol kind
        /// </summary>
        COBOLDataKind DataKind;
        /// <summary>
        /// Variable Numeric Information
        /// </summary>
        COBOLNumericInfo NumInfo;
        /// <summary>
        /// Varieble Picture Information
        /// </summary>
        COBOLPictureInfo PicInfo;
        /// <summary>
        /// Variable Bit Information
        /// </summary>
        COBOLBitInfo BitInfo;
        /// <summary>
        /// Variable Usage ID
        /// </summary>
        byte UsageID;
        /// <summary>
        /// Variable Attributes
        /// </summary>
        ushort Attributes;
        /// <summary>
        /// Variable addition information flags
        /// </summary>
        byte Flags;
        /// <summary>
        /// Variable table(ODO/Occurs) information
        /// </summary>
        COBOLOccursInfo OccInfo;
        /// <summary>
        /// Variable index owner name
        /// </summary>
        string IndexOwnerName;
        /// <summary>
        /// Holds variable hierarchy children
        /// </summary>
        COBOLDataDescription[] Children;
        /// <summary>
        /// Holds variable hierarchy parent
        /// </summary>
        COBOLDataDescription Parent;
        /// <summary>
        /// Variable miscellaneous info.
        /// </summary>
        string DataMiscellaneous;

        /// <summary>
        /// Constructor
        /// </summary>
        public COBOLDataDescription () {
            SymbolName = null;
            DataCategory = 0;
            DataOffset = 0;
            DataLength = 0;
            DataKind = COBOLDataKind.Normal;
            NumInfo = null;
            PicInfo = null;
            BitInfo = null;
            UsageID = 0;
            Attributes = 0;
            Flags = 0;
            OccInfo = null;
            Children = null;
            Parent = null;
        }

        /// <summary>
        /// Constructor with encoded string to decode.
        /// </summary>
        /// <param name="encodedDescription">Descriotion string ( {Description} or &lt;Description&gt; )</param>
        /// <param name="omitSymbol">Omit symbol part in decoding</param>
        public COBOLDataDescription (string encodedDescription, bool omitSymbol) : this() {
            // Trimming first means the bracket checks look at the real delimiters. An empty or
            // blank string makes desc[0] throw IndexOutOfRangeException.
            string desc = encodedDescription.Trim();

            // The omit flag is set before decoding because InternalDecode reads it to skip the
            // symbol field and the ODO name, and it passes the same mode to every child.
            if (omitSymbol) {
                Flags |= (byte)COBOLDescFlags.IsSymbolOmitted;
            }

            // Angle brackets mark a REDEFINES item. Encode later reads this flag to choose '<' or
            // '{' again.
            if (desc[0] == '<') {
                Flags |= (byte)COBOLDescFlags.Redefines;
                if (desc[desc.Length - 1] != '>') {
                    throw new ArgumentException("Cannot be decoded: " + desc);
                }
            } else if (desc[0] == '{' && desc[desc.Length - 1] != '}') {
                throw new ArgumentException("Cannot be decoded: " + desc);
            }
            // Only the outer pair is stripped, so "{A;1;0;4}" decodes "A;1;0;4".
            InternalDecode(desc.Substring(1, desc.Length - 2));
        }
        /// <summary>
        /// The fields are separated by ';' in a fixed order: symbol, category (hex), offset,
        /// length, detail, usage, attributes (hex) and occurs. Nested child descriptions follow the
        /// last field.
        /// </summary>
        private void InternalDecode(string encodedDescription) {
            string descr = encodedDescription.Trim();
            // The fields end where the first '{' or '<' outside quotes starts; everything from
            // there on is child descriptions.
            int idxChild = IndexOfNest(descr);
            string[] description;

            if (idxChild == -1) {
                description = descr.Split(';');
            } else {
                description = descr.Substring(0, idxChild).Trim().Split(';');
            }
            if (description != null) {
                StringBuilder sbAddOn = null;
                // The position i alone decides what a field means. Fields beyond index 7 are kept
                // only for kinds other than Normal.
                for (int i = 0; i < description.Length; i++) {
                    string curval = description[i].Trim();
                    switch (i) {
                        case 0:
                            // With the symbol omitted, field 0 is ignored, so SymbolName stays
                            // null and DataKind stays Normal.
                            if ((Flags & (byte)COBOLDescFlags.IsSymbolOmitted) == 0) {
                                if(curval.Length > 0) {
                                    // The prefix sets the kind ('%' conditional, '#' index name,
                                    // '$' renames) and is removed from the stored name.
                                    switch(curval[0]) {
                                        case '%':
                                            //Conditional name symbol
                                            DataKind = COBOLDataKind.Conditional;
                                            SymbolName = curval.Substring(1);
                                            break;
                                        case '#':
                                            //Index name symbol
                                            DataKind = COBOLDataKind.IndexedName;
                                            SymbolName = curval.Substring(1);
                                            break;
                                        case '$':   // for mf
                                            DataKind = COBOLDataKind.Renames;
                                            SymbolName = curval.Substring(1);
                                            break;
                                        default:
                                            DataKind = COBOLDataKind.Normal;
                                            SymbolName = curval;
                                            break;
                                    }
                                } else {
                                    DataKind = COBOLDataKind.Normal;
                                    SymbolName = curval;
                                }
                            }
                            break;
                        case 1:
                            // The category is hex, so "88" gives 0x88. An empty field throws
                            // FormatException, unlike the offset and length fields.
                            DataCategory = byte.Parse(curval, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                            break;
                        case 2:
                            // An empty offset keeps 0. Encode writes nothing for 0, so the text
                            // round-trips.
                            if(curval != null && string.Empty != curval) {
                                DataOffset = int.Parse(curval, CultureInfo.InvariantCulture);
                            }
                            break;
                        case 3:
                            if(curval != null && string.Empty != curval) {
                                DataLength = int.Parse(curval, CultureInfo.InvariantCulture);
                            }
                            break;
                        case 4:
                            if (curval != null && string.Empty != curval) {
                                // DataKind is already known here because field 0 is decoded first.
                                if (DataKind == COBOLDataKind.Normal) {
                                    //Normal symbol
                                    if ((DataCategory & 0x80) == 0) {
                                        // For category 0x2C the split is limited to 6 parts so the
                                        // picture string, which comes last, may contain ':'. For
                                        // example "8:5:2:2000:8:ZZ9.99" gives flags 0x08, 5
                                        // digits, scale 2, picture flags 0x2000, length 8 and
                                        // picture "ZZ9.99".
                                        string[] ni = curval.Split(new char[] { ':' }, DataCategory == 0x2C ? 6 : 3);
                                        //numeric information exist
                                        NumInfo = new COBOLNumericInfo();
                                        NumInfo.Flags = byte.Parse(ni[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                        NumInfo.Digits = byte.Parse(ni[1], CultureInfo.InvariantCulture);
                                        NumInfo.Scale = short.Parse(ni[2], CultureInfo.InvariantCulture);
                                        if (DataCategory == 0x2C) {
                                            //Edited information exist
                                            PicInfo = new COBOLPictureInfo();
                                            PicInfo.Flags = ushort.Parse(ni[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                            PicInfo.Length = int.Parse(ni[4], CultureInfo.InvariantCulture);
                                            PicInfo.PicString = ni[5];
                                        }
                                    }
                                    // 0x88 has bit 0x80 set, so it carries no numeric part; its
                                    // detail is "length:offset" in bits.
                                    if (DataCategory == 0x88) {
                                        //Conditional name information exist
                                        string[] bi = curval.Split(':');
                                        BitInfo = new COBOLBitInfo();
                                        BitInfo.Length = int.Parse(bi[0], CultureInfo.InvariantCulture);
                                        BitInfo.Offset = int.Parse(bi[1], CultureInfo.InvariantCulture);
                                    }
                                    // Any category with both 0x80 and 0x10 set carries
                                    // "flags:length:picture". The limit of 3 keeps colons inside
                                    // the picture.
                                    if ((DataCategory & 0x90) == 0x90) {
                                        //Category Information
                                        string[] pi = curval.Split(new char[] { ':' }, 3);
                                        PicInfo = new COBOLPictureInfo();
                                        PicInfo.Flags = ushort.Parse(pi[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                        PicInfo.Length = int.Parse(pi[1], CultureInfo.InvariantCulture);
                                        PicInfo.PicString = pi[2];
                                    }
                                } else {
                                    //Kind Information
                                    if (DataKind == COBOLDataKind.IndexedName) {
                                        //NumInfo (flags, digits)
                                        string[] ni = curval.Split(':');
                                        NumInfo = new COBOLNumericInfo();
                                        NumInfo.Flags = byte.Parse(ni[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                        NumInfo.Digits = byte.Parse(ni[1], CultureInfo.InvariantCulture);
                                        NumInfo.Scale = 0;
                                        //Index miscellaneous
                                        if (ni.Length >= 3) {
                                            sbAddOn = new StringBuilder();
                                            sbAddOn.Append(string.Join(":", ni, 2, ni.Length - 2));
                                        }
                                    } else {
                                        // Other non-Normal kinds keep the whole detail field as
                                        // miscellaneous text.
                                        sbAddOn = new StringBuilder(curval);
                                    }
                                }
                            }
                            break;
                        case 5:
                            if(curval != null && string.Empty != curval) {
                                if (DataKind == COBOLDataKind.Normal) {
                                    UsageID = byte.Parse(curval, CultureInfo.InvariantCulture);
                                } else if (sbAddOn != null) {
                                    //Miscellaneous
                                    sbAddOn.Append(";");
                                    sbAddOn.Append(curval);
                                }
                            }
                            break;
                        case 6:
                            if(curval != null && string.Empty != curval) {
                                if (DataKind == COBOLDataKind.Normal) {
                                    Attributes = ushort.Parse(curval, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                } else if (sbAddOn != null) {
                                    //Miscellaneous
                                    sbAddOn.Append(";");
                                    sbAddOn.Append(curval);
                                }
                            }
                            break;
                        case 7:
                            if(curval != null && string.Empty != curval) {
                                if (DataKind == COBOLDataKind.Normal) {
                                    string[] oi = curval.Split(':');
                                    // Attributes were parsed from field 6 before this point, so
                                    // the Index bit decides the layout: non-index items hold
                                    // "odoName:dimension:max:min", and index items hold the owner
                                    // name as plain text.
                                    if ((Attributes & (ushort)COBOLDescAttributes.Index) == 0) {
                                        OccInfo = new COBOLOccursInfo();
                                        //ODO name
                                        if (oi[0] != null && string.Empty != oi[0] && (Flags & (byte)COBOLDescFlags.IsSymbolOmitted) == 0) {
                                            OccInfo.ODOName = oi[0];
                                        }
                                        //Dimension
                                        if (oi[1] != null && string.Empty != oi[1]) {
                                            OccInfo.Dimension = int.Parse(oi[1], CultureInfo.InvariantCulture);
                                        }
                                        //ODO max
                                        if (oi[2] != null && string.Empty != oi[2]) {
                                            OccInfo.MaxSize = int.Parse(oi[2], CultureInfo.InvariantCulture);
                                        }
                                        //ODO min
                                        if (oi[3] != null && string.Empty != oi[3]) {
                                            OccInfo.MinSize = int.Parse(oi[3], CultureInfo.InvariantCulture);
                                        }
                                    } else {
                                        IndexOwnerName = curval;
                                    }
                                } else if (sbAddOn != null) {
                                    //Miscellaneous
                                    sbAddOn.Append(";");
                                    sbAddOn.Append(curval);
                                }
                            }
                            break;
                        default:
                            if (DataKind != COBOLDataKind.Normal) {
                                if (sbAddOn != null) {
                                    //Miscellaneous
                                    sbAddOn.Append(";");
                                    sbAddOn.Append(curval);
                                }
                            }
                            break;
                    }
                }
                // Miscellaneous text is set only when some was collected; otherwise it stays null.
                if (sbAddOn != null) {
                    DataMiscellaneous = sbAddOn.ToString();
                }
            }

            // Children are decoded recursively in the same omit mode, and each child's Parent
            // points to this instance.
            if(idxChild != -1) {
                //Hierarchy
                List<COBOLDataDescription> chldVals = new List<COBOLDataDescription>();

                // Split yields each top-level bracketed description in the tail, in order.
                foreach(string ss in Split(descr.Substring(idxChild))) {
                    COBOLDataDescription chldInfo = new COBOLDataDescription(ss,(Flags & (byte)COBOLDescFlags.IsSymbolOmitted) != 0);
                    chldInfo.Parent = this;
                    chldVals.Add(chldInfo);
                }
                Children = chldVals.ToArray();
            }
        }

        /// <summary>
        /// Encode
        /// </summary>
        /// <param name="omitSymbol">Omit symbol part</param>
        /// <returns>Describe string</returns>
        public string Encode (bool omitSymbol) {
            // Encode writes the fields in the same order as decoding. Zero or null values become
            // empty fields, and trailing empty fields are trimmed, so symbol A, category 1, offset
            // 0 and length 4 give "{A;1;;4}".
            StringBuilder sb = new StringBuilder();
            
            if ((Flags & (byte)COBOLDescFlags.Redefines)!=0) {
                sb.Append("<");
            } else {
                sb.Append("{");
            }
            // The symbol is left out if the caller asks or if the item was decoded without one;
            // the leading ';' stays.
            if ( ! omitSymbol && (Flags & (byte)COBOLDescFlags.IsSymbolOmitted) == 0 ) {
                switch(DataKind) {
                    case COBOLDataKind.Conditional:
                        sb.Append("%");
                        break;
                    case COBOLDataKind.IndexedName:
                        sb.Append("#");
                        break;
                    case COBOLDataKind.Renames:
                        sb.Append('$');
                        break;
                }
                sb.Append(Symbol);
            }
            sb.Append(";");
            // The category is written as lower-case hex, so 0x2C becomes "2c". The decoder parses
            // hex in either case.
            sb.Append(DataCategory.ToString("x", CultureInfo.InvariantCulture));
            sb.Append(";");
            if(DataOffset > 0) {
                sb.Append(DataOffset.ToString(CultureInfo.InvariantCulture));
            }
            sb.Append(";");
            if(DataLength > 0) {
                sb.Append(DataLength.ToString(CultureInfo.InvariantCulture));
            }
            sb.Append(";");
            if (DataKind == COBOLDataKind.Normal) {
                //Normal symbol
                if (NumInfo != null) {
                    sb.Append(NumInfo.Flags.ToString("x", CultureInfo.InvariantCulture));
                    sb.Append(":");
                    sb.Append(NumInfo.Digits.ToString(CultureInfo.InvariantCulture));
                    sb.Append(":");
                    sb.Append(NumInfo.Scale.ToString(CultureInfo.InvariantCulture));
                    // For 0x2C the numeric and picture parts share one field joined by ':',
                    // matching the 6-part split on decode.
                    if (DataCategory == 0x2C) {
                        sb.Append(":");
                    }
                }
                if (PicInfo != null) {
                    sb.Append(PicInfo.Flags.ToString("x", CultureInfo.InvariantCulture));
                    sb.Append(":");
                    sb.Append(PicInfo.Length.ToString(CultureInfo.InvariantCulture));
                    sb.Append(":");
                    sb.Append(PicInfo.PicString);
                }
                if (BitInfo != null) {
                    sb.Append(BitInfo.Length.ToString(CultureInfo.InvariantCulture));
                    sb.Append(":");
                    sb.Append(BitInfo.Offset.ToString(CultureInfo.InvariantCulture));
                }
            } else if(DataKind == COBOLDataKind.IndexedName) {
                //Index symbol
                if (NumInfo != null) {
                    sb.Append(NumInfo.Flags.ToString("x", CultureInfo.InvariantCulture));
                    sb.Append(":");
                    sb.Append(NumInfo.Digits.ToString(CultureInfo.InvariantCulture));
                    sb.Append(":");
                    // If DataMiscellaneous is null, nothing is appended and the field ends in
                    // "flags:digits:".
                    sb.Append(DataMiscellaneous);
                } else {
                    sb.Append(DataMiscellaneous);
                }
            } else {
                if (!string.IsNullOrEmpty(DataMiscellaneous)) {
                    sb.Append(DataMiscellaneous);
                }
            }
            sb.Append(";");
            // Zero usage and zero attributes are written as empty fields, and decoding an empty
            // field restores 0.
            if (UsageID != 0) {
                sb.Append(UsageID.ToString("d", CultureInfo.InvariantCulture));
            }
            sb.Append(";");
            if (Attributes > 0) {
                sb.Append(Attributes.ToString("x", CultureInfo.InvariantCulture));
            }
            sb.Append(";");
            // Occurs info is always written with four ':' so the decoder finds at least four
            // parts.
            if (OccInfo != null) {
                if(OccInfo.ODOName != null) {
                    sb.Append(OccInfo.ODOName);
                }
                sb.Append(":");
                if (OccInfo.Dimension > 0) {
                    sb.Append(OccInfo.Dimension.ToString(CultureInfo.InvariantCulture));
                }
                sb.Append(":");
                if (OccInfo.MaxSize > 0) {
                    sb.Append(OccInfo.MaxSize.ToString(CultureInfo.InvariantCulture));
                }
                sb.Append(":");
                if (OccInfo.MinSize > 0) {
                    sb.Append(OccInfo.MinSize.ToString(CultureInfo.InvariantCulture));
                }
                sb.Append(":");
            } else if (IndexOwnerName != null) {
                sb.Append(IndexOwnerName);
            }
            sb.Append(";");
            // Trailing empty fields are dropped before the children, so child text follows the
            // last non-empty field directly.
            sb = new StringBuilder(sb.ToString().TrimEnd(';'));
            if (Children != null) {
                if(Children.Length > 0) {
                    foreach(COBOLDataDescription chldInfo in Children) {
                        sb.Append(chldInfo.Encode(omitSymbol));
                    }
                }
            }
            if ((Flags & (byte)COBOLDescFlags.Redefines) != 0) {
                sb.Append(">");
            } else {
                sb.Append("}");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Decoded sub-desctription list
        /// </summary>
        /// <param name="value">Encoded string</param>
        /// <returns>Decoded children data</returns>
        internal static string[] Split(string value) {
            List<string> returnValue = new List<string>();
            char openbrace = '\0';
            int opennest = 0;
            int openstr = 0;
            int openi = 0;
            char occursStr = '\0';
            int disposedIndex = -1;
            for (int i = 0; i < value.Length; i++) {
                if (occursStr != '\0') {
                    //"/' skip
                    if (occursStr == value[i]) {
                        occursStr = '\0';
                    }
                    openstr++;
                } else if (value[i] == '"' || value[i] == '\'') {
                    occursStr = value[i];
                    openstr++;
                } else {
                    // An opening bracket starts a piece only when no piece is in progress. Inside
                    // a piece, only the same bracket kind raises the depth; the other kind is
                    // ignored.
                    if (value[i] == '{' || value[i] == '<') {
                        if (openstr == 0) {
                            openbrace = value[i];
                            opennest = 1;
                            openi = i;
                        } else if (openbrace == value[i]) {
                            opennest ++;
                        }
                    } else if (openbrace == '{' && value[i] == '}') {
                        opennest--;
                    } else if (openbrace == '<' && value[i] == '>') {
                        opennest--;
                    }
                    openstr ++;
                    // Depth 0 is also reached on a character outside any group. If that character
                    // follows a finished group, openi has not moved, so the whole result is
                    // cleared and an empty array is returned.
                    if (opennest == 0) {
                        if(disposedIndex >= openi) {
                            returnValue.Clear();
                            break;
                        }
                        returnValue.Add(value.Substring(openi, openstr));
                        openstr = 0;
                        disposedIndex = openi;
                    }
                }
            }
            return returnValue.ToArray();
        }
        /// <summary>
        /// Decoded key/value details
        /// </summary>
        /// <param name="separator">separator</param>
        /// <param name="info">information to decode</param>
        /// <returns>decoded result</returns>
        internal static Dictionary<string, StringBuilder> SplitBySeparator (char separator, string info) {
            Dictionary<string, StringBuilder> sbf = new Dictionary<string, StringBuilder>();
            int start = 0;
            int length = 0;
            char topc = '\0';
            for (int i = 0; i < info.Length; i++) {
                if (topc != '\0') {
                    //"/' skip
                    if (topc == info[i]) {
                        topc = '\0';
                    }
                    length++;
                } else if (info[i] == '"' || info[i] == '\'') {
                    topc = info[i];
                    length++;
                } else if (info[i] == separator) {
                    string fkey, fval;
                    if(SplitToKeyValue(info, start, length, out fkey, out fval)) {
                        if (sbf.ContainsKey(fkey)) {
                            sbf[fkey].Append(fval);
                        } else {
                            sbf.Add(fkey, new StringBuilder(fval));
                        }
                        length = 0;
                        start = i + 1;
                    } else {
                        length++;
                    }
                } else {
                    length++;
                }
            }
            // This handles the last segment when no separator follows it.
            if (length > 0) {
                string lkey, lval;
                if(SplitToKeyValue(info, start, length, out lkey, out lval)) {
                    if (sbf.ContainsKey(lkey)) {
                        sbf[lkey].Append(lval);
                    } else {
                        sbf.Add(lkey, new StringBuilder(lval));
                    }
                }
            }
            return sbf;
        }
        /// <summary>
        /// Splits the information into key/value pairs
        /// </summary>
        /// <param name="info">Information to be split</param>
        /// <param name="start">Start position of the target information</param>
        /// <param name="length">Length of the target information</param>
        /// <param name="key">Key resulting from a string match</param>
        /// <param name="value">Corresponding value when key is present</param>
        /// <returns>Indicates if the key exists</returns>
        private static bool SplitToKeyValue (string info, int start, int length, out string key, out string value) {
            string data = info.Substring(start, length);
            // tmpPos > 0 requires a non-empty key; a bracket at position 0 counts as having no
            // key.
            int tmpPos = data.IndexOfAny(new char[] { '{', '<' });
            if (tmpPos > 0) {
                key = data.Substring(0, tmpPos);
                value = data.Substring(key.Length);
                return true;
            } else {
                key = null;
                value = null;
                return false;
            }
        }
        /// <summary>
        /// Child data exists ?
        /// </summary>
        /// <param name="desc">Check target encoded string</param>
        /// <returns>Index of the first nested description, or -1 if there is none.</returns>
        private static int IndexOfNest(string desc) {
            int idxChild = desc.IndexOfAny(new char[] { '{', '<', '\'', '"' });

            while(idxChild != -1) {
                if(desc[idxChild] != '\'' && desc[idxChild] != '"') {
                    break;
                }
                if(desc.Length <= idxChild + 1) {
                    idxChild = -1;
                    break;
                }
                idxChild = desc.IndexOf(desc[idxChild], idxChild + 1);
                if(idxChild == -1) {
                    break;
                }
                if (desc.Length <= idxChild + 1) {
                    idxChild = -1;
                    break;
                }
                idxChild = desc.IndexOfAny(new char[] { '{', '<', '\'', '"' }, idxChild + 1);
            }
            return idxChild;
        }
        /// <summary>
        /// Copy method (Shallow copy)
        /// </summary>
        /// <param name="source">Copy source</param>
        /// <returns>Copy</returns>
        public static COBOLDataDescription Copy (COBOLDataDescription source) {
            return new COBOLDataDescription() {
                SymbolName = source.SymbolName,
                DataCategory = source.DataCategory,
                DataOffset = source.DataOffset,
                DataLength = source.DataLength,
                NumInfo = source.NumInfo,
                PicInfo = source.PicInfo,
                BitInfo = source.BitInfo,
                Attributes = source.Attributes,
                Flags = source.Flags,
                UsageID = source.UsageID,
                OccInfo = source.OccInfo,
                Children = source.Children,
                Parent = source.Parent,
                DataKind = source.DataKind,
                DataMiscellaneous = source.DataMiscellaneous,
                IndexOwnerName = source.IndexOwnerName
            };
        }
        /// <summary>
        /// Returns the data symbol name on the local scale.
        /// </summary>
        public string Symbol {
            get {
                if(SymbolName != null) {
                    // string.Copy returns a distinct string instance with the same text.
                    return string.Copy(SymbolName);
                } else {
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns the COBOL symbol kind.
        /// </summary>
        public COBOLDataKind Kind {
            get {
                return DataKind;
            }
        }
        /// <summary>
        /// Returns the COBOL category of the data item in debuggee process.
        /// </summary>
        public COBOLDataCategory Category {
            get {
                return (COBOLDataCategory)DataCategory;
            }
        }
        /// <summary>
        /// Returns the length in bytes.
        /// </summary>
        public int Length {
            get {
                return DataLength;
            }
        }
        /// <summary>
        /// Returns the relative offset in storage for the starting byte.
        /// </summary>
        public int Offset {
            get {
                return DataOffset;
            }
        }
        /// <summary>
        /// Returns the total number of digits.
        /// </summary>
        public int Digits {
            get {
                if (NumInfo != null) {
                    return NumInfo.Digits;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the position relative to decimal point.
        /// </summary>
        public int Scale {
            get {
                if (NumInfo != null) {
                    return NumInfo.Scale;
                } else {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Returns if the value has sign.
        /// </summary>
        public bool HasSign {
            get {
                if (NumInfo != null) {
                    // In NumInfo.Flags, bit 0x08 means signed, 0x04 leading and 0x02 separate.
                    if ((NumInfo.Flags & 8) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the symbol character representing the decimal point is an actual decimal point.
        /// </summary>
        public bool IsActualDecimalPoint {
            get {
                if (NumInfo != null) {
                    if ((NumInfo.Flags & 0x80) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the mantissa sign character of floating-point numeric data.
        /// </summary>
        public char MantissaSign {
            get {
                // Mantissa and exponent signs are reported only for categories with bit 0x10 set;
                // otherwise the result is '\0'.
                if (NumInfo != null && (DataCategory & 0x10) == 0x10) {
                    if ((NumInfo.Flags & 0x40) != 0) {
                        return '-';
                    } else {
                        return '+';
                    }
                }
                return '\0';
            }
        }
        /// <summary>
        /// Returns the exponent sign character of floating-point numeric data.
        /// </summary>
        public char ExponentSign {
            get {
                if (NumInfo != null && (DataCategory & 0x10) == 0x10) {
                    if ((NumInfo.Flags & 0x20) != 0) {
                        return '-';
                    } else {
                        return '+';
                    }
                }
                return '\0';
            }
        }
        /// <summary>
        /// Returns the sign position of the character in the data.
        /// </summary>
        public COBOLSign Sign {
            get {
                if (NumInfo != null) {
                    // Flags 0x0E give LeadingSeparate. When NumInfo exists but no sign bit is set,
                    // Trailing is still returned.
                    if ((NumInfo.Flags & 4)!=0) {
                        if ((NumInfo.Flags & 2)!=0) {
                            return COBOLSign.LeadingSeparate;
                        } else {
                            return COBOLSign.Leading;
                        }
                    } else {
                        if ((NumInfo.Flags & 2)!=0) {
                            return COBOLSign.TrailingSeparate;
                        } else {
                            return COBOLSign.Trailing;
                        }
                    }
                }
                return COBOLSign.Unspecified;
            }
        }
        /// <summary>
        /// Returns the picture format of the data item.
        /// </summary>
        public string PictureString {
            get {
                if (PicInfo != null) {
                    return string.Copy(PicInfo.PicString);
                } else {
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns the picture length for debuggee process.
        /// </summary>
        public int PictureLength {
            get {
                if (PicInfo != null) {
                    return PicInfo.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns if the CR/DB clause exists.
        /// </summary>
        public bool HasCROrDB {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x80) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the Specifies a static currency symbol or static plus or minus sign.
        /// </summary>
        public bool HasStaticCurrencyOrPlusOrMinus {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x40) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the Not-9 or N edited-character exists.
        /// </summary>
        public bool HasNot9 {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x8000) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the * edited-character exists.
        /// </summary>
        public bool HasAsterisk {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x2000) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the Z edited-character of Simple Z insertion type exists.
        /// </summary>
        public bool HasZ {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x1000) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the Currency symbol of floating insertion type exists.
        /// </summary>
        public bool HasCurrencyFloatingInsertion {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x800) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the Plus sign of floating insertion type exists.
        /// </summary>
        public bool HasPlusFloatingInsertion {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x400) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the Minus sign of floating insertion type exists.
        /// </summary>
        public bool HasMinusFloatingInsertion {
            get {
                if (PicInfo != null) {
                    if ((PicInfo.Flags & 0x200) != 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the bit length of the data.
        /// </summary>
        public int BitLength {
            get {
                if (BitInfo != null) {
                    return BitInfo.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the relative bit position within the number of bytes specified in the data.
        /// </summary>
        public int BitOffset {
            get {
                if (BitInfo != null) {
                    return BitInfo.Offset;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the usage of the data.
        /// </summary>
        public COBOLUsage Usage {
            get {
                return (COBOLUsage)UsageID;
            }
        }
        /// <summary>
        /// Returns if the data has external attribute.
        /// </summary>
        public bool External {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.External) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data has global attribute.
        /// </summary>
        public bool Global {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.Global) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data has synchronization attribute.
        /// </summary>
        public bool Synchronized {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.Synchronized) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data has blank-when-zero attribute.
        /// </summary>
        public bool BlankWhenZero {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.BlankWhenZero) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data has justified right attribute.
        /// </summary>
        public bool JustifiedRight {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.JustifiedRight) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data is dependeing on wuthout length limitation.
        /// </summary>
        public bool AnyLength {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.AnyLength) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data symbol is visible or not.
        /// </summary>
        public bool Visible {
            get {
                // Visible is the inverse of the Hidden bit, so it is true when that bit is 0.
                if ((Attributes & (ushort)COBOLDescAttributes.Hidden) == 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data is constant or variable.
        /// </summary>
        public bool Constant {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.Constant) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data has OCCURS attribute or not.
        /// </summary>
        public bool Occurs {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.Occurs) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the variable declaration includes the OCCURS DEPENDING ON clause.
        /// </summary>
        public bool OccursDependingOn {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.OccursDependingOn) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the data item is the identifier of an item referenced by a subscript.
        /// </summary>
        public bool IsSubscripting {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.Subscripting) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the variable is a name of an index.
        /// </summary>
        public bool IsIndex {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.Index) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the variable is a VARIABLE LOCATE file with &lt;PointerRef&gt;.
        /// </summary>
        public bool IsVariableAddress {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.VariableAddress) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the variable is a file name.
        /// </summary>
        public bool IsFile {
            get {
                if ((Attributes & (ushort)COBOLDescAttributes.File) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the symbol is omitted.
        /// </summary>
        public bool IsSymbolOmitted {
            get {
                if ((Flags & (byte)COBOLDescFlags.IsSymbolOmitted) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns if the variable data redefines another name data or not.
        /// </summary>
        public bool Redefines {
            get {
                if ((Flags & (byte)COBOLDescFlags.Redefines) != 0) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the number of dimensions when the OCCURS clause exists.
        /// </summary>
        public int Dimension {
            get {
                if (OccInfo != null) {
                    return OccInfo.Dimension;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the maximum size of the OCCURS data.
        /// </summary>
        public int OccursMax {
            get {
                if (OccInfo != null) {
                    return OccInfo.MaxSize;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the minimum size of the OCCURS data.
        /// </summary>
        public int OccursMin {
            get {
                if (OccInfo != null) {
                    return OccInfo.MinSize;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the data name in the OCCURS DEPENDING ON clause.
        /// </summary>
        public string OccursDependingOnName {
            get {
                if (OccInfo != null) {
                    if (OccInfo.ODOName != null) {
                        return string.Copy(OccInfo.ODOName);
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Returns index owned name.
        /// </summary>
        public string IndexOwner {
            get {
                if (IndexOwnerName != null) {
                    return string.Copy(IndexOwnerName);
                }
                return null;
            }
        }
        /// <summary>
        /// Copy of the array of child variable descriptions.
        /// </summary>
        public COBOLDataDescription[] ChildDataDescriptions {
            get {
                if (Children == null) {
                    return null;
                }
                COBOLDataDescription[] childcopy = new COBOLDataDescription[Children.Length];
                for (int i = 0; i < childcopy.Length; i++) {
                    // Each child is copied shallowly, so the copies still share their own Children
                    // and Parent with the originals.
                    childcopy[i] = Copy(Children[i]);
                }
                return childcopy;
            }
        }
        /// <summary>
        /// Copy of the parent variable description.
        /// </summary>
        public COBOLDataDescription ParentDataDescription {
            get {
                if(Parent == null) {
                    return null;
                }
                // The parent copy is shallow and still references the original parent's children
                // and its own Parent.
                return Copy(Parent);
            }
        }
        /// <summary>
        /// Miscellaneous.
        /// </summary>
        public string Miscellaneous {
            get {
                return DataMiscellaneous;
            }
        }
        /// <summary>
        /// Variable Attributes (internal use)
        /// </summary>
        public ushort DescAttributes {
            get {
                return Attributes;
            }
        }
        /// <summary>
        /// Variable Numeric Information Sign Flags (internal use)
        /// </summary>
        public byte NumInfoSignFlags {
            get {
                if(NumInfo != null) {
                    return NumInfo.Flags;
                }
                return 0;
            }
        }
        /// <summary>
        /// Variable Picture Information Edit Flags (internal use)
        /// </summary>
        public ushort PicInfoEditFlags {
            get {
                if(PicInfo != null) {
                    return PicInfo.Flags;
                }
                return 0;
            }
        }

        /// <summary>
        /// Numerical information
        /// </summary>
        private sealed class COBOLNumericInfo {
            /// <summary>
            /// 0x20 : Flags ExponentSign=Minus
            /// 0x40 : Flags MantissaSign=Minus
            /// 0x80 : Flags IsActualDecimalPoint
            /// </summary>
            public byte Flags;
            /// <summary>
            /// Digits count
            /// </summary>
            public byte Digits;
            /// <summary>
            /// Scale
            /// </summary>
            public short Scale;
        }
        /// <summary>
        /// Picture information.
        /// </summary>
        private sealed class COBOLPictureInfo {
            /// <summary>
            /// Picture string.
            /// </summary>
            public string PicString;
            /// <summary>
            /// Picture length.
            /// </summary>
            public int Length;
            /// <summary>
            /// &lt;order:flags&gt; 
            ///   0:8000
            ///   1:2000
            ///   2:1000
            ///   3:0800
            ///   4:0400
            ///   5:0200
            ///   6:0080
            ///   7:0040
            /// </summary>
            public ushort Flags;
        }
        /// <summary>
        /// Bit position information.
        /// </summary>
        private sealed class COBOLBitInfo {
            /// <summary>
            /// Bit length
            /// </summary>
            public int Length;
            /// <summary>
            /// Bit position
            /// </summary>
            public int Offset;
        }
        /// <summary>
        /// OCCURS information.
        /// </summary>
        private sealed class COBOLOccursInfo {
            /// <summary>
            /// OCCURS/Index dimension
            /// </summary>
            public int Dimension;
            /// <summary>
            /// OCCURS minimum
            /// </summary>
            public int MinSize;
            /// <summary>
            /// OCCURS maximum
            /// </summary>
            public int MaxSize;
            /// <summary>
            /// ODO information
            /// </summary>
            public string ODOName;
        }

        /// <summary>
        /// Attributes
        /// </summary>
        [Flags]
        public enum COBOLDescAttributes : ushort {
            OccursDependingOn = 0x0080,
            Occurs = 0x0040,
            Subscripting = 0x0020,
            Index = 0x0010,
            File = 0x0008,
            Redefines = 0x0004,
            JustifiedRight = 0x0002,
            VariableAddress = 0x0001,
            Synchronized = 0x8000,
            External = 0x2000,
            Global = 0x1000,
            BlankWhenZero = 0x0800,
            AnyLength = 0x0400,
            Constant = 0x0200,
            Hidden = 0x0100
        }
        /// <summary>
        /// Description Flags
        /// </summary>
        [Flags]
        private enum COBOLDescFlags : byte {
            IsSymbolOmitted = 0x01,
            Redefines = 0x02
        }
    }
}
