/*
 * Carries data from one year's database into the next. PerformYearOperation opens or creates the
 * next year's database, brings its scheme up to date, and hands bgYearOperation to a progress
 * dialog. That worker runs six operations in a fixed order, each in its own transaction on the
 * next year's database through YearOperation.Run. The first failure stops the remaining operations
 * and leaves its message in the worker result, while operations already committed stay in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Sx
{
  public class YearOperationSxBridge : YearOperation
  {
    public YearOperationSxBridge()
    {
      caption = "Γέφυρα";
    }
    protected override void onRun()
    {
      // Every bridge parameter row is inserted as a new record, with no fields cleared.
      copyRecordsBlock(currExecEnv.BridgeParams, nextExecEnv.BridgeParams, string.Empty, new string[] { }, true);
    }
  }

  public class YearOperationBook : YearOperation
  {
    private bool isIncomes;
    public YearOperationBook(bool isIncomes)
    {
      this.isIncomes = isIncomes;
      caption = isIncomes ? "Βιβλίο Εσόδων" : "Βιβλίο Εξόδων";
    }
    protected override void onRun()
    {
      // One class serves both books, and the flag picks the matching table in both databases.
      EvriRio.Table currBook = isIncomes ? currExecEnv.IncomesBook : currExecEnv.ExpensesBook;
      EvriRio.Table nextBook = isIncomes ? nextExecEnv.IncomesBook : nextExecEnv.ExpensesBook;
      copyRecordsBlock(currBook, nextBook, string.Empty, new string[] { }, true);
    }
  }

  public class YearOperationSxtabl : YearOperation
  {
    public YearOperationSxtabl()
    {
      caption = "Παράμετροι";
    }
    protected override void onRun()
    {
      copyRecordsBlock(currExecEnv.Sxtabl, nextExecEnv.Sxtabl, string.Empty, new string[] { }, true);
    }
  }

  public class YearManagerInfo
  {
    public EvriRio.Year CurrYear;
    public EvriRio.Year NextYear;
    // Runtime:
    public SxDatabase Runtime_CurrYearDatabase;
    public SxDatabase Runtime_NextYearDatabase;

    public YearManagerInfo(EvriRio.Year currYear, EvriRio.Year nextYear)
    {
      CurrYear = currYear;
      NextYear = nextYear;
    }

    public bool GetUserOptions(Form ownerForm)
    {
      return true;
    }
  }

  public class YearManager
  {
    public static void PerformYearOperation(SxDatabase database, Form ownerForm, YearManagerInfo info)
    {
      info.Runtime_CurrYearDatabase = database;
      // The next year's database uses the same environment and company id, and only the year
      // differs.
      info.Runtime_NextYearDatabase = new SxDatabase(database.Environment, database.Company.Id, info.NextYear);
      if (!info.Runtime_NextYearDatabase.DatabaseExists())
        info.Runtime_NextYearDatabase.CreateDatabase();
      info.Runtime_NextYearDatabase.OpenDatabase(true);

      // Scheme migration runs before any copying so the next year's tables match what the
      // operations write.
      info.Runtime_NextYearDatabase.MigrateScheme(ownerForm);
      EvriRio.Quest.Progress("Κλείσιμο Έτους", bgYearOperation, info, ownerForm);
    }

    // NOTE: Τρέχει ΣΤΟ BACKGROUND THREAD
    private static void bgYearOperation(object sender, DoWorkEventArgs args)
    {
      BackgroundWorker worker = sender as BackgroundWorker;
      // The argument is the info object that PerformYearOperation hands to Quest.Progress.
      YearManagerInfo info = args.Argument as YearManagerInfo;

      worker.ReportProgress(0, "Ελεγχος αρχείων...");
      List<YearOperation> operations = new List<YearOperation>();
      operations.Add(new YearOperationBook(true));
      operations.Add(new YearOperationBook(false));
      operations.Add(new YearOperationSxtabl());
      operations.Add(new YearOperationCustsVends(true));
      operations.Add(new YearOperationCustsVends(false));
      operations.Add(new YearOperationSxBridge());
      for (int n = 0; n < operations.Count; n++)
      {
        YearOperation o = operations[n];
        // Progress is reported before each step using integer division, so for six operations the
        // values are 0, 16, 33, 50, 66 and 83.
        worker.ReportProgress(n * 100 / operations.Count, o.Caption);
        try
        {
          o.Run(info.Runtime_CurrYearDatabase, info.Runtime_NextYearDatabase, info);
        }
        catch (Exception e)
        {
          // The error text goes into the worker result and the loop breaks, while earlier
          // operations have already committed.
          args.Result = e.Message;
          break;
        }
      }
    }
  }

  public class YearOperationCustsVends : YearOperation
  {
    private bool isCusts;
    public YearOperationCustsVends(bool isCusts)
    {
      this.isCusts = isCusts;
      caption = isCusts ? "Πελάτες" : "Προμηθευτές";
    }
    protected override void onRun()
    {
      transferPersons();
    }

    private void transferPersons()
    {
      string idField = isCusts ? "CUSTNO" : "VENDNO";
      bool insertFlag = false;
      bool updateZapFlag = false;
      EvriRio.Table currPersons = isCusts ? currExecEnv.Customers : currExecEnv.Vendors;
      EvriRio.Table nextPersons = isCusts ? nextExecEnv.Customers : nextExecEnv.Vendors;
      // Persons are walked by identity in idField order, and each one is loaded in full from the
      // current year.
      foreach (EvriRio.PrimaryKey key in currPersons.LoadIdentities(string.Empty, idField))
      {
        SxPersonRec currPerson = (SxPersonRec)currPersons.LoadRec(key);
        SxPersonRec nextPerson = null;
        bool isInsert = false;

        nextPerson = (SxPersonRec)nextPersons.LoadRec(key);
        isInsert = false;
        // A person missing from the next year is created from the current year's values; with
        // insertFlag false as set here, no one is skipped.
        if (nextPerson == null)
        {
          if (insertFlag)
            continue;
          nextPerson = (SxPersonRec)nextPersons.Create();
          nextPerson.LoadValues(currPerson);
          isInsert = true;
        }

        // New persons get ResetApografiAdders; with updateZapFlag false, existing persons are
        // updated exactly as loaded from the next year.
        if (isInsert)
          nextPerson.ResetApografiAdders();
        if (updateZapFlag)
          nextPerson.GetApografiFrom(currPerson);

        if (isInsert)
          nextPerson.Insert();
        else
          nextPerson.Update();
      }
    }
  }

  public class YearOperation
  {
    protected string caption = string.Empty;
    public string Caption
    {
      get { return caption; }
    }
    protected SxDatabase currExecEnv;
    protected SxDatabase nextExecEnv;
    protected YearManagerInfo info;
    public void Run(SxDatabase currYearDataManager, SxDatabase nextYearDataManager, YearManagerInfo info)
    {
      // These fields are set before onRun because subclasses read the databases from them.
      currExecEnv = currYearDataManager;
      nextExecEnv = nextYearDataManager;
      this.info = info;
      try
      {
        // Only the next year's driver gets a transaction, since all writes go there; a failure
        // rolls back this operation alone and is rethrown to bgYearOperation.
        nextYearDataManager.Driver.BeginTransaction();
        onRun();
        nextYearDataManager.Driver.CommitTransaction();
      }
      catch (Exception e)
      {
        nextYearDataManager.Driver.RollbackTransaction();
        throw e;
      }
    }

    protected virtual void onRun()
    {
    }

    /// <summary>
    /// Loads the oldTable rows matching filter and copies each into a new record of newTable. The
    /// listed fields are then set to null, and the record is inserted, or passed to Update when
    /// insert is false.
    /// </summary>
    protected void copyRecordsBlock(EvriRio.Table oldTable, EvriRio.Table newTable, string filter, string[] fieldsToClear, bool insert)
    {
      foreach (EvriRio.Record oldRec in oldTable.LoadMany(filter))
      {
        EvriRio.Record newRec = (EvriRio.Record)newTable.Create();
        newRec.LoadValues(oldRec);
        foreach (string fieldName in fieldsToClear)
          newRec[fieldName] = null;
        if (insert)
          newRec.Insert();
        else
          newRec.Update();
      }
    }
  }

}
