/*
 * Runs one server part through serve.sh as a child process on a private temporary data folder and
 * gives tests blocking GET and POST helpers against it. The constructor creates the folder, starts
 * the process, then polls a probe page until the server answers. Subclasses fix the part, port and
 * probe, and the collection definitions make xUnit build one instance per collection and dispose
 * it after that collection's last test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace galdeVel.Tests
{
    // One part served by serve.sh on a fresh data folder, for the tests of one collection.
    public abstract class Served : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// The base address is set in the constructor once the port is known, so relative paths
        /// passed to Get and Post resolve against it.
        /// </summary>
        public readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
        /// <summary>
        /// The GUID in "N" form makes the folder name unique, so parallel runs and the two
        /// collections never share data.
        /// </summary>
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "galdeVel-" + Guid.NewGuid().ToString("N"));

        protected Served(string part, int port, string probe)
        {
            string root = AppContext.BaseDirectory;
            // Walks up from the build output folder, so serve.sh must sit in that folder or one of
            // its ancestors.
            while (!File.Exists(Path.Combine(root, "serve.sh")))
                root = Path.GetDirectoryName(root);
            Directory.CreateDirectory(DataDir);
            var start = new ProcessStartInfo("bash", "serve.sh " + part + " " + port) { WorkingDirectory = root };
            start.Environment["KCPSERVER_DATADIR"] = DataDir;
            process = Process.Start(start);
            Client.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
            // A refused connection or an error status surfaces from the blocking Get as an
            // AggregateException; the filter swallows it on attempts 0 to 59 only, so after about
            // a minute of failures it propagates and the fixture fails.
            for (int i = 0; ; i++)
            {
                try
                {
                    if (Get(probe).StartsWith("status="))
                        break;
                }
                catch (AggregateException) when (i < 60)
                {
                }
                Thread.Sleep(1000);
            }
        }

        public string Get(string path)
        {
            // Blocking on Result wraps failures in AggregateException, which the startup loop
            // relies on.
            return Client.GetStringAsync(path).Result;
        }

        public string Post(string path, HttpContent content)
        {
            // Unlike Get, the body is read whatever the HTTP status code is.
            return Client.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result;
        }

        // Posts one form field, as a client sends a password.
        public string PostField(string path, string name, string value)
        {
            return Post(path, new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>(name, value) }));
        }

        // Runs the action while the data folder is gone: the print server counts as stopped.
        public string Stopped(Func<string> action)
        {
            // Moving the folder back in finally restores it even when the action throws. Tests
            // within one collection run one at a time, so no other test sees the folder missing.
            Directory.Move(DataDir, DataDir + ".away");
            try
            {
                return action();
            }
            finally
            {
                Directory.Move(DataDir + ".away", DataDir);
            }
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, so the server started by bash stops too
            // before its folder is deleted.
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(DataDir, true);
        }
    }

    public class Served001 : Served
    {
        /// <summary>
        /// The two parts use different ports so both collections can run at the same time.
        /// </summary>
        public Served001() : base("001_galdeVel", 18001, "galdeVel/logout.aspx?id=1") { }
    }

    public class Served002 : Served
    {
        public Served002() : base("002_galdeVel", 18002, "logout.aspx?id=1") { }
    }

    [CollectionDefinition("001")]
    public class Collection001 : ICollectionFixture<Served001> { }

    [CollectionDefinition("002")]
    public class Collection002 : ICollectionFixture<Served002> { }
}
