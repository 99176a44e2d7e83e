using System;
using System.IO;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// SelveFen.Application (006): the folders the commands read and write their files in.
    /// </summary>
    public class ApplicationTests
    {
        [Fact]
        public void SettingsInstallAndTemporaryFolders()
        {
            // Per-user settings under %LOCALAPPDATA%\TALDEVIA Systems\SelveFen, created on demand.
            string settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TALDEVIA Systems", "SelveFen");
            Assert.Equal(settings, Application.GetSettingsDirectory());
            Assert.Equal(Path.Combine(settings, "Settings.xml"), Application.GetSettingsFileName());
            Assert.Equal(Path.Combine(settings, "Mapping.xml"), Application.GetMappingFileName());
            Assert.True(Application.CreateSettingPath());
            Assert.True(Directory.Exists(settings));

            // Shipped defaults and the command assemblies sit beside the add-in's assemblies, in
            // the folder they were loaded from, not in a test runner's shadow copy.
            string install = Application.GetInstallFilesDirectory();
            Assert.Equal(install, Application.AssemblyDirectory);
            Assert.True(File.Exists(Path.Combine(install, "SelveFen.Geometries.dll")));
            Assert.True(File.Exists(Path.Combine(install, Path.GetFileName(typeof(ApplicationTests).Assembly.Location))));

            // Every call gives a new, existing, empty folder.
            string first = Application.CreateTemporaryFolder();
            string second = Application.CreateTemporaryFolder();
            try
            {
                Assert.NotEqual(first, second);
                Assert.True(Directory.Exists(first) && Directory.GetFileSystemEntries(first).Length == 0);
            }
            finally
            {
                Directory.Delete(first, true);
                Directory.Delete(second, true);
            }
        }
    }
}
