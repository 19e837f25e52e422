/*
 * Releases the API's unmanaged state under m_cleanupLock. It closes the device, then deletes the
 * device link and the callback block, freeing the callback's GCHandle before its block is deleted.
 * Each pointer is nulled after release, so a repeat call skips that block.
 */
namespace IxriFen
{
    using System.Runtime.InteropServices;

    public partial class SysalorHidFwUpdateApi
    {
        private void Destroy()
        {
            this.Cleanup();
        }

        private unsafe void Cleanup()
        {
            lock (this.m_cleanupLock)
            {
                this.CloseDevice();
                if (this.m_pDeviceLink != null)
                {
                    Module1.delete(this.m_pDeviceLink);
                    this.m_pDeviceLink = null;
                }
                if (this.m_pCallback != null)
                {
                    GCHandle.FromIntPtr(this.m_pCallback->m_api).Free();
                    Module1.delete(this.m_pCallback);
                    this.m_pCallback = null;
                }
            }
        }
    }
}
