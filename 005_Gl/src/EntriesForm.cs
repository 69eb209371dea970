/*
 * Provides a Windows form for keying, browsing, editing and deleting journal entries, where each
 * entry is a header plus debit/credit lines kept in the "Lines" list of formModel. Field and grid
 * validators check input, fill descriptions from lookups and keep the TOTAL_CREDIT/TOTAL_DEBIT
 * sums current through recalculateTotals. onLoadRec fills formModel and a separate snapshot,
 * originalFormModel, from the same rows. Insert, update and delete each run in one database
 * transaction. Update and delete first reverse the snapshot's postings and remove its rows.
 * gatherEntryRecs then stamps header fields onto the lines before they are inserted and posted
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DataBinding;

namespace Gl
   {
   /// <summary>
   /// Entry maintenance form; the base class drives the state (Inserting, Editing, Showing) and
   /// calls the on* overrides below.
   /// </summary>
   public class EntriesForm : StatefulModelForm
      {
      /// <summary>
      /// Shared database handle used by every lookup, load, insert and posting in the form.
      /// </summary>
      GlDatabase database;
      /// <summary>
      /// Working model bound to the screen; header values live in its own fields, and the lines
      /// live in its "Lines" BindableList.
      /// </summary>
      EntryRec formModel;
      /// <summary>
      /// Snapshot of the entry as it was loaded. Update and delete use it to reverse the old
      /// postings and to find the rows to delete, so it must not share line objects with formModel.
      /// </summary>
      EntryRec originalFormModel;
      /// <summary>
      /// Lines grid; it is rebuilt each time the record layout is drawn, and showZoom reads its
      /// current row.
      /// </summary>
      QuarofenGrid grid;

      public EntriesForm( GlDatabase database )
         {
         // Greek caption, browse settings and a filter that matches only rows with WINFLAG '1'.
         // gatherEntryRecs sets that flag on the first line of each entry, so each entry appears
         // once.
         this.database = database;
         Caption = "Αρχείο Εγγραφών";
         requireF10forReads = true;
         validateReadsCancelation = true;
         permanentTableFilter = "WINFLAG = '1'";
         // Both models get their own empty line list here, because onLoadRec and gatherEntryRecs
         // cast formModel["Lines"] to a BindableList without checking for null.
         formModel = (EntryRec) database.Entries.Create();
         formModel["Lines"] = new BindableList<EntryRec>();
         originalFormModel = (EntryRec) database.Entries.Create();
         originalFormModel["Lines"] = new BindableList<EntryRec>();
         // Labels are drawn and defaults set at construction, so the form is usable before any
         // record is loaded.
         onDrawScreen();
         onClearRec();
         }

      /// <summary>
      /// Exposes formModel as the model the base form binds its controls to.
      /// </summary>
      public override IModel IModel
         {
         get { return formModel; }
         }

      /// <summary>
      /// Fills a line from the chosen account and pre-fills the amount that would balance the
      /// entry. For example, with totals credit 100 and debit 40, the line gets debit 60 and credit
      /// 0; equal totals leave both at 0.
      /// </summary>
      void accountRecToLineRec( AccountRec accountRec, IModel line )
         {
         line["RLOGCODE"] = accountRec.Account;
         line["RLOGDESC"] = accountRec.Description;
         // The header totals come from recalculateTotals. Callers run this before the new line's
         // own amounts count, so the balancing figure reflects the other lines.
         decimal headerCre = Cv.ToDecimal(formModel["TOTAL_CREDIT"]);
         decimal headerDeb = Cv.ToDecimal(formModel["TOTAL_DEBIT"]);
         decimal cre = 0;
         decimal deb = 0;
         if (headerCre > headerDeb)
             deb = headerCre - headerDeb;
         else if (headerCre < headerDeb)
             cre = headerDeb - headerCre;
         line["RCREDIT"] = cre;
         line["RDEBIT"] = deb;
         }

      /// <summary>
      /// F6, F7 and F8 are shortcuts for the same three actions offered by the popup menu in
      /// getPopupMenuItems; any other key falls through to the base form.
      /// </summary>
      protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
         {
         if (keyData == Keys.F6)
            {
            showMyf();
            return true;
            }
         if (keyData == Keys.F7)
            {
            showZoom();
            return true;
            }
         if (keyData == Keys.F8)
            {
            showArthra();
            return true;
            }
         return base.ProcessCmdKey( ref msg, keyData );
         }

      /// <summary>
      /// Validator for the entry code. As in the other handlers here, returning false rejects the
      /// input and the ref text may be rewritten with the accepted value.
      /// </summary>
      bool glCodeHandler( QuarofenTextBox sender, object boundObj, ref string text,
                              Form ownerForm )
         {
         // An empty code is let through so the user can leave the field; the line validators later
         // refuse work while the code is empty.
         if (text.Length == 0)
            return true;
         string jrn = "";
         GltablRec et = (GltablRec) database.Gltabl.EntryTypes.UserLookup( text, jrn, this );
         if (et == null)
            return false;
         
         text = et.PaCode;
         formModel["RDESC"] = et.PaDescr;
         if (state == ModelFormState.Inserting)
            {
            // A new entry proposes the next number after the value stored in the entry type's
            // PaPar15 (e.g. 41 gives 42). onInsertRec still moves past any number already taken.
            formModel["RCOUNT"] = Cv.ToInteger( et.PaPar15 ) + 1;
            string[] jrns = GlLogic.GetJournalsForEntryCode( database, et.PaCode );
            // The entry code must map to exactly one journal, because that journal becomes the
            // entry's PERMJRN; zero or several journals reject the code with a message.
            if (jrns.Length == 0)
               {
               Quest.Inform( "Ο κωδικός εγγραφής πρέπει να μετέχει σε ένα ημερολόγιο",
                                 this );
               return false;
               }
            if (jrns.Length > 1)
               {
               Quest.Inform( "Ο κωδικός εγγραφής πρέπει να μετέχει μόνο σε ένα ημερολόγιο\r\nΤώρα μετέχει στα " + string.Join( ", ", jrns ), this );
               return false;
               }
            string enteredJrn = jrns[0];
            formModel["PERMJRN"] = enteredJrn;
            formModel["PERMJRN-DESC"] =
               database.Gltabl.Journals.GetDescription( enteredJrn );
            }
         return true;
         }

      /// <summary>
      /// Validator for the entry number. It rejects the field outright unless a new entry is being
      /// inserted.
      /// </summary>
      bool countHandler( QuarofenTextBox sender, object boundObj, ref string text,
                            Form ownerForm )
         {
         if (state != ModelFormState.Inserting)
            return false;
         // With no code yet, the number is accepted after a warning, since there is no key to test
         // for duplicates.
         if (formModel.Code.Length == 0)
            {
            Quest.Inform( "Πρέπει πρώτα να συμπληρώσετε κωδικό εγγραφής.", this );
            return true;
            }
         int count = Cv.ToInteger( text );
         // Zero and negative numbers are refused.
         if (count <= 0)
            return false;
         // The key is code plus number, the same pair that onLoadRec and deleteOriginalRecs use to
         // select an entry's rows.
         PrimaryKey pKey = new PrimaryKey();
         pKey["RCODE"] = formModel.Code;
         pKey["RCOUNT"] = count;
         if (database.Entries.RecExists( pKey ))
            {
            Quest.Inform( "Υπάρχει ήδη εγγραφή με αυτόν τον αριθμό.", this );
            return false;
            }
         return true;
         }

      /// <summary>
      /// Date validator. The checks run in order: parse, licence expiry, entry type, period rules,
      /// then a warning for future dates.
      /// </summary>
      bool dateHandler( QuarofenTextBox sender, object boundObj, ref string text,
                            Form ownerForm )
         {
         DateTime date = Cv.ToDateTime( text );
         // DateTime.MinValue from the conversion is treated as no usable date and rejects the
         // field.
         if (date == DateTime.MinValue)
            return false;
         if (date > database.Environment.License.Expires)
            {
            Quest.Inform( "Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " +
                              Cv.ToString( database.Environment.License.Expires ), this );
            return false;
            }
         // Without an entry code the date is accepted after a message, because the period check
         // below needs the entry type.
         if (formModel.Code.Length == 0)
            {
            Quest.Inform( "Πρέπει να ορίσετε κωδικό εγγραφής", this );
            return true;
            }
         GltablRec et = (GltablRec) database.Gltabl.EntryTypes.LoadRec( formModel.Code );
         if (et == null)
            {
            Quest.Inform( "Ο κωδικός εγγραφής δεν βρέθηκε", this );
            return false;
            }
         // The entry type's PaPar07 flag marks the entry as aggregating, which is passed to the
         // period rule check.
         bool aggregating = QuarofenStr.Yes( et.PaPar07 );
         string msg = "";
         if (!GlLogic.CheckTxnEntryAllowed( database, date, aggregating, ref msg ))
            {
            Quest.Inform( msg, this );
            return false;
            }
         // A future date only warns; it is still accepted.
         if (date.Date > DateTime.Today)
            Quest.Inform( "Προσοχή! Μελλοντική ημερομηνία", this );
         // Storing the date as the working date makes onClearRec default the next new entry to it.
         database.Environment.WorkingDate = date;
         text = Cv.ToString( date );
         return true;
         }

      /// <summary>
      /// The four MYF category fields below act as a one-of-four choice: a yes answer marks its own
      /// field with "N" and blanks the other three, and any other answer blanks only the field
      /// itself.
      /// </summary>
      bool myfXondrPvlHandler( QuarofenTextBox sender, object boundObj, ref string text,
                                  Form ownerForm )
         {
         IModel rec = boundObj as IModel;
         if (!QuarofenStr.Yes( text ))
            {
            text = "";
            return true;
            }
         // The other three fields are written straight onto the bound record, so the choice holds
         // whether the dialog in showMyf or the main form is the source.
         rec["MYF_XONDR_PVL"] = "N";
         rec["MYF_LIAN_PVL"] = "";
         rec["MYF_XONDR_AGR"] = "";
         rec["MYF_OTHER_EXP"] = "";
         text = "N";
         return true;
         }

      bool myfLianPvlHandler( QuarofenTextBox sender, object boundObj, ref string text,
                                  Form ownerForm )
         {
         IModel rec = boundObj as IModel;
         if (!QuarofenStr.Yes( text ))
            {
            text = "";
            return true;
            }
         rec["MYF_XONDR_PVL"] = "";
         rec["MYF_LIAN_PVL"] = "N";
         rec["MYF_XONDR_AGR"] = "";
         rec["MYF_OTHER_EXP"] = "";
         text = "N";
         return true;
         }

      bool myfXondrAgrHandler( QuarofenTextBox sender, object boundObj, ref string text,
                                  Form ownerForm )
         {
         IModel rec = boundObj as IModel;
         if (!QuarofenStr.Yes( text ))
            {
            text = "";
            return true;
            }
         rec["MYF_XONDR_PVL"] = "";
         rec["MYF_LIAN_PVL"] = "";
         rec["MYF_XONDR_AGR"] = "N";
         rec["MYF_OTHER_EXP"] = "";
         text = "N";
         return true;
         }

      bool myfOtherExpHandler( QuarofenTextBox sender, object boundObj, ref string text,
                                  Form ownerForm )
         {
         IModel rec = boundObj as IModel;
         if (!QuarofenStr.Yes( text ))
            {
            text = "";
            return true;
            }
         rec["MYF_XONDR_PVL"] = "";
         rec["MYF_LIAN_PVL"] = "";
         rec["MYF_XONDR_AGR"] = "";
         rec["MYF_OTHER_EXP"] = "N";
         text = "N";
         return true;
         }

      /// <summary>
      /// Normalises the reverse flag to "N" for a yes answer and "O" for anything else; it never
      /// rejects.
      /// </summary>
      bool myfReverseHandler( QuarofenTextBox sender, object boundObj, ref string text,
                                  Form ownerForm )
         {
         bool isReverse = QuarofenStr.Yes( text );
         text = isReverse ? "N" : "O";
         return true;
         }

      /// <summary>
      /// Validator for the MYF AFM field; it sets MyfCompany as a side effect, and an empty AFM
      /// clears it.
      /// </summary>
      bool myfAfmHandler( QuarofenTextBox sender, object boundObj, ref string text,
                               Form ownerForm )
         {
         if (text.Length == 0)
            {
            formModel.MyfCompany = string.Empty;
            return true;
            }

         // Optimize case frequent in 2014 when all header lines have same afm:
         // use the template found in the first matching detail line
         if (text.Length > 0)
            {
            // For each entry line, looks for exactly one account with that line's code and the
            // typed AFM. The first line with a single match supplies the company name and ends the
            // search.
            foreach (EntryRec line in (BindableList<EntryRec>) formModel["Lines"])
               {
               // Values are quoted through the driver's FormatString before being placed in the
               // where clause.
               string where = "GLACNT = " + database.Driver.FormatString( line.AcntCode ) +
                              " AND AFM = " + database.Driver.FormatString( text );
               List<AccountRec> matchingAccounts = new List<AccountRec>();
               database.Accounts.LoadMany( where, null, null, matchingAccounts, 0 );
               if (matchingAccounts.Count == 1)
                  {
                  formModel.MyfCompany = matchingAccounts[0].Description;
                  return true;
                  }
               }
            }

         // Search accounts with registered (non-empty) afm and
         // match to entered string in AFM
         PrimaryKey pKey = SearchStrategy.SearchingFor(
            database.Accounts, "AFM", text, "AFM <> ''", ownerForm );
         if (pKey == null)
            return false;
         AccountRec acc = (AccountRec) database.Accounts.LoadRec( pKey );
         text = acc.Afm;
         formModel.MyfCompany = acc.Description;
         return true;
         }

      /// <summary>
      /// Validator for the MYF company name; when a company is found it also fills MyfAfm.
      /// </summary>
      bool myfCompanyHandler( QuarofenTextBox sender, object boundObj, ref string text,
                               Form ownerForm )
         {
         // Case 1st key has been escaped: afm already non-empty, avoid lookup of company name
         if (formModel.MyfAfm.Length > 0)
            return true;

         // An empty company name is accepted as is.
         if (text.Length == 0)
            return true;  // accept emptiness
         // Search accounts with registered (non-empty) afm and
         // exact match to entered string in GLDESC
         PrimaryKey pKey = SearchStrategy.SearchingFor(
            database.Accounts, "GLDESC", text, "AFM <> ''", ownerForm );
         if (pKey == null)
            return false;
         AccountRec acc = (AccountRec) database.Accounts.LoadRec( pKey );
         formModel.MyfAfm = acc.Afm;
         text = acc.Description;
         return true;
         }

      /// <summary>
      /// Cash register validator; an empty value is accepted, and anything else goes to the cash
      /// register table's lookup.
      /// </summary>
      bool myfCashRegHandler( QuarofenTextBox sender, object boundObj, ref string text,
                              Form ownerForm )
         {
         if (text.Length == 0)
            return true;
         return database.Gltabl.CashRegisters.UserLookupValidate(
            ref text, boundObj, null, true, ownerForm );
         }

      /// <summary>
      /// Defines the four line columns (code, description and two amounts), each wired to its
      /// validator. The amount columns show 2 decimals and are right aligned.
      /// </summary>
      QuarofenGridColumnCollection getGridColumns()
         {
         QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
         columns.Add( new QuarofenGridColumn( "RLOGCODE", "Κωδικός", 15,
                                           acntCodeValid ) );
         columns.Add( new QuarofenGridColumn( "RLOGDESC", "Περιγραφή", 25,
                                           acntDescValid ) );
         columns.Add( new QuarofenGridColumn( "RCREDIT", "Χρέωση", 12, 2,
                                           HorizontalAlignment.Right, amountValidCre ) );
         columns.Add( new QuarofenGridColumn( "RDEBIT", "Πίστωση", 12, 2,
                                           HorizontalAlignment.Right, amountValidDeb ) );
         return columns;
         }

      /// <summary>
      /// Runs after a grid cell is committed and moves the cursor to the next field a user normally
      /// types. From the code column it skips the description and lands on the first amount; from
      /// the description it moves one right; from either amount it returns to the first column of
      /// the next row.
      /// </summary>
      bool grid_AfterEdit( QuarofenGrid sender, object rowModel,
                              QuarofenControlExitMode exitMode,
                              Form ownerForm )
         {
         int colNo = sender.CurrentColNo;
         if (colNo == 0)
            {
            sender.GoRight();
            sender.GoRight();
            }
         else if (colNo == 1)
            {
            sender.GoRight();
            }
         else
            {
            sender.GoHome();
            sender.GoDown( 1 );
            }

         // Totals are refreshed before the MYF guess, so the guess sees the current lines.
         recalculateTotals();
         GlLogic.TryGuess2014MyfData( ((BindableList<EntryRec>) formModel["Lines"]), formModel );
         return true;
         }

      /// <summary>
      /// After a line is removed the totals must be rebuilt, since nothing else subtracts the
      /// deleted amounts.
      /// </summary>
      bool grid_AfterDelete( QuarofenGrid sender, Form ownerForm )
         {
         recalculateTotals();
         return true;
         }

      /// <summary>
      /// Account code validator for a grid line; it requires the entry code to be set first.
      /// </summary>
      bool acntCodeValid( QuarofenTextBox sender, object boundObj, ref string text,
                              Form ownerForm )
         {
         IModel line = boundObj as IModel;
         if (formModel.Code.Length == 0)
            {
            Quest.Inform( "Πρέπει να επιλέξετε κωδικό εγγραφής", this );
            return false;
            }
         // The typed code is reformatted before searching, and the search only offers accounts
         // whose glstat is N in either the Latin or Greek alphabet, upper or lower case.
         text = GlLogic.ReformatAccount( text );
         string extraSelection = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";
         PrimaryKey pKey = SearchStrategy.SearchingFor(
            database.Accounts, "GLACNT", text, extraSelection, true, this );
         if (pKey == null)
            return false;
         AccountRec accountRec = (AccountRec) database.Accounts.LoadRec( pKey );
         // A found account fills the line's code, description and balancing amount; the totals are
         // then recomputed.
         accountRecToLineRec( accountRec, line );
         text = accountRec.Account;
         recalculateTotals();
         return true;
         }

      /// <summary>
      /// Same as acntCodeValid but searches by account description, and the text is rewritten to
      /// the account's description.
      /// </summary>
      bool acntDescValid( QuarofenTextBox sender, object boundObj, ref string text,
                              Form ownerForm )
         {
         IModel line = boundObj as IModel;
         if (formModel.Code.Length == 0)
            {
            Quest.Inform( "Πρέπει να επιλέξετε κωδικό εγγραφής", this );
            return false;
            }
         string extraSelection = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";
         PrimaryKey pKey = SearchStrategy.SearchingFor(
            database.Accounts, "GLDESC", text, extraSelection, this );
         if (pKey == null)
            return false;
         AccountRec accountRec = (AccountRec) database.Accounts.LoadRec( pKey );
         accountRecToLineRec( accountRec, line );
         text = accountRec.Description;
         recalculateTotals();
         return true;
         }

      /// <summary>
      /// Credit amount validator. It rounds the display to 2 decimals and zeroes the line's debit,
      /// so a line carries an amount on one side only.
      /// </summary>
      bool amountValidCre( QuarofenTextBox sender, object boundObj, ref string text,
                              Form ownerForm )
         {
         if (formModel.Code.Length == 0)
            {
            Quest.Inform( "Πρέπει να επιλέξετε κωδικό εγγραφής", this );
            return false;
            }
         decimal amount = Cv.ToDecimal( text );
         text = Cv.ToString( amount, 2 );
         ((EntryRec) boundObj).Debit = 0;
         recalculateTotals();
         return true;
         }

      /// <summary>
      /// Debit counterpart of amountValidCre; it zeroes the line's credit instead.
      /// </summary>
      bool amountValidDeb( QuarofenTextBox sender, object boundObj, ref string text,
                              Form ownerForm )
         {
         if (formModel.Code.Length == 0)
            {
            Quest.Inform( "Πρέπει να επιλέξετε κωδικό εγγραφής", this );
            return false;
            }
         decimal amount = Cv.ToDecimal( text );
         text = Cv.ToString( amount, 2 );
         ((EntryRec) boundObj).Credit = 0;
         recalculateTotals();
         return true;
         }

      /// <summary>
      /// Opens the account form read-only for the current grid row's account; nothing happens when
      /// the row index is out of range or the row has no account code.
      /// </summary>
      void showZoom()
         {
         BindableList<EntryRec> lines = (BindableList<EntryRec>) formModel["Lines"];
         int lineNo = grid.CurrentRowNo;
         if (lineNo < 0 || lineNo >= lines.Count)
            return;
         if (lines[lineNo].AcntCode.Length == 0)
            return;
         var frm = new AccountForm( this.database );
         var pKey = new PrimaryKey( "GLACNT", lines[lineNo].AcntCode );
         frm.PresentationMode( pKey );
         frm.ShowDialog( this );
         }

      /// <summary>
      /// Runs a stored template (an "arthro") that generates the entry lines. It only works while
      /// inserting or editing, because it replaces the lines.
      /// </summary>
      void showArthra()
         {
         if (state != ModelFormState.Inserting && state != ModelFormState.Editing)
            return;
         QuarofenForm dlg = new QuarofenForm();
         // screen dimensions
         dlg.SetSize( 11, 50 );
         dlg.Text = "Εκτέλεση άρθρου";
         // input fields
         dlg.Say( 1, 1, "Κωδ. άρθρου" );
         dlg.Get( 1, 14, 6, "ARCODE", showArthra_arcodeHandler );
         dlg.Say( 2, 1, "Περιγραφή" );
         dlg.Show( 2, 14, 30, "ARDESC" );
         dlg.Say( 4, 1, "Λογ/σμός" );
         dlg.Get( 4, 14, 12, "ACCOUNT", showArthra_accountHandler );
         dlg.Say( 5, 1, "Περιγραφή" );
         dlg.Show( 5, 14, 30, "ACCOUNT_DESC" );
         dlg.Say( 7, 1, "Ποσό" );
         dlg.Get( 7, 14, 15, "AMOUNT", 2 );
         dlg.Say( 9, 1, "Στοιχεία" );
         dlg.Get( 9, 14, 8, "TXNS_COUNT", 0 );
         dlg.Say( 10, 1, "Ταμειακή" );
         dlg.Get( 10, 14, 2, "CASHREG", showArthra_cashRegHandler );
         // The dialog binds to its own throwaway model, so nothing reaches formModel until the
         // generated lines are copied in below.
         IModel model = new ModelBase();
         model["ARCODE"] = string.Empty;
         model["ARDESC"] = string.Empty;
         model["ACCOUNT"] = string.Empty;
         model["ACCOUNT_DESC"] = string.Empty;
         // Defaults: zero amount and one document (TXNS_COUNT).
         model["AMOUNT"] = 0;
         model["TXNS_COUNT"] = 1;
         model["CASHREG"] = string.Empty;
         dlg.Bind( model );
         if (dlg.ShowDialog( this ) != DialogResult.OK)
            return;
         string arthroCode = Cv.ToString( model["ARCODE"] );
         string enteredAccount = Cv.ToString( model["ACCOUNT"] );
         decimal enteredAmount = Cv.ToDecimal( model["AMOUNT"] );
         string enteredText = Cv.ToString( model["RREM"] );
         // The document number and date come from the entry header, not from the dialog.
         string enteredParastatiko = Cv.ToString( formModel["RPARAST"] );
         DateTime enteredDate = Cv.ToDateTime( formModel["RDATE"] );
         int txns_count = Cv.ToInteger( model["TXNS_COUNT"] );
         string cashReg = Cv.ToString( model["CASHREG"] );
         ModelList arhtroRecs_USE_SELECT =
            database.Arthra.LoadArthroRecs( arthroCode );
         // No template rows for the code means nothing is generated, and the current lines are
         // left untouched.
         if (arhtroRecs_USE_SELECT.Count == 0)
            {
            Quest.Inform( "Το άρθρο δεν βρέθηκε!", this );
            return;
            }
         ModelList entryRecs = GlLogic.GenerateEntryRecsFromArthro
            ( database, arhtroRecs_USE_SELECT, enteredAccount, enteredText, enteredDate,
              enteredParastatiko, enteredAmount, txns_count, cashReg, false );
         BindableList<EntryRec> lines = (BindableList<EntryRec>) formModel["Lines"];
         // Existing lines are discarded and replaced by the generated ones, and the totals are
         // then rebuilt.
         lines.Clear();
         foreach (EntryRec rec in entryRecs)
            {
            lines.Add( rec );
            }
         recalculateTotals();
         }

      /// <summary>
      /// Template code validator; the search is limited to templates with ARWIN '1', and empty
      /// input is refused.
      /// </summary>
      bool showArthra_arcodeHandler( QuarofenTextBox sender, object boundObj,
                                     ref string text, Form ownerForm )
         {
         IModel rec = boundObj as IModel;
         if (text.Length == 0)
            return false;
         // Search executable arcodes only
         PrimaryKey pKey = SearchStrategy.SearchingFor(
            database.Arthra, "ARCODE", text, "ARWIN = '1'", ownerForm );
         if (pKey == null)
            return false;
         ArthroRec arRec = (ArthroRec) database.Arthra.LoadRec( pKey );
         rec["ARCODE"] = arRec.Code;
         rec["ARDESC"] = arRec.Description;
         text = arRec.Code;
         return true;
         }

      /// <summary>
      /// Account validator for the template dialog; an empty account is accepted and clears its
      /// description.
      /// </summary>
      bool showArthra_accountHandler( QuarofenTextBox sender, object boundObj, ref string text,
                                    Form ownerForm )
         {
         IModel rec = boundObj as IModel;
         if (text.Length == 0)  // accept emptiness
            {
            rec["ACCOUNT_DESC"] = string.Empty;
            return true;
            }
         string extraSelection =
            "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";
         PrimaryKey pKey = SearchStrategy.SearchingFor(
            database.Accounts, "GLACNT", text, extraSelection, ownerForm );
         if (pKey == null)
            return false;
         AccountRec accountRec = (AccountRec) database.Accounts.LoadRec( pKey );
         rec["ACCOUNT"] = accountRec.Account;
         rec["ACCOUNT_DESC"] = accountRec.Description;
         text = accountRec.Account;
         return true;
         }

      bool showArthra_cashRegHandler( QuarofenTextBox sender, object boundObj, ref string text,
                               Form ownerForm )
         {
         return database.Gltabl.CashRegisters.UserLookupValidate(
            ref text, boundObj, null, true, ownerForm );
         }

      /// <summary>
      /// Dialog for the MYF summary fields, bound directly to formModel, so edits land on the
      /// entry's header values.
      /// </summary>
      void showMyf()
         {
         QuarofenForm dlg = new QuarofenForm();
         dlg.Text = "Στοιχεία συγκεντρωτικών";
         // screen dimensions
         dlg.SetSize( 6, 100 );
         // input mask
         dlg.Say( 1, 1, "Εγγραφή συγκ/κών" );
         dlg.Say( 1, 22, "Χονδ. Πώληση" );
         dlg.Say( 1, 37, "Λιαν. Πώληση" );
         dlg.Say( 1, 52, "Αγορά" );
         dlg.Say( 1, 67, "Λοιπές δαπάνες" );
         dlg.Say( 1, 84, "Αντίθετη" );
         dlg.Say( 2, 1, "Συμβαλλόμενος" );
         dlg.Say( 2, 60, "Υποχρ." );
         dlg.Say( 3, 1, "Ταμειακή" );
         dlg.Say( 4, 1, "Καθαρή αξία" );
         dlg.Say( 5, 1, "Αξία ΦΠΑ" );
         dlg.Say( 6, 1, "Πλήθος στοιχ." );
         // input fields
         dlg.Get( 1, 20, 1, "MYF_XONDR_PVL", myfXondrPvlHandler );
         dlg.Get( 1, 35, 1, "MYF_LIAN_PVL", myfLianPvlHandler );
         dlg.Get( 1, 50, 1, "MYF_XONDR_AGR", myfXondrAgrHandler );
         dlg.Get( 1, 65, 1, "MYF_OTHER_EXP", myfOtherExpHandler );
         dlg.Get( 1, 82, 1, "MYF_IS_REVERSE", myfReverseHandler );
         dlg.Get( 2, 20, 10, "MYF_AFM", myfAfmHandler );
         dlg.Get( 2, 32, 25, "MYF_COMPANY", myfCompanyHandler );
         dlg.Get( 2, 66, 1, "MYF_KEPYO" );
         dlg.Get( 3, 20, 2, "MYF_CASHREG", myfCashRegHandler );
         dlg.Get( 4, 20, 15, "MYF_CLEAN_AMOUNT", 2 );
         dlg.Get( 5, 20, 15, "MYF_VAT_AMOUNT", 2 );
         dlg.Get( 6, 20, 6, "MYF_TXNS_COUNT", 0 );
         // bind
         dlg.Bind( formModel );
         // show
         DialogResult res = dlg.ShowDialog( this );
         // In browse mode (Showing) an OK saves only the MYF data at once. While inserting or
         // editing, the values stay on formModel and are written to the header line by
         // gatherEntryRecs at commit.
         if (state == ModelFormState.Showing && res == DialogResult.OK)
            {
            try
               {
               // A failure is reported in a message rather than thrown, so the dialog closes
               // either way.
               formModel.UpdateMyfDataOnly();
               Quest.Inform( "Οι αλλαγές καταχωρήθηκαν", this );
               }
            catch (Exception x)
               {
               Quest.Inform( "Σφάλμα κατά την καταχώρηση:\r\n" + x.Message, this );
               }
            }
         }

      /// <summary>
      /// Sums the credit and debit of all lines into the header totals; an empty list gives 0 and
      /// 0.
      /// </summary>
      void recalculateTotals()
         {
         BindableList<EntryRec> lines = (BindableList<EntryRec>) formModel["Lines"];
         decimal cre = 0;
         decimal deb = 0;
         foreach (EntryRec rec in lines)
            {
            cre = cre + rec.Credit;
            deb = deb + rec.Debit;
            }
         formModel["TOTAL_CREDIT"] = cre;
         formModel["TOTAL_DEBIT"] = deb;
         }

      /// <summary>
      /// Popup menu with the same three actions that F6, F7 and F8 trigger in ProcessCmdKey.
      /// </summary>
      protected override void getPopupMenuItems( Menu.MenuItemCollection items )
         {
         items.Add( new MenuItem( "Στοιχεία συγκεντρωτικών\tF6",
                                  (o,e) => { showMyf(); } ) );
         items.Add( new MenuItem( "Εμφάνιση λογαριασμού\tF7",
                                  ( o, e ) => { showZoom(); } ) );
         items.Add( new MenuItem( "Εκτέλεση άρθρου\tF8",
                                  ( o, e ) => { showArthra(); } ) );
         }

      /// <summary>
      /// Last check before the base form commits. An unbalanced entry needs the user's
      /// confirmation, and refusing returns false to stop the commit.
      /// </summary>
      protected override bool onBeforeCommit()
         {
         if (state == ModelFormState.Inserting ||
             state == ModelFormState.Editing)
            {
            // Totals are rebuilt first so the comparison reflects every line, including edits that
            // did not pass through a validator.
            recalculateTotals();
            decimal cd = Cv.ToDecimal( formModel["TOTAL_CREDIT"] );
            decimal db = Cv.ToDecimal( formModel["TOTAL_DEBIT"] );
            if (cd != db)
               {
               if (!Quest.Confirm( "Προσοχή! Η εγγραφή δεν είναι ισοσκελισμένη!\r\nΕίστε σίγουρος;", this ))
                  return false;
               }
            }
         return true;
         }

      /// <summary>
      /// Resets every header field and empties the line list in place; the list object itself is
      /// kept because the grid is bound to it.
      /// </summary>
      protected override void onClearRec()
         {
         formModel.Clear();
         formModel["PERMJRN"] = string.Empty;
         formModel["PERMJRN-DESC"] = string.Empty;
         formModel["PERMNUM"] = string.Empty;
         formModel["RCODE"] = string.Empty;
         formModel["RDESC"] = string.Empty;
         formModel["RREM"] = string.Empty;
         formModel["RPARAST"] = string.Empty;
         // The date defaults to the working date, which dateHandler updates to the last accepted
         // date.
         formModel["RDATE"] = database.Environment.WorkingDate;
         formModel["RCOUNT"] = string.Empty;
         formModel["RDEBIT"] = 0;
         formModel["RCREDIT"] = 0;
         ((BindableList<EntryRec>) formModel["Lines"]).Clear();
         formModel["TOTAL_DEBIT"] = 0;
         formModel["TOTAL_CREDIT"] = 0;
         formModel["SYGGCODE"] = string.Empty;
         formModel["SYGGDESC"] = string.Empty;
         formModel["ARTIM"] = 0;
         formModel["ARPIS"] = 0;
         formModel["AJXR"] = 0;
         formModel["AJPI"] = 0;
         }

      /// <summary>
      /// Loads an entry by code and number into formModel and, as a separate second load, into
      /// originalFormModel.
      /// </summary>
      protected override void onLoadRec( PrimaryKey idValues )
         {
         // load all lines
         string where = "RCODE = " + database.Driver.FormatString( Cv.ToString( idValues["RCODE"] ) )
             + " AND RCOUNT = " + Cv.ToInteger( idValues["RCOUNT"] );
         var formLines = (BindableList<EntryRec>) formModel["Lines"];
         var originalFormLines = (BindableList<EntryRec>) originalFormModel["Lines"];
         // Loading twice gives two sets of line objects. Edits to the grid's lines therefore leave
         // the snapshot used by update and delete unchanged.
         database.Entries.LoadMany( where, null, null, formLines );
         database.Entries.LoadMany( where, null, null, originalFormLines );

         // set header fields from header line, which has WINFLAG = "1"
         foreach (EntryRec line in formLines)
            if (line.WinFlag)
               formModel.CopyFrom( line );
         // The journal description is not stored on the lines, so it is looked up again.
         formModel["PERMJRN-DESC"] =
            database.Gltabl.Journals.GetDescription( formModel.PermJournal );

         // set header fields from header line, which has WINFLAG = "1" :: for original
         foreach (EntryRec line in originalFormLines )
            if (line.WinFlag)
               originalFormModel.CopyFrom( line );

         // Totals are not loaded; they are rebuilt from the lines.
         recalculateTotals();
         }

      /// <summary>
      /// Prepares the lines for insert. Each line gets the header's key, date, remark and document,
      /// and is numbered from 1 in grid order.
      /// </summary>
      void gatherEntryRecs()
         {
         BindableList<EntryRec> lines = (BindableList<EntryRec>) formModel["Lines"];
         bool isHeader = true;
         int lineNo = 1;
         foreach (EntryRec line in lines)
            {
            line.Code = formModel.Code;
            line.LineNo = lineNo++;
            line.Count = formModel.Count;
            line.Date = formModel.Date;
            line.Remark = formModel.Remark;
            line.Parastatiko = formModel.Parastatiko;
            // Only the first line becomes the header (WinFlag true) and carries the Sygg and MYF
            // fields, which makes the browse filter and onLoadRec find exactly that line.
            line.WinFlag = isHeader;
            if (isHeader)
               {
               line.SyggCode = formModel.SyggCode;
               line.SyggDescription = formModel.SyggDescription;
               line.SyggTimCount = formModel.SyggTimCount;
               line.SyggPisCount = formModel.SyggPisCount;
               line.SyggTimValue = formModel.SyggTimValue;
               line.SyggPisValue = formModel.SyggPisValue;
               line.MyfXondrPvl = formModel.MyfXondrPvl;
               line.MyfLianPvl = formModel.MyfLianPvl;
               line.MyfXondrAgr = formModel.MyfXondrAgr;
               line.MyfOtherExp = formModel.MyfOtherExp;
               line.MyfIsReverse = formModel.MyfIsReverse;
               line.MyfAfm = formModel.MyfAfm;
               line.MyfCompany = formModel.MyfCompany;
               line.MyfKepyo = formModel.MyfKepyo;
               line.MyfCashRegister = formModel.MyfCashRegister;
               line.MyfCleanAmount = formModel.MyfCleanAmount;
               line.MyfVatAmount = formModel.MyfVatAmount;
               line.MyfTxnsCount = formModel.MyfTxnsCount;
               }
            isHeader = false;
            }
         }

      /// <summary>
      /// Deletes all rows of the entry as loaded, using the snapshot's code and number.
      /// </summary>
      void deleteOriginalRecs()
         {
         string where = "RCODE = " + database.Driver.FormatString( originalFormModel.Code ) +
            " AND RCOUNT = " + originalFormModel.Count;
         database.Entries.MassDelete( where );
         }

      /// <summary>
      /// Saves a new entry in one transaction: choose a free number, insert the lines, post them,
      /// and optionally record Sygg data. Any exception rolls everything back and is rethrown to
      /// the base form.
      /// </summary>
      protected override void onInsertRec()
         {
         database.Driver.BeginTransaction();
         try
            {
            int entryCount = formModel.Count;
            // Moves the number up past any entry numbers already taken. For example, with number 5
            // when 5 and 6 exist, the entry is saved as 7, and that number is recorded as the last
            // one used for the code.
            while (GlLogic.EntryNumExists( database, formModel.Code, entryCount ))
               ++entryCount;
            formModel.Count = entryCount;
            GlLogic.SetLastEntryNum( database, formModel.Code, formModel.Count );
            recalculateTotals();
            // Lines must be stamped with the final number before they are inserted.
            gatherEntryRecs();
            foreach (EntryRec line in (BindableList<EntryRec>) formModel["Lines"])
               line.Insert();
            GlPeriodCollection periods = GlLogic.LoadPeriods( database );
            List<string> errors = new List<string>();
            GltablRec et = (GltablRec) database.Gltabl.EntryTypes.LoadRec( formModel.Code );
            if (et == null)
               throw new Exception( "Ο κωδικός εγγραφής δεν βρέθηκε!" );
            foreach( EntryRec line in (BindableList<EntryRec>)formModel["Lines"] )
               GlLogic.PostEntryLine( line, et, periods, true, errors );
            if (errors.Count > 0)
               Quest.Inform( errors, this );
            // When the entry type's PaPar10 flag is yes, the Sygg step runs inside the same
            // transaction. Any exception from it is caught and ignored, so the entry itself still
            // commits.
            if (QuarofenStr.Yes( et.PaPar10 ))
               try
                  {
                  guessAndPopupAndSaveSyggData();
                  }
               catch {}
            database.Driver.CommitTransaction();
            }
         catch (Exception x)
            {
            database.Driver.RollbackTransaction();
            throw x;
            }
         }

      /// <summary>
      /// Builds the Sygg record from the lines, or starts a blank one with the entry's date and
      /// document. After the user's popup, it is inserted only if the popup returns true.
      /// </summary>
      void guessAndPopupAndSaveSyggData()
         {
         SyggRec sygg =  GlLogic.GuessSyggData(
            database, new List<EntryRec>( (BindableList<EntryRec>) formModel[ "Lines" ] ), formModel.Date, formModel.Parastatiko );
         if (sygg == null)
            {
            sygg = (SyggRec) database.Syggentrotikes.Create();
            sygg.InvDate = formModel.Date;
            sygg.InvNo = formModel.Parastatiko;
            }
         if (!GlLogic.PopupSyggData( sygg, this ))
            return;
         sygg.Insert();
         }

      /// <summary>
      /// Saves an edited entry in one transaction. It reverses the old postings, deletes the old
      /// rows, inserts the new lines and posts them.
      /// </summary>
      protected override void onUpdateRec()
         {
         database.Driver.BeginTransaction();
         try
            {
            GlPeriodCollection periods = GlLogic.LoadPeriods( database );
            List<string> errors = new List<string>();
            // An entry with a non-zero permanent number cannot be changed.
            if (formModel.PermNum != 0)
               throw new Exception( "Η εγγραφή είναι Λογιστικοποιημένη" );
            if (originalFormModel == null)
               throw new Exception( "Η αυθεντική εγγραφή δεν βρέθηκε!" );

            // Revert account totals with originalFormModel
            GltablRec oldEt = (GltablRec) database.Gltabl.EntryTypes.LoadRec( originalFormModel.Code );
            if (oldEt == null)
               throw new Exception( "Ο κωδικός της αρχικής εγγραφής δεν βρέθηκε!" );
            // Passing false reverses the snapshot's postings. This must happen before
            // deleteOriginalRecs, while the old lines are still known.
            foreach (EntryRec line in (BindableList<EntryRec>) originalFormModel["Lines"])
               GlLogic.PostEntryLine( line, oldEt, periods, false, errors );

            deleteOriginalRecs();
            recalculateTotals();
            // The old rows are deleted before the new lines are inserted under the same code and
            // number.
            gatherEntryRecs();
            foreach (EntryRec line in (BindableList<EntryRec>) formModel["Lines"])
               line.Insert();

            // apply account totals with formModel
            GltablRec et = (GltablRec) database.Gltabl.EntryTypes.LoadRec( formModel.Code );
            if (et == null)
               throw new Exception( "Ο κωδικός εγγραφής δεν βρέθηκε!" );
            foreach (EntryRec line in (BindableList<EntryRec>) formModel["Lines"])
               GlLogic.PostEntryLine( line, et, periods, true, errors );
            if (errors.Count > 0)
               Quest.Inform( errors, this );
            database.Driver.CommitTransaction();
            }
         catch (Exception x)
            {
            database.Driver.RollbackTransaction();
            throw x;
            }
         }

      /// <summary>
      /// Deletes an entry in one transaction after reversing its postings. Entries with a non-zero
      /// PERMNUM are refused.
      /// </summary>
      protected override void onDeleteRec()
         {
         database.Driver.BeginTransaction();
         try
            {
            GlPeriodCollection periods = GlLogic.LoadPeriods( database );
            List<string> errors = new List<string>();
            if (Cv.ToInteger( formModel["PERMNUM"] ) != 0)
               throw new Exception( "Η εγγραφή είναι Λογιστικοποιημένη" );
            if (originalFormModel == null)
               throw new Exception( "Η αυθεντική εγγραφή δεν βρέθηκε!" );

            // Revert account totals with originalFormModel
            GltablRec oldEt = (GltablRec) database.Gltabl.EntryTypes.LoadRec( originalFormModel.Code );
            // If the old entry type cannot be found, the reversal is skipped but the rows are
            // still deleted.
            if (oldEt != null)
               foreach (EntryRec line in (BindableList<EntryRec>) originalFormModel["Lines"])
                  GlLogic.PostEntryLine( line, oldEt, periods, false, errors );

            deleteOriginalRecs();
            if( errors.Count > 0 )
               Quest.Inform( errors, this );
            database.Driver.CommitTransaction();
            }
         catch (Exception x)
            {
            database.Driver.RollbackTransaction();
            throw x;
            }
         }

      /// <summary>
      /// Draws the fixed labels and separator lines for both layouts; the fields go at the same
      /// positions in onDoRecordGets and onDoRecordShows.
      /// </summary>
      protected override void onDrawScreen()
         {
         Say( 1, 1, "Κωδ. εγγραφής" );
         Say( 1, 55, "Α/Α" );
         Line( 2, 1, 100 );
         Say( 3, 1, "Περιγραφή" );
         Say( 4, 1, "Παραστατικό" );
         Say( 5, 1, "Ημερομηνία" );
         Say( 3, 60, "Ημερολόγιο" );
         Say( 4, 60, "Αριθμός" );
         Say( 4, 82, "(0 = προσωρινή)" );
         Line( 6, 1, 100 );
         Say( 21, 1, "Σύνολα" );
         Line( 22, 1, 100 );
         Say( 23, 1, "Εγγραφή συγκ/κών" );
         Say( 23, 22, "Χονδ. Πώληση" );
         Say( 23, 37, "Λιαν. Πώληση" );
         Say( 23, 52, "Αγορά" );
         Say( 23, 67, "Λοιπές δαπάνες" );
         Say( 23, 84, "Αντίθετη" );
         Say( 24, 1, "Συμβαλλόμενος" );
         Say( 24, 60, "Υποχρ." );
         Say( 24, 71, "Ταμειακή" );
         Say( 25, 1, "Καθαρή αξία" );
         Say( 25, 40, "Αξία ΦΠΑ" );
         Say( 25, 80, "Πλήθος στοιχ." );
         }

      /// <summary>
      /// Editable layout used while inserting or editing. Each field's validator is attached here,
      /// and the grid is writable in both of those states.
      /// </summary>
      protected override void onDoRecordGets( ModelFormState state )
         {
         // header controls
         QuarofenTextBox code = Get( 1, 16, 4, "RCODE", glCodeHandler );
         Show( 1, 22, 30, "RDESC" );
         QuarofenTextBox count = Get( 1, 60, 8, "RCOUNT", countHandler );

         // disable some fields of form, based on formModel
         code.AllowEdit = state == ModelFormState.Inserting;  // purposely limit to this state
         count.AllowEdit = state == ModelFormState.Inserting; // purposely limit to this state

         PopupMenuButton( 1, 72, 12, "Επιλογές" );

         Show( 3, 72, 4, "PERMJRN" );
         Show( 3, 78, 22, "PERMJRN-DESC" );
         Show( 4, 72, 8, "PERMNUM", 0 );

         Get( 3, 16, 34, "RREM" );
         Get( 4, 16, 34, "RPARAST" );
         Get( 5, 16, 10, "RDATE", dateHandler );

         // The grid is created anew for each layout, and the AfterEdit and AfterDelete handlers
         // keep the navigation and totals in step.
         grid = Grid( 7, 1, 14, 100, "Lines", getGridColumns(), database.Entries );
         grid.ReadWrite = state == ModelFormState.Inserting || state == ModelFormState.Editing;
         grid.AfterEdit += grid_AfterEdit;
         grid.AfterDelete += grid_AfterDelete;

         Show( 21, 63, 17, "TOTAL_CREDIT", 2 );
         Show( 21, 82, 17, "TOTAL_DEBIT", 2 );

         // The MYF fields carry the same validators as in showMyf, so both routes enforce the
         // one-of-four choice.
         Get( 23, 20, 1, "MYF_XONDR_PVL", myfXondrPvlHandler );
         Get( 23, 35, 1, "MYF_LIAN_PVL", myfLianPvlHandler );
         Get( 23, 50, 1, "MYF_XONDR_AGR", myfXondrAgrHandler );
         Get( 23, 65, 1, "MYF_OTHER_EXP", myfOtherExpHandler );
         Get( 23, 82, 1, "MYF_IS_REVERSE", myfReverseHandler );
         Get( 24, 20, 10, "MYF_AFM", myfAfmHandler );
         Get( 24, 32, 25, "MYF_COMPANY", myfCompanyHandler );
         Get( 24, 66, 1, "MYF_KEPYO" );
         Get( 24, 80, 2, "MYF_CASHREG", myfCashRegHandler );
         Get( 25, 20, 15, "MYF_CLEAN_AMOUNT", 2 );
         Get( 25, 50, 15, "MYF_VAT_AMOUNT", 2 );
         Get( 25, 94, 6, "MYF_TXNS_COUNT", 0 );
         }

      /// <summary>
      /// Read-only layout: the same positions as onDoRecordGets, but with displays only and a
      /// read-only grid.
      /// </summary>
      protected override void onDoRecordShows()
         {
         // header controls
         Show( 1, 16, 4, "RCODE" );
         Show( 1, 22, 30, "RDESC" );
         Show( 1, 60, 8, "RCOUNT", 0 );

         PopupMenuButton( 1, 72, 12, "Επιλογές" );

         Show( 3, 72, 4, "PERMJRN" );
         Show( 3, 78, 22, "PERMJRN-DESC" );
         Show( 4, 72, 8, "PERMNUM", 0 );

         Show( 3, 16, 34, "RREM" );
         Show( 4, 16, 34, "RPARAST" );
         Show( 5, 16, 10, "RDATE" );

         grid = Grid( 7, 1, 14, 100, "Lines", getGridColumns(), database.Entries );
         grid.ReadOnly = true;

         Show( 21, 63, 17, "TOTAL_CREDIT", 2 );
         Show( 21, 82, 17, "TOTAL_DEBIT", 2 );

         Show( 23, 20, 1, "MYF_XONDR_PVL" );
         Show( 23, 35, 1, "MYF_LIAN_PVL" );
         Show( 23, 50, 1, "MYF_XONDR_AGR" );
         Show( 23, 65, 1, "MYF_OTHER_EXP" );
         Show( 23, 82, 1, "MYF_IS_REVERSE" );
         Show( 24, 20, 10, "MYF_AFM" );
         Show( 24, 32, 25, "MYF_COMPANY" );
         Show( 24, 66, 1, "MYF_KEPYO" );
         Show( 24, 80, 2, "MYF_CASHREG" );
         Show( 25, 20, 15, "MYF_CLEAN_AMOUNT", 2 );
         Show( 25, 50, 15, "MYF_VAT_AMOUNT", 2 );
         Show( 25, 94, 6, "MYF_TXNS_COUNT", 0 );
         }

      }

   }
