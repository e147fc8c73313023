/*
 * Tests that drive the pages at the site root through the Served002 fixture of collection "002".
 * They cover block uploads and cancels, uploads kept inside the Upload folder, savelocal, JMF
 * through jmfservice.aspx and InputMonitor.aspx, queue actions, previews, job parameters and both
 * devices. Save and LocalJob make jobs, and Jobs reads the queue lines "id;file;state". Jobs are
 * found by id or by a unique file name, and devices and units are undone in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xunit;

namespace galdeVel.Tests
{
    [Collection("002")]
    public class Jobs002Tests
    {
        /// <summary>
        /// The shared tail of save and savelocal requests; Name%3Dt is Name=t URL-encoded.
        /// </summary>
        private const string Options = "&erroroption=0&finishoption=0&directmode=0&OverrideTPLSet=0&value=Name%3Dt";
        private readonly Served s;

        public Jobs002Tests(Served002 served)
        {
            s = served;
        }

        private string Save(string filename, int blocktype, string block)
        {
            // length is the block's character count, which matches the bytes StringContent sends
            // as UTF-8 for these ASCII blocks. Id 5 becomes the prefix of the stored file, as in
            // Upload/5blocks.tif.
            return s.Post("submitjob.aspx?action=save&id=5&holdmode=1&length=" + block.Length + "&blocktype=" + blocktype + "&filename=" + filename + Options,
                new StringContent(block));
        }

        // A job submitted with savelocal from a file of the data folder; gives its id.
        private string LocalJob(string name, int holdmode)
        {
            string file = Path.Combine(s.DataDir, name);
            File.WriteAllText(file, "%PDF " + name);
            Assert.Equal("status=0", s.Get("submitjob.aspx?action=savelocal&id=5&filenamelist=" + Uri.EscapeDataString(file) + "&holdmode=" + holdmode + Options));
            return Jobs(0).Last(l => l.Contains(";" + name + ";")).Split(';')[0];
        }

        private string[] Jobs(int queue)
        {
            string list = s.Get("getJobList.aspx?id=1&queueid=" + queue);
            Assert.StartsWith("status=0&value=", list);
            return list.Substring("status=0&value=".Length).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void AFileSentInBlocksBecomesAJob()
        {
            Assert.Equal("status=0", Save("blocks.tif", 0, "II*first "));
            // After block type 0 and then 2, the blocks are joined in order and a Held job exists
            // for the file.
            Assert.Equal("status=0", Save("blocks.tif", 2, "second"));
            Assert.Equal("II*first second", File.ReadAllText(Path.Combine(s.DataDir, "Upload", "5blocks.tif")));
            string id = Jobs(0).Last(l => l.EndsWith(";blocks.tif;Held")).Split(';')[0];
            string about = s.Get("jobManager.aspx?action=about&id=1&queueid=0&jobid=" + id);
            // The newlines around each line keep the match from hitting longer values such as
            // FileType=10. HoldMode=1 comes from holdmode=1 in the request.
            Assert.Contains("\nFileType=1\n", about);
            Assert.Contains("\nHoldMode=1\n", about);
            Assert.Equal("status=0", Save("gone.pdf", 0, "part"));
            // The cancle action deletes the partial upload of gone.pdf.
            Assert.Equal("status=0", s.Get("submitjob.aspx?action=cancle&id=5&filename=gone.pdf"));
            Assert.False(File.Exists(Path.Combine(s.DataDir, "Upload", "5gone.pdf")));
        }

        [Fact]
        public void UploadsStayInTheUploadFolder()
        {
            // With the id prefix, inside Upload this name would be Upload/5/../../climb.pdf, which
            // is climb.pdf in the data folder itself; that is where the check below looks. Both
            // save and cancel answer status=1.
            Assert.Equal("status=1", Save("/../../climb.pdf", 3, "x"));
            Assert.Equal("status=1", s.Get("submitjob.aspx?action=cancle&id=5&filename=/../../climb.pdf"));
            Assert.False(File.Exists(Path.Combine(s.DataDir, "climb.pdf")));
            Assert.Equal("status=3", s.Get("submitjob.aspx?action=cancle&filename=a.pdf"));
        }

        [Fact]
        public void SavelocalSubmitsEachFileOrRefusesAMissingOne()
        {
            string id = LocalJob("local.pdf", 1);
            Assert.Contains(id + ";local.pdf;Held", Jobs(0));
            // A file that does not exist gets 4294901891, E_NOT_FOUND (0xFFFF0083).
            Assert.Equal("status=4294901891", s.Get("submitjob.aspx?action=savelocal&id=5&filenamelist=" + Uri.EscapeDataString(Path.Combine(s.DataDir, "none.pdf")) + "&holdmode=1" + Options));
        }

        [Fact]
        public void JmfMakesAJobOnlyWhileAJmfUnitIsStarted()
        {
            string jmf = "<?xml version='1.0'?><JMF xmlns='http://www.CIP4.org/JDFSchema_1_1' SenderID='t' Version='1.2'>"
                + "<Command ID='c7' Type='SubmitQueueEntry'><QueueSubmissionParams URL='http://host.invalid/q/order.jdf'/></Command></JMF>";
            Func<string> post = () =>
            {
                var content = new StringContent(jmf);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.cip4-jmf+xml");
                return s.Post("jmfservice.aspx", content);
            };
            // No JMF unit is started yet, so the submission is refused with ReturnCode 1.
            Assert.Contains("ReturnCode=\"1\"", post());
            s.Get("InputMonitor.aspx?action=addinput&id=1&value=" + Uri.EscapeDataString("Name=jmf\nType=JMF"));
            s.Get("InputMonitor.aspx?action=startinput&id=1&inputname=jmf&value=1");
            try
            {
                string answer = post();
                Assert.Contains("ReturnCode=\"0\"", answer);
                // refID ties the answer to the command's ID c7.
                Assert.Contains("refID=\"c7\"", answer);
                Assert.Contains(Jobs(0), l => l.EndsWith(";order.jdf;Waiting"));
                // A file naming order.jdf is written to the Jmf folder. Its name starts with
                // today's date, with no leading zeros in month or day, followed by T.
                Assert.Contains(Directory.GetFiles(Path.Combine(s.DataDir, "Jmf")), f => File.ReadAllText(f).Contains("order.jdf")
                    && Path.GetFileName(f).StartsWith(DateTime.Now.ToString("yyyy-M-d") + "T"));
                jmf = jmf.Replace("http://host.invalid/q/order.jdf", "");
                Assert.Contains("ReturnCode=\"1\"", post());
            }
            finally
            {
                s.Get("InputMonitor.aspx?action=deleteinput&id=1&inputname=jmf");
            }
            // Once the finally block has deleted the unit, the same message is refused again.
            Assert.Contains("ReturnCode=\"1\"", post());
        }

        [Fact]
        public void QueueActionsChangeTheQueue()
        {
            string a = LocalJob("qa.pdf", 1), b = LocalJob("qb.pdf", 1);
            Assert.Equal("status=0", s.Get("jobManager.aspx?action=movefirst&id=1&queueid=0&value=" + b));
            Assert.StartsWith(b + ";", Jobs(0)[0]);
            Assert.Equal("status=0", s.Get("jobManager.aspx?action=movelast&id=1&queueid=0&value=" + b));
            Assert.StartsWith(b + ";", Jobs(0).Last());
            // A hold on a held job releases it, and here it stays in queue 0 as Waiting.
            Assert.Equal("status=0", s.Get("jobManager.aspx?action=hold&id=1&queueid=0&value=" + a));
            Assert.Contains(a + ";qa.pdf;Waiting", Jobs(0));
            // redo answers the new job's id, and that job's line is added at the end with the same
            // file name.
            string redo = s.Get("jobManager.aspx?action=redo&id=1&queueid=0&value=" + a);
            Assert.Matches("^status=0&value=[0-9]+$", redo);
            Assert.StartsWith(redo.Split('=').Last() + ";qa.pdf;", Jobs(0).Last());
            // rerip of the held b also makes a new Held job at the end; the text after the last
            // '=' is its id.
            string rerip = s.Get("jobManager.aspx?action=rerip&id=1&queueid=0&value=" + b);
            Assert.StartsWith(rerip.Split('=').Last() + ";qb.pdf;Held", Jobs(0).Last());
            // Only a and b go here; the redo and rerip copies go with deleteall, which empties
            // queue 0, earlier tests' jobs included.
            Assert.Equal("status=0", s.Get("jobManager.aspx?action=delete&id=1&queueid=0&value=" + a + "," + b));
            Assert.DoesNotContain(Jobs(0), l => l.StartsWith(a + ";") || l.StartsWith(b + ";"));
            Assert.Equal("status=4294901891", s.Get("jobManager.aspx?action=delete&id=1&queueid=0&value=" + a));
            Assert.Equal("status=0", s.Get("jobManager.aspx?action=deleteall&id=1&queueid=0"));
            Assert.Empty(Jobs(0));
            Assert.Equal("status=4294901893&value=", s.Get("getJobList.aspx?id=1&queueid=2"));
        }

        [Fact]
        public void PreviewsGiveImagesThatLoad()
        {
            string id = LocalJob("pv.pdf", 1), other = LocalJob("pw.pdf", 1);
            string q = "jobManager.aspx?id=1&queueid=0&jobid=" + id + "&action=";
            // Before a preview is opened, refreshpreview gets E_REFUSED (0xFFFF0081) with an empty
            // value.
            Assert.Equal("status=4294901889&value=", s.Get(q + "refreshpreview"));
            string preview = s.Get(q + "preview&startpage=2");
            // The path is JobData/<job id>/<page>_<separation>.png, here page 2 and separation 0.
            Assert.Equal("status=0&value=JobData/" + id + "/2_0.png", preview);
            Assert.Equal("image/png", s.Client.GetAsync(preview.Split('=').Last()).Result.Content.Headers.ContentType.MediaType);
            Assert.Equal("status=0", s.Get(q + "sepview&pageid=3&sepid=1"));
            // refreshpreview gives the page and separation last chosen by sepview: 3 and 1.
            Assert.Equal("status=0&value=JobData/" + id + "/3_1.png", s.Get(q + "refreshpreview"));
            string screen = s.Get(q + "screenpreview&pageid=3&sepid=1&rect=0,0,9,9");
            Assert.True(s.Client.GetAsync(screen.Split('=').Last()).Result.IsSuccessStatusCode);
            // Page 1 of the first job is replaced with page 2 of the other, and about then lists
            // it as ReplacedPage1=<other id>:2.
            Assert.Equal("status=0", s.Get("jobManager.aspx?id=1&queueid=0&action=replacepageview&originaljobid=" + id
                + "&originalpageid=1&replacedjobid=" + other + "&replacedpageid=2"));
            Assert.Contains("ReplacedPage1=" + other + ":2", s.Get(q + "about"));
            Assert.Equal("status=0", s.Get(q + "closepreview"));
            Assert.Equal("status=4294901889", s.Get(q + "closepreview"));
            Assert.Equal("status=3", s.Get("jobManager.aspx?id=1&queueid=0&action=preview&startpage=1"));
        }

        [Fact]
        public void JobParametersAreKept()
        {
            string q = "jobManager.aspx?id=1&queueid=0&jobid=" + LocalJob("par.pdf", 1) + "&action=";
            Assert.Equal("status=0", s.Get(q + "setripparam&value=Resolution%3D600"));
            Assert.Equal("status=0&value=Resolution=600", s.Get(q + "getripparam"));
            Assert.Equal("status=0", s.Get(q + "setprintparam&value=Copies%3D2"));
            Assert.Equal("status=0&value=Copies=2", s.Get(q + "getprintparam"));
            // An unknown job 999 in queue 1 gets E_NOT_FOUND with an empty value, and a request
            // without a jobid gets status=3.
            Assert.Equal("status=4294901891&value=", s.Get("jobManager.aspx?id=1&queueid=1&jobid=999&action=getprintparam"));
            Assert.Equal("status=3", s.Get("jobManager.aspx?id=1&queueid=0&action=getprintparam"));
        }

        [Fact]
        public void OpenDevicesMoveWaitingJobsOnAndAbortTakesAJobOut()
        {
            // holdmode 1 makes a Held job and 0 a Waiting one.
            string held = LocalJob("dh.pdf", 1), waiting = LocalJob("dw.pdf", 0);
            try
            {
                // Opening the RIP device of queue 0 moves only the waiting job, on to queue 1.
                Assert.Equal("status=0", s.Get("jobdevicemanager.aspx?action=open&id=1&queueid=0"));
                Assert.Contains(waiting + ";dw.pdf;Waiting", Jobs(1));
                Assert.Contains(held + ";dh.pdf;Held", Jobs(0));
                Assert.Equal("status=0", s.Get("jobdevicemanager.aspx?action=abort&id=1&queueid=1&jobid=" + waiting));
                Assert.DoesNotContain(Jobs(1), l => l.StartsWith(waiting + ";"));
                Assert.Equal("status=4294901891", s.Get("jobdevicemanager.aspx?action=abort&id=1&queueid=1&jobid=" + waiting));
                Assert.Equal("status=3", s.Get("jobdevicemanager.aspx?action=abort&id=1&queueid=0"));
                Assert.Equal("status=0", s.Get("jobdevicemanager.aspx?action=open&id=1&queueid=1"));
                // With the print device open too, the released job passes through both queues and
                // out, and the job log records it as printed.
                s.Get("jobManager.aspx?action=hold&id=1&queueid=0&value=" + held);
                Assert.DoesNotContain(Jobs(0).Concat(Jobs(1)), l => l.StartsWith(held + ";"));
                // logindex 0 with a step of 100000 asks for the job log from its first entry in
                // one answer.
                Assert.Contains("Job " + held + " printed", s.Get("serverLogManager.aspx?action=getjoblog&id=1&logindex=0&logstep=100000"));
            }
            finally
            {
                // Both devices are closed even after a failed assert, since device state lasts
                // beyond the test.
                s.Get("jobdevicemanager.aspx?action=close&id=1&queueid=0");
                s.Get("jobdevicemanager.aspx?action=close&id=1&queueid=1");
            }
        }
    }
}
