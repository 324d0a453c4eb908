/*
 * Checks that settings stored through Machine come back through U's static properties, and that
 * repeated image moves leave distinct backups. Both tests change shared static state.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace WDM.Tests
{
    public class UTests
    {
        [Fact]
        public void SettingsAreReadBackFromTheKey()
        {
            Machine.StoreSettings("/opt/wdm", "/srv/work", "http://127.0.0.1:1/WDM.aspx/", "pw");
            // The username comes back as "g" even though StoreSettings is given none.
            U.ReadVars();
            Assert.Equal(new[] { "/opt/wdm", "/srv/work", "http://127.0.0.1:1/WDM.aspx/", "g", "pw" }, new[] { U.InstallPath, U.WorkPath, U.Url, U.Username, U.Password });

            // before any install the install path is the program's own folder
            string error;
            var regKey = U.CreateKey(out error);
            // Only InstallPath is removed, so the next read must fall back for it alone.
            regKey.DeleteValue("InstallPath");
            regKey.Close();
            U.ReadVars();
            Assert.Equal(Path.GetDirectoryName(U.FullPath), U.InstallPath);
        }

        [Fact]
        public void ImageBackupTakesAFreeNameThatMainsCleanUpMatches()
        {
            string folder = Machine.Folder("image"), image = U.FullPath;
            // FullPath points into a scratch folder, so the moves touch no real program file.
            U.FullPath = Path.Combine(folder, "WebDataMover.exe");
            try
            {
                File.WriteAllText(U.FullPath, "1");
                string first = U.MoveMyImage();
                File.WriteAllText(U.FullPath, "2");
                string second = U.MoveMyImage();

                Assert.False(File.Exists(U.FullPath));
                Assert.Equal("1", File.ReadAllText(first));
                // After sorting, the first backup's name must sort before the second's.
                Assert.Equal(new[] { first, second }, Directory.GetFiles(folder, "*.0??").OrderBy(name => name));
            }
            finally
            {
                // FullPath is static, so it is restored even when an assertion fails.
                U.FullPath = image;
            }
        }
    }
}
