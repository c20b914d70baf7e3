using System;
using System.Reflection;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// Has string resource manager.
    /// </summary>
    internal abstract class InternalUtil
    {
        /// <summary>
        /// Can't be instantiated.
        /// </summary>
        private InternalUtil()
        {
            // Throws as a second guard even though the private constructor already blocks outside
            // creation.
            throw CreateInternalException(
                "_Common/CannotBeInstanciate");
        }

        #region Related to Resource Manager
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // Double-checked lock so only one ResourceManager is built; the outer check
                    // skips the lock once one exists.
                    lock (typeof(InternalUtil))
                    {
                        if (resourceManager == null)
                        {
                            resourceManager = new ResourceManager(
                                "Pelvitia.COBOL.InteropServices.Win32.Resources",
                                        typeof(InternalUtil).Assembly);
                        }
                    }
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Looks up 'id' in the string table and returns the corresponding value.
        /// </summary>
        public static String GetString(String id, params Object[] parameters)
        {
            return ResourceManager.GetString(id, parameters);
        }

        /// <summary>
        /// Gets the value corresponding to 'id' in the string table.
        /// If the value is not found returns 'defaultString'.
        /// If 'defaultString' is null returns an empty string.
        /// </summary>
        public static String GetStringWithoutFail(String id, String defaultString, params Object[] parameters)
        {
            return ResourceManager.GetStringWithoutFail(id, defaultString, parameters);
        }

        #endregion // Related to Resource Manager

        #region Exception Creators

        /// <summary>
        /// Gets a message corresponding to 'id',
        /// the returns an <see cref="ArgumentException"/>
        /// with the message.
        /// </summary>
        public static ArgumentException CreateArgumentException(String argName, String id, params Object[] parameters)
        {
            // A missing id gives an empty message rather than a second exception thrown while
            // building the first.
            return new ArgumentException(
                GetStringWithoutFail(id, null, parameters), argName);
        }

        /// <summary>
        /// Gets a message corresponding to 'id',
        /// the returns an <see cref="InternalException"/>
        /// with the message.
        /// </summary>
        public static InternalException CreateInternalException(String id, params Object[] parameters)
        {
            // Uses the non-throwing lookup so creating the exception can never throw itself.
            return new InternalException(GetStringWithoutFail(id, null, parameters));
        }

        #endregion // exception creators

    }
}
