/*
 * Runs the helper FW\FW.exe beside this executable and reads its outcome from FW\Result.ini,
 * sharing the results through static fields. Main calls check, which runs the helper with -check
 * and stores the Status value in c_result, then builds ProgramWindow when a value was parsed. The
 * window later runs update on its own thread, which runs the helper with -update and stores Status
 * in u_result, and uFlag tells the window's progress loop that a result is there. Errors in either
 * run are shown in a message box and leave the matching flag false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Reflection;

namespace FWUpdater
{
    class Program
    {
        [DllImport("FbkGo.dll", CharSet = CharSet.Unicode)]
        static extern bool WriteFeedbackFile(string szFbkString, string szModuleName, string szOutputPath);
        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal,
            int size, string filePath);

        static string szCurrentPath;
        public static bool cFlag;
        public static bool uFlag;
        /// <summary>
        /// Status from the -check run: 1 closes the window, 2 means the firmware is already
        /// current, and any other value offers the update.
        /// </summary>
        public static int c_result;
        /// <summary>
        /// Status from the -update run: -1 means no result was read, 0 success and 2 nothing to
        /// update.
        /// </summary>
        public static int u_result;
        public static ProgramWindow pWindow;
        public static Process m_Process;
        
        [STAThread]
        static void Main(string[] args)
        {
            cFlag = false;
            uFlag = false;
            // -1 is the no-result value the window tests, so an update that yields no Status shows
            // as "Update Fail.".
            u_result = -1;
            // The window is shown only when the check run produced a parsable Status other than 1;
            // for Status 1 the constructor closes the window before it is shown, and otherwise the
            // program exits without any UI.
            check();
            if (cFlag)
            {
                pWindow = new ProgramWindow();
                if (c_result != 1)
                {
                    pWindow.ShowDialog();
                }
            }
            
        }

        public static void check()
        {
            szCurrentPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            Console.WriteLine(szCurrentPath);
            string szAppPath = szCurrentPath + "\\FW\\FW.exe";

            try
            {
                if (Directory.Exists(szCurrentPath))
                {
                    m_Process = new Process();
                    m_Process.StartInfo.FileName = szAppPath;
                    m_Process.StartInfo.Arguments = "-check";
                    m_Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    m_Process.Start();
                    // Blocks until the helper exits; unlike update, its exit code is not checked
                    // before Result.ini is read.
                    m_Process.WaitForExit();
                    string iniPath = szCurrentPath + "\\FW\\Result.ini";
                    StringBuilder sb = new StringBuilder(255);


                    if (System.IO.Directory.Exists(szCurrentPath))
                    {
                        // A missing file or key leaves the buffer empty, so Int32.Parse throws;
                        // the catch shows the message, cFlag stays false and Main exits without a
                        // window.
                        GetPrivateProfileString("Result", "Status", "", sb, 255, iniPath);
                        c_result = Int32.Parse(sb.ToString());
                        cFlag = true;
                        Console.WriteLine(sb + ", " + c_result);
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);

            }
        }

        public static void update()
        {
            szCurrentPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            Console.WriteLine(szCurrentPath);
            string szAppPath = szCurrentPath + "\\FW\\FW.exe";

            try
            {
                if (Directory.Exists(szCurrentPath))
                {
                    m_Process = new Process();
                    m_Process.StartInfo.FileName = szAppPath;
                    m_Process.StartInfo.Arguments = "-update";
                    m_Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    m_Process.Start();
                    m_Process.WaitForExit();
                    // An exit code of -1 skips reading Result.ini, so u_result stays -1 and the
                    // progress loop runs to 100 and shows "Update Fail.".
                    if (m_Process.ExitCode != -1)
                    {
                        Thread.Sleep(1000);
                        string iniPath = szCurrentPath + "\\FW\\Result.ini";
                        StringBuilder sb = new StringBuilder(255);


                        if (System.IO.Directory.Exists(szCurrentPath))
                        {
                            GetPrivateProfileString("Result", "Status", "", sb, 255, iniPath);
                            // A parse failure is caught below with uFlag left false; uFlag is set
                            // only after u_result holds the parsed value.
                            u_result = Int32.Parse(sb.ToString());
                            uFlag = true;
                            Console.WriteLine(sb + ", " + u_result);
                        }
                    }
                    else
                    {
                        uFlag = false;
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);

            }
        }
    }
}
