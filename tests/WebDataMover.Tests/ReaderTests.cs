/*
 * Exercises HttpReader against WdmServer and against a hand-made listener, and runs the program
 * both as a console process and under mono-service. The tests check four things: files arrive in
 * the work path, server errors reach the log, a name outside the work path is not written, and a
 * service whose work path cannot be created exits. Each test uses fresh folders from Machine.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace WDM.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void ConsoleModeMovesTheGroupsFilesRoundByRound()
        {
            string root = Machine.Folder("root"), work = Machine.Folder("work");
            // The child mono process inherits MONO_REGISTRY_PATH from Machine's static
            // constructor, so it reads these stored settings.
            Machine.StoreSettings(Machine.Folder("install"), work, Machine.StartServer(root, "a.txt", "sub/b.txt"), "pw");
            string waiting = Path.Combine(root, "g");

            using (var console = Process.Start(new ProcessStartInfo("mono", "\"" + U.FullPath + "\" -c") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // The group's folder becoming empty means every file was read and then
                    // deleted.
                    Assert.True(Machine.WaitFor(() => Directory.GetFiles(waiting, "*", SearchOption.AllDirectories).Length == 0, 30));
                    Assert.Equal("a.txt", File.ReadAllText(Path.Combine(work, "a.txt")));
                    Assert.Equal("sub/b.txt", File.ReadAllText(Path.Combine(work, "sub", "b.txt")));

                    // a file put there later arrives on a later round
                    File.WriteAllText(Path.Combine(waiting, "c.txt"), "C");
                    // After the first drain, the reader polls every 5 s, so c.txt arrives after at
                    // most about one wait.
                    Assert.True(Machine.WaitFor(() => File.Exists(Path.Combine(work, "c.txt")), 30));
                }
                finally
                {
                    // The process is killed in finally, so a failed assert does not leave it
                    // running.
                    console.Kill();
                }
            }
        }

        [Fact]
        public void WrongPasswordLogsTheServersErrorAndMovesNothing()
        {
            string root = Machine.Folder("root"), work = Machine.Folder("work");
            string url = Machine.StartServer(root, "a.txt");
            string log = Machine.OpenLog();

            // With a wrong password, the server answers with an Error header, GetResponse throws,
            // and Run logs "Reading from ... failed!" followed by the message.
            var reader = new HttpReader(url, work, "g", "wrong");
            reader.Start();
            // Machine.OpenLog set U's log file in this process, and HttpReader logs through U.
            Assert.True(Machine.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("wrong group or password"), 30));
            reader.Stop();

            // The file stays on the server because Delete is never sent after the failed Read.
            Assert.True(File.Exists(Path.Combine(root, "g", "a.txt")));
            Assert.Empty(Directory.GetFileSystemEntries(work));
        }

        [Fact]
        public void AFileNameOutsideTheWorkPathIsNotWritten()
        {
            string work = Machine.Folder("work");
            // For work ".../work-abc", outside is ".../outside-work-abc", which the listener names
            // as "../outside-work-abc".
            string outside = Path.Combine(Path.GetDirectoryName(work), "outside-" + Path.GetFileName(work));
            string log = Machine.OpenLog();
            // a server that names every file it sends from the work path's parent folder
            string url = Machine.LoopbackUrl();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // Every request gets this same header and an empty body, with no
                    // authentication required.
                    context.Response.Headers["FileName"] = "../" + Path.GetFileName(outside);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();

            var reader = new HttpReader(url, work, "g", "pw");
            reader.Start();
            // The wait accepts either outcome, so a written file fails the test at once instead of
            // after the timeout.
            Assert.True(Machine.WaitFor(() => File.Exists(outside) || File.Exists(log) && File.ReadAllText(log).Contains("failed!"), 30));
            reader.Stop();

            Assert.False(File.Exists(outside));
            // The path check throws before Directory.CreateDirectory, so no subfolder appears
            // either.
            Assert.Empty(Directory.GetFileSystemEntries(work));
        }

        [Fact]
        public void ServiceDoesNotRunWithAWorkPathThatCannotBeWritten()
        {
            string install = Machine.Folder("install");
            string image = Path.Combine(install, "WebDataMover.exe");
            File.Copy(U.FullPath, image);
            string file = Path.Combine(install, "file");
            File.WriteAllText(file, "");
            File.WriteAllText(Path.Combine(install, "WebDataMover.007"), "from an earlier start");
            // The work path lies under a regular file, such as ".../install/file/work", so it can
            // never be created.
            Machine.StoreSettings(install, Path.Combine(file, "work"), "http://127.0.0.1/WDM.aspx", "pw");

            // The service gets its own lock file in a fresh folder, apart from Machine.LockFile.
            using (var service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:" + Machine.Folder("lock") + "/lock \"" + image + "\"") { UseShellExecute = false }))
            {
                // The service must exit on its own within 30 s.
                Assert.True(service.WaitForExit(30000));
            }

            string log = File.ReadAllText(Path.Combine(install, "WebDataMover.log"));
            Assert.Contains("create/write probe failed!", log);
            Assert.DoesNotContain("Service started.", log);
            // Main deleted the earlier backup, Probe made a new one
            Assert.Equal(new[] { Path.Combine(install, "WebDataMover.000") }, Directory.GetFiles(install, "*.0??"));
        }
    }
}
