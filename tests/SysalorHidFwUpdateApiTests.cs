namespace IxriFen
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Hid;
    using Xunit;

    public class SysalorHidFwUpdateApiTests : IDisposable
    {
        private const int VendorID = 0x1234;
        private const int ProductID = 0x0100;
        private HidDevice device = new HidDevice(VendorID, ProductID, true);
        private SysalorHidFwUpdateApi api = new SysalorHidFwUpdateApi();
        private AutoResetEvent present = new AutoResetEvent(false);
        private AutoResetEvent absent = new AutoResetEvent(false);
        /// <summary>
        /// Handler calls in the order they arrive; the absent handler signals but logs nothing.
        /// </summary>
        private List<string> heard = new List<string>();

        public SysalorHidFwUpdateApiTests()
        {
            this.device.Attach();
            this.api.SetDevicePresentHandler(headsetPresent =>
            {
                this.heard.Add("headset " + headsetPresent);
                this.present.Set();
            });
            this.api.SetDeviceAbsentHandler(() => this.absent.Set());
            this.api.SetProgressHandler((status, percent) => this.heard.Add("handler " + status + " " + percent));
            this.api.Progress += (status, percent) => this.heard.Add("event " + status + " " + percent);
        }

        public void Dispose()
        {
            this.api.Dispose();
            this.device.Detach();
        }

        [Fact]
        public void OpenDeviceFindsOnlyAnAttachedDevice()
        {
            Assert.False(this.api.OpenDevice(VendorID, ProductID + 1));
            Assert.True(this.api.OpenDevice(VendorID, ProductID));
        }

        [Fact]
        public void OpenOtaDeviceFindsTheAttachedDevice()
        {
            Assert.True(this.api.OpenOtaDevice(VendorID, ProductID));
        }

        [Fact]
        public void DetachAndAttachReachTheAbsentAndPresentHandlers()
        {
            this.api.OpenDevice(VendorID, ProductID);
            this.device.Detach();
            // WaitOne returns false if the absent handler has not fired within 5 s.
            Assert.True(this.absent.WaitOne(5000));
            this.device.Attach();
            Assert.True(this.present.WaitOne(5000));
            // The constructor's Attach ran before any handler was set, so only the reattach logs,
            // giving exactly one entry.
            Assert.Equal(new[] { "headset True" }, this.heard);
        }

        [Fact]
        public void InputReportReachesTheProgressHandlerAndSubscribers()
        {
            this.api.OpenDevice(VendorID, ProductID);
            this.device.SendInputReport((byte) Status.WRITING, 42);
            // The handler entry precedes the event entry, so the order of the two calls is checked
            // too.
            Assert.Equal(new[] { "handler WRITING 42", "event WRITING 42" }, this.heard);
        }

        [Fact]
        public void BootNormalWritesItsReportToTheOpenDeviceOnly()
        {
            this.api.BootNormal();
            Assert.Empty(this.device.OutputReports());
            this.api.OpenDevice(VendorID, ProductID);
            this.api.BootNormal();
            // Only the call made after OpenDevice may write, so exactly one report is expected.
            Assert.Equal(new[] { new byte[] { 0x02 } }, this.device.OutputReports());
        }

        [Fact]
        public void CloseDeviceStopsEvents()
        {
            this.api.OpenDevice(VendorID, ProductID);
            this.api.CloseDevice();
            this.AssertNoEventReachesTheHandlers();
        }

        [Fact]
        public void DisposeStopsEventsAndASecondDisposeDoesNothing()
        {
            this.api.OpenDevice(VendorID, ProductID);
            this.api.Dispose();
            // Cleanup nulls its pointers, so the second Dispose frees nothing again.
            this.api.Dispose();
            this.AssertNoEventReachesTheHandlers();
        }

        private void AssertNoEventReachesTheHandlers()
        {
            this.device.Detach();
            this.device.Attach();
            this.device.SendInputReport((byte) Status.WRITING, 42);
            // The 500 ms wait allows a late absent signal; present and heard are then checked
            // without waiting.
            Assert.False(this.absent.WaitOne(500));
            Assert.False(this.present.WaitOne(0));
            Assert.Empty(this.heard);
        }
    }
}
