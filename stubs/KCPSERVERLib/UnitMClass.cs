// Stand-in for the print server's input units (see Server.cs).
using System.Collections.Generic;

namespace KCPSERVERLib
{
    public class UnitMClass
    {
        private static readonly List<Named> units = new List<Named>();

        public uint AddUnit(string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.Add(units, text, "Unit");
            }
        }

        public uint ModifyUnit(string name, string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.Modify(units, name, text, "Unit");
            }
        }

        public uint RemoveUnit(string name)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.Remove(units, name, "Unit");
            }
        }

        // start 1 starts the unit, 0 stops it.
        public uint ControlUM(string name, uint start)
        {
            lock (Server.Lock)
            {
                Server.Check();
                Named unit = Server.Find(units, name);
                if (unit == null)
                    return Server.E_NOT_FOUND;
                if (start > 1)
                    return Server.E_BAD_VALUE;
                unit.Started = start == 1;
                Server.LogSystem("Unit " + name + (unit.Started ? " started" : " stopped"));
                return Server.OK;
            }
        }

        // Each unit's text and its Started line, units apart by a blank line.
        public uint GetUnitList(out string list)
        {
            lock (Server.Lock)
            {
                Server.Check();
                List<string> texts = units.ConvertAll(delegate(Named u)
                {
                    return u.Text.TrimEnd('\r', '\n') + "\nStarted=" + (u.Started ? 1 : 0);
                });
                list = string.Join("\n\n", texts.ToArray());
                return Server.OK;
            }
        }

        // 1 while a started unit is of Type=JMF.
        public int IsJmfUnitEnabled()
        {
            lock (Server.Lock)
            {
                Server.Check();
                return units.Exists(delegate(Named u) { return u.Started && Server.Value(u.Text, "Type") == "JMF"; }) ? 1 : 0;
            }
        }
    }
}
