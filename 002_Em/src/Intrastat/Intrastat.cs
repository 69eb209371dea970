/*
 * Builds monthly Intrastat declaration lines from sales or purchase transactions, writes them to
 * fixed-width text files, reads them back, and prints them as a report. GatherStrategy runs as a
 * BackgroundWorker job. It loads the month's transactions and checks each one with its customer or
 * vendor, country and document type. It then turns every item line into an Entry in
 * RuntimeInfo.Entries, and merges entries with matching keys when grouping is on. RuntimeInfo
 * holds the user's parameters and the shared Entries list, and its save and load jobs map each
 * Entry to one text line and back. IntrastatReport prints the same list and adds a totals line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DataBinding;
using System.ComponentModel;
using System.IO;
using Em.Artabl.Records;

namespace Em.Intrastat
  {
  /// <summary>
  /// Collects Entry rows into runtime.Entries. The table, person-table and document-type choices
  /// are fixed in the constructor from runtime.Departures, so the strategy must be created after
  /// that flag is set.
  /// </summary>
  class GatherStrategy
    {
    protected EmDatabase database;
    protected RuntimeInfo runtime;
    protected Table txnsTable;
    protected Table personsTable;
    /// <summary>
    /// Key field name used to build the person PrimaryKey from the transaction's PersonCode.
    /// </summary>
    protected string personsField;
    protected SubTable txnsSubTable;


    public GatherStrategy(EmDatabase database, RuntimeInfo runtime)
      {
      this.database = database;
      this.runtime = runtime;
      // Departures selects sales, customers and sale types; otherwise purchases, vendors and
      // purchase types are used.
      txnsTable = runtime.Departures ? (Table)database.Sales : (Table)database.Purchases;
      personsTable = runtime.Departures ? (Table)database.Customers : (Table)database.Vendors;
      personsField = runtime.Departures ? "CUSTNO" : "VENDNO";
      txnsSubTable = runtime.Departures ? database.Artabl.SaleTypes : (SubTable)database.Artabl.PurchTypes;

      }


    /// <summary>
    /// DoWork handler. The sender must be a BackgroundWorker with progress reporting enabled, since
    /// ReportProgress is called throughout. It clears runtime.Entries before filling it, so each
    /// run replaces earlier results.
    /// </summary>
    public void GatherDataBackground(object sender, DoWorkEventArgs args)
      {
      BackgroundWorker bgw = (BackgroundWorker)sender;

      // Only this first report carries a status text; later ones carry only a percentage.
      bgw.ReportProgress(1, "Αναζήτηση εγγραφών...");

      Table txnsTableLocal = runtime.Departures ? (Table)database.Sales : (Table)database.Purchases;

      // The range spans the whole selected month, e.g. for a month with 30 days it runs from day 1
      // to day 30, with both bounds inclusive in the filter.
      DateTime from = new DateTime(runtime.Year, runtime.Month, 1);
      DateTime to = new DateTime(runtime.Year, runtime.Month, DateTime.DaysInMonth(runtime.Year, runtime.Month));
      string filter = "INTRASTAT_DATE >= " + txnsTableLocal.Database.Driver.FormatDate(from) +
        " AND INTRASTAT_DATE <= " + txnsTableLocal.Database.Driver.FormatDate(to);

      // Only the keys are loaded here; each record is loaded one at a time in gatherTransaction.
      List<PrimaryKey> list = txnsTableLocal.LoadIdentities(filter, null);
      runtime.Entries.Clear();

      for(int i = 0; i < list.Count; i++)
        {
        // Integer percent, e.g. i = 5 of 20 gives 25. The loop body never runs when the list is
        // empty, so the division never sees zero.
        bgw.ReportProgress(i * 100 / list.Count);
        gatherTransaction(list[i]);
        }

      // Rounding runs after all lines are merged, so grouped weights are rounded once, on the sum.
      // Debug entries also pass through here.
      foreach(Entry entry in runtime.Entries)
        entry.PerformWeirdRounding();
      }

    /// <summary>
    /// Validates one transaction and puts the shared values (period, Afm, country, flow,
    /// transaction and transfer type) into a template Entry. The template itself is never added;
    /// each item line copies it. Any failed check stops the whole document, and most checks also
    /// leave a debug entry.
    /// </summary>
    protected void gatherTransaction(PrimaryKey pk)
      {
      Entry entry = new Entry();

      SalePurchaseBaseRec txn = (SalePurchaseBaseRec)txnsTable.LoadRec(pk);
      if(txn == null) // Not found?!!
        return;

      // Year and Month come from the intrastat date, not from the filter month.
      if(txn.IntrastatDate == DateTime.MinValue)
        {
        addDebugEntry("Το παραστατικό " + txn.InvCode + " " + txn.InvSeira + " " + txn.InvNo + " δεν έχει intrastat date");
        return;
        }
      entry.Year = txn.IntrastatDate.Year;
      entry.Month = txn.IntrastatDate.Month;

      PersonRec person = (PersonRec)personsTable.LoadRec(new PrimaryKey(personsField, txn.PersonCode));

      if (person == null)
        {
        addDebugEntry("Ο πελάτης ή προμηθευτής " + txn.PersonCode + " δεν βρέθηκε");
        return;
        }

      entry.Afm = person.Afm;

      if(entry.Afm.Length == 0)
        {
        addDebugEntry("Ο πελάτης ή προμηθευτής " + txn.PersonCode + " δεν έχει ΑΦΜ");
        return;
        }

      CountryArtablRec country = (CountryArtablRec)database.Artabl.Countries.LoadRec(person.Country);

      // A missing country record and a country outside the EU are both skipped with the same
      // message.
      if(country == null || country.InsideEU == false)
        {
        addDebugEntry("Η χώρα του πελάτη ή προμηθευτή " + txn.PersonCode + " είναι κενή ή δεν βρέθηκε");
        return;
        }


      entry.Country = country.InstrastatCountryCode;
      // The code is compared upper-cased, so "gr" is rejected as well as "GR".
      if (entry.Country == null || entry.Country.Length == 0 || entry.Country.ToUpper() == "GR")
        {
        addDebugEntry("Η χώρα του πελάτη ή προμηθευτή " + txn.PersonCode + " είναι άδεια ή Ελλάδα");
        return;
        }
      
      ArtablRec txnType = (ArtablRec)txnsSubTable.LoadRec(txn.InvCode);

      if(txnType == null)
        {
        addDebugEntry("Ο τύπος παραστατικού " + txn.InvCode + " δεν βρέθηκε");
        return;
        }

      // The flow depends on the document type's posting sign. A zero sign, or a type that posts
      // neither quantities nor values, drops the document silently with no debug entry. For a sale
      // type, Arrivals is true only when the sign is -1; for a purchase type, only when it is 1. A
      // type of neither subclass leaves Arrivals false.
      if(txnType is SalesTypeArtablRec)
        {
        SalesTypeArtablRec sale = (SalesTypeArtablRec)txnType;
        if(sale.ExagogiPostingSign == 0 || (sale.ExagogiPostingItemsQty == false && sale.ExagogiPostingItemsValue == false))
          return;
        entry.Arrivals = sale.ExagogiPostingSign == -1; // -1: Εξοδος
        }
      else if(txnType is PurchTypeArtablRec)
        {
        PurchTypeArtablRec sale = (PurchTypeArtablRec)txnType;
        if(sale.EisagogiPostingSign == 0 || (sale.EisagogiPostingItemsQty == false && sale.EisagogiPostingItemsValue == false))
          return;
        entry.Arrivals = sale.EisagogiPostingSign == 1; // 1: Είσοδος
        }

      entry.TxnType = txn.IntrastatTxnType;

      if (entry.TxnType == null || entry.TxnType.Length == 0)
        {
        addDebugEntry("Το παραστατικό " + txn.InvCode + " " + txn.InvSeira + " " + txn.InvNo + " δεν έχει intrastat txn type");
        return;
        }


      entry.TransferType = txn.IntrastatTransferType;
      if (entry.TransferType == null || entry.TransferType.Length == 0)
        {
        addDebugEntry("Το παραστατικό " + txn.InvCode + " " + txn.InvSeira + " " + txn.InvNo + " δεν έχει intrastat μεταφορικό τύπο");
        return;
        }


      // The lines are read only after every header check passes, so rejected documents never load
      // them.
      txn.LoadLines();

      foreach(SaleLinePurchLineBaseRec lineRec in txn.RelatedModelList("Lines"))
        gatherTransactionLine(entry, txn, lineRec);
      }

    /// <summary>
    /// Turns one item line into an Entry copied from baseEntry, then adds or merges it. Lines with
    /// no item code, an unknown item, or an item lacking an intrastat code are skipped with a debug
    /// entry, while the document's other lines still go on.
    /// </summary>
    protected void gatherTransactionLine(Entry baseEntry, SalePurchaseBaseRec masterRec, SaleLinePurchLineBaseRec lineRec)
      {
      if (lineRec.Item == null || lineRec.Item.Length == 0) // empty line?
        {
        addDebugEntry("Γραμμή παραστατικού χωρίς κωδικό είδους");
        return;
        }

      ItemRec item = database.Items.LoadRec(lineRec.Item);
      if(item == null)
        {
        addDebugEntry("Το είδος " + lineRec.Item + " δεν βρέθηκε");
        return;
        }

      if (item.IntrastatCode.Length == 0)
        {
        addDebugEntry("Το είδος " + lineRec.Item + " δεν έχει κωδικό intrastat");
        return;
        }

      Entry entry = new Entry();

      entry.CopyFrom(baseEntry);

      entry.ItemCode = item.IntrastatCode;
      // With WeightFromItems the weight is the item's unit weight times quantity, e.g. 0.2 × 3 =
      // 0.6; otherwise the weight entered on the line is used.
      if(runtime.WeightFromItems)
        entry.Weight = item.Weight * lineRec.Qty;
      else
        entry.Weight = lineRec.Weight;
      entry.AdditionalUnits = lineRec.Qty;

      // Intrastat expenses are spread over the lines by each line's share of SubsTotal. With
      // SubsTotal 200, ExtPrice 50 and expenses 40, the share is 0.25 and the extra is 10, so
      // InvoiceAmount is 50 and StatisticAmount 60. A zero SubsTotal gives every line a zero share
      // instead of dividing by zero.
      decimal sum = masterRec.SubsTotal;
      decimal linePercent = sum == 0 ? 0 : lineRec.ExtPrice / sum;
      decimal additionalSum = masterRec.IntrastatExpenses * linePercent;

      entry.InvoiceAmount = QuarofenMath.Round(lineRec.ExtPrice, 4);
      entry.StatisticAmount = QuarofenMath.Round(lineRec.ExtPrice + additionalSum, 4);

      // Numbers the entry as the next position in runtime.Entries, e.g. 4 when three entries
      // exist. A line merged into an earlier entry keeps that entry's number.
      entry.LineNo = runtime.Entries.Count + 1;
      // Used for the report's source column and passed to LineFinished; a merged entry keeps the
      // first line's record.
      entry.RuntimeSourceRecord = lineRec;

      addOrGroupEntry(entry);
      }


    /// <summary>
    /// With grouping on, the entry is folded into the first existing entry with the same key
    /// (IsGroupedWith) and then discarded. With grouping off, or when nothing matches, it is
    /// appended. The scan is linear over all entries for each line.
    /// </summary>
    private void addOrGroupEntry(Entry entry)
      {
      if(runtime.GroupEntries)
        {
        foreach(Entry e in runtime.Entries)
          if(e.IsGroupedWith(entry))
            {
            e.GroupWith(entry);
            return; 
            }

        runtime.Entries.Add(entry); // Not found in grouped so far. Just add it
        }
      else
        runtime.Entries.Add(entry);
      }

    /// <summary>
    /// Each message becomes an entry with only DebugMsg set, and only when ShowErrorMessages is on;
    /// otherwise it is dropped. Its ItemCode stays null, so it never matches a real entry during
    /// grouping.
    /// </summary>
    private void addDebugEntry(string msg)
      {
      Entry entry = new Entry();
      entry.DebugMsg = msg;

      if(runtime.ShowErrorMessages)
        runtime.Entries.Add(entry);
      }
    }


  /// <summary>
  /// One declaration line, or a message row when DebugMsg is set. The same type also prints the
  /// column header and serves as the totals accumulator in the report.
  /// </summary>
  class Entry
    {
    public string Afm = string.Empty;
    public bool Arrivals;
    public int Year;
    public int Month;
    public int LineNo;
    public string Country;
    public string TxnType;
    public string TransferType;
    public string ItemCode;
    public decimal Weight;
    public decimal AdditionalUnits;
    public decimal InvoiceAmount;
    public decimal StatisticAmount;
    public SaleLinePurchLineBaseRec RuntimeSourceRecord;
    public string DebugMsg;

    /// <summary>
    /// Grouping key: item code, Afm, flow, country, period and both type codes. LineNo, amounts and
    /// the source record are not compared.
    /// </summary>
    public bool IsGroupedWith(Entry other)
      {
      return ItemCode == other.ItemCode &&
              Afm == other.Afm &&
              Arrivals == other.Arrivals &&
              Country == other.Country &&
              Month == other.Month &&
              TransferType == other.TransferType &&
              TxnType == other.TxnType &&
              Year == other.Year;
      }

    /// <summary>
    /// Adds the four quantities; key fields, LineNo and the source record stay those of this entry.
    /// </summary>
    public void GroupWith(Entry other)
      {
      AdditionalUnits += other.AdditionalUnits;
      InvoiceAmount += other.InvoiceAmount;
      StatisticAmount += other.StatisticAmount;
      Weight += other.Weight;
      }


    /// <summary>
    /// Copies every field except RuntimeSourceRecord and DebugMsg, so the template's values reach
    /// each line entry.
    /// </summary>
    public void CopyFrom(Entry that)
      {
      Afm = that.Afm;
      Arrivals = that.Arrivals;
      Year = that.Year;
      Month = that.Month;
      LineNo = that.LineNo;
      Country = that.Country;
      TxnType = that.TxnType;
      TransferType = that.TransferType;
      ItemCode = that.ItemCode;
      Weight = that.Weight;
      AdditionalUnits = that.AdditionalUnits;
      InvoiceAmount = that.InvoiceAmount;
      StatisticAmount = that.StatisticAmount;
      }

    /// <summary>
    /// A positive weight up to 0.5 becomes 1, e.g. 0.3 becomes 1, so a small weight never shows as
    /// zero. Any other weight, including 0 and negatives, is rounded to zero decimals with
    /// QuarofenMath.Round.
    /// </summary>
    public void PerformWeirdRounding()
      {
      if(Weight > 0 && Weight <= 0.5M)
        { Weight = 1; return; }

      Weight = QuarofenMath.Round(Weight, 0);
      }


    /// <summary>
    /// Fixed-width layout of 86 characters: Afm 9, flow 1, year 4, month 2, line number 5, country
    /// 2, transaction type 2, transfer type 1 and item code 8. Then come weight, additional units,
    /// invoice amount and statistic amount, each as 13 zero-padded digits with no decimals.
    /// FromFileLine reads the same offsets, so any width change must be made in both.
    /// </summary>
    public string ToFileLine()
      {
      StringBuilder sb = new StringBuilder();
      sb.Append(QuarofenStr.PadRight(Afm, 9, ' '));
      sb.Append(Arrivals ? "A" : "D");
      // PadLeft only pads. A longer value, such as a six-digit line number, widens the line and
      // shifts every later field.
      sb.Append(Year.ToString().PadLeft(4, '0'));
      sb.Append(Month.ToString().PadLeft(2, '0'));
      sb.Append(LineNo.ToString().PadLeft(5, '0'));
      sb.Append(QuarofenStr.PadRight(Country, 2, ' '));
      sb.Append(QuarofenStr.PadRight(TxnType, 2, ' '));
      sb.Append(QuarofenStr.PadRight(TransferType, 1, ' '));
      sb.Append(QuarofenStr.PadRight(ItemCode, 8, ' '));
      sb.Append(Cv.ToString(Weight, 0).PadLeft(13, '0'));
      sb.Append(Cv.ToString(AdditionalUnits, 0).PadLeft(13, '0'));
      sb.Append(Cv.ToString(InvoiceAmount, 0).PadLeft(13, '0'));
      sb.Append(Cv.ToString(StatisticAmount, 0).PadLeft(13, '0'));

      return sb.ToString();
      }

    /// <summary>
    /// Reverses ToFileLine by offset: 0 Afm, 9 flow, 10 year, 14 month, 16 line number, 21 country,
    /// 23 transaction type, 25 transfer type, 26 item code, then the four numbers at 34, 47, 60 and
    /// 73. Any flow letter other than "A" reads as a departure (Arrivals false).
    /// </summary>
    public void FromFileLine(string line, int lineNo)
      {
      Afm = QuarofenStr.SubStr(line, 0, 9);
      Arrivals = QuarofenStr.SubStr(line, 9, 1) == "A";
      Year = Cv.ToInteger(QuarofenStr.SubStr(line, 10, 4)); ;
      Month = Cv.ToInteger(QuarofenStr.SubStr(line, 14, 2)); ;
      LineNo = Cv.ToInteger(QuarofenStr.SubStr(line, 16, 5)); ;
      Country = QuarofenStr.SubStr(line, 21, 2);
      TxnType = QuarofenStr.SubStr(line, 23, 2);
      TransferType = QuarofenStr.SubStr(line, 25, 1);
      ItemCode = QuarofenStr.SubStr(line, 26, 8);
      Weight = Cv.ToInteger(QuarofenStr.SubStr(line, 34, 13));
      AdditionalUnits = Cv.ToInteger(QuarofenStr.SubStr(line, 47, 13));
      InvoiceAmount = Cv.ToInteger(QuarofenStr.SubStr(line, 60, 13));
      StatisticAmount = Cv.ToInteger(QuarofenStr.SubStr(line, 73, 13));
      }






    /// <summary>
    /// These column widths must match those in PrintEntry and PrintAsTotals so the columns line up.
    /// </summary>
    public void PrintHeader(IReportPaginator paginator)
      {
      paginator.AddString("ΑΦΜ", 9, HorizontalAlignment.Left);
      paginator.AddString("Ροή", 8, HorizontalAlignment.Left);
      paginator.AddString("Ετος", 4, HorizontalAlignment.Left);
      paginator.AddString("Μηνας", 5, HorizontalAlignment.Left);
      paginator.AddString("Γραμμή", 6, HorizontalAlignment.Left);
      paginator.AddString("Χώρα", 4, HorizontalAlignment.Left);
      paginator.AddString("Συν/γή", 6, HorizontalAlignment.Left);
      paginator.AddString("Μεταφ", 5, HorizontalAlignment.Left);
      paginator.AddString("Είδος", 8, HorizontalAlignment.Left);
      paginator.AddString("Βάρος", 12, HorizontalAlignment.Right);
      paginator.AddString("Αλλη μονάδα", 12, HorizontalAlignment.Right);
      paginator.AddString("Τιμολ. ποσό", 12, HorizontalAlignment.Right);
      paginator.AddString("Στατ. ποσό", 12, HorizontalAlignment.Right);
      paginator.AddString("Πηγή", 15, HorizontalAlignment.Left);
      paginator.LineFinished(null);
      }

    /// <summary>
    /// A message row prints DebugMsg alone in one wide cell and skips the data columns.
    /// </summary>
    public void PrintEntry(IReportPaginator paginator)
      {
      if(DebugMsg != null && DebugMsg.Length > 0)
        {
        paginator.AddString(DebugMsg, 100, HorizontalAlignment.Left);
        paginator.LineFinished(null);
        return;
        }

      string src = string.Empty;

      // The source text is built from the document code, series string, number and line number of
      // the record kept at gather time. Entries loaded from a file have no record and print an
      // empty source.
      if(RuntimeSourceRecord != null)
        src = RuntimeSourceRecord.InvCode + "/" + EmLogic.GetSeiraStr(RuntimeSourceRecord.Seira) + "-" + RuntimeSourceRecord.InvNo + "γ" + RuntimeSourceRecord.LineNo;

      paginator.AddString(Afm, 9, HorizontalAlignment.Left);
      paginator.AddString(Arrivals ? "Αφιξη" : "Αποστολή", 8, HorizontalAlignment.Left);
      paginator.AddInteger(Year, 4);
      paginator.AddInteger(Month, 5); 
      paginator.AddInteger(LineNo, 6);
      paginator.AddString(Country, 4, HorizontalAlignment.Left);
      paginator.AddString(TxnType, 6, HorizontalAlignment.Left);
      paginator.AddString(TransferType, 5, HorizontalAlignment.Left);
      paginator.AddString(ItemCode, 8, HorizontalAlignment.Left);
      paginator.AddDecimal(Weight, 12, 0);
      paginator.AddDecimal(AdditionalUnits, 12, 0);
      paginator.AddDecimal(InvoiceAmount, 12, 0);
      paginator.AddDecimal(StatisticAmount, 12, 0);
      paginator.AddString(src, 15, HorizontalAlignment.Left);
      // Only data lines pass their source record to LineFinished; header, message and totals lines
      // pass null.
      paginator.LineFinished(RuntimeSourceRecord);
      }

    /// <summary>
    /// Keeps running totals for the report. Entries with transaction type "21" are subtracted and
    /// all others added, e.g. weights 10 and 4, with the second typed "21", total 6. Message rows
    /// add zeros.
    /// </summary>
    public void KeepTotalsFrom(Entry other)
      {
      if(other.TxnType != "21")
        {
        Weight += other.Weight;
        AdditionalUnits += other.AdditionalUnits;
        InvoiceAmount += other.InvoiceAmount;
        StatisticAmount += other.StatisticAmount;
        }
      else
        {
        Weight -= other.Weight;
        AdditionalUnits -= other.AdditionalUnits;
        InvoiceAmount -= other.InvoiceAmount;
        StatisticAmount -= other.StatisticAmount;
        }
      }

    /// <summary>
    /// The empty cells keep the totals under the same four numeric columns as PrintEntry, so their
    /// widths must follow the header.
    /// </summary>
    public void PrintAsTotals(IReportPaginator paginator)
      {
      paginator.AddString("Σύνολα", 9, HorizontalAlignment.Left);
      paginator.AddEmptyCell(8);
      paginator.AddEmptyCell(4);
      paginator.AddEmptyCell(5);
      paginator.AddEmptyCell(6);
      paginator.AddEmptyCell(4);
      paginator.AddEmptyCell(6);
      paginator.AddEmptyCell(5);
      paginator.AddEmptyCell(8);
      paginator.AddDecimal(Weight, 12, 0);
      paginator.AddDecimal(AdditionalUnits, 12, 0);
      paginator.AddDecimal(InvoiceAmount, 12, 0);
      paginator.AddDecimal(StatisticAmount, 12, 0);
      paginator.LineFinished(null);
      }
    }




  /// <summary>
  /// Parameters of one Intrastat run, plus the shared Entries list. Setters raise onPropertyChanged
  /// with the property name, and the ...Str properties expose the same values as codes for the
  /// bound form.
  /// </summary>
  class RuntimeInfo : BindableBase
    {
    private string filename = string.Empty;
    private bool departures;
    /// <summary>
    /// The period defaults to the current month and year when the object is created.
    /// </summary>
    private int month = DateTime.Now.Month;
    private int year = DateTime.Now.Year;
    private bool weightFromItems;
    public EmDatabase Database;
    private List<Entry> entries = new List<Entry>();
    private bool groupEntries = true;
    private bool showErrorMessages;


    public string Filename 
      {
      get { return filename; }
      set { filename = value; onPropertyChanged("Filename"); }
      }

    public bool Departures
      {
      get { return departures; }
      set { departures = value; onPropertyChanged("Departures"); }
      }

    /// <summary>
    /// Maps "D" to departures; any other value, not only "A", sets arrivals.
    /// </summary>
    public string FlowStr
      {
      get { return Departures ? "D" : "A"; }
      set { Departures = value == "D"; }
      }


    public int Month
      {
      get { return month; }
      set { month = value; onPropertyChanged("Month"); }
      }

    public string MonthStr
      {
      get { return Month.ToString(); }
      set { Month = Cv.ToInteger(value); }
      }

    public int Year
      {
      get { return year; }
      set { year = value; onPropertyChanged("Year"); }
      }

    public bool WeightFromItems
      {
      get { return weightFromItems; }
      set { weightFromItems = value; onPropertyChanged("WeightFromItems"); }
      }

    public string WeightFromItemsStr
      {
      // "N" means true and "O" means false. The setter reads the value back through QuarofenStr.Yes.
      get {  return WeightFromItems ? "N" : "O"; } // Let it default to "O"
      set { WeightFromItems = QuarofenStr.Yes(value); }
      }



    /// <summary>
    /// Returned by reference, so GatherStrategy, the file jobs and the report all work on this one
    /// list; there is no setter.
    /// </summary>
    public List<Entry> Entries
      {
      get { return entries; }
      }

    public bool GroupEntries 
      {
      get { return groupEntries; }
      set { groupEntries = value; onPropertyChanged("GroupEntries"); }
      }

    public string GroupEntriesStr
      {
      get { return GroupEntries ? "N" : "O"; } // Let it default to "O"
      set { GroupEntries = QuarofenStr.Yes(value); }
      }

    public bool ShowErrorMessages
      {
      get { return showErrorMessages; }
      set { showErrorMessages = value; onPropertyChanged("ShowErrorMessages"); }
      }

    public string ShowErrorMessagesStr
      {
      get { return ShowErrorMessages ? "N" : "O"; } // Let it default to "O"
      set { ShowErrorMessages = QuarofenStr.Yes(value); }
      }



    /// <summary>
    /// Shows a modal parameters form bound to this object and returns true only when the dialog
    /// closes with OK. ShowErrorMessages is not offered on the form.
    /// </summary>
    public bool LetUserEdit(Form ownerForm)
      {
      QuarofenForm frm = new QuarofenForm();
      frm.SetSize(8, 60);
      frm.Text = "Παράμετροι Intrastat";

      QuarofenDropDownListOptions opts = new QuarofenDropDownListOptions();
      opts.Add("1", "1 Ιανουάριος");
      opts.Add("2", "2 Φεβρουάριος");
      opts.Add("3", "3 Μάρτιος");
      opts.Add("4", "4 Απρίλιος");
      opts.Add("5", "5 Μάιος");
      opts.Add("6", "6 Ιούνιος");
      opts.Add("7", "7 Ιούλιος");
      opts.Add("8", "8 Αύγουστος");
      opts.Add("9", "9 Σεπτέμβριος");
      opts.Add("10", "10 Οκτώβριος");
      opts.Add("11", "11 Νοέμβριος");
      opts.Add("12", "12 Δεκέμβριος");

      QuarofenDropDownListOptions opts2 = new QuarofenDropDownListOptions();
      opts2.Add("D", "Αποστολές");
      opts2.Add("A", "Αφίξεις");

      frm.Say(1, 1, "Ετος");
      frm.Say(2, 1, "Μήνας");
      frm.Say(3, 1, "Ροή");
      frm.Say(4, 1, "Βάρη");
      frm.Say(5, 1, "Ομαδοποίηση");


      frm.Show(1, 14, 4, "Year", -1, HorizontalAlignment.Left);
      frm.Select(2, 14, "MonthStr", opts, null);
      frm.Select(3, 14, "FlowStr", opts2, null);
      frm.CheckBox(4, 14, "WeightFromItems", "Υπολογισμός βάρους από αρχείο αποθήκης", false, null);
      frm.CheckBox(5, 14, "GroupEntries", "Ομαδοποίηση γραμμών κινήσεων", false, null);

      frm.ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);

      frm.Bind(this);

      return frm.ShowDialog(ownerForm) == DialogResult.OK;
      }

    public string ProposeReportCaption()
      {
      return (Departures ? "Αποστολές" : "Αφίξεις") + " Intrastat " + Month.ToString() + "-" + Year.ToString();
      }

    /// <summary>
    /// Year is padded to four digits and month to two, so file names sort by period; the flow is
    /// written in English.
    /// </summary>
    public string ProposeFileName()
      { 
      return "Intrastat " + Year.ToString().PadLeft(4, '0') + "-" + Month.ToString().PadLeft(2, '0') + " " + (Departures ? "Departures" : "Arrivals") + ".txt";
      }




    /// <summary>
    /// Writes one ToFileLine per entry, overwriting any existing file, in UTF-8; the Encoding.UTF8
    /// object makes StreamWriter write a byte-order mark. Progress is an integer percent of entries
    /// written, and an empty list writes an empty file without reporting.
    /// </summary>
    public void SaveToFileBackground(object sender, DoWorkEventArgs args)
      {
      BackgroundWorker bgw = (BackgroundWorker)sender;

      StreamWriter sw = new StreamWriter(Filename, false, Encoding.UTF8);

      for(int i = 0; i < Entries.Count; i++)
        {
        bgw.ReportProgress(i * 100 / Entries.Count);
        sw.WriteLine(Entries[i].ToFileLine());
        }


      sw.Close();
      }

    /// <summary>
    /// Replaces Entries with one entry per line of Filename, numbered from 1. Progress is the
    /// stream position as a percent of its length, guarded against an empty file. Because
    /// StreamReader reads ahead in blocks, progress can reach 100 before the last lines are parsed.
    /// </summary>
    public void LoadFromFileBackground(object sender, DoWorkEventArgs args)
      {
      BackgroundWorker bgw = (BackgroundWorker)sender;

      StreamReader sr = new StreamReader(Filename);

      Entries.Clear();

      int count = 1;
      while(true)
        {
        int percent = sr.BaseStream.Length == 0 ? 0 : (int)(sr.BaseStream.Position * 100 / sr.BaseStream.Length);
        bgw.ReportProgress(percent);
        string line = sr.ReadLine();
        if(line == null)
          break;

        Entry entry = new Entry();
        entry.FromFileLine(line, count++);
        Entries.Add(entry);
        }

      sr.Close();
      }
    }


  /// <summary>
  /// Prints the given entries one line each, then a totals row built with KeepTotalsFrom.
  /// </summary>
  class IntrastatReport : ReportBase
    { 
    private List<Entry> entries;

    
    public IntrastatReport(List<Entry> entries, string caption)
      {
      Caption = caption;
      this.entries = entries;
      }
    
    /// <summary>
    /// The first entry is used only as an instance to print column captions; with no entries there
    /// is no caption row.
    /// </summary>
    protected override void onHeaderNeeded(IReportPaginator paginator)
      {
      standardPageHeader(paginator);

      if(entries.Count > 0)
        entries[0].PrintHeader(paginator);

      paginator.SeparatorLine(false);
      }

    protected override void onRun(IReportPaginator paginator)
      {
      // A fresh Entry starts all four sums at zero.
      Entry totals = new Entry();

      foreach(Entry entry in entries)
        {
        entry.PrintEntry(paginator);
        totals.KeepTotalsFrom(entry);
        }

      paginator.SeparatorLine(false);
      totals.PrintAsTotals(paginator);

      paginator.ReportFinished();
      }
    }
  }
