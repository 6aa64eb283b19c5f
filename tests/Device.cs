using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ESC_VB.Demo.Printer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A DemoPrinter created and opened on "USB", with ESC_SDK_USB naming a plain temporary file
    /// that collects the bytes sent, or, with a stand-in printer, the device of stubs/printer,
    /// which answers and appends what it receives to that file.
    /// </summary>
    sealed class Device : IDisposable
    {
        public readonly string Path = System.IO.Path.GetTempFileName();
        public readonly DemoPrinter Printer = new DemoPrinter();
        readonly Process standIn;
        int taken;

        public Device(bool withStandInPrinter = false)
        {
            string device = Path;
            if (withStandInPrinter)
            {
                device = Path + ".dev";
                string printer = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/printer");
                standIn = Process.Start(printer, "\"" + device + "\" \"" + Path + "\"");
                for (int i = 0; i < 100 && !File.Exists(device); i++)
                    Thread.Sleep(50);
            }
            Environment.SetEnvironmentVariable("ESC_SDK_USB", device);
            Assert.Equal(0, Printer.DemoPrinterCreator("TP805"));
            Assert.Equal(0, Printer.DemoPortOpen("USB"));
        }

        /// <summary>The bytes the device received since the last call.</summary>
        public byte[] Take()
        {
            byte[] all = File.ReadAllBytes(Path);
            byte[] fresh = all.Skip(taken).ToArray();
            taken = all.Length;
            return fresh;
        }

        public void Dispose()
        {
            Printer.DemoPortClose();
            Printer.DemoPrinterDestroy();
            if (standIn != null)
            {
                standIn.Kill();
                standIn.WaitForExit();
                File.Delete(Path + ".dev");
            }
            File.Delete(Path);
        }

        /// <summary>Bytes from numbers, chars, ASCII strings and byte arrays, in order.</summary>
        public static byte[] B(params object[] parts)
        {
            var bytes = new List<byte>();
            foreach (object part in parts)
            {
                if (part is string s)
                    bytes.AddRange(s.Select(c => (byte)c));
                else if (part is byte[] a)
                    bytes.AddRange(a);
                else
                    bytes.Add(Convert.ToByte(part));
            }
            return bytes.ToArray();
        }

        /// <summary>The QR code's GS ( k sequence: model 2, module size w, error level err.</summary>
        public static byte[] Qr(string data, int w, int err)
        {
            int p = data.Length + 3;
            return B(29, '(', 'k', 4, 0, 49, 65, 50, 0, 29, '(', 'k', 3, 0, 49, 67, w, 29, '(', 'k', 3, 0, 49, 69, err,
                     29, '(', 'k', p & 255, p >> 8, 49, 80, 48, data, 29, '(', 'k', 3, 0, 49, 81, 48);
        }

        /// <summary>
        /// Writes a BMP of 1 or 24 bits a pixel, rows given top to bottom, '#' black. The 1-bit
        /// palette puts black first, so a dot follows the palette and not the bit.
        /// </summary>
        public static string Bmp(int bpp, params string[] rows)
        {
            int w = rows[0].Length, h = rows.Length, stride = (w * bpp + 31) / 32 * 4;
            int offset = 54 + (bpp == 1 ? 8 : 0);
            var d = new byte[offset + stride * h];
            Action<int, int> u32 = (at, v) => BitConverter.GetBytes(v).CopyTo(d, at);
            d[0] = (byte)'B';
            d[1] = (byte)'M';
            u32(2, d.Length);
            u32(10, offset);
            u32(14, 40);
            u32(18, w);
            u32(22, h);
            d[26] = 1;
            d[28] = (byte)bpp;
            if (bpp == 1)
                u32(58, 0xFFFFFF);
            for (int y = 0; y < h; y++)
            {
                int row = offset + stride * (h - 1 - y);
                for (int x = 0; x < w; x++)
                {
                    bool black = rows[y][x] == '#';
                    if (bpp == 1 && !black)
                        d[row + x / 8] |= (byte)(0x80 >> (x % 8));
                    else if (bpp == 24 && !black)
                        d[row + 3 * x] = d[row + 3 * x + 1] = d[row + 3 * x + 2] = 0xFF;
                }
            }
            string path = System.IO.Path.GetTempFileName();
            File.WriteAllBytes(path, d);
            return path;
        }
    }
}
