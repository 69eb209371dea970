/*
 * Drives Em's master-file and transaction forms the way a user does. A menu entry is clicked after
 * the trial-licence check, a new record's boxes are typed one at a time, grid cells are edited
 * through their editors, and F10 saves. Non-public WinForms members are reached by reflection, so
 * renaming them breaks these helpers only at run time. Each test opens an EmCompany for the
 * current year, a Dialogs collector from answering() and the main window, and the using chain
 * disposes them in reverse order. Messages raised on the way collect in Seen. Results are checked
 * by reopening the record through Εμφάνιση or by loading the posted rows from em.Db.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Menus;
using Em;
using Tests.Gl;
using Xunit;

namespace Tests.Em
{
    /// <summary>
    /// EM-1..8, 13, 16..18: each form opened from Em's menu (MainForm.prepareMenuEntries), a
    /// record typed box by box, saved with F10, reopened with Εμφάνιση or its postings checked.
    /// </summary>
    public class MasterFilesTests
    {
        /// <summary>The menu entry clicked, behind the licence check with a fresh install's trial licence.</summary>
        internal static StatefulModelForm menu(EmCompany em, DesignersTests.Main main, string top, string leaf)
        {
            // A null from click passes through this cast unchanged, but a window of another type
            // makes it throw InvalidCastException.
            return (StatefulModelForm)click(em, main, top, leaf);
        }

        /// <summary>The same for an entry that may open no window; the last window open is returned.</summary>
        internal static Form click(EmCompany em, DesignersTests.Main main, string top, string leaf)
        {
            // checkTrialLicense is a private static of QuarofenUi and is invoked with the root
            // tables, the licence and the main window. A change to its name or parameters makes
            // GetMethod return null or Invoke throw.
            typeof(QuarofenUi).GetMethod("checkTrialLicense", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { em.Environment.RootTables, em.Environment.License, main });
            // The entries are read from the private field of this MainForm instance. First throws
            // unless a top entry and a leaf have exactly the captions given, accents included.
            var entries = (MenuEntriesCollection)typeof(global::Em.MainForm).GetField("mainMenuEntries", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            var entry = entries.Cast<MenuEntry>().First(e => e.Caption == top).Entries.Cast<MenuEntry>().First(e => e.Caption == leaf);
            // ClickHandler is called with the entry itself, the same way a menu click would call
            // it.
            entry.ClickHandler(entry);
            // LastOrDefault gives null when no MDI child is open, for example when the entry only
            // shows a message.
            return main.MdiChildren.LastOrDefault();
        }

        /// <summary>Νέα εγγραφή, then each box typed (ATTRIBUTE=text) and validated as the user leaves it.</summary>
        static void create(StatefulModelForm form, params string[] typed)
        {
            // The new-record command is picked by its caption before any box is typed.
            EmJobsTests.choose(form, "Νέα εγγραφή");
            foreach (var t in typed)
            {
                // The attribute is the text before the first '=' and the value is everything after
                // it, so a value may hold '=' itself: "NOTE1=a=b" types "a=b" into NOTE1. First
                // throws if the form has no box for that attribute.
                var box = form.Controls.OfType<QuarofenTextBox>().First(b => b.AttributeName == t.Split('=')[0]);
                // The box is made active before its text is set. Activating the next box is
                // therefore what leaves this one and validates it, and the last box typed is
                // validated only when save runs.
                form.ActiveControl = box;
                box.Text = t.Substring(t.IndexOf('=') + 1);
            }
        }

        /// <summary>A grid cell typed: its editor opened, the text typed, Enter.</summary>
        internal static void cell(Form form, int column, string text)
        {
            // Only the form's first QuarofenGrid is reached, so a form with several grids can be
            // typed into only through its first one.
            var grid = form.Controls.OfType<QuarofenGrid>().First();
            form.ActiveControl = grid;
            grid.CurrentColNo = column;
            grid.StartEditing(false, '\0');
            // The cell editor is taken as the grid's last QuarofenTextBox child once editing has
            // started.
            var box = grid.Controls.OfType<QuarofenTextBox>().Last();
            form.ActiveControl = box;
            box.Text = text;
            // Enter goes through the box's non-public ProcessCmdKey with an empty Message, the
            // path a real keystroke takes. Committing a cell can move the cursor to another row,
            // as the stock-count test shows.
            typeof(QuarofenTextBox).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new Message(), Keys.Return });
        }

        /// <summary>F10: the form validates the box the user is in, then saves.</summary>
        internal static void save(Form form)
        {
            // ProcessDialogKey is looked up on QuarofenForm, so form must derive from it; Invoke
            // on any other Form throws TargetException.
            typeof(QuarofenForm).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { Keys.F10 });
        }

        /// <summary>Εμφάνιση, the record picked in the search dialog.</summary>
        static IModel reopen(StatefulModelForm form)
        {
            EmJobsTests.choose(form, "Εμφάνιση");
            // IModel is read only after Εμφάνιση has run its search dialog through the Dialogs
            // filler.
            return form.IModel;
        }

        /// <summary>Messages answered OK; in a search dialog the user takes the row found (Enter), or leaves an empty one (Esc).</summary>
        internal static Dialogs answering()
        {
            // Every dialog is answered OK unless Fill below changes Answer for it.
            var d = new Dialogs(DialogResult.OK);
            d.Fill = f =>
            {
                d.Answer = DialogResult.OK;
                // Anything that is not a LookupForm counts as a message: it is answered OK and
                // stays in Seen, where noDialogs reports it.
                if (!(f is LookupForm)) return;
                ((LookupForm)f).PerformCommit();
                // A lookup committed with OK is taken out of Seen, so a successful Εμφάνιση leaves
                // no trace. An empty lookup stays in Seen and is cancelled, which makes a later
                // noDialogs fail on it.
                if (f.DialogResult == DialogResult.OK) d.Seen.RemoveAt(d.Seen.Count - 1);
                else d.Answer = DialogResult.Cancel;
            };
            return d;
        }

        static void noDialogs(Dialogs dialogs)
        {
            // The recorded messages are joined into the failure text so that an unexpected one
            // appears in the test output.
            Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));
        }

        [Fact]
        public void EM1_ItemTypedSavedAndReopened()
        {
            // The company, the dialog collector and the main window are disposed in reverse order
            // when the block ends.
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                var form = menu(em, main, "Αρχεία", "Αποθήκη");
                // The price is typed with a comma as its decimal separator and is read back as
                // 2.5m.
                create(form, "ITEM=A1", "DESCRIP=Βίδα", "PRICE=2,50");
                save(form);
                noDialogs(dialogs);
                var item = (ItemRec)reopen(form);
                Assert.Equal(new object[] { "Βίδα", 2.5m }, new object[] { item.Descrip, item.Price });

                // Esc, Διόρθωση, then its customers' price list (the item-person sub-screen): Π001 at 2.20.
                em.Person(true, "Π001", "Πελάτης Α");
                // Escape leaves the record that is shown before Διόρθωση is chosen.
                typeof(QuarofenForm).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { Keys.Escape });
                EmJobsTests.choose(form, "Διόρθωση");
                // Fill is replaced, so from here on only an ItemPersonForm is filled: customer
                // code in column 0, price 2.20 in column 2, then committed.
                dialogs.Fill = f => { if (f is ItemPersonForm) { cell(f, 0, "Π001"); cell(f, 2, "2,20"); ((QuarofenForm)f).PerformCommit(); } };
                var popup = new ContextMenu();
                // getPopupMenuItems fills the new context menu with the form's commands, and the
                // price-list entry is then clicked by its caption.
                typeof(QuarofenForm).GetMethod("getPopupMenuItems", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { popup.MenuItems });
                popup.MenuItems.Cast<MenuItem>().First(m => m.Text == "Τιμοκατάλογος πελατών").PerformClick();
                // The price row is loaded back by item code, and Single fails if the commit wrote
                // no row or more than one.
                var price = (ItemCustomerRec)em.Db.ItemCustomers.LoadMany("ITEM = 'A1'", null).Cast<object>().Single();
                // COMPANY was never typed; it is the customer's name, filled in from the code.
                Assert.Equal(new object[] { "Π001", "Πελάτης Α", 2.2m }, new[] { price["CUSTNO"], price["COMPANY"], price["PRICE"] });
            }
        }

        [Fact]
        public void EM2_CustomerTypedSavedAndReopened()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                var form = menu(em, main, "Αρχεία", "Πελάτες");
                create(form, "CUSTNO=Π001", "COMPANY=Πελάτης Α", "CITY=Πάτρα", "AFM=123123128");
                save(form);
                // Because this comes after save, it also shows that the nine-digit AFM typed
                // raised no message.
                noDialogs(dialogs);
                var person = (PersonRec)reopen(form);
                Assert.Equal(new[] { "Πελάτης Α", "Πάτρα" }, new[] { person.Company, person.City });
            }
        }

        /// <summary>A cheque typed in Αξιόγραφα, then deposited: its number typed in the deposit's grid.</summary>
        [Fact]
        public void EM3_EM16_ChequeTypedThenDepositedToAnAccount()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                // The cheque type, bank and both statuses are written straight into the parameters
                // so that the boxes typed later find them.
                em.Param(em.Db.Artabl.AxiogrTypes, "ΕΠΙ", "Επιταγή εισπρακτέα", "Ε");
                em.Param(em.Db.Artabl.Banks, "ΕΤΕ", "Εθνική");
                em.Param(em.Db.Artabl.AxiogrStatuses, "ΧΑΡ", "Στο χαρτοφυλάκιο");
                em.Param(em.Db.Artabl.AxiogrStatuses, "ΚΑΤ", "Κατατέθηκε");
                // Statuses of receivables and payables "ΚΑΤ  ΚΑΤ"; the account debited, +, updated.
                em.Param(em.Db.Artabl.AxiogrTxnTypes, "ΚΑ", "Κατάθεση", null, null, "ΚΑΤ  ΚΑΤ", null, null, null, "Χ + N");
                // The account is inserted through the model with no form, so only the deposit's
                // posting changes its balance.
                var account = (AccountRec)em.Db.Accounts.Create();
                account.AccountNo = "Λ01";
                account.Company = "Τράπεζα όψεως";
                account.Insert();

                var form = menu(em, main, "Αρχεία", "Αξιόγραφα");
                // The cheque starts in status ΧΑΡ, and the deposit is expected to move it to ΚΑΤ.
                create(form, "TYPE_CODE=ΕΠΙ", "BANK_CODE=ΕΤΕ", "NUMBER=1234567", "AMOUNT=150", "EXPIRATION=30-06-24", "STATUS=ΧΑΡ");
                save(form);
                var txn = menu(em, main, "Κινήσεις", "Κινήσεις αξιογράφων");
                create(txn, "INVCODE=ΚΑ", "INVNO=1", "ACNTNO=Λ01", "COMPANY=Κατάθεση Παπαδόπουλου");
                // The cheque is placed on the deposit by typing its number into column 2 of the
                // deposit's grid.
                cell(txn, 2, "1234567");
                save(txn);
                noDialogs(dialogs);
                // The type's posting setting debits Λ01 with the cheque's amount, so its balance
                // goes from 0 to 150.
                Assert.Equal(150m, em.Db.Accounts.LoadRec("Λ01").Ypoloipo);
                // The cheque form is reopened after the deposit, so STATUS now shows the ΚΑΤ set
                // by the transaction type.
                var cheque = reopen(form);
                Assert.Equal(new object[] { 150m, "ΚΑΤ" }, new[] { cheque["AMOUNT"], cheque["STATUS"] });
                Assert.Equal("Κατάθεση Παπαδόπουλου", reopen(txn)["COMPANY"]); // as typed after the account
            }
        }

        /// <summary>An account typed in Λογαριασμοί, an economic transaction posted to it, its balance shown.</summary>
        [Fact]
        public void EM4_EM17_AccountTypedThenAnEconomicTransactionPostsToIt()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                // The expense type's posting setting makes a transaction of this type add its
                // amount to the account's balance.
                em.Param(em.Db.Artabl.EcoTxnTypes, "ΕΞ", "Εξοδα", "Χ + N");
                var accounts = menu(em, main, "Αρχεία", "Λογαριασμοί");
                create(accounts, "ACNTNO=Λ01", "COMPANY=Ταμείο", "CITY=Πάτρα");
                save(accounts);
                var form = menu(em, main, "Κινήσεις", "Οικονομικές κινήσεις");
                create(form, "CASHCODE=ΕΞ", "NUMBER=1", "ACNTNO=Λ01", "REFERENCE=Ενοίκιο", "AMOUNT=300");
                save(form);
                noDialogs(dialogs);
                var account = reopen(accounts);
                // One expense of 300 on a new account gives a YPOLOIPO of 300.
                Assert.Equal(new object[] { "Ταμείο", 300m }, new[] { account["COMPANY"], account["YPOLOIPO"] });
                // A date of last year is refused.
                create(form, "CASHCODE=ΕΞ", "NUMBER=2", "CASHDATE=" + DateTime.Today.AddYears(-1).ToString("dd-MM-yy"), "ACNTNO=Λ01");
                Assert.Contains(dialogs.Seen, s => s.Contains("Ημερομηνία εκτός χρήσης"));
            }
        }

        [Fact]
        public void EM5_RecipeTypedWithAnIngredientSavedAndReopened()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                // Both items are created directly, since the recipe's product box and its
                // ingredient cell look them up.
                em.Item("A1", "Αλεύρι");
                em.Item("P1", "Ψωμί");
                var form = menu(em, main, "Αρχεία", "Συνταγές");
                create(form, "COOKNO=Σ1", "DESCRIP=Ψωμί χωριάτικο", "ITEM=P1", "QTY=2");
                // Column 0 takes the ingredient's code and column 2 its quantity of 3.
                cell(form, 0, "A1");
                cell(form, 2, "3");
                save(form);
                noDialogs(dialogs);
                var recipe = reopen(form);
                Assert.Equal("P1", recipe["ITEM"]);
                // Lines is the recipe's related list, and Single requires exactly the one
                // ingredient typed.
                var ingredient = recipe.RelatedModelList("Lines").Cast<RecipeLineRec>().Single();
                Assert.Equal(3m, ingredient["QTY"]);
                // RelatedMaster is the line's recipe, so the description checked is the recipe's,
                // not the ingredient's.
                Assert.Equal("Ψωμί χωριάτικο", ingredient.RelatedMaster.Descrip);
            }
        }

        [Fact]
        public void EM6_WarrantyOfASerialNumberTypedSavedAndReopened()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                em.Item("A1", "Ψυγείο");
                em.Person(true, "Π001", "Πελάτης Α");
                var sn = (ItemSerialNumRec)em.Db.ItemSerialNums.Create(); // as the item's serial numbers keep it
                sn.Item = "A1";
                sn.SerialNum = "SN123";
                sn.Insert();
                var form = menu(em, main, "Αρχεία", "Εγγυήσεις");
                // SN must name a serial number already stored for item A1, which is why it was
                // inserted above.
                create(form, "ITEM=A1", "SN=SN123", "CUSTNO=Π001", "START=01-02-24", "END=01-02-26");
                save(form);
                noDialogs(dialogs);
                var warranty = reopen(form);
                // CUST_COMPANY is filled in from the CUSTNO typed.
                Assert.Equal(new object[] { "SN123", "Πελάτης Α" }, new[] { warranty["SN"], warranty["CUST_COMPANY"] });
            }
        }

        /// <summary>An installation typed, then a work note for it.</summary>
        [Fact]
        public void EM7_EM18_InstallationTypedThenAWorkNoteForIt()
        {
            // The variable is saved here and restored in finally. That finally is inside the using
            // chain, so the variable is restored before main, dialogs and em are disposed.
            string config = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            try
            {
                em.Param(em.Db.Artabl.WorkNoteTypes, "ΔΕ", "Δελτίο εργασίας");
                em.Param(em.Db.Artabl.InstallationCategories, "ΚΛ", "Κλιματισμός", "ΦΕ1  1RAW"); // form ΦΕ1, 1 copy, printer RAW
                var customer = em.Person(true, "Π001", "Πελάτης Α");
                // The address is stored on the customer because the printed form reads it through
                // @cust_address1.
                customer.Address1 = "Ερμού 5";
                customer.Update();
                em.Item("A1", "Κλιματιστικό");
                var form = menu(em, main, "Αρχεία", "Εγκαταστάσεις");
                create(form, "INSTNO=Ε1", "DESCRIP=Κλιματισμός γραφείων", "CUSTNO=Π001", "CATEGORY=ΚΛ");
                // The installation's single line, item A1, is checked later through RelatedItem.
                cell(form, 0, "A1");
                save(form);
                var note = menu(em, main, "Κινήσεις", "Δελτία εργασίας");
                // The note names both the installation and the item, and once reopened its
                // INSTNO-DESCR shows the installation's description.
                create(note, "INVCODE=ΔΕ", "INVNO=1", "CUSTNO=Π001", "INSTNO=Ε1", "ITEM=A1");
                save(note);
                noDialogs(dialogs);
                var installation = reopen(form);
                Assert.Equal("Κλιματισμός γραφείων", installation["DESCRIP"]);
                Assert.Equal("Κλιματιστικό", installation.RelatedModelList("Lines").Cast<InstallationItemRec>().Single().RelatedItem.Descrip);
                var reopened = reopen(note);
                Assert.Equal(new object[] { "Ε1", "Κλιματισμός γραφείων", "A1" }, new[] { reopened["INSTNO"], reopened["INSTNO-DESCR"], reopened["ITEM"] });

                // Ctrl+P on the installation, through the category's text form on the raw queue
                // "RAW" (as EmReportsTests.ALL13 uses it): the customer's address and the line's item.
                if (Array.IndexOf(PrinterManager.GetInstalledPrintersNames(), "RAW") < 0)
                    return;
                // Without a RAW queue the test returns after the form checks. Otherwise, printer
                // settings are read and written under the company's files folder rather than the
                // user's own configuration.
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", em.Folder.FilesPath);
                var printers = PrinterManager.LoadPrintersInfos();
                // Array.Find returns null, and this line throws, if the saved settings hold no
                // entry for RAW.
                Array.Find(printers, p => p.PrinterName == "RAW").IsDotMatrix = true;
                PrinterManager.SavePrintersInfos(printers);
                // The print form goes into the root tables under the code ΦΕ1 that the
                // installation category names.
                var rec = (PrintFormRec)em.Environment.RootTables.PrintForms.Create();
                rec.Prefix = "NST";
                rec.Code = "ΦΕ1";
                rec.Title = "Εγκατάσταση";
                rec.IsDos = true;
                rec.Content = "ΕΓΚΑΤΑΣΤΑΣΗ @instno ΣΤΗ @cust_address1\n@lines:2\nΕΙΔΟΣ @item\nΤΕΛΟΣ";
                rec.Insert();
                // Ctrl+P goes through Control's non-public ProcessCmdKey, so the form's own
                // override handles it.
                typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new Message(), Keys.Control | Keys.P });
                // Seen must hold only the print question, which was answered OK; anything else is
                // listed in the failure text.
                Assert.True(dialogs.Seen.Count == 1 && dialogs.Seen[0].EndsWith("Να εκτυπωθεί η εγκατάσταση;"), string.Join("\n", dialogs.Seen)); // only the question, answered OK
                // Each value may be followed by spaces, and lines must end in CRLF. rawJob returns
                // what reached the RAW queue.
                Assert.Matches("ΕΓΚΑΤΑΣΤΑΣΗ Ε1 +ΣΤΗ Ερμού 5 *\r\nΕΙΔΟΣ A1 *\r\n", EmReportsTests.rawJob());
            }
            finally { System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config); }
        }

        [Fact]
        public void EM8_CommentTypedSavedAndReopened()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                var form = menu(em, main, "Αρχεία", "Σχόλια παραστατικών");
                create(form, "NCODE=Σ1", "NTITLE=Παράδοση", "NOTE1=Παράδοση στην έδρα");
                save(form);
                noDialogs(dialogs);
                // Only the longer note text is checked once the record is reopened.
                Assert.Equal("Παράδοση στην έδρα", reopen(form)["NOTE1"]);
            }
        }

        [Fact]
        public void EM13_ImportTypedPostsStock()
        {
            using (var em = new EmCompany(DateTime.Today.Year))
            using (var dialogs = answering())
            using (var main = DesignersTests.open(em))
            {
                // Import types are the purchase types after 'Ω'; their warehouse posting "+ N N".
                em.Param(em.Db.Artabl.PurchTypes, "ΩΕ", "Εισαγωγή", null, null, null, null, null, "+ N N", "+ N N", "+ N");
                // A1 exists before the import, so the ITEM box typed below can find it.
                em.Item("A1", "Βίδα", 2.5m);
                var form = menu(em, main, "Κινήσεις", "Εισαγωγές");
                create(form, "INVCODE=ΩΕ", "INVNO=1", "ITEM=A1", "QTY=10", "PRICE=1,5");
                save(form);
                noDialogs(dialogs);
                var item = em.Db.Items.LoadRec("A1");
                // Ten pieces at 1.5 give the item YtdEisQty 10 and YtdEisAj 15 (10 × 1.5).
                Assert.Equal(new[] { 10m, 15m }, new[] { item.YtdEisQty, item.YtdEisAj });
                // The same 10 are posted to warehouse 01's stock of A1.
                Assert.Equal(10m, em.Db.ItemStorages.LoadRec("01", "A1").YtdEisQty);
                // The item's cost changes later, as a purchase changes it; the line keeps its price.
                item.Cost = 4m;
                item.Update();
                // Reopening shows the line's own stored 1.5, not the item's new cost of 4.
                Assert.Equal(1.5m, reopen(form)["PRICE"]);
            }
        }
    }
}
