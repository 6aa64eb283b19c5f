using System;
using System.Diagnostics;
using System.Threading;
using ESC_VB.Demo.Printer;
using Xunit;
using static Tests.Device;

namespace Tests
{
    public class StatusTests
    {
        [Fact]
        public void PrinterStateIsReadAndKeptWithTheErrorBitWhenNoReplyComes()
        {
            var state = new PrinterState();
            uint raw = 0;
            using (var d = new Device(true))
            {
                Assert.Equal(0, d.Printer.DemoGetPrinterState(ref state));
                Assert.Equal(0x12121212u, state.State);
                Assert.Equal(0, d.Printer.DemoGetPrinterState(ref raw));
                Assert.Equal(0x12121212u, raw);
            }
            using (var d = new Device())
            {
                Assert.Equal(-4, d.Printer.DemoGetPrinterState(ref state));
                Assert.Equal(0x12121212u | PrinterState.STS_ERROR, state.State);
            }
        }

        [Fact]
        public void DrawerOpensAndFirmwareVersionIsRead()
        {
            using (var d = new Device(true))
            {
                var drawer = new int[1];
                Assert.Equal(0, d.Printer.DemoGetCashDrawerState(drawer));
                Assert.Equal(0, drawer[0]);
                Assert.Equal(0, d.Printer.DemoOpenCashDrawer(0, 100, 200));
                Assert.Equal(0, d.Printer.DemoGetCashDrawerState(drawer));
                Assert.Equal(1, drawer[0]);

                var version = new int[2];
                Assert.Equal(0, d.Printer.DemoGetFirmwareVersion(version));
                Assert.Equal(new[] { 2, 1 }, version);
            }
        }

        [Fact]
        public void DirectIOReadsTheReplyAndKeepsTheCountWhenNoneComes()
        {
            var reply = new byte[4];
            int got = 7;
            using (var d = new Device(true))
            {
                // Collections signal every thread, this one too while it waits in the library: the
                // wait for more than the one reply byte must still last its second of silence.
                var collector = new Thread(() => { for (int i = 0; i < 100; i++) { GC.Collect(); Thread.Sleep(5); } });
                var wait = Stopwatch.StartNew();
                collector.Start();
                Assert.Equal(0, d.Printer.DemoDirectIO(B(16, 4, 2), reply, 4, ref got));
                Assert.InRange(wait.ElapsedMilliseconds, 900, 5000);
                collector.Join();
                Assert.Equal(1, got);
                Assert.Equal(18, reply[0]);
            }
            got = 7;
            using (var d = new Device())
            {
                Assert.Equal(-4, d.Printer.DemoDirectIO(B(16, 4, 2), reply, 4, ref got));
                Assert.Equal(7, got);
            }
        }

        [Fact]
        public void CutterDrawerBuzzerAndBuffer()
        {
            using (var d = new Device())
            {
                var p = d.Printer;
                Assert.Equal(0, p.DemoCutPaper(0, 0));
                Assert.Equal(0, p.DemoCutPaper(1, 96));
                Assert.Equal(0, p.DemoOpenCashDrawer(1, 100, 510));
                Assert.Equal(0, p.DemoSetBuzzer(1));
                Assert.Equal(0, p.DemoClearBuffer());
                Assert.Equal(B(29, 'V', 65, 0, 29, 'V', 66, 96, 27, 'p', 1, 50, 255, 27, 'B', 1, 1,
                    16, 20, 8, 1, 3, 20, 1, 6, 2, 8), d.Take());

                Assert.Equal(-1, p.DemoCutPaper(2, 0));
                Assert.Equal(-1, p.DemoCutPaper(0, 256));
                Assert.Equal(-1, p.DemoOpenCashDrawer(2, 100, 100));
                Assert.Equal(-1, p.DemoOpenCashDrawer(0, 512, 100));
                Assert.Equal(-1, p.DemoSetBuzzer(2));
                Assert.Empty(d.Take());
            }
        }
    }
}
