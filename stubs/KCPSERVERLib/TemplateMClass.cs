// Stand-in for the print server's templates and template parameters (see Server.cs).
using System.Collections.Generic;
using System.IO;

namespace KCPSERVERLib
{
    public class TemplateMClass
    {
        private static readonly List<Named> templates = new List<Named>();

        public uint AddTemplate(string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.Add(templates, text, "Template");
            }
        }

        public uint ModifyTemplate(string name, string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.Modify(templates, name, text, "Template");
            }
        }

        public uint RemoveTemplate(string name)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.Remove(templates, name, "Template");
            }
        }

        public uint GetTemplate(string name, out string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                Named template = Server.Find(templates, name);
                text = template == null ? "" : template.Text;
                return template == null ? Server.E_NOT_FOUND : Server.OK;
            }
        }

        public uint GetTemplateList(out string list)
        {
            lock (Server.Lock)
            {
                Server.Check();
                List<string> lines = templates.ConvertAll(delegate(Named t) { return "Name=" + t.Name; });
                list = string.Join("\n", lines.ToArray());
                return Server.OK;
            }
        }

        public uint GetScreenList(out string list)
        {
            lock (Server.Lock)
            {
                list = Server.FileNames("Screens", false);
                return Server.OK;
            }
        }

        public uint GetFontList(out string list)
        {
            lock (Server.Lock)
            {
                list = Server.FileNames("Fonts", false);
                return Server.OK;
            }
        }

        public uint GetCurvenameList(out string list)
        {
            lock (Server.Lock)
            {
                list = Server.FileNames("Curves", true);
                return Server.OK;
            }
        }

        public uint GetCurveData(string name, uint type, out string data)
        {
            lock (Server.Lock)
            {
                string file = Path.Combine(Path.Combine(Server.Check(), "Curves"), name + "." + type);
                data = File.Exists(file) ? File.ReadAllText(file) : "";
                return File.Exists(file) ? Server.OK : Server.E_NOT_FOUND;
            }
        }
    }
}
