/*
 * Groups three pointer-sized fields named for arrival, removal and input-report notices.
 */
namespace IxriFen
{
    using System;

    internal struct NotifyDataType
    {
        internal IntPtr m_arrived;
        internal IntPtr m_removed;
        internal IntPtr m_inputReport;
    }
}
