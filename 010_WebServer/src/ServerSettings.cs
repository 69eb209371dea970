/*
 * Holds the web server's settings and moves them between an ini file beside the executable and a
 * dialog the user edits. Load reads every key with a default, and Save writes all six.
 * ModifyByUser copies the fields into ServerSettingsForm and copies them back only when the dialog
 * returns OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace WebServer
{
    class ServerSettings
    {
        public string CompanyId, Year, OrderInvCode;
        public int OrderInvSeira;
        public int Port, SessionDurationMinutes;

        public void Load()
        {
            // The ini path is the executable path with .exe or .EXE replaced, e.g.
            // C:\Srv\WebServer.exe becomes C:\Srv\WebServer.ini.
            IniFile ini = new IniFile(Application.ExecutablePath.Replace(".exe", ".ini").Replace(".EXE", ".ini"));
            ini.Load();
            CompanyId = ini.GetKey("CompanyId", "");
            Year = ini.GetKey("Year", "");
            OrderInvCode = ini.GetKey("OrderInvCode", "");
            OrderInvSeira = Cv.ToInteger(ini.GetKey("OrderInvSeira", "1"));
            // Defaults apply when a key is missing: port 80, OrderInvSeira 1, 60-minute sessions,
            // and empty strings for the text fields.
            Port = Cv.ToInteger(ini.GetKey("Port", "80"));
            SessionDurationMinutes = Cv.ToInteger(ini.GetKey("SessionDurationMinutes", "60"));
        }

        public void Save()
        {
            IniFile ini = new IniFile(Application.ExecutablePath.Replace(".exe", ".ini").Replace(".EXE", ".ini"));
            ini.SetKey("CompanyId", CompanyId);
            ini.SetKey("Year", Year);
            ini.SetKey("OrderInvCode", OrderInvCode);
            ini.SetKey("OrderInvSeira", OrderInvSeira.ToString());
            ini.SetKey("Port", Port.ToString());
            ini.SetKey("SessionDurationMinutes", SessionDurationMinutes.ToString());
            ini.Save();
        }

        public bool ModifyByUser()
        {
            List<string> ids = new List<string>();
            List<string> names = new List<string>();
            // Needs the root database to be open, since the company ids and names come from
            // RootTables.Sysdata.
            WebServerApp.Environment.RootTables.Sysdata.GetCompaniesIdsAndNames(ids, names);

            ServerSettingsForm dlg = new ServerSettingsForm();
            dlg.Setup(ids, names);

            dlg.CompanyId = CompanyId;
            dlg.Year = Year;
            dlg.OrderInvCode = OrderInvCode;
            dlg.OrderInvSeira = OrderInvSeira;
            dlg.Port = Port;
            dlg.Duration = SessionDurationMinutes;

            // On cancel the fields keep their previous values.
            if (dlg.ShowDialog() != DialogResult.OK)
                return false;

            CompanyId = dlg.CompanyId;
            Year = dlg.Year;
            OrderInvCode = dlg.OrderInvCode;
            OrderInvSeira = dlg.OrderInvSeira;
            Port = dlg.Port;
            SessionDurationMinutes = dlg.Duration;
            return true;
        }
    }
}
