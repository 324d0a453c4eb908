/*
 * Runs the program in one of four ways. First it records the running assembly's path and file
 * version, loads settings through U and deletes leftover check files. With an argument, "-c" runs
 * an HttpReader from the console, "-i" runs installation, and anything else shows usage. With no
 * argument, a file name other than WebDataMover.exe starts setup. Otherwise Probe must pass before
 * a Service is handed to the service control manager. Service builds a new HttpReader on start and
 * continue, and stops it on stop, pause and shutdown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;

namespace WDM
{
    internal class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            U.FullPath = assembly.Location;
            U.VersionString = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            U.Version = U.ParseVersion(U.VersionString);
            // Runs before the cleanup below, which reads U.InstallPath.
            U.ReadVars();

            // delete checkfiles from previous start of this version
            try
            {
                // The pattern matches extensions that begin with 0, such as "a.001". Any error,
                // such as a missing folder, is swallowed so startup goes on.
                foreach(string check in Directory.GetFiles(U.InstallPath, "*.0??")) File.Delete(check);
            }
            catch { }

            try
            {
                // Opened before any branch so that every path below can log.
                U.OpenLog();

                if (args.Length > 0)
                {
                    // Only the first argument is examined, and it is lowercased so "-C" works too.
                    switch (args[0].ToLower())
                    {
                        case "-c":
                            U.Log("ConsoleMode start.");
                            new HttpReader(U.Url, U.WorkPath, U.Username, U.Password).Run();
                            Console.ReadLine(); // in console-mode gets terminated by Ctrl+C
                            U.Log("ConsoleMode end.");
                            break;
                        case "-i": // service install
                            U.RunInstall();
                            break;
                        default:
                            Usage();
                            break;
                    }
                    // Every argument path ends here, so the process never runs as a service when
                    // given arguments.
                    return;
                }

                // must called as setup program or must be found install version
                if (string.Compare("WebDataMover.exe", Path.GetFileName(U.FullPath), true) != 0)
                {
                    // The name check ignores case, so "webdatamover.EXE" still counts as installed
                    // while any other name, such as "Setup.exe", lands here.
                    U.Log("run setup ...");
                    U.RunInstall();
                    return;
                }

                // If the probe fails, Main simply returns and the process exits without
                // registering the service.
                if(Probe()) ServiceBase.Run(new Service());
            }
            catch (Exception x)
            {
                // Any exception escaping the modes above is handed to U.AppLog instead of crashing
                // the process.
                U.AppLog(x);
            }
        }

        private static void Usage()
        {
            MessageBox.Show("usage:\r\nHttySync -c ... run direct or\r\nHttySync -i ... install service or\r\nHttySync -u ... uninstall service");
        }

        /// <summary>
        /// Each stage (copy, write, read, delete) fails on its own with a log line naming that
        /// stage and returns false. On success the test file no longer exists.
        /// </summary>
        private static bool Probe()
        {
            try
            {
                // File.Copy without overwrite throws if U.FullPath already exists. The outer catch
                // then logs and returns false.
                File.Copy(U.MoveMyImage(), U.FullPath); // we take a copy as backup (upgrade failure)
                string filename = Path.Combine(U.WorkPath, "Test.txt");
                StreamWriter writer = null;
                try
                {
                    // Creates the work folder if missing, so a first start can pass the probe.
                    Directory.CreateDirectory(U.WorkPath);
                    writer = File.CreateText(filename);
                    writer.Write("This is a test file.\r\nIs was created during the start process of WebDataMover.\r\nThis file will be deleted.\r\nIf this file exists it is an error!!!");
                    writer.Close();
                    // Nulling after Close means the finally only closes the writer when Write
                    // threw.
                    writer = null;
                }
                catch(Exception x)
                {
                    U.Log("create/write probe failed!", x);
                    return false;
                }
                finally
                {
                    if (writer != null) writer.Close();
                }
                StreamReader reader = null;
                try
                {
                    reader = File.OpenText(filename);
                    // One character is enough to prove the file can be opened and read.
                    reader.Read(); // reads the first char
                    reader.Close();
                    reader = null;
                }
                catch(Exception x)
                {
                    U.Log("open/read probe failed!", x);
                    return false;
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
                try
                {
                    File.Delete(filename);
                }
                catch(Exception x)
                {
                    U.Log("delete probe failed!", x);
                    return false;
                }
                return true;
            }
            catch(Exception x)
            {
                U.Log("Could not start service!", x);
                return false;
            }
        }
    }
    /// <summary>
    /// Service host whose reader is rebuilt on every start and continue, and only stopped, never
    /// reused, on stop, pause and shutdown.
    /// </summary>
    public class Service : ServiceBase
    {
        /// <summary>
        /// Set in OnStart and never reset in this class.
        /// </summary>
        public static bool Started = false;

        public const string Name = "WebDataMover";

        private HttpReader HttpReader;

        public Service()
        {
            InitializeComponent();
        }

        /// <summary>
        /// AutoLog off keeps the base class from writing its own event log entries, and this class
        /// logs through U.Log instead. CanPauseAndContinue and CanShutdown make the service control
        /// manager call OnPause/OnContinue and OnShutdown.
        /// </summary>
        private void InitializeComponent()
        {
            AutoLog = false;
            CanPauseAndContinue = true;
            CanShutdown = true;
        }

        protected override void OnStart(string[] args)
        {
            Started = true;
            HttpReader = new HttpReader(U.Url, U.WorkPath, U.Username, U.Password);
            HttpReader.Start();
            U.Log("Service started.");
        }

        protected override void OnStop()
        {
            HttpReader.Stop();
            U.Log("Service stopped.");
        }

        /// <summary>
        /// Pausing stops the current reader. OnContinue replaces it with a new one.
        /// </summary>
        protected override void OnPause()
        {
            HttpReader.Stop();
            U.Log("Service paused.");
        }

        protected override void OnContinue()
        {
            HttpReader = new HttpReader(U.Url, U.WorkPath, U.Username, U.Password);
            HttpReader.Start();
            U.Log("Service resumed.");
        }

        protected override void OnShutdown()
        {
            HttpReader.Stop();
            U.Log("Service stopped (ShutDown).");
        }
    }
}
