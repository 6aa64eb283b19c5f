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
            }
            finally
            {
                File.Delete(device);
            }
        }
    }
}
