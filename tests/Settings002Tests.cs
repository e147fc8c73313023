/*
 * Checks the 002 server's template, template-parameter, input-unit, disk, log and PPD pages,
 * partly by placing files straight into its data folder. All the test classes share that folder
 * and the server's log, so names are unique per test and the log test tags its entries with a
 * fresh GUID.
 */
using System;
using System.IO;
using Xunit;

namespace galdeVel.Tests
{
    [Collection("002")]
    public class Settings002Tests
    {
        private readonly Served s;

        public Settings002Tests(Served002 served)
        {
            s = served;
        }

        /// <summary>
        /// Writes text to a path relative to the data folder, creating any missing parent folders
        /// first; an existing file is overwritten.
        /// </summary>
        private void Put(string path, string text)
        {
            string file = Path.Combine(s.DataDir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        [Fact]
        public void TemplatesAreAddedReadEditedListedAndDeleted()
        {
            Assert.Equal("status=0", s.Get("template.aspx?action=addtpl&id=1&value=" + Uri.EscapeDataString("Name=tA\nColor=1")));
            Assert.Equal("status=0&value=Name=tA\nColor=1", s.Get("template.aspx?action=gettpl&id=1&tplname=tA"));
            Assert.Equal("status=0", s.Get("template.aspx?action=edittpl&id=1&tplname=tA&value=" + Uri.EscapeDataString("Name=tA\nColor=2")));
            Assert.Equal("status=0&value=Name=tA\nColor=2", s.Get("template.aspx?action=gettpl&id=1&tplname=tA"));
            Assert.Contains("Name=tA", s.Get("gettemplatelist.aspx?id=1"));
            Assert.Equal("status=0", s.Get("template.aspx?action=deletetpl&id=1&tplname=tA"));
            Assert.DoesNotContain("Name=tA", s.Get("gettemplatelist.aspx?id=1"));
        }

        [Fact]
        public void UnknownOrNamelessTemplatesAreRefused()
        {
            // Unknown names give 4294901891 for read, edit and delete alike; only the read adds an
            // empty value.
            Assert.Equal("status=4294901891&value=", s.Get("template.aspx?action=gettpl&id=1&tplname=nothere"));
            Assert.Equal("status=4294901891", s.Get("template.aspx?action=edittpl&id=1&tplname=nothere&value=Name%3Dx"));
            Assert.Equal("status=4294901891", s.Get("template.aspx?action=deletetpl&id=1&tplname=nothere"));
            // A body without a Name line is refused with 4294901893.
            Assert.Equal("status=4294901893", s.Get("template.aspx?action=addtpl&id=1&value=Color%3D1"));
            // Listing templates without an id answers status=3.
            Assert.Equal("status=3", s.Get("gettemplatelist.aspx"));
        }

        [Fact]
        public void TemplateParametersComeFromTheDataFolder()
        {
            Put("Screens/round.scr", "");
            Put("Fonts/serif.ttf", "");
            Put("Curves/gamma.1", "0 0\n255 255");
            Put("Curves/gamma.2", "0 10");
            // Screens and fonts are listed by full file name, extension included.
            Assert.Equal("status=0&value=Name=round.scr", s.Get("getTemplatePara.aspx?action=getscreenlist&id=1"));
            Assert.Equal("status=0&value=Name=serif.ttf", s.Get("getTemplatePara.aspx?action=getfontlist&id=1"));
            // The curve files gamma.1 and gamma.2 are listed once under their shared base name.
            Assert.Equal("status=0&value=Name=gamma", s.Get("getTemplatePara.aspx?action=getcurvenamelist&id=1"));
            // The type picks the file suffix, so type=2 returns the text of gamma.2.
            Assert.Equal("status=0&value=0 10", s.Get("getTemplatePara.aspx?action=getcurvedata&id=1&name=gamma&type=2"));
            // No gamma.3 exists, so the unknown-name answer comes back with an empty value.
            Assert.Equal("status=4294901891&value=", s.Get("getTemplatePara.aspx?action=getcurvedata&id=1&name=gamma&type=3"));
            Assert.Equal("status=3", s.Get("getTemplatePara.aspx?action=getcurvedata&id=1&name=gamma"));
        }

        [Fact]
        public void InputUnitsAreAddedEditedStartedStoppedAndDeleted()
        {
            Assert.Equal("status=0", s.Get("InputMonitor.aspx?action=addinput&id=1&value=" + Uri.EscapeDataString("Name=hot\nPath=a")));
            Assert.Equal("status=4294901892", s.Get("InputMonitor.aspx?action=addinput&id=1&value=" + Uri.EscapeDataString("Name=hot\nPath=b")));
            Assert.Equal("status=0", s.Get("InputMonitor.aspx?action=editinput&id=1&inputname=hot&value=" + Uri.EscapeDataString("Name=hot\nPath=c")));
            Assert.Equal("status=0", s.Get("InputMonitor.aspx?action=startinput&id=1&inputname=hot&value=1"));
            Assert.Contains("Name=hot\nPath=c\nStarted=1", s.Get("getInputList.aspx?id=1"));
            Assert.Equal("status=0", s.Get("InputMonitor.aspx?action=startinput&id=1&inputname=hot&value=0"));
            Assert.Contains("Name=hot\nPath=c\nStarted=0", s.Get("getInputList.aspx?id=1"));
            // Only 0 and 1 are accepted as values; 2 gets 4294901893, and leaving value out gets
            // status=3.
            Assert.Equal("status=4294901893", s.Get("InputMonitor.aspx?action=startinput&id=1&inputname=hot&value=2"));
            Assert.Equal("status=3", s.Get("InputMonitor.aspx?action=startinput&id=1&inputname=hot"));
            Assert.Equal("status=0", s.Get("InputMonitor.aspx?action=deleteinput&id=1&inputname=hot"));
            Assert.DoesNotContain("Name=hot", s.Get("getInputList.aspx?id=1"));
            // Once deleted, the unit can no longer be started and gets the unknown-name answer.
            Assert.Equal("status=4294901891", s.Get("InputMonitor.aspx?action=startinput&id=1&inputname=hot&value=1"));
        }

        [Fact]
        public void DiskPolicyIsKeptAndDiskObjectsListed()
        {
            Assert.Equal("status=0", s.Get("diskManager.aspx?action=setdiskpolicy&id=1&value=" + Uri.EscapeDataString("MaxJobs=9")));
            Assert.Equal("status=0&value=MaxJobs=9", s.Get("diskManager.aspx?action=getdiskpolicy&id=1"));
            Put("Upload/disk.txt", "12345");
            // Entries give the path relative to the data folder with '/' separators and the size
            // in bytes, 5 for "12345".
            Assert.Contains("Upload/disk.txt;5", s.Get("GetDiskObjList.aspx?id=1"));
        }

        [Fact]
        public void SystemLogIsPaged()
        {
            // The fresh mark keeps this test from matching log lines written by other tests or
            // earlier runs.
            string mark = Guid.NewGuid().ToString("N");
            s.Get("template.aspx?action=addtpl&id=1&value=Name%3D" + mark);
            s.Get("template.aspx?action=deletetpl&id=1&tplname=" + mark);
            string[] lines = s.Get("serverLogManager.aspx?action=getsystemlog&id=1&logindex=0&logstep=100000").Split('\n');
            int first = Array.FindIndex(lines, l => l.EndsWith("Template " + mark + " added"));
            Assert.True(first >= 0);
            string page = s.Get("serverLogManager.aspx?action=getsystemlog&id=1&logstep=2&logindex=" + first);
            // A page of two lines from that index must hold exactly the added line and then the
            // removed line, with any text before each message.
            Assert.Matches("^status=0&value=[^\n]*Template " + mark + " added\n[^\n]*Template " + mark + " removed$", page);
            // An index past the end returns status 0 with an empty value.
            Assert.Equal("status=0&value=", s.Get("serverLogManager.aspx?action=getsystemlog&id=1&logindex=100000&logstep=2"));
            // A negative index is refused with 4294901893 and an empty value; leaving logstep out
            // answers status=3.
            Assert.Equal("status=4294901893&value=", s.Get("serverLogManager.aspx?action=getjoblog&id=1&logindex=-1&logstep=2"));
            Assert.Equal("status=3", s.Get("serverLogManager.aspx?action=getsystemlog&id=1&logindex=0"));
        }

        [Fact]
        public void PpdTypeIsTheFileInNameOrder()
        {
            Put("PPD/a.ppd", "*PPD A");
            Put("PPD/b.ppd", "*PPD B");
            // With a.ppd and b.ppd present, ppdtype=2 picks the second file in name order.
            Assert.Equal("status=0&value=*PPD B&ppdfilename=b.ppd", s.Get("PPDManager.aspx?id=1&ppdtype=2"));
            // Only two files exist, so type 3 gets the unknown-name answer; only the part before
            // the first '&' is compared.
            Assert.Equal("status=4294901891", s.Get("PPDManager.aspx?id=1&ppdtype=3").Split('&')[0]);
            Assert.Equal("status=3", s.Get("PPDManager.aspx?id=1"));
        }
    }
}
