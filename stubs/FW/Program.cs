// STAND-IN for the vendor's flashing tool FW.exe and the IC it flashes, neither of which can be had.
// FWTool.exe runs it as FW\FW.exe -check or -update and reads [Result] Status from Result.ini beside it.
// Its answers come from State.ini beside it: Firmware is the version it carries, IC the IC's current
// version; no IC when that entry or the file is absent.
using System;
using System.Collections.Generic;
using System.IO;

namespace FW
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string statePath = Path.Combine(folder, "State.ini");
            Dictionary<string, string> state = ReadState(statePath);
            state.TryGetValue("Firmware", out string firmware);
            bool hasIc = state.TryGetValue("IC", out string ic);
            string mode = args.Length > 0 ? args[0] : "";

            int status;
            if (mode == "-check")
            {
                // 1: no IC, 2: the IC is up to date, 0: the IC is older.
                status = !hasIc ? 1 : IsUpToDate(ic, firmware) ? 2 : 0;
            }
            else if (mode == "-update")
            {
                // -1: no IC and no result, 2: nothing newer, 0: the IC now holds the carried version.
                if (!hasIc)
                {
                    return -1;
                }
                if (IsUpToDate(ic, firmware))
                {
                    status = 2;
                }
                else
                {
                    File.WriteAllText(statePath, "[State]\r\nFirmware=" + firmware + "\r\nIC=" + firmware + "\r\n");
                    status = 0;
                }
            }
            else
            {
                Console.Error.WriteLine("usage: FW.exe -check | -update");
                return 1;
            }

            File.WriteAllText(Path.Combine(folder, "Result.ini"), "[Result]\r\nStatus=" + status + "\r\n");
            return 0;
        }

        private static bool IsUpToDate(string ic, string firmware)
        {
            return new Version(ic) >= new Version(firmware);
        }

        private static Dictionary<string, string> ReadState(string path)
        {
            Dictionary<string, string> state = new();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        state[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            return state;
        }
    }
}
