/*
 * Drives the printer, device and archive pages of the 002 server over HTTP and checks their
 * plain-text answers. The tests share one server and its data folder, so each test leaves it as it
 * found it or uses names no other test touches.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace galdeVel.Tests
{
    [Collection("002")]
    public class Printer002Tests
    {
        private readonly Served s;

        /// <summary>
        /// xUnit passes in the single Served002 that the "002" collection builds once and shares
        /// with every class in that collection.
        /// </summary>
        public Printer002Tests(Served002 served)
        {
            s = served;
        }

        [Fact]
        public void StatusFollowsDevicesAndCommands()
        {
            // The device stays open across the asserts, so the finally block closes it even when
            // an assert fails; otherwise later tests on the shared server would find it open.
            try
            {
                s.Get("jobdevicemanager.aspx?action=open&id=1&queueid=1");
                Assert.Contains("\nPrintDevice=Open\n", s.Get("printerManager.aspx?id=1&action=devicestatus"));
                Assert.Equal("status=0", s.Get("printerManager.aspx?id=1&action=testpage"));
                // Each command sets LastCommand to its own number: testpage gives 2, testfont 3
                // and setenginecalibration 4.
                Assert.EndsWith("\nLastCommand=2", s.Get("printerManager.aspx?id=1&action=devicestatus"));
                Assert.Equal("status=0", s.Get("printerManager.aspx?id=1&action=testfont"));
                Assert.EndsWith("\nLastCommand=3", s.Get("printerManager.aspx?id=1&action=devicestatus"));
                Assert.Equal("status=0", s.Get("printerManager.aspx?id=1&action=setenginecalibration"));
                Assert.EndsWith("\nLastCommand=4", s.Get("printerManager.aspx?id=1&action=devicestatus"));
                Assert.Equal("status=0", s.Get("printerManager.aspx?id=1&action=resetprinter"));
                // Resetting closes the device and sets LastCommand to 1, so both facts are read
                // from a single status answer.
                string status = s.Get("printerManager.aspx?id=1&action=devicestatus");
                Assert.Contains("\nPrintDevice=Closed\n", status);
                Assert.EndsWith("\nLastCommand=1", status);
                Assert.Matches("^status=0&value=.+", s.Get("printerManager.aspx?id=1&action=deviceinfo"));
                Assert.Matches("^status=0&value=.+", s.Get("printerManager.aspx?id=1&action=paperprofile"));
                // Without an id the page answers status=3 instead of a device status.
                Assert.Equal("status=3", s.Get("printerManager.aspx?action=devicestatus"));
            }
            finally
            {
                s.Get("jobdevicemanager.aspx?action=close&id=1&queueid=1");
            }
        }

        [Fact]
        public void JobsAreExportedImportedAndDeleted()
        {
            string file = Path.Combine(s.DataDir, "kept.pdf");
            File.WriteAllText(file, "%PDF kept");
            s.Get("submitjob.aspx?action=savelocal&id=5&holdmode=1&erroroption=0&finishoption=0&directmode=0&OverrideTPLSet=0&value=x&filenamelist=" + Uri.EscapeDataString(file));
            string list = s.Get("archive.aspx?id=1&action=getexportjoblist&queueid=0");
            // Splitting on both newline and '=' turns an entry such as key=17;kept.pdf;Held into a
            // piece "17;kept.pdf;Held", and the text before the first ';' gives id 17. Last takes
            // the latest such entry.
            string id = list.Split('\n', '=').Last(l => l.EndsWith(";kept.pdf;Held")).Split(';')[0];
            Assert.Equal("status=0", s.Get("archive.aspx?id=1&action=export&value=" + id));
            // Progress already reads 100 right after the export call, so no polling is needed.
            Assert.Equal("status=0&value=100", s.Get("archive.aspx?id=1&action=getexportprogress"));
            string dir = s.Get("archive.aspx?id=1&action=getjobpath").Split('=').Last();
            // The export puts each job in a folder named after the job, so the copy sits at
            // dir/kept.pdf/kept.pdf.
            Assert.Equal("%PDF kept", File.ReadAllText(Path.Combine(dir, "kept.pdf", "kept.pdf")));
            Assert.Contains("Name=kept.pdf", s.Get("archive.aspx?id=1&action=getimportjoblist"));
            Assert.Equal("status=0", s.Get("archive.aspx?id=1&action=import&value=kept.pdf"));
            Assert.Equal("status=0&value=100", s.Get("archive.aspx?id=1&action=getimportprogress"));
            // The import adds a second job of the same name, so the list now holds the held
            // original and the imported copy.
            Assert.Equal(2, s.Get("getJobList.aspx?id=1&queueid=0").Split('\n').Count(l => l.EndsWith(";kept.pdf;Held") || l.EndsWith(";kept.pdf;Waiting")));
            Assert.Equal("status=0", s.Get("archive.aspx?id=1&action=delete&value=kept.pdf"));
            Assert.DoesNotContain("Name=kept.pdf", s.Get("archive.aspx?id=1&action=getimportjoblist"));
            // The delete removed the exported copy, so importing it again gets the same answer as
            // an unknown job.
            Assert.Equal("status=4294901891", s.Get("archive.aspx?id=1&action=import&value=kept.pdf"));
        }

        [Fact]
        public void ArchiveRefusesUnknownJobsAndWantsAQueue()
        {
            Assert.Equal("status=4294901891", s.Get("archive.aspx?id=1&action=export&value=99999"));
            // Leaving out queueid gives status=1, not the status=3 that a missing id gives.
            Assert.Equal("status=1", s.Get("archive.aspx?id=1&action=getexportjoblist"));
        }
    }
}
