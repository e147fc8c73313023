/*
 * Appends text as given, with no line break added, to App_Data/rtnStrLog.txt under the application
 * root, creating the folder when needed; a static lock keeps writers in this process from
 * overlapping.
 */
using System.IO;
using System.Web;

namespace galdeVel
{
    public class rtnStrLog
    {
        private static readonly object fileLock = new object();

        public void writeStrLog(string str)
        {
            string dir = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            lock (fileLock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "rtnStrLog.txt"), str);
            }
        }
    }
}
