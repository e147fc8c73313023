// Plain stand-in for the print server's COM interop library KCPSERVERLib (a server that commands
// printers, which is not here). One process-wide in-memory state behind one lock; the files the
// server reads and writes live in the data folder named by the environment variable KCPSERVER_DATADIR. The server counts
// as running while that folder exists: while it doesn't, every call throws a COMException, as calls
// to a stopped COM server do. 0 is success; codes from 0xFFFF0081 on answer what it can't do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace KCPSERVERLib
{
    internal class Named
    {
        public string Name;
        public string Text;
        public bool Started;
    }

    internal static class Server
    {
        public const uint OK = 0;
        public const uint E_REFUSED = 0xFFFF0081;   // a wrong login, a preview that isn't open
        public const uint E_NOT_FOUND = 0xFFFF0083; // an unknown name, job or file
        public const uint E_EXISTS = 0xFFFF0084;    // a name that is taken
        public const uint E_BAD_VALUE = 0xFFFF0085; // a value that is missing or out of range

        public static readonly object Lock = new object();
        public static readonly List<string> SystemLog = new List<string>();
        public static readonly List<string> JobLog = new List<string>();

        // The data folder; throws as a stopped COM server does while it is missing.
        public static string Check()
        {
            string dir = Environment.GetEnvironmentVariable("KCPSERVER_DATADIR");
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                throw new COMException("The print server is not running.", unchecked((int)0x800706BA));
            return dir;
        }

        public static string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Check(), name)).FullName;
        }

        public static void LogSystem(string text)
        {
            SystemLog.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
        }

        public static void LogJob(string text)
        {
            JobLog.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
        }

        // The value of the first "key=value" line of a text, or null.
        public static string Value(string text, string key)
        {
            if (text == null)
                return null;
            foreach (string line in text.Split('\n'))
            {
                if (line.StartsWith(key + "="))
                    return line.Substring(key.Length + 1).TrimEnd('\r');
            }
            return null;
        }

        public static Named Find(List<Named> items, string name)
        {
            return items.Find(delegate(Named n) { return n.Name == name; });
        }

        // Adds a text under its Name line.
        public static uint Add(List<Named> items, string text, string kind)
        {
            string name = Value(text, "Name");
            if (string.IsNullOrEmpty(name))
                return E_BAD_VALUE;
            if (Find(items, name) != null)
                return E_EXISTS;
            items.Add(new Named { Name = name, Text = text });
            LogSystem(kind + " " + name + " added");
            return OK;
        }

        // Replaces the text of an item; its Name line may rename it.
        public static uint Modify(List<Named> items, string name, string text, string kind)
        {
            Named item = Find(items, name);
            if (item == null)
                return E_NOT_FOUND;
            string newName = Value(text, "Name");
            if (string.IsNullOrEmpty(newName))
                return E_BAD_VALUE;
            if (newName != name && Find(items, newName) != null)
                return E_EXISTS;
            item.Name = newName;
            item.Text = text;
            LogSystem(kind + " " + name + " changed");
            return OK;
        }

        public static uint Remove(List<Named> items, string name, string kind)
        {
            Named item = Find(items, name);
            if (item == null)
                return E_NOT_FOUND;
            items.Remove(item);
            LogSystem(kind + " " + name + " removed");
            return OK;
        }

        // One "Name=<name>" line for each file of a folder of the data folder.
        public static string FileNames(string folder, bool withoutExtension)
        {
            List<string> names = new List<string>();
            string dir = Path.Combine(Check(), folder);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string name = withoutExtension ? Path.GetFileNameWithoutExtension(file) : Path.GetFileName(file);
                    if (!names.Contains("Name=" + name))
                        names.Add("Name=" + name);
                }
            }
            return string.Join("\n", names.ToArray());
        }
    }
}
