// Stand-in for the USB HID headset base and the system's HID layer, which these machines lack.
namespace Hid
{
    using System;
    using System.Collections.Generic;

    public class HidDevice
    {
        private static List<HidDevice> attached = new List<HidDevice>();
        private List<byte[]> outputReports = new List<byte[]>();

        public HidDevice(int vendorID, int productID, bool headsetPresent)
        {
            this.VendorID = vendorID;
            this.ProductID = productID;
            this.HeadsetPresent = headsetPresent;
        }

        public event Action Arrived;

        public event Action Removed;

        public event Action<byte[]> InputReport;

        public int VendorID { get; }

        public int ProductID { get; }

        public bool HeadsetPresent { get; }

        public static HidDevice Find(int vendorID, int productID)
        {
            lock (attached)
            {
                return attached.Find(device => device.VendorID == vendorID && device.ProductID == productID);
            }
        }

        public void Attach()
        {
            lock (attached)
            {
                attached.Add(this);
            }
            this.Arrived?.Invoke();
        }

        public void Detach()
        {
            lock (attached)
            {
                attached.Remove(this);
            }
            this.Removed?.Invoke();
        }

        public void SendInputReport(params byte[] report)
        {
            this.InputReport?.Invoke(report);
        }

        public void WriteOutputReport(byte[] report)
        {
            lock (this.outputReports)
            {
                this.outputReports.Add(report);
            }
        }

        public byte[][] OutputReports()
        {
            lock (this.outputReports)
            {
                return this.outputReports.ToArray();
            }
        }
    }
}
