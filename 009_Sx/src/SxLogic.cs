/*
 * Applies the bookkeeping rules for income and expense entries. Each entry is posted onto
 * year-to-date counters of its customer or vendor and onto the monthly columns of the incomes or
 * expenses book, and may be mirrored into a counterpart entry of the opposite kind.
 * PostIncomeOrExpense is the central path: it loads the type record for the entry's InvCode, calls
 * PostEntryOnPerson, then PostEntryOnColumns (which asks GetBookColumnValue for each column's
 * amount), then saves the months; passing forwards as false runs the same path in reverse.
 * BgCalculateTotals and BgCalculatePersons are BackgroundWorker handlers that zero the stored
 * totals and replay every entry through that same code. PerformBridge imports persons and entries
 * from a separate bridge store, keeping its run state in the static bridge_runtimeParams so that
 * its background handler can read it. Each imported record is converted by
 * GenerateEntryFromBridge, then saved and posted inside its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Sx
  {
  /// <summary>
  /// Static helper class that the forms call; it has no instance state of its own.
  /// </summary>
  public class SxLogic
    {
    /// <summary>
    /// Run state for one PerformBridge call. PerformBridge fills the dates, database and bridge
    /// manager; bridge_runBackground resets Success and Failed; bridge_runBackgroundMany counts
    /// each record into one of them; PerformBridge reads both counts afterwards to build its
    /// report.
    /// </summary>
    private struct bridge_runtimeParamsStruct { public BridgeManager bridgeManager; public DateTime fromDate; public DateTime toDate; public SxDatabase database; public int Success; public int Failed; }
    /// <summary>
    /// A single static instance, so the Quest.Progress handler, which receives a null argument, can
    /// reach the dates and bridge manager chosen in PerformBridge.
    /// </summary>
    private static bridge_runtimeParamsStruct bridge_runtimeParams;

    /// <summary>
    /// Private constructor prevents instantiation, because every member of SxLogic itself is
    /// static.
    /// </summary>
    private SxLogic() {}

    /// <summary>
    /// Opens the matching editor for a record in read-only presentation mode and shows it modally.
    /// A null record, or a record from any table other than the four handled below, does nothing.
    /// </summary>
    public static void ZoomRecord (Record associatedRecord, QuarofenEnvironment environment, Form ownerForm)
      {
      if (associatedRecord == null)
        return;

      string tableName = associatedRecord.Table.Name;
      SxDatabase database = (SxDatabase) associatedRecord.Table.Database;

      EvriRio.StatefulModelForm form = null;
      // The bool passed to EntriesForm and PersonForm selects the incomes/customer variant (true)
      // or the expenses/vendor variant (false).
      if (associatedRecord.Table is IncomesEntryTable)
        form = new EntriesForm (database, true);
      else if (associatedRecord.Table is ExpensesEntryTable)
        form = new EntriesForm (database, false);
      else if (associatedRecord.Table is SxCustomerTable)
        form = new PersonForm (database, true, null, null, null);
      else if (associatedRecord.Table is SxVendorTable)
        form = new PersonForm (database, false, null, null, null);

      if (form == null)
        return;

      try
        {
        // Builds the key from every id field the table declares, so composite keys such as
        // INVCODE+SEIRA+INVNO are carried over field by field.
        PrimaryKey toLoad = new PrimaryKey();
        foreach (string pk_name in associatedRecord.Table.IdFieldNames)
          toLoad[pk_name] = associatedRecord[pk_name];
        form.PresentationMode (toLoad);
        }
      catch (Exception ex)
        {
        // A load failure is reported to the user and the dialog is not shown.
        Quest.Inform ("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, ownerForm);
				return;
        }

      form.ShowDialog (ownerForm);
      }

    public static bool CanDeletePerson (string code, bool isCustomer)
      {
      return true;
      }

    /// <summary>
    /// Posts one entry, or unposts it when forwards is false, onto its person and onto every book
    /// column. Throws if the entry's InvCode has no type record, before anything has been changed.
    /// The person record is written inside PostEntryOnPerson; the column records are written here
    /// at the end.
    /// </summary>
    public static void PostIncomeOrExpense (SxDatabase database,
                                            bool isRevenue,
                                            EntryBaseRec entryRec,
                                            bool forwards)
      {
      SubTable tableTypesTable;
      if (isRevenue)
        tableTypesTable = database.Sxtabl.RevenueTypes;
      else
        tableTypesTable = database.Sxtabl.ExpenseTypes;

      // The type record supplies the flags that PostEntryOnPerson reads from PaPar02, and supplies
      // PaDescr, which becomes the value of a [ΠΑΡΑΣΤΑΤΙΚΟ] column.
      SxtablRec tableTypeRec = ((SxtablRec) tableTypesTable.LoadRec (entryRec.InvCode));
      if (tableTypeRec == null)
        throw new Exception ("Το παραστατικό \"" + entryRec.InvCode + "\" δεν βρέθηκε");

      PostEntryOnPerson (database, isRevenue, entryRec, tableTypeRec, forwards);

      Table bookColsTable;
      if (isRevenue)
        bookColsTable = database.IncomesBook;
      else
        bookColsTable = database.ExpensesBook;

      // Columns are loaded ordered by COUNT, so position i in this list becomes column number i+1
      // in GetBookColumnValue error messages.
      ModelList bookColumnRecs = bookColsTable.LoadMany (string.Empty, "`COUNT`");
      PostEntryOnColumns (isRevenue, entryRec, tableTypeRec.PaDescr, forwards, bookColumnRecs);

      // PostEntryOnColumns only changes the month values in memory; this writes just the twelve
      // month fields back to each column record.
      string[] propNames = new string [] { "MON1", "MON2", "MON3", "MON4", "MON5", "MON6", "MON7", "MON8", "MON9", "MON10", "MON11", "MON12" };
      foreach (Record column_rec in bookColumnRecs)
        column_rec.Update (propNames);
      }

    /// <summary>
    /// Adjusts the customer's or vendor's year-to-date counters for one entry. The entry only
    /// counts when the type record enables it (character 2 of PaPar02) and the absolute net amount
    /// EPSUB exceeds CompanySettings.KepyoLimit. For example, with a limit of 300, an entry with
    /// EPSUB 250 changes nothing, while 400 is added (forwards) or subtracted (backwards).
    /// </summary>
    public static void PostEntryOnPerson (SxDatabase database,
                                          bool is_revenue,
                                          EntryBaseRec entryRec,
                                          SxtablRec invCodeRec,
                                          bool forwards)
      {
      int op_value1 = QuarofenStr.Sign (invCodeRec.PaPar01, 0, 1);

      // op_yes2 and op_field18 both read character 2 of PaPar02, so the gate and the YTDARTIM
      // counter share that flag.
      bool op_yes2 = QuarofenStr.Yes (invCodeRec.PaPar02, 2);
      // Signed step applied to the count fields YTDARTIM and YTDARPIS, derived by QuarofenStr.Sign
      // from the first character of PaPar02.
      int op_value2 = QuarofenStr.Sign (invCodeRec.PaPar02, 0, 1);
      bool op_field18 = QuarofenStr.Yes (invCodeRec.PaPar02, 2);
      bool op_field19 = QuarofenStr.Yes (invCodeRec.PaPar02, 3);
      bool op_field21 = QuarofenStr.Yes (invCodeRec.PaPar02, 5);
      bool op_field22 = QuarofenStr.Yes (invCodeRec.PaPar02, 6);

      bool op_yes3 = QuarofenStr.Yes (invCodeRec.PaPar03);

      string op_endok = QuarofenStr.SubStr (invCodeRec.PaPar04, 0, 2);

      decimal kathDL = Cv.ToDecimal (entryRec["EPSUB"]);
      decimal fpaDL = Cv.ToDecimal (entryRec["EPTAX"]);

      // Returns before the person is looked up, so a disabled type never fails on a missing
      // person.
      if (!op_yes2)
        return;

      string personTableName = is_revenue ? "sxcust" : "sxvend";
      string personNoFieldName = is_revenue ? "CUSTNO" : "VENDNO";
      string personKindsDescr = is_revenue ? "πελάτης" : "προμηθευτής";
      Table personsTable = database.GetTable (personTableName);

      // dwse ton proomitei/pelati
      string personKey = Cv.ToString (entryRec[personNoFieldName]);
      PrimaryKey key = new PrimaryKey();
      key[personNoFieldName] = personKey;
      Record personRec = personsTable.LoadRec (key);
      // Throws when the person does not exist, which aborts the whole posting.
      if (personRec == null)
        throw new Exception ("Ο " + personKindsDescr + " \"" + personKey + "\" δεν βρέθηκε");
      decimal adjValue = kathDL;
      if (Math.Abs (adjValue) > database.CompanySettings.KepyoLimit)
        {
        int arsTim = Cv.ToInteger (personRec["YTDARTIM"]);
        int arsPis = Cv.ToInteger (personRec["YTDARPIS"]);
        decimal sxrSxr = Cv.ToDecimal (personRec["YTDSLSXR"]);
        decimal sxrPis = Cv.ToDecimal (personRec["YTDSLSPI"]);
        // Reversal uses the same arithmetic with the sign flipped, so forwards followed by
        // backwards restores the original counters.
        int adjFactor = forwards ? 1 : -1;

        if (op_field18)
          arsTim += op_value2 * adjFactor;
        // Flag 3 targets YTDSLSXR for incomes but YTDSLSPI for expenses; flag 6 below does the
        // opposite, so the two amount fields swap roles between customers and vendors.
        if (op_field19)
          {
          if (is_revenue)
            sxrSxr += adjValue * adjFactor;
          else
            sxrPis += adjValue * adjFactor;
          }
        if (op_field21)
          arsPis += op_value2 * adjFactor;
        if (op_field22)
          {
          if (is_revenue)
            sxrPis += adjValue * adjFactor;
          else
            sxrSxr += adjValue * adjFactor;
          }

        personRec["YTDARTIM"] = arsTim;
        personRec["YTDARPIS"] = arsPis;
        personRec["YTDSLSXR"] = sxrSxr;
        personRec["YTDSLSPI"] = sxrPis;

        // Only the four counter fields are written back.
        personRec.Update (new string [] { "YTDARTIM", "YTDARPIS", "YTDSLSXR", "YTDSLSPI" });
        }
      }

    /// <summary>
    /// Adds each numeric column value for the entry to (or subtracts it from) the column's bucket
    /// for the month of InvDate. Records are changed in memory only; callers must save the month
    /// fields themselves.
    /// </summary>
    public static void PostEntryOnColumns (bool isRevenue,
                                           EntryBaseRec entryRec,
                                           string invCodeDescr,
                                           bool forwards,
                                           ModelList bookColumnRecs)
      {
      SxDatabase database = (SxDatabase) entryRec.Table.Database;

      // column for columns...
      for (int i = 0; i < bookColumnRecs.Count; i++)
        {
        BookBaseRec a_rec = (BookBaseRec) bookColumnRecs[i];
        // BookColumn wraps the record to expose its pseudo-field, Conditions, TaxCodes and
        // Categories used below.
        BookColumn column = new BookColumn (a_rec);

        // Column numbers are 1-based here, matching the order in which the caller loaded the
        // records.
        object value = GetBookColumnValue (isRevenue, i + 1, entryRec, invCodeDescr, column);

        // Zero amounts are skipped and leave the month untouched; non-decimal values such as
        // codes, text and dates fall through and are never posted.
        if ((value is decimal) && ((decimal) value == decimal.Zero))
          continue;

        if (value is decimal)
          {
          // Only the month matters, not the year; an entry dated 2014-05-10 changes bucket 5.
          int theMonth = entryRec.InvDate.Month;
          decimal toPostPour = (decimal) value;
          decimal currentValue = a_rec.MonthGet (theMonth);
          decimal newValue = forwards ? currentValue + toPostPour : currentValue - toPostPour;
          a_rec.MonthSet (theMonth, newValue);
          }
        }
      }

    /// <summary>
    /// Creates or removes the mirrored counterpart of an entry when its type record names a
    /// counterpart code in the first two characters of PaPar04; an empty or blank code means there
    /// is nothing to do. The counterpart is stored in the table of the opposite kind and posted on
    /// the opposite side, so the counterpart code must exist among the opposite side's types or
    /// PostIncomeOrExpense throws.
    /// </summary>
    public static void CheckAndPostEndokoinotiko (SxDatabase database,
                                                  bool is_revenue,
                                                  Record entryRec,
                                                  bool forwards)
      {
      SubTable tableTypesTable;
      if (!is_revenue)
        tableTypesTable = database.Sxtabl.ExpenseTypes;
      else
        tableTypesTable = database.Sxtabl.RevenueTypes;

      string invCode = Cv.ToString (entryRec["INVCODE"]);
      SxtablRec tableTypeRec = ((SxtablRec) tableTypesTable.LoadRec (invCode));
      if (tableTypeRec == null)
        throw new Exception ("Το παραστατικό \"" + invCode + "\" δεν βρέθηκε");

      // check if inv code defines intra-community entry
      string endok_to_inv_code = QuarofenStr.SubStr (tableTypeRec.PaPar04, 0, 2);
      if (endok_to_inv_code.Trim().Length == 0)
        return;

      // other entry
      string endoEntriesTableName = is_revenue ? "recout" : "recinp";
      Table endoEntriesTable = database.GetTable (endoEntriesTableName);

      EntryBaseRec otherEntryRec;

      if (forwards)
        {
        // create endokinotiko entry
        otherEntryRec = (EntryBaseRec) endoEntriesTable.Create();
        
        // ola ta idia: invdate, seira, custno ke vendno, company, fpa/katil ke analyseis 
        foreach (string field_name in entryRec.GetPropertiesNames())
          otherEntryRec[field_name] = entryRec[field_name];

        // allasso to code ke to pelati/proomitheuti
        otherEntryRec["INVCODE"] = endok_to_inv_code;
        // The person number moves to the other kind's person field, so an income's customer number
        // becomes the vendor number of the expense counterpart, and vice versa.
        if (is_revenue)
          otherEntryRec["VENDNO"] = entryRec["CUSTNO"];
        else
          otherEntryRec["CUSTNO"] = entryRec["VENDNO"];

        // The counterpart is inserted before posting, then posted forwards on the opposite book
        // and person.
        otherEntryRec.Insert();

        PostIncomeOrExpense (database, !is_revenue, otherEntryRec, true);
        }
      else
        {
        // discard endokinotiko entry
        PrimaryKey pk = new PrimaryKey();
        // The counterpart is found by its counterpart code together with the original's SEIRA and
        // INVNO, which the forward branch copied unchanged.
        pk["INVCODE"] = endok_to_inv_code;
        pk["SEIRA"] = entryRec["SEIRA"];
        pk["INVNO"] = entryRec["INVNO"];

        otherEntryRec = (EntryBaseRec) endoEntriesTable.LoadRec (pk);
        if (otherEntryRec == null)
          throw new Exception ("Η αντίστοιχη ενδοκοινοτική εγγραφή δεν βρέθηκε");

        // Unposting runs before Delete because posting reads the counterpart's fields.
        PostIncomeOrExpense (database, !is_revenue, otherEntryRec, false);

        otherEntryRec.Delete();
        }
      }

    /// <summary>
    /// Maps a column's pseudo-field such as "[ΚΑ]" (brackets stripped, upper-cased) to a value from
    /// the entry. Text codes, dates and descriptions are returned as they are, while [ΚΑ], [ΦΠΑ]
    /// and [ΜΑ] return filtered decimal sums. Any other pseudo-field throws with the column number
    /// and the list of accepted names.
    /// </summary>
    public static object GetBookColumnValue (bool is_incomes, int colNo, EntryBaseRec entryRec, string invCodeDescr, BookColumn column)
      {
      string personFieldName = is_incomes ? "CUSTNO" : "VENDNO";
      string psfld = column.PseudoFD.Trim(new char[] { '[', ']' } ).ToUpper();
      object value;

      switch (psfld)
        {
        case "ΚΔ":
          value = entryRec.InvCode;
          break;
        case "ΠΑΡΑΣΤΑΤΙΚΟ":
          value = invCodeDescr;
          break;
        case "ΣΕΙΡΑ":
          value = entryRec.Seira;
          break;
        case "ΑΡΙΘΜΟΣ":
          // The number prefers VPNUM when it is non-empty and otherwise falls back to INVNO.
          if (Cv.ToString (entryRec["VPNUM"]).Length > 0)
            value = Cv.ToString (entryRec["VPNUM"]);
          else
            value = Cv.ToString (entryRec["INVNO"]);
          break;
        case "ΑΡ.ΠΡΟΜ":
          value = Cv.ToString (entryRec["VPNUM"]);
          break;
        case "ΚΠ":
          value = Cv.ToString (entryRec[personFieldName]);
          break;
        case "ΑΙΤΙΟΛΟΓΙΑ":
          value = entryRec.Company;
          break;
        case "ΗΜ":
        // Both Greek and Latin spellings are accepted for ΗΜ, ΚΑ and ΜΑ, since the letters look
        // identical.
        case "HM":
          value = entryRec.InvDate;
          break;
        case "ΚΑ":
        case "KA":
          // Net amount: sums SUB1..SUB8 over the lines that pass the column's filters.
          value = getBookColumnNumericValue (entryRec,
                                                           new string [] { "SUB" },
                                                           column.Conditions, column.TaxCodes, column.Categories);
          break;
        case "ΦΠΑ":
          value = getBookColumnNumericValue (entryRec,
                                                           new string [] { "TAX" },
                                                           column.Conditions, column.TaxCodes, column.Categories);
          break;
        case "MA":
        case "ΜΑ":
          // Gross amount: sums both SUB and TAX for each line that passes the filters.
          value = getBookColumnNumericValue (entryRec,
                                                           new string [] { "SUB", "TAX" },
                                                           column.Conditions, column.TaxCodes, column.Categories);
          break;
        default:
          throw new Exception ("Στο βιβλίο " + (is_incomes ? "Εσόδων" : "Εξόδων") +
                               ", στήλη " + colNo + " η τιμή \"" + psfld + "\" δεν είναι αποδεκτή\r\n" +
                               "Τα πεδία στην στήλη των βιβλίων μπορούν να είναι:\r\n" +
                               "[ΚΔ], [ΠΑΡΑΣΤΑΤΙΚΟ], [ΣΕΙΡΑ], [ΑΡΙΘΜΟΣ], [ΚΠ], [ΑΙΤΙΟΛΟΓΙΑ], [ΗΜ], [ΚΑ], [ΦΠΑ], [ΜΑ].");
        }
      return value;
      }

    /// <summary>
    /// Tests a value against a comma-separated list of single codes and from-to ranges, for example
    /// "111,222,333-744". An empty or null list matches nothing. Items are not trimmed, and ranges
    /// compare as strings rather than numbers, so "500" falls in "333-744" and so does "5".
    /// </summary>
    private static bool isValueInRange (string value, string inclusionList)
      {
      if (inclusionList == null || inclusionList.Length == 0)
        return false;

      // 111,222,333-744,800-999
      string[] itemsOrRanges = inclusionList.Split (new char []{','});

      // for each range
      foreach (string itemOrRange in itemsOrRanges)
        {
        // check if it's a range or single item
        if (itemOrRange.IndexOf ('-') != -1) // range
          {
          string[] range_limits = itemOrRange.Split (new char[]{'-'});
          // A piece with more than one '-' splits into more than two limits and never matches.
          if (range_limits.Length == 2 &&
              value.CompareTo (range_limits[0]) >= 0 &&
              value.CompareTo (range_limits[1]) <= 0)
            {
            return true; // it's in range
            }
          }
        else // single item
          {
          if (itemOrRange == value)
            return true;
          }
        }

      // did not return until now, means not found
      return false;
      }

    private static decimal getBookColumnNumericValue (Record entryRec, string[] field_prefixes,
                                                      string invCodes, string taxCodes, string categories)
      {
      // check in range of invoice codes
      if (invCodes.Length > 0 && !isValueInRange (Cv.ToString (entryRec["INVCODE"]), invCodes))
        return decimal.Zero;

      decimal retVal = decimal.Zero;

      for (int i = 1; i <= 8; i++)
        {
        // Tax-code and category filters are applied per line; a line must pass both to be counted.
        if (taxCodes.Length > 0 && !isValueInRange (Cv.ToString (entryRec["TAXCODE" + i]), taxCodes))
          continue;

        if (categories.Length > 0 && !isValueInRange (Cv.ToString (entryRec["CATEGORY" + i]), categories))
          continue;
          
        // real values
        foreach (string field_prefix in field_prefixes)
          {
          string fieldName = field_prefix + i;
          retVal += Cv.ToDecimal (entryRec[fieldName]);
          }
        }

      return retVal;
      }

    /// <summary>
    /// Formats a value by a picture string. 'Σ' marks character positions; otherwise a '9' marks a
    /// number. In a 'Σ' picture, each 'Σ' copies the value's character at the same index, and other
    /// characters are copied literally, hiding the value's character at that index. For example,
    /// pic "ΣΣ-ΣΣ" with "ABCD" gives "AB-D ". Pictures with neither marker throw.
    /// </summary>
    public static string FormatBookColumnValue (object value, string pic)
      {
      string retVal = string.Empty;

      if (pic.IndexOf ("Σ") != -1)
        {
        string otherForm = Cv.ToString (value);
        // Padding to the picture length keeps the index lookup within bounds; a longer value is
        // truncated because only pic.Length characters are read.
        if (otherForm.Length < pic.Length)
          otherForm = otherForm.PadRight (pic.Length);
        for (int i = 0; i < pic.Length; i++)
          {
          char ch = pic[i];
          if (ch == 'Σ')
            retVal += otherForm[i];
          else
            retVal += ch;
          }
        }
      else if (pic.IndexOf ("9") != -1)
        {
        int scale;
        // The scale is the number of characters after the first '.' or ',' in the picture:
        // "9999.99" gives 7 - 4 - 1 = 2.
        if (pic.IndexOf ('.') != -1)
          scale = pic.Length - pic.IndexOf ('.') - 1;
        else if (pic.IndexOf (',') != -1)
          scale = pic.Length - pic.IndexOf (',') - 1;
        else
          scale = 0;

        retVal = Cv.ToString (Cv.ToDecimal (value), scale);
        // Numbers are right-aligned to the picture width; an overlong result keeps its rightmost
        // characters.
        if (retVal.Length > pic.Length)
          retVal = retVal.Substring (retVal.Length - pic.Length); // cut left
        else
          retVal = retVal.PadLeft (pic.Length);
        }
      else
        throw new Exception ("Οι μορφές των στηλών των βιβλίων\r\n" +
                             "μπορούν να έχουν \"Σ\" για σύμβολα και \"9\" για αριθμούς\r\n" +
                             "Εσφαλμένη μορφή \"" + pic + "\"");

      return retVal;
      }

    /// <summary>
    /// BackgroundWorker handler that rebuilds both books from scratch. e.Argument must be the
    /// SxDatabase. All month buckets are zeroed in memory, every income and then every expense
    /// entry is replayed forwards, and only then are the twelve month fields saved for every
    /// column.
    /// </summary>
    public static void BgCalculateTotals (object sender, DoWorkEventArgs e)
      {
      BackgroundWorker worker = (BackgroundWorker) sender;
      SxDatabase database = (SxDatabase) e.Argument;

      worker.ReportProgress (0, "Μηδενισμός");
      ModelList incomesBook = database.IncomesBook.LoadMany (string.Empty, "`COUNT`");
      foreach (IncomesBookRec column_rec in incomesBook)
        {
        for (int m = 1; m <= 12; m++)
          column_rec.MonthSet (m, decimal.Zero);
        }
      ModelList expensesBook = database.ExpensesBook.LoadMany (string.Empty, "`COUNT`");
      foreach (ExpensesBookRec column_rec in expensesBook)
        {
        for (int m = 1; m <= 12; m++)
          column_rec.MonthSet (m, decimal.Zero);
        }

      int so_far = 0;
      // Progress runs over both tables combined, so the percentage climbs continuously across the
      // two passes.
      int total = database.IncomesEntries.Count (null) + database.ExpensesEntries.Count (null);

      bgCalculateTotals_Entries (worker, true, ref so_far, total, incomesBook, database.IncomesEntries);
      bgCalculateTotals_Entries (worker, false, ref so_far, total, expensesBook, database.ExpensesEntries);

      string[] propNames = new string[] {"MON1", "MON2", "MON3", "MON4", "MON5", "MON6", "MON7", "MON8", "MON9", "MON10", "MON11", "MON12"};
      foreach (Record recordToUpdate in incomesBook)
        recordToUpdate.Update (propNames);
      foreach (Record recordToUpdate in expensesBook)
        recordToUpdate.Update (propNames);
      }

    /// <summary>
    /// Replays every entry of one table onto the given columns, reporting progress before each one.
    /// The per-entry division by total only runs inside the loop, where at least one entry exists.
    /// </summary>
    private static void bgCalculateTotals_Entries (BackgroundWorker worker, bool is_incomes, ref int so_far, int total, ModelList bookColumnRecs, Table entriesTable)
      {
      string caption = is_incomes ? "Εγγραφές Εσόδων" : "Εγγραφές Εξόδων";
      List<PrimaryKey> ids = entriesTable.LoadIdentities (string.Empty, null);

      foreach (PrimaryKey id in ids)
        {
        worker.ReportProgress (so_far * 100 / total, caption);

        EntryBaseRec entryRec = ((EntryBaseRec) entriesTable.LoadRec (id));
        ModelList lines = new ModelList();
        // Converting fields to lines and back rebuilds the entry's summary fields from its lines
        // before the record is saved and posted.
        entryRec.FieldsToLines (lines);
        entryRec.LinesToFields (lines);
        entryRec.Update (new string[0]);

        // An empty type description suffices because only decimal values are posted, and
        // [ΠΑΡΑΣΤΑΤΙΚΟ] yields text.
        PostEntryOnColumns (is_incomes, entryRec, string.Empty, true, bookColumnRecs);
        ++so_far;
        }
      }

    /// <summary>
    /// Argument object for BgCalculatePersons: the database and whether to rebuild customers (true)
    /// or vendors (false).
    /// </summary>
    public class BgCalculatePersonsInfo
      {
      public SxDatabase database;
      public bool is_customers;
      }
    /// <summary>
    /// BackgroundWorker handler that zeroes the four year-to-date counters of every customer or
    /// vendor with one mass update, then replays every income or expense entry forwards through
    /// PostEntryOnPerson.
    /// </summary>
    public static void BgCalculatePersons (object sender, DoWorkEventArgs e)
      {
      BackgroundWorker worker = (BackgroundWorker) sender;
      BgCalculatePersonsInfo info = (BgCalculatePersonsInfo) e.Argument;

      worker.ReportProgress (0, "Μηδενισμός");

      string masterTblName = info.is_customers ? "sxcust" : "sxvend";
      bool is_revenue = info.is_customers ? true : false;
      // Customers are rebuilt from income entries (recinp) and vendors from expense entries
      // (recout).
      string entriesTblName = info.is_customers ? "recinp" : "recout";

      info.database.GetTable (masterTblName).MassUpdate ("YTDARTIM = 0, YTDARPIS = 0, YTDSLSXR = 0, YTDSLSPI = 0", string.Empty);
      
      Table entriesTable = info.database.GetTable (entriesTblName);
      List<PrimaryKey> idents = entriesTable.LoadIdentities (string.Empty, null);

      int so_far = 0;
      int total = idents.Count;

      foreach (PrimaryKey ident in idents)
        {
        worker.ReportProgress (so_far * 100 / total, "Υπολογισμός");
        EntryBaseRec entryRec = ((EntryBaseRec) entriesTable.LoadRec (ident));

        SubTable tableTypesTable;
        if (!info.is_customers)
          tableTypesTable = info.database.Sxtabl.ExpenseTypes;
        else
          tableTypesTable = info.database.Sxtabl.RevenueTypes;

        string invCode = Cv.ToString (entryRec["INVCODE"]);
        SxtablRec tableTypeRec = ((SxtablRec) tableTypesTable.LoadRec (invCode));
        // A single entry with an unknown type aborts the rebuild after the counters have already
        // been zeroed.
        if (tableTypeRec == null)
          throw new Exception ("Το παραστατικό \"" + invCode + "\" δεν βρέθηκε");

        SxLogic.PostEntryOnPerson (info.database, is_revenue, entryRec, tableTypeRec, true);

        ++so_far;
        }
      }

    /// <summary>
    /// Decides whether an entry dated entryDate may be entered today. Entries dated 2013 or later
    /// follow quarterly deadlines; earlier ones follow the monthly window and the lock date. On
    /// refusal, message holds the reason.
    /// </summary>
    public static bool CheckTxnEntryAllowed (SxDatabase database, DateTime entryDate, ref string message)
      {
      if (entryDate.Year >= 2013)
        return checkTxnEntryAllowedAfter2013 (database, entryDate, ref message);
      else
        return checkTxnEntryAllowedUpto2012 (database, entryDate, ref message);
      }

    /// <summary>
    /// An entry is allowed while today is no later than the last day of the month after its
    /// quarter. For example, an entry dated 2014-05-10 falls in the second quarter (ending June 30)
    /// and is allowed until 2014-07-31; a December entry is allowed until January 31 of the next
    /// year.
    /// </summary>
    private static bool checkTxnEntryAllowedAfter2013 (SxDatabase database, DateTime entryDate, ref string message)
      {
      int quarterNo = (entryDate.Month - 1) / 3;

      DateTime[] quart_ends = new DateTime[4];
      quart_ends[0] = new DateTime (entryDate.Year, 3, 31, 23, 59, 59);
      quart_ends[1] = new DateTime (entryDate.Year, 6, 30, 23, 59, 59);
      quart_ends[2] = new DateTime (entryDate.Year, 9, 30, 23, 59, 59);
      quart_ends[3] = new DateTime (entryDate.Year, 12, 31, 23, 59, 59);

      DateTime[] enter_ends = new DateTime[4];
      enter_ends[0] = new DateTime (entryDate.Year, 4, 30, 23, 59, 59);
      enter_ends[1] = new DateTime (entryDate.Year, 7, 31, 23, 59, 59);
      enter_ends[2] = new DateTime (entryDate.Year, 10, 31, 23, 59, 59);
      enter_ends[3] = new DateTime (entryDate.Year + 1, 1, 31, 23, 59, 59);

      for (int i = 0; i < 4; i++)
        {
        // Quarters are checked in order, so the first quarter end on or after the entry date
        // selects the quarter.
        if (entryDate.Date <= quart_ends[i].Date)
          {
          if (DateTime.Today.Date <= enter_ends[i].Date)
            {
            message = string.Empty;
            return true;
            }
          else
            {
            message = "Εγγραφές του " + Cv.ToString (i+1) + "ου τριμήνου " + Cv.ToString (entryDate.Year) + " επιτρέπονται ως τις " + Cv.ToString (enter_ends[i]);
            return false;
            }
          }
        }

      message = "Αδυναμία καθορισμού τριμήνου εγγραφής";
      return false;
      }

    /// <summary>
    /// Allows dates from the first of the current month, or from the first of the previous month
    /// while today is day 15 or earlier. On March 10 the earliest date is February 1; on March 20
    /// it is March 1. Dates on or before the stored lock date are also refused.
    /// </summary>
    private static bool checkTxnEntryAllowedUpto2012 (SxDatabase database, DateTime entryDate, ref string message)
      {
      message = string.Empty;

      DateTime firstOfThisMonth = new DateTime (DateTime.Today.Year, DateTime.Today.Month, 1);
      DateTime firstOfLastMonth = firstOfThisMonth.AddMonths (-1);
      DateTime mustBeAfter = (DateTime.Today.Day <= 15) ? firstOfLastMonth : firstOfThisMonth;

      if (entryDate < mustBeAfter)
        {
        message = "Επιτρέπονται εγγραφές με ημερομηνία " + Cv.ToString (mustBeAfter) + " και μετά";
        return false;
        }

      // Elegxos protinis theorimenis

      DateTime lastPrintedOn = SxLogic.GetTheorimeniDate (database);

      // DateTime.MinValue means no lock date has been stored, so the lock check is skipped.
      if (lastPrintedOn != DateTime.MinValue && entryDate <= lastPrintedOn)
        {
        message = "Εχει τυπωθεί θεωρημένη εκτύπωση κινήσεων έως και την " + Cv.ToString (lastPrintedOn) +
                  "\r\nΔεν επιτρέπονται εγγραφές μέχρι τότε.";
        return false;
        }

      // ok
      message = string.Empty;
      return true;
      }

    /// <summary>
    /// The lock date is the LockDate subtable record with code "00"; its PaPar01 holds the date as
    /// text.
    /// </summary>
    public static DateTime GetTheorimeniDate (SxDatabase database)
      {
      return getLockDate (database, "00");
      }

    public static void SetTheorimeniDate (SxDatabase database, DateTime value)
      {
      setLockDate (database, "00", "Τελευταία ημ/νία θεωρημένης εκτύπωσης", value);
      }

    /// <summary>
    /// Upserts a LockDate record: creates it with the subtable's PinCode, the code and the
    /// description when absent, and otherwise rewrites only PaPar01.
    /// </summary>
    private static void setLockDate (SxDatabase database, string code, string description, DateTime value)
      {
      SxtablRec existing = (SxtablRec) database.Sxtabl.LockDate.LoadRec (code);
      if (existing == null)
        {
        existing = (SxtablRec) database.Sxtabl.Create();
        existing.PinCode = database.Sxtabl.LockDate.Code;
        existing.PaCode = code;
        existing.PaDescr = description;
        existing.PaPar01 = Cv.ToString (value);
        
        existing.Insert();
        }
      else
        {
        existing.PaPar01 = Cv.ToString (value);
        existing.Update (new string [0]);
        }
      }

    /// <summary>
    /// Returns DateTime.MinValue when the record is absent, and otherwise returns PaPar01 as parsed
    /// by Cv.ToDateTime.
    /// </summary>
    private static DateTime getLockDate (SxDatabase database, string code)
      {
      SxtablRec rec = (SxtablRec) database.Sxtabl.LockDate.LoadRec (code);
      if (rec == null)
        return DateTime.MinValue;
      else
        return Cv.ToDateTime (rec.PaPar01);
      }

    /// <summary>
    /// Same window as the pre-2013 rule, computed by stepping back. Subtracting Day-1 days gives
    /// the first of this month, and one more month is subtracted when today is day 15 or earlier.
    /// On March 10 this gives February 1; on March 20 it gives March 1.
    /// </summary>
    public static DateTime GetEarliestAllowedTxnDate()
      {
      DateTime currDay = DateTime.Today;
      bool howManyMonths = currDay.Day <= 15;
      int daysToAdd = DateTime.Today.Day-1;
      int monthsToAdd = howManyMonths ? 1 : 0;

      DateTime tempDate = DateTime.Today;

      tempDate = tempDate.AddDays (daysToAdd * -1);
      tempDate = tempDate.AddMonths (monthsToAdd * -1);
      return tempDate;
      }

    /// <summary>
    /// Reads print settings for the incomes book (parameter 1) or the expenses book (parameter 2)
    /// of the BookSettings record "00". The first character is an orientation letter, where K or κ
    /// in either alphabet or case means portrait; the remaining characters give the font size.
    /// Defaults are landscape at size 8 when the record is missing, and size 9 when the stored size
    /// reads as zero.
    /// </summary>
    public static void LoadBookSettings (SxDatabase database, bool isEsoda, ref bool landscape, ref decimal fontsize)
      {
      SxtablRec bookSettings = (SxtablRec) database.Sxtabl.BookSettings.LoadRec ("00");

      if (bookSettings == null)
        {
        landscape = true;
        fontsize = new decimal (8);
        return;
        }

      int pos = isEsoda ? 1 : 2;
      string params_1_2 = bookSettings.PaParGet (pos);
      string params_1 = QuarofenStr.SubStr (params_1_2, 0, 1);
      string params_23 = QuarofenStr.SubStr (params_1_2, 1, 4);
      landscape = !QuarofenStr.CharClass (params_1, "KkΚκ");
      fontsize = Cv.ToDecimal (params_23);
      if (fontsize == decimal.Zero)
        fontsize = new decimal (9);
      }

    public static void SaveBookSettings (SxDatabase database, bool isEsoda, bool landscape, decimal fontsize)
      {
      bool isNew = false;

      SxtablRec bookSettings = (SxtablRec) database.Sxtabl.BookSettings.LoadRec ("00");
      if (bookSettings == null)
        {
        bookSettings = (SxtablRec) database.Sxtabl.Create();
        bookSettings.PinCode = database.Sxtabl.BookSettings.Code;
        bookSettings.PaCode = "00";
        bookSettings.PaDescr = "Ρυθμίσεις βιβλίου SX";
        isNew = true;
        }

      int pos = isEsoda ? 1 : 2;
      // Writes the layout LoadBookSettings reads back: "O" or "K" followed by the size left-padded
      // to four characters, so landscape at size 10 becomes "O  10".
      string params_1_2 = (landscape ? "O" : "K") + Cv.ToString (fontsize).PadLeft (4);
      bookSettings.PaParSet (pos, params_1_2);
      if (isNew)
        bookSettings.Insert();
      else
        bookSettings.Update (new string[0]);
      }

    /// <summary>
    /// Reads all artabl rows with the given pin_code from the separate database named by company
    /// id, year and "em", using its own driver connection. The pin code is quoted through the
    /// driver's FormatString, and the connection is closed in the finally block whether or not the
    /// query succeeds.
    /// </summary>
    public static ModelList LoadEmArtablPin (SxDatabase sxDatabase, string pin_code)
      {
      EvriRio.DAL.DatabaseDriver driver = EvriRio.DAL.DatabaseDriver.Create (sxDatabase.Environment.Connection);
      EvriRio.DAL.DatabaseName bridgeDbName = new EvriRio.DAL.DatabaseName (sxDatabase.Company.Id, sxDatabase.Year, "em");
      ModelList retVal = new ModelList();
      
      try
        {
        driver.Connect();
        driver.OpenDatabase (bridgeDbName);
        driver.ExecuteQuery ("SELECT * FROM artabl WHERE pin_code = " + driver.FormatString (pin_code),
                             ModelBase.DefaultFactory,
                             retVal);
        }
      finally
        {
        driver.CloseDatabase();
        driver.Disconnect();
        }

      return retVal;
      }

    /// <summary>
    /// Converts one bridge record into an unsaved record of this ledger; saving is left to the
    /// caller. arcust/apvend produce a customer or vendor, armast/apmast produce an income or
    /// expense entry, and any other class key yields null, which bridge_runBackgroundOne passes
    /// over.
    /// </summary>
    public static Record GenerateEntryFromBridge (SxDatabase database, BridgeRec bridgeRec)
      {
      if (bridgeRec.ClassKey == "arcust" || bridgeRec.ClassKey == "apvend") // pelati ke proomitheutis
        {
        #region Generate person from bridge
        bool is_customer = (bridgeRec.ClassKey == "arcust");
        string tableName = is_customer ? "sxcust" : "sxvend";
        string fieldName = is_customer ? "CUSTNO" : "VENDNO";

        string personNoOnEm = bridgeRec.EntryKey;

        Table tbl = database.GetTable (tableName);
        PrimaryKey pk = new PrimaryKey();
        pk[fieldName] = personNoOnEm;
        Record personRec = tbl.LoadRec (pk);
        // An existing person is reused, so re-importing overwrites the shared fields instead of
        // creating a duplicate.
        if (personRec == null)
          {
          personRec = (Record)tbl.Create();
          personRec[fieldName] = personNoOnEm;
          }

        FastText ser = new FastText();
        ser.Unserialize (bridgeRec.Content);
        string[] sharedFields = new string [] { "AFMCNT", "AFM", "COMPANY", "JOB",
                                                "ADDRESS1", "ADDRESS2", "STATCODE", "CITY", "BLOCKED", "TAX", "ZIP",
                                                "GLLINK", 
                                                "CONTACT1", "CONTACT2", "TITLE", "PHONE1", "PHONE2", "FAX",
                                                "PTERMS", "PRICECODE", "TERR", "SALESMN", "DISC", "DROM", "LIMIT" };

        foreach (string field in sharedFields)
          {
          // A field absent from the bridged content is set to an empty string, clearing any
          // previous value.
          personRec[field] = ser.Get (field, string.Empty);
          }
        return personRec;
        #endregion
        }
      else if (bridgeRec.ClassKey == "armast" || bridgeRec.ClassKey == "apmast")
        {
        #region Generate debit or credit entry from bridge

        // Dhmioyrgia entry typou SX apo em

        bool is_expenses = bridgeRec.ClassKey == "apmast";
        string theRegisteredTableName = is_expenses ? "recout" : "recinp";
        EntryBaseRec theEntry = (EntryBaseRec) database.GetTable (theRegisteredTableName).Create();

        FastText ser = new FastText();
        ser.Unserialize (bridgeRec.Content);

        ModelList bridgeParamsCategories = loadBridgeParamsCategories (database, is_expenses);
        ModelList bridgeParamsInvCodes = loadBridgeParamsInvCodes (database, is_expenses);

        // Bazoume INVCODE
        string theInvCodeOnEm = ser.Get ("INVCODE", string.Empty);
        string theInvCodeOnSx = getBridged_sxInvCode (bridgeParamsInvCodes, theInvCodeOnEm);
        // The bridge document code must map to a code of this ledger through the INV bridge
        // parameters, or the whole record fails.
        if (theInvCodeOnSx == null || theInvCodeOnSx.Length == 0)
          throw new Exception ("Δεν βρέθηκε παραστατικό Εσόδων-Εξόδων για το παραστατικό Εμπορικού \"" + theInvCodeOnEm + "\"");

        // Bazoume INVNO
        string invNo = string.Empty;
        if (is_expenses)
          {
          // Expense entries prefer the supplier's document number VPNUM and fall back to INVNO;
          // incomes always use INVNO.
          invNo = ser.Get ("VPNUM", string.Empty);
          if (invNo.Length == 0)
            {
            invNo = ser.Get ("INVNO", 0).ToString();
            }
          }
        else
          invNo = ser.Get ("INVNO", 0).ToString();

        string personFieldName = is_expenses ? "VENDNO" : "CUSTNO";

        theEntry.InvCode = theInvCodeOnSx;
        theEntry.Seira = ser.Get ("SEIRA", 1);
        theEntry.InvNo = invNo;
        theEntry.InvDate = ser.Get ("INVDTE", DateTime.MinValue);
        theEntry.PersonNo = ser.Get (personFieldName, string.Empty);
        theEntry.Company = ser.Get ("COMPANY", string.Empty);

        FastTextCollection lines = ser.GetCollection ("Lines");
        ModelList entryLines = new ModelList();

        foreach (FastText line in lines)
          {
          // amesi antigrafi
          decimal katThyl = line.Get ("EXTPRICE", decimal.Zero);
          decimal kathFpa = line.Get ("FPITEM", decimal.Zero);
          string taxCode = line.Get ("TAXCODE", "");
          string catCode = line.Get ("CATEGORY", "");

          // The category mapping may depend on the already-mapped invoice code, through each
          // parameter line's Condition range.
          string catCodeOnSx = getBridged_sxCategory (bridgeParamsCategories, catCode, theInvCodeOnSx);
          if (catCodeOnSx == null || catCodeOnSx.Length == 0)
            throw new Exception ("Δεν βρέθηκε γεφυρωμένη Κατηγορία " + (is_expenses ? "Δαπανών" : "Εσόδων") +
                                 " για την κατηγορία είδους \"" + catCode + "\" της Εμπορικής Διαχείρισης" +
                                 " και παραστατικό " + (is_expenses ? "Εξόδων" : "Εσόδων") + " \"" + theInvCodeOnSx + "\"");

          decimal percentage = database.VatCategories.GetPercentageOrZero (taxCode);

          // Lines sharing tax code and category are merged, so rounding happens once per merged
          // line rather than per source line.
          addToEntryLines (entryLines, katThyl, taxCode, percentage, kathFpa, catCodeOnSx);
          }

        roundEntryLines (entryLines);
        // The merged lines are written into the entry's line fields, in the same way that
        // bgCalculateTotals_Entries rebuilds fields from lines.
        theEntry.LinesToFields (entryLines);

        theEntry.MyfSub = decimal.Zero;
        theEntry.MyfTax = decimal.Zero;
        // MyfSub and MyfTax accumulate both the plain and the EP-prefixed amounts of all eight
        // slots from the bridged content, independently of the merged lines.
        for (int i = 1; i<=8; i++)
          {
          theEntry.MyfSub += ser.Get ("SUB" + i, decimal.Zero);
          theEntry.MyfTax += ser.Get ("TAX" + i, decimal.Zero);
          theEntry.MyfSub += ser.Get ("EPSUB" + i, decimal.Zero);
          theEntry.MyfTax += ser.Get ("EPTAX" + i, decimal.Zero);
          }

        return theEntry;
        #endregion
        }
      else
        return null;
      }

    /// <summary>
    /// Adds an amount to the line with the same TAXCODE and CATEGORY, or appends a new line. TAX_PC
    /// is only set when the line is created. For example, 100 net + 24 VAT, then 50 + 12 with the
    /// same codes, gives SUB 150, TAX 36, TOTAL 186.
    /// </summary>
    private static void addToEntryLines (ModelList entryLines, decimal cleanAmount, string vatCode, decimal vatPercent, decimal vatAmount, string catCode)
      {
      IModel toAdd = null;
      foreach (IModel line in entryLines)
        {
        string lineVatCode = Cv.ToString (line["TAXCODE"]);
        string lineCatCode = Cv.ToString (line["CATEGORY"]);
        if (lineVatCode == vatCode && lineCatCode == catCode)
          {
          toAdd = line;
          break;
          }
        }

      if (toAdd == null)
        {
        toAdd = new ModelBase();
        toAdd["TAXCODE"] = vatCode;
        toAdd["CATEGORY"] = catCode;
        toAdd["TAX_PC"] = vatPercent;
        entryLines.Add (toAdd);
        }
      toAdd["SUB"] = Cv.ToDecimal (toAdd["SUB"]) + cleanAmount;
      toAdd["TAX"] = Cv.ToDecimal (toAdd["TAX"]) + vatAmount;
      toAdd["TOTAL"] = Cv.ToDecimal (toAdd["TOTAL"]) + (cleanAmount + vatAmount);
      }

    /// <summary>
    /// Rounds SUB and TAX to two decimals and recomputes TOTAL from the rounded parts, so TOTAL
    /// always equals SUB + TAX.
    /// </summary>
    private static void roundEntryLines (ModelList entryLines)
      {
      foreach (IModel line in entryLines)
        {
        decimal cleanAmount = Cv.ToDecimal (line["SUB"]);
        decimal vatAmount = Cv.ToDecimal (line["TAX"]);

        cleanAmount = QuarofenMath.Round (cleanAmount, 2);
        vatAmount = QuarofenMath.Round (vatAmount, 2);

        line["SUB"] = cleanAmount;
        line["TAX"] = vatAmount;
        line["TOTAL"] = cleanAmount + vatAmount;
        }
      }

    /// <summary>
    /// Invoice-code mappings for the given side: ESO_EXO selects incomes ('ESO') or expenses
    /// ('EXO'), and PIN_CODE 'INV' selects code mappings.
    /// </summary>
    private static ModelList loadBridgeParamsInvCodes (SxDatabase database, bool is_expenses)
      {
      string filter = "ESO_EXO = '" + (is_expenses ? "EXO" : "ESO") + "' AND " + "PIN_CODE = 'INV'";
      return database.BridgeParams.LoadMany (filter);
      }

    /// <summary>
    /// Category mappings for the given side (PIN_CODE 'CAT').
    /// </summary>
    private static ModelList loadBridgeParamsCategories (SxDatabase database, bool is_expenses)
      {
      string filter = "ESO_EXO = '" + (is_expenses ? "EXO" : "ESO") + "' AND " + "PIN_CODE = 'CAT'";
      return database.BridgeParams.LoadMany (filter);
      }

    /// <summary>
    /// The first mapping whose EmCode matches wins; an empty string signals "not mapped".
    /// </summary>
    private static string getBridged_sxInvCode (ModelList bridgeParamsInvCodes, string em_invCode)
      {
      foreach (SxBridgeParamsRec line in bridgeParamsInvCodes)
        {
        if (line.EmCode == em_invCode)
          return line.SxCode;
        }
      return string.Empty;
      }

    /// <summary>
    /// The first line with a matching EmCode wins when its Condition is empty or contains the
    /// ledger invoice code; otherwise the search continues. Returns an empty string when nothing
    /// matches.
    /// </summary>
    private static string getBridged_sxCategory (ModelList bridgeParamsCategories, string em_itemCategory, string sx_invCode)
      {
      foreach (SxBridgeParamsRec line in bridgeParamsCategories)
        {
        if (line.EmCode == em_itemCategory)
          {
          if (line.Condition.Length == 0)
            return line.SxCode;
          else if (isValueInRange (sx_invCode, line.Condition))
            return line.SxCode;
          }
        }
      return string.Empty;
      }

    /// <summary>
    /// Interactive bridge import. It asks for a date range (defaulting to the first of the working
    /// month through the working date), asks for confirmation, opens the bridge database, runs
    /// bridge_runBackground under a progress dialog, closes the bridge database in every case once
    /// opened, and reports the success and failure counts.
    /// </summary>
    public static void PerformBridge (SxDatabase database, Form ownerForm)
      {
      #region Gather parameters
      QuarofenForm inputForm = new QuarofenForm();
      inputForm.Text = ownerForm.Text;
      inputForm.SetSize (4, 50);
      inputForm.Say (1, 1, "Γέφυρα από Εμπορική Διαχείριση");
      inputForm.Line (2, 1, 50);
      inputForm.Say (3, 1, "Από ημερομηνία");
      inputForm.Say (4, 1, "Εως ημερομηνία");

      inputForm.Get (3, 17, 10, "FROM-DATE", -1);
      inputForm.Get (4, 17, 10, "TO-DATE", -1);

      IModel inputModel = new ModelBase();
      inputModel["FROM-DATE"] = new DateTime (database.Environment.WorkingDate.Year, database.Environment.WorkingDate.Month, 1);
      inputModel["TO-DATE"] = database.Environment.WorkingDate;

      inputForm.Bind (inputModel);

      if (inputForm.ShowDialog (ownerForm) != DialogResult.OK)
        return;

      // A fresh struct resets all run state, including counters from any earlier run.
      bridge_runtimeParams = new bridge_runtimeParamsStruct();
      bridge_runtimeParams.fromDate = Cv.ToDateTime (inputModel["FROM-DATE"]);
      bridge_runtimeParams.toDate = Cv.ToDateTime (inputModel["TO-DATE"]);
      bridge_runtimeParams.database = database;

      if (!Quest.Confirm ("Θα γεφυρωθούν εγγραφές από " + Cv.ToString (bridge_runtimeParams.fromDate) +
                          " έως " + Cv.ToString (bridge_runtimeParams.toDate) +
                          "\r\nΗ εργασία δεν μπορεί να αναιρεθεί.\r\nΕίστε σίγουρος;", ownerForm))
        {
        return;
        }
      #endregion

      #region Open bridge
      bridge_runtimeParams.bridgeManager = new BridgeManager (database.Environment, database.Company.Id, database.Year);
      try
        {
        bridge_runtimeParams.bridgeManager.Database.OpenDatabase (false);
        }
      catch (Exception ex)
        {
        Quest.Inform ("Παρουσιάστηκε σφάλμα κατά την διαδικασία\r\n" + ex.Message, ownerForm);
        return;
        }
      #endregion

      #region Transfer bridge stuff
      try
        {
        // The handler gets no argument; it reads everything from bridge_runtimeParams.
        Quest.Progress ("Γέφυρα από Εμπορική Διαχείριση", new DoWorkEventHandler (bridge_runBackground), null, ownerForm);
        }
      catch (Exception ex)
        {
        Quest.Inform ("Παρουσιάστηκε σφάλμα κατά την διαδικασία\r\n" + ex.Message, ownerForm);
        return;
        }
      finally
        {
        bridge_runtimeParams.bridgeManager.Database.CloseDatabase();
        }

      string report = "Η διαδικασία ολοκληρώθηκε.";

      if (bridge_runtimeParams.Success > 0)
        report += "\r\nΕνημερώθηκαν " + bridge_runtimeParams.Success + " εγγραφές";
      if (bridge_runtimeParams.Failed > 0)
        report += "\r\n" + bridge_runtimeParams.Failed + " εγγραφές παρουσίασαν σφάλματα και δεν ενημερώθηκαν.";
      // With both counts at zero, the report states that nothing was found to import.
      if (bridge_runtimeParams.Success == 0 && bridge_runtimeParams.Failed == 0)
        report += "\r\nΔεν βρέθηκαν εγγραφές προς ενημέρωση";

      Quest.Inform (report, ownerForm);
      #endregion
      }

    /// <summary>
    /// Fetches the bridge record headers in the date range without their content, then processes
    /// persons before entries. This order matters because posting an entry can throw when its
    /// customer or vendor does not exist yet.
    /// </summary>
    private static void bridge_runBackground (object sender, DoWorkEventArgs args)
      {
      BackgroundWorker bg = sender as BackgroundWorker;

      bridge_runtimeParams.Success = 0;
      bridge_runtimeParams.Failed = 0;

      ModelList customerBridgedEntries = bridge_runtimeParams.bridgeManager.GetEntriesNoContent (new string[] { "arcust", "apvend" },
                                                                                                 bridge_runtimeParams.fromDate, bridge_runtimeParams.toDate);
      ModelList entryBridgedEntries = bridge_runtimeParams.bridgeManager.GetEntriesNoContent (new string[] { "armast", "apmast" },
                                                                                              bridge_runtimeParams.fromDate, bridge_runtimeParams.toDate);
      // Progress counts every fetched header, including those skipped for their status.
      int totalRecs = customerBridgedEntries.Count + entryBridgedEntries.Count;
      int recsSoFar = 0;

      bridge_runBackgroundMany (bg, bridge_runtimeParams.database, bridge_runtimeParams.bridgeManager, customerBridgedEntries, totalRecs, ref recsSoFar);
      bridge_runBackgroundMany (bg, bridge_runtimeParams.database, bridge_runtimeParams.bridgeManager, entryBridgedEntries, totalRecs, ref recsSoFar);
      }

    /// <summary>
    /// Imports each header whose ImportStatus is 0 or 2. Each record runs in its own transaction:
    /// success commits and sets status 1, failure rolls back and sets status 2 with the error text.
    /// Records already marked 1 are skipped, while failed ones are retried on later runs.
    /// </summary>
    private static void bridge_runBackgroundMany (BackgroundWorker worker,
                                                  SxDatabase database, BridgeManager bridge,
                                                  ModelList entries, int totalRecs,
                                                  ref int recsSoFar)
      {
      for (int i = 0; i < entries.Count; i++)
        {
        BridgeRec entry = (BridgeRec) entries[i];

        // The percentage is integer arithmetic (3 of 8 done gives 37), and is only computed inside
        // the loop, where totalRecs is at least one.
        worker.ReportProgress (recsSoFar * 100 / totalRecs, entry.ClassCaption + " " + entry.EntryCaption);
        recsSoFar = recsSoFar + 1;

        if (entry.ImportStatus == 0 ||
            entry.ImportStatus == 2)
          {
          // The header list carries no content, so the full record is fetched here before
          // conversion.
          BridgeRec entryWithContent = bridge.GetEntry (entry.ClassKey, entry.EntryKey);

          int statusNew = 0;
          string statusReport = string.Empty;
          string createdCaption = string.Empty;
          
          database.Driver.BeginTransaction();
          try
            {
            bridge_runBackgroundOne (database, entryWithContent, ref createdCaption);

            database.Driver.CommitTransaction();

            statusNew = 1;
            statusReport = string.Empty;
            bridge_runtimeParams.Success++;
            }
          catch (Exception ex)
            {
            database.Driver.RollbackTransaction();

            statusNew = 2;
            statusReport = ex.Message;
            bridge_runtimeParams.Failed++;
            }
          // The status is written back after commit or rollback, together with the caption of what
          // was created; the caption stays empty on failure.
          bridge.UpdateStatus (entry.ClassKey, entry.EntryKey, statusNew, statusReport, createdCaption);
          }
        }
      }

    /// <summary>
    /// Saves the converted record. Persons are updated when they exist and inserted otherwise.
    /// Entries must fall within the database's Year and pass CheckTxnEntryAllowed; they are then
    /// inserted, posted, and mirrored through CheckAndPostEndokoinotiko. Any exception propagates
    /// so that the caller rolls back.
    /// </summary>
    private static void bridge_runBackgroundOne (SxDatabase database, BridgeRec bridgeRec, ref string createdCaption)
      {
      Record theEntry = GenerateEntryFromBridge (database, bridgeRec);
      if (theEntry is SxCustomerRec)
        {
        SxCustomerRec customerEntry = (SxCustomerRec) theEntry;
        if (database.Customers.RecExists (customerEntry.CustNo))
          customerEntry.Update (new string[0]);
        else
          customerEntry.Insert();
        createdCaption = customerEntry.CustNo;
        }
      else if (theEntry is SxVendorRec)
        {
        SxVendorRec vendorEntry = (SxVendorRec) theEntry;
        if (database.Vendors.RecExists (vendorEntry.VendNo))
          vendorEntry.Update (new string[0]);
        else
          vendorEntry.Insert();
        createdCaption = vendorEntry.VendNo;
        }
      else if (theEntry is IncomesEntryRec)
        {
        IncomesEntryRec incomeEntry = (IncomesEntryRec) theEntry;
        if (!database.Year.Contains (incomeEntry.InvDate))
          throw new Exception ("Ημερομηνία εκτός χρήσης");

        string message = string.Empty;
        if (!CheckTxnEntryAllowed (database, incomeEntry.InvDate, ref message))
          throw new Exception (message);

        // The entry is inserted before posting, and before the counterpart step, which copies its
        // fields.
        incomeEntry.Insert();
        PostIncomeOrExpense (database, true, incomeEntry, true);
        CheckAndPostEndokoinotiko (database, true, incomeEntry, true);
        createdCaption = incomeEntry.InvCode + " " + incomeEntry.Seira + " " + incomeEntry.InvNo;
        }
      else if (theEntry is ExpensesEntryRec)
        {
        ExpensesEntryRec expEntry = (ExpensesEntryRec) theEntry;
        if (!database.Year.Contains (expEntry.InvDate))
          throw new Exception ("Ημερομηνία εκτός χρήσης");

        string message = string.Empty;
        if (!CheckTxnEntryAllowed (database, expEntry.InvDate, ref message))
          throw new Exception (message);

        expEntry.Insert();
        PostIncomeOrExpense (database, false, expEntry, true);
        CheckAndPostEndokoinotiko (database, false, expEntry, true);
        createdCaption = expEntry.InvCode + " " + expEntry.Seira + " " + expEntry.InvNo;
        }
      }
    }
  }
