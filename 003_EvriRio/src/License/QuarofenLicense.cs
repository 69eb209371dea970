/*
 * Holds licence data, including the serial number, company, dates, limits and feature flags, and
 * moves it to and from storage. Persisting goes through FastText: ToFastText and FromFastText map
 * each field to a key, and the serialized text is XOR-combined byte by byte with a constant key
 * string. The result is written raw to a file by Save and read back by Load, or rendered as hex by
 * ToHexString and read back by FromHexString. Load and FromHexString report any exception as
 * false, while Save lets exceptions escape.
 */
using System;
using System.IO;
using System.Text;

namespace EvriRio.License
{
    public class QuarofenLicense
    {
        const string license_filename = "EvriRio.dat";
        /// <summary>
        /// All four persistence methods share this key. Changing it means previously written files
        /// and hex strings no longer decode to the same text.
        /// </summary>
        const string encr_key = "QUAROFEN Windows Version";
        public int SerialNumber;
        public string Company = string.Empty;
        /// <summary>
        /// A new instance starts with both dates in the past and Expired set to true, so it counts
        /// as expired until data is loaded or copied in.
        /// </summary>
        public DateTime FirstExecution = new DateTime(2001, 1, 1);
        public DateTime Expires = new DateTime(2001, 1, 1);
        public bool Expired = true;
        public int MaxCompanies = 1;
        public int MaxUsers = 1;
        public bool Allow_EM = false;
        public bool Allow_Retail = false;
        public bool Allow_GL = false;
        public bool Allow_SX = false;
        public bool Special_Axiogr = false;
        public bool Special_ItemKavaBlanks = false;
        public bool Special_ManyWarehouses = false;
        public bool Special_Recipes = false;
        public bool Special_ItemCodes = false;
        public bool Special_Paragogi = false;
        public bool Special_ReportGenerator = false;
        public bool Special_WebServer = false;
        public bool Special_ImportsExports = false;
        public bool Special_ItemLots = false;
        public bool Special_ItemDimensions = false;
        public bool Special_Installations = false;
        public bool Special_WorkNotes = false;
        public bool Special_ItemSerialNumbers = false;

        /// <summary>
        /// Counts whole days from today to Expires, with both truncated to midnight. The result is
        /// 0 on the expiry day and negative afterwards, and the Expired flag is not consulted.
        /// </summary>
        public int RemainingDays
        {
            get
            {
                TimeSpan span = this.Expires.Date - DateTime.Today.Date;
                return span.Days;
            }
        }

        /// <summary>
        /// Copies every field one by one. A field added to the class must also be added here, in
        /// ToFastText and in FromFastText, or it will be lost on copy or save. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public void CopyFrom(QuarofenLicense that)
        {
            this.SerialNumber = that.SerialNumber;
            this.Company = that.Company;
            this.FirstExecution = that.FirstExecution;
            this.Expires = that.Expires;
            this.Expired = that.Expired;
            this.MaxCompanies = that.MaxCompanies;
            this.MaxUsers = that.MaxUsers;
            this.Allow_EM = that.Allow_EM;
            this.Allow_Retail = that.Allow_Retail;
            this.Allow_GL = that.Allow_GL;
            this.Allow_SX = that.Allow_SX;
            this.Special_Axiogr = that.Special_Axiogr;
            this.Special_ItemKavaBlanks = that.Special_ItemKavaBlanks;
            this.Special_ManyWarehouses = that.Special_ManyWarehouses;
            this.Special_Recipes = that.Special_Recipes;
            this.Special_ItemCodes = that.Special_ItemCodes;
            this.Special_Paragogi = that.Special_Paragogi;
            this.Special_ReportGenerator = that.Special_ReportGenerator;
            this.Special_WebServer = that.Special_WebServer;
            this.Special_ImportsExports = that.Special_ImportsExports;
            this.Special_ItemLots = that.Special_ItemLots;
            this.Special_ItemDimensions = that.Special_ItemDimensions;
            this.Special_Installations = that.Special_Installations;
            this.Special_WorkNotes = that.Special_WorkNotes;
            this.Special_ItemSerialNumbers = that.Special_ItemSerialNumbers;
        }

        /// <summary>
        /// Only the Special_* flags are reachable here. Any enum value not listed returns false, as
        /// do the Allow_* flags and limits, which are never consulted.
        /// </summary>
        public bool IsSpecialAllowed(LicenseSpecials special)
        {
            if (special == LicenseSpecials.Axiogr)
                return this.Special_Axiogr;
            if (special == LicenseSpecials.ItemKavaBlanks)
                return this.Special_ItemKavaBlanks;
            if (special == LicenseSpecials.Warehouses)
                return this.Special_ManyWarehouses;
            if (special == LicenseSpecials.ItemRecipes)
                return this.Special_Recipes;
            if (special == LicenseSpecials.ItemCodes)
                return this.Special_ItemCodes;
            if (special == LicenseSpecials.Paragogi)
                return this.Special_Paragogi;
            if (special == LicenseSpecials.ReportGenerator)
                return this.Special_ReportGenerator;
            if (special == LicenseSpecials.WebServer)
                return this.Special_WebServer;
            if (special == LicenseSpecials.ImportsExports)
                return this.Special_ImportsExports;
            if (special == LicenseSpecials.ItemLots)
                return this.Special_ItemLots;
            if (special == LicenseSpecials.ItemDimensions)
                return this.Special_ItemDimensions;
            if (special == LicenseSpecials.Installations)
                return this.Special_Installations;
            if (special == LicenseSpecials.WorkNotes)
                return this.Special_WorkNotes;
            if (special == LicenseSpecials.ItemSerialNumbers)
                return this.Special_ItemSerialNumbers;
            return false;
        }

        /// <summary>
        /// Several stored keys differ from the field names; for example, Special_Axiogr is written
        /// as "Special_AX". These keys are what saved data contains, so renaming one here without
        /// the matching change in FromFastText leaves that flag unread.
        /// </summary>
        public FastText ToFastText()
        {
            FastText ft = new FastText();
            ft.Set("SerialNumber", this.SerialNumber);
            ft.Set("Company", this.Company);
            ft.Set("FirstExecution", this.FirstExecution);
            ft.Set("Expires", this.Expires);
            ft.Set("Expired", this.Expired);
            ft.Set("MaxCompanies", this.MaxCompanies);
            ft.Set("MaxUsers", this.MaxUsers);
            ft.Set("Allow_EM", this.Allow_EM);
            ft.Set("Allow_Retail", this.Allow_Retail);
            ft.Set("Allow_GL", this.Allow_GL);
            ft.Set("Allow_SX", this.Allow_SX);
            ft.Set("Special_AX", this.Special_Axiogr);
            ft.Set("Special_KAVA", this.Special_ItemKavaBlanks);
            ft.Set("Special_PAX", this.Special_ManyWarehouses);
            ft.Set("Special_COOK", this.Special_Recipes);
            ft.Set("Special_PKA", this.Special_ItemCodes);
            ft.Set("Special_PARAG", this.Special_Paragogi);
            ft.Set("Special_REPGEN", this.Special_ReportGenerator);
            ft.Set("Special_WEBSRV", this.Special_WebServer);
            ft.Set("Special_IMPEXP", this.Special_ImportsExports);
            ft.Set("Special_Lots", this.Special_ItemLots);
            ft.Set("Special_Dimensions", this.Special_ItemDimensions);
            ft.Set("Special_Installations", this.Special_Installations);
            ft.Set("Special_WorkNotes", this.Special_WorkNotes);
            ft.Set("Special_SerialNumbers", this.Special_ItemSerialNumbers);
            return ft;
        }

        /// <summary>
        /// Reads the same keys that ToFastText writes. The second arguments differ from the field
        /// initializers: MaxCompanies and MaxUsers use 0 instead of 1, Expired uses false instead
        /// of true, and both dates use MinValue.
        /// </summary>
        public void FromFastText(FastText ft)
        {
            this.SerialNumber = ft.Get("SerialNumber", 0);
            this.Company = ft.Get("Company", string.Empty);
            this.FirstExecution = ft.Get("FirstExecution", DateTime.MinValue);
            this.Expires = ft.Get("Expires", DateTime.MinValue);
            this.Expired = ft.Get("Expired", false);
            this.MaxCompanies = ft.Get("MaxCompanies", 0);
            this.MaxUsers = ft.Get("MaxUsers", 0);
            this.Allow_EM = ft.Get("Allow_EM", false);
            this.Allow_Retail = ft.Get("Allow_Retail", false);
            this.Allow_GL = ft.Get("Allow_GL", false);
            this.Allow_SX = ft.Get("Allow_SX", false);
            this.Special_Axiogr = ft.Get("Special_AX", false);
            this.Special_ItemKavaBlanks = ft.Get("Special_KAVA", false);
            this.Special_ManyWarehouses = ft.Get("Special_PAX", false);
            this.Special_Recipes = ft.Get("Special_COOK", false);
            this.Special_ItemCodes = ft.Get("Special_PKA", false);
            this.Special_Paragogi = ft.Get("Special_PARAG", false);
            this.Special_ReportGenerator = ft.Get("Special_REPGEN", false);
            this.Special_WebServer = ft.Get("Special_WEBSRV", false);
            this.Special_ImportsExports = ft.Get("Special_IMPEXP", false);
            this.Special_ItemLots = ft.Get("Special_Lots", false);
            this.Special_ItemDimensions = ft.Get("Special_Dimensions", false);
            this.Special_Installations = ft.Get("Special_Installations", false);
            this.Special_WorkNotes = ft.Get("Special_WorkNotes", false);
            this.Special_ItemSerialNumbers = ft.Get("Special_SerialNumbers", false);
        }

        /// <summary>
        /// XORs each UTF-8 byte of the text with the key bytes in rotation, so with a 3-byte key,
        /// byte i uses key byte i % 3. The output has the text's UTF-8 length. The key must be
        /// non-empty or keyBytes[0] throws for any non-empty text.
        /// </summary>
        public byte[] Encrypt(string clearText, string key)
        {
            byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            int K = 0;
            for (int i = 0; i < clearBytes.Length; i++)
            {
                int M = clearBytes[i];
                int k = keyBytes[K];
                int E = (M ^ k) & 255;
                clearBytes[i] = (byte)E; //Encrypted
                //Get next key
                K++; K %= keyBytes.Length;
            }
            return clearBytes;
        }

        /// <summary>
        /// Repeats the same XOR with the same key rotation, which restores the original bytes.
        /// Decrypt(Encrypt(t, k), k) therefore returns t for any text, and the result is decoded
        /// back from UTF-8.
        /// </summary>
        public string Decrypt(byte[] encrypted, string key)
        {
            byte[] clearBytes = new byte[encrypted.Length];
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            int K = 0;
            for (int i = 0; i < encrypted.Length; i++)
            {
                int E = encrypted[i];
                int k = keyBytes[K];
                int C = (E ^ k) & 255;
                clearBytes[i] = (byte)C;
                //Get next key
                K++; K %= keyBytes.Length;
            }
            return Encoding.UTF8.GetString(clearBytes);
        }

        /// <summary>
        /// Reads the whole file, decodes it with the shared key and applies it through
        /// FromFastText. Exceptions from any step, such as a missing file or malformed content, are
        /// caught and reported as false.
        /// </summary>
        public bool Load(string file_path)
        {
            try
            {
                // FileMode.Open requires the file to exist already, and the length is cast to int
                // for the buffer size.
                FileStream f = new FileStream(file_path, FileMode.Open);
                int len = (int)f.Length;
                byte[] enc = new byte[len];
                f.Read(enc, 0, len);
                f.Close();
                string cleartext = Decrypt(enc, encr_key);
                FastText ft = new FastText();
                ft.Unserialize(cleartext);
                this.FromFastText(ft);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Serializes, XOR-encodes and writes the bytes. FileMode.Create truncates an existing
        /// file, and file errors are not caught.
        /// </summary>
        public void Save(string file_path)
        {
            string cleartext = this.ToFastText().Serialize();
            byte[] enc = this.Encrypt(cleartext, encr_key);
            string check = this.Decrypt(enc, encr_key);
            bool ok = (check == cleartext);
            //Save to file
            FileStream f = new FileStream(file_path, FileMode.Create);
            f.Write(enc, 0, enc.Length);
            f.Close();
        }

        /// <summary>
        /// Produces the same bytes that Save writes, rendered as a hex string instead of written to
        /// a file.
        /// </summary>
        public string ToHexString()
        {
            string cleartext = this.ToFastText().Serialize();
            byte[] enc = this.Encrypt(cleartext, encr_key);
            return QuarofenStr.BinToHex(enc);
        }

        /// <summary>
        /// Reverses ToHexString. A hex conversion, decoding or FromFastText failure is caught and
        /// returns false.
        /// </summary>
        public bool FromHexString(string hexString)
        {
            try
            {
                byte[] enc = QuarofenStr.HexToBin(hexString);
                string cleartext = Decrypt(enc, encr_key);
                FastText ft = new FastText();
                ft.Unserialize(cleartext);
                this.FromFastText(ft);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
