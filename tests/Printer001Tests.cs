using Xunit;

namespace galdeVel.Tests
{
    [Collection("001")]
    public class Printer001Tests
    {
        private readonly Served s;

        public Printer001Tests(Served001 served)
        {
            s = served;
        }

        [Fact]
        public void StatusFollowsDevicesAndCommands()
        {
            try
            {
                s.Get("galdeVel/jobDeviceManager.aspx?action=open&id=1&queueid=0");
                Assert.StartsWith("status=0&value=RipDevice=Open\n", s.Get("galdeVel/printerManager.aspx?id=1&action=devicestatus"));
                Assert.Equal("status=0", s.Get("galdeVel/printerManager.aspx?id=1&action=resetprinter"));
                string status = s.Get("galdeVel/printerManager.aspx?id=1&action=devicestatus");
                Assert.StartsWith("status=0&value=RipDevice=Closed\n", status);
                // LastCommand is the final line GetDeviceStatus writes.
                Assert.EndsWith("\nLastCommand=1", status);
                Assert.Matches("^status=0&value=.+", s.Get("galdeVel/printerManager.aspx?id=1&action=deviceinfo"));
                // Without an id the page answers status=3.
                Assert.Equal("status=3", s.Get("galdeVel/printerManager.aspx?action=deviceinfo"));
            }
            finally
            {
                s.Get("galdeVel/jobDeviceManager.aspx?action=close&id=1&queueid=0");
            }
        }
    }
}
