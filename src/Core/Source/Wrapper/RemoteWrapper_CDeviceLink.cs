/*
 * An unmanaged struct holding an UnmanagedCallback pointer and one pointer-sized device field.
 */
namespace IxriFen
{
    using System;

    internal unsafe struct CDeviceLink
    {
        internal UnmanagedCallback* m_pCallback;
        internal IntPtr m_device;
    }
}
