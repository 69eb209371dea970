using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// The printers of this machine. Installed printers and the Windows default come from
    /// System.Drawing.Printing; the program's default printer ("DefaultPrinter") and the
    /// description of each printer ("Printer-" + name, as PrinterInfo.ToStorageValue writes it)
    /// are kept in LocalStorage, so they belong to the machine and user, not to a database.
    /// </summary>
    public static class PrinterManager
    {
        const string defaultPrinterKey = "DefaultPrinter";
        const string printerInfoKeyPrefix = "Printer-";

        /// <summary>
        /// The default printer saved with SaveDefaultPrinter, or an empty string when none was
        /// saved; callers then fall back to the Windows default.
        /// </summary>
        public static string LoadDefaultPrinter()
        {
            return LocalStorage.LoadKey(defaultPrinterKey, string.Empty);
        }

        public static void SaveDefaultPrinter(string printerName)
        {
            LocalStorage.SaveKey(defaultPrinterKey, printerName ?? string.Empty);
        }

        /// <summary>
        /// The name of the system's default printer, or an empty string when there is none.
        /// </summary>
        public static string GetWindowsDefaultPrinter()
        {
            try
            {
                PrinterSettings settings = new PrinterSettings();
                if (settings.IsDefaultPrinter && settings.PrinterName != null)
                    return settings.PrinterName;
            }
            catch (Exception ex)
            {
                QuarofenLog.Error("GetWindowsDefaultPrinter: " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// The names of the installed printers, in the order the system lists them.
        /// </summary>
        public static string[] GetInstalledPrintersNames()
        {
            List<string> names = new List<string>();
            try
            {
                foreach (string name in PrinterSettings.InstalledPrinters)
                    names.Add(name);
            }
            catch (Exception ex)
            {
                QuarofenLog.Error("GetInstalledPrintersNames: " + ex.Message);
            }
            return names.ToArray();
        }

        /// <summary>
        /// The first installed printer whose name starts with the prefix, ignoring case, so a
        /// printer stored cut to a few characters is still found. An empty string when none
        /// matches.
        /// </summary>
        public static string FindPrinterByPrefix(string prefix)
        {
            if (prefix == null || prefix.Trim().Length == 0) return string.Empty;
            prefix = prefix.Trim();
            foreach (string name in GetInstalledPrintersNames())
            {
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Lets the user pick one of the installed printers, starting on currentPrinter. Returns
        /// the chosen name, or null when the user cancels or no printer is installed.
        /// </summary>
        public static string LetUserSelectPrinter(Form ownerForm, string currentPrinter, string title)
        {
            string[] names = GetInstalledPrintersNames();
            if (names.Length == 0)
            {
                Quest.Inform("Δεν υπάρχουν εγκατεστημένοι εκτυπωτές", ownerForm);
                return null;
            }

            int preselected = 0;
            if (currentPrinter != null && currentPrinter.Length > 0)
            {
                int i = Array.IndexOf(names, currentPrinter);
                if (i != -1) preselected = i;
            }

            int which = Quest.SelectOne(names, title, preselected, ownerForm);
            if (which == -1) return null;
            return names[which];
        }

        /// <summary>
        /// The stored description of the printer, or the defaults (not dot-matrix, 60 lines) when
        /// the printer was never described in the printers form; null only for an empty name.
        /// </summary>
        public static PrinterInfo GetPrinterInfo(string printerName)
        {
            if (printerName == null || printerName.Length == 0) return null;
            string key = printerInfoKeyPrefix + printerName;
            PrinterInfo info = (PrinterInfo)PrinterInfo.Factory.Create();
            info.PrinterName = printerName;
            if (LocalStorage.KeyExists(key))
                info.FromStorageValue(printerName, LocalStorage.LoadKey(key, string.Empty));
            return info;
        }

        /// <summary>
        /// One PrinterInfo for every installed printer: its stored description, or the defaults
        /// when it has none.
        /// </summary>
        public static PrinterInfo[] LoadPrintersInfos()
        {
            List<PrinterInfo> result = new List<PrinterInfo>();
            foreach (string name in GetInstalledPrintersNames())
                result.Add(GetPrinterInfo(name));
            return result.ToArray();
        }

        public static void SavePrintersInfos(PrinterInfo[] infos)
        {
            foreach (PrinterInfo info in infos)
            {
                if (info.PrinterName == null || info.PrinterName.Length == 0) continue;
                LocalStorage.SaveKey(printerInfoKeyPrefix + info.PrinterName, info.ToStorageValue());
            }
        }
    }
}
