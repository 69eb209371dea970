/*
 * Home screen of the retail till. It fills its host, shows the current register, that register's
 * shift and the transaction count of its current batch, and offers buttons to pick a register,
 * open or close a shift, enter sales, print the X journal, issue or reprint a Z, reprint a
 * receipt, change settings and exit. The handlers check their preconditions against
 * app.CurrentRegister, ask the user through the shared dialog forms, then call the App method that
 * does the work; exceptions from closing a batch and from printing are shown in a message instead
 * of escaping. Calls that act on the current batch pass LastBatchNo + 1. refreshInfo rebuilds the
 * info labels when the control becomes visible, when App reports a change to the register,
 * configuration or shift state, and after the register, shift, Z and settings actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Em;
using Retail.UiLib;
using Retail.AppModel;

namespace Retail.Ui
{
    /// <summary>
    /// Keeps no data of its own besides the App reference; every label value is read again from App
    /// and its CurrentRegister each time refreshInfo runs.
    /// </summary>
    class HomeScreen : UserControl
    {
        /// <summary>
        /// Shared application model; all database access, printing and screen switching go through
        /// it.
        /// </summary>
        App app;

        public HomeScreen(App app)
        {
            this.app = app;
            // Subscribes before the designer controls exist, so the handler relies on App not
            // raising PropertyChanged during this constructor.
            this.app.PropertyChanged += new PropertyChangedEventHandler(app_PropertyChanged);
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            // With no anchors, the fixed 732x456 panel keeps its relative position as the docked
            // control resizes, so it stays roughly centred instead of stretching.
            panel1.Anchor = AnchorStyles.None;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Refreshes only on becoming visible, so returning from the sales screen shows counts
            // that include the sales just made.
            if (Visible)
            {
                refreshInfo();
            }
        }

        /// <summary>
        /// Replacing the App here does not move the PropertyChanged subscription made in the
        /// constructor; it stays on the first instance.
        /// </summary>
        public App App
        {
            get { return app; }
            set { app = value; }
        }

        void app_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three property names trigger a refresh; any other change on App is
            // ignored here.
            if (e.PropertyName == "CurrentRegister" || e.PropertyName == "Configuration" || e.PropertyName == "ShiftIsOpen")
            {
                refreshInfo();
            }
        }

        /// <summary>
        /// Fills the register, shift and transaction labels from CurrentRegister. Example:
        /// LastBatchNo 41 makes it count batch 42; with 5 sales and NeedBatchClose true the label
        /// reads the count, the sales word and the Z-required note.
        /// </summary>
        void refreshInfo()
        {
            // REGISTER
            lblRegister.Text = app.CurrentRegister == null ? "Καμμία" : app.CurrentRegister.RegNo + ", " + app.CurrentRegister.Descrip;

            // REGISTER
            if (app.CurrentRegister == null)
            {
                // Without a register the method returns early, so btnShift keeps whatever text it
                // last had.
                lblRegister.Text = "Καμμία";
                lblShift.Text = string.Empty;
                lblTxns.Text = string.Empty;
                return;
            }

            lblRegister.Text = app.CurrentRegister.RegNo + ", " + app.CurrentRegister.Descrip;

            // SHIFT and BUTTON
            if (app.CurrentRegister.ShiftIsOpen)
            {
                lblShift.Text = "Ταμίας: " + app.CurrentRegister.ShiftCashier;
                btnShift.Text = "Λήξη";
            }
            else
            {
                lblShift.Text = "Καμμία";
                btnShift.Text = "Εναρξη";
            }

            // NEW Z
            int count = app.CountBatchTxns(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1);
            // An empty batch returns here, before NeedBatchClose is asked, so no Z note is ever
            // shown for zero sales.
            if (count == 0)
            {
                lblTxns.Text = "Καμμία";
                return;
            }

            string sZ = app.NeedBatchClose(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1) ? ", απαιτείται έκδοση Ζ" : string.Empty;
            lblTxns.Text = count.ToString() + " πωλήσεις" + sZ;
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            // Get the register
            List<RetailRegisterRec> recList = new List<RetailRegisterRec>();
            // Fills recList with the register records; the index chosen below maps straight back
            // into this list, so the order loaded here is the order shown.
            app.Environment.EmDatabase.RetailRegisters.LoadMany(string.Empty, "REGNO", null, recList, 0);
            if (recList.Count == 0)
            {
                InformationForm.Inform("Δεν βρέθηκαν ταμειακές μηχανές.", this);
                return;
            }

            // Make list for selection
            List<string> selStrings = new List<string>();
            foreach (RetailRegisterRec rec in recList)
            {
                selStrings.Add(rec.RegNo + " - " + rec.Descrip);
            }

            // Select from list
            int selected = SelectionForm.SelectOne("Επιλογή ταμειακής", selStrings, this);
            // SelectOne gives -1 when the user cancels, leaving the current register unchanged.
            if (selected == -1)
            {
                return;
            }

            // Change current register
            app.CurrentRegister = recList[selected];

            // Configuration changed completely
            app.PerformConfigurationChanged();

            // Updates the labels directly rather than depending on App raising PropertyChanged for
            // the new register.
            refreshInfo();
        }

        private void btnShift_Click(object sender, EventArgs e)
        {
            if (app.CurrentRegister == null)
            {
                InformationForm.Inform("Επιλέξτε ταμειακή μηχανή", this);
                return;
            }

            // The same button closes or opens the shift; refreshInfo sets its caption to match the
            // register's ShiftIsOpen state.
            if(app.CurrentRegister.ShiftIsOpen)
            {
                //Close Shift
                decimal cash = 0;
                // The counted cash starts at 0 and is filled through ref; cancelling leaves the
                // shift open.
                if (!DataEntryForm.GetNumber("Λήξη Βάρδιας", "Καταμέτρηση ταμείου", this, ref cash))
                {
                    return;
                }

                // An empty printer name skips printing but not the close; a print exception is
                // reported and the shift still closes below.
                if (app.CurrentRegister.GeneralPrinterName.Length == 0)
                {
                    InformationForm.Inform("Η πληροφορία δεν θα τυπωθεί,\r\nδεν έχει επιλεχθεί εκτυπωτής", this);
                }
                else
                {
                    try
                    {
                        app.PrintShiftInfo(app.CurrentRegister.RegNo, cash, this);
                    }
                    catch (Exception ex)
                    {
                        InformationForm.Inform("Παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
                    }
                }

                // Runs whether shift info printed, failed or was skipped for lack of a printer.
                app.CurrentRegister.CloseShift();
            }
            else
            {
                //Open Shift

                if (app.NeedBatchClose(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1))
                {
                    InformationForm.Inform("Απαιτείται έκδοση Ζ", this);
                    return;
                }

                // A shift cannot open while NeedBatchClose reports the current batch needs a Z,
                // checked just above.
                string cashierCode = string.Empty;
                // Repeats until CashierCodeValid accepts the code or the user cancels; a cancel at
                // any prompt leaves the shift closed.
                while (true)
                {
                    if (!DataEntryForm.GetPassword("Έναρξη Βάρδιας", "Κωδικός ταμία", this, ref cashierCode))
                    {
                        return;
                    }

                    if (app.CashierCodeValid(cashierCode))
                    {
                        break;
                    }

                    InformationForm.Inform("Ο κωδικός ταμία δεν είναι αποδεκτός", this);
                }

                decimal cash = 0;
                if (!DataEntryForm.GetNumber("Έναρξη Βάρδιας", "Μετρητά ταμείου", this, ref cash))
                {
                    return;
                }

                // Opens the shift only after both a valid cashier code and the opening cash have
                // been entered.
                app.CurrentRegister.OpenShift(cashierCode, cash);
            }

            refreshInfo();
        }

        /// <summary>
        /// Sales need a register, no pending Z and an open shift, checked in that order so the
        /// first failing rule is the one reported.
        /// </summary>
        private void btnPosSales_Click(object sender, EventArgs e)
        {
            if (app.CurrentRegister == null)
            {
                InformationForm.Inform("Επιλέξτε ταμειακή μηχανή", this);
                return;
            }

            // Check if Z is needed
            if (app.NeedBatchClose(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1))
            {
                InformationForm.Inform("Απαιτείται έκδοση Ζ", this);
                return;
            }

            // Check if shift is open
            if (!app.CurrentRegister.ShiftIsOpen)
            {
                InformationForm.Inform("Κάντε Έναρξη Βάρδιας", this);
                return;
            }

            // Show Sales Screen and act according to result
            app.ShowSalesScreen();
            // When the sales screen hides, control returns to the home screen, whose
            // OnVisibleChanged then refreshes the counts.
            app.SalesScreen.VisibleChanged += delegate(object o, EventArgs oe)
                {
                    if (!app.SalesScreen.Visible)
                    {
                        app.ShowHomeScreen();
                    }
                };
        }

        private void btnPrintJournal_Click(object sender, EventArgs e)
        {
            if (app.CurrentRegister == null)
            {
                InformationForm.Inform("Επιλέξτε ταμειακή μηχανή", this);
                return;
            }

            // Refuses when the current batch (LastBatchNo + 1) has no transactions, before asking
            // for confirmation.
            if (app.CountBatchTxns(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1) == 0)
            {
                InformationForm.Inform("Δεν βρέθηκαν κινήσεις από το τελευταίο Ζ", this);
                return;
            }

            if (!ConfirmationForm.Confirm("Να τυπωθούν οι κινήσεις από το τελευταίο Ζ;", this))
            {
                return;
            }

            // Unlike the shift close, nothing else depends on the print here, so a missing printer
            // simply ends the action.
            if (app.CurrentRegister.GeneralPrinterName.Length == 0)
            {
                InformationForm.Inform("Η πληροφορία δεν θα τυπωθεί,\r\nδεν έχει επιλεχθεί εκτυπωτής", this);
                return;
            }

            try
            {
                app.PrintJournalsX(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1, this);
            }
            catch (Exception ex)
            {
                InformationForm.Inform("Παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// A Z is refused while a shift is open; with zero transactions it is still allowed after
        /// an extra confirmation.
        /// </summary>
        private void btnCloseBatch_Click(object sender, EventArgs e)
        {
            if (app.CurrentRegister == null)
            {
                InformationForm.Inform("Επιλέξτε ταμειακή μηχανή", this);
                return;
            }

            // Is shift open?
            if (app.CurrentRegister.ShiftIsOpen)
            {
                InformationForm.Inform("Υπάρχει βάρδια σε εξέλιξη", this);
                return;
            }

            int txns = app.CountBatchTxns(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1);
            if (txns == 0)
            {
                if (!ConfirmationForm.Confirm("Δεν βρέθηκαν συναλλαγές\r\nΗ έκδοση Ζ δεν είναι απαραίτητη\r\n\r\nΕίστε σίγουρος για την έκδοση Ζ;", this))
                {
                    return;
                }
            }
            else if (!ConfirmationForm.Confirm("Βρέθηκαν " + txns.ToString() + " συναλλαγές\r\n\r\nΕίστε σίγουρος για την έκδοση Ζ;", this))
            {
                return;
            }

            try // Close Batch
            {
                // Closes the current batch, LastBatchNo + 1.
                app.CloseBatch(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo + 1, this);
            }
            catch (Exception ex)
            {
                InformationForm.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
                // A failed close stops here: no Z is printed and the labels are not refreshed.
                return;
            }

            // Print Z
            if (app.CurrentRegister.GeneralPrinterName.Length == 0)
            {
                InformationForm.Inform("Η πληροφορία δεν θα τυπωθεί,\r\nδεν έχει επιλεχθεί εκτυπωτής", this);
            }
            else
            {
                try
                {
                    // Passes LastBatchNo without the +1, read after CloseBatch has run; this names
                    // the batch just closed only if CloseBatch advanced the register's
                    // LastBatchNo.
                    app.PrintBatchZ(app.CurrentRegister.RegNo, app.CurrentRegister.LastBatchNo, this);
                }
                catch (Exception ex)
                {
                    InformationForm.Inform("Παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
                }
            }

            // Refresh info
            refreshInfo();
        }

        /// <summary>
        /// Reprints any existing Z for the current register; nothing is written, so no refresh
        /// follows.
        /// </summary>
        private void btnRepritnZ_Click(object sender, EventArgs e)
        {
            if (app.CurrentRegister == null)
            {
                InformationForm.Inform("Επιλέξτε ταμειακή μηχανή", this);
                return;
            }

            int zNo = 0;
            while (true)
            {
                // Each prompt starts from LastBatchNo, and the entered value is converted to an
                // int before the lookup.
                decimal zNoDecimal = app.CurrentRegister.LastBatchNo;
                if (!DataEntryForm.GetNumber("Επανεκτύπωση Ζ", "Αριθμός Ζ", this, ref zNoDecimal))
                {
                    return;
                }

                zNo = Cv.ToInteger(zNoDecimal);

                // Exists?
                if (app.Environment.EmDatabase.RetailBatches.RecExists(app.CurrentRegister.RegNo, zNo))
                {
                    // Leaves the loop only for a batch record that exists for this register;
                    // otherwise the user is told and asked again, or may cancel.
                    break;
                }

                // Not found!
                InformationForm.Inform("Η εγγραφή Ζ δεν βρέθηκε!\r\n" + "Ταμειακή: " + app.CurrentRegister.RegNo + ", Αριθμός Ζ: " + zNo.ToString(), this);
            }
            
            // Check if printer is set
            if (app.CurrentRegister.GeneralPrinterName.Length == 0)
            {
                // Checked after the number is chosen, so a missing printer is only reported at the
                // end.
                InformationForm.Inform("Η πληροφορία δεν θα τυπωθεί,\r\nδεν έχει επιλεχθεί εκτυπωτής", this);
                return;
            }

            // Print Z
            try
            {
                app.PrintBatchZ(app.CurrentRegister.RegNo, zNo, this);
            }
            catch (Exception ex)
            {
                InformationForm.Inform("Παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
            }
        }

        /// <summary>
        /// Settings need AllowManagement; a cancelled dialog leaves configuration and the register
        /// untouched.
        /// </summary>
        private void btnManagement_Click(object sender, EventArgs e)
        {
            if (!app.AllowManagement)
            {
                InformationForm.Inform("Δεν έχετε δικαιώματα Διαχείρισης", this);
                return;
            }

            ConfigurationForm form = new ConfigurationForm(app);
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            app.SaveConfiguration();
            if (app.CurrentRegister != null)
            {
                // Reloads the register by RegNo so edits made in the dialog replace the in-memory
                // record before listeners are told of the change.
                app.CurrentRegister = app.Environment.EmDatabase.RetailRegisters.LoadRec(app.CurrentRegister.RegNo);
            }
            app.PerformConfigurationChanged();

            refreshInfo();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // FindForm is null when the control is not hosted in a form; then nothing happens.
            Form parent = FindForm();
            if (parent == null)
            {
                return;
            }

            parent.Close();
        }

        /// <summary>
        /// Looks up a sale by register and number, loads its lines, then prints it through
        /// PrintRetailSale.
        /// </summary>
        private void btnReprintSale_Click(object sender, EventArgs e)
        {
            if (app.CurrentRegister == null)
            {
                InformationForm.Inform("Επιλέξτε ταμειακή μηχανή", this);
                return;
            }

            RetailSaleRec salerec = null;
            int billNumber = 0;
            while (true)
            {
                // The prompt's default value is LastBatchNo; the entered number is used as the
                // bill number.
                decimal invNoDecimal = app.CurrentRegister.LastBatchNo;
                if (!DataEntryForm.GetNumber("Επανεκτύπωση απόδειξης", "Αριθμός απόδειξης", this, ref invNoDecimal))
                {
                    return;
                }

                billNumber = Cv.ToInteger(invNoDecimal);

                // Exists?
                salerec = app.Environment.EmDatabase.RetailSales.LoadRec(app.CurrentRegister.RegNo, billNumber);
                // LoadRec returning null means no such sale, and the loop asks again.
                if (salerec != null)
                {
                    break;
                }

                // Not found!
                InformationForm.Inform("Η πώληση δεν βρέθηκε!\r\n" + "Ταμειακή: " + app.CurrentRegister.RegNo + ", Αριθμός πώλησης: " + billNumber.ToString(), this);
            }

            // Load lines
            salerec.LoadLines();

            // Check for custom printer
            if (app.CurrentRegister.ReceiptPrintDeviceType_WindowsPrinter && app.CurrentRegister.ReceiptWindowsPrinterName.Length == 0)
            {
                InformationForm.Inform("Η απόδειξη δεν θα τυπωθεί,\r\nδεν έχει επιλεχθεί εκτυπωτής αποδείξεων", this);
                return;
            }

            // Proceed to print
            try
            {
                // Only a Windows-printer receipt device needs a printer name; other device types
                // reach this call without that check.
                app.PrintRetailSale(app.CurrentRegister, salerec);
            }
            catch (Exception ex)
            {
                InformationForm.Inform("Παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
            }
        }

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is only created by the designer when needed; null means there is nothing
            // extra to dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblShift = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblTxns = new System.Windows.Forms.Label();
            this.lblRegister = new System.Windows.Forms.Label();
            this.btnExit = new global::Retail.UiLib.TouchButton();
            this.btnPrintJournal = new global::Retail.UiLib.TouchButton();
            this.btnManagement = new global::Retail.UiLib.TouchButton();
            this.btnRepritnZ = new global::Retail.UiLib.TouchButton();
            this.btnCloseBatch = new global::Retail.UiLib.TouchButton();
            this.btnRegister = new global::Retail.UiLib.TouchButton();
            this.btnShift = new global::Retail.UiLib.TouchButton();
            this.btnPosSales = new global::Retail.UiLib.TouchButton();
            this.btnReprintSale = new global::Retail.UiLib.TouchButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.lblShift);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.lblTxns);
            this.panel1.Controls.Add(this.lblRegister);
            this.panel1.Controls.Add(this.btnExit);
            this.panel1.Controls.Add(this.btnPrintJournal);
            this.panel1.Controls.Add(this.btnManagement);
            this.panel1.Controls.Add(this.btnReprintSale);
            this.panel1.Controls.Add(this.btnRepritnZ);
            this.panel1.Controls.Add(this.btnCloseBatch);
            this.panel1.Controls.Add(this.btnRegister);
            this.panel1.Controls.Add(this.btnShift);
            this.panel1.Controls.Add(this.btnPosSales);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(732, 456);
            this.panel1.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.BackColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(12, 48);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(708, 2);
            this.label5.TabIndex = 66;
            this.label5.Text = "label4";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.BackColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(12, 384);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(708, 2);
            this.label4.TabIndex = 66;
            this.label4.Text = "label4";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 14.25F);
            this.label3.Location = new System.Drawing.Point(12, 216);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(120, 48);
            this.label3.TabIndex = 65;
            this.label3.Text = "Κινήσεις";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblShift
            // 
            this.lblShift.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblShift.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblShift.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblShift.Location = new System.Drawing.Point(144, 156);
            this.lblShift.Name = "lblShift";
            this.lblShift.Size = new System.Drawing.Size(396, 48);
            this.lblShift.TabIndex = 61;
            this.lblShift.Text = "Ταμίας 0101";
            this.lblShift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 14.25F);
            this.label2.Location = new System.Drawing.Point(12, 156);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 48);
            this.label2.TabIndex = 60;
            this.label2.Text = "Βάρδια";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 14.25F);
            this.label6.Location = new System.Drawing.Point(12, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(624, 32);
            this.label6.TabIndex = 64;
            this.label6.Text = "ΦΟΙΝΙΞ Εντατική Λιανική";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F);
            this.label1.Location = new System.Drawing.Point(12, 96);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 48);
            this.label1.TabIndex = 64;
            this.label1.Text = "Ταμειακή";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTxns
            // 
            this.lblTxns.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTxns.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblTxns.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTxns.Location = new System.Drawing.Point(144, 216);
            this.lblTxns.Name = "lblTxns";
            this.lblTxns.Size = new System.Drawing.Size(396, 48);
            this.lblTxns.TabIndex = 63;
            this.lblTxns.Text = "0 πωλήσεις, απαιτείται έκδοση Ζ";
            this.lblTxns.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblRegister
            // 
            this.lblRegister.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRegister.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblRegister.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblRegister.Location = new System.Drawing.Point(144, 96);
            this.lblRegister.Name = "lblRegister";
            this.lblRegister.Size = new System.Drawing.Size(396, 48);
            this.lblRegister.TabIndex = 62;
            this.lblRegister.Text = "01, Βασική ταμειακή";
            this.lblRegister.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnExit
            // 
            this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExit.ColorClass = global::Retail.UiLib.ButtonColorClass.DarkGray;
            this.btnExit.ColSpan = 1;
            this.btnExit.Command = null;
            this.btnExit.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnExit.Location = new System.Drawing.Point(552, 396);
            this.btnExit.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnExit.Name = "btnExit";
            this.btnExit.RowSpan = 1;
            this.btnExit.Size = new System.Drawing.Size(168, 48);
            this.btnExit.TabIndex = 59;
            this.btnExit.TabStop = false;
            this.btnExit.Text = "Εξοδος";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnPrintJournal
            // 
            this.btnPrintJournal.ColorClass = global::Retail.UiLib.ButtonColorClass.Blue;
            this.btnPrintJournal.ColSpan = 1;
            this.btnPrintJournal.Command = null;
            this.btnPrintJournal.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnPrintJournal.Location = new System.Drawing.Point(12, 324);
            this.btnPrintJournal.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnPrintJournal.Name = "btnPrintJournal";
            this.btnPrintJournal.RowSpan = 1;
            this.btnPrintJournal.Size = new System.Drawing.Size(168, 48);
            this.btnPrintJournal.TabIndex = 53;
            this.btnPrintJournal.TabStop = false;
            this.btnPrintJournal.Text = "Ημερολόγιο X";
            this.btnPrintJournal.Click += new System.EventHandler(this.btnPrintJournal_Click);
            // 
            // btnManagement
            // 
            this.btnManagement.ColorClass = global::Retail.UiLib.ButtonColorClass.DarkGray;
            this.btnManagement.ColSpan = 1;
            this.btnManagement.Command = null;
            this.btnManagement.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnManagement.Location = new System.Drawing.Point(12, 396);
            this.btnManagement.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnManagement.Name = "btnManagement";
            this.btnManagement.RowSpan = 1;
            this.btnManagement.Size = new System.Drawing.Size(168, 48);
            this.btnManagement.TabIndex = 52;
            this.btnManagement.TabStop = false;
            this.btnManagement.Text = "Ρυθμίσεις";
            this.btnManagement.Click += new System.EventHandler(this.btnManagement_Click);
            // 
            // btnRepritnZ
            // 
            this.btnRepritnZ.ColorClass = global::Retail.UiLib.ButtonColorClass.Blue;
            this.btnRepritnZ.ColSpan = 1;
            this.btnRepritnZ.Command = null;
            this.btnRepritnZ.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnRepritnZ.Location = new System.Drawing.Point(372, 324);
            this.btnRepritnZ.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnRepritnZ.Name = "btnRepritnZ";
            this.btnRepritnZ.RowSpan = 1;
            this.btnRepritnZ.Size = new System.Drawing.Size(168, 48);
            this.btnRepritnZ.TabIndex = 55;
            this.btnRepritnZ.TabStop = false;
            this.btnRepritnZ.Text = "Επανεκτύπωση Ζ";
            this.btnRepritnZ.Click += new System.EventHandler(this.btnRepritnZ_Click);
            // 
            // btnCloseBatch
            // 
            this.btnCloseBatch.ColorClass = global::Retail.UiLib.ButtonColorClass.Blue;
            this.btnCloseBatch.ColSpan = 1;
            this.btnCloseBatch.Command = null;
            this.btnCloseBatch.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnCloseBatch.Location = new System.Drawing.Point(192, 324);
            this.btnCloseBatch.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnCloseBatch.Name = "btnCloseBatch";
            this.btnCloseBatch.RowSpan = 1;
            this.btnCloseBatch.Size = new System.Drawing.Size(168, 48);
            this.btnCloseBatch.TabIndex = 58;
            this.btnCloseBatch.TabStop = false;
            this.btnCloseBatch.Text = "Εκδοση Ζ";
            this.btnCloseBatch.Click += new System.EventHandler(this.btnCloseBatch_Click);
            // 
            // btnRegister
            // 
            this.btnRegister.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRegister.ColorClass = global::Retail.UiLib.ButtonColorClass.Blue;
            this.btnRegister.ColSpan = 1;
            this.btnRegister.Command = null;
            this.btnRegister.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnRegister.Location = new System.Drawing.Point(552, 96);
            this.btnRegister.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.RowSpan = 1;
            this.btnRegister.Size = new System.Drawing.Size(168, 48);
            this.btnRegister.TabIndex = 57;
            this.btnRegister.TabStop = false;
            this.btnRegister.Text = "Επιλογή";
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // btnShift
            // 
            this.btnShift.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShift.ColorClass = global::Retail.UiLib.ButtonColorClass.Blue;
            this.btnShift.ColSpan = 1;
            this.btnShift.Command = null;
            this.btnShift.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnShift.Location = new System.Drawing.Point(552, 156);
            this.btnShift.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnShift.Name = "btnShift";
            this.btnShift.RowSpan = 1;
            this.btnShift.Size = new System.Drawing.Size(168, 48);
            this.btnShift.TabIndex = 56;
            this.btnShift.TabStop = false;
            this.btnShift.Text = "Αλλαγή";
            this.btnShift.Click += new System.EventHandler(this.btnShift_Click);
            // 
            // btnPosSales
            // 
            this.btnPosSales.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPosSales.ColorClass = global::Retail.UiLib.ButtonColorClass.Green;
            this.btnPosSales.ColSpan = 1;
            this.btnPosSales.Command = null;
            this.btnPosSales.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnPosSales.Location = new System.Drawing.Point(552, 216);
            this.btnPosSales.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnPosSales.Name = "btnPosSales";
            this.btnPosSales.RowSpan = 1;
            this.btnPosSales.Size = new System.Drawing.Size(168, 48);
            this.btnPosSales.TabIndex = 54;
            this.btnPosSales.TabStop = false;
            this.btnPosSales.Text = "Πωλήσεις";
            this.btnPosSales.Click += new System.EventHandler(this.btnPosSales_Click);
            // 
            // btnReprintSale
            // 
            this.btnReprintSale.ColorClass = global::Retail.UiLib.ButtonColorClass.Blue;
            this.btnReprintSale.ColSpan = 1;
            this.btnReprintSale.Command = null;
            this.btnReprintSale.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnReprintSale.Font = new System.Drawing.Font("Tahoma", 12F);
            this.btnReprintSale.Location = new System.Drawing.Point(552, 324);
            this.btnReprintSale.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnReprintSale.Name = "btnReprintSale";
            this.btnReprintSale.RowSpan = 1;
            this.btnReprintSale.Size = new System.Drawing.Size(168, 48);
            this.btnReprintSale.TabIndex = 55;
            this.btnReprintSale.TabStop = false;
            this.btnReprintSale.Text = "Επανεκτύπωση\\nαπόδειξης";
            this.btnReprintSale.Click += new System.EventHandler(this.btnReprintSale_Click);
            // 
            // HomeScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 14.25F);
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "HomeScreen";
            this.Size = new System.Drawing.Size(758, 485);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Stays null because the designer code adds no components to it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private TouchButton btnPosSales;
        private TouchButton btnPrintJournal;
        private TouchButton btnManagement;
        /// <summary>
        /// The designer texts of lblRegister, lblShift and lblTxns are placeholders that
        /// refreshInfo overwrites once the screen becomes visible.
        /// </summary>
        private Label lblRegister;
        private Label lblShift;
        private Label lblTxns;
        private TouchButton btnExit;
        private Label label2;
        private Label label1;
        private Label label3;
        private TouchButton btnRepritnZ;
        private TouchButton btnCloseBatch;
        private TouchButton btnRegister;
        /// <summary>
        /// Its designer caption is replaced by refreshInfo with the open or close text once a
        /// register is selected.
        /// </summary>
        private TouchButton btnShift;
        private Label label6;
        private Label label5;
        private Label label4;
        private TouchButton btnReprintSale;

    }
}
