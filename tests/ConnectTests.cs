using System;
using System.IO;
using ESC_VB.Demo.Printer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ConnectTests
    {
        [Fact]
        public void PortOpensOnlyOnALiveHandleAndAnExistingDevice()
        {
            string device = Path.GetTempFileName();
            var printer = new DemoPrinter();
            var other = new DemoPrinter();
            try
            {
                Assert.Equal(-6, printer.DemoPortOpen("USB"));
                Assert.Equal(0, printer.DemoPrinterCreator("TP805"));

                Environment.SetEnvironmentVariable("ESC_SDK_USB", device);
                Assert.Equal(0, printer.DemoPortOpen("USB"));
                Assert.Equal(0, printer.DemoPortClose());

                Environment.SetEnvironmentVariable("ESC_SDK_USB", device + ".missing");
                Assert.Equal(-2, printer.DemoPortOpen("USB"));

                Assert.Equal(0, printer.DemoPrinterDestroy());
                Environment.SetEnvironmentVariable("ESC_SDK_USB", device);
                Assert.Equal(-6, printer.DemoPortOpen("USB"));

                // Another printer now gets the freed handle; the destroyed one must not reach it.
                Assert.Equal(0, other.DemoPrinterCreator("TP805"));
                Assert.Equal(-6, printer.DemoPortOpen("USB"));
            }
            finally
            {
                other.DemoPrinterDestroy();
                File.Delete(device);
            }
        }
    }
}
