using InstallationManager;
using Xunit;

namespace UnifiedTools.Tests
{
    public class InstallationProductTests
    {
        private const string Key = @"Software\Zalrevel Medical\Tests\Product";

        private static UpdaterBasedInstallationProductInfo Installed(string installPath, string version)
        {
            TestFolders.SetMachineValue(Key, "InstallDir", installPath);
            TestFolders.SetMachineValue(Key, "DisplayVersion", version);
            return new UpdaterBasedInstallationProductInfo("Product", Key,
                @"HKEY_LOCAL_MACHINE\" + Key, "DisplayVersion", @"HKEY_LOCAL_MACHINE\" + Key, "InstallDir");
        }

        [Fact]
        public void ConstructorReadsFolderAndVersionFromTheRegistry()
        {
            string folder = TestFolders.New();

            UpdaterBasedInstallationProductInfo product = Installed(folder, "1.2.3");

            Assert.True(product.Installed);
            Assert.Equal(folder, product.InstallPath);
            Assert.Equal("1.2.3", product.Version);
        }

        [Fact]
        public void InitializeAutoUpdateReadsTheUpdaterUrls()
        {
            string folder = TestFolders.New();
            TestFolders.Write(folder, "Updater.txt", "downloadUrl=http://h/d/p.zip\nversionUrl=http://h/d/v.txt\ninfoURL=http://h/d/info.htm\nlaunch=app.exe minimized");
            UpdaterBasedInstallationProductInfo product = Installed(folder, "1.2.3");

            Assert.True(product.InitializeAutoUpdate());

            Assert.Equal("app.exe minimized", product.MainExecutable);
            Assert.StartsWith("http://h/d/p.zip?rnd=", product.GetUpdateDownloadURL(false, AutoUpdateURLHelper.AutoUpdateLocationEnum.Release));
            Assert.StartsWith("http://h/d/beta/v.txt?rnd=", product.GetUpdateVersionURL(false, AutoUpdateURLHelper.AutoUpdateLocationEnum.Beta));
            Assert.Equal("http://h/d/test/info.htm", product.GetUpdateInformationURL(AutoUpdateURLHelper.AutoUpdateLocationEnum.Beta, "test"));
        }

        [Fact]
        public void RndJoinsAnExistingQueryWithAnAmpersand()
        {
            string folder = TestFolders.New();
            TestFolders.Write(folder, "Updater.txt", "versionUrl=http://h/v.txt?x=1");
            UpdaterBasedInstallationProductInfo product = Installed(folder, "1.2.3");

            product.InitializeAutoUpdate();

            Assert.StartsWith("http://h/v.txt?x=1&rnd=", product.GetUpdateVersionURL(false, AutoUpdateURLHelper.AutoUpdateLocationEnum.Release));
        }
    }
}
