// Stand-in for the print server's disk management (see Server.cs).
using System.Collections.Generic;
using System.IO;

namespace KCPSERVERLib
{
    public class DiskMClass
    {
        private static string policy = "";

        public uint GetDiskPolicy(out string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                text = policy;
                return Server.OK;
            }
        }

        public uint SetDiskPolicy(string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (text == null)
                    return Server.E_BAD_VALUE;
                policy = text;
                Server.LogSystem("Disk policy changed");
                return Server.OK;
            }
        }

        // A "<path below the data folder>;<size in bytes>" line for each file of Upload and JobData.
        public uint GetDiskObjList(out string list)
        {
            lock (Server.Lock)
            {
                string root = Server.Check();
                List<string> lines = new List<string>();
                foreach (string folder in new string[] { "Upload", "JobData" })
                {
                    string dir = Path.Combine(root, folder);
                    if (!Directory.Exists(dir))
                        continue;
                    string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                    System.Array.Sort(files, System.StringComparer.Ordinal);
                    foreach (string file in files)
                        lines.Add(folder + file.Substring(dir.Length).Replace('\\', '/') + ";" + new FileInfo(file).Length);
                }
                list = string.Join("\n", lines.ToArray());
                return Server.OK;
            }
        }
    }
}
