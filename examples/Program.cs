namespace IxriFen
{
    using System;
    using System.Threading;
    using Hid;

    internal static class Program
    {
        private static void Main()
        {
            HidDevice device = new HidDevice(0x1234, 0x0100, true);
            device.Attach();
            SysalorHidFwUpdateApi api = new SysalorHidFwUpdateApi();
            api.SetDevicePresentHandler(headsetPresent => Console.WriteLine("present, headset: " + headsetPresent));
            api.SetDeviceAbsentHandler(() => Console.WriteLine("absent"));
            api.SetProgressHandler((status, percent) => Console.WriteLine("progress handler: " + status + " " + percent + "%"));
            api.Progress += (status, percent) => Console.WriteLine("Progress event: " + status + " " + percent + "%");
            Console.WriteLine("OpenDevice(0x1234, 0x0200): " + api.OpenDevice(0x1234, 0x0200));
            Console.WriteLine("OpenDevice(0x1234, 0x0100): " + api.OpenDevice(0x1234, 0x0100));
            device.SendInputReport((byte) Status.WRITING, 50);
            device.Detach();
            Thread.Sleep(100);
            device.Attach();
            Thread.Sleep(100);
            api.BootNormal();
            // Index 0 throws unless BootNormal wrote a report, and the tests show it writes only
            // while a device is open.
            Console.WriteLine("report written to the device: " + BitConverter.ToString(device.OutputReports()[0]));
            api.CloseDevice();
            api.Dispose();
        }
    }
}
