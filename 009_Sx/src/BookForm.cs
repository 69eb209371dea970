/*
 * Edits the column layout of the incomes or expenses book, along with its print orientation and
 * font size. OnShown picks the table from the is_expenses flag and builds the grid columns, each
 * with its own validator. It then loads all rows of that table ordered by COUNT into formModel
 * under "Lines" and binds the model. Most validators treat a lone "?" as a request for help or a
 * lookup. onCommit replaces the whole table with the edited lines and saves the print settings
 * inside one transaction.
 */
using System;
using System.Windows.Forms;

namespace Sx
{  
  public class BookForm : EvriRio.QuarofenForm
  {
    SxDatabase database;
    bool is_expenses;
    string bookTableName;
    EvriRio.Table bookTable;
    EvriRio.QuarofenGrid grid;
    /// <summary>
    /// Replaced in OnShown just before Bind, so this first instance is only a placeholder until the
    /// form is shown.
    /// </summary>
    EvriRio.IModel formModel = new EvriRio.ModelBase();
    EvriRio.QuarofenGridColumnCollection columns = new EvriRio.QuarofenGridColumnCollection();

    public BookForm(SxDatabase database, bool is_expenses)
    {
      this.database = database;
      this.is_expenses = is_expenses;
    }

    protected override void OnShown(EventArgs e)
    {
      // The table name, window title and category labels all follow is_expenses, so one form class
      // serves both books.
      bookTableName = is_expenses ? "ejbook" : "esbook";
      bookTable = database.GetTable(bookTableName);

      Text = "Στήλες Βιβλίου " + (is_expenses ? "Εξόδων" : "Εσόδων");
      columns.Add(new EvriRio.QuarofenGridColumn("COUNT", "A/A", 2, -1, HorizontalAlignment.Right, validCount));
      columns.Add(new EvriRio.QuarofenGridColumn("TITLE", "Τίτλος Στήλης", 40, validTitle));
      columns.Add(new EvriRio.QuarofenGridColumn("PIC", "Μορφή Στοιχείων", 15, validPic));
      columns.Add(new EvriRio.QuarofenGridColumn("COND", "Παραστατικά", 40, validCond));
      columns.Add(new EvriRio.QuarofenGridColumn("PSEUDOFD", "Στοιχεία εκτύπωσης", 15, validPseudoFD));
      columns.Add(new EvriRio.QuarofenGridColumn("TAXCODES", "Κατηγορίες ΦΠΑ", 20, validTaxCodes));
      columns.Add(new EvriRio.QuarofenGridColumn("CATEGORIES", "Κατηγορίες " + (is_expenses ? "εξόδων" : "εσόδων"), 20, validCategories));
      columns.Add(new EvriRio.QuarofenGridColumn("AUXILIARY", "Βοηθητική", 8, validAuxiliary));
      // The grid reads and writes the list stored under the "Lines" key, which OnShown fills
      // further down before calling Bind.
      grid = Grid(1, 1, 23, 100, "Lines", columns, bookTable);
      grid.ReadWrite = true;
      Say(25, 1, "Οριζόντια/Κάθετη εκτύπωση");
      Get(25, 28, 1, "ORIENTATION");
      Say(25, 31, "(Ο/Κ)");
      Say(25, 50, "Μέγεθος Font");
      Get(25, 64, 4, "FONTSIZE");
      Say(25, 70, "(4 - 14)");

      // An empty filter loads every row, and ordering by COUNT keeps the lines in their numbered
      // order.
      EvriRio.ModelList lines = bookTable.LoadMany(string.Empty, "COUNT");
      formModel = new EvriRio.ModelBase();
      formModel["Lines"] = lines;
      bool is_horizontal = false;
      decimal fontSize = 9;
      // The settings call takes an incomes flag, hence the negation; if it leaves the refs
      // untouched, the defaults of vertical and size 9 are shown.
      SxLogic.LoadBookSettings(database, !is_expenses, ref is_horizontal, ref fontSize);
      // Orientation is shown as one letter, O for horizontal and K for vertical, and onCommit
      // parses it back.
      formModel["ORIENTATION"] = is_horizontal ? "O" : "K";
      formModel["FONTSIZE"] = EvriRio.Cv.ToString(fontSize);
      ValidateEscape = true;
      Bind(formModel);
    }

    bool validCount(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return true;
    }

    bool validTitle(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      return true;
    }

    bool validPic(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // A lone "?" shows the allowed picture characters and returns false, so the "?" itself does
      // not pass validation.
      if (text == "?")
      {
        EvriRio.Quest.Inform("Επιτρεπόμενοι χαρακτήρες:\r\n\"Σ\" για όλα σύμβολα και γράμματα, \"9\" για αριθμούς, \".\" για δεκαδικό σημείο", this);
        return false;
      }
      return true;
    }

    bool validCond(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text == "?")
      {
        EvriRio.Quest.Inform("Δώστε επιτρεπόμενα παραστατικά, πχ. \"01-05,09,12\"\r\nΑφήστε το πεδίο κενό για όλα τα παραστατικά", this);
        // After the hint the user may pick one document type, whose code replaces the "?"; a
        // cancelled lookup returns false instead.
        SxtablRec selected = (SxtablRec)(is_expenses ? database.Sxtabl.ExpenseTypes : database.Sxtabl.RevenueTypes).UserLookup(string.Empty, this);
        if (selected == null)
          return false;
        text = selected.PaCode;
        return true;
      }
      return true;
    }

    bool validPseudoFD(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text == "?")
      {
        string[] options = new string[]
          {
            "ΚΔ - Κωδικός Παραστατικού",
            "ΠΑΡΑΣΤΑΤΙΚΟ - Τίτλος",
            "ΣΕΙΡΑ - Σειρά",
            "ΑΡΙΘΜΟΣ - Αριθμός παρ/κού",
            "ΑΡ.ΠΡΟΜ - Αριθμός προμηθευτή",
            "ΚΠ - Κωδικός Πελάτη ή Προμ/τή",
            "ΑΙΤΙΟΛΟΓΙΑ",
            "ΗΜ - Ημερομηνία",
            "ΚΑ - Καθαρή Αξία",
            "ΦΠΑ - Αξία ΦΠΑ",
            "ΜΑ - Μεικτή Αξία"
          };
        // A result of -1 means nothing was chosen, which rejects the entry.
        int selected = EvriRio.Quest.SelectOne(options, "Επιλογή Πεδίου", 0, this);
        if (selected == -1)
          return false;
        string selected_value = options[selected];
        // Only the part before " - " is kept, so "ΚΑ - Καθαρή Αξία" becomes "[ΚΑ]"; an entry
        // without the separator, such as "ΑΙΤΙΟΛΟΓΙΑ", is bracketed whole.
        if (selected_value.IndexOf(" - ") != -1)
          selected_value = selected_value.Substring(0, selected_value.IndexOf(" - "));
        text = "[" + selected_value + "]";
      }
      // Any text other than "?" is accepted as typed.
      return true;
    }
    
    bool validTaxCodes(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text == "?")
      {
        EvriRio.Quest.Inform("Δώστε επιτρεπόμενες κατηγορίες ΦΠΑ, πχ. \"1-4,8\"\r\nΑφήστε το πεδίο κενό για όλες τις κατηγορίες", this);
        SxtablRec selected = (SxtablRec)database.Sxtabl.FpaCategories.UserLookup(string.Empty, this);
        if (selected == null)
          return false;
        // The chosen tax category code is stored without its first character.
        text = selected.PaCode.Substring(1);
        return true;
      }
      return true;
    }

    bool validCategories(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      if (text == "?")
      {
        string catStr = is_expenses ? "εξόδων" : "εσόδων";
        EvriRio.Quest.Inform("Δώστε επιτρεπόμενες κατηγορίες " + catStr + ", πχ. \"01-05,11,15\"\r\nΑφήστε το πεδίο κενό για όλες τις κατηγορίες", this);
        SxtablRec selected = (SxtablRec)(is_expenses ? database.Sxtabl.ExpenseCategories : database.Sxtabl.RevenueCategories).UserLookup(string.Empty, this);
        if (selected == null)
          return false;
        text = selected.PaCode;
        return true;
      }
      return true;
    }

    bool validAuxiliary(EvriRio.QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
    {
      // NOTE: Επαναρυθμίζει το κείμενο στο Ν ή Ο.
      bool val = EvriRio.QuarofenStr.Yes(text);
      // Any answer QuarofenStr.Yes accepts becomes N, anything else O, so only these two values are
      // stored.
      text = val ? "N" : "O";
      return true;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      return base.ProcessCmdKey(ref msg, keyData);
    }
    
    private void showTableLen()
    {
      // NOTE: Επειδή μεταξύ των στηλών χωρίζει ένα κενό.
      int len = 0;
      foreach (EvriRio.IModel line in formModel.RelatedModelList("Lines"))
      {
        string pic = EvriRio.Cv.ToString(line["PIC"]);
        len += pic.Length + 1;
      }
      // Each picture adds its length plus one separator, and the final separator is then taken
      // off; for example, pictures "999" and "ΣΣΣΣ" give 4 + 5 - 1 = 8.
      len--;
      EvriRio.Quest.Inform("Μήκος γραμμής: " + len.ToString() + " χαρακτήρες", this);
    }

    protected override void onCommit()
    {
      // The delete and the reinserts share one transaction, and any exception calls
      // RollbackTransaction before the error is shown.
      database.Driver.BeginTransaction();
      try
      {
        // NOTE: Διαγραφή πινακίου.
        bookTable.MassDelete(string.Empty);
        // NOTE: Εγγραφή πινακίου.
        foreach (EvriRio.Record line in formModel.RelatedModelList("Lines"))
          line.Insert();
        // The value is checked against Latin and Greek K in both cases; a match means vertical and
        // anything else is saved as horizontal, so "O" gives horizontal.
        bool is_horizontal = !EvriRio.QuarofenStr.CharClass(EvriRio.Cv.ToString(formModel["ORIENTATION"]), "KkΚκ");
        decimal fontSize = EvriRio.Cv.ToDecimal(formModel["FONTSIZE"]);
        SxLogic.SaveBookSettings(database, !is_expenses, is_horizontal, fontSize);

        database.Driver.CommitTransaction();
        // After a successful commit the user is told that totals must be recalculated and the form
        // closes; on failure the form stays open and shows the error text.
        EvriRio.Quest.Inform("Πρέπει να γίνει υπολογισμός συνόλων", this);
        Close();
      }
      catch (Exception e)
      {
        database.Driver.RollbackTransaction();
        EvriRio.Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + e.Message, this);
      }
    }
  }
}
