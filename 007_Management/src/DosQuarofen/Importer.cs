/*
 * Copies data from DOS-era DBF files into the application's EM, GL, SX and root databases, and
 * loads DOS print forms. Each public method whose name ends in Background is a BackgroundWorker
 * DoWork handler. Each one sets progress counters on an ImportInfo and runs the import helper once
 * per DBF file. The helper skips missing files and hands each record to a check handler, which can
 * rewrite the record's fields or return false to skip it. Some handlers keep state across calls:
 * getLineNo holds the last invoice key and line counter in instance fields, so the order of lines
 * inside a file decides their numbering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;
using Em;
using Gl;
using Sx;

namespace Management.DosQuarofen
{
  /// <summary>
  /// One instance is built per ImportInfo. Its instance fields carry line-numbering state between
  /// handler calls for the whole lifetime of the object.
  /// </summary>
  public class Importer
  {
    /// <summary>
    /// Kept only so the root import can reach RootTables; the other imports reach their tables
    /// through ImportInfo.
    /// </summary>
    private QuarofenEnvironment environment;
    /// <summary>
    /// The helpers import, import_sysParamsEdits and importPrintForm read and advance the progress
    /// counters on this object, not on args.Argument. Progress figures therefore line up only when
    /// the two are the same instance.
    /// </summary>
    private ImportInfo importInfo;
    /// <summary>
    /// The last line number handed out by getLineNo. It restarts at 0 whenever the invoice key
    /// changes.
    /// </summary>
    private int lastLineNo;
    /// <summary>
    /// Starts empty, so the first call to getLineNo always counts as a new invoice and resets the
    /// counter.
    /// </summary>
    private string lastLineNoIdentifier = String.Empty;

    /// <summary>
    /// Stores both references without checking them. A null ImportInfo only fails later, at the
    /// first progress update.
    /// </summary>
    public Importer( QuarofenEnvironment environment, ImportInfo importInfo )
    {
      this.environment = environment;
      this.importInfo = importInfo;
    }
    
    //------------------------------------  EM  ---------------------------------------------------
    public void ImportEmBackground( object sender, DoWorkEventArgs args )
    {
      // Unlike the other Background methods, this one uses the ImportInfo given to the constructor
      // and ignores args.Argument.
      BackgroundWorker worker = (BackgroundWorker)sender;
      ArtablTable artablTable = importInfo.emDb.Artabl;

      // The fixed base of 18 is reset before the record counts of the 16 source DBFs are added on
      // top.
      importInfo.ProgressTotalSteps = 18;
      importInfo.ProgressStepsSoFar = 0;

      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\ARINVT.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\ARINVC.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\ARCOOK.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\ARAPOX.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\ARCUST.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\APVEND.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\armast.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\artran.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\apmast.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\aptran.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\arcasr.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\apcass.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\axiogr.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\syscom.dbf" );
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\arnote.dbf" );

      // ARTABL is counted as well, because it is both imported as a table and read a second time
      // further down.
      importInfo.ProgressTotalSteps += Tools.CountDbfRecords( importInfo.sourceCompDbfsPath + "\\ARTABL.dbf" );

      // The order of the imports below matters: ItemStorages is filled from ARAPOX and then wiped
      // and rebuilt, and the Axiogrs descriptions are filled only after ARTABL has been imported.
      string prefix = "ΕΜ-" + importInfo.targetYear + ": ";

      import( worker, importInfo.emDb.Items, importInfo.sourceCompDbfsPath + "\\ARINVT.dbf", new Tools.RecordCheckEventHandler( arinvtRecHandler ) );
      import( worker, importInfo.emDb.ItemCodes, importInfo.sourceCompDbfsPath + "\\ARINVC.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.emDb.Recipes, importInfo.sourceCompDbfsPath + "\\ARCOOK.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.emDb.ItemStorages, importInfo.sourceCompDbfsPath + "\\ARAPOX.dbf", new Tools.RecordCheckEventHandler( arapoxRecHandler ) );
      import( worker, importInfo.emDb.Customers, importInfo.sourceCompDbfsPath + "\\ARCUST.dbf", new Tools.RecordCheckEventHandler( custVendRecHandler ) );
      import( worker, importInfo.emDb.Vendors, importInfo.sourceCompDbfsPath + "\\APVEND.dbf", new Tools.RecordCheckEventHandler( custVendRecHandler ) );
      import( worker, importInfo.emDb.Sales, importInfo.sourceCompDbfsPath + "\\armast.dbf", new Tools.RecordCheckEventHandler( salesPurchsRecHandler ) );
      import( worker, importInfo.emDb.SaleLines, importInfo.sourceCompDbfsPath + "\\artran.dbf", new Tools.RecordCheckEventHandler( salesPurchsLinesRecHandler ) );
      import( worker, importInfo.emDb.Purchases, importInfo.sourceCompDbfsPath + "\\apmast.dbf", new Tools.RecordCheckEventHandler( salesPurchsRecHandler ) );
      import( worker, importInfo.emDb.PurchaseLines, importInfo.sourceCompDbfsPath + "\\aptran.dbf", new Tools.RecordCheckEventHandler( salesPurchsLinesRecHandler ) );
      import( worker, importInfo.emDb.Incomes, importInfo.sourceCompDbfsPath + "\\arcasr.dbf", new Tools.RecordCheckEventHandler( incomePaymentRecHandler ) );
      import( worker, importInfo.emDb.Payments, importInfo.sourceCompDbfsPath + "\\apcass.dbf", new Tools.RecordCheckEventHandler( incomePaymentRecHandler ) );
      import( worker, importInfo.emDb.Axiogrs, importInfo.sourceCompDbfsPath + "\\axiogr.dbf", new Tools.RecordCheckEventHandler( axiogrRecHandler ) );
      import( worker, importInfo.emDb.Comments, importInfo.sourceCompDbfsPath + "\\syscom.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.emDb.ArNotes, importInfo.sourceCompDbfsPath + "\\arnote.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.emDb.Artabl, importInfo.sourceCompDbfsPath + "\\ARTABL.dbf", new Tools.RecordCheckEventHandler( artablRecHandler ) );

      // Υπόλοιπα ανά χώρο
      {
        // The percentage uses integer division on the value before the post-increment. For
        // example, step 50 of 200 reports 25, and the counter then moves to 51.
        worker.ReportProgress( importInfo.ProgressStepsSoFar++ * 100 / importInfo.ProgressTotalSteps, prefix + "Υπόλοιπα ανά χώρο" );
        // Every item's stock is placed in this single warehouse code.
        string defaultWarehouse = "01";
        // Clears all warehouse entries from artabl first, so the default warehouse inserted next
        // is the only one left.
        artablTable.MassDelete( artablTable.Warehouses.GetSqlFilter() );
        insertInArtabl( artablTable, artablTable.Warehouses.Code, defaultWarehouse, "Αρχικός αποθηκευτικός χώρος", String.Empty );
        List<PrimaryKey> itemCodes = importInfo.emDb.Items.LoadIdentities( String.Empty );
        // Throws away the per-warehouse rows just imported from ARAPOX and replaces them with one
        // row per item in warehouse "01".
        importInfo.emDb.ItemStorages.MassDelete();
        foreach (var pk in itemCodes)
        {
          // Each identity comes from the LoadIdentities call just above, so LoadRec is expected to
          // find the item and its result is not checked for null.
          ItemRec item = (ItemRec)importInfo.emDb.Items.LoadRec( pk );
          ItemStorageRec storageRec = (ItemStorageRec)importInfo.emDb.ItemStorages.Create();
          storageRec.Item = item.Item;
          storageRec.ApxCode = defaultWarehouse;
          // Copies the item's totals into the storage row using a factor of 1.
          storageRec.AddTotalsFrom( item, 1 );
          storageRec.Insert();
        }
      }

      // Κατηγορίες ειδών	
      if (artablTable.Count( "pin_code = 'CAT'" ) == 0)  // an den exei katigories, tis ftiaxnei pali
      {
        // Categories are created only when artabl has no 'CAT' row at all. insertInArtabl ignores
        // any exception, so one failing insert does not stop the rest.
        insertInArtabl( artablTable, "CAT", "01", "ΕΜΠΟΡΕΥΜΑΤΑ", "01" );
        insertInArtabl( artablTable, "CAT", "02", "ΕΤΟΙΜΑ ΠΡΟΙΟΝΤΑ", "02" );
        insertInArtabl( artablTable, "CAT", "03", "ΗΜΙΤΕΛΗ ΠΡΟΙΟΝΤΑ", "03" );
        insertInArtabl( artablTable, "CAT", "04", "ΥΠΟ-ΠΡΟΙΟΝΤΑ", "04" );
        insertInArtabl( artablTable, "CAT", "05", "ΥΠΟΛΕΙΜΑΤΑ", "05" );
        insertInArtabl( artablTable, "CAT", "06", "ΠΑΡΑΓΩΓΗ ΑΓΑΘΩΝ ΣΕ ΕΞΕΛΙΞΗ", "06" );
        insertInArtabl( artablTable, "CAT", "07", "Α' ΥΛΕΣ", "07" );
        insertInArtabl( artablTable, "CAT", "08", "ΥΛΙΚΟ ΣΥΣΚ/ΣΙΑΣ", "08" );
        insertInArtabl( artablTable, "CAT", "09", "ΑΝΑΛΩΣΙΜΑ ΠΑΓΙΩΝ", "09" );
        insertInArtabl( artablTable, "CAT", "10", "ΑΝΤΑΛΛΑΚΤΙΚΑ ΠΑΓΙΩΝ", "10" );
        insertInArtabl( artablTable, "CAT", "11", "ΕΙΔΗ ΣΥΣΚΕΥΑΣΙΑΣ", "11" );
      }

      // ARTABL.DBF (ypoloipo a/a paraskiniakwn) -> ARTABL.DB (parametroi paraskiniakwn)
      foreach (IModel record in Tools.LoadDbfRecords( importInfo.sourceCompDbfsPath + "\\ARTABL.dbf" ))
      {
        // Reads ARTABL.dbf directly instead of the imported table, keeping only the EIS and PLR
        // codes in either their Latin or Greek spelling and storing them as EI1 and PL1.
        string pin_code = Cv.ToString( record["PIN_CODE"] );
        if (pin_code != "EIS" && pin_code != "PLR" && pin_code != "ΕΙΣ" && pin_code != "ΠΛΡ") continue;
        if (pin_code == "EIS" || pin_code == "ΕΙΣ") pin_code = "EI1";
        else if (pin_code == "PLR" || pin_code == "ΠΛΡ") pin_code = "PL1";
        // The value of PA_PAR15 ends up in PaPar01 of the new row as an integer string.
        // Cv.ToInteger decides how a blank value converts.
        int apo_a_a = Cv.ToInteger( record["PA_PAR15"] );

        ArtablRec recToSave = (ArtablRec)artablTable.Create();
        recToSave.PinCode = pin_code;
        recToSave.PaCode = Cv.ToString( record["PA_CODE"] );
        recToSave.PaDescr = "Α/Α παραστατικών ανά σειρά";
        recToSave.PaPar01 = apo_a_a.ToString();

        // Works as an upsert: an existing row with the same primary key is overwritten rather than
        // skipped.
        if (artablTable.RecExists( recToSave.GetPrimaryKey() ))
        {
          recToSave.Update();
        }
        else
        {
          recToSave.Insert();
        }
      }

      // epanalipsi gia axthmata - AXTABL.dbf -> ARTABL.db (parametroi axiografwn
      worker.ReportProgress( importInfo.ProgressStepsSoFar++ * 100 / importInfo.ProgressTotalSteps, prefix + "Παράμετροι αξ/φων" );
      // Unlike the ARTABL pass above, this file is optional and existing rows are left as they
      // are; only new BNK, AXT and AXS keys are inserted.
      if (File.Exists( importInfo.sourceCompDbfsPath + "\\axtabl.dbf" ))
      {
        foreach (IModel record in Tools.LoadDbfRecords( importInfo.sourceCompDbfsPath + "\\axtabl.dbf" ))
        {
          string pin_code = Cv.ToString( record["PINCODE"] );
          if (pin_code != "BNK" && pin_code != "AXT" && pin_code != "AXS") continue;

          ArtablRec recToSave = (ArtablRec)artablTable.Create();
          recToSave.PinCode = pin_code;
          recToSave.PaCode = Cv.ToString( record["PARCODE"] );
          recToSave.PaDescr = Cv.ToString( record["PARNAME"] );
          recToSave.PaPar01 = Cv.ToString( record["PAR1"] );
          if (!artablTable.RecExists( recToSave.GetPrimaryKey() ))
          {
            recToSave.Insert();
          }
        }
      }

      // sumplirotsi stoixeion axiografu - bank code & name
      AxiogrTable axiogrT = importInfo.emDb.Axiogrs;
      // All description updates share one transaction. Any exception rolls back every update made
      // in this pass and is rethrown, and commit happens only after the loop completes.
      importInfo.emDb.Driver.BeginTransaction();
      try
      {
        foreach (PrimaryKey pk in axiogrT.LoadIdentities( String.Empty ))
        {
          AxiogrRec axiogrRec = (AxiogrRec)axiogrT.LoadRec( pk );
          if (axiogrRec != null)
          {
            ArtablRec rec;
            // Each lookup fills a description field that axiogrRecHandler left empty. A code with
            // no matching artabl row keeps its empty description.
            rec = (ArtablRec)artablTable.AxiogrTypes.LoadRec( axiogrRec.TypeCode );
            if (rec != null) axiogrRec.TypeDescr = rec.PaDescr;
            rec = (ArtablRec)artablTable.AxiogrStatuses.LoadRec( axiogrRec.Status );
            if (rec != null) axiogrRec.StatusDescr = rec.PaDescr;
            rec = (ArtablRec)artablTable.Banks.LoadRec( axiogrRec.BankCode );
            if (rec != null) axiogrRec.BankDescr = rec.PaDescr;
            axiogrRec.Update();
          }
        }
      }
      catch
      {
        importInfo.emDb.Driver.RollbackTransaction();
        throw;
      }
      importInfo.emDb.Driver.CommitTransaction();
    }

    //------------------------------------  GL  ---------------------------------------------------
    public void ImportGlBackground( object sender, DoWorkEventArgs args )
    {
      // The ImportInfo passed through args.Argument shadows the field for the rest of this method.
      BackgroundWorker worker = (BackgroundWorker)sender;
      ImportInfo importInfo = (ImportInfo)args.Argument;

      // No record counts are added here, so progress is measured against this fixed total alone.
      importInfo.ProgressTotalSteps = 15;
      importInfo.ProgressStepsSoFar = 0;

      string prefix = "GL-" + importInfo.targetYear + ": ";

      import( worker, importInfo.glDb.Accounts, importInfo.sourceCompDbfsPath + "\\glacnt.dbf", new Tools.RecordCheckEventHandler( glacntHandler ) );
      import( worker, importInfo.glDb.Entries, importInfo.sourceCompDbfsPath + "\\glentr.dbf", new Tools.RecordCheckEventHandler( glentrHandler ) );
      import( worker, importInfo.glDb.Arthra, importInfo.sourceCompDbfsPath + "\\glarth.dbf", new Tools.RecordCheckEventHandler( glarthHandler ) );
      import( worker, importInfo.glDb.Gltabl, importInfo.sourceCompDbfsPath + "\\gltabl.dbf", null );

      // Periods are generated only when the GL database has none, so running the import again
      // keeps any existing periods.
      if (GlLogic.LoadPeriods( importInfo.glDb ).Count == 0)
        GlLogic.GenerateGlPeriodsForDosQuarofen( importInfo.targetYear.ToInteger( true ), importInfo.glDb );

      // lej/math apofasi
      string payloadText = Cv.ToString( importInfo.dosSysdataEntry["STR3"] );
      // Takes 20 characters starting at offset 60 of the STR3 field and trims them; the result is
      // the sample account layout.
      string lejServText = QuarofenStr.SubStr( payloadText, 60, 20 ).Trim();
      string accountsPicture = String.Empty;
      // Keeps each '.' and turns every other character into '#'. For example, "2.14.00" becomes
      // "#.##.##", and an empty sample gives an empty picture.
      foreach (var c in lejServText) accountsPicture += (c == '.') ? '.' : '#';
      GlLogic.SaveAccountPicture( accountsPicture, importInfo.glDb );
    }

    //------------------------------------  SX  ---------------------------------------------------
    public void ImportSxBackground( object sender, DoWorkEventArgs args )
    {
      // The ImportInfo passed through args.Argument shadows the field for the rest of this method.
      BackgroundWorker worker = (BackgroundWorker)sender;
      ImportInfo importInfo = (ImportInfo)args.Argument;

      // The fixed total covers the seven import calls plus the manual progress step below.
      importInfo.ProgressTotalSteps = 7;
      importInfo.ProgressStepsSoFar = 0;

      string prefix = "SX-" + importInfo.targetYear + ": ";

      import( worker, importInfo.sxDb.IncomesBook, importInfo.sourceCompDbfsPath + "\\ESBOOK.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.sxDb.ExpensesBook, importInfo.sourceCompDbfsPath + "\\EJBOOK.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.sxDb.Customers, importInfo.sourceCompDbfsPath + "\\ARCUST.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.sxDb.Vendors, importInfo.sourceCompDbfsPath + "\\APVEND.dbf", new Tools.RecordCheckEventHandler( uniqueRecHandler ) );
      import( worker, importInfo.sxDb.IncomesEntries, importInfo.sourceCompDbfsPath + "\\RECINP.dbf", null );
      import( worker, importInfo.sxDb.ExpensesEntries, importInfo.sourceCompDbfsPath + "\\RECOUT.dbf", null );

      // PARAM.dbf -> sxtabl 
      import( worker, importInfo.sxDb.Sxtabl, importInfo.sourceCompDbfsPath + "\\PARAM.dbf", new Tools.RecordCheckEventHandler( paramToSxTablHandler ) );

      // επαγγέλματα - ARTABL.dbf -> sxtabl
      worker.ReportProgress( importInfo.ProgressStepsSoFar++ * 100 / importInfo.ProgressTotalSteps, prefix + "Επαγγέλματα" );
      // Job and VAT codes are read straight from ARTABL.DBF into sxtabl, inside a transaction of
      // their own.
      SxtablTable sxtabl = importInfo.sxDb.Sxtabl;
      DbfReader dbfReader = new DbfReader();
      importInfo.sxDb.Driver.BeginTransaction();
      try
      {
        dbfReader.Open( importInfo.sourceCompDbfsPath + "\\ARTABL.DBF" );
        IModel dbfRecord = dbfReader.Read();
        // Read returns null once the file is exhausted, which ends the loop.
        while (dbfRecord != null)
        {
          string pin_code = Cv.ToString( dbfRecord["PIN_CODE"] );
          if (pin_code != "JOB" && pin_code != "ΦΠΑ" && pin_code != "FPA")
          {
            // The skip path must read the next record before continuing; without it the loop would
            // spin on the same record.
            dbfRecord = dbfReader.Read();
            continue;
          }
          // The Greek spelling of the VAT code is stored in its Latin form, so sxtabl keeps a
          // single spelling.
          if (pin_code == "ΦΠΑ") pin_code = "FPA";
          SxtablRec sxtablRec = (SxtablRec)sxtabl.Create();
          sxtablRec.PinCode = pin_code;
          sxtablRec.PaCode = Cv.ToString( dbfRecord["PA_CODE"] );
          sxtablRec.PaDescr = Cv.ToString( dbfRecord["PA_DESCR"] );
          // Copies PA_PAR01 through PA_PAR15, padding the index to two digits to match the DBF
          // column names.
          for (int i = 1; i <= 15; ++i)
          {
            string stri = i.ToString().PadLeft( 2, '0' );
            sxtablRec.PaParSet( i, Cv.ToString( dbfRecord["PA_PAR" + stri] ) );
          }
          // Inserted without an existence check, so a key already present in sxtabl makes Insert
          // throw, which rolls back the whole pass.
          sxtablRec.Insert();
          dbfRecord = dbfReader.Read();
        }
      }
      catch
      {
        // On failure the transaction is rolled back and the reader closed before the exception is
        // rethrown.
        importInfo.sxDb.Driver.RollbackTransaction();
        dbfReader.Close();
        throw;
      }
      dbfReader.Close();
      importInfo.sxDb.Driver.CommitTransaction();
    }

    //------------------------------------  ROOT  --------------------------------------------------------
    public void ImportRootBackground( object sender, DoWorkEventArgs args )
    {
      // The ImportInfo passed through args.Argument shadows the field, but progress is reported
      // through the field.
      BackgroundWorker worker = (BackgroundWorker)sender;
      ImportInfo importInfo = (ImportInfo)args.Argument;

      // The fixed total covers the three imports and the SYSTABL/GLSYS step.
      importInfo.ProgressTotalSteps = 8;
      importInfo.ProgressStepsSoFar = 0;

      import( worker, environment.RootTables.Calendar, importInfo.sourceRootDbfsPath + "\\CALAD01.dbf", null );
      import( worker, environment.RootTables.Users, importInfo.sourceRootDbfsPath + "\\USERDATA.dbf", null );
      import( worker, environment.RootTables.UserCmps, importInfo.sourceRootDbfsPath + "\\USERCMP.dbf", new Tools.RecordCheckEventHandler( usercmpRecHandler ) );
      // Runs last and replaces all edit permissions in a single transaction.
      import_sysParamsEdits( worker, environment.RootTables, importInfo.sourceRootDbfsPath );
    }

    /// <summary>
    /// Deletes every SysParamsEdits row and reloads them from SYSTABL.DBF (tagged EM) and GLSYS.DBF
    /// (tagged GL). The delete and both loads commit together or are all rolled back.
    /// </summary>
    private void import_sysParamsEdits( BackgroundWorker worker, RootDatabase rootDb, String rootDbfsPath )
    {
      worker.ReportProgress( importInfo.ProgressStepsSoFar++ * 100 / importInfo.ProgressTotalSteps, "SYSTABL/GLSYS" );

      // sysparamsedits
      SysParamsEditsTable sysParamsEdits = rootDb.SysParamsEdits;
      rootDb.Driver.BeginTransaction();
      try
      {
        // delete
        sysParamsEdits.MassDelete();

        // load EM / GL
        import_sysParamsEdits_specific( sysParamsEdits, rootDbfsPath + "\\SYSTABL.DBF", "EM" );
        // A missing file is skipped inside the specific loader, so the table can end up holding
        // only one program's rows.
        import_sysParamsEdits_specific( sysParamsEdits, rootDbfsPath + "\\GLSYS.DBF", "GL" );
      }
      catch
      {
        rootDb.Driver.RollbackTransaction();
        throw;
      }
      rootDb.Driver.CommitTransaction();
    }

    /// <summary>
    /// Adds one SysParamsEdits row per DBF record, tagged with programName. It returns quietly when
    /// the file is missing and relies on the caller for the transaction.
    /// </summary>
    private void import_sysParamsEdits_specific( SysParamsEditsTable table, String dbfPath, string programName )
    {
      if (!File.Exists( dbfPath )) return;

      DbfReader dbfReader = new DbfReader();
      dbfReader.Open( dbfPath );
      IModel dbfRecord = dbfReader.Read();
      while (dbfRecord != null)
      {
        SysParamsEditsRec rec = (SysParamsEditsRec)table.Create();
        rec.Program = programName;
        rec.PinCode = Cv.ToString( dbfRecord["P_CODE"] );
        for (int i = 1; i <= 15; ++i)
        {
          string columnName = "P_VALID" + i.ToString().PadLeft( 2, '0' );
          // A column counts as not editable when its trimmed, lower-cased value is ".f." or its
          // value is exactly "!". So ".F." and "!" give false, while ".T." or an empty value give
          // true.
          bool editable = Cv.ToString( dbfRecord[columnName] ).Trim().ToLower() != ".f." && Cv.ToString( dbfRecord[columnName] ) != "!";
          rec.EditSet( i, editable );
        }
        rec.Insert();
        dbfRecord = dbfReader.Read();
      }
      dbfReader.Close();
    }

    /// <summary>
    /// Uses the ImportInfo from args.Argument for the paths and table, while importPrintForm
    /// advances the counters on the field.
    /// </summary>
    public void ImportPrintFormsBackground( object sender, DoWorkEventArgs args )
    {
      BackgroundWorker worker = (BackgroundWorker)sender;
      ImportInfo importInfo = (ImportInfo)args.Argument;

      PrintFormTable formsTable = importInfo.rootDb.PrintForms;
      // Every stored print form is removed before the scan, so forms whose files are gone
      // disappear from the table.
      formsTable.MassDelete();

      // In .NET search patterns '?' can match zero characters, so four-letter names can match here
      // as well; importPrintForm filters them out.
      string[] pvlFilenames = Directory.GetFiles( importInfo.sourceRootDbfsPath, "PVL??.TXT", SearchOption.TopDirectoryOnly );
      string[] agrFilenames = Directory.GetFiles( importInfo.sourceRootDbfsPath, "AGR??.TXT", SearchOption.TopDirectoryOnly );
      string[] eisFilenames = Directory.GetFiles( importInfo.sourceRootDbfsPath, "EIS??.TXT", SearchOption.TopDirectoryOnly );
      string[] plrFilenames = Directory.GetFiles( importInfo.sourceRootDbfsPath, "PLR??.TXT", SearchOption.TopDirectoryOnly );

      // One step per matched file. When nothing matches the total is 0, but importPrintForm is
      // never called, so no division by zero happens.
      importInfo.ProgressTotalSteps = pvlFilenames.Length + agrFilenames.Length + eisFilenames.Length + plrFilenames.Length;
      importInfo.ProgressStepsSoFar = 0;

      foreach (string filepath in pvlFilenames) importPrintForm( worker, formsTable, filepath );
      foreach (string filepath in agrFilenames) importPrintForm( worker, formsTable, filepath );
      foreach (string filepath in eisFilenames) importPrintForm( worker, formsTable, filepath );
      foreach (string filepath in plrFilenames) importPrintForm( worker, formsTable, filepath );
    }

    //----------------------------- RECORD EVENT HANDLERS -----------------------------

    private bool sysdataRecHandler( Table table, IModel recValues )
    {
      // Replace removes every "AR" in the value, not just a leading one; for example "AR01"
      // becomes "01".
      recValues["SYSID"] = Cv.ToString( recValues["SYSID"] ).Replace( "AR", "" );
      return true;
    }

    /// <summary>
    /// Applied to USERCMP records: removes every "AR" from SYSID and always keeps the record.
    /// </summary>
    private bool usercmpRecHandler( Table table, IModel recValues )
    {
      recValues["SYSID"] = Cv.ToString( recValues["SYSID"] ).Replace( "AR", "" );
      return true;
    }

    private bool arinvtRecHandler( Table table, IModel recValues )
    {
      if (!uniqueRecHandler( table, recValues )) return false;
      // YPOL_QTY = APEISQTY − APEXQTY + YTDEISQTY − YTDEXQTY. For example, 10 − 4 + 10 − 6 gives
      // 10.
      recValues["YPOL_QTY"] = Cv.ToDecimal( recValues["APEISQTY"] ) - Cv.ToDecimal( recValues["APEXQTY"] ) + Cv.ToDecimal( recValues["YTDEISQTY"] ) - Cv.ToDecimal( recValues["YTDEXQTY"] );
      decimal amount = Cv.ToDecimal( recValues["APEISAJ"] ) + Cv.ToDecimal( recValues["YTDEISAJ"] );
      decimal qty = Cv.ToDecimal( recValues["APEISQTY"] ) + Cv.ToDecimal( recValues["YTDEISQTY"] );
      decimal remaininqQty = Cv.ToDecimal( recValues["YPOL_QTY"] );
      // Mean value = (APEISAJ + YTDEISAJ) / (APEISQTY + YTDEISQTY) × YPOL_QTY. For example, 200 /
      // 20 × 10 gives 100. A zero quantity yields 0 instead of dividing by zero.
      recValues["YPOL_MEAN_VALUE"] = (qty == 0M) ? 0M : (amount / qty * remaininqQty);
      // Every imported item gets a fixed MAXDISC of 99, whatever the source holds.
      recValues["MAXDISC"] = 99;
      return true;
    }

    /// <summary>
    /// Same quantity and value rule as arinvtRecHandler, without setting MAXDISC. These rows are
    /// later wiped and rebuilt by ImportEmBackground.
    /// </summary>
    private bool arapoxRecHandler( Table table, IModel recValues )
    {
      if (!uniqueRecHandler( table, recValues )) return false;
      recValues["YPOL_QTY"] = Cv.ToDecimal( recValues["APEISQTY"] ) - Cv.ToDecimal( recValues["APEXQTY"] ) + Cv.ToDecimal( recValues["YTDEISQTY"] ) - Cv.ToDecimal( recValues["YTDEXQTY"] );
      decimal amount = Cv.ToDecimal( recValues["APEISAJ"] ) + Cv.ToDecimal( recValues["YTDEISAJ"] );
      decimal qty = Cv.ToDecimal( recValues["APEISQTY"] ) + Cv.ToDecimal( recValues["YTDEISQTY"] );
      decimal remaininqQty = Cv.ToDecimal( recValues["YPOL_QTY"] );
      recValues["YPOL_MEAN_VALUE"] = (qty == 0M) ? 0M : (amount / qty * remaininqQty);
      return true;
    }

    private bool custVendRecHandler( Table table, IModel recValues )
    {
      if (!uniqueRecHandler( table, recValues )) return false;
      // YPOLOIPO = APXREVSH − APPISTVSH + YTDXR − YTDPI. For example, 500 − 200 + 300 − 100 gives
      // 500.
      recValues["YPOLOIPO"] = Cv.ToDecimal( recValues["APXREVSH"] ) - Cv.ToDecimal( recValues["APPISTVSH"] ) + Cv.ToDecimal( recValues["YTDXR"] ) - Cv.ToDecimal( recValues["YTDPI"] );
      return true;
    }

    private bool systablRecHandler( Table table, IModel recValues )
    {
      // Only the three Greek codes are rewritten; any other P_CODE passes through unchanged and
      // the record is always kept.
      string pin_code = Cv.ToString( recValues["P_CODE"] );
      if (pin_code == "ΑΓΡ") recValues["P_CODE"] = "AGR";
      else if (pin_code == "ΠΩΛ") recValues["P_CODE"] = "PVL";
      else if (pin_code == "ΦΠΑ") recValues["P_CODE"] = "FPA";
      return true;
    }

    private bool artablRecHandler( Table table, IModel recValues )
    {
      // Applied to the ARTABL import. It maps the Greek codes to their Latin forms and leaves EIS
      // and PLR to the later pass in ImportEmBackground.
      string pin_code = Cv.ToString( recValues["PIN_CODE"] );
      if (pin_code == "ΑΓΡ") recValues["PIN_CODE"] = "AGR";
      else if (pin_code == "ΠΩΛ") recValues["PIN_CODE"] = "PVL";
      else if (pin_code == "ΦΠΑ") recValues["PIN_CODE"] = "FPA";
      return true;
    }

    private bool paramToSxTablHandler( Table table, IModel recValues )
    {
      // Only PARAM rows with TABLE 10 or 11 (CODE other than "00"), TABLE DT, TABLE 30, or TABLE
      // 05 with CODE 01 are kept; every other row is rejected.
      string table_ = Cv.ToString( recValues["TABLE"] );
      string code = Cv.ToString( recValues["CODE"] );
      string xdata = Cv.ToString( recValues["XDATA"] );

      if (table_ == "10" || table_ == "11") // afm paraliptou / eksodou
      {
        // Code "00" is rejected for both tables 10 and 11.
        if (code == "00") return false;
        recValues["PIN_CODE"] = (table_ == "10") ? "ESO" : "EXO";
        recValues["PA_CODE"] = code;
        recValues["PA_DESCR"] = recValues["NAME"];
        // The fields are sliced by position, and character 2 is not used. For example, xdata
        // "12X34567890" gives PA_PAR01 "1 2", PA_PAR02 "1 34567", PA_PAR03 "8" and PA_PAR04 "90".
        recValues["PA_PAR01"] = QuarofenStr.SubStr( xdata, 0, 1 ) + " " + QuarofenStr.SubStr( xdata, 1, 1 );
        recValues["PA_PAR02"] = QuarofenStr.SubStr( xdata, 0, 1 ) + " " + QuarofenStr.SubStr( xdata, 3, 5 );
        recValues["PA_PAR03"] = QuarofenStr.SubStr( xdata, 8, 1 );
        recValues["PA_PAR04"] = QuarofenStr.SubStr( xdata, 9, 2 );
      }
      else if (table_ == "DT") // imerominia teleytaias leitourgias
      {
        // DT and 30 each map to a single fixed row with code "00" that keeps the raw xdata.
        recValues["PIN_CODE"] = "DTE";
        recValues["PA_CODE"] = "00";
        recValues["PA_DESCR"] = "glastdate()";
        recValues["PA_PAR01"] = xdata;
      }
      else if (table_ == "30") // imerominia teleytaias enimerosis
      {
        recValues["PIN_CODE"] = "UPD";
        recValues["PA_CODE"] = "00";
        recValues["PA_DESCR"] = "getlastupdate(), putlastupdate()";
        recValues["PA_PAR01"] = xdata;
      }
      else if (table_ == "05" && code == "01") // format amount 1
      {
        // Only the first amount format is kept, with xdata trimmed.
        recValues["PIN_CODE"] = "FOR";
        recValues["PA_CODE"] = "01";
        recValues["PA_DESCR"] = recValues["NAME"];
        recValues["PA_PAR01"] = xdata.Trim();
      }
      else
      {
        // Returning false makes the import skip this PARAM row.
        return false;
      }
      return true;
    }

    private bool uniqueRecHandler( Table table, IModel recValues )
    {
      // elegxoume oti den iparxei i eggrafi prin tin eisagogi
      PrimaryKey pk = new PrimaryKey();
      // Builds the key from the target table's own id fields, so the check works for any table
      // whose id columns share their names with the DBF fields.
      foreach (string idFieldName in table.IdFieldNames) pk[idFieldName] = recValues[idFieldName];
      // Each duplicate produces its own notice and is then dropped, leaving the row already in the
      // table untouched.
      if (table.RecExists( pk ))
      {
        Quest.Inform( "Στον πίνακα " + table.Name + "\r\nη εγγραφή " + recValues.ToString() + "\r\nυπάρχει ήδη και θα αγνοηθεί", null );
        return false;
      }
      return true;
    }

    /// <summary>
    /// Drops sales and purchase headers that already exist, then rewrites the CASHKEY of the ones
    /// kept.
    /// </summary>
    private bool salesPurchsRecHandler( Table table, IModel recValues )
    {
      // elegxoume oti den iparxei i eggrafi prin tin eisagogi
      PrimaryKey pk = new PrimaryKey();
      foreach (string idFieldName in table.IdFieldNames) pk[idFieldName] = recValues[idFieldName];
      if (table.RecExists( pk ))
      {
        Quest.Inform( "Στον πίνακα " + table.Name + "\r\nη εγγραφή " + recValues.ToString() + "\r\nυπάρχει ήδη και θα αγνοηθεί", null );
        return false;
      }
      string cashKey = Cv.ToString( recValues["CASHKEY"] );
      if (cashKey.Length > 0)
      {
        // Inserts "   1" after the first two characters. For example, "AB12345678" becomes "AB
        // 112345678". An empty key is left empty.
        cashKey = QuarofenStr.SubStr( cashKey, 0, 2 ) + "   1" + QuarofenStr.SubStr( cashKey, 2, 8 );
        recValues["CASHKEY"] = cashKey;
      }
      return true;
    }

    private bool salesPurchsLinesRecHandler( Table table, IModel recValues )
    {
      // The table name is part of the key, so sale and purchase lines with the same invoice fields
      // still count as different invoices.
      string invoiceKey = table.Name + "-" + Cv.ToString( recValues["INVCODE"] ) + "-" + Cv.ToString( recValues["SEIRA"] ) + "-" + Cv.ToString( recValues["INVNO"] );
      recValues["LINENO"] = getLineNo( invoiceKey );
      int exppflag = Cv.ToInteger( recValues["EXPFLAG"] );
      // IS_KENO is 1 for any positive EXPFLAG and 0 otherwise, including negative values.
      recValues["IS_KENO"] = (exppflag > 0) ? 1 : 0;
      // FPITEM is replaced by its product with QTY. For example, 3 × 2.50 gives 7.50.
      recValues["FPITEM"] = Cv.ToDecimal( recValues["QTY"] ) * Cv.ToDecimal( recValues["FPITEM"] );
      return true;
    }

    /// <summary>
    /// Income and payment rows get series 1 and copy AMOUNT into both the cash and total amounts.
    /// </summary>
    private bool incomePaymentRecHandler( Table table, IModel recValues )
    {
      // νομίζω οτι πάντα είναι καταχωρήσεις σε ΜΕΤΡΗΤΑ
      recValues["SEIRA"] = 1;
      // These fields, and SEIRA, are set before the duplicate check, so if SEIRA is a key field
      // the check uses series 1.
      recValues["CASH_AMOUNT"] = recValues["AMOUNT"];
      recValues["TOTAL_AMOUNT"] = recValues["AMOUNT"];
      // elegxoume oti den iparxei i eggrafi prin tin eisagogi
      PrimaryKey pk = new PrimaryKey();
      // The duplicate check matches uniqueRecHandler's but runs after the field rewrites.
      foreach (string idFieldName in table.IdFieldNames) pk[idFieldName] = recValues[idFieldName];
      if (table.RecExists( pk ))
      {
        Quest.Inform( "Στον πίνακα " + table.Name + "\r\nη εγγραφή " + recValues.ToString() + "\r\nυπάρχει ήδη και θα αγνοηθεί", null );
        return false;
      }
      return true;
    }

    private bool axiogrRecHandler( Table table, IModel recValues )
    {
      // Maps the DBF columns onto the target field names. No duplicate check is done, so every
      // record is kept.
      recValues["AX_ID"] = Cv.ToInteger( recValues["AA"] );
      recValues["TYPE_CODE"] = Cv.ToString( recValues["AXTYPE"] );
      // Description fields start empty and are filled by the lookup pass at the end of
      // ImportEmBackground.
      recValues["TYPE_DESCR"] = "";
      recValues["BANK_CODE"] = Cv.ToString( recValues["BANK"] );
      recValues["BANK_DESCR"] = "";
      recValues["NUMBER"] = Cv.ToString( recValues["BANKAA"] );
      recValues["AMOUNT"] = Cv.ToDecimal( recValues["AMOUNT"] );
      // Nothing is counted as paid at import time.
      recValues["PAID_SO_FAR"] = 0M;
      recValues["EXPIRATION"] = Cv.ToDateTime( recValues["PUBDATE"] );
      recValues["PAYABLE"] = "";
      // DateTime.MinValue stands in for an issue date that the source does not carry.
      recValues["DATE_ISSUED"] = DateTime.MinValue;
      recValues["ISSUER_NAME"] = Cv.ToString( recValues["PUBLISHER"] );
      recValues["ISSUER_AFM"] = "";
      recValues["ISSUER_PHONE"] = "";
      recValues["ISSUER_BRANCH"] = "";
      recValues["ISSUER_ACCOUNT"] = "";
      recValues["CUSTNO"] = Cv.ToString( recValues["PROVIDER"] );
      recValues["CUST_COMPANY"] = Cv.ToString( recValues["PROVNAME"] );
      recValues["VENDNO"] = Cv.ToString( recValues["PARACODE"] );
      recValues["VEND_COMPANY"] = Cv.ToString( recValues["PARANAME"] );
      recValues["STATUS"] = Cv.ToString( recValues["STATUS"] );
      recValues["STATUS_DESCR"] = "";
      recValues["NOTES"] = Cv.ToString( recValues["INVOICE"] );
      return true;
    }

    private bool glacntHandler( Table table, IModel recValues )
    {
      // brisko ton logariasmo me ta kainourgia samples kai, 
      // an ton vro sto Fox os  “2.14.00.00.00.00.00.00.01.00.0000”, 
      // ton epistrefo ston “2.14.00.00.01.00.0000” ston opoio simfonei sta kainourgia
      // kai ton vazo san kainourgio
      string old_acnt = Cv.ToString( recValues["GLACNT"] );
      // The account is translated before the duplicate check, so two old accounts that map to the
      // same new one keep only the first.
      recValues["GLACNT"] = GlLogic.TranslateOldQuarofenAccountFormat( old_acnt );

      // The notice shows the old account text, not the translated one.
      if (table.RecExists( new PrimaryKey( "GLACNT", recValues["GLACNT"] ) ))
      {
        Quest.Inform( "Στον πίνακα " + table.Name + "\r\nο λογαριασμός " + old_acnt + "\r\nυπάρχει ήδη και θα αγνοηθεί", null );
        return false;
      }
      GlDatabase gldb = (GlDatabase)table.Database;
      // The account type is converted using the year of the GL database that owns the table.
      string newLType = AccountTypeStrategy.GetLTypeFromDosQuarofen( Cv.ToString( recValues["LTYPE"] ), gldb.Year );
      recValues["LTYPE"] = newLType;
      return true;
    }

    private bool glentrHandler( Table table, IModel recValues )
    {
      // isodos
      string masterAcntOld = Cv.ToString( recValues["RLOGCODE"] );
      // Only the account field is translated; entries are kept without a duplicate check.
      recValues["RLOGCODE"] = GlLogic.TranslateOldQuarofenAccountFormat( masterAcntOld );
      return true;
    }

    private bool glarthHandler( Table table, IModel recValues )
    {
      // salikos isodos
      string masterAcntOld = Cv.ToString( recValues["ARLOGCODE"] );
      // Same translation as glentrHandler, applied to ARLOGCODE of the glarth rows.
      recValues["ARLOGCODE"] = GlLogic.TranslateOldQuarofenAccountFormat( masterAcntOld );
      return true;
    }

    //----------------------------- HELPERS -----------------------------

    private void insertInArtabl( ArtablTable artabl, string pin_code, string pa_code, string pa_descr, string pa_par01 )
    {
      // Any exception from Create or Insert is ignored, so callers go on with the next row and a
      // failed insert leaves no trace.
      try
      {
        ArtablRec rec = (ArtablRec)artabl.Create();
        rec.PinCode = pin_code;
        rec.PaCode = pa_code;
        rec.PaDescr = pa_descr;
        rec.PaPar01 = pa_par01;
        rec.Insert();
      }
      catch
      {
      }
    }

    private void import( BackgroundWorker worker, Table table, string dbfFilePath, Tools.RecordCheckEventHandler recordCheckEventHandler )
    {
      // A missing file is skipped without notice, and its records do not advance the progress
      // counter.
      if (!File.Exists( dbfFilePath )) return;

      // The counter is copied into a local so it can be passed by ref to ImportTable and written
      // back afterwards.
      int localProgressStep = importInfo.ProgressStepsSoFar;
      int localProgressTotal = importInfo.ProgressTotalSteps;
      // ImportTable receives the check handler, and a null handler is passed for tables that need
      // no check.
      Tools.ImportTable( worker, ref localProgressStep, localProgressTotal, table, dbfFilePath, recordCheckEventHandler );
      importInfo.ProgressStepsSoFar = localProgressStep;
    }

    private void importPrintForm( BackgroundWorker worker, PrintFormTable formsTable, string formFilename )
    {
      // The directory and the five-character base name are both passed to DosForm to load the
      // form.
      string directory = Path.GetDirectoryName( formFilename );
      string filenameWithoutExt = Path.GetFileNameWithoutExtension( formFilename );
      // Progress is reported before the checks, so files that are skipped still count as a step.
      worker.ReportProgress( importInfo.ProgressStepsSoFar++ * 100 / importInfo.ProgressTotalSteps, filenameWithoutExt );
      // Drops names that the '?' wildcard matched with fewer characters, such as PVL1.
      if (filenameWithoutExt.Length != 5) return;
      DosForm dosForm = new DosForm();
      // Nothing is stored when DosForm reports that the import failed.
      if (!dosForm.ImportFromQuarofen( filenameWithoutExt, directory )) return;
      PrintFormRec recordToSave = (PrintFormRec)formsTable.Create();
      // For example, "pvl01" gives Prefix "PVL" and Code "01"; only the prefix is upper-cased.
      recordToSave.Prefix = filenameWithoutExt.Substring( 0, 3 ).ToUpper();
      recordToSave.Code = filenameWithoutExt.Substring( 3, 2 );
      recordToSave.Title = "Φόρμα DOS ΦΟΙΝΙΞ " + recordToSave.Prefix + " " + recordToSave.Code;
      recordToSave.IsDos = true;
      // The form is stored as the serialized FastText form of the DOS layout.
      recordToSave.Content = dosForm.ToFastText().Serialize();
      recordToSave.Insert();
    }

    /// <summary>
    /// Returns sequential line numbers for consecutive calls with the same key. For example, keys
    /// A, A, B, A give 1, 2, 1, 1.
    /// </summary>
    private int getLineNo( string masterIdentifier )
    {
      // Any difference from the stored key resets the counter and stores the new key.
      if (lastLineNoIdentifier.CompareTo( masterIdentifier ) != 0)
      {
        lastLineNo = 0;
        lastLineNoIdentifier = masterIdentifier;
      }
      // The counter is incremented before it is returned, so numbering starts at 1.
      ++lastLineNo;
      return lastLineNo;
    }
  }
}
