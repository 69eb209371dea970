/*
 * Static helpers that each build a fresh IniFile on a fixed file under the user's roaming
 * application data folder, load it, and act on one key. SaveKey and DeleteKey write the whole file
 * back, so every call rereads the file and nothing is cached between calls.
 */
using System;

namespace EvriRio
{
    public class LocalStorage
    {
        public static void SaveKey(string keyname, string value)
        {
            IniFile storage = new IniFile(getFilePath());
            storage.Load();
            storage.SetKey(keyname, value);
            storage.Save();
        }

        public static string LoadKey(string keyname, string defaultValue)
        {
            IniFile storage = new IniFile(getFilePath());
            storage.Load();
            return storage.GetKey(keyname, defaultValue);
        }

        public static bool KeyExists(string keyname)
        {
            IniFile storage = new IniFile(getFilePath());
            storage.Load();
            return storage.KeyExists(keyname);
        }

        public static void DeleteKey(string keyname)
        {
            IniFile storage = new IniFile(getFilePath());
            storage.Load();
            storage.DeleteKey(keyname);
            storage.Save();
        }

        protected static string getFilePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Birchwood Software House\\Quarofen.ini";
        }
    }
}
