using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CSharp;
using Xunit;
using static Tests.Device;

namespace Tests
{
    public class LabelTests
    {
        static readonly byte[] China = B("2019 China ", 0xC4, 0xE3, 0xBA, 0xC3, " ");

        [Fact]
        public void TestButtonPrintsTheLabel()
        {
            string device = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ESC_SDK_USB", device);
            try
            {
                using (var form = new Form1())
                {
                    form.Show();
                    var button = (Button)typeof(Form1).GetField("button1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    button.PerformClick();
                }

                Func<int, byte[]> at = y => B(27, '$', 20, 0, 29, '$', y & 255, y >> 8);
                Func<int, string, int, byte[]> bar = (type, data, height) =>
                    B(27, 'a', 0, 29, 'w', 2, 29, 'h', height, 29, 'H', 2, 29, 'k', type, data.Length, data);
                // D:\1.bmp is missing here, so PrintImage sends nothing; barcode type 103 is refused.
                byte[] label = B(27, '@', 27, 'L', 27, 'W', 0, 0, 0, 0, 64, 2, 128, 12, 27, 'T', 0,
                    at(100), 27, 'a', 1, 27, 'E', 0, 27, '-', 0, 29, 'B', 0, 29, '!', 0, China,
                    at(300), bar(65, "012345678912", 60), at(500), bar(66, "01220000899", 60),
                    at(700), bar(67, "2501138000002", 60), at(900), bar(68, "1542656", 60),
                    at(1200), bar(69, "*10401YY00002009*", 100), at(1450), bar(72, "CODE930093", 60),
                    at(1650), bar(73, "{A1101123456789", 60), at(1800),
                    at(2300), 27, 'a', 0, Qr("China 0123456 ABC +_*&", 3, 48), 12);
                Assert.Equal(label, File.ReadAllBytes(device));
            }
            finally
            {
                File.Delete(device);
            }
        }

        [Fact]
        public void TextGoesOutWithItsAttributesInTheCurrentCodePage()
        {
            using (var d = new Device())
            {
                Assert.Equal(0, d.Printer.DemoPrintText("2019 China 你好 ", 2, 7, 0x11));
                Assert.Equal(B(27, 'a', 2, 27, 'E', 1, 27, '-', 1, 29, 'B', 1, 29, '!', 0x11, China), d.Take());

                // Four characters fill the UTF-16 array exactly: the text must end where it does.
                Assert.Equal(0, d.Printer.DemoPrintTextS("ABCD"));
                Assert.Equal(B("ABCD"), d.Take());

                Assert.Equal(0, d.Printer.DemoSetCodePage(16, 0));
                Assert.Equal(0, d.Printer.DemoPrintTextS("é€"));
                Assert.Equal(B(28, '.', 27, 't', 16, 0xE9, 0x80), d.Take());

                Assert.Equal(0, d.Printer.DemoPrinterInitialize());
                Assert.Equal(0, d.Printer.DemoPrintTextS("你"));
                Assert.Equal(B(27, '@', 0xC4, 0xE3), d.Take());
            }
        }

        [Fact]
        public void OutOfRangeValuesAreRefusedAndSendNothing()
        {
            using (var d = new Device())
            {
                var p = d.Printer;
                Assert.Equal(-1, p.DemoPrintText("A", 3, 0, 0));
                Assert.Equal(-1, p.DemoPrintText("A", 0, 8, 0));
                Assert.Equal(-1, p.DemoPrintText("A", 0, 0, 0x08));
                Assert.Equal(-1, p.DemoPrintText("A", 0, 0, 0x80));
                Assert.Equal(-1, p.DemoSetCodePage(1, 0));
                Assert.Equal(-1, p.DemoSetCodePage(0, 2));
                Assert.Equal(-1, p.DemoFeedLine(256));
                Assert.Equal(-1, p.DemoSetAlign(-1));
                Assert.Equal(-1, p.DemoSetTextBold(2));
                Assert.Equal(-1, p.DemoSetTextFont(2));
                Assert.Equal(-1, p.DemoSetInternationalCharacter(18));
                Assert.Equal(-1, p.DemoSetHorizontalAndVerticalMotionUnits(0, 256));
                Assert.Equal(-1, p.DemoSetPrintSpeed(0));
                Assert.Equal(-1, p.DemoPrintBarCode(103, "QRCODE 1 123456", 5, 60, 0, 0));
                Assert.Equal(-1, p.DemoPrintBarCode(65, "", 2, 60, 0, 2));
                Assert.Equal(-1, p.DemoPrintBarCode(65, "12é", 2, 60, 0, 2));
                Assert.Equal(-1, p.DemoPrintBarCode(65, "12", 7, 60, 0, 2));
                Assert.Equal(-1, p.DemoPrintSymbol(101, "A", 52, 3, 0, 0));
                Assert.Equal(-1, p.DemoPrintSymbol(100, "A", 48, 9, 2, 0));
                Assert.Equal(-1, p.DemoPrintSymbol(102, "A", 48, 3, 3, 0));
                Assert.Equal(-1, p.DemoPrintTwoQRCode(new string('A', 272), 3, 0, 0, "B", 3, 0, 0));
                Assert.Equal(-1, p.DemoPrintTwoQRCode("A", 3, 0, 0, "B", 17, 0, 0));
                Assert.Equal(-1, p.DemoSetPrintAreaInPageMode(0, 0, 0, 100));
                Assert.Equal(-1, p.DemoSelectPrintDirectionInPageMode(4));
                Assert.Equal(-1, p.DemoSetAbsolutePrintPosition(65536));
                Assert.Equal(-1, p.DemoSetAbsoluteVerticalPrintPositionInPageMode(-1));
                Assert.Empty(d.Take());
            }
        }

        [Fact]
        public void BarcodesAndSymbols()
        {
            using (var d = new Device())
            {
                Assert.Equal(0, d.Printer.DemoPrintBarCode(67, "2501138000002", 3, 80, 1, 1));
                Assert.Equal(B(27, 'a', 1, 29, 'w', 3, 29, 'h', 80, 29, 'H', 1, 29, 'k', 67, 13, "2501138000002"), d.Take());

                Assert.Equal(0, d.Printer.DemoPrintSymbol(101, "Hello 你", 49, 4, 0, 2));
                Assert.Equal(B(27, 'a', 2, Qr("Hello \xC4\xE3", 4, 49)), d.Take());

                Assert.Equal(0, d.Printer.DemoPrintSymbol(100, "PDF", 50, 3, 4, 1));
                Assert.Equal(B(27, 'a', 1, 29, '(', 'k', 3, 0, 48, 67, 3, 29, '(', 'k', 3, 0, 48, 68, 4,
                    29, '(', 'k', 4, 0, 48, 69, 48, 50, 29, '(', 'k', 6, 0, 48, 80, 48, "PDF", 29, '(', 'k', 3, 0, 48, 81, 48), d.Take());

                // "ABC" takes version 1 (21 modules), 18 bytes version 2 (25): the area is
                // max(0 + 21 * 4, 10 + 25 * 3) = 85 dots high.
                string second = new string('7', 18);
                Assert.Equal(0, d.Printer.DemoPrintTwoQRCode("ABC", 4, 0, 0, second, 3, 300, 10));
                Assert.Equal(B(27, 'L', 27, 'W', 0, 0, 0, 0, 64, 2, 85, 0,
                    27, '$', 0, 0, 29, '$', 0, 0, Qr("ABC", 4, 48),
                    27, '$', 44, 1, 29, '$', 10, 0, Qr(second, 3, 48), 12), d.Take());
            }
        }

        [Fact]
        public void PageModeLabel()
        {
            using (var d = new Device())
            {
                var p = d.Printer;
                Assert.Equal(0, p.DemoSelectPageMode());
                Assert.Equal(0, p.DemoSetPrintAreaInPageMode(8, 16, 560, 400));
                Assert.Equal(0, p.DemoSelectPrintDirectionInPageMode(1));
                Assert.Equal(0, p.DemoSetAbsolutePrintPosition(300));
                Assert.Equal(0, p.DemoSetAbsoluteVerticalPrintPositionInPageMode(260));
                Assert.Equal(0, p.DemoPrintTextS("X"));
                Assert.Equal(0, p.DemoPrintDataInPageMode());
                Assert.Equal(0, p.DemoCancelPrintData());
                Assert.Equal(0, p.DemoPositionNextLabel());
                Assert.Equal(0, p.DemoPrintAndReturnStandardMode());
                Assert.Equal(0, p.DemoSelectStandardMode());
                Assert.Equal(0, p.DemoSetAlign(1));
                Assert.Equal(0, p.DemoFeedLine(3));
                Assert.Equal(B(27, 'L', 27, 'W', 8, 0, 16, 0, 48, 2, 144, 1, 27, 'T', 1, 27, '$', 44, 1, 29, '$', 4, 1, "X",
                    27, 12, 24, 29, 12, 12, 27, 'S', 27, 'a', 1, 27, 'd', 3), d.Take());
            }
        }

        [Fact]
        public void PrintImageSendsTheRaster()
        {
            string bmp = Bmp(24,
                "#........##",
                ".#.......#.",
                "..#......#.",
                "...#.......");
            using (var d = new Device())
            {
                Assert.Equal(0, d.Printer.DemoPrintImage(bmp, 0));
                Assert.Equal(B(29, 'v', '0', 0, 2, 0, 4, 0, 0x80, 0x60, 0x40, 0x40, 0x20, 0x40, 0x10, 0x00), d.Take());

                // Half: pixels 0, 2, ... 10 of rows 0 and 2.
                Assert.Equal(0, d.Printer.DemoPrintImage(bmp, 1));
                Assert.Equal(B(29, 'v', '0', 0, 1, 0, 2, 0, 0x84, 0x40), d.Take());

                Assert.Equal(0, d.Printer.DemoPrintImage(bmp, 2));
                Assert.Equal(B(29, 'v', '0', 3, 2, 0, 4, 0), d.Take().Take(8).ToArray());

                Assert.Equal(-3, d.Printer.DemoPrintImage(bmp + ".missing", 0));
                Assert.Equal(-1, d.Printer.DemoPrintImage(bmp, 3));
                Assert.Empty(d.Take());
            }
            File.Delete(bmp);
        }
    }
}
