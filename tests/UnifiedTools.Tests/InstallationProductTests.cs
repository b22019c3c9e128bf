/*
 * Checks how UpdaterBasedInstallationProductInfo learns about a product. Its constructor reads the
 * install folder and version from registry values written by TestFolders.SetMachineValue.
 * InitializeAutoUpdate then reads key=value lines from Updater.txt in that folder to set the
 * update URLs, the executable and registry overrides. The URL getters add a rnd query parameter to
 * the download and version URLs, and apply the beta folder rule of AutoUpdateURLHelper.
 */
using System.IO;
using InstallationManager;
using Xunit;

namespace UnifiedTools.Tests
{
    public class InstallationProductTests
    {
        /// <summary>
        /// The key is relative to HKEY_LOCAL_MACHINE. The helpers pass it with the hive prefix
        /// wherever the product reads through RegistryAccessor, and pass it bare as the main
        /// registry path.
        /// </summary>
        private const string Key = @"Software\Zalrevel Medical\Tests\Product";

        /// <summary>
        /// Maps the arguments onto the constructor: name, main key, version key, version value
        /// name, path key, and the fixed value name InstallDir for the folder.
        /// </summary>
        private static UpdaterBasedInstallationProductInfo Product(string mainRegPath, string pathRegPath, string versionRegPath, string versionRegValue)
        {
            return new UpdaterBasedInstallationProductInfo("Product", mainRegPath, versionRegPath, versionRegValue, pathRegPath, "InstallDir");
        }

        /// <summary>
        /// Writes both values under Key before construction, because the constructor reads them
        /// immediately.
        /// </summary>
        private static UpdaterBasedInstallationProductInfo Installed(string installPath, string version)
        {
            TestFolders.SetMachineValue(Key, "InstallDir", installPath);
            TestFolders.SetMachineValue(Key, "DisplayVersion", version);
            return Product(Key, @"HKEY_LOCAL_MACHINE\" + Key, @"HKEY_LOCAL_MACHINE\" + Key, "DisplayVersion");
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

        /// <summary>
        /// Updater.txt uses one key=value pair per line. The launch value becomes MainExecutable as
        /// written. The version URL under Beta gains a beta folder before its file name. The
        /// information URL gets no rnd parameter, and here it uses the custom beta folder test.
        /// </summary>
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

        /// <summary>
        /// When the URL already has a query, rnd joins it with an ampersand instead of a question
        /// mark.
        /// </summary>
        [Fact]
        public void RndJoinsAnExistingQueryWithAnAmpersand()
        {
            string folder = TestFolders.New();
            TestFolders.Write(folder, "Updater.txt", "versionUrl=http://h/v.txt?x=1");
            UpdaterBasedInstallationProductInfo product = Installed(folder, "1.2.3");

            product.InitializeAutoUpdate();

            Assert.StartsWith("http://h/v.txt?x=1&rnd=", product.GetUpdateVersionURL(false, AutoUpdateURLHelper.AutoUpdateLocationEnum.Release));
        }

        /// <summary>
        /// Three ways of giving the install folder. A value starting with @ names a folder under
        /// the ProgramFiles(x86) environment variable. A quoted value loses its quotes. A path to a
        /// file yields the folder that holds it. The environment variable is set for the whole
        /// process and is not restored.
        /// </summary>
        [Fact]
        public void InstallPathComesFromProgramFilesOrAQuotedOrFileValue()
        {
            string programFiles = TestFolders.New();
            string app = Path.Combine(programFiles, "App");
            Directory.CreateDirectory(app);
            System.Environment.SetEnvironmentVariable("ProgramFiles(x86)", programFiles);
            string folder = TestFolders.New();

            Assert.Equal(app, Product(Key, "@App", @"HKEY_LOCAL_MACHINE\" + Key, "DisplayVersion").InstallPath);
            Assert.Equal(folder, Installed("\"" + folder + "\"", "1.0").InstallPath);
            Assert.Equal(folder, Installed(Path.Combine(folder, "app.exe"), "1.0").InstallPath);
        }

        /// <summary>
        /// The form #ValueName:Text#Key searches the subkeys of Key for one whose ValueName equals
        /// Text, then reads the version value from that subkey; B matches, so the result is 2.0,
        /// not A's 1.0.
        /// </summary>
        [Fact]
        public void AHashVersionPathTakesTheSubkeyWhoseNameMatches()
        {
            const string uninstall = @"Software\Zalrevel Medical\Tests\Uninstall";
            TestFolders.SetMachineValue(uninstall + @"\A", "DisplayName", "Product A");
            TestFolders.SetMachineValue(uninstall + @"\A", "Version", "1.0");
            TestFolders.SetMachineValue(uninstall + @"\B", "DisplayName", "Product B");
            TestFolders.SetMachineValue(uninstall + @"\B", "Version", "2.0");
            TestFolders.SetMachineValue(Key, "InstallDir", TestFolders.New());

            Assert.Equal("2.0", Product(Key, @"HKEY_LOCAL_MACHINE\" + Key, @"#DisplayName:Product B#HKEY_LOCAL_MACHINE\" + uninstall, "Version").Version);
        }

        /// <summary>
        /// The first case has no second hash and no key part. The second names a version value that
        /// does not exist. Either one leaves Installed false.
        /// </summary>
        [Fact]
        public void AMalformedHashPathOrNoVersionLeavesItNotInstalled()
        {
            TestFolders.SetMachineValue(Key, "InstallDir", TestFolders.New());

            Assert.False(Product(Key, @"HKEY_LOCAL_MACHINE\" + Key, "#DisplayName", "Version").Installed);
            Assert.False(Product(Key, @"HKEY_LOCAL_MACHINE\" + Key, @"HKEY_LOCAL_MACHINE\" + Key, "NoSuchValue").Installed);
        }

        [Fact]
        public void InitializeAutoUpdateNeedsAnUpdaterFile()
        {
            Assert.False(Installed(TestFolders.New(), "1.0").InitializeAutoUpdate());
        }

        /// <summary>
        /// With no main registry path, regVersion in Updater.txt fills MainRegistryPath. Passing
        /// true to InitializeAutoUpdate turns the launch word minimized into configure.
        /// </summary>
        [Fact]
        public void RegVersionAloneGivesRegMainAndConfigureReplacesMinimized()
        {
            string folder = TestFolders.New();
            TestFolders.SetMachineValue(Key, "InstallDir", folder);
            TestFolders.Write(folder, "Updater.txt", "regVersion=Software\\Other\nlaunch=app.exe minimized");
            UpdaterBasedInstallationProductInfo product = Product(null, @"HKEY_LOCAL_MACHINE\" + Key, @"HKEY_LOCAL_MACHINE\" + Key, "DisplayVersion");

            product.InitializeAutoUpdate(true);

            Assert.Equal(@"Software\Other", product.MainRegistryPath);
            Assert.Equal("app.exe configure", product.MainExecutable);
        }

        /// <summary>
        /// The version value name does not exist, so the constructor cannot mark the product
        /// installed. The outcome rests on DisplayVersion under the regMain key read by
        /// InitializeAutoUpdate: a leading v or a trailing dot still counts, a plain word does not.
        /// </summary>
        [Theory]
        [InlineData("v1.4", true)]
        [InlineData("2.1.", true)]
        [InlineData("none", false)]
        public void ADisplayVersionUnderRegMainMarksItInstalled(string displayVersion, bool installed)
        {
            const string other = @"Software\Zalrevel Medical\Tests\Other";
            string folder = TestFolders.New();
            TestFolders.SetMachineValue(Key, "InstallDir", folder);
            TestFolders.SetMachineValue(other, "DisplayVersion", displayVersion);
            TestFolders.Write(folder, "Updater.txt", "regMain=" + other);
            UpdaterBasedInstallationProductInfo product = Product(Key, @"HKEY_LOCAL_MACHINE\" + Key, @"HKEY_LOCAL_MACHINE\" + Key, "NoSuchValue");

            product.InitializeAutoUpdate();

            Assert.Equal(installed, product.Installed);
        }

        /// <summary>
        /// The argument order is version, information, download. The overridden URLs come back
        /// exactly as given, without a rnd parameter, and no Updater.txt is needed.
        /// </summary>
        [Fact]
        public void OverrideUpdateURLReplacesTheUrls()
        {
            UpdaterBasedInstallationProductInfo product = Installed(TestFolders.New(), "1.0");

            product.OverrideUpdateURL("http://o/v.txt", "http://o/i.htm", "http://o/p.zip");

            Assert.Equal("http://o/p.zip", product.GetUpdateDownloadURL(false, AutoUpdateURLHelper.AutoUpdateLocationEnum.Release));
            Assert.Equal("http://o/v.txt", product.GetUpdateVersionURL(false, AutoUpdateURLHelper.AutoUpdateLocationEnum.Release));
            Assert.Equal("http://o/i.htm", product.GetUpdateInformationURL(AutoUpdateURLHelper.AutoUpdateLocationEnum.Release));
        }
    }
}
