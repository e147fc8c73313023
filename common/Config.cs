/*
 * Five uint status codes, 0 to 4, held as instance fields, so reading one needs a Config instance.
 */
namespace galdeVel
{
    public class Config
    {
        public uint SERVER_VALID_ACTION = 0;
        public uint SERVER_INVALID_ACTION = 1;
        public uint SERVER_NOT_START = 2;
        public uint UNKNOWN = 3;
        public uint PARA_ERROR = 4;
    }
}
