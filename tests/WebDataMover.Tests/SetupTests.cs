/*
 * Drives the Setup window through Machine.RunSetup. The first test checks that a failed connection
 * probe shows one message box and leaves neither a program file nor a service key. The second
 * installs with the right password, checks that the running service moves a file and answers pause
 * and continue signals, then stops, starts and uninstalls it. It also checks that closing the
 * window empties the install folder.
 */
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace WDM.Tests
{
    public class SetupTests
    {
        [Fact]
        public void FailedProbeInstallsNothing()
        {
            string install = Machine.Folder("install"), work = Machine.Folder("work");
            string url = Machine.StartServer(Machine.Folder("root"));
            // This removes any service key left by an earlier test, since all tests share one
            // registry; false ignores a key that is missing.
            Registry.LocalMachine.DeleteSubKeyTree(Machine.ServiceKeyName, false);
            string probeError = null;

            var boxes = Machine.RunSetup(setup =>
            {
                // a service not installed shows Install
                Assert.Equal("Install", Machine.Get<Button>(setup, "bInstall").Text);
                Assert.False(Machine.Get<Button>(setup, "bUninstall").Enabled);
                Assert.False(Machine.Get<Button>(setup, "bStartStop").Enabled);

                Machine.Fill(setup, install, work, url, "wrong");
                Machine.Click(setup, "bInstall_Click");
                // ProbeError is a private field of the window holding the server's message.
                probeError = Machine.Get<string>(setup, "ProbeError");
            });

            Assert.Equal("wrong group or password", probeError);
            // The box text is "Connection probe failed!", a CRLF and the server's error;
            // RunSetup's timer closed it.
            Assert.Equal(new[] { "Connection probe failed!\r\nwrong group or password" }, boxes);
            Assert.False(File.Exists(Path.Combine(install, "WebDataMover.exe")));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Machine.ServiceKeyName));
        }

        [Fact]
        public void InstalledServiceMovesFilesStopsStartsAndUninstalls()
        {
            string install = Machine.Folder("install"), work = Machine.Folder("work"), root = Machine.Folder("root");
            string url = Machine.StartServer(root, "a.txt");
            string log = Path.Combine(install, "WebDataMover.log");

            var boxes = Machine.RunSetup(setup =>
            {
                var bStartStop = Machine.Get<Button>(setup, "bStartStop");
                Machine.Fill(setup, install, work, url, "pw");
                Machine.Click(setup, "bInstall_Click");
                Assert.True(File.Exists(Path.Combine(install, "WebDataMover.exe")));
                // Install also started the service, which is why the button now offers Stop.
                Assert.Equal("Stop Service", bStartStop.Text);
                Assert.True(Machine.WaitFor(() => File.Exists(Path.Combine(work, "a.txt")), 30));

                // a new window reads the stored settings back and shows the running service
                using (var again = new Setup())
                {
                    Assert.Equal(url, Machine.Get<TextBox>(again, "tbUrl").Text);
                    Assert.Equal("Reinstall", Machine.Get<Button>(again, "bInstall").Text);
                    Assert.Equal("Stop Service", Machine.Get<Button>(again, "bStartStop").Text);
                }

                // pause and continue, as mono-service maps SIGUSR1 and SIGUSR2
                int pid = int.Parse(File.ReadAllText(Machine.LockFile).Trim());
                Machine.Kill("-USR1", pid);
                Assert.True(Machine.WaitFor(() => File.ReadAllText(log).Contains("Service paused."), 10));
                Machine.Kill("-USR2", pid);
                Assert.True(Machine.WaitFor(() => File.ReadAllText(log).Contains("Service resumed."), 10));

                Machine.Click(setup, "bStartStop_Click");
                Assert.Equal("Start Service", bStartStop.Text);
                // This is checked right after the click, so the old process must already have
                // ended by then.
                Assert.False(Directory.Exists("/proc/" + pid));
                Machine.Click(setup, "bStartStop_Click");
                Assert.Equal("Stop Service", bStartStop.Text);
                // The new pid is needed to check that uninstalling ends the restarted process.
                pid = int.Parse(File.ReadAllText(Machine.LockFile).Trim());

                Machine.Click(setup, "bUninstall_Click");
                Assert.Equal("Install", Machine.Get<Button>(setup, "bInstall").Text);
                Assert.False(Directory.Exists("/proc/" + pid));
                Assert.Null(Registry.LocalMachine.OpenSubKey(Machine.ServiceKeyName));
                Assert.Null(Registry.LocalMachine.OpenSubKey(U.KeyName));
            });

            // No message box was shown during the whole run.
            Assert.Empty(boxes);
            // closing the window deleted what the install left
            Assert.Empty(Directory.GetFiles(install));
        }
    }
}
