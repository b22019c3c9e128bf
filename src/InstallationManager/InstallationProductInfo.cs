using System;
using System.Collections.Generic;
using Lleap.Common.Abstractions;

namespace InstallationManager
{
    /// <summary>
    /// What is known of one installed product: where it is, its version, and where its updates
    /// come from.
    /// </summary>
    public abstract class InstallationProductInfo
    {
        public string ProductName { get; set; }
        public string MainRegistryPath { get; set; }
        public string MainExecutableRelativeInstallPath { get; set; }
        public string MainExecutable { get; set; }
        public string InstallPath { get; set; }
        public string Version { get; set; }
        public string Icon { get; set; }
        public bool Installed { get; set; }
        public List<InstallationEnum> SubInstallers { get; set; }

        /// <summary>
        /// keyPath starts with its hive (HKEY_LOCAL_MACHINE\...). Gives the value as text, or null
        /// when the key or value is missing or can't be read.
        /// </summary>
        protected string GetRegistryValue(string keyPath, string valueName)
        {
            try
            {
                return RegistryAccessor.GetValue(keyPath, valueName, null)?.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the product's update settings; false when there are none.
        /// </summary>
        public abstract bool InitializeAutoUpdate(bool startInConfigure = false);

        public abstract string GetUpdateDownloadURL(bool fullUpdate, AutoUpdateURLHelper.AutoUpdateLocationEnum location, string customBetaLocation = null);

        public abstract string GetUpdateVersionURL(bool fullUpdate, AutoUpdateURLHelper.AutoUpdateLocationEnum location, string customBetaLocation = null);

        public abstract string GetUpdateInformationURL(AutoUpdateURLHelper.AutoUpdateLocationEnum location, string customBetaLocation = null);
    }
}
