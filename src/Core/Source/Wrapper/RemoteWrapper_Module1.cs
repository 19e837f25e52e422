/*
 * Supplies the native-style helpers behind the firmware-update API: unmanaged allocation on the
 * HGlobal heap, GCHandle roots that let unmanaged structs refer to managed objects, and the
 * device-link operations. Opening finds a HID device by vendor and product ID, subscribes three
 * lambdas that forward connect, disconnect and input reports to the API object reached through the
 * callback's handle, and roots the device and each lambda. Closing frees those same handles while
 * unsubscribing the exact delegate instances, then frees the notify block.
 */
namespace IxriFen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Hid;

    /// <summary>
    /// Values travel as plain ints: the first byte of each input report is cast to Status in
    /// OnProgress.
    /// </summary>
    public enum Status
    {
        IDLE = 0,
        CHECKING = 1,
        ERASING = 2,
        WRITING = 3,
        VERIFYING = 4,
        SUCCESS = 5,
        RESETTING = 6,
        NOT_READY = 7,
        BAD_FILE = 8,
        FILE_MISMATCH = 9,
        VERIFY_FAILED = 10,
        DEVICE_ERROR = 11,
        TIMEOUT = 12,
        REBOOTED = 13,
        INFO_BASE = 14,
        INFO_USB = 15,
        INFO_HS = 0x10,
        INFO_MMI = 0x11
    }

    public enum Target
    {
        DECT_BASE = 0,
        DECT_HEADSET = 1,
        BC_BASE = 2,
        DECT_BASE_BASIC = 3,
        DECT_BASE_GRAPHICS = 4,
        DECT_BASE_LANGUAGE = 5,
        DECT_BASE_SCORPIO = 6,
        DECT_USB_SCORPIO = 7,
        BASE_CHIBA = 8,
        MONO_GRAPHIC = 9,
        MONO_LANGUAGE = 10,
        BC_MANILA_BASE = 11,
        STM_MANILA_BASE = 12,
        BC_MANILA_HS = 13,
        STM_MANILA_HS = 14,
        BC_PSR_BASE = 15,
        BC_PSR_HS = 0x10,
        CPH_ADV_BASE = 0x11,
        CPH_ADV_BASE_EXT = 0x12,
        CPH_ADV_BASE_GRAPHIC = 0x13,
        CPH_ADV_BASE_LANGUAGE = 20,
        RIO1 = 0x15,
        RIO1_MMI = 0x16,
        RIO1_BC = 0x17,
        RIO1_PSR = 0x18,
        UNUSED = 0x19,
        UNUSED1 = 0x1a,
        DECT_BASE_VOICE_PROMPTS = 0x1b,
        DECT_HS_VOICE_PROMPT = 0x1c,
        SECONDARY_IMAGE = 0x1d
    }

    internal static unsafe class Module1
    {
        /// <summary>
        /// Sole byte of the output report written by dz.
        /// </summary>
        private const byte bootNormalReport = 0x02;

        // operator new(unsigned int)
        internal static void* @new(uint size)
        {
            // Memory comes from AllocHGlobal and must be returned through delete, which uses the
            // matching FreeHGlobal.
            return (void*) Marshal.AllocHGlobal((int) size);
        }

        // operator delete(void*)
        internal static void delete(void* pointer)
        {
            Marshal.FreeHGlobal((IntPtr) pointer);
        }

        // gcroot<T>::gcroot(T)
        private static IntPtr bo(object target)
        {
            // Allocates a strong handle, so the target stays alive until bn frees it; the IntPtr
            // can be stored inside unmanaged structs.
            return GCHandle.ToIntPtr(GCHandle.Alloc(target));
        }

        // gcroot<T>::~gcroot()
        private static object bn(IntPtr root)
        {
            // The target is read before Free because the handle is invalid afterwards; each root
            // must pass through here only once.
            GCHandle handle = GCHandle.FromIntPtr(root);
            object target = handle.Target;
            handle.Free();
            return target;
        }

        // UnmanagedCallback::UnmanagedCallback(SysalorHidFwUpdateApi^)
        internal static UnmanagedCallback* bq(UnmanagedCallback* callback, SysalorHidFwUpdateApi api)
        {
            callback->m_api = bo(api);
            return callback;
        }

        // UnmanagedCallback::m_api
        private static SysalorHidFwUpdateApi bp(UnmanagedCallback* callback)
        {
            // Reads the target without freeing the handle, unlike bn, so it can be used on every
            // event.
            return (SysalorHidFwUpdateApi) GCHandle.FromIntPtr(callback->m_api).Target;
        }

        // CDeviceLink::CDeviceLink(UnmanagedCallback*)
        internal static CDeviceLink* ea(CDeviceLink* link, UnmanagedCallback* callback)
        {
            link->m_pCallback = callback;
            // Zero marks the link as having no open device; dz tests for it before writing.
            link->m_device = IntPtr.Zero;
            return link;
        }

        // CDeviceLink::Open(int, int)
        private static NotifyDataType* ec(CDeviceLink* link, int vendorID, int productID)
        {
            HidDevice device = HidDevice.Find(vendorID, productID);
            if (device == null)
            {
                // No matching device: null is returned with nothing subscribed or allocated, which
                // the open methods report as false.
                return null;
            }
            UnmanagedCallback* callback = link->m_pCallback;
            // Each lambda resolves the API object through the callback pointer when the event
            // fires.
            Action arrived = () => bp(callback).OnDeviceConnected(device.HeadsetPresent ? 1 : 0);
            Action removed = () => bp(callback).OnDeviceDisconnected();
            // report[0] becomes the status and report[1] the percent, so input reports need at
            // least two bytes.
            Action<byte[]> inputReport = report => bp(callback).OnProgress(report[0], report[1]);
            device.Arrived += arrived;
            device.Removed += removed;
            device.InputReport += inputReport;
            // The three delegates are rooted by handle so closing can later unsubscribe the exact
            // instances added here.
            NotifyDataType* notify = (NotifyDataType*) @new((uint) sizeof(NotifyDataType));
            notify->m_arrived = bo(arrived);
            notify->m_removed = bo(removed);
            notify->m_inputReport = bo(inputReport);
            // Rooting the device keeps it, and the subscriptions it holds, alive while only
            // unmanaged memory refers to it.
            link->m_device = bo(device);
            return notify;
        }

        // CDeviceLink::OpenDevice(int, int)
        internal static NotifyDataType* eg(CDeviceLink* link, int vendorID, int fwuModeProductID)
        {
            // Same open path as ef; only the parameter naming differs.
            return ec(link, vendorID, fwuModeProductID);
        }

        // CDeviceLink::OpenOtaDevice(int, int)
        internal static NotifyDataType* ef(CDeviceLink* link, int vendorID, int productID)
        {
            return ec(link, vendorID, productID);
        }

        // CDeviceLink::CloseDevice(NotifyDataType*)
        internal static void ee(CDeviceLink* link, NotifyDataType* notify)
        {
            // bn frees each handle as it reads it, so the stored IntPtrs are no longer valid after
            // this; m_device is cleared and the notify block freed below.
            HidDevice device = (HidDevice) bn(link->m_device);
            device.Arrived -= (Action) bn(notify->m_arrived);
            device.Removed -= (Action) bn(notify->m_removed);
            device.InputReport -= (Action<byte[]>) bn(notify->m_inputReport);
            link->m_device = IntPtr.Zero;
            delete(notify);
        }

        // CDeviceLink::BootNormal()
        internal static void dz(CDeviceLink* link)
        {
            // Does nothing when no device is open.
            if (link->m_device != IntPtr.Zero)
            {
                ((HidDevice) GCHandle.FromIntPtr(link->m_device).Target).WriteOutputReport(new byte[] { bootNormalReport });
            }
        }
    }

}
