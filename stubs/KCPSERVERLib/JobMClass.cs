// Stand-in for the print server's jobs, queues, devices and previews (see Server.cs). Queue 0 is the
// RIP queue, 1 the print queue. While the RIP device is open, waiting jobs of the RIP queue move on
// to the print queue; while the print device is open, waiting jobs of the print queue are printed.
// It is no renderer: a preview is a blank placeholder image.
using System;
using System.Collections.Generic;
using System.IO;

namespace KCPSERVERLib
{
    internal class Job
    {
        public uint Id;
        public string Name;
        public string File;
        public string Template;
        public bool Held;
        public string Options;
        public string RipParam = "";
        public string PrintParam = "";
        public string Replaced = "";
        public bool PreviewOpen;
        public uint Page;
        public uint Sep;

        public Job Clone()
        {
            return (Job)MemberwiseClone();
        }

        public string About(uint queue)
        {
            return "ID=" + Id + "\nName=" + Name + "\nFile=" + File + "\nTemplate=" + Server.Value(Template, "Name") + "\nQueue=" + queue
                + "\nState=" + (Held ? "Held" : "Waiting") + "\n" + Options + Replaced;
        }
    }

    public class JobMClass
    {
        internal static readonly List<Job>[] Queues = { new List<Job>(), new List<Job>() };
        internal static bool RipOpen, PrintOpen;
        private static uint lastId;
        // A white 1x1 PNG: the stand-in's preview placeholder.
        private static readonly byte[] placeholder = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        internal static Job NewJob(string name, string file, string template, bool held, string options)
        {
            Job job = new Job { Id = ++lastId, Name = name, File = file, Template = template, Held = held, Options = options };
            Queues[0].Add(job);
            Server.LogJob("Job " + job.Id + " (" + name + ") submitted");
            return job;
        }

        // Moves jobs on while the devices are open.
        internal static void Advance()
        {
            if (RipOpen)
            {
                foreach (Job job in Queues[0].FindAll(delegate(Job j) { return !j.Held; }))
                {
                    Queues[0].Remove(job);
                    Queues[1].Add(job);
                    Server.LogJob("Job " + job.Id + " moved on to the print queue");
                }
            }
            if (PrintOpen)
            {
                foreach (Job job in Queues[1].FindAll(delegate(Job j) { return !j.Held; }))
                {
                    Queues[1].Remove(job);
                    Server.LogJob("Job " + job.Id + " printed");
                }
            }
        }

        internal static Job Find(uint queue, uint id)
        {
            return queue > 1 ? null : Queues[queue].Find(delegate(Job j) { return j.Id == id; });
        }

        // The jobs of a ','-separated list of ids, or null with the error.
        private static List<Job> FindAll(string ids, uint queue, out uint result)
        {
            List<Job> jobs = new List<Job>();
            result = Server.E_BAD_VALUE;
            if (string.IsNullOrEmpty(ids) || queue > 1)
                return null;
            foreach (string part in ids.Split(','))
            {
                uint id;
                if (!uint.TryParse(part.Trim(), out id))
                    return null;
                Job job = Find(queue, id);
                result = Server.E_NOT_FOUND;
                if (job == null)
                    return null;
                jobs.Add(job);
            }
            result = Server.OK;
            return jobs;
        }

        private static string Options(int fileType, int errorOption, int finishOption, int directMode, int holdMode, int overrideTemplate)
        {
            return "FileType=" + fileType + "\nErrorOption=" + errorOption + "\nFinishOption=" + finishOption
                + "\nDirectMode=" + directMode + "\nHoldMode=" + holdMode + "\nOverrideTemplate=" + overrideTemplate + "\n";
        }

        private static string LastPart(string path)
        {
            return path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        }

        public uint GetDataDir(out string dir)
        {
            lock (Server.Lock)
            {
                dir = Server.Check();
                foreach (string folder in new string[] { "Upload", "JobData", "Jmf" })
                    Server.Folder(folder);
                return Server.OK;
            }
        }

        public uint SubmitJob(string template, string path, string name, int fileType, int errorOption, int finishOption, int directMode, int holdMode, int overrideTemplate)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (path == null || !System.IO.File.Exists(path))
                    return Server.E_NOT_FOUND;
                NewJob(name ?? LastPart(path), path, template, holdMode == 1, Options(fileType, errorOption, finishOption, directMode, holdMode, overrideTemplate));
                Advance();
                return Server.OK;
            }
        }

        // The same as SubmitJob for each path of a ';'-separated list.
        public uint SubmitLocalJobs(string template, string list, int errorOption, int finishOption, int directMode, int holdMode, int overrideTemplate)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (string.IsNullOrEmpty(list))
                    return Server.E_BAD_VALUE;
                string[] paths = list.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string path in paths)
                {
                    if (!System.IO.File.Exists(path))
                        return Server.E_NOT_FOUND;
                }
                foreach (string path in paths)
                    NewJob(LastPart(path), path, template, holdMode == 1, Options(0, errorOption, finishOption, directMode, holdMode, overrideTemplate));
                Advance();
                return Server.OK;
            }
        }

        public uint SubmitJdfJob(string url)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (string.IsNullOrEmpty(url))
                    return Server.E_BAD_VALUE;
                NewJob(LastPart(url), url, "", false, "");
                Advance();
                return Server.OK;
            }
        }

        public uint OpenRipDevice(uint id, uint queue)
        {
            return Device(ref RipOpen, true, "RIP device opened");
        }

        public uint CloseRipDevice(uint id, uint queue)
        {
            return Device(ref RipOpen, false, "RIP device closed");
        }

        public uint OpenPrintDevice(uint id, uint queue)
        {
            return Device(ref PrintOpen, true, "Print device opened");
        }

        public uint ClosePrintDevice(uint id, uint queue)
        {
            return Device(ref PrintOpen, false, "Print device closed");
        }

        private static uint Device(ref bool device, bool open, string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                device = open;
                Server.LogSystem(text);
                Advance();
                return Server.OK;
            }
        }

        public uint AboutRippingJob(uint id, uint queue, uint jobId)
        {
            return Abort(0, jobId);
        }

        public uint AboutPrintDevice(uint id, uint queue, uint jobId)
        {
            return Abort(1, jobId);
        }

        private static uint Abort(uint queue, uint jobId)
        {
            lock (Server.Lock)
            {
                Server.Check();
                Job job = Find(queue, jobId);
                if (job == null)
                    return Server.E_NOT_FOUND;
                Queues[queue].Remove(job);
                Server.LogJob("Job " + jobId + " aborted");
                return Server.OK;
            }
        }

        // A "<id>;<name>;<Held|Waiting>" line for each job of the queue.
        public uint GetJobList(uint id, uint queue, out string list)
        {
            lock (Server.Lock)
            {
                Server.Check();
                list = "";
                if (queue > 1)
                    return Server.E_BAD_VALUE;
                List<string> lines = Queues[queue].ConvertAll(delegate(Job j) { return j.Id + ";" + j.Name + ";" + (j.Held ? "Held" : "Waiting"); });
                list = string.Join("\n", lines.ToArray());
                return Server.OK;
            }
        }

        public uint GetJobAbout(uint id, uint queue, uint jobId, out string about)
        {
            lock (Server.Lock)
            {
                Server.Check();
                Job job = Find(queue, jobId);
                about = job == null ? "" : job.About(queue);
                return job == null ? Server.E_NOT_FOUND : Server.OK;
            }
        }

        public uint DeleteJobs(uint id, string ids, uint queue)
        {
            lock (Server.Lock)
            {
                Server.Check();
                uint result;
                List<Job> jobs = FindAll(ids, queue, out result);
                if (jobs == null)
                    return result;
                foreach (Job job in jobs)
                {
                    Queues[queue].Remove(job);
                    Server.LogJob("Job " + job.Id + " deleted");
                }
                return Server.OK;
            }
        }

        public uint DeleteAllJobs(uint id, uint queue)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (queue > 1)
                    return Server.E_BAD_VALUE;
                foreach (Job job in Queues[queue])
                    Server.LogJob("Job " + job.Id + " deleted");
                Queues[queue].Clear();
                return Server.OK;
            }
        }

        public uint MovefirstJobs(uint id, string ids, uint queue)
        {
            return Move(ids, queue, true);
        }

        public uint MovelastJobs(uint id, string ids, uint queue)
        {
            return Move(ids, queue, false);
        }

        private static uint Move(string ids, uint queue, bool first)
        {
            lock (Server.Lock)
            {
                Server.Check();
                uint result;
                List<Job> jobs = FindAll(ids, queue, out result);
                if (jobs == null)
                    return result;
                foreach (Job job in jobs)
                {
                    Queues[queue].Remove(job);
                    Server.LogJob("Job " + job.Id + (first ? " moved first" : " moved last"));
                }
                Queues[queue].InsertRange(first ? 0 : Queues[queue].Count, jobs);
                return Server.OK;
            }
        }

        // Holds waiting jobs and releases held ones.
        public uint HoldJobs(uint id, string ids, uint queue)
        {
            lock (Server.Lock)
            {
                Server.Check();
                uint result;
                List<Job> jobs = FindAll(ids, queue, out result);
                if (jobs == null)
                    return result;
                foreach (Job job in jobs)
                {
                    job.Held = !job.Held;
                    Server.LogJob("Job " + job.Id + (job.Held ? " held" : " released"));
                }
                Advance();
                return Server.OK;
            }
        }

        public uint RedoJobs(uint id, string ids, uint queue, out string newIds)
        {
            return Copy(id, ids, queue, queue, out newIds);
        }

        public uint ReripJobs(uint id, string ids, uint queue, out string newIds)
        {
            return Copy(id, ids, queue, 0, out newIds);
        }

        private static uint Copy(uint id, string ids, uint queue, uint toQueue, out string newIds)
        {
            lock (Server.Lock)
            {
                Server.Check();
                newIds = "";
                uint result;
                List<Job> jobs = FindAll(ids, queue, out result);
                if (jobs == null)
                    return result;
                List<string> created = new List<string>();
                foreach (Job job in jobs)
                {
                    Job copy = job.Clone();
                    copy.Id = ++lastId;
                    copy.PreviewOpen = false;
                    Queues[toQueue].Add(copy);
                    Server.LogJob("Job " + job.Id + " copied as job " + copy.Id);
                    created.Add(copy.Id.ToString());
                }
                newIds = string.Join(",", created.ToArray());
                Advance();
                return Server.OK;
            }
        }

        public uint GetRipParam(uint id, uint jobId, uint queue, out string text)
        {
            return Param(jobId, queue, true, null, out text);
        }

        public uint SetRipParam(uint id, uint jobId, uint queue, string text)
        {
            string old;
            return text == null ? Server.E_BAD_VALUE : Param(jobId, queue, true, text, out old);
        }

        public uint GetPrintParam(uint id, uint jobId, uint queue, out string text)
        {
            return Param(jobId, queue, false, null, out text);
        }

        public uint SetPrintParam(uint id, uint jobId, uint queue, string text)
        {
            string old;
            return text == null ? Server.E_BAD_VALUE : Param(jobId, queue, false, text, out old);
        }

        // Gives a job's RIP or print parameters, and sets them when newText isn't null.
        private static uint Param(uint jobId, uint queue, bool rip, string newText, out string text)
        {
            lock (Server.Lock)
            {
                Server.Check();
                text = "";
                Job job = Find(queue, jobId);
                if (job == null)
                    return Server.E_NOT_FOUND;
                text = rip ? job.RipParam : job.PrintParam;
                if (newText != null && rip)
                    job.RipParam = newText;
                else if (newText != null)
                    job.PrintParam = newText;
                return Server.OK;
            }
        }

        // Writes the placeholder of a page and separation; gives its path below JobData.
        private static string Placeholder(Job job, uint page, uint sep, string suffix)
        {
            string dir = Server.Folder(Path.Combine("JobData", job.Id.ToString()));
            string name = page + "_" + sep + suffix + ".png";
            System.IO.File.WriteAllBytes(Path.Combine(dir, name), placeholder);
            return job.Id + "/" + name;
        }

        public uint PreviewJob(uint id, uint jobId, uint startPage, uint queue, out string path)
        {
            lock (Server.Lock)
            {
                Server.Check();
                path = "";
                Job job = Find(queue, jobId);
                if (job == null)
                    return Server.E_NOT_FOUND;
                job.PreviewOpen = true;
                job.Page = startPage;
                job.Sep = 0;
                path = Placeholder(job, job.Page, job.Sep, "");
                return Server.OK;
            }
        }

        // The job of an open preview, or null with the error.
        private static Job Previewed(uint queue, uint jobId, out uint result)
        {
            Server.Check();
            Job job = Find(queue, jobId);
            result = job == null ? Server.E_NOT_FOUND : job.PreviewOpen ? Server.OK : Server.E_REFUSED;
            return result == Server.OK ? job : null;
        }

        public uint SepView(uint id, uint queue, uint jobId, uint page, uint sep)
        {
            lock (Server.Lock)
            {
                uint result;
                Job job = Previewed(queue, jobId, out result);
                if (job != null)
                {
                    job.Page = page;
                    job.Sep = sep;
                }
                return result;
            }
        }

        public uint RefreshPreView(uint id, uint jobId, uint queue, out string path)
        {
            lock (Server.Lock)
            {
                uint result;
                Job job = Previewed(queue, jobId, out result);
                // The page writes this path as it is: it is given from the data folder on.
                path = job == null ? "" : "JobData/" + Placeholder(job, job.Page, job.Sep, "");
                return result;
            }
        }

        public uint ScreenPreView(uint id, uint jobId, uint queue, uint page, uint sep, string rect, out string path)
        {
            lock (Server.Lock)
            {
                uint result;
                Job job = Previewed(queue, jobId, out result);
                path = "";
                if (job == null)
                    return result;
                if (string.IsNullOrEmpty(rect))
                    return Server.E_BAD_VALUE;
                char[] chars = rect.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    if (!char.IsLetterOrDigit(chars[i]))
                        chars[i] = '-';
                }
                path = Placeholder(job, page, sep, "_" + new string(chars));
                return Server.OK;
            }
        }

        public uint ClosePreView(uint id, uint jobId, uint queue)
        {
            lock (Server.Lock)
            {
                uint result;
                Job job = Previewed(queue, jobId, out result);
                if (job != null)
                    job.PreviewOpen = false;
                return result;
            }
        }

        public uint ReplacePage(uint id, uint queue, uint jobId, uint page, uint replacedJobId, uint replacedPage)
        {
            lock (Server.Lock)
            {
                Server.Check();
                Job job = Find(queue, jobId);
                if (job == null || (Find(0, replacedJobId) == null && Find(1, replacedJobId) == null))
                    return Server.E_NOT_FOUND;
                job.Replaced += "ReplacedPage" + page + "=" + replacedJobId + ":" + replacedPage + "\n";
                Server.LogJob("Job " + jobId + " page " + page + " replaced by job " + replacedJobId + " page " + replacedPage);
                return Server.OK;
            }
        }
    }
}
