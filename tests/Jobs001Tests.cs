/*
 * Tests that drive the galdeVel pages over HTTP through the Served001 fixture shared by collection
 * "001". They cover the WebPrint forms, JMF submission that works only while a started unit of
 * Type=JMF exists, job manager actions and previews, and the RIP device moving released jobs on to
 * queue 1. Queue lines read "id;file;state". Server state outlives each test, so devices are
 * closed and units deleted in finally blocks.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Xunit;

namespace galdeVel.Tests
{
    [Collection("001")]
    public class Jobs001Tests
    {
        private readonly Served s;

        public Jobs001Tests(Served001 served)
        {
            s = served;
        }

        // Posts a WebPrint form as a browser does: the fields of its first answer, the choices and the file.
        private string PostForm(string page, string file, string holdwait)
        {
            // The hidden __VIEWSTATE and __EVENTVALIDATION values of the fetched page are sent
            // back as a browser would; where the pattern finds no such input, an empty field is
            // sent.
            string form = s.Get(page);
            var content = new MultipartFormDataContent();
            foreach (string field in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
                content.Add(new StringContent(Regex.Match(form, "id=\"" + field + "\" value=\"([^\"]*)\"").Groups[1].Value), field);
            content.Add(new StringContent(holdwait), "DropDownList_HoldWait");
            content.Add(new StringContent("wp"), "DropDownList_Template");
            content.Add(new StringContent("Submit job"), "Button_SubmitJob");
            // With file null no FileUpload1 part is sent, which the theory uses to get the prompt
            // to pick a file.
            if (file != null)
                content.Add(new ByteArrayContent(new byte[] { 37, 80, 68, 70 }), "FileUpload1", file);
            return s.Post(page, content);
        }

        private string[] Jobs(int queue)
        {
            string list = s.Get("galdeVel/getJobList.aspx?id=1&queueid=" + queue);
            Assert.StartsWith("status=0&value=", list);
            // RemoveEmptyEntries makes an empty queue give an empty array, not one empty line.
            return list.Substring("status=0&value=".Length).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        private string HeldJob(string file)
        {
            // Adding "wp" when it already exists gets E_EXISTS, which is not checked; either way
            // the template is there.
            s.Get("galdeVel/templateManager.aspx?action=addtpl&id=1&value=Name%3Dwp");
            PostForm("WebPrint.aspx", file, "1");
            // Last takes the newest job with this file name; field 0 of its line is the id.
            return Jobs(0).Last(l => l.Contains(";" + file + ";")).Split(';')[0];
        }

        [Theory]
        [InlineData("WebPrint.aspx")]
        [InlineData("WebPrintOdd.aspx")]
        public void TheFormListsTemplatesAndSubmitsAHeldJob(string page)
        {
            s.Get("galdeVel/templateManager.aspx?action=addtpl&id=1&value=Name%3Dwp");
            Assert.Contains("<option value=\"wp\">wp</option>", s.Get(page));
            Assert.Contains("Succeed to submit job to server.", PostForm(page, page + ".pdf", "1"));
            Assert.Contains("Succeed to submit job to server.", PostForm(page, page + ".pdf", "1"));
            // Reads the File= line of each Held job of this file from the about action.
            string[] files = Jobs(0).Where(l => l.EndsWith(";" + page + ".pdf;Held")).Select(l => Regex.Match(
                s.Get("galdeVel/jobManager.aspx?id=1&queueid=0&action=about&jobid=" + l.Split(';')[0]), "\nFile=([^\n]*)").Groups[1].Value).ToArray();
            // Two submits of one file name must be stored as two files.
            Assert.Equal(2, files.Distinct().Count());
            Assert.Contains("Browse & Select a file to print first..", PostForm(page, null, "1"));
        }

        [Fact]
        public void JmfMakesAJobOnlyWhileAJmfUnitIsStarted()
        {
            string jmf = "<?xml version='1.0'?><JMF xmlns='http://www.CIP4.org/JDFSchema_1_1' SenderID='t' Version='1.2'>"
                + "<Command ID='c8' Type='SubmitQueueEntry'><QueueSubmissionParams URL='http://host.invalid/q/j001.jdf'/></Command></JMF>";
            Func<string> post = () =>
            {
                var content = new StringContent(jmf);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.cip4-jmf+xml");
                return s.Post("galdeVel/submitJmf.aspx", content);
            };
            Assert.Contains("ReturnCode=\"1\"", post());
            // The stub's IsJmfUnitEnabled looks only for a started unit of Type=JMF, hence the
            // start call next.
            s.Get("galdeVel/inputManager.aspx?action=addinput&id=1&value=" + Uri.EscapeDataString("Name=jmf1\nType=JMF"));
            s.Get("galdeVel/inputManager.aspx?action=startinput&id=1&inputname=jmf1&value=1");
            try
            {
                Assert.Contains("ReturnCode=\"0\"", post());
                // The job takes the last segment of the URL as its name, and it waits rather than
                // being held.
                Assert.Contains(Jobs(0), l => l.EndsWith(";j001.jdf;Waiting"));
                // Without a URL the command is refused even with the unit started.
                jmf = jmf.Replace("http://host.invalid/q/j001.jdf", "");
                Assert.Contains("ReturnCode=\"1\"", post());
            }
            finally
            {
                s.Get("galdeVel/inputManager.aspx?action=deleteinput&id=1&inputname=jmf1");
            }
        }

        [Fact]
        public void JobManagerWorksOnTheQueue()
        {
            string a = HeldJob("ja.pdf"), b = HeldJob("jb.pdf");
            string q = "galdeVel/jobManager.aspx?id=1&queueid=0&action=";
            Assert.Equal("status=0", s.Get(q + "movefirst&value=" + b));
            Assert.StartsWith(b + ";", Jobs(0)[0]);
            Assert.Equal("status=0", s.Get(q + "setripparam&jobid=" + a + "&value=Dpi%3D300"));
            Assert.Equal("status=0&value=Dpi=300", s.Get(q + "getripparam&jobid=" + a));
            string preview = s.Get(q + "preview&startpage=1&jobid=" + a);
            // Preview paths read JobData/<job id>/<page>_<separation>.png.
            Assert.Equal("status=0&value=JobData/" + a + "/1_0.png", preview);
            // The text after the last '=' is that path, fetched under galdeVel/ to check that the
            // image is served.
            Assert.True(s.Client.GetAsync("galdeVel/" + preview.Split('=').Last()).Result.IsSuccessStatusCode);
            Assert.Equal("status=0", s.Get(q + "closepreview&jobid=" + a));
            Assert.Equal("status=0", s.Get(q + "delete&value=" + a + "," + b));
            Assert.DoesNotContain(Jobs(0), l => l.StartsWith(a + ";") || l.StartsWith(b + ";"));
            Assert.Equal("status=3", s.Get(q + "about"));
            // Queue 2 is answered with 4294901893, which is E_BAD_VALUE (0xFFFF0085), and an empty
            // value.
            Assert.Equal("status=4294901893&value=", s.Get("galdeVel/getJobList.aspx?id=1&queueid=2"));
        }

        [Fact]
        public void OpenRipDeviceMovesWaitingJobsOnAndAbortTakesAJobOut()
        {
            string id = HeldJob("jd.pdf");
            try
            {
                Assert.Equal("status=0", s.Get("galdeVel/jobDeviceManager.aspx?action=open&id=1&queueid=0"));
                Assert.Contains(id + ";jd.pdf;Held", Jobs(0));
                // A hold on a held job releases it; with the RIP device open it moves on to queue
                // 1 as Waiting.
                s.Get("galdeVel/jobManager.aspx?id=1&queueid=0&action=hold&value=" + id);
                Assert.Contains(id + ";jd.pdf;Waiting", Jobs(1));
                Assert.Equal("status=0", s.Get("galdeVel/jobDeviceManager.aspx?action=abort&id=1&queueid=1&jobid=" + id));
                // The aborted job is gone: 4294901891 is E_NOT_FOUND, 0xFFFF0083.
                Assert.Equal("status=4294901891", s.Get("galdeVel/jobDeviceManager.aspx?action=abort&id=1&queueid=1&jobid=" + id));
            }
            finally
            {
                s.Get("galdeVel/jobDeviceManager.aspx?action=close&id=1&queueid=0");
            }
        }
    }
}
