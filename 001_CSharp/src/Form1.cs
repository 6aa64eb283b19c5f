/*
 * Prints one sample label on a receipt printer through the native ESC_SDK library when the form's
 * single button is clicked. The nested esc_dll class declares the library's functions as static
 * P/Invoke entry points and carries an int handle field. The click handler fills that handle with
 * PrinterCreator, opens the USB port with it, and passes it to every later call. With it, the
 * handler switches to page mode, sizes the print area, places an image, text, several barcodes and
 * a symbol at absolute positions, then leaves page mode, closes the port and destroys the handle.
 * The handle must exist before the port is opened, and the port is closed before the handle is
 * destroyed.
 */
namespace CSharp
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Window holding one button; the whole print job runs synchronously inside its click handler
    /// on the UI thread.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// button1 is null until InitializeComponent runs, so its Click wiring depends on this
        /// call.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and the button is
            // released through base.Dispose as a child control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(70, 58);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(172, 92);
            this.button1.TabIndex = 0;
            this.button1.Text = "TEST";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 220);
            this.Controls.Add(this.button1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Thin binding to the native ESC_SDK library: every function is static extern and returns
        /// an int status, which the click handler treats as success when it is 0. An instance
        /// exists only to hold the printer field that PrinterCreator fills by reference.
        /// </summary>
        public class esc_dll
        {
           // ESC-Modle
            public const CharSet charSet = System.Runtime.InteropServices.CharSet.Unicode;

            /// <summary>
            /// CharSet.Unicode marshals the model string as UTF-16, and the native side writes the
            /// new handle into printer through the ref parameter.
            /// </summary>
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrinterCreator(ref int printer, string model);

            /// <summary>
            /// Releases the handle from PrinterCreator; the click handler calls it after PortClose,
            /// and also when PortOpen fails.
            /// </summary>
            [DllImport("ESC_SDK")]
            public static extern int PrinterDestroy(Int32 printer);

            // Communication Control
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PortOpen(Int32 printer, string portSetting);

            [DllImport("ESC_SDK")]
            public static extern int PortClose(Int32 printer);


            //  Printer Setting
            [DllImport("ESC_SDK")]
            public static extern int PrinterInitialize(Int32 printer);

            [DllImport("ESC_SDK")]
            public static extern int FeedLine(Int32 printer, Int32 nFeed);

            [DllImport("ESC_SDK")]
            public static extern int SetAlign(Int32 printer, Int32 align);

            /// <summary>
            /// Two PrintText overloads share one entry point: this one passes raw bytes, so their
            /// encoding is left to the caller, while the string overload below sends UTF-16 because
            /// of CharSet.Unicode.
            /// </summary>
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintText(Int32 printer, byte[] text, Int32 alignment, Int32 attribute, Int32 textSize);

            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintText(Int32 printer, string text, Int32 alignment, Int32 attribute, Int32 textSize);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintBarCode(Int32 printer, Int32 bcType, string bcData, Int32 width, Int32 height, Int32 alignment, Int32 hriPosition);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintSymbol(Int32 printer, Int32 type, string bcData, Int32 errLevel, Int32 width, Int32 height, Int32 alignment);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int DefineDownloadedImage(Int32 printer, string imagePath, byte kc1, byte kc2);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintDownloadedImage(Int32 printer, byte kc1, byte kc2);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int DefineBufferedImage(Int32 printer, string imagePath);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintBufferedImage(Int32 printer);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int DefineNVImage(Int32 printer, string imagePath, byte kc1, byte kc2);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintNVImage(Int32 printer, byte kc1, byte kc2);
            
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int PrintImage(Int32 printer, string filePath, Int32 scaleMode);
            
            [DllImport("ESC_SDK")]
            public static extern int CutPaper(Int32 printer, Int32 cutMode, Int32 distance);
            
            [DllImport("ESC_SDK")]
            public static extern int OpenCashDrawer(Int32 printer, Int32 pinMode, Int32 onTime, Int32 offTime);
            
            [DllImport("ESC_SDK")]
            public static extern int SelectStandardMode(Int32 printer);
            
            [DllImport("ESC_SDK")]
            public static extern int SetTextLineSpace(Int32 printer, Int32 lineSpace);
            
            [DllImport("ESC_SDK")]
            public static extern int SetTextFont(Int32 printer, Int32 font);
            
            [DllImport("ESC_SDK")]
            public static extern int SetAbsolutePrintPosition(Int32 printer, Int32 position);
            
            [DllImport("ESC_SDK")]
            public static extern int SelectPageMode(Int32 printer);
            
            [DllImport("ESC_SDK")]
            public static extern int SetPrintAreaInPageMode(Int32 printer, Int32 horizontal, Int32 vertical, Int32 width, Int32 height);
            
            [DllImport("ESC_SDK")]
            public static extern int CancelPrintDataInPageMode(Int32 printer);
            
            [DllImport("ESC_SDK")]
            public static extern int SelectPrintDirectionInPageMode(Int32 printer, Int32 direction);
            
            [DllImport("ESC_SDK")]
            public static extern int SetAbsoluteVerticalPrintPositionInPageMode(Int32 printer, Int32 position);
            
            [DllImport("ESC_SDK")]
            public static extern int PrintAndReturnStandardMode(Int32 printer);
            
            [DllImport("ESC_SDK")]
            public static extern int PrintDataInPageMode(Int32 printer);

            /// <summary>
            /// printerState is written by the native side through the ref parameter; the int result
            /// is only the call's status.
            /// </summary>
            [DllImport("ESC_SDK")]
            public static extern int GetPrinterState(Int32 printer, ref uint printerState);
            
            /// <summary>
            /// Sends writenum bytes from writeData and receives into readData, with the count
            /// actually read returned through readedNum.
            /// </summary>
            [DllImport("ESC_SDK")]
            public static extern int DirectIO(Int32 printer, byte[] writeData, int writenum, byte[] readData, int readNum, ref int readedNum);
            
            /// <summary>
            /// No CharSet is set here, so writeData is marshalled with the default ANSI conversion,
            /// unlike the Unicode string functions.
            /// </summary>
            [DllImport("ESC_SDK")]
            public static extern int WriteData(Int32 printer, string writeData, Int32 writeNum);
            
            [DllImport("ESC_SDK")]
            public static extern int GetFirmwareVersion(Int32 printer, Int32[] version, Int32 versionLen);
            
            [DllImport("ESC_SDK")]
            public static extern int PositionNextLabel(Int32 printer);
            
            [DllImport("ESC_SDK")]
            public static extern int SetCodePage(Int32 printer, Int32 codePage, Int32 Type);
            
            /// <summary>
            /// Takes no printer handle, unlike every other function in this class.
            /// </summary>
            [DllImport("ESC_SDK", CharSet = CharSet.Unicode)]
            public static extern int SetLog(Int32 enable, string path);

            [DllImport("ESC_SDK")]
            public static extern int DrawLine(Int32 printer, Int32 xStart, Int32 yStart, Int32 xEnd, Int32 yEnd, Int32 lineWidth);

            [DllImport("ESC_SDK")]
            public static extern int DrawRectangle(Int32 printer, Int32 xStart, Int32 yStart, Int32 xArea, Int32 yArea, Int32 lineWidth);

            /// <summary>
            /// Handle slot written by PrinterCreator through ref and read by every later call; it
            /// holds zero until then.
            /// </summary>
            public int printer;
        }
     #endregion
        /// <summary>
        /// Only the PrinterCreator and PortOpen results are acted on; each later call's return code
        /// replaces the previous value in res, and the sequence continues regardless.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int res = 0;
            esc_dll printerPt = new esc_dll();
            double dispRes = 0.125;
            double mechRes = 0.0625;
            int lenLable = 72;
            int lenLine = 200;
            // Converts the two lengths to dots: 72 / 0.125 = 576 across and 200 / 0.0625 = 3200
            // down, both exact, so the int casts drop nothing; both values feed
            // SetPrintAreaInPageMode.
            int lenLableDot = (int)(lenLable / dispRes);
            int lenLineDot = (int)(lenLine / mechRes);

            // No handle was created on this path, so it returns without calling PrinterDestroy.
            res = esc_dll.PrinterCreator(ref printerPt.printer, "TP805");
            if (0 != res)
            {
                MessageBox.Show("Printer device not found.");
                return;
            }
            res = esc_dll.PortOpen(printerPt.printer, "USB");
            if (0 != res)
            {
                MessageBox.Show("Usb device not found.");
                // The handle was created, so it is released before returning even though the port
                // never opened.
                esc_dll.PrinterDestroy(printerPt.printer);
                return;
            }

            res = esc_dll.PrinterInitialize(printerPt.printer);

            // Draw label
            res = esc_dll.SelectPageMode(printerPt.printer);
            // The print area starts at the origin and spans 576 by 3200 dots; every vertical
            // position used below, up to 2300, lies inside the 3200-dot height.
            res = esc_dll.SetPrintAreaInPageMode(printerPt.printer, 0, 0, lenLableDot, lenLineDot);
            res = esc_dll.SelectPrintDirectionInPageMode(printerPt.printer, 0);

            //Draw image (120 x 120)
            res = esc_dll.PrintImage(printerPt.printer, "D:\\1.bmp",0);

            // Each element below follows the same pattern: horizontal position 20, then a larger
            // vertical position in page mode, then one print call, so the elements stack down the
            // page.
            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 100);
            res = esc_dll.PrintText(printerPt.printer, "2019 China 你好 ", 1, 0, 0); //12 x 24

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 300);
            // The barcodes differ only in type code, data and position; most use width 2, height
            // 60, alignment 0 and hriPosition 2, while the one at 1200 uses height 100.
            res = esc_dll.PrintBarCode(printerPt.printer, 65, "012345678912", 2, 60, 0, 2); //261 x 60 

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 500);
            res = esc_dll.PrintBarCode(printerPt.printer, 66, "01220000899", 2, 60, 0, 2); //261 x 60 

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 700);
            res = esc_dll.PrintBarCode(printerPt.printer, 67, "2501138000002", 2, 60, 0, 2);//261 x 60 

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 900);
            res = esc_dll.PrintBarCode(printerPt.printer, 68, "1542656", 2, 60, 0, 2);//261 x 60 

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 1200);
            res = esc_dll.PrintBarCode(printerPt.printer, 69, "*10401YY00002009*", 2, 100, 0, 2); //242 x 100 

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 1450);
            res = esc_dll.PrintBarCode(printerPt.printer, 72, "CODE930093", 2, 60, 0, 2); //308 x 60 

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 1650);
            res = esc_dll.PrintBarCode(printerPt.printer, 73, "{A1101123456789", 2, 60, 0, 2);

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 1800);
            // Unlike the barcodes above, this PrintBarCode call uses type 103, width 5 and
            // hriPosition 0.
            res = esc_dll.PrintBarCode(printerPt.printer, 103, "QRCODE 1 123456", 5, 60, 0, 0);

            res = esc_dll.SetAbsolutePrintPosition(printerPt.printer, 20);
            res = esc_dll.SetAbsoluteVerticalPrintPositionInPageMode(printerPt.printer, 2300);
            // PrintSymbol takes an error-level argument (48 here) right after the data and before
            // width and height, so its argument order differs from PrintBarCode.
            res = esc_dll.PrintSymbol(printerPt.printer, 101, "China 0123456 ABC +_*&", 48, 3, 2, 0);

            // Closes the page-mode sequence opened by SelectPageMode once every element has been
            // placed, before the port is closed.
            res = esc_dll.PrintAndReturnStandardMode(printerPt.printer);
            res = esc_dll.PortClose(printerPt.printer);
            // Teardown runs in reverse of setup: the port is closed first, then the handle is
            // destroyed.
            res = esc_dll.PrinterDestroy(printerPt.printer);
       }

        #region private data member to manipulate form controls...
        /// <summary>
        /// Created and wired to button1_Click in InitializeComponent.
        /// </summary>
        private Button button1;
        #endregion
    }
}
