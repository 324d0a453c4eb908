/*
 * Shared test helpers. The static constructor points Mono's registry at a fresh temp folder before
 * U.ReadVars reads it, and every folder from Folder lies under that same root with a unique
 * suffix. StartServer runs WdmServer.Program.Main on a background thread. RunSetup drives the
 * Setup window inside its own message loop by means of WinForms timers and reflection on private
 * fields and handlers. The assembly attribute turns off parallel runs, because all tests share U's
 * static fields, that registry and LockFile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using WDM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WDM.Tests
{
    // what the tests share: a registry of their own (Mono keeps HKLM under MONO_REGISTRY_PATH), the program's
    // image and settings as Main reads them, the stand-in WDM server and the setup window
    public static class Machine
    {
        public const string ServiceKeyName = "SYSTEM\\CurrentControlSet\\Services\\WebDataMover";
        /// <summary>
        /// This matches the lock file that ServiceController in stubs/ServiceManager builds for a
        /// service named WebDataMover: the temp path plus name plus ".lock".
        /// </summary>
        public static readonly string LockFile = Path.Combine(Path.GetTempPath(), "WebDataMover.lock");
        private static readonly string Temp = Path.Combine(Path.GetTempPath(), "wdm-tests-" + Guid.NewGuid().ToString("N"));

        static Machine()
        {
            // The variable must be set before anything touches Registry; child processes started
            // later inherit it and so read the same settings.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Temp, "registry"));
            U.FullPath = typeof(U).Assembly.Location;
            U.VersionString = FileVersionInfo.GetVersionInfo(U.FullPath).FileVersion;
            U.ReadVars();
        }

        public static string Folder(string name)
        {
            string folder = Path.Combine(Temp, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // a root with the given files waiting for group g (password pw), served by the stand-in; returns its Url
        public static string StartServer(string root, params string[] files)
        {
            foreach (string file in files)
            {
                string filename = Path.Combine(root, "g", file);
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                // Each file's content is its own relative name, such as "sub/b.txt", which
                // ReaderTests compares after the move.
                File.WriteAllText(filename, file);
            }
            string url = LoopbackUrl();
            int port = new Uri(url).Port;
            // Main never returns, so it runs as a background thread that ends with the test
            // process; group g has the password pw.
            new Thread(() => WdmServer.Program.Main(new[] { url, root, "g=pw" })) { IsBackground = true }.Start();
            // Connecting is retried for up to 10 s because listener.Start runs on the other
            // thread.
            Assert.True(WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch { return false; } }, 10));
            return url;
        }

        // a WDM Url on a free loopback port
        public static string LoopbackUrl()
        {
            // Port 0 asks the system for a free port, and the probe is stopped so HttpListener can
            // bind that port next.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener requires each prefix to end in '/'.
            return "http://127.0.0.1:" + port + "/WDM.aspx/";
        }

        // the program's log in a new install path, as U.OpenLog opens it; returns the log's path
        public static string OpenLog()
        {
            U.InstallPath = Folder("install");
            U.OpenLog();
            return Path.Combine(U.InstallPath, "WebDataMover.log");
        }

        public static void StoreSettings(string installPath, string workPath, string url, string password)
        {
            string error;
            var regKey = U.CreateKey(out error);
            regKey.SetValue("InstallPath", installPath);
            regKey.SetValue("WorkPath", workPath);
            regKey.SetValue("Url", url);
            regKey.SetValue("Username", "g");
            regKey.SetValue("Password", password);
            regKey.Close();
        }

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            // The condition is checked every 100 ms, and pending WinForms messages are pumped so
            // timers and open windows keep working during the wait; one last check follows the
            // deadline.
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            {
                Application.DoEvents();
                if (condition()) return true;
            }
            return condition();
        }

        public static void Kill(string signal, int pid)
        {
            Process.Start("kill", signal + " " + pid).WaitForExit();
        }

        public static T Get<T>(object setup, string name)
        {
            // The field is looked up by name among private instance fields; an unknown name gives
            // null from GetField and then a NullReferenceException.
            return (T)setup.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
        }

        public static void Click(Setup setup, string handler)
        {
            // The private handler is called with a null sender and EventArgs.Empty, in place of a
            // button click.
            setup.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(setup, new object[] { null, EventArgs.Empty });
        }

        public static void Fill(Setup setup, string installPath, string workPath, string url, string password)
        {
            Get<TextBox>(setup, "tbInstallPath").Text = installPath;
            Get<TextBox>(setup, "tbWorkPath").Text = workPath;
            Get<TextBox>(setup, "tbUrl").Text = url;
            // The group is always g, matching StartServer.
            Get<TextBox>(setup, "tbUsername").Text = "g";
            Get<TextBox>(setup, "tbPassword").Text = password;
        }

        // runs the setup window as the program does (U.RunInstall), does the jobs in it, then Cancel / Close Window;
        // returns the texts of the message boxes it showed, each closed as it opened
        public static List<string> RunSetup(Action<Setup> jobs)
        {
            var texts = new List<string>();
            Exception failure = null;
            // Every 200 ms, closer closes each open form that has a private field msgbox_text,
            // recording that text, so a message box never blocks the test.
            var closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text == null) continue;
                    texts.Add((string)text.GetValue(form));
                    form.Close();
                }
            };
            var start = new System.Windows.Forms.Timer { Interval = 200 };
            // This tick fires once, after the message loop of U.RunInstall is running; Cancel is
            // clicked even when jobs threw.
            start.Tick += delegate
            {
                start.Stop();
                var setup = Application.OpenForms.OfType<Setup>().First();
                try
                {
                    jobs(setup);
                }
                catch (Exception x)
                {
                    failure = x;
                }
                Click(setup, "bCancel_Click");
            };
            closer.Start();
            start.Start();
            // This call blocks in the window's message loop until the window closes.
            U.RunInstall();
            closer.Dispose();
            start.Dispose();
            // The exception from jobs is rethrown with its original stack, so a failed Assert
            // inside jobs fails the test.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            return texts;
        }
    }
}
