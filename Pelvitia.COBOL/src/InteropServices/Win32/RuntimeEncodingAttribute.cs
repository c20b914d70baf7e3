/*
 * Tags a method with a RuntimeEncodingMode that is read through Mode. Allowed once per method and
 * not inherited by overrides.
 */
using System;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public class RuntimeEncodingAttribute : Attribute
    {
        private RuntimeEncodingMode mode;

        public RuntimeEncodingAttribute(RuntimeEncodingMode mode)
        {
            this.mode = mode;
        }

        public RuntimeEncodingMode Mode
        {
            get { return mode; }
        }
    }
}
