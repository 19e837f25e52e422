/*
 * m_api holds a GCHandle as an IntPtr, which Cleanup frees.
 */
namespace IxriFen
{
    using System;

    internal struct UnmanagedCallback
    {
        internal IntPtr m_api;
    }
}
