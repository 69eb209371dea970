/*
 * Implements a modal keyword search over a table. The caller calls Setup with the table, an
 * optional order field, the starting text, a fixed SQL filter and the columns to show, then shows
 * the dialog. LookupFormModel builds a KeywordSearchStrategy from the text and columns and loads
 * matching rows, up to a limit, into SearchResults, which the read-only grid is bound to. Typing
 * restarts a half-second timer whose tick reloads the rows. Enter or a double-click copies the
 * current row's id fields into SelectedPrimaryKey and closes with DialogResult.OK. EnteredText
 * returns the last text so a caller can offer it again.
 */
using System;
using System.Windows.Forms;
using EvriRio.Strategies;
using EvriRio.DataBinding;

namespace EvriRio
{
    public class LookupForm : QuarofenForm
    {
        QuarofenTextBox keywordTextBox;
        QuarofenGrid grid;
        QuarofenButton helpButton;
        bool reading;
        LookupFormModel formModel = new LookupFormModel();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Starts true so nothing typed is acted on before Setup has bound the model.
        /// </summary>
        bool scattering = true;
        /// <summary>
        /// Copied into the model on every reload, replacing the model's own default of 100.
        /// </summary>
        int recordsLimit = 500;
        /// <summary>
        /// Stays an empty key unless a commit picks a row, so callers should check DialogResult
        /// first.
        /// </summary>
        public PrimaryKey SelectedPrimaryKey = new PrimaryKey();

        public string EnteredText
        {
            get { return formModel.SearchText; }
        }

        public LookupForm()
        {
            // The timer stays stopped until the first keystroke; only keyword typing starts it.
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Stop();
        }

        /// <summary>
        /// Must run before the dialog is shown. The model fields are set first because
        /// reloadRecords and Bind read them, and the first rows are loaded before Bind so the grid
        /// shows results as soon as it is bound.
        /// </summary>
        public void Setup(Table targetTable, string fieldName, string enteredText,
                          string permanentSqlFilter, QuarofenGridColumnCollection visibleColumns)
        {
            formModel.Table = targetTable;
            formModel.SearchFieldName = fieldName;
            formModel.SearchText = enteredText;
            formModel.PermanentFilter = permanentSqlFilter;
            formModel.VisibleColumns = visibleColumns;

            Text = targetTable.Caption + " - Αναζήτηση";
            SetSize(20, 110);
            Say(1, 1, "Αναζήτηση:");
            // "SearchText" is the model property the box binds to, so text typed here and the
            // model's SearchText mirror each other.
            keywordTextBox = Get(1, 12, 85, "SearchText", -1, HorizontalAlignment.Left, null);
            helpButton = Button(1, 99, 12, "Βοήθεια", false, new QuarofenButtonClickHandler(helpButton_Clicked));
            helpButton.TabStop = false;
            keywordTextBox.TextChanged += new EventHandler(keywordTextBox_TextChanged);
            Line(2, 1, 110);
            // The grid binds to the model's SearchResults list and only allows browsing; rows
            // cannot be added, deleted, edited or moved.
            grid = Grid(3, 1, 17, 110, "SearchResults", visibleColumns, targetTable);
            grid.AllowAppend = false; grid.AllowDelete = false; grid.AllowEdit = false; grid.AllowMoveRow = false;
            grid.AllowSelectMany = false; grid.FullRowNavigation = true;
            grid.DoubleClick += new EventHandler(grid_DoubleClick);
            StatusBar(null);

            reloadRecords(true);

            // Bind fills the text box from SearchText, which raises TextChanged; the flag makes
            // that handler return so binding does not start a needless reload.
            scattering = true;
            Bind(formModel);
            scattering = false;
        }

        void grid_DoubleClick(object sender, EventArgs e)
        {
            PerformCommit();
        }

        void helpButton_Clicked(QuarofenButton sender, Form ownerForm)
        {
            // Help text shown in a memo editor; it lists the operators and date forms a user may
            // type into the search box.
            string helpText = @"Δώστε ένα ή περισσότερα λεκτικά αναζήτησης, χωρισμένα με διάστημα (space). Η εφαρμογή θα προσπαθήσει να βρει τις εγγραφές που πληρούν όλα τα λεκτικά. Το κάθε λεκτικό αναζητείται σε οποιαδήποτε από τις εμφανιζόμενες στήλες

Τελεστές στην αρχή ενός λεκτικού
---------------------------------------------
=ΤΙΜΗ   Ισο με ΤΙΜΗ
<ΤΙΜΗ   Μικρότερο από τιμή
>ΤΙΜΗ   Μεγαλύτερο από τιμή
<=ΤΙΜΗ  Μικρότερο ή ίσο με τιμή
>=ΤΙΜΗ  Μεγαλύτερο ή ίσο με τιμή
!=ΤΙΜΗ  Διάφορο από τιμή

Τελεστές αναζήτησης κειμένου
-----------------------------------------
ΤΙΜΗ*  Το λεκτικό να ξεκινάει με ΤΙΜΗ
*ΤΙΜΗ  Το λεκτικό να τελειώνει σε ΤΙΜΗ
*ΤΙΜΗ* Το λεκτικό να περιέχει το ΤΙΜΗ

Αν δεν υπάρχει τελεστής, στις στήλες κειμένου ταιριάζει οποιοδήποτε μέρος του κειμένου, στις αριθμητικές στήλες ταιριάζει ο ακριβής αριθμός και στις στήλες ημερομηνίας ταιρίαζει ακριβώς ένα λεκτικό, αν έχει μορφή ημερομηνίας

Μορφές ημερομηνίας
-------------------------------
01 (Δύο ψηφία ημέρα τρέχοντος μήνα)
3112 (Τέσσερα ψηφία ημέρα και μήνας τρέχοντος έτους)
311210 (Εξι ψηφία, ημερομηνία της μορφής ηημμεε)
1/5 (Δύο νούμερα με διαχωριστικό, ημέρα και μήνας τρέχοντος έτους)
1/5/9 (Τρία νούμερα με διαχωριστικό, ημερομηνία της μορφής η/μ/ε)

";
            Quest.MemoEdit("Βοήθεια Αναζήτησης", ref helpText, ownerForm, true);
        }

        /// <summary>
        /// Debounces typing. Each keystroke stops and restarts a 500 ms timer, so typing "abc"
        /// quickly triggers one reload, 500 ms after the "c".
        /// </summary>
        void keywordTextBox_TextChanged(object sender, EventArgs e)
        {
            if (scattering)
                return;
            formModel.SearchText = keywordTextBox.Text;
            timer.Stop();
            timer.Interval = 500;
            timer.Start();
        }

        /// <summary>
        /// Handled here so Enter commits even while focus is in the text box, and F1 opens help
        /// from any control; returning true keeps the key from reaching the control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                PerformCommit();
                return true;
            }

            if (keyData == Keys.F1)
            {
                helpButton.PerformClick();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The timer is stopped before reloading, so one pause in typing gives one reload. The
        /// reading flag makes a tick that arrives while a reload is running return without doing
        /// anything.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            lock (this)
            {
                if (reading)
                    return;
                timer.Stop();
                reading = true;
                reloadRecords(false);
                reading = false;
            }
        }

        /// <summary>
        /// When the row count equals the limit, the status bar reports that results were cut off.
        /// With limit 500, exactly 500 matches also show that message, because the count cannot
        /// tell a full result from a truncated one.
        /// </summary>
        void reloadRecords(bool firstSearch)
        {
            formModel.RecordsLimit = recordsLimit;
            formModel.ReloadRecords();

            string msg = formModel.SearchResults.Count == formModel.RecordsLimit ?
                "Οι εγγραφές περιορίστηκαν στις " + formModel.RecordsLimit + ". Δώστε περισσότερα κριτήρια αναζήτησης." :
                formModel.SearchResults.Count + " εγγραφές";
            StatusBarMessage(msg, -1);
        }

        /// <summary>
        /// Commits only when the grid's current row indexes a loaded result; with no rows or no
        /// current row the dialog stays open.
        /// </summary>
        protected override void onCommit()
        {
            if (grid.CurrentRowNo >= 0 && grid.CurrentRowNo < formModel.SearchResults.Count)
            {
                SelectedPrimaryKey = formModel.GetPrimaryKey(grid.CurrentRowNo);
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }
    }

    /// <summary>
    /// Holds the search parameters and the result list for LookupForm, and rebuilds the SQL
    /// condition from them on each load.
    /// </summary>
    class LookupFormModel : BindableBase
    {
        public Table Table;
        public string PermanentFilter;
        public string SearchFieldName;
        public QuarofenGridColumnCollection VisibleColumns;
        string searchText = string.Empty;
        public int RecordsLimit = 100;

        public string SearchText
        {
            get { return searchText; }
            set
            {
                // Raises the change notice only on a real change, so setting the same text again
                // does not re-notify bound controls.
                if (searchText != value)
                {
                    searchText = value;
                    onPropertyChanged("SearchText");
                }
            }
        }

        BindableList<ModelBase> searchResults = new BindableList<ModelBase>();
        public BindableList<ModelBase> SearchResults
        {
            get { return searchResults; }
        }

        /// <summary>
        /// Counts rows that match the keyword condition without adding the table's LookupFilter, so
        /// the count can differ from what ReloadRecords loads.
        /// </summary>
        public int CountRecords()
        {
            KeywordSearchStrategy kss = new KeywordSearchStrategy(Table, PermanentFilter, VisibleColumns, searchText);
            return Table.Count(kss.GetCondition());
        }

        /// <summary>
        /// ANDs the table's LookupFilter with the keyword condition. Rows are ordered by
        /// SearchFieldName when given, otherwise by the table's LookupOrder, and only the
        /// strategy's select fields are loaded into searchResults, capped at RecordsLimit.
        /// </summary>
        public void ReloadRecords()
        {
            KeywordSearchStrategy kss = new KeywordSearchStrategy(Table, PermanentFilter, VisibleColumns, searchText);
            Table.LoadMany(SqlSyntax.And(Table.LookupFilter, kss.GetCondition()),
                SearchFieldName == null ? Table.LookupOrder : SearchFieldName,
                kss.GetSelectFields(), searchResults, RecordsLimit);
        }

        /// <summary>
        /// Returns null for an index outside the results; otherwise builds a key with one entry per
        /// id field name of the table, taken from that result row.
        /// </summary>
        public PrimaryKey GetPrimaryKey(int resultNo)
        {
            if (resultNo < 0 || resultNo >= searchResults.Count)
                return null;
            PrimaryKey pk = new PrimaryKey();
            foreach (string idName in Table.IdFieldNames)
                pk[idName] = searchResults[resultNo][idName];
            return pk;
        }
    }
}
