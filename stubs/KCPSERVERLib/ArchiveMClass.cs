// Stand-in for the print server's job archive (see Server.cs): the data folder's Archive folder
// holds a folder for each archived job, named after it, with the job's file and its details.
// Exports and imports are done at once.
using System;
using System.Collections.Generic;
using System.IO;

namespace KCPSERVERLib
{
    public class ArchiveMClass
    {
        private static uint exportProgress, importProgress;

        public uint GetArchiveDir(uint id, out string dir)
        {
            lock (Server.Lock)
            {
                dir = Server.Folder("Archive");
                return Server.OK;
            }
        }

        public uint GetExportList(uint id, uint queue, out string list)
        {
            return new JobMClass().GetJobList(id, queue, out list);
        }

        public uint ExportJobs(uint id, string ids)
        {
            lock (Server.Lock)
            {
                string archive = Server.Folder("Archive");
                List<Job> jobs = new List<Job>();
                foreach (string part in (ids ?? "").Split(','))
                {
                    uint jobId;
                    uint.TryParse(part.Trim(), out jobId);
                    Job job = JobMClass.Find(0, jobId) ?? JobMClass.Find(1, jobId);
                    if (job == null)
                        return Server.E_NOT_FOUND;
                    jobs.Add(job);
                }
                foreach (Job job in jobs)
                {
                    string dir = Directory.CreateDirectory(Path.Combine(archive, job.Name)).FullName;
                    if (File.Exists(job.File))
                        File.Copy(job.File, Path.Combine(dir, job.Name), true);
                    File.WriteAllText(Path.Combine(dir, "about.txt"), job.About(JobMClass.Queues[0].Contains(job) ? 0u : 1u));
                    Server.LogJob("Job " + job.Id + " exported");
                }
                exportProgress = 100;
                return Server.OK;
            }
        }

        // A "Name=<name>" line for each archived job.
        public uint GetImportList(uint id, out string list)
        {
            lock (Server.Lock)
            {
                List<string> lines = new List<string>();
                string[] dirs = Directory.GetDirectories(Server.Folder("Archive"));
                Array.Sort(dirs, StringComparer.Ordinal);
                foreach (string dir in dirs)
                    lines.Add("Name=" + Path.GetFileName(dir));
                list = string.Join("\n", lines.ToArray());
                return Server.OK;
            }
        }

        public uint ImportJobs(uint id, string names)
        {
            lock (Server.Lock)
            {
                string[] dirs;
                uint result = Archived(names, out dirs);
                if (result != Server.OK)
                    return result;
                foreach (string dir in dirs)
                {
                    string name = Path.GetFileName(dir);
                    string about = File.ReadAllText(Path.Combine(dir, "about.txt"));
                    string file = File.Exists(Path.Combine(dir, name)) ? Path.Combine(dir, name) : Server.Value(about, "File");
                    Job job = JobMClass.NewJob(name, file, "", false, "");
                    Server.LogJob("Job " + job.Id + " imported from the archive");
                }
                JobMClass.Advance();
                importProgress = 100;
                return Server.OK;
            }
        }

        public uint DeleteArchiveJobs(uint id, string names)
        {
            lock (Server.Lock)
            {
                string[] dirs;
                uint result = Archived(names, out dirs);
                if (result != Server.OK)
                    return result;
                foreach (string dir in dirs)
                {
                    Directory.Delete(dir, true);
                    Server.LogJob("Archived job " + Path.GetFileName(dir) + " deleted");
                }
                return Server.OK;
            }
        }

        public uint DeleteAllArchiveJobs(uint id)
        {
            lock (Server.Lock)
            {
                foreach (string dir in Directory.GetDirectories(Server.Folder("Archive")))
                {
                    Directory.Delete(dir, true);
                    Server.LogJob("Archived job " + Path.GetFileName(dir) + " deleted");
                }
                return Server.OK;
            }
        }

        // The folders of a ','-separated list of archived job names.
        private static uint Archived(string names, out string[] dirs)
        {
            string archive = Server.Folder("Archive");
            dirs = (names ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (dirs.Length == 0)
                return Server.E_BAD_VALUE;
            for (int i = 0; i < dirs.Length; i++)
            {
                dirs[i] = Path.Combine(archive, dirs[i].Trim());
                if (dirs[i].Trim().Length == 0 || !File.Exists(Path.Combine(dirs[i], "about.txt")))
                    return Server.E_NOT_FOUND;
            }
            return Server.OK;
        }

        public uint GetExportProgress(uint id, out uint progress)
        {
            lock (Server.Lock)
            {
                Server.Check();
                progress = exportProgress;
                return Server.OK;
            }
        }

        public uint GetImportProgress(uint id, out uint progress)
        {
            lock (Server.Lock)
            {
                Server.Check();
                progress = importProgress;
                return Server.OK;
            }
        }

        public uint AbortExport(uint id)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.OK;
            }
        }

        public uint AbortImport(uint id)
        {
            lock (Server.Lock)
            {
                Server.Check();
                return Server.OK;
            }
        }
    }
}
