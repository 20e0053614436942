/*
 * Declares the native entry points the updater calls: the Windows spooler functions that send a
 * raw document to a printer, the board port DLL that reads replies back, and the kernel32 INI
 * readers. The spooler calls run in the order OpenPrinter, StartDocPrinter, WritePrinter,
 * EndDocPrinter, ClosePrinter, and each later call takes the handle returned by the first.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FWUpdater
{
    /// <summary>
    /// 印刷スプーラ、制御ボードのUSBポートDLL、INIファイルの API
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// 制御ボードのドライバーに含まれるUSBポートDLL (本リポジトリには含まれない)
        /// </summary>
        private const string BoardPortDll = "LMPrinterPort.dll";

        /// <summary>
        /// DOC_INFO_1
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class TypDocInfo
        {
            /// <summary>
            /// Field order must match DOC_INFO_1 (document name, output file, data type), because
            /// sequential layout marshals fields in declaration order. Being a class, it is passed
            /// as a pointer.
            /// </summary>
            public string strDocName;
            public string strOutputFile;
            public string strDatatype;
        }

        /// <summary>
        /// The handle comes back through the ref argument, and SetLastError lets a caller read the
        /// Win32 error after a false return.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool OpenPrinter(string pPrinterName, ref IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] TypDocInfo pDocInfo);

        /// <summary>
        /// pBuf must point to unmanaged or pinned memory, and pcWritten receives the bytes actually
        /// sent, which can be fewer than cbBuf.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBuf, int cbBuf, ref int pcWritten);

        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool EndDocPrinter(IntPtr hPrinter);

        /// <summary>
        /// 制御ボードのUSBポートを開く。失敗時は IntPtr.Zero か -1
        /// </summary>
        [DllImport(BoardPortDll, CharSet = CharSet.Unicode)]
        internal static extern IntPtr brOpenLMPrinterPort(StringBuilder printerName);

        [DllImport(BoardPortDll)]
        internal static extern bool brCloseLMPrinter(IntPtr hPort);

        /// <summary>
        /// 制御ボードのUSBポートから読む。成功時は 1
        /// </summary>
        [DllImport(BoardPortDll)]
        internal static extern uint brReadPort(IntPtr hPort, IntPtr pBuffer, uint size, ref int read);

        /// <summary>
        /// Fills the buffer with null-separated ANSI section names ending in a double null, and
        /// returns the number of characters copied.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        internal static extern int GetPrivateProfileSectionNames(IntPtr lpszReturnBuffer, int nSize, string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
    }
}
