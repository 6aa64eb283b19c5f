namespace ESC_VB.Demo.Printer
{
    /// <summary>
    /// The printer's status word as DemoPrinter.DemoGetPrinterState reads it: the four status
    /// bytes, with STS_ERROR set when the read failed.
    /// </summary>
    public class PrinterState
    {
        public const uint STS_ERROR = 0x80000000;

        public uint State;
    }
}
