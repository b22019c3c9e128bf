using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// Tests share the registry folder, FileLocations.xml and environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnifiedTools.Tests
{
    internal static class TestFolders
    {
        // Mono keeps HKEY_LOCAL_MACHINE in the folder MONO_REGISTRY_PATH names, read at the first registry call.
        static TestFolders()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", New());
        }

        public static string New()
        {
            string folder = Path.Combine(Path.GetTempPath(), "UnifiedTools.Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string folder, string relativePath, string content)
        {
            string file = Path.Combine(folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        public static void SetMachineValue(string key, string name, string value)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                registryKey.SetValue(name, value);
            }
        }
    }
}
