/*
 * Data-less marker for parameters only, not inherited by overriding methods.
 */
using System;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public class SuppressEncodingConversionAttribute : Attribute
    {
        public SuppressEncodingConversionAttribute()
        {
        }
    }
}
