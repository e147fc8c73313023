// Stand-in for the print server's logs and PPD files (see Server.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace KCPSERVERLib
{
    public class ServerLogMClass
    {
        private static uint Page(List<string> log, int index, int step, out string text)
        {
            text = "";
            if (index < 0 || step < 0)
                return Server.E_BAD_VALUE;
            if (index < log.Count)
                text = string.Join("\n", log.GetRange(index, Math.Min(step, log.Count - index)).ToArray());
            return Server.OK;
        }

        public uint GetSystemLog(int index, int step, uint id, out string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Page(Server.SystemLog, index, step, out text);
            }
        }

        public uint GetJobLog(int index, int step, uint id, out string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Page(Server.JobLog, index, step, out text);
            }
        }

        // Type N is the N-th file (from 1) of the PPD folder in name order.
        public uint GetPPDUpdate(uint id, int type, out string data, out string fileName)
        {
            lock (Server.Lock)
            {
                string dir = Path.Combine(Server.Check(), "PPD");
                string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
                Array.Sort(files, StringComparer.Ordinal);
                data = "";
                fileName = "";
                if (type < 1 || type > files.Length)
                    return Server.E_NOT_FOUND;
                data = File.ReadAllText(files[type - 1]);
                fileName = Path.GetFileName(files[type - 1]);
                return Server.OK;
            }
        }
    }
}
