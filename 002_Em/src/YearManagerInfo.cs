/*
 * Holds the options for opening or closing a year and lets the user edit them in a dialog. The
 * constructor fixes the direction, and GetUserOptions shows only the fields that fit that
 * direction. The year operations then read these fields: the transfer flags, the cost method index
 * and the ignore-missing flags. Values are copied into a string model as N/O answers, edited, and
 * written back only when the dialog closes with OK.
 */
using EvriRio;
using System.Windows.Forms;

namespace Em
{
    public class YearManagerInfo
    {
        /// <summary>
        /// The constructor sets these two as opposites, so exactly one holds unless they are
        /// changed later.
        /// </summary>
        public bool IsOpeningYear;
        public bool IsClosingYear;
        public Year CurrYear;
        public Year NextYear;

        // Vhma 10 Επιλογές-Παράμετροι
        public int ItemsCostMethod;
        /// <summary>
        /// Each transfer flag defaults to true, so a transfer is on unless the user turns it off.
        /// </summary>
        public bool TransferItemsApografi = true;
        public bool TransferCustomersApografi = true;
        public bool TransferVendorsApografi = true;
        public bool TransferAccountsApografi = true;
        public bool TransferPendingReceivables = true;
        public bool TransferPendingOffersOrders = true;
        public bool TransferPendingEconomicTxns = true;

        // Μόνο σε Άνοιγμα Ετους
        public bool ResetInvoicesNumbering;

        // Μόνο σε Κλείσιμο Ετους
        public bool IgnoreNotFoundItems;
        /// <summary>
        /// The ignore flags start false, so by default a missing record is recreated rather than
        /// skipped.
        /// </summary>
        public bool IgnoreNotFoundCustomers;
        public bool IgnoreNotFoundVendors;
        public bool IgnoreNotFoundAccounts;

        // Runtime
        public EmDatabase Runtime_CurrYearDatabase;
        public EmDatabase Runtime_NextYearDatabase;

        /// <summary>
        /// isOpening true means an opening; false means a closing.
        /// </summary>
        public YearManagerInfo(Year currYear, Year nextYear, bool isOpening)
        {
            IsOpeningYear = isOpening;
            IsClosingYear = !isOpening;
            CurrYear = currYear;
            NextYear = nextYear;
        }

        // collect options/parameters from user
        public bool GetUserOptions(Form ownerForm)
        {
            // The layout puts labels at column 1, input fields at column 44 and the N/O hint at
            // column 47.
            var f = new QuarofenForm();
            f.Text = IsOpeningYear ? "Επιλογές Ανοίγματος Ετους" : "Επιλογές Κλεισίματος Ετους";
            f.SetSize(16, 60);

            f.Say(1, 1, "Μεταφορά απογραφής αποθήκης");
            f.Say(2, 1, "Μέθοδος αποτίμησης");

            f.Say(4, 1, "Μεταφορά υπολοίπου πελατών");
            f.Say(5, 1, "Μεταφορά υπολοίπου προμηθευτών");
            f.Say(6, 1, "Μεταφορά υπολοίπου λογαριασμών");
            f.Say(7, 1, "Μεταφορά εκκρεμών αξιογράφων");
            f.Say(8, 1, "Μεταφορά προσφορών & παραγγελιών πωλήσεων");
            f.Say(9, 1, "Μεταφορά οικονομικών κινήσεων");

            // The order of these three options matches the indexes 0, 1 and 2 that ItemsCostMethod
            // holds and that the items transfer maps to costing methods.
            var costMethods = new QuarofenDropDownListOptions(new string[] { "ΤΕΛΕΥΤΑΙΑ", "ΜΕΣΗ", "FIFO" });

            // Yes/no answers are single characters, "N" for yes and "O" for no, as QuarofenStr.Yes
            // reads them back.
            f.Get(1, 44, 1, "ITEMS_APOGR");
            f.Select(2, 44, "ITEMS_METHOD", costMethods);

            f.Get(4, 44, 1, "CUSTS_APOGR");
            f.Get(5, 44, 1, "VENDS_APOGR");
            f.Get(6, 44, 1, "ACNTS_APOGR");
            f.Get(7, 44, 1, "AX_APOGR");
            f.Get(8, 44, 1, "OFF_ORD_APOGR");
            f.Get(9, 44, 1, "COPY_ECO_TXNS");

            f.Say(1, 47, "(N/O)");
            f.Say(4, 47, "(N/O)");
            f.Say(5, 47, "(N/O)");
            f.Say(6, 47, "(N/O)");
            f.Say(7, 47, "(N/O)");
            f.Say(8, 47, "(N/O)");
            f.Say(9, 47, "(N/O)");

            IModel model = new ModelBase();
            model["ITEMS_APOGR"] = TransferItemsApografi ? "N" : "O";
            // The stored index is turned to text to pick the drop-down's preselected option.
            model["ITEMS_METHOD"] = costMethods[ItemsCostMethod.ToString()];
            model["CUSTS_APOGR"] = TransferCustomersApografi ? "N" : "O";
            model["VENDS_APOGR"] = TransferVendorsApografi ? "N" : "O";
            model["ACNTS_APOGR"] = TransferAccountsApografi ? "N" : "O";
            model["AX_APOGR"] = TransferPendingReceivables ? "N" : "O";
            model["OFF_ORD_APOGR"] = TransferPendingOffersOrders ? "N" : "O";
            model["COPY_ECO_TXNS"] = TransferPendingEconomicTxns ? "N" : "O";
            // Opening and closing each use row 11 for their own first extra option, which is safe
            // only because just one of the two blocks runs.
            if (IsOpeningYear)
            {
                f.Say(11, 1, "Μηδενισμός αρίθμησης παραστατικών");
                f.Get(11, 44, 1, "RESET_INVOICES_NUMBERING");
                f.Say(11, 47, "(N/O)");
                model["RESET_INVOICES_NUMBERING"] = ResetInvoicesNumbering ? "N" : "O";
            }
            if (IsClosingYear)
            {
                f.Say(11, 1, "Αγνόηση διεγραμμένων ειδών");
                f.Say(12, 1, "Αγνόηση διεγραμμένων πελατών");
                f.Say(13, 1, "Αγνόηση διεγραμμένων προμηθευτών");
                f.Say(14, 1, "Αγνόηση διεγραμμένων λογαριασμών");

                f.Get(11, 44, 1, "IGNORE_NOT_FOUND_ITEMS");
                f.Get(12, 44, 1, "IGNORE_NOT_FOUND_CUSTS");
                f.Get(13, 44, 1, "IGNORE_NOT_FOUND_VENDS");
                f.Get(14, 44, 1, "IGNORE_NOT_FOUND_ACCOUNTS");

                f.Say(11, 47, "(N/O)");
                f.Say(12, 47, "(N/O)");
                f.Say(13, 47, "(N/O)");
                f.Say(14, 47, "(N/O)");

                model["IGNORE_NOT_FOUND_ITEMS"] = IgnoreNotFoundItems ? "N" : "O";
                model["IGNORE_NOT_FOUND_CUSTS"] = IgnoreNotFoundCustomers ? "N" : "O";
                model["IGNORE_NOT_FOUND_VENDS"] = IgnoreNotFoundVendors ? "N" : "O";
                model["IGNORE_NOT_FOUND_ACCOUNTS"] = IgnoreNotFoundAccounts ? "N" : "O";
            }

            // The model must be bound after every key is filled in, including those for the
            // direction-specific fields.
            f.Bind(model);
            // On cancel nothing is written back, so every field keeps the value it had before the
            // dialog.
            if (f.ShowDialog(ownerForm) != DialogResult.OK)
            {
                return false;
            }

            TransferItemsApografi = QuarofenStr.Yes(model["ITEMS_APOGR"]);
            // The selection comes back through Cv.ToInteger as the cost method index.
            ItemsCostMethod = Cv.ToInteger(model["ITEMS_METHOD"]);
            TransferCustomersApografi = QuarofenStr.Yes(model["CUSTS_APOGR"]);
            TransferVendorsApografi = QuarofenStr.Yes(model["VENDS_APOGR"]);
            TransferAccountsApografi = QuarofenStr.Yes(model["ACNTS_APOGR"]);
            TransferPendingReceivables = QuarofenStr.Yes(model["AX_APOGR"]);
            TransferPendingOffersOrders = QuarofenStr.Yes(model["OFF_ORD_APOGR"]);
            TransferPendingEconomicTxns = QuarofenStr.Yes(model["COPY_ECO_TXNS"]);

            if (IsOpeningYear)
            {
                ResetInvoicesNumbering = QuarofenStr.Yes(model["RESET_INVOICES_NUMBERING"]);
            }
            if (IsClosingYear)
            {
                IgnoreNotFoundItems = QuarofenStr.Yes(model["IGNORE_NOT_FOUND_ITEMS"]);
                IgnoreNotFoundCustomers = QuarofenStr.Yes(model["IGNORE_NOT_FOUND_CUSTS"]);
                IgnoreNotFoundVendors = QuarofenStr.Yes(model["IGNORE_NOT_FOUND_VENDS"]);
                IgnoreNotFoundAccounts = QuarofenStr.Yes(model["IGNORE_NOT_FOUND_ACCOUNTS"]);
            }

            return true;
        }
    }
}
