/*
 * Public entry point for HID firmware updates. The constructor allocates an unmanaged callback
 * holding a handle back to this object, then a device link that uses that callback. Opening a
 * device hooks its events so connection, removal and input reports arrive as calls to
 * OnDeviceConnected, OnDeviceDisconnected and OnProgress, which forward them to the handlers given
 * through the Set methods and, for progress, also to the Progress event. Only the most recent open
 * is tracked, and CloseDevice undoes it.
 */
namespace IxriFen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class SysalorHidFwUpdateApi : IDisposable
    {
        /// <summary>
        /// Backing multicast delegate for the Progress event, kept separate from the single handler
        /// in m_progressHandler.
        /// </summary>
        private ProgressHandler m_progressEvent;
        private unsafe CDeviceLink* m_pDeviceLink;
        private unsafe UnmanagedCallback* m_pCallback;
        private unsafe NotifyDataType* m_pOpenDevice;
        private DevicePresentHandler m_devicePresentHandler;
        private DeviceAbsentHandler m_deviceAbsentHandler;
        private ProgressHandler m_progressHandler;
        private object m_cleanupLock;

        public unsafe SysalorHidFwUpdateApi()
        {
            this.m_cleanupLock = new object();
            this.m_pDeviceLink = null;
            this.m_devicePresentHandler = null;
            this.m_deviceAbsentHandler = null;
            this.m_progressHandler = null;
            UnmanagedCallback* callback = (UnmanagedCallback*) Module1.@new((uint) sizeof(UnmanagedCallback));
            // Stays false only if bq throws, in which case the finally frees the raw block so it
            // is not leaked.
            bool constructed = false;
            try
            {
                if (callback != null)
                {
                    // bq stores a GCHandle to this object in the callback, which is how device
                    // events find their way back here.
                    this.m_pCallback = Module1.bq(callback, this);
                    constructed = true;
                }
                else
                {
                    this.m_pCallback = null;
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(callback);
                }
            }
            // Built after the callback because the link needs the callback pointer.
            this.m_pDeviceLink = Module1.ea((CDeviceLink*) Module1.@new((uint) sizeof(CDeviceLink)), this.m_pCallback);
        }

        public event ProgressHandler Progress
        {
            // Synchronized locks this instance, so add and remove cannot race each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_progressEvent = (ProgressHandler) Delegate.Combine(this.m_progressEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_progressEvent = (ProgressHandler) Delegate.Remove(this.m_progressEvent, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_Progress(Status status, int percent)
        {
            // Copying to a local means a concurrent remove between the null check and the call
            // cannot null the delegate.
            ProgressHandler progress = this.m_progressEvent;
            if (progress != null)
            {
                progress(status, percent);
            }
        }

        public void SetDevicePresentHandler(DevicePresentHandler handler)
        {
            this.m_devicePresentHandler = handler;
        }

        public void SetDeviceAbsentHandler(DeviceAbsentHandler handler)
        {
            this.m_deviceAbsentHandler = handler;
        }

        public void SetProgressHandler(ProgressHandler handler)
        {
            this.m_progressHandler = handler;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OpenDevice(int vendorID, int fwuModeProductID)
        {
            // Overwrites any previous notify pointer; a null result, meaning no device was found,
            // makes this return false.
            this.m_pOpenDevice = Module1.eg(this.m_pDeviceLink, vendorID, fwuModeProductID);
            GC.KeepAlive(this);
            return (this.m_pOpenDevice != null);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OpenOtaDevice(int vendorID, int productID)
        {
            this.m_pOpenDevice = Module1.ef(this.m_pDeviceLink, vendorID, productID);
            GC.KeepAlive(this);
            return (this.m_pOpenDevice != null);
        }

        public unsafe void CloseDevice()
        {
            // The null check makes CloseDevice a no-op when nothing is open, and clearing the
            // field makes repeated calls harmless.
            if (this.m_pOpenDevice != null)
            {
                Module1.ee(this.m_pDeviceLink, this.m_pOpenDevice);
                this.m_pOpenDevice = null;
            }
        }

        public unsafe void BootNormal()
        {
            Module1.dz(this.m_pDeviceLink);
            GC.KeepAlive(this);
        }

        public void OnDeviceConnected(int headsetPresent)
        {
            if (this.m_devicePresentHandler != null)
            {
                // BeginInvoke runs the handler asynchronously so the device event thread is not
                // blocked; any non-zero flag becomes true.
                this.m_devicePresentHandler.BeginInvoke(headsetPresent != 0, null, null);
            }
            GC.KeepAlive(this);
        }

        public void OnDeviceDisconnected()
        {
            if (this.m_deviceAbsentHandler != null)
            {
                this.m_deviceAbsentHandler.BeginInvoke(null, null);
            }
            GC.KeepAlive(this);
        }

        public void OnProgress(int status, int percent)
        {
            if (this.m_progressHandler != null)
            {
                // Unlike connect and disconnect, progress is delivered synchronously: a report of
                // {5, 100} arrives as status 5, percent 100 and is passed on as Status.SUCCESS
                // with 100, first here and then to Progress subscribers.
                this.m_progressHandler((Status) status, percent);
            }
            this.raise_Progress((Status) status, percent);
            GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Explicit disposal runs Destroy; the finalizer path runs Cleanup.
            if (disposing)
            {
                this.Destroy();
            }
            else
            {
                this.Cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing finalization after explicit disposal keeps the object from being
            // finalized as well.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public delegate void DeviceAbsentHandler();

        public delegate void DevicePresentHandler([MarshalAs(UnmanagedType.U1)] bool headsetPresent);

        public delegate void ProgressHandler(Status status, int percent);
    }

}
