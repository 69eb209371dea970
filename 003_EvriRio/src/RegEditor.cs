/*
 * Stores string settings as registry values under HKEY_CURRENT_USER\Software, then a fixed vendor
 * subkey, then a subkey per appName. SaveSetting and DeleteSetting create any missing key on that
 * path. LoadSetting creates only Software and returns the default when a lower key or the value is
 * missing. SettingExists opens keys read-only and creates nothing.
 */
using Microsoft.Win32;

namespace EvriRio
{
    public class RegEditor
    {
        public static void SaveSetting(string appName, string key, string value)
        {
            RegistryKey HKCU = Registry.CurrentUser.OpenSubKey("Software", true);
            if (HKCU == null)
            {
                HKCU = Registry.CurrentUser.CreateSubKey("Software");
            }

            RegistryKey HKCU_Company = HKCU.OpenSubKey("Birchwood", true);
            if (HKCU_Company == null)
            {
                HKCU_Company = HKCU.CreateSubKey("Birchwood");
            }

            RegistryKey HKCU_AppName = HKCU_Company.OpenSubKey(appName, true);
            if (HKCU_AppName == null)
            {
                HKCU_AppName = HKCU_Company.CreateSubKey(appName);
            }

            // Passing a string stores a string value, replacing any existing value of that name.
            HKCU_AppName.SetValue(key, value);
        }
        
        public static string LoadSetting(string appName, string key, string defaultValue)
        {
            RegistryKey HKCU = Registry.CurrentUser.OpenSubKey("Software", true);
            if (HKCU == null)
            {
                HKCU = Registry.CurrentUser.CreateSubKey("Software");
            }

            RegistryKey HKCU_Company = HKCU.OpenSubKey("Birchwood", true);
            if (HKCU_Company == null)
            {
                return defaultValue;
            }

            RegistryKey HKCU_AppName = HKCU_Company.OpenSubKey(appName, true);
            if (HKCU_AppName == null)
            {
                return defaultValue;
            }

            object value = HKCU_AppName.GetValue(key, defaultValue);
            // GetValue returns defaultValue when the value is absent; a value of another kind,
            // such as a DWORD, makes this cast throw InvalidCastException.
            return (string)value;
        }

        public static bool SettingExists(string appName, string key)
        {
            RegistryKey HKCU = Registry.CurrentUser.OpenSubKey("Software");
            if (HKCU == null)
            {
                return false;
            }

            RegistryKey HKCU_Company = HKCU.OpenSubKey("Birchwood");
            if (HKCU_Company == null)
            {
                return false;
            }

            RegistryKey HKCU_AppName = HKCU_Company.OpenSubKey(appName);
            if (HKCU_AppName == null)
            {
                return false;
            }

            // Only the value's presence is tested, so an empty string still counts as existing.
            return HKCU_AppName.GetValue(key, null) != null;
        }

        public static void DeleteSetting(string appName, string key)
        {
            RegistryKey HKCU = Registry.CurrentUser.OpenSubKey("Software", true);
            if (HKCU == null)
            {
                HKCU = Registry.CurrentUser.CreateSubKey("Software");
            }

            RegistryKey HKCU_Company = HKCU.OpenSubKey("Birchwood", true);
            if (HKCU_Company == null)
            {
                HKCU_Company = HKCU.CreateSubKey("Birchwood");
            }

            RegistryKey HKCU_AppName = HKCU_Company.OpenSubKey(appName, true);
            if (HKCU_AppName == null)
            {
                HKCU_AppName = HKCU_Company.CreateSubKey(appName);
            }

            // Passing false means a missing value is ignored instead of throwing.
            HKCU_AppName.DeleteValue(key, false);
        }
    }
}
