/*
 * Setup window that installs, reinstalls, uninstalls, starts and stops the service. The
 * constructor loads stored values from the key returned by U.OpenKey, fills defaults and sets the
 * buttons by whether the service status can be read. Install checks settings with an echo request
 * on a worker thread, removes an earlier install, copies the executable, writes settings and an
 * uninstall entry, runs AssemblyInstaller and then starts the service. Uninstall stops the
 * service, sends an uninstall request in the background and calls U.UninstallMyself. Start and
 * stop poll the service status every 100 ms for up to 300 checks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace WDM
{
    public partial class Setup : Form
    {
        /// <summary>
        /// Decides whether Install first runs the uninstall path, and is set by the constructor's
        /// status check.
        /// </summary>
        private bool ServiceInstalled = false;
        /// <summary>
        /// Makes the executable copy happen at most once per window.
        /// </summary>
        private bool FileCopied = false;
        /// <summary>
        /// Written by the probe thread and read by the UI thread only after that thread has ended.
        /// </summary>
        private string ProbeError = null;

        public Setup()
        {
            InitializeComponent();
            Text = "WebDataMover (WDM) Setup " + U.VersionString;

            string error;
            // Null when the key can't be opened. All boxes then stay empty and the defaults below
            // apply. A missing value gives null through "as string", which a TextBox shows as "".
            var regKey = U.OpenKey(out error);
            if (regKey != null)
            {
                tbInstallPath.Text = regKey.GetValue("InstallPath") as string;
                tbWorkPath.Text = regKey.GetValue("WorkPath") as string;
                tbUrl.Text = regKey.GetValue("Url") as string;
                tbUsername.Text = regKey.GetValue("Username") as string;
                tbPassword.Text = regKey.GetValue("Password") as string;
                tbServiceUser.Text = regKey.GetValue("ServiceUser") as string;
                regKey.Close();
            }

            if (tbInstallPath.Text == "") tbInstallPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\WebDataMover";
            if (tbWorkPath.Text == "") tbWorkPath.Text = "C:\\Download\\UserData";
            // The designer default is checked. A stored service user unchecks it here, and the
            // CheckedChanged handler then enables the account boxes.
            cbLogonAsSystem.Checked = tbServiceUser.Text == "";
            // Also replaced when the stored URL still names the host tested here, not only when it
            // is empty.
            if (tbUrl.Text == "" || tbUrl.Text.ToLower().Contains("legacy-host.example")) tbUrl.Text = "https://wdm.service.example/WDM.aspx";

            var service = U.OpenService();
            // Reading Status throws when the service can't be queried, and the catch then
            // overrides the installed-looking captions set just before.
            try
            {
                ServiceInstalled = true;
                bInstall.Text = "Reinstall";
                bCancel.Text = "Close Window";
                bUninstall.Enabled = true;
                bStartStop.Enabled = true;
                if (service.Status == ServiceControllerStatus.Running) bStartStop.Text = "Stop Service"; else bStartStop.Text = "Start Service";
            }
            catch
            {
                ServiceInstalled = false;
                bInstall.Text = "Install";
                bCancel.Text = "Cancel";
                bUninstall.Enabled = false;
                bStartStop.Enabled = false;
            }
            finally
            {
                service.Close();
            }
        }

        private void bInstallPath_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            dialog.SelectedPath = tbInstallPath.Text;
            dialog.ShowNewFolderButton = true;
            // The dialog result is ignored. On cancel SelectedPath keeps the preset text, so the
            // box is unchanged.
            dialog.ShowDialog(this);
            tbInstallPath.Text = dialog.SelectedPath;
        }

        private void bWorkPath_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            dialog.SelectedPath = tbWorkPath.Text;
            dialog.ShowNewFolderButton = true;
            dialog.ShowDialog(this);
            tbWorkPath.Text = dialog.SelectedPath;
        }

        private void cbLogonAsSystem_CheckedChanged(object sender, EventArgs e)
        {
            tbServiceUser.Enabled = !cbLogonAsSystem.Checked;
            tbServicePass.Enabled = !cbLogonAsSystem.Checked;
        }

        private void bInstall_Click(object sender, EventArgs e)
        {
            string error;
            // Creating the key first shows a registry failure before anything is probed or copied.
            // It is closed at once and reopened when settings are written.
            var regKey = U.CreateKey(out error);
            if (regKey == null)
            {
                MessageBox.Show(this, "creation of\r\n'HKLM\\\\Software\\\\ExampleVendor\\\\WebDataMover'\r\nfailed!\r\nerror: " + error);
                return;
            }
            regKey.Close();

            U.DeleteOnExit = false;
            Cursor = Cursors.WaitCursor;
            // The form is disabled while the probe thread runs. The DoEvents loop keeps the window
            // painting, checking every 100 ms.
            Enabled = false;
            try
            {
                // make a connection to check the settings
                var thread = new Thread(ProbeConnection);
                thread.Start();
                while (thread.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                // A non-null ProbeError aborts before any registry value, file or service is
                // touched, and the UI is restored.
                if (ProbeError != null)
                {
                    MessageBox.Show(this, "Connection probe failed!\r\n" + ProbeError, "WebDataMover", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Enabled = true;
                    Cursor = Cursors.Default;
                    return;
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(this, "Connection probe failed!\r\n" + x.Message, "WebDataMover", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Enabled = true;
                Cursor = Cursors.Default;
                return;
            }

            try
            {
                // uninstall old service
                if(ServiceInstalled) bUninstall_Click(sender, e);
                U.OpenLog();
                // Set again because the nested uninstall restores Enabled to the value it saw on
                // entry.
                Enabled = false;
                U.DeleteOnExit = false; // file exists now 
                string filename = Path.Combine(tbInstallPath.Text, "WebDataMover.exe");
                // For example "...\WebDataMover.exe" gives "...\WebDataMover.chk".
                string checkFile = Path.ChangeExtension(filename, ".chk");
                if (File.Exists(checkFile)) File.Delete(checkFile);

                // copy tyself if we are not runnung from the install path ... this is from the setup wizard
                if (!FileCopied && !U.PathEqual(U.FullPath, filename))
                {
                    // Set before copying, so later Install clicks in this window skip the copy.
                    FileCopied = true;
                    Directory.CreateDirectory(tbInstallPath.Text);
                    File.Copy(U.FullPath, filename, true);
                }

                // store settings
                regKey = U.CreateKey(out error);
                regKey.SetValue("InstallPath", tbInstallPath.Text);
                regKey.SetValue("WorkPath", tbWorkPath.Text);
                // DeleteValue with false does not throw when the value is absent. Choosing the
                // system account clears a stored user, which makes the constructor check the box
                // next time.
                if (cbLogonAsSystem.Checked) regKey.DeleteValue("ServiceUser", false); else regKey.SetValue("ServiceUser", tbServiceUser.Text);
                regKey.SetValue("Url", tbUrl.Text);
                regKey.SetValue("Username", tbUsername.Text);
                regKey.SetValue("Password", tbPassword.Text);
                regKey.Close();

                // The UninstallString runs the installed copy with "-i", which Main sends to
                // U.RunInstall.
                regKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\WebDataMover");
                regKey.SetValue("DisplayName", "WebDataMover Service");
                regKey.SetValue("InstallLocation", tbInstallPath.Text);
                regKey.SetValue("UninstallString", "\"" + filename + "\" -i");

                // read new settings
                U.ReadVars();

                // install service
                if (cbLogonAsSystem.Checked)
                {
                    // These are process-level variables. Clearing them keeps account values from
                    // an earlier click from carrying over.
                    Environment.SetEnvironmentVariable("Username", null);
                    Environment.SetEnvironmentVariable("Password", null);
                }
                else
                {
                    Environment.SetEnvironmentVariable("Username", tbServiceUser.Text);
                    Environment.SetEnvironmentVariable("Password", tbServicePass.Text);
                }
                var savedState = new Hashtable();
                // Installs from the copied executable in the install folder, not from the running
                // file.
                var installer = new AssemblyInstaller(filename, null);
                installer.Install(savedState);
                ServiceInstalled = true;
                U.Log("Service installed!");
                bInstall.Text = "Reinstall";
                bCancel.Text = "Close Window";
                bUninstall.Enabled = true;

                // startup service
                StartService();
                // Enabled only after StartService returns. If it throws, the catch below reports
                // the error instead.
                bStartStop.Enabled = true;
            }
            catch (Exception x)
            {
                U.AppLog(x);
                MessageBox.Show(this, "Can't install/start service!\r\nCheck the Event Log\r\n" + x.Message, "WebDataMover", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Closes the Uninstall key, which is still open after its values are written.
            if(regKey != null) regKey.Close();
            Cursor = Cursors.Default;
            Enabled = true;
        }

        /// <summary>
        /// Sends an Echo command with a fixed alphabet payload using the values from the text
        /// boxes. An "Error" response header or any exception becomes ProbeError. Resetting it
        /// first stops a stale error from blocking a retry.
        /// </summary>
        private void ProbeConnection() // thread
        {
            ProbeError = null;
            try
            {
                XmlWriter writer;
                var request = new HttpReader(tbUrl.Text, tbWorkPath.Text, tbUsername.Text, tbPassword.Text).CreateRequest(out writer);
                request.Headers["WDM-Command"] = "Echo";
                writer.WriteStartElement("Echo");
                writer.WriteCData("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
                writer.WriteEndElement();
                writer.Close();
                var response = request.GetResponse();
                string error = response.Headers["Error"];
                response.Close();
                if (error != null) ProbeError = error;
            }
            catch (Exception x)
            {
                ProbeError = x.Message;
            }
        }

        /// <summary>
        /// Uses the stored settings rather than the text boxes. Every failure is swallowed, so the
        /// request is best effort only.
        /// </summary>
        private void SendUninstall() // thread
        {
            try
            {
                XmlWriter writer;
                var request = new HttpReader(U.Url, U.WorkPath, U.Username, U.Password).CreateRequest(out writer);
                request.Headers["WDM-Command"] = "Uninstall";
                writer.Close();
                request.GetResponse().Close();
            }
            catch
            { }
        }

        private void bUninstall_Click(object sender, EventArgs e)
        {
            // uninstall old stuff
            Cursor = Cursors.WaitCursor;
            // Saved so that a call from Install, which has already disabled the form, leaves it
            // disabled.
            var currentEnabled = Enabled;
            Enabled = false;
            try
            {
                StopService();
                // The thread is not waited for, so U.UninstallMyself runs right away.
                new Thread(SendUninstall).Start();
                U.UninstallMyself();
                // Captions change only after success. On failure the previous state stays.
                ServiceInstalled = false;
                bInstall.Text = "Install";
                bUninstall.Enabled = false;
                bStartStop.Enabled = false;
            } catch (Exception x)
            {
                U.AppLog(x);
                MessageBox.Show(this, "Can't stop/uninstall service!\r\nCheck the Event Log\r\n" + x.Message, "WebDataMover", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor = Cursors.Default;
            Enabled = currentEnabled;
        }

        private void bStartStop_Click(object sender, EventArgs e)
        {
            try
            {
                // The action follows the caption: text starting with "Start" starts the service,
                // and any other text stops it.
                if (bStartStop.Text.StartsWith("Start")) StartService(); else StopService();
            }
            catch (Exception x)
            {
                bStartStop.Enabled = false;
                U.AppLog(x);
                MessageBox.Show(this, x.Message, "WebDataMover", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void StartService()
        {
            var service = U.OpenService();
            Cursor = Cursors.WaitCursor;
            bool currentEnabled = Enabled;
            Enabled = false;
            try
            {
                service.Start();
                // Each pass checks once and then sleeps 100 ms. If the service is still pending on
                // the 300th check, about 30 s in, it throws. It also throws at once when the
                // status leaves StartPending without reaching Running.
                int waitCount = 1;
                while (true)
                {
                    service.Refresh();
                    if (service.Status == ServiceControllerStatus.Running) break;
                    Application.DoEvents();
                    if (waitCount == 300 || service.Status != ServiceControllerStatus.StartPending) throw new Exception("Can't start service!");
                    Thread.Sleep(100);
                    waitCount++;
                }
                // Reached only on success. An exception passes to the caller after the finally
                // restores the cursor and Enabled.
                bStartStop.Enabled = true;
                bStartStop.Text = "Stop Service";
                return;
            }
            finally
            {
                service.Close();
                Cursor = Cursors.Default;
                Enabled = currentEnabled;
            }
        }
        private void StopService()
        {
            var service = U.OpenService();
            Cursor = Cursors.WaitCursor;
            bool currentEnabled = Enabled;
            Enabled = false;
            try
            {
                // A service that can't be stopped, for example one not running, is treated as
                // stopped and offered for start.
                if (!service.CanStop)
                {
                    bStartStop.Enabled = true;
                    bStartStop.Text = "Start Service";
                    return;
                }
                service.Stop();
                int waitCount = 1;
                while (true)
                {
                    service.Refresh();
                    if (service.Status == ServiceControllerStatus.Stopped) break;
                    Application.DoEvents();
                    // Same limit as StartService: 300 checks, or failure at once when the status
                    // leaves StopPending without reaching Stopped.
                    if (waitCount == 300 || service.Status != ServiceControllerStatus.StopPending) throw new Exception("Can't stop service!");
                    Thread.Sleep(100);
                    waitCount++;
                }
                bStartStop.Enabled = true;
                bStartStop.Text = "Start Service";
            }
            finally
            {
                service.Close();
                Cursor = Cursors.Default;
                Enabled = currentEnabled;
            }
        }
    }
}
