/*
 * Returns true unless asking a new SrvMiscMClass for its version throws; the version string itself
 * is discarded.
 */
using KCPSERVERLib;

namespace galdeVel
{
    public class checkService
    {
        public bool IsServerStart()
        {
            string version;
            try
            {
                new SrvMiscMClass().GetSrvVersion(out version);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
