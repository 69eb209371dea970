/*
 * Holds the settings for one database connection and raises a change notification through
 * onPropertyChanged whenever a property is set. ToXmlNode and FromXmlNode convert those settings
 * to and from a "connection" XML node with one child per setting. LetUserEditData builds a grid
 * dialog whose controls are bound to this object, so edits flow back through the same property
 * setters.
 */
using EvriRio.DataBinding;
using EvriRio.XML;
using System;
using System.Windows.Forms;

namespace EvriRio.DAL
{
    /// <summary>
    /// Sets the data source for various types of databases
    /// </summary>
    public class ConnectionPoint : BindableBase
    {
        /// <summary>
        /// All string fields start empty rather than null, so ToXmlNode always has text to write
        /// even for a connection that was never edited.
        /// </summary>
        private string title = string.Empty;
        private bool isDefault;
        private ConnectionType connectionType;
        private string filesPath = string.Empty;
        private string hostAddress = string.Empty;
        private string hostUsername = string.Empty;
        private string hostPassword = string.Empty;
        private string databaseNamesPrefix = string.Empty;

		/// <summary>
		/// The main title of the connection
		/// </summary>
		public string Title
		{
			get { return title; }
			set 
			{
				title = value;
				onPropertyChanged("Title");
			}
		}

		/// <summary>
		/// Makes this the default connection for its type
		/// </summary>
		public bool IsDefault
		{
			get { return isDefault; }
			set 
			{
				isDefault = value;
				onPropertyChanged("IsDefault");
			}
		}

        /// <summary>
        /// The type of this connection
        /// </summary>
        public ConnectionType ConnectionType
        {
            get { return connectionType; }
            set
            {
                connectionType = value;
                onPropertyChanged("ConnectionType");
            }
        }

		/// <summary>
		/// For file databases (such as SQLite), defines where the files are
		/// </summary>
		public string FilesPath
		{
			get { return filesPath; }
			set 
			{
				filesPath = value;
				onPropertyChanged("FilesPath");
			}
		}

        /// <summary>
        /// For client-server databases, defines the host's address
        /// </summary>
        public string HostAddress
        {
            get { return hostAddress; }
            set
            {
                hostAddress = value;
                onPropertyChanged("HostAddress");
            }
        }

        /// <summary>
        /// For client-server databases, defines the host's username
        /// </summary>
        public string HostUsername
        {
            get { return hostUsername; }
            set
            {
                hostUsername = value;
                onPropertyChanged("HostUsername");
            }
        }

        /// <summary>
        /// For client-server databases, defines the host's password
        /// </summary>
        public string HostPassword
        {
            get { return hostPassword; }
            set
            {
                hostPassword = value;
                onPropertyChanged("HostPassword");
            }
        }

        /// <summary>
        /// Defines a string which is prefixed on database names or is used as a database name
        /// </summary>
        public string DatabaseNamesPrefix
        {
            get { return databaseNamesPrefix; }
            set
            {
                databaseNamesPrefix = value;
                onPropertyChanged("DatabaseNamesPrefix");
            }
        }

		/// <summary>
		/// Stores this connection as an xml node
		/// </summary>
		public Node ToXmlNode()
		{
			Node retVal = new Node("connection");
				retVal.Children.Add(new Node("title", Title));
				// Only true is stored as "1"; false is stored as empty text, and FromXmlNode
				// treats anything other than exactly "1" as false.
				retVal.Children.Add(new Node("default", IsDefault ? "1" : ""));
				retVal.Children.Add(new Node("type", ConnectionType.ToString()));
				retVal.Children.Add(new Node("path", FilesPath));
				retVal.Children.Add(new Node("host", HostAddress));
				retVal.Children.Add(new Node("user", HostUsername));
                retVal.Children.Add(new Node("pass", HostPassword));
				retVal.Children.Add(new Node("prefix", DatabaseNamesPrefix));
			return retVal;
		}

		/// <summary>
		/// Reads this connection from an xml node
		/// </summary>
		public void FromXmlNode(Node node)
		{
			// Assigns the field directly, so unlike every other setting here, loading the title
			// raises no "Title" change notification.
			title = node.GetChildText("title", string.Empty);
			IsDefault = node.GetChildText("default", "") == "1";
			// Raises the ConnectionType notification with SQLite before the stored text is parsed
			// on the next line.
			ConnectionType = ConnectionType.SQLite;
			// Parses the stored type ignoring case, so "mysql" becomes ConnectionType.MySQL; the
			// result goes straight into the field, so the parsed value raises no change
			// notification of its own.
			Enum.TryParse(node.GetChildText("type", "SQLite"), true, out connectionType);
			FilesPath = node.GetChildText("path", string.Empty);
			HostAddress = node.GetChildText("host", string.Empty);
			HostUsername = node.GetChildText("user", string.Empty);
			HostPassword = node.GetChildText("pass", string.Empty);
			DatabaseNamesPrefix = node.GetChildText("prefix", string.Empty);
		}

        /// <summary>
        /// Lets the user edit this object
        /// </summary>
        public bool LetUserEditData(Form ownerForm)
        {
			// The dialog is laid out on a 15-row by 50-column grid; the Say and Line calls place
			// captions and separators, and the Get, Select and CheckBox calls place input controls
			// at the same rows.
			QuarofenForm dlg = new QuarofenForm();
			dlg.SetSize(15, 50);
			dlg.Text = "Σύνδεση δεδομένων";
			dlg.Say(1, 1, "Τίτλος");
			dlg.Say(2, 1, "Τύπος");
			dlg.Say(3, 1, "Προεπιλογή");
			dlg.Line(4, 1, 50);
			dlg.Say(5, 1, 15, "SQLite", true);
			dlg.Say(6, 1, "Φάκελος αρχείων");
            dlg.Say(7, 15, "(\".\" σημαίνει ίδιος φάκελος με τα εκτελέσιμα)");
			dlg.Line(8, 1, 50);
			dlg.Say(9, 1, 15, "MySQL", true);
			dlg.Say(10, 1, "Διακομιστής");
			dlg.Say(11, 1, "Username");
			dlg.Say(12, 1, "Password");
			dlg.Say(13, 1, "Πρόθεμα βάσεων");
			// The string arguments of these control calls match this class's property names, so
			// renaming a property means changing the matching string here as well.
			dlg.Get(1, 15, 30, "Title", -1, HorizontalAlignment.Left, null);
			dlg.Select(2, 15, "ConnectionType", typeof(ConnectionType), null);
			dlg.CheckBox(3, 15, "IsDefault", "Προεπιλεγμένη σύνδεση", false, null);
			dlg.Get(6, 15, 30, "FilesPath", -1, HorizontalAlignment.Left, null);
			// The browse button is taken out of the tab order so tabbing moves from the path box
			// to the host box.
			dlg.Button(6, 47, 3, "...", false, pathButtonClicked).TabStop = false;
			dlg.Get(10, 15, 30, "HostAddress", -1, HorizontalAlignment.Left, null);
			dlg.Get(11, 15, 20, "HostUsername", -1, HorizontalAlignment.Left, null);
			QuarofenTextBox passwordCtrl = dlg.Get(12, 15, 20, "HostPassword", -1, HorizontalAlignment.Left, null);
			dlg.Get(13, 15, 20, "DatabaseNamesPrefix", -1, HorizontalAlignment.Left, null);
			dlg.ShowMenu(new string[] { "OK", "Ακυρο" }, -1, 0, 1);
            // Masking is set on the control that Get returned for HostPassword, after the menu is
            // shown and before binding.
            passwordCtrl.PasswordChar = '*';
            passwordCtrl.UseSystemPasswordChar = true;
			// Binding comes after every control has been created.
			dlg.Bind(this);
			// Returns true only when the dialog closes with OK.
			return (dlg.ShowDialog(ownerForm) == DialogResult.OK);
        }

        /// <summary>
        /// Gets the connection from the form's BoundModel rather than from this, so it updates
        /// whichever object the dialog was bound to.
        /// </summary>
        void pathButtonClicked(QuarofenButton sender, Form ownerForm)
        {
			ConnectionPoint cp = (ConnectionPoint)((QuarofenForm)ownerForm).BoundModel;
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Επιλέξτε τον κατάλογο που βρίσκονται τα αρχεία δεδομένων";
            dlg.SelectedPath = cp.FilesPath;
            // If the folder browser is cancelled, FilesPath is left unchanged.
            if (dlg.ShowDialog(ownerForm) != DialogResult.OK)
                return;
            // Goes through the property setter, so the FilesPath change notification is raised.
            cp.FilesPath = dlg.SelectedPath;
        }

		/// <summary>
		/// A MySQL connection to host "db1" shows as "MySQL @ db1", and a SQLite connection shows
		/// its files path; any other type falls back to the base text.
		/// </summary>
		public override string ToString()
		{
			if (ConnectionType == ConnectionType.MySQL)
				return "MySQL @ " + HostAddress;
			if (ConnectionType == ConnectionType.SQLite)
				return "SQLite @ " + FilesPath;
			return base.ToString();
		}
    }
}
