// Stand-in for the Windows service manager, which Mono lacks: its ServiceController, ServiceInstaller and
// ServiceProcessInstaller throw NotImplementedException, and its AssemblyInstaller installs nothing.
// Compiled into WebDataMover only when not building on Windows, in the place of those four types.
// A service is recorded as Windows does, under HKLM\SYSTEM\CurrentControlSet\Services\<name>, and runs
// under mono-service with the lock file <temp>/<name>.lock, which holds its pid.
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;

namespace System.Configuration.Install
{
    public class AssemblyInstaller : Installer
    {
        public AssemblyInstaller(string fileName, string[] commandLine)
        {
            string path = Path.GetFullPath(fileName);
            Context = new InstallContext();
            Context.Parameters["assemblypath"] = path;
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                var attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (attribute != null && attribute.RunInstaller) Installers.Add((Installer)Activator.CreateInstance(type));
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            Run(this, true);
        }

        public override void Uninstall(IDictionary savedState)
        {
            Run(this, false);
        }

        private void Run(Installer parent, bool install)
        {
            foreach (Installer installer in parent.Installers)
            {
                installer.Context = Context;
                // Install gets a fresh Hashtable and Uninstall gets null, and no state is saved,
                // committed or rolled back. The Windows AssemblyInstaller keeps an install state
                // file instead.
                if (install) installer.Install(new Hashtable()); else installer.Uninstall(null);
                Run(installer, install);
            }
        }
    }
}

namespace System.ServiceProcess
{
    public class ServiceProcessInstaller : System.Configuration.Install.Installer
    {
        public ServiceAccount Account { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// The password is kept but never recorded here: ServiceInstaller.Install writes only the
        /// user name as ObjectName, whereas the Windows installer hands the password to the service
        /// manager.
        /// </summary>
        public string Password { get; set; }
    }

    public class ServiceInstaller : System.Configuration.Install.Installer
    {
        public string ServiceName { get; set; }
        public ServiceStartMode StartType { get; set; }

        public override void Install(IDictionary stateSaver)
        {
            string account = "LocalSystem";
            foreach (var installer in Parent.Installers)
            {
                var processInstaller = installer as ServiceProcessInstaller;
                if (processInstaller != null && processInstaller.Account == ServiceAccount.User) account = processInstaller.Username;
            }
            using (var regKey = Registry.LocalMachine.CreateSubKey(ServiceController.KeyName + ServiceName))
            {
                regKey.SetValue("ImagePath", Context.Parameters["assemblypath"]);
                regKey.SetValue("ObjectName", account);
                regKey.SetValue("Start", (int)StartType);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            Registry.LocalMachine.DeleteSubKeyTree(ServiceController.KeyName + ServiceName);
        }
    }

    public class ServiceController
    {
        public const string KeyName = "SYSTEM\\CurrentControlSet\\Services\\";

        private readonly string Name;
        private Process Process; // the mono-service started here
        private bool Stopping = false;
        private ServiceControllerStatus? Current = null; // as Windows does, kept until Refresh()

        public ServiceController(string name)
        {
            Name = name;
        }

        private string LockFile
        {
            get { return Path.Combine(Path.GetTempPath(), Name + ".lock"); }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (Current == null)
                {
                    ImagePath(); // throws for a service that isn't recorded
                    if (RunningPid() != 0) Current = Stopping ? ServiceControllerStatus.StopPending : ServiceControllerStatus.Running;
                    else if (Process != null && !Process.HasExited) Current = Stopping ? ServiceControllerStatus.StopPending : ServiceControllerStatus.StartPending;
                    else Current = ServiceControllerStatus.Stopped;
                }
                return Current.Value;
            }
        }

        public bool CanStop
        {
            get { return Status == ServiceControllerStatus.Running; }
        }

        /// <summary>
        /// Unlike Windows, whose Start throws InvalidOperationException for a service that is
        /// already running, this Start launches another mono-service whatever the status.
        /// </summary>
        public void Start()
        {
            string image = ImagePath();
            Stopping = false;
            File.Delete(LockFile); // mono-service won't start while an old one names a live pid
            Process = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"exec mono-service --no-daemon -l:\\\"$0\\\" \\\"$1\\\" </dev/null >/dev/null 2>&1\" \"" + LockFile + "\" \"" + image + "\"") { UseShellExecute = false });
        }

        public void Stop()
        {
            int pid = RunningPid();
            if (pid == 0) throw new InvalidOperationException("Service " + Name + " is not running.");
            Stopping = true;
            Process.Start("kill", "-TERM " + pid).WaitForExit();
        }

        public void Refresh()
        {
            Current = null;
        }

        /// <summary>
        /// This does nothing here, while the Windows class releases its service manager handle.
        /// </summary>
        public void Close()
        {
        }

        private string ImagePath()
        {
            using (var regKey = Registry.LocalMachine.OpenSubKey(KeyName + Name))
            {
                if (regKey == null) throw new InvalidOperationException("Service " + Name + " was not found on computer.");
                return (string)regKey.GetValue("ImagePath");
            }
        }

        // the pid in the lock file while that mono-service lives, else 0
        private int RunningPid()
        {
            try
            {
                int pid = int.Parse(File.ReadAllText(LockFile).Trim());
                return File.ReadAllText("/proc/" + pid + "/cmdline").Contains("mono-service") ? pid : 0;
            }
            catch
            {
                return 0;
            }
        }
    }
}
