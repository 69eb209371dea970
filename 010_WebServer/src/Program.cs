/*
 * Runs the web server as a tray application. It sets logging from local storage, lets the user
 * pick a database connection, opens the root database, and checks that the license exists, allows
 * the web server and has not expired. It then loads the server settings and prompts until a
 * company and a port are set. Next it shows a tray icon, starts the listener and runs a message
 * loop with no form. Tray menu items start, stop, reconfigure and exit the server. A setup failure
 * ends in a message box, while listener failures only show a balloon tip.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;

namespace WebServer
{
    static class Program
    {
        static NotifyIcon trayIcon;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                WebServerApp.Environment = new QuarofenEnvironment();
                LoggingLevel logLevel;
                // An absent LogLevel key yields "Error". A stored value that does not parse
                // case-insensitively as a LoggingLevel falls back to Debug.
                if (!Enum.TryParse<LoggingLevel>(LocalStorage.LoadKey("LogLevel", "Error"), true, out logLevel))
                    logLevel = LoggingLevel.Debug;
                QuarofenLog.LoggingLevel = logLevel;
                QuarofenLog.CategoriesFilter = LocalStorage.LoadKey("LogFilter", string.Empty);

                // Returns null when the user cancels, which ends the program before the root
                // database is opened.
                ConnectionPoint cp = QuarofenUi.SelectAndConnectToConnection(null);
                if (cp == null)  ////////////////////////////////// User canceled
                    return;

                WebServerApp.Environment.Connection = cp;
                WebServerApp.Environment.RootTables = new RootDatabase(WebServerApp.Environment);
                WebServerApp.Environment.RootTables.OpenDatabase(false);

                WebServerApp.Environment.License = QuarofenUi.LoadAndVerifyLicense(WebServerApp.Environment.RootTables, QuarofenProgram.WebServer, null);
                // Each failed license check throws, so control jumps to the catch below and the
                // message box shows the reason.
                if (WebServerApp.Environment.License == null)
                    throw new Exception("Αδυναμία φόρτωσης της άδειας χρήσης");
                if (!WebServerApp.Environment.License.Special_WebServer)
                    throw new Exception("Η άδεια χρήσης δεν επιτρέπει Web Server");
                // Treated as expired if today is past the Expires date or the license's Expired
                // flag is set.
                if (DateTime.Today > WebServerApp.Environment.License.Expires || WebServerApp.Environment.License.Expired)
                    throw new Exception("Η άδεια χρήσης έχει λήξει");

                ServerSettings settings = new ServerSettings();
                settings.Load();
                // Repeats the settings dialog until CompanyId is non-empty and Port is non-zero.
                // Each accepted dialog is saved before the check runs again, and a cancel exits.
                while (settings.CompanyId == null || settings.CompanyId.Length == 0 || settings.Port == 0)
                {
                    if (!settings.ModifyByUser()) // maybe canceled
                        return;
                    settings.Save();
                }

                // Must run before tryStartingServer, because notifyTrayIcon reads
                // trayIcon.Visible.
                initTrayIcon();

                tryStartingServer(settings);

                // Runs the message loop without a main form until trayIcon_Exit calls
                // Application.Exit, and then the databases below are closed.
                Application.Run();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ζητούμε συγνώμη, αλλά παρουσιάστηκε σφάλμα στην εφαρμογή:\r\n\r\n" + ex.Message, "ΦΟΙΝΙΞ Web Server");
            }

            if (WebServerApp.Environment.RootTables != null)
                WebServerApp.Environment.RootTables.CloseDatabase();
            if (WebServerApp.EmDatabase != null)
                WebServerApp.EmDatabase.CloseDatabase();
        }

        static void initTrayIcon()
        {
            ContextMenu context = new ContextMenu();
            context.MenuItems.Add("Εναρξη", trayIcon_Start);
            context.MenuItems.Add("Διακοπή", trayIcon_Stop);
            context.MenuItems.Add("-");
            context.MenuItems.Add("Ρυθμίσεις", trayIcon_Settings);
            context.MenuItems.Add("-");
            context.MenuItems.Add("Εξοδος", trayIcon_Exit);

            trayIcon = new NotifyIcon();
            trayIcon.Text = "ΦΟΙΝΙΞ WebServer";
            trayIcon.Icon = new System.Drawing.Icon(typeof(Program), "quarofen-ico2-32p.ico");
            trayIcon.ContextMenu = context;
            trayIcon.Visible = true;
        }

        static void trayIcon_Start(object sender, EventArgs args)
        {
            // Reloads the settings from the ini file so that edits made since startup are used.
            ServerSettings settings = new ServerSettings();
            settings.Load();

            tryStartingServer(settings);
        }

        static void trayIcon_Stop(object sender, EventArgs args)
        {
            tryStoppingServer();
        }

        static void trayIcon_Settings(object sender, EventArgs args)
        {
            ServerSettings settings = new ServerSettings();
            settings.Load();

            if (!settings.ModifyByUser()) // maybe canceled
                return;
            settings.Save();

            tryRestartingServer(settings);
        }

        static void trayIcon_Exit(object sender, EventArgs args)
        {
            tryStoppingServer();

            trayIcon.Visible = false;
            Application.Exit();
        }

        static void tryStartingServer(ServerSettings settings)
        {
            try
            {
                ServerListener.Start(settings);

                notifyTrayIcon("Ο WebServer ξεκίνησε");
            }
            catch (Exception ex)
            {
                notifyTrayIcon("Σφάλμα στην εκκίνηση του WebServer\r\n" + ex.Message);
            }
        }

        static void tryStoppingServer()
        {
            try
            {
                ServerListener.Stop();

                notifyTrayIcon("Ο WebServer διακόπηκε");
            }
            catch (Exception ex)
            {
                notifyTrayIcon("Σφάλμα στην διακοπή του WebServer\r\n" + ex.Message);
            }
        }

        static void tryRestartingServer(ServerSettings settings)
        {
            try
            {
                // Start runs only if Stop succeeded. An exception in either step is reported as a
                // balloon tip.
                ServerListener.Stop();

                ServerListener.Start(settings);

                notifyTrayIcon("Ο WebServer επανεκκινήθηκε");
            }
            catch (Exception ex)
            {
                notifyTrayIcon("Σφάλμα στην επανεκκίνηση του WebServer\r\n" + ex.Message);
            }
        }

        static void notifyTrayIcon(string text)
        {
            // Balloons are shown only while the icon is visible, with a 2000 ms timeout.
            if (trayIcon.Visible)
                trayIcon.ShowBalloonTip(2000, "ΦΟΙΝΙΞ WebServer", text, ToolTipIcon.Info);
        }
    }
}
