/*
 * Describes an installed product whose folder and version come from the Windows registry or a
 * Program Files subfolder, and whose update URLs come from an Updater.txt file plus the process
 * command line. The constructor resolves InstallPath first and reads Version only when that folder
 * exists, so Installed reflects both steps. InitializeAutoUpdate fills the update URL fields that
 * the Get…URL methods pass to AutoUpdateURLHelper.GetURL; before it runs they are empty strings.
 * OverrideUpdateURL sets the small-update and info URLs directly, but a later InitializeAutoUpdate
 * can replace them and always appends an rnd parameter.
 */
using InstallationManager;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Lleap.Common.Abstractions;
using UnifiedTools_CS;

namespace UnifiedTools {
	public class UpdaterBasedInstallationProductInfo : InstallationProductInfo
	{
		/// <summary>
		/// Folder holding Updater.txt, relative to InstallPath, or used on its own when InstallPath
		/// is null.
		/// </summary>
		string AutoUpdaterSubPath;
		private string PathRegistryPath { get; set; }
		private string PathRegValue { get; set; }
		private string VersionRegistryPath { get; set; }
		private string VersionRegValue { get; set; }

		public UpdaterBasedInstallationProductInfo()
		{

		}
		/// <summary>
		/// A path registry argument starting with "@" names a folder under Program Files; any other
		/// value is a registry key read through GetRegistryValue. The version argument is either a
		/// plain key or the "#Name:Value#Key" form handled below.
		/// </summary>
		public UpdaterBasedInstallationProductInfo(string aName, 
					string aMainRegPath, 
				string aVersionRegPath, string aVersionRegValue,
				string aPathRegPath, string aPathRegValue,
				List <InstallationEnum> aSubInstallers = null, string aPathToUpdaterFile = null,
				string aRelativePathToExecutable = null) :
			this()
		{

			// A null sub-installer list is replaced with an empty one, so SubInstallers is never
			// null after this constructor.
			if (aSubInstallers != null) {
				this.SubInstallers = aSubInstallers;
			}
			else {
				this.SubInstallers = new List<InstallationEnum>();
			}


			AutoUpdaterSubPath = aPathToUpdaterFile;
			ProductName = aName;
			PathRegistryPath = aPathRegPath;
			VersionRegistryPath = aVersionRegPath;
			PathRegValue = aPathRegValue;
			VersionRegValue = aVersionRegValue;
			MainRegistryPath = aMainRegPath;
			MainExecutableRelativeInstallPath = aRelativePathToExecutable;
			try {
				if (PathRegistryPath != null) {
					if (PathRegistryPath.StartsWith("@")) {


						// For example "@Tools\App" is joined to the x86 Program Files folder; if
						// that folder is missing, the same relative path under
						// SpecialFolder.ProgramFiles is used instead, whether or not it exists.
						InstallPath = System.IO.Path.Combine(ProgramFilesx86(), PathRegistryPath.Substring(1));
						if (!System.IO.Directory.Exists(InstallPath)) {
							InstallPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), PathRegistryPath.Substring(1));
						}
					}
					else {
						InstallPath = GetRegistryValue(PathRegistryPath, PathRegValue);
						// A quoted registry value such as "\"C:\\App\"" loses both quotes so the
						// Directory.Exists check below can match it.
						if (!string.IsNullOrEmpty(InstallPath) && InstallPath.StartsWith("\"") && InstallPath.EndsWith("\"")) {
							InstallPath = InstallPath.Substring(1, InstallPath.Length - 2);
						}
						if (!string.IsNullOrEmpty(InstallPath) && !System.IO.Directory.Exists(InstallPath)) {
							//Some registry entries point to a file rather than a folder.
							InstallPath = System.IO.Path.GetDirectoryName(InstallPath);
						}
					}
				}
			}
			catch (Exception) {
			}
			// Here Installed only means the folder exists; it is recomputed below from the
			// version, and any exception in the lookup above leaves it false unless InstallPath
			// already names a folder.
			Installed = InstallPath != null && InstallPath != "" && System.IO.Directory.Exists(InstallPath);

			if (Installed) {
				if (System.IO.File.Exists(InstallPath) && !System.IO.Directory.Exists(InstallPath)) {
					InstallPath = System.IO.Path.GetDirectoryName(InstallPath);
				}



				// Trace: "#DisplayName:My App#HKEY_LOCAL_MACHINE\Software\X\Uninstall" gives
				// registryName "DisplayName", registryValue "My App" and subRegPath
				// "Software\X\Uninstall" once the hive prefix is stripped.
				if (VersionRegistryPath.StartsWith("#")) {
					//#RegName:RegValue#RegPath#
					//Loop through the Uninstaller keys under VersionRegistryPath, find the one with RegName = RegValue, and then get the Version from that subkey.

					try {
						var registryAndKeys = VersionRegistryPath.Substring(1);
						// If ':' or '#' is missing, IndexOf returns -1 and Substring throws; the
						// outer catch then leaves Version unset, so Installed ends up false.
						var registryName = registryAndKeys.Substring(0, registryAndKeys.IndexOf(":")); //Something like DisplayName
						registryAndKeys = registryAndKeys.Substring(registryName.Length + 1);
						var registryValue = registryAndKeys.Substring(0, registryAndKeys.IndexOf('#'));
						//SubRegPath is the last bit
						registryAndKeys = registryAndKeys.Substring(registryValue.Length + 1);
						var subRegPath = registryAndKeys;
						//subRegPath starts with all the base schtuff
						if (subRegPath.StartsWith("HKEY_LOCAL_MACHINE\\")) {
							subRegPath = subRegPath.Substring("HKEY_LOCAL_MACHINE\\".Length);
						}
						// Subkeys are read-only and scanned in the order returned; the first whose
						// registryName value equals registryValue exactly (case-sensitive)
						// supplies Version from VersionRegValue.
						using (var rGroupKey = RegistryAccessor.LocalMachine.OpenSubKey(subRegPath, false))
						foreach (var sKeyName in rGroupKey.GetSubKeyNames()) {
							// A subkey that cannot be opened or whose value is not a string throws
							// inside the inner try and is skipped, so the scan continues.
							using (var subKey = rGroupKey.OpenSubKey(sKeyName, false))
							try {
								//Get the DisplayName from subKey
								var displayName = subKey.GetValue(registryName, null);
								if (displayName != null && ((string)displayName).Equals(registryValue)) {
									Version = (string)subKey.GetValue(VersionRegValue, null);
									break;
								}

							}
							catch (Exception) {
							}

						}

					}
					catch (Exception) {
					}
				}
				else {
					Version = GetRegistryValue(VersionRegistryPath, VersionRegValue);
				}
				// A product whose folder exists but whose version is null or empty counts as not
				// installed.
				Installed = Version != null && Version != "";
			}
		}

		private string updateURL = "";
		private string updateVersionURL = "";
		private string fullUpdaterURL = "";
		private string fullUpdaterVersionURL = "";

		private string title = "";
		private string regVersion = "";
		private string regMain = "";
		private string launch = "";
		private System.Version currentVersion = new System.Version("0.0.0.0");
		private string sCurrentVersion = "";
		private string icon = "";


		/// <summary>
		/// Only the small-update URLs and the info URL are replaced; the full-updater URLs keep
		/// their current values.
		/// </summary>
		public void OverrideUpdateURL(string version, string info, string payload)
		{
			updateURL = payload;
			updateVersionURL = version;
			infoURL = info;
		}

		private static string ProgramFilesx86()
		{
			// IntPtr.Size of 8 means a 64-bit process, and PROCESSOR_ARCHITEW6432 is set for a
			// 32-bit process on 64-bit Windows; either case reads ProgramFiles(x86), otherwise
			// ProgramFiles.
			if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
			{
				return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
			}

			return Environment.GetEnvironmentVariable("ProgramFiles");
		}

		/// <summary>
		/// Returns false without changing any field when no Updater.txt is found; otherwise parses
		/// its settings and the current version and returns true.
		/// </summary>
		public override bool InitializeAutoUpdate(bool startInConfigure = false)
		{
			var pathToAutoUpdaterURIFile = AutoUpdaterSubPath == null || InstallPath == null ? InstallPath : System.IO.Path.Combine (InstallPath, AutoUpdaterSubPath);
			if (pathToAutoUpdaterURIFile == null && AutoUpdaterSubPath != null) {
				pathToAutoUpdaterURIFile = AutoUpdaterSubPath;
			}

			if (pathToAutoUpdaterURIFile == null) {
				pathToAutoUpdaterURIFile = System.IO.Directory.GetCurrentDirectory();
			}
			if (pathToAutoUpdaterURIFile != null && System.IO.File.Exists(System.IO.Path.Combine(pathToAutoUpdaterURIFile, "./Updater.txt"))) {

				// File lines are queued before command-line arguments, so a key given in both
				// places ends with the command-line value because it is processed later.
				var fileContents = System.IO.File.ReadAllLines(System.IO.Path.Combine(pathToAutoUpdaterURIFile, "./Updater.txt"));
				var args = Environment.GetCommandLineArgs();
				List<string> argsToCheck = new List<string>();
				foreach (var fileVal in fileContents) {
					argsToCheck.Add(fileVal);
				}
				foreach (var argVal in args) {
					argsToCheck.Add(argVal);
				}

				foreach (var arg in argsToCheck) {
					// Prefixes match case-insensitively and everything after the first '=' is kept
					// as-is; entries with no known prefix are only traced.
					if (arg.StartsWith("versionUrl=", StringComparison.InvariantCultureIgnoreCase)) {
						updateVersionURL = arg.Substring("versionUrl=".Length);
					}
					else if (arg.StartsWith("downloadUrl=", StringComparison.InvariantCultureIgnoreCase)) {
						updateURL = arg.Substring("downloadUrl=".Length);
					}
					else if (arg.StartsWith("bigVersionUrl=", StringComparison.InvariantCultureIgnoreCase)) {
						fullUpdaterVersionURL = arg.Substring("bigVersionUrl=".Length);
					}
					else if (arg.StartsWith("bigDownloadUrl=", StringComparison.InvariantCultureIgnoreCase)) {
						fullUpdaterURL = arg.Substring("bigDownloadUrl=".Length);
					}

					else if (arg.StartsWith("title=", StringComparison.InvariantCultureIgnoreCase))
					{
						this.title = arg.Substring("title=".Length);
					}
					else if (arg.StartsWith("regVersion=", StringComparison.InvariantCultureIgnoreCase))
					{
						regVersion = arg.Substring("regVersion=".Length);
					}
					else if (arg.StartsWith("regMain=", StringComparison.InvariantCultureIgnoreCase))
					{
						regMain = arg.Substring("regMain=".Length);
					}
					else if (arg.StartsWith("launch=", StringComparison.InvariantCultureIgnoreCase))
					{
						launch = arg.Substring("launch=".Length);
					}
					else if (arg.StartsWith("icon=", StringComparison.InvariantCultureIgnoreCase))
					{
						icon = arg.Substring("icon=".Length);
					}
					else if (arg.StartsWith("infoURL=", StringComparison.InvariantCultureIgnoreCase))
					{
						infoURL = arg.Substring("infoURL=".Length);
					}
					System.Diagnostics.Trace.WriteLine($"UnifiedTools_CS InitializeAutoUpdate arg: {arg}");
				}
				Icon = icon;
				if (startInConfigure) {
					// Every case-sensitive "minimized" in the launch text becomes "configure",
					// e.g. "app.exe minimized" becomes "app.exe configure".
					launch = launch.Replace("minimized", "configure");
				}
				MainExecutable = launch;
				// A name or main registry path given to the constructor takes precedence over the
				// file's title= and regMain= values.
				if (ProductName == null) {
					ProductName = title;
				}
				// When only one of regVersion and regMain is given, both use it, so either lookup
				// below has a key.
				if (regVersion == "" && regMain != "") {
					regVersion = regMain;
				}
				if (regMain == "" && regVersion != "") {
					regMain = regVersion;
				}
				if (MainRegistryPath == null) {
					MainRegistryPath = regMain;
				}

				// A random rnd parameter is appended so caches and proxies never serve a stale
				// file; an existing query gets it after an '&', e.g. "a?x=1" becomes
				// "a?x=1&rnd=<guid>". An empty URL becomes "?rnd=<guid>".
				updateVersionURL = updateVersionURL + (updateVersionURL.Contains("?") ? "&" : "?") + "rnd=" + Guid.NewGuid().ToString();
				updateURL = updateURL + (updateURL.Contains("?") ? "&" : "?") + "rnd=" + Guid.NewGuid().ToString();

				fullUpdaterVersionURL = fullUpdaterVersionURL + (fullUpdaterVersionURL.Contains("?") ? "&" : "?") + "rnd=" + Guid.NewGuid().ToString();
				fullUpdaterURL = fullUpdaterURL + (fullUpdaterURL.Contains("?") ? "&" : "?") + "rnd=" + Guid.NewGuid().ToString();

				var rGroupKey = RegistryAccessor.LocalMachine.OpenSubKey(regMain, RegistryKeyPermissionCheck.ReadSubTree);

				// The default Version is 0.0; the comparison below uses it to tell whether the
				// "Version" value yielded a number.
				currentVersion = new System.Version();
				if (rGroupKey != null) {
					try {
						// The text is normalised before parsing: anything from '_' is dropped and
						// leading non-digits skipped, so "v2.1_beta" becomes "2.1". A missing
						// value or unparsable text throws and leaves currentVersion at 0.0.
						var checkingVersion = rGroupKey.GetValue("Version", null).ToString();

						sCurrentVersion = checkingVersion;
						if (checkingVersion.Trim().EndsWith(".")) {
							checkingVersion = checkingVersion.Trim() + "0\r\n";
						}
						if (checkingVersion.Contains("_")) {
							checkingVersion = checkingVersion.Substring(0, checkingVersion.IndexOf("_"));
						}
						var firstDigit = checkingVersion.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9'});
						currentVersion = new System.Version(checkingVersion.Substring(firstDigit));
					}
					catch (Exception) {
					}
					rGroupKey.Close();
				}

				if (currentVersion == new System.Version()) {
					// The fallback reads "DisplayVersion" from regVersion with the same
					// normalisation, and only a successful parse here sets Installed true; a
					// missing key throws and is caught.
					rGroupKey = RegistryAccessor.LocalMachine.OpenSubKey(regVersion, RegistryKeyPermissionCheck.ReadSubTree);
					try {
						var checkingVersion = rGroupKey.GetValue("DisplayVersion", null).ToString();
						sCurrentVersion = checkingVersion;
						if (checkingVersion.Trim().EndsWith(".")) {
							checkingVersion = checkingVersion.Trim() + "0\r\n";
						}
						if (checkingVersion.Contains("_")) {
							checkingVersion = checkingVersion.Substring(0, checkingVersion.IndexOf("_"));
						}
						var firstDigit = checkingVersion.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9'});
						currentVersion = new System.Version(checkingVersion.Substring(firstDigit));
						Installed = true;

					}
					catch (Exception) {
					}
					rGroupKey?.Close();

				}

				// True once Updater.txt has been read, even if neither registry lookup produced a
				// version.
				return true;
			}
			return false;
		}



		/// <summary>
		/// fullUpdate selects the bigDownloadUrl value instead of downloadUrl; both are empty until
		/// InitializeAutoUpdate or OverrideUpdateURL sets them.
		/// </summary>
		public override string GetUpdateDownloadURL(bool fullUpdate, AutoUpdateURLHelper.AutoUpdateLocationEnum location, string customBetaLocation = null)
		{
			string val = null;
			if (fullUpdate) {
				val = fullUpdaterURL;
			} else {
				val = updateURL;
			}

			return AutoUpdateURLHelper.GetURL(val, location, customBetaLocation);
		}
		public override string GetUpdateVersionURL(bool fullUpdate, AutoUpdateURLHelper.AutoUpdateLocationEnum location, string customBetaLocation = null)
		{
			string val = null;
			if (fullUpdate) {
				val = fullUpdaterVersionURL;
			} else {
				val = updateVersionURL;
			}

			return AutoUpdateURLHelper.GetURL(val, location, customBetaLocation);
		}
		/// <summary>
		/// Set by OverrideUpdateURL or an infoURL= entry; unlike the update URLs it gets no rnd
		/// parameter.
		/// </summary>
		string infoURL = "";
		public override string GetUpdateInformationURL(AutoUpdateURLHelper.AutoUpdateLocationEnum location, string customBetaLocation = null)
		{
			return AutoUpdateURLHelper.GetURL(infoURL, location, customBetaLocation);
		}

	}
}
