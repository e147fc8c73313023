// Stand-in for the print server's printer status and commands (see Server.cs). It is no device:
// its info and paper profile are fixed, and its commands are done at once.
namespace KCPSERVERLib
{
    public class PrinterMClass
    {
        private static int lastCommand;

        public uint GetDeviceStatus(out string status)
        {
            lock (Server.Lock)
            {
                Server.Check();
                status = "RipDevice=" + (JobMClass.RipOpen ? "Open" : "Closed")
                    + "\nPrintDevice=" + (JobMClass.PrintOpen ? "Open" : "Closed")
                    + "\nRipQueue=" + JobMClass.Queues[0].Count
                    + "\nPrintQueue=" + JobMClass.Queues[1].Count
                    + "\nLastCommand=" + lastCommand;
                return Server.OK;
            }
        }

        public uint GetDeviceInfo(out string info)
        {
            lock (Server.Lock)
            {
                Server.Check();
                info = "Name=Stand-in printer\nResolution=600\nColors=4";
                return Server.OK;
            }
        }

        public uint GetPaperProfile(out string profile)
        {
            lock (Server.Lock)
            {
                Server.Check();
                profile = "Name=A4\nWidth=210\nHeight=297";
                return Server.OK;
            }
        }

        // 1 resets the printer (both devices close), 2 prints a test page, 3 a test font page,
        // 4 sets the engine calibration.
        public uint SendDeviceCommand(int command)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (command < 1 || command > 4)
                    return Server.E_BAD_VALUE;
                if (command == 1)
                    JobMClass.RipOpen = JobMClass.PrintOpen = false;
                lastCommand = command;
                Server.LogSystem("Device command " + command + " done");
                return Server.OK;
            }
        }
    }
}
