using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// In the previous version, this class was used for
    /// combining localized messages.
    /// Because the resource DLLs that contained the localized messages
    /// at build time are unused, this class does not have
    /// the ability to read the resource DLLs.
    /// </summary>
    public class ResourceManager
    {
        /// <remarks>
        /// Any parameter is not used. Because the localized messages
        /// are not read anymore, there is no way for determining
        /// the appropriate resource. However, these arguments are left for compatibility.
        /// </remarks>
        public ResourceManager(string baseName,
            Assembly assembly)
        {
        }

        /// <summary>
        /// Looks up 'id' in the string table the returns the corresponding value.
        /// </summary>
        public String GetString(String id, CultureInfo culture, params Object[] parameters)
        {
            String retVal = GetStringResource(id, culture);

            if (retVal == null)
            {
                throw new ArgumentException(
                    "The string for 'id' is not found.",
                    "id");
            }

            if (parameters != null && parameters.Length > 0)
            {
                // Formats only when parameters are given, so text with literal braces stays valid
                // without arguments.
                retVal = String.Format(culture, retVal, parameters);
            }

            return retVal;
        }

        /// <summary>
        /// Uses CurrrentCulture.
        /// </summary>
        /// <see cref="ResourceManager.GetString(String,CultureInfo,Object[])"/>
        public String GetString(String id, params Object[] parameters)
        {
            // Uses the UI culture, not CurrentCulture, even though the summary above names
            // CurrentCulture.
            return GetString(id, CultureInfo.CurrentUICulture, parameters);
        }

        /// <summary>
        /// Looks up 'id' in the string table and returns the corresponding value,
        /// not throwing an exception.
        /// If 'id' is not found, returns 'defaultString'.
        /// If 'defaultString' is null, returns an empty string.
        /// 'parameters' is used for format processing.
        /// </summary>
        public String GetStringWithoutFail(String id, CultureInfo culture, String defaultString, params Object[] parameters)
        {
            String retVal = null;

            try
            {
                retVal = GetStringResource(id, culture);
            }
            catch (Exception)
            {
                // Any lookup failure falls back to the default text, so this method never fails in
                // the lookup.
                retVal = null;
            }

            if (retVal == null)
            {
                // A null default becomes String.Empty, so callers always get a non-null result.
                retVal = (defaultString == null) ? String.Empty : defaultString;
            }

            if (parameters != null && parameters.Length > 0)
            {
                // Example: UnsupportedChar with ('x', 120) gives "... 'x' (U+0078) ...".
                retVal = String.Format(culture, retVal, parameters);
            }

            return retVal;
        }

        /// <summary>
        /// Uses CurrrentCulture.
        /// </summary>
        /// <see cref="ResourceManager.GetStringWithoutFail(String,CultureInfo,String,Object[])"/>
        public String GetStringWithoutFail(String id, String defaultString, params Object[] parameters)
        {
            return GetStringWithoutFail(id, CultureInfo.CurrentUICulture, defaultString, parameters);
        }

        private String GetStringResource(String id, CultureInfo culture)
        {
            // The messages are built in here; the culture is ignored and the text is always
            // English.
            switch (id)
            {
                case "_Common/CannotBeInstanciate":
                    return "This class cannot be instantiated.";
                case "COBOLDataMarshaler/NotMarshaledData":
                    return "This is not marshaled data.";
                case "COBOLDataMarshaler/NotCOBOLData":
                    return "This is not a Pelvitia.COBOL.COBOLData object.";
                case "COBOLDataMarshaler/NullBlock":
                    return "The 'Block' field of this Pelvitia.COBOL.COBOLData object is null.";
                case "COBOLDataEncodingMarshaler/UnsupportedChar":
                    return "The character '{0}' (U+{1:X4}) in the data item cannot be converted for the target platform.";
                case "COBOLDataEncodingMarshaler/TextOverflow":
                    return "After encoding conversion, the length of the converted data is too long for the target data area.";
                case "COBOLDataEncodingMarshaler/InvalidBlockLength":
                    return "The length of the data item is not valid for its usage.";
                case "COBOLDataEncodingMarshaler/UnsupportedRecord_OccursDependingOn":
                    return "Items with an OCCURS DEPENDING ON clause are not marshaled.";
                case "COBOLDataEncodingMarshaler/UnsupportedRecord_Overlapped":
                    return "This item has an overlapping text area, maybe because of a REDEFINES clause.";
                case "RatedNativeSizeCOBOLDataEncoding/UnsupportedRecord_CannotBeDevided":
                    return "The byte length of a managed data item must be exactly divisible by the expanding ratio denominator. The ratio is {0}/{1}.";
            }
            // Unknown ids return null; GetString turns that into an ArgumentException and
            // GetStringWithoutFail into the default.
            return null;
        }
    }
}
