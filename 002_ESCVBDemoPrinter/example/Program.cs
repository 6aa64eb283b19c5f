using System;

namespace ESC_VB.Demo.Printer.Example
{
    /// <summary>
    /// Prints a short receipt through DemoPrinter on the "USB" port (the device that ESC_SDK_USB
    /// names), reads the printer's state and firmware version, and shows each call's return code.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            var printer = new DemoPrinter();
            Show("DemoPrinterCreator", printer.DemoPrinterCreator("TP805"));
            Show("DemoPortOpen", printer.DemoPortOpen("USB"));
            Show("DemoPrinterInitialize", printer.DemoPrinterInitialize());
            Show("DemoPrintText", printer.DemoPrintText("Hello from DemoPrinter\n", 1, 1, 0));
            Show("DemoPrintBarCode", printer.DemoPrintBarCode(67, "2501138000002", 2, 60, 1, 2));
            Show("DemoPrintSymbol", printer.DemoPrintSymbol(101, "DemoPrinter example", 49, 4, 0, 1));
            Show("DemoCutPaper", printer.DemoCutPaper(1, 96));

            var state = new PrinterState();
            Show("DemoGetPrinterState", printer.DemoGetPrinterState(ref state));
            Console.WriteLine("  state 0x{0:X8}", state.State);
            var version = new int[2];
            Show("DemoGetFirmwareVersion", printer.DemoGetFirmwareVersion(version));
            Console.WriteLine("  version {0}.{1}", version[0], version[1]);

            Show("DemoPortClose", printer.DemoPortClose());
            Show("DemoPrinterDestroy", printer.DemoPrinterDestroy());
        }

        static void Show(string call, int result)
        {
            Console.WriteLine("{0}: {1}", call, result);
        }
    }
}
