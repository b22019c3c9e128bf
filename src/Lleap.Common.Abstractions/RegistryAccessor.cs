using Microsoft.Win32;

namespace Lleap.Common.Abstractions
{
    /// <summary>
    /// Access to the machine registry, as Microsoft.Win32.Registry gives it.
    /// </summary>
    public static class RegistryAccessor
    {
        public static RegistryKey LocalMachine
        {
            get { return Registry.LocalMachine; }
        }

        /// <summary>
        /// keyName starts with its hive, e.g. HKEY_LOCAL_MACHINE\Software\...; null when the key is
        /// missing, defaultValue when only the value is.
        /// </summary>
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            return Registry.GetValue(keyName, valueName, defaultValue);
        }
    }
}
