/*
 * Wraps a native ESC printer SDK library. The private extern declarations map its exported
 * functions, and the public Demo methods forward to them, each passing the one handle stored in
 * the printer field. The handle is filled by DemoPrinterCreator and cleared by DemoPrinterDestroy.
 * Only DemoPortOpen checks for a missing handle; the other wrappers pass the stored value straight
 * through and return the native result code, where 0 means success. Text is converted here into
 * null-terminated UTF-16 byte arrays, while other strings are left to the interop marshaler.
 * DemoGetPrinterState and DemoDirectIO also copy results back to the caller and to the state
 * field.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ESC_VB.Demo.Printer
{
    public class DemoPrinter
    {
        /// <summary>
        /// These public constants name the library, the string character set and the calling
        /// convention. The DllImport attributes below repeat these values as literals rather than
        /// referring to the constants, so editing the constants does not change any import.
        /// </summary>
        public const string DLLDIR = "ESC_SDK.dll";
        public const CharSet charSet = CharSet.Unicode;
        public const CallingConvention callType = CallingConvention.StdCall;

        /// <summary>
        /// Starts as IntPtr.Zero. It is set by DemoPrinterCreator, cleared by DemoPrinterDestroy and
        /// shared by every wrapper below.
        /// </summary>
        IntPtr printer;
       
        /// <summary>
        /// The native code for success. Every wrapper that inspects a result compares against this
        /// value before copying anything back to the caller.
        /// </summary>
        int E_SUCCESS = 0;
        /// <summary>
        /// DemoDirectIO returns this without making any native call when there is no write data.
        /// </summary>
        int E_INVALID_PARAMETER = -1;

        /// <summary>
        /// An internal copy of the last status handled by DemoGetPrinterState(ref PrinterState).
        /// Only that method writes it, and nothing else in the class reads it.
        /// </summary>
        PrinterState state = new PrinterState();

#region form DLL API interface.

        /**
        * 函数功能：错误信息的格式化
        * 参数   ：error_no -- 错误信息序号
        *          langid -- 指定的语言 LANGID_ENG   LANGID_CHS   LANGID_RUS
        *          buf    -- 字符串缓存地址，
        *          bufSize-- 缓存大小
        *          pos    -- 当前存储的位置
        * 返回值 ：返回操作码。
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int FormatError(int error_no, int langid, Byte[] buf, int pos, int bufSize);
        
        /**
        * 函数功能：创建打印机句柄
        * 参数   ：printer -- 打印机句柄，
        *          model   -- 打印机指令集
        * 返回值 ：返回操作码。
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrinterCreator(ref IntPtr printer, string  model);

        /**
        * 函数功能：创建打印机句柄
        * 参数   ：model   -- 打印机指令集
        * 返回值 ：返回打印机句柄。
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr PrinterCreatorS(string model);

        /**
        * 函数功能：销毁打印机句柄
        * 参数   ：printer  -- 销毁句柄成功时 *printer == NULL ，失败时不改变
        *          返回值  -- 返回相应的操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int PrinterDestroy(IntPtr printer);

        /**
        * 函数功能：P打开端口
        * 参数   ：printer    -- 打印机句柄，
        *          portSetting-- 端口参数， URI类型， 如：WIN://，USB://, COM1://，LPT1://, TCP://
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PortOpen(IntPtr printer, string portSetting);

        /**
        * 函数功能：关闭端口
        * 参数   ：printer    -- 打印机句柄
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int PortClose(IntPtr printer);

        /*
        * 函数功能：直接 IO
        * 参数   ：printer   -- 打印机句柄
        *          writeData-- 写缓冲
        *          writenum -- 要写入的字节数
        *          readData -- 读缓冲。 当 readNum 为 0 时使用为 NULL
        *          readNum  -- 要读取的字节数
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int DirectIO(IntPtr printer, Byte[] writeData, int writenum, Byte[] readData, int readNum, ref int readedNum);


        /**
        * 函数功能：打印机初始化
        * 参数   ：printer    -- 打印机句柄
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int PrinterInitialize(IntPtr printer);

        /**
        * 函数功能：进line行空行
        * 参数   ：printer    -- 打印机句柄
        *           lines     -- 需要换空行的行数
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int FeedLine(IntPtr printer, int lines);

        /**
        * 函数功能：设置打印位置
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetAlign(IntPtr printer, int align);

        /**
        * 函数功能：打印文本
        * 参数   ：printer    -- 打印机句柄
        *          data       -- 打印数据
        *          alignment  -- 对齐方式
        *          attribute  -- 文字属性
        *          textSize   -- 文字大小
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention=CallingConvention.StdCall)]
        static extern int PrintText(IntPtr printer, Byte[] data, int alignment, int attribute, int textSize);

        /**
        * 函数功能：打印文本
        * 参数   ：printer   -- 打印机句柄
        *          text      -- 打印文本
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrintTextS(IntPtr printer, Byte[] text);

        /**
        * 函数功能：打印条码
        * 参数   ：printer      -- 打印机句柄
        *          bcType       -- 条码类型
        *          bcData       -- 条码数据
        *          width        -- 条码块宽度
        *          height       -- 条码高度
        *          alignment    -- 对齐方式
        *          hriPosition  -- HRI文本打印位置
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrintBarCode(IntPtr printer, int bcType, string bcData, int width, int height, int alignment, int hriPosition);

        /**
        * 函数功能：打印二维码
        * 参数   ：printer      -- 打印机句柄
        *          type         -- 条码类型
        *          bcData       -- 条码数据
        *          width        -- 条码块宽度
        *          height       -- 条码高度
        *          alignment    -- 对齐方式
        * 返回值 ：返回操作码
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrintSymbol(IntPtr printer, int type, string bcData, int errLevel, int width, int height, int alignment);


        /// <summary>
        /// cutMode and distance are forwarded unchanged through DemoCutPaper. No range check is
        /// made on this side.
        /// </summary>
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int CutPaper(IntPtr printer, int cutMode, int distance);


        /**
        * 函数功能：打开钱箱
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int OpenCashDrawer(IntPtr printer, int pinMode, int onTime, int offTime);


        /**
        * 函数功能：选择标准模式
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SelectStandardMode(IntPtr printer);


        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetTextLineSpace(IntPtr printer, int lineSpace);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetTextBold(IntPtr printer, int bold);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetTextFont(IntPtr printer, int Font);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SelectPageMode(IntPtr printer);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetPrintAreaInPageMode(IntPtr printer, int horizontal, int vertical, int width, int height);

        /**
        * 函数功能：取消页模式下的打印数据
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int CancelPrintDataInPageMode(IntPtr printer);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SelectPrintDirectionInPageMode(IntPtr printer, int direction);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetAbsolutePrintPosition(IntPtr printer, int position);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetAbsoluteVerticalPrintPositionInPageMode(IntPtr printer, int position);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int PrintAndReturnStandardMode(IntPtr printer);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int PositionNextLabel(IntPtr printer);

        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int PrintDataInPageMode(IntPtr printer);

        /**
        * 函数功能：获取打印机当前状态
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrinterState(IntPtr printer, ref uint printerState);

        /// <summary>
        /// The parameter name horizaotal is kept as it stands.
        /// DemoSetHorizontalAndVerticalMotionUnits forwards both units without validation.
        /// </summary>
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetHorizontalAndVerticalMotionUnits(IntPtr printer, int horizaotal, int vertical);

        /**
        * 函数功能：设置打印机代码页
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetCodePage(IntPtr printer, int codepage, int type);

        /**
        * 函数功能：使能蜂鸣器
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetBuzzer(IntPtr printer, int enable);

        /**
        * 函数功能：设置国际字符集
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetInternationalCharacter(IntPtr printer, int characterSet);

        /**
        * 函数功能：设置打印速度
        * 参数   ：speed  -- 打印速度
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int SetPrintSpeed(IntPtr printer, int speed);

        /*
         * 函数功能：定义兼容型NV图片
         * 参数   ：imagePath -- 文件图片列表
        *           imageCnt  -- 图片数量（1~255）
         */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int DefineNVImageCompatible(IntPtr printer, string[] imagePath, int imageCnt);

        /*
        * 函数功能：打印NV图片
        * 参数   ：imageNo    -- 图片编号（1~255）
        *          scaleMode  -- 图像缩放模式1:image width ：1/2；image height：1/2；2:image width ：double；image height：double
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrintNVImageCompatible(IntPtr printer, int imageNo, int scaleMode);

        /*
        * 函数功能：下载兼容型图片
        * 参数   ：imagePath  -- 文件路径
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int DefineDownloadedImageCompatible(IntPtr printer, string imagePath);

        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrintDownloadedImageCompatible(IntPtr printer, int scaleMode);


        /*
        * 函数功能：打印图片
        * 参数   ：filePath   -- 文件路径
        *          scaleMode  -- 图像缩放模式1:image width ：1/2；image height：1/2；2:image width ：double；image height：double
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrintImage(IntPtr printer, string filePath, int scaleMode);

        /*
        * 函数功能：定义NV图片
        * 参数   ：imagePath  -- 文件路径
        *          kc1  ------ 图像键码1
        *          kc2  ------ 图像键码2
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int DefineNVImage(IntPtr printer, string imagePath, Byte kc1, Byte kc2);

        /*
        * 函数功能：打印NV图片
        * 参数   ：kc1        -- 图像键码1
        *          kc2        -- 图像键码2
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int PrintNVImage(IntPtr printer, Byte kc1, Byte kc2);

         /*
       * 函数功能：下载图片
       * 参数   ：imagePath  -- 文件路径
       *          kc1  ------ 图像键码1
       *          kc2  ------ 图像键码2
       */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int DefineDownloadedImage(IntPtr printer, string imagePath, Byte kc1, Byte kc2);

        /*
        * 函数功能：打印下载的图片
        * 参数   ：kc1        -- 图像键码1
        *          kc2        -- 图像键码2
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int PrintDownloadedImage(IntPtr printer, Byte kc1, Byte kc2);

        /*
        * 函数功能：下载图片数据到缓存区
        * 参数   ：imagePath  -- 文件路径
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int DefineBufferedImage(IntPtr printer, string imagePath);

        /*
        * 函数功能：打印下载到缓存中的图像
        * 参数   ：无
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int PrintBufferedImage(IntPtr printer);


        /*
        * 函数功能：删除非易失内存中的所有图片
        * 参数   ：无
        */
        [DllImport("ESC_SDK.dll", CharSet = CharSet.Unicode)]
        static extern int DeleteAllNVImages(IntPtr printer);


        /*
        * 函数功能：获取固件版本
        * 参数   ：version    -- 版本缓存
        *          versionLen -- 缓存长度
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int GetFirmwareVersion(IntPtr printer, int[] version, int versionLen);

        /*
        * 函数功能：读取钱箱状态
        * 参数   ：drawerState -- 钱箱状态
        * 返回值 ：返回相应的操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int GetCashDrawerState(IntPtr printer, int[] drawerState);

        /**
        * 函数功能：清除缓冲区数据
        * 参数   ：无
        * 返回值 ：返回相应的操作码
        */
        [DllImport("ESC_SDK.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int ClearBuffer(IntPtr printer);

        /// <summary>
        /// No CharSet is given here, so data1 and data2 are marshaled with the default ANSI
        /// conversion, unlike the Unicode string imports above. The calling convention is also left
        /// at the default Winapi.
        /// </summary>
        [DllImport("ESC_SDK.dll")]
        static extern int PrintTwoQRCode(IntPtr printer, 
                                         string data1, int width1, int hAlign1, int vAlign1,
                                         string data2, int width2, int hAlign2, int vAlign2); 
#endregion

#region form DLL API interface related to Presenter.
        /// <summary>
        /// Fills the shared handle field through ref. Every other Demo method passes this field, so
        /// they all act on whichever printer was created last. Calling this twice without
        /// DemoPrinterDestroy replaces the old handle, and the old one is destroyed once the new
        /// one has been created.
        /// </summary>
        public int DemoPrinterCreator(string name)
        {
            IntPtr old = printer;
            int res = PrinterCreator(ref printer, name);
            // A failed creation destroys nothing and returns the native code as is. The old handle
            // is released only after the new one exists, so the field never points at a handle
            // that is already destroyed.
            if (E_SUCCESS == res && old != IntPtr.Zero)
            {
                PrinterDestroy(old);
            }
            return res;
        }

        /// <summary>
        /// Call DemoPrinterCreator first. The uri is marshaled as a null-terminated UTF-16 string
        /// because the import uses CharSet.Unicode.
        /// </summary>
        public int DemoPortOpen(string uri)
        {
            if (printer != IntPtr.Zero)
            {
                return PortOpen(printer, uri);
            }

            // This is reached only when no handle is stored. It returns -6 without calling the
            // library.
            return -6;
        }

        /// <summary>
        /// The handle is passed by value, so this field is cleared here after a successful
        /// destroy. A later DemoPortOpen then returns -6 instead of passing the stale handle.
        /// </summary>
        public int DemoPrinterDestroy()
        {
            // If the destroy fails, the field keeps the handle, so DemoPrinterDestroy can be
            // called again and the other wrappers keep using it.
            int res = PrinterDestroy(printer);
            if (E_SUCCESS == res)
            {
                printer = IntPtr.Zero;
            }
            return res;
        }

        /// <summary>
        /// This forwards the stored handle without the zero check that DemoPortOpen makes. After a
        /// successful DemoPrinterDestroy it passes IntPtr.Zero.
        /// </summary>
        public int DemoPortClose()
        {
            return PortClose(printer);
        }

        /// <summary>
        /// Like every plain wrapper from here down to DemoPrintTwoQRCode, this keeps no state and
        /// returns the native code unchanged.
        /// </summary>
        public int DemoPrinterInitialize()
        {
            return PrinterInitialize(printer);
        }

        public int DemoFeedLine(int lines)
        {
            return FeedLine(printer, lines);
        }

        public int DemoSetAlign(int align)
        {
            return SetAlign(this.printer, align);
        }

        /// <summary>
        /// The text is encoded as UTF-16 little-endian, two bytes per char, and a terminating zero
        /// char is appended: "AB" becomes 6 bytes. No length is passed, so the native side reads
        /// up to that zero.
        /// </summary>
        public int DemoPrintText(string text, int alignment, int attribute, int textsize)
        {
            return PrintText(printer, Encoding.Unicode.GetBytes(text + "\0"), alignment, attribute, textsize);
        }

        /// <summary>
        /// The encoding is the same as in DemoPrintText: "Hi" becomes the six bytes 48 00 69 00 00
        /// 00. Unlike DemoPrintText, no alignment, attribute or size is sent, so the library
        /// decides those.
        /// </summary>
        public int DemoPrintTextS(string text)
        {
            return PrintTextS(printer, Encoding.Unicode.GetBytes(text + "\0"));
        }

        /// <summary>
        /// bcData is passed as a string under CharSet.Unicode, so the marshaler, not this code,
        /// adds the UTF-16 terminator. width, height, alignment and hriPosition pass through
        /// unchecked.
        /// </summary>
        public int DemoPrintBarCode(int bcType, string bcData, int width, int height, int alignment, int hriPosition)
        {
            return PrintBarCode(printer, bcType, bcData, width, height, alignment, hriPosition);
        }

        /// <summary>
        /// Same string marshaling as DemoPrintBarCode. The argument order puts errLevel before
        /// width and height, matching the import, so swapping them at a call site compiles but
        /// sends different values.
        /// </summary>
        public int DemoPrintSymbol(int type, string data, int errLevel, int width, int height, int alignment)
        {
            return PrintSymbol(printer, type, data, errLevel, width, height, alignment);
        }

        public int DemoCutPaper(int cutMode, int distance)
        {
            return CutPaper(printer, cutMode, distance);
        }

        /// <summary>
        /// pinMode, onTime and offTime are forwarded as plain ints. Any limits on them are applied
        /// by the library, not here.
        /// </summary>
        public int DemoOpenCashDrawer(int pinMode, int onTime, int offTime)
        {
            return OpenCashDrawer(printer, pinMode, onTime, offTime);
        }

        public int DemoSelectStandardMode()
        {
            return SelectStandardMode(printer);
        }

        public int DemoSetTextBold(int bold)
        {
            return SetTextBold(printer, bold);
        }

        public int DemoSetTextFont(int Font)
        {
            return SetTextFont(printer, Font);
        }

        /// <summary>
        /// The class keeps no record of whether page mode is selected. The page-mode calls that
        /// follow, such as the print area, direction, vertical position and page-data calls, are
        /// forwarded whatever mode the printer is in.
        /// </summary>
        public int DemoSelectPageMode()
        {
            return SelectPageMode(printer);
        }

        /// <summary>
        /// The four area values go to the library exactly as given. Nothing here relates them to
        /// the motion units set through DemoSetHorizontalAndVerticalMotionUnits.
        /// </summary>
        public int DemoSetPrintAreaInPageMode(int horizontal, int vertical, int width, int height)
        {
            return SetPrintAreaInPageMode(printer, horizontal, vertical, width, height);
        }

        public int DemoCancelPrintData()
        {
            return CancelPrintDataInPageMode(printer);
        }

        public int DemoSelectPrintDirectionInPageMode(int direction)
        {
            return SelectPrintDirectionInPageMode(printer, direction);
        }

        public int DemoSetAbsolutePrintPosition(int position)
        {
            return SetAbsolutePrintPosition(printer, position);
        }

        public int DemoSetAbsoluteVerticalPrintPositionInPageMode(int position)
        {
            return SetAbsoluteVerticalPrintPositionInPageMode(printer, position);
        }

        public int DemoPrintAndReturnStandardMode()
        {
            return PrintAndReturnStandardMode(printer);
        }

        public int DemoPositionNextLabel()
        {
            return PositionNextLabel(this.printer);
        }

        public int DemoPrintDataInPageMode()
        {
            return PrintDataInPageMode(this.printer);
        }

        /// <summary>
        /// This overload hands the caller's variable straight to the library by reference and
        /// leaves the state field untouched. On failure, whatever the library did or did not write
        /// is what the caller sees.
        /// </summary>
        public int DemoGetPrinterState(ref uint printerState)
        {
            return GetPrinterState(printer, ref printerState);
        }

        public int DemoSetHorizontalAndVerticalMotionUnits(int horizaotal, int vertical)
        {
            return SetHorizontalAndVerticalMotionUnits(printer, horizaotal, vertical);
        }

        public int DemoSetCodePage(int codepage, int type)
        {
            return SetCodePage(printer, codepage, type);
        }

        public int DemoSetBuzzer(int enable)
        {
            return SetBuzzer(printer, enable);
        }

        public int DemoSetInternationalCharacter(int characterSet)
        {
            return SetInternationalCharacter(printer, characterSet);
        }

        public int DemoSetPrintSpeed(int speed)
        {
            return SetPrintSpeed(printer, speed);
        }

        /// <summary>
        /// fileList is marshaled as an array of UTF-16 string pointers. ImageQty is sent separately
        /// and is not derived from fileList.Length, so the two must agree at the call site.
        /// </summary>
        public int DemoDefineNVImageCompatible(string[] fileList, int ImageQty)
        {
            return DefineNVImageCompatible(printer, fileList, ImageQty);
        }

        /// <summary>
        /// imageNo and scaleMode are forwarded unchecked. The import's comment gives their expected
        /// ranges.
        /// </summary>
        public int DemoPrintNVImageCompatible(int imageNo, int scaleMode)
        {
            return PrintNVImageCompatible(printer, imageNo, scaleMode);
        }

        public int DemoDefineDownloadedImageCompatible(string imagePath)
        {
            return DefineDownloadedImageCompatible(printer, imagePath);
        }

        public int DemoPrintDownloadedImageCompatible(int scaleMode)
        {
            return PrintDownloadedImageCompatible(printer, scaleMode);
        }

        /// <summary>
        /// The path is marshaled as UTF-16, and the file is opened by the library. This method does
        /// not check that the file exists, so a bad path shows up only in the returned code.
        /// </summary>
        public int DemoPrintImage(string imagePath, int scaleMode)
        {
            return PrintImage(printer, imagePath, scaleMode);
        }

        /// <summary>
        /// kc1 and kc2 are single bytes passed by value. The same pair is what DemoPrintNVImage
        /// takes to select the image.
        /// </summary>
        public int DemoDefineNVImage(string imagePath, Byte kc1, Byte kc2)
        {
            return DefineNVImage(printer, imagePath, kc1, kc2);
        }

        public int DemoPrintNVImage(Byte kc1, Byte kc2)
        {
            return PrintNVImage(printer, kc1, kc2);
        }

        /// <summary>
        /// Same key-byte pair convention as DemoDefineNVImage. This one goes through the
        /// DefineDownloadedImage import instead.
        /// </summary>
        public int DemoDefineDownloadedImage(string imagePath, Byte kc1, Byte kc2)
        {
            return DefineDownloadedImage(printer, imagePath, kc1, kc2);
        }

        public int DemoPrintDownloadedImage(Byte kc1, Byte kc2)
        {
            return PrintDownloadedImage(printer, kc1, kc2);
        }

        /// <summary>
        /// Only the path is sent. No key or image number is involved, unlike the NV and downloaded
        /// variants.
        /// </summary>
        public int DemoDefineBufferedImage(string imagePath)
        {
            return DefineBufferedImage(printer, imagePath);
        }

        public int DemoPrintBufferedImage()
        {
            return PrintBufferedImage(printer);
        }


        public int DemoDeleteAllNVImages()
        {
            return DeleteAllNVImages(printer);
        }

        /// <summary>
        /// The buffer length is taken from the array: an int[4] sends versionLen 4. A null array
        /// throws a NullReferenceException before any native call is made.
        /// </summary>
        public int DemoGetFirmwareVersion(int[] Version)
        {
            return GetFirmwareVersion(printer, Version, Version.Length);
        }

        /// <summary>
        /// The int array is pinned and only its address is passed, with no length. The caller must
        /// size it for whatever the library writes.
        /// </summary>
        public int DemoGetCashDrawerState(int[] drawerState)
        {
            return GetCashDrawerState(printer, drawerState);
        }

        public int DemoClearBuffer()
        {
            return ClearBuffer(printer);
        }

        /// <summary>
        /// Both codes are sent in one call, each with its own width and horizontal and vertical
        /// alignment. The strings follow the ANSI marshaling noted on the import.
        /// </summary>
        public int DemoPrintTwoQRCode(string data1, int width1, int hAlign1, int vAlign1,string data2, int width2, int hAlign2, int vAlign2)
        {
            return PrintTwoQRCode(printer, data1, width1, hAlign1, vAlign1, data2, width2, hAlign2, vAlign2);
        }

        /// <summary>
        /// This reads the raw status into a local first, so that both the caller's object and the
        /// internal state field get the same value.
        /// </summary>
        public int DemoGetPrinterState(ref PrinterState printerState)
        {
            int ret;
            // Starting at 0 means the variable sent to the library has a defined value even if the
            // call writes nothing.
            uint tmpState = 0;

            ret = GetPrinterState(printer, ref tmpState);
            if (E_SUCCESS == ret)
            {
                // On success the whole State value is replaced, so earlier error bits are cleared
                // on both copies.
                printerState.State = tmpState;
                this.state.State = tmpState;
            }
            else
            {
                // On failure STS_ERROR is ORed in and every other bit is kept. If a previous
                // successful read left some bits set, a failed read now shows those same bits plus
                // STS_ERROR, not a fresh status.
                printerState.State |= PrinterState.STS_ERROR;
                this.state.State |= PrinterState.STS_ERROR;
            }

            return ret;
        }


        /// <summary>
        /// The write length is taken from the array and never from a parameter. readdata and
        /// readnum go through unchecked, and nothing here compares readnum with readdata.Length.
        /// </summary>
        public int DemoDirectIO(Byte[] writedata, Byte[] readdata, int readnum, ref int readednum)
        {
            int ret;
            int tmpReaded = 0;
            // An empty or null write buffer is rejected before the native call, so the library
            // never sees a zero write count from this method.
            if (null == writedata || 0 == writedata.Length)
            {
                // This shows a modal message box, so even a call from non-UI code blocks on a
                // dialog until it is dismissed.
                MessageBox.Show("No data to write!");
                return E_INVALID_PARAMETER;
            }

            // For example, a three-byte writedata sends writenum 3. The count read is collected
            // into a local first.
            ret = DirectIO(printer, writedata, writedata.Length, readdata, readnum, ref tmpReaded);
            if (E_SUCCESS == ret)
            {
                // readednum changes only on success. On failure, or on the early return above, the
                // caller's value stays as it was.
                readednum = tmpReaded;
            }
            return ret;
        }

        #endregion
    }
}
