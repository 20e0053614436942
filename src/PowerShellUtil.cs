/*
 * Runs one Windows PowerShell command in a hidden child process and returns its standard output as
 * a single string, or null when the process cannot be started.
 */
using System.Diagnostics;

namespace FWUpdater
{
    /// <summary>
    /// Windows PowerShell の実行
    /// </summary>
    internal static class PowerShellUtil
    {
        /// <summary>
        /// PowerShell の出力の改行
        /// </summary>
        public static readonly string[] POWER_SHELL_LINE_BREAK = { "\r\n" };

        /// <summary>
        /// PowerShell でコマンドを実行し、出力を返す
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>出力。実行できなかった場合は null</returns>
        public static string ExecPowerShell(string command)
        {
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "powershell.exe";
                    // The command is appended unquoted, so PowerShell joins all remaining
                    // arguments as the command text.
                    process.StartInfo.Arguments = "-NoProfile -NonInteractive -Command " + command;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    // Output is read to the end before waiting, so a full pipe buffer cannot block
                    // the child. Standard error is not captured, and a nonzero exit code still
                    // returns the output.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
