/*
 * Checks the template, input-unit and PPD pages of the 001 server, whose pages all sit under the
 * galdeVel/ path prefix. Each test creates its own names and removes them again, leaving the
 * shared server in its previous state.
 */
using System;
using System.IO;
using Xunit;

namespace galdeVel.Tests
{
    [Collection("001")]
    public class Settings001Tests
    {
        private readonly Served s;

        public Settings001Tests(Served001 served)
        {
            s = served;
        }

        [Fact]
        public void TemplatesAreAddedReadEditedAndDeleted()
        {
            Assert.Equal("status=0", s.Get("galdeVel/templateManager.aspx?action=addtpl&id=1&value=" + Uri.EscapeDataString("Name=tB\nColor=1")));
            Assert.Equal("status=0", s.Get("galdeVel/templateManager.aspx?action=edittpl&id=1&tplname=tB&value=" + Uri.EscapeDataString("Name=tB\nColor=3")));
            Assert.Equal("status=0&value=Name=tB\nColor=3", s.Get("galdeVel/templateManager.aspx?action=gettpl&id=1&tplname=tB"));
            Assert.Equal("status=0", s.Get("galdeVel/templateManager.aspx?action=deletetpl&id=1&tplname=tB"));
            // After deletion a read of the same name gets the answer for an unknown template, with
            // an empty value.
            Assert.Equal("status=4294901891&value=", s.Get("galdeVel/templateManager.aspx?action=gettpl&id=1&tplname=tB"));
        }

        [Fact]
        public void InputUnitsAreAddedListedStartedAndDeleted()
        {
            Assert.Equal("status=0", s.Get("galdeVel/inputManager.aspx?action=addinput&id=1&value=" + Uri.EscapeDataString("Name=in1\nPath=a")));
            // The duplicate is refused although its body has no Path, so the name alone decides.
            Assert.Equal("status=4294901892", s.Get("galdeVel/inputManager.aspx?action=addinput&id=1&value=" + Uri.EscapeDataString("Name=in1")));
            Assert.Equal("status=0", s.Get("galdeVel/inputManager.aspx?action=editinput&id=1&inputname=in1&value=" + Uri.EscapeDataString("Name=in1\nPath=b")));
            Assert.Equal("status=0", s.Get("galdeVel/inputManager.aspx?action=startinput&id=1&inputname=in1&value=1"));
            // Starting adds a Started=1 line after the fields given when the unit was added or
            // edited.
            Assert.Contains("Name=in1\nPath=b\nStarted=1", s.Get("galdeVel/getInputList.aspx?id=1"));
            Assert.Equal("status=0", s.Get("galdeVel/inputManager.aspx?action=deleteinput&id=1&inputname=in1"));
            Assert.DoesNotContain("Name=in1", s.Get("galdeVel/getInputList.aspx?id=1"));
        }

        [Fact]
        public void PpdTypeIsTheFileInNameOrder()
        {
            // Files are written straight into the server's data folder, which the server reads on
            // each request.
            Directory.CreateDirectory(Path.Combine(s.DataDir, "PPD"));
            File.WriteAllText(Path.Combine(s.DataDir, "PPD", "c.ppd"), "*PPD C");
            // With only c.ppd in the folder, ppdtype=1 picks it; the answer carries the file text
            // and then its name in ppdfilename.
            Assert.Equal("status=0&value=*PPD C&ppdfilename=c.ppd", s.Get("galdeVel/PPDManager.aspx?id=1&ppdtype=1"));
            // Without ppdtype the page answers status=3.
            Assert.Equal("status=3", s.Get("galdeVel/PPDManager.aspx?id=1"));
        }
    }
}
