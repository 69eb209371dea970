/*
 * Keeps string settings in memory and maps them to a plain text file of "key = value" lines. Load
 * merges lines from the file into the dictionary without clearing it. Save rewrites the whole file
 * and creates its folder if needed. The accessors work on memory only, so changes reach disk only
 * through Save.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace EvriRio
{
    public class IniFile
    {
        private string filePath;
        private Dictionary<string, string> settings = new Dictionary<string, string>();

        #region initialization

        // constructor
        public IniFile(string filePath)
        {
            this.filePath = filePath;
        }

        #endregion

        #region methods

        // get key
        public string GetKey(string key, string defaultValue)
        {
            if (!settings.ContainsKey(key))
            {
                return defaultValue;
            }
            return settings[key];
        }

        // set key
        public void SetKey(string key, string value)
        {
            settings[key] = value;
        }

        // delete key
        public void DeleteKey(string key)
        {
            settings.Remove(key);
        }

        // key exists?
        public bool KeyExists(string key)
        {
            return settings.ContainsKey(key);
        }

        // load settings
        public void Load()
        {
            string[] lines;

            // try load inifile into a array of lines
            try
            {
                StreamReader reader = new StreamReader(filePath, Encoding.UTF8);
                // Splitting on '\r' and '\n' separately yields empty strings between CRLF pairs.
                // These have no '=' and are skipped below, as are section headers and any other
                // line without '='.
                lines = reader.ReadToEnd().Split(new char[] { '\r', '\n' });
                reader.Close();
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves the settings unchanged instead of failing.
                lines = new string[0];
            }

            // parse lines
            foreach (string line in lines)
            {
                if (line.IndexOf("=") != -1)
                {
                    // The limit of 2 cuts only at the first '=', so "url = a=b" gives key "url"
                    // and value "a=b". Both sides are trimmed, and a repeated key keeps its last
                    // value.
                    string[] tokens = line.Split(new char[] { '=' }, 2);
                    string key = tokens[0].Trim();
                    string value = tokens.Length == 2 ? tokens[1].Trim() : string.Empty;
                    settings[key] = value;
                }
            }
        }

        // save settings
        public void Save()
        {
            StringBuilder text = new StringBuilder();
            DirectoryInfo parentDirectory;

            // serialize dictionary into a string
            foreach (string key in settings.Keys)
            {
                text.Append(key);
                text.Append(" = ");
                text.Append(settings[key]);
                text.Append("\r\n");
            }

            // try create directories required for inifile
            parentDirectory = Directory.GetParent(filePath);
            if (!Directory.Exists(parentDirectory.FullName))
            {
                Directory.CreateDirectory(parentDirectory.FullName);
            }

            // save inifile
            StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8);
            // Lines without '=' that Load skipped are not kept, so Save drops them; WriteLine also
            // adds one more line break after the last "\r\n".
            writer.WriteLine(text.ToString());
            writer.Close();
        }

        #endregion
    }
}
