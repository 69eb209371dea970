using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Gl
  {
  //---------------------------------------------------------------------------

  public class ArthraExecForm : QuarofenForm
    {
    GlDatabase database;
    QuarofenGrid grid;
    QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();

    // Στην φόρμα εκτέλεσης δεν χρησιμοποιείται ένα buffered μοντέλο. Αντί γι' αυτό τα
    // πεδία δένονται απευθείας με το formModel, και στο παρασκήνιο, κάθε φορά που ο χρήστης
    // εισάγει κάποια τιμή, αυτή αποθηκεύεται στο μοντέλο. Στο τέλος, στο έγερμα εγγραφών,
    // χρησιμοποιείται τελικά οι τιμές του μοντέλου.
    IModel formModel = new ModelBase();

    // Γραμμές στην φόρμα
    ModelList lines = new ModelList();

    List<string> postWarnings;

    //...........................................................................

    public ArthraExecForm(GlDatabase database)
      {
      this.database = database;
      Text = "Εκτέλεση άρθρων";
      SetSize(25, 130);
      }

    //...........................................................................

    protected override void OnShown(EventArgs e)
      {
      columns.Add(
        new QuarofenGridColumn("ARCODE", "Αρθρο", 6,
                            new QuarofenTextBoxValidateHandler(arCodeValidate)));

      columns.Add(
        new QuarofenGridColumn("DATE", "Ημ/νία", 8,
                            new QuarofenTextBoxValidateHandler(dateValidate)));

      columns.Add(
        new QuarofenGridColumn("ACCOUNT", "Λογαριασμός", 12,
                            new QuarofenTextBoxValidateHandler(accountValidate)));

      columns.Add(
        new QuarofenGridColumn("DESC", "Περιγραφή", 20,
                            new QuarofenTextBoxValidateHandler(descriptionValidate)));

      columns.Add(
        new QuarofenGridColumn("PARAST", "Παραστατικό", 20,
                            new QuarofenTextBoxValidateHandler(parastValidate)));

      columns.Add(
        new QuarofenGridColumn("AMOUNT", "Ποσό", 9, 2,
          HorizontalAlignment.Right,
                            new QuarofenTextBoxValidateHandler(amountValidate)));

      // No validator, so the count is set only by arCodeValidate and can't be typed in the grid.
      columns.Add(
        new QuarofenGridColumn("MYF_TXNS_COUNT", "Στοιχεία", 8, 0,
          HorizontalAlignment.Right, (QuarofenTextBoxValidateHandler)null));

      columns.Add(
        new QuarofenGridColumn("MYF_CASHREG", "Ταμειακή", 8,
                            new QuarofenTextBoxValidateHandler(cashRegValidate)));

      grid = Grid(1, 1, 25, 130, "Lines", columns, ModelBase.DefaultFactory);
      grid.ReadOnly = false;

      // The grid and onCommit share this list through the "Lines" key, and bgCreateEntries reads
      // the rows from it.
      formModel["Lines"] = lines;

      ValidateEscape = true;

      Bind(formModel);
      }

    //...........................................................................

    protected override void onCommit()
      {
      // Δημιουργία εγγραφών
      try
        {
        // A new list for each commit, so warnings from an earlier, failed attempt are not shown
        // again.
        postWarnings = new List<string>();
        Quest.Progress("Δημιουργία εγγραφών", bgCreateEntries, null, this);

        if (postWarnings.Count > 0)
          {
          Quest.Inform(postWarnings, this);
          } // if
        }
      catch (Exception ex)
        {
        Quest.Inform("Σφάλμα κατά την δημιουργία εγγραφών:\r\n" + ex.Message, this);
        return;
        }

      // The form closes only when posting succeeded; warnings alone do not keep it open.
      Close();
      }

    //...........................................................................
    // Επιβεβαίωση πεδίων γραμμής
    //...........................................................................

    // Επιβεβαίωση κωδικού άρθρου
    bool arCodeValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      IModel line = boundObj as IModel;

      // Με βάση το κείμενο που έχει ο χρήστης εισάγει κάνει αναζήτηση στον πίνακα
      // άρθρων και δέχεται ή απορρίπτει την καταχώρηση αναλόγων.
      PrimaryKey pk = SearchStrategy.SearchingFor(database.Arthra, "ARCODE", text,
        "arwin = '1'", this);
      if (pk == null) return false;

      // Εδώ έχουμε οριστεί σε ένα άρθρο, το οποίο φορτώνουμε:
      ArthroRec record = (ArthroRec)database.Arthra.LoadRec(pk);
      if (record == null)
        {
        Quest.Inform("Η εγγραφή δεν βρέθηκε!", this);
        return false;
        }

      // Ενημέρωσε τη γραμμή με τα στοιχεία του άρθρου
      line["ARCODE"] = record.Code;
      // Templates with RemarkType "2" take their description from the account instead;
      // accountValidate fills it in.
      if (record.RemarkType != "2") line["DESC"] = record.Description;
      text = record.Code;

      // Choosing a template clears the date and sets the count to 1, so the date is checked again
      // against the new template's entry type.
      line["DATE"] = string.Empty;
      line["MYF_TXNS_COUNT"] = 1;

      return true;
      }

    //...........................................................................

    bool dateValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      IModel line = boundObj as IModel;

      DateTime date = Cv.ToDateTime(text);
      // Cv.ToDateTime gives DateTime.MinValue for text it cannot read, so that value means an
      // invalid date.
      if (date == DateTime.MinValue)
        {
        return false;
        }

      DateTime licenceDate = database.Environment.License.Expires;
      // Dates after the licence expiry are refused before any template or period check.
      if (date > licenceDate)
        {
        Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(licenceDate), this);
        return false;
        }

      // Βρες το άρθρο έτσι ώστε να ελέγξεις αν ο κωδικός εγγραφής του αφορά
      // εγγραφές κλεισίματος.
      ArthroRec arthro = (ArthroRec)database.Arthra.LoadRec(new PrimaryKey("ARCODE", line["ARCODE"]));
      // With no template picked, the date is still accepted after the message, but the
      // closing-period check is skipped.
      if (arthro == null)
        {
        Quest.Inform("Θα πρέπει να ορίσετε άρθρο", this);
        return true;
        }

      // Βρες τον κωδικό εγγραφής του άρθρου
      GltablRec journalAccount = (GltablRec)database.Gltabl.EntryTypes.LoadRec(arthro.TxnCode);
      // Same as above: an unknown entry type lets the date pass without the period check.
      if (journalAccount == null)
        {
        Quest.Inform("Ο κωδικός εγγραφής του άρθρου δεν βρέθηκε", this);
        return true;
        }
      // PaPar07 marks the entry type as closing, which changes which dates CheckTxnEntryAllowed
      // accepts.
      bool closing = QuarofenStr.Yes(journalAccount.PaPar07);

      // Έλεγξε αν επιτρέπεται η καταχώρηση εγγραφών στην ημερομηνία
      string message = string.Empty;
      if (!GlLogic.CheckTxnEntryAllowed(database, date, closing, ref message))
        {
        Quest.Inform(message, this);
        return false;
        }

      // The accepted date becomes the working date for the whole environment, not only for this
      // row.
      database.Environment.WorkingDate = date;
      text = Cv.ToString(date);

      return true;
      }

    //...........................................................................
    // Επιβεβαίωση λογαριασμού
    //...........................................................................

    bool accountValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      IModel line = boundObj as IModel;

      // Αρχικοποίηση πρώτιστου για αναγνώριση λογαριασμού ως προς την αρχική του
      // μορφή.
      text = GlLogic.ReformatAccount(text);

      // Στο άρθρο να μην είναι ενεργοποιημένη δήλωση ούτε προνοούμενο.
      string filterText = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";

      // Έλεγξε αν ο λογαριασμός είναι καταχωρημένος
      PrimaryKey primaryKey = SearchStrategy.SearchingFor(database.Accounts, "GLACNT", text, filterText, true, this);
      if (primaryKey == null) return false;

      AccountRec account = (AccountRec)database.Accounts.LoadRec(primaryKey);
      if (account == null)
        {
        Quest.Inform("Η εγγραφή δεν βρέθηκε!", this);
        return false;
        }

      // Ενημέρωσε το μοντέλο για τον κωδικό και την περιγραφή λογαριασμού.
      line["ACCOUNT"] = account.Account;
      // ACCOUNT-DESC is kept in the model but has no grid column.
      line["ACCOUNT-DESC"] = account.Description;
      text = account.Account;

      // Βρες το άρθρο, γιατί εδώ θα ενημερώσουμε την περιγραφή, μόνο αν τα άρθρα
      // είναι σχετικά με λογλαριασμούς και με το προηγούμενο λογαριασμό.
      ArthroRec arthro = (ArthroRec)database.Arthra.LoadRec(new PrimaryKey("ARCODE", line["ARCODE"]));

      // Αν δεν είναι σχετικά με λογαριασμούς, σταμάτα εδώ.
      if (arthro == null || arthro.RemarkType != "2") return true;

      // Συμπλήρωσε στην εγγραφή την περιγραφή του λογαριασμού
      line["DESC"] = account.Description;
      return true;
      }

    //...........................................................................

    bool descriptionValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      return true;
      }

    //...........................................................................

    bool parastValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      return true;
      }

    //...........................................................................

    bool amountValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      decimal amount = Cv.ToDecimal(text);
      // Text that cannot be read as a number is still accepted, and is shown with two decimals as
      // whatever Cv.ToDecimal returns.
      text = Cv.ToString(amount, 2);
      return true;
      }

    //...........................................................................

    bool cashRegValidate(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
      {
      // The cash register is optional: an empty cell is accepted with no lookup.
      if (text.Length == 0) return true;
      return database.Gltabl.CashRegisters.UserLookupValidate(ref text, boundObj, null, true, ownerForm);
      }

    //...........................................................................

    void bgCreateEntries(object sender, System.ComponentModel.DoWorkEventArgs e)
      {
      System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
      // All rows of the form are posted in one transaction: if any row throws, nothing from the
      // earlier rows stays in the database.
      database.Driver.BeginTransaction();

      try
        {
        ModelList lines = formModel.RelatedModelList("Lines");
        for (int i = 0; i < lines.Count; i++)
          {
          // Progress runs from 0 up to below 100, since it is reported before each row; for
          // example 4 rows give 0, 25, 50 and 75.
          worker.ReportProgress((i * 100) / lines.Count);
          bgCreateEntry(lines[i]);
          } // for i
        database.Driver.CommitTransaction();
        }
      catch (Exception ex)
        {
        database.Driver.RollbackTransaction();
        // The exception goes back through Quest.Progress to onCommit, which shows its message and
        // keeps the form open.
        throw ex;
        }
      }

    //...........................................................................

    void bgCreateEntry(IModel line)
      {
      string code = Cv.ToString(line["ARCODE"]);
      // A row with no template code is passed over without error, so blank grid rows are allowed.
      if (code.Length == 0) return;

      DateTime date = Cv.ToDateTime(line["DATE"]);
      string acnt = Cv.ToString(line["ACCOUNT"]);
      string desc = Cv.ToString(line["DESC"]);
      string parast = Cv.ToString(line["PARAST"]);
      decimal amount = Cv.ToDecimal(line["AMOUNT"]);
      int nolines = Cv.ToInteger(line["MYF_TXNS_COUNT"]);
      string cashReg = Cv.ToString(line["MYF_CASHREG"]);

      ModelList lines = database.Arthra.LoadArthroRecs(code);
      // The template's stored lines are the source of every entry row; a code that no longer has
      // any lines stops the whole post.
      if (lines.Count == 0) throw new Exception("Το άρθρο \"" + code + "\" δεν βρέθηκε!");

      // Pass 0 builds the plain entry lines and pass 1 the lines with createAn set; each pass that
      // yields lines gets its own entry number, while a pass with no lines is skipped.
      for (int pass = 0; pass <= 1; pass++)
        {
        bool createAn = (pass == 1);
        ModelList newLines = GlLogic.GenerateEntryRecsFromArthro(
            database, lines, acnt, desc, date, parast, amount, nolines, cashReg, createAn);

        if (newLines.Count == 0) continue;

        EntryRec record = (EntryRec)newLines[0];
        GltablRec journal = (GltablRec)database.Gltabl.EntryTypes.LoadRec(record.Code);

        // Φόρτωσε τις περιόδους
        GlPeriodCollection periods = GlLogic.LoadPeriods(database);

        // Ο νέος κωδικός εγγραφής είναι ο τελευταίος αριθμός πλέων ένα: ανέβασε το
        // μετρητή κατά 1 για να δημιουργήσεις το μοναδικό αριθμό.
        int number = GlLogic.GetLastEntryNum(database, journal.PaCode) + 1;

        // Skips forward past any entry number already taken in this journal, so the stored last
        // number can lag behind the entries without creating a duplicate number.
        for (; GlLogic.EntryNumExists(database, journal.PaCode, number); number++)
          {
          }

        // Ενημέρωσε τον αριθμό εγγραφής
        foreach (EntryRec row in newLines) row.Count = number;

        // Τώρα αρίθμησε γραμμές
        int lineNo = 1;
        foreach (EntryRec row in newLines) { row.LineNo = lineNo++; } // foreach.

        // Προέβη σε Insert
        foreach (EntryRec row in newLines) row.Insert();

        // Προέβη σε ενημέρωση των γραμμών της εγγραφής.
        foreach (EntryRec row in newLines) GlLogic.PostEntryLine(row, journal, periods, true, postWarnings);

        // The counter is saved inside the same transaction as the inserted rows, so a rollback
        // undoes both together.
        GlLogic.SetLastEntryNum(database, journal.PaCode, number);
        }
      }
    }

  //---------------------------------------------------------------------------
  } // Gl.
