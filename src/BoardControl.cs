/*
 * Drives a control board reachable under a printer name through two native handles: a spooler
 * printer handle for writing and a port handle for reading. Connect opens both, discards bytes
 * already waiting on the port, and reports Connect only if the port opened. Each send wraps its
 * bytes in a RAW spooler document under one lock, and string sends are also bracketed by PJL UEL
 * sequences. Writes and reads reopen a zero handle on demand, and Disconnect closes both through
 * Dispose.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;

namespace FWUpdater
{
    /// <summary>
    /// 制御ボードの制御
    /// </summary>
    internal class BoardControl : IDisposable, Interface.ICommunicator
    {
        /// <summary>
        /// Guards Dispose so the two native handles are closed once; Connect clears it again so a
        /// later Disconnect or the finalizer can close newly opened handles.
        /// </summary>
        bool _disposedValue;

        readonly string printerName;
        readonly SafeHandle _safeHandle = new Microsoft.Win32.SafeHandles.SafeFileHandle(IntPtr.Zero, true);
        /// <summary>
        /// Serialises the start, write and end steps of a send, so two threads cannot interleave
        /// writes inside one spooler document on the shared printer handle.
        /// </summary>
        readonly Object sendPjlLock = new();

        /// <summary>
        /// Spooler handle for writes; IntPtr.Zero means not open, and the send paths reopen it from
        /// printerName when they find it zero.
        /// </summary>
        IntPtr priHandle = IntPtr.Zero;
        /// <summary>
        /// Port handle for reads; IntPtr.Zero means not open, and it alone decides whether Connect
        /// reports a connection.
        /// </summary>
        IntPtr hPort = IntPtr.Zero;

        /// <summary>
        /// Becomes Connect only inside Connect when the port opened and returns to Disconnect only
        /// through Disconnect; a failed reconnect keeps the previous value.
        /// </summary>
        Interface.ConnectState _connectStatus = Interface.ConnectState.Disconnect;

        public BoardControl(string boardPrinterName)
        {
            printerName = boardPrinterName;
            // Open errors reported as an Rcode are not thrown; they leave the handle zero and the
            // status Disconnect, which GetConnectStatus exposes.
            Connect();
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(disposing: true);
            // The handles are already closed, so the finalizer is not needed until Connect
            // re-registers it.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Only the managed SafeHandle waits for an explicit Dispose; the native handles
                // below are closed on both paths, including from the finalizer.
                if (disposing)
                {
                    _safeHandle?.Dispose();
                }

                // プリンタポートが開いているなら閉じる
                if (priHandle != IntPtr.Zero)
                {
                    BoardPrnClose();
                    priHandle = IntPtr.Zero;
                }

                // ブラザーSDKのポートが開いているなら閉じる
                if (hPort != IntPtr.Zero)
                {
                    CloseBrotherUsbPort();
                    hPort = IntPtr.Zero;
                }
                _disposedValue = true;
            }
        }

        ~BoardControl()
        {
            // Runs only if Dispose was not called after the last Connect, and closes whatever
            // native handles are still open.
            Dispose(disposing: false);
        }

        /// <summary>
        /// 制御ボードの接続状態を返す
        /// </summary>
        /// <returns>接続状態</returns>
        public Interface.ConnectState GetConnectStatus()
        {
            return _connectStatus;
        }

        /// <summary>
        /// 制御ボードに接続する
        /// </summary>
        public void Connect()
        {
            // After a Disconnect the handles opened here must again be closed by Dispose and the
            // finalizer.
            if (_disposedValue)
            {
                _disposedValue = false;
                // Undoes the SuppressFinalize done by the earlier Dispose.
                GC.ReRegisterForFinalize(this);
            }

            // OpenPrinter writes priHandle through a ref parameter, so it is reset to zero on any
            // failure to keep the zero-means-closed rule.
            if (BoardPrnOpen(printerName) != Rcode.Success)
            {
                priHandle = IntPtr.Zero;
            }

            if (OpenBrotherUsbPort(printerName) != Rcode.Success)
            {
                hPort = IntPtr.Zero;
            }

            // Bytes left on the port from earlier traffic are read and thrown away, so the first
            // Receive after connecting sees only new replies.
            DisposeGomiReadData();

            // A missing spooler handle does not block the Connect status, because the send paths
            // reopen it on demand.
            if (hPort != IntPtr.Zero)
            {
                _connectStatus = Interface.ConnectState.Connect;
            }
        }

        /// <summary>
        /// 制御ボードを切断する
        /// </summary>
        public void Disconnect()
        {
            // Both handles are closed and zeroed here. Later Dispose calls do nothing until Connect
            // opens them again.
            Dispose();
            _connectStatus = Interface.ConnectState.Disconnect;
        }

        /// <summary>
        /// BR-LM用のプリンタポートを開く
        /// </summary>
        /// <param name="boardPrinterName">プリンタ名</param>
        Rcode BoardPrnOpen(string boardPrinterName)
        {
            try
            {
                // BR-LMのプリンタを開く
                if (!NativeMethods.OpenPrinter(boardPrinterName, ref priHandle, IntPtr.Zero))
                {
                    return Rcode.OpenPrinterErr;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                // Any exception from the native call, such as a missing entry point, is logged to
                // the debugger and reported as ExceptionErr instead of propagating.
                return Rcode.ExceptionErr;
            }

            return Rcode.Success;
        }

        /// <summary>
        /// BR-LM用のプリンタにコマンド送信する
        /// </summary>
        /// <param name="data">送信データ</param>
        public Rcode BoardPrnCommandSend(string data)
        {
            // Unlike Send, this refuses to write unless both handles are open, failing with
            // OfflineErr rather than reopening the spooler handle.
            if (priHandle == IntPtr.Zero || hPort == IntPtr.Zero)
            {
                return Rcode.OfflineErr;
            }

            return PJLSender(data);
        }

        /// <summary>
        /// BR-LM用のプリンタにデータ送信する
        /// </summary>
        /// <param name="data">送信データ</param>
        public void Send(string data)
        {
            // The Rcode is discarded, so failures of either Send overload are invisible to the
            // caller.
            PJLSender(data);
        }

        /// <summary>
        /// BR-LM用のプリンタにデータ送信する
        /// </summary>
        /// <param name="data">送信データ</param>
        public void Send(byte[] data)
        {
            PJLSender(data);
        }

        /// <summary>
        /// BR-LM用のプリンタからデータを得る
        /// </summary>
        public string Receive()
        {
            // At most 1024 bytes per call; readCount is filled by the native read, so 5 bytes read
            // give a 5-character string and 0 gives an empty one.
            byte[] rdData = new byte[1024];
            int readCount = 0;

            ReadPortData(rdData, 1024u, ref readCount);

            // ASCII decoding turns any byte above 0x7F into a question mark.
            return Encoding.ASCII.GetString(rdData, 0, readCount);
        }

        /// <summary>
        /// BoardPrinterが開いていたら閉じる.
        /// </summary>
        Rcode BoardPrnClose()
        {
            Rcode status = Rcode.Success;
            try
            {
                // BR-LMのプリンタを閉じる
                if (priHandle != IntPtr.Zero && !NativeMethods.ClosePrinter(priHandle))
                {
                    status = Rcode.ClosePrinterErr;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                status = Rcode.ExceptionErr;
            }

            return status;

        }

        /// <summary>
        /// プリンタにPJLデータを送信する処理
        /// </summary>
        /// <param name="cmdString">コマンド</param>
        /// <param name="prmString">パラメータ</param>
        /// <returns></returns>
        Rcode PJLSender(string cmdString, string prmString = null)
        {
            string cmd;
            Rcode functionResult = Rcode.Success;

            if (null != prmString)
            {
                // For example cmdString "ABC" with prmString "1" becomes "ABC1\r\n"; the parameter
                // is appended with no separator.
                cmd = cmdString + prmString + "\r\n";
            }
            else
            {
                cmd = cmdString + "\r\n";
            }

            // The spooler handle is reopened outside the lock, so only the document sequence below
            // is serialised.
            if (priHandle == IntPtr.Zero)
            {
                functionResult = BoardPrnOpen(printerName);

                if (functionResult != Rcode.Success)
                {
                    priHandle = IntPtr.Zero;
                    return functionResult;
                }
            }

            lock (sendPjlLock)
            {
                try
                {
                    functionResult = BoardPrnStartDoc();
                    if (Rcode.Success == functionResult)
                    {
                        // EndDoc also follows a failed write, so the document is not left open; the
                        // write failure is what gets returned.
                        functionResult = BoardPrnSend(cmd);
                        Rcode endResult = BoardPrnEndDoc();
                        if (Rcode.Success == functionResult)
                        {
                            functionResult = endResult;
                        }
                    }
                    else
                    {
                        // A failed start still gets an end call, whose result is ignored; the
                        // start error is what is returned.
                        BoardPrnEndDoc();
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    functionResult = Rcode.ExceptionErr;
                }
            }

            return functionResult;
        }

        /// <summary>
        /// プリンタにPJLデータを送信する処理
        /// </summary>
        /// <param name="cmdByte">コマンドByte</param>
        /// <returns></returns>
        Rcode PJLSender(byte[] cmdByte)
        {
            Rcode functionResult = Rcode.Success;

            if (priHandle == IntPtr.Zero)
            {
                functionResult = BoardPrnOpen(printerName);

                if (functionResult != Rcode.Success)
                {
                    priHandle = IntPtr.Zero;
                    return functionResult;
                }
            }

            lock (sendPjlLock)
            {
                try
                {
                    functionResult = BoardPrnStartDoc();
                    if (Rcode.Success == functionResult)
                    {
                        functionResult = BoardPrnSend(cmdByte);
                        Rcode endResult = BoardPrnEndDoc();
                        if (Rcode.Success == functionResult)
                        {
                            functionResult = endResult;
                        }
                    }
                    else
                    {
                        BoardPrnEndDoc();
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    functionResult = Rcode.ExceptionErr;
                }
            }

            return functionResult;
        }

        /// <summary>
        /// ボードプリンタの印刷開始処理
        /// </summary>
        Rcode BoardPrnStartDoc()
        {
            int level = 1;

            NativeMethods.TypDocInfo MyDocInfo = new();

            try
            {
                MyDocInfo.strDocName = "monitor tool";
                // A null output file sends the job to the printer's port, and RAW makes the
                // spooler pass the bytes through unchanged.
                MyDocInfo.strOutputFile = null;
                MyDocInfo.strDatatype = "RAW";

                if (!NativeMethods.StartDocPrinter(priHandle, level, MyDocInfo))
                {
                    return Rcode.StartPrinterErr;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return Rcode.ExceptionErr;
            }

            return Rcode.Success;
        }

        /// <summary>
        /// ボードプリンタへのデータ送信処理
        /// </summary>
        /// <param name="cmdString">送信データ</param>
        Rcode BoardPrnSend(string cmdString)
        {
            Rcode callStatus = Rcode.Success;
            // ESC%-12345X is the PJL Universal Exit Language; each string command is sent as UEL
            // plus an @PJL line, then the command, then UEL alone.
            string UelAsciiStr = "\u001B%-12345X";
            string UelTestStr = UelAsciiStr + "@PJL" + "\r\n";
            string UelStr = UelAsciiStr + "\r\n";
            int lpdwWritten = 0;

            IntPtr pData;
            IntPtr pData2;
            IntPtr pData3;

            try
            {
                // コマンド変換
                Byte[] UelTestByte = Encoding.GetEncoding("Shift_JIS").GetBytes(UelTestStr);
                Byte[] UelByte = Encoding.GetEncoding("Shift_JIS").GetBytes(UelStr);
                Byte[] CmdByte = Encoding.GetEncoding("Shift_JIS").GetBytes(cmdString);


                // UEL(@PJLモード, PJL英語モード)
                pData = Marshal.AllocCoTaskMem(UelTestByte.Length);
                Marshal.Copy(UelTestByte, 0, pData, UelTestByte.Length);
                // A failed write records WritePrinterErr but does not stop the sequence, so the
                // closing UEL is still attempted; the written count is not compared with the
                // length.
                if (!NativeMethods.WritePrinter(priHandle, pData, UelTestByte.Length, ref lpdwWritten))
                {
                    callStatus = Rcode.WritePrinterErr;
                }
                Marshal.FreeCoTaskMem(pData);


                // 送信用データの確保
                pData2 = Marshal.AllocCoTaskMem(CmdByte.Length);
                Marshal.Copy(CmdByte, 0, pData2, CmdByte.Length);
                // Printerへの書き込み
                if (!NativeMethods.WritePrinter(priHandle, pData2, CmdByte.Length, ref lpdwWritten))
                {
                    callStatus = Rcode.WritePrinterErr;
                }
                Marshal.FreeCoTaskMem(pData2);

                // UEL(PJLモード, 開始用管理コマンドの待ち受け)
                pData3 = Marshal.AllocCoTaskMem(UelByte.Length);
                Marshal.Copy(UelByte, 0, pData3, UelByte.Length);
                // Printerへの書き込み
                if (!NativeMethods.WritePrinter(priHandle, pData3, UelByte.Length, ref lpdwWritten))
                {
                    callStatus = Rcode.WritePrinterErr;
                }
                Marshal.FreeCoTaskMem(pData3);

            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return Rcode.ExceptionErr;
            }

            // WritePrinterErr here means at least one of the three writes failed, without telling
            // which.
            return callStatus;
        }

        /// <summary>
        /// ボードプリンタへのデータ送信処理
        /// </summary>
        /// <param name="cmdByte">送信データ</param>
        Rcode BoardPrnSend(byte[] cmdByte)
        {
            Rcode functionResult = Rcode.Success;

            IntPtr pData;
            int written = 0;

            try
            {
                // 送信用データの確保
                pData = Marshal.AllocCoTaskMem(cmdByte.Length);
                Marshal.Copy(cmdByte, 0, pData, cmdByte.Length);

                // データを送信
                if (!NativeMethods.WritePrinter(priHandle, pData, cmdByte.Length, ref written))
                {
                    functionResult = Rcode.WritePrinterErr;
                }

                Marshal.FreeCoTaskMem(pData);
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                functionResult = Rcode.ExceptionErr;
            }

            return functionResult;
        }

        /// <summary>
        /// ボードプリンタの印刷終了処理
        /// </summary>
        Rcode BoardPrnEndDoc()
        {
            Rcode functionResult = Rcode.Success;

            try
            {
                // Ending the document completes the spool job, so the written bytes are submitted
                // to the device.
                if (!NativeMethods.EndDocPrinter(priHandle))
                {
                    functionResult = Rcode.EndPrinterErr;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                functionResult = Rcode.ExceptionErr;
            }

            return functionResult;
        }

        /// <summary>
        /// ブラザーのUsbポートを開く
        /// </summary>
        /// <param name="boardPrinterName">プリンタ名</param>
        Rcode OpenBrotherUsbPort(string boardPrinterName)
        {
            // The name is passed as a StringBuilder, the usual marshalling form for a writable
            // native character buffer.
            StringBuilder szUsbDevName = new StringBuilder(boardPrinterName);

            hPort = IntPtr.Zero;
            try
            {
                // BR-LMのプリンタを開く
                hPort = NativeMethods.brOpenLMPrinterPort(szUsbDevName);
            }
            catch (System.DllNotFoundException)
            {
                // Only a missing native library becomes an Rcode; any other exception from the
                // open propagates to the caller, including out of Connect and the constructor.
                return Rcode.DllNotFoundErr;
            }

            // 無効なハンドルが返る場合がある
            if (hPort == IntPtr.Zero || hPort == (IntPtr)(-1))
            {
                // Both zero and -1, the Win32 invalid handle value, are normalised to zero, so the
                // rest of the class checks only for zero.
                hPort = IntPtr.Zero;
                return Rcode.OpenPrinterErr;
            }

            return Rcode.Success;
        }

        /// <summary>
        /// ブラザーのUsbポートを閉じる
        /// </summary>
        Rcode CloseBrotherUsbPort()
        {
            Rcode functionResult = Rcode.Success;
            try
            {
                // BR-LMのプリンタを閉じる
                if (hPort != IntPtr.Zero && !NativeMethods.brCloseLMPrinter(hPort))
                {
                    functionResult = Rcode.ClosePrinterErr;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                functionResult = Rcode.ExceptionErr;
            }

            return functionResult;
        }

        /// <summary>
        /// BR-LM用のプリンタからデータを得る
        /// </summary>
        Rcode ReadPortData(byte[] byResponse, uint bufSize, ref int dwRead)
        {
            Rcode functionResult = Rcode.Success;

            if (hPort == IntPtr.Zero)
            {
                // If reopening fails nothing is read and dwRead stays as passed, which is 0 from
                // Receive, so Receive returns an empty string.
                functionResult = OpenBrotherUsbPort(printerName);

                if (functionResult != Rcode.Success)
                {
                    hPort = IntPtr.Zero;
                    return functionResult;
                }
            }

            try
            {
                IntPtr pResponse = Marshal.AllocCoTaskMem((int)bufSize);
                // The native read reports success as 1 and sets dwRead to the byte count received.
                if (NativeMethods.brReadPort(hPort, pResponse, bufSize, ref dwRead) != 1u)
                {
                    functionResult = Rcode.ReadPortErr;
                }

                // dwRead, not the return code, decides how many bytes are copied, so byResponse
                // must be at least dwRead long; Receive never sees ReadPortErr.
                Marshal.Copy(pResponse, byResponse, 0, dwRead);
                Marshal.FreeCoTaskMem(pResponse);
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                functionResult = Rcode.ExceptionErr;
            }

            return functionResult;
        }

        /// <summary>
        /// Printer機能で利用しているポートが開いておらず、不要データがポートにあった場合にクリアする
        /// </summary>
        Rcode DisposeGomiReadData()
        {
            Rcode functionResult = Rcode.Success;
            string res;

            // Ends only when a read yields no bytes: reads of 12, 3 and then 0 bytes drop both
            // replies and stop; an unopenable port yields "" at once.
            while (functionResult == Rcode.Success)
            {
                res = Receive();
                if (res == "")
                {
                    break;
                }
            }

            // functionResult is never changed inside the loop, so Success is always returned.
            return functionResult;
        }
    }
}
