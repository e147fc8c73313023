// Stand-in for the print server's miscellaneous calls (see Server.cs).
namespace KCPSERVERLib
{
    public class SrvMiscMClass
    {
        public uint GetSrvVersion(out string version)
        {
            lock (Server.Lock)
            {
                Server.Check();
                version = "KCPSERVERLib stand-in 1.0";
                return Server.OK;
            }
        }
    }
}
