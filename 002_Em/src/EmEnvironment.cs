/*
 * Extends QuarofenEnvironment with the current EmDatabase, a storage code and title, and a fixed
 * list of flag descriptions. Setting EmDatabase raises EmDatabaseChanged and calling SetStorage
 * raises StorageCodeChanged, so listeners can react. Both constructors build the flag list, so
 * Flags is never null after construction.
 */
namespace Em
{
  using System;
  using EvriRio;

  public class EmEnvironment : QuarofenEnvironment
  {
    private EmDatabase emDatabase;
    private string storageCode;
    private string storageTitle;
    private FlagDescriptionsCollection flags;

    public EmEnvironment() : base() 
    {
      this.initFlags();
    }
    
    public EmEnvironment(QuarofenEnvironment other) : base(other) 
    {
      this.initFlags();
    }

    public EmDatabase EmDatabase
    {
      get { return this.emDatabase; }
      set 
      {
        // Raises EmDatabaseChanged only when the new value differs from the current one; assigning
        // the same database again raises nothing.
        if (this.emDatabase != value)
        {
          this.emDatabase = value;
          this.onEmDatabaseChanged();
        }
      }
    }

    protected virtual void onEmDatabaseChanged()
    {
      if (this.EmDatabaseChanged != null)
        this.EmDatabaseChanged(this, EventArgs.Empty);
    }

    public event EventHandler EmDatabaseChanged;

    public string StorageCode { get { return this.storageCode; } }
    public string StorageTitle { get { return this.storageTitle; } }

    /// <summary>
    /// Sets code and title together and always raises StorageCodeChanged, even when both values are
    /// unchanged, since no comparison is made.
    /// </summary>
    public void SetStorage(string code, string title)
    {
      this.storageCode = code;
      this.storageTitle = title;
      this.onStorageCodeChanged();
    }

    protected virtual void onStorageCodeChanged()
    {
      if (this.StorageCodeChanged != null)
        this.StorageCodeChanged(this, EventArgs.Empty);
    }

    public event EventHandler StorageCodeChanged;

    public FlagDescriptionsCollection Flags { get { return this.flags; } }

    /// <summary>
    /// Builds a new collection on each call, so only the entries below exist, kept in the order
    /// they are added. The entries with EmFlags.None, text "-" and -1 sit between groups of real
    /// flags.
    /// </summary>
    private void initFlags()
    {
      this.flags = new FlagDescriptionsCollection();
      Flags.Add(new FlagDescription(EmFlags.DirectPrint, "Αμεση εκτύπωση", 0));
      Flags.Add(new FlagDescription(EmFlags.None, "-", -1));
      Flags.Add(new FlagDescription(EmFlags.CheckStock, "Ελεγχος Στοκ", 2));
      Flags.Add(new FlagDescription(EmFlags.CheckOrderedStock, "Ελεγχος Παραγγελιών", 14));
      Flags.Add(new FlagDescription(EmFlags.CheckLimit, "Ελεγχος Πλαφόν", 3));
      Flags.Add(new FlagDescription(EmFlags.CheckProfit, "Ελεγχος Κέρδους", 4));
      Flags.Add(new FlagDescription(EmFlags.CheckInvoiceLimit, "Ελεγχος Ορίου Τιμολογίων", 17));
      Flags.Add(new FlagDescription(EmFlags.None, "-", -1));
      Flags.Add(new FlagDescription(EmFlags.UsingBarCodeScanner, "BarCode Scanner", 7));
      Flags.Add(new FlagDescription(EmFlags.NavigateToDiscount, "Στήλη έκπτωσης", 8));
      Flags.Add(new FlagDescription(EmFlags.Serial, "Σειριακό", 5));
      Flags.Add(new FlagDescription(EmFlags.None, "-", -1));
      Flags.Add(new FlagDescription(EmFlags.ShowDisc2Columns, "Στήλες εκπτ. 2", 18));
      Flags.Add(new FlagDescription(EmFlags.ShowDiscAmountColumn, "Στήλες ποσού έκπτωσης", 19));
      Flags.Add(new FlagDescription(EmFlags.ShowFpaAmountColumn, "Στήλες ποσού ΦΠΑ", 20));
      Flags.Add(new FlagDescription(EmFlags.ShowRefColumns, "Στήλες αναφοράς", 11));
      Flags.Add(new FlagDescription(EmFlags.ShowWarehouseColumn, "Στήλες αποθηκευτικών χώρων", 21));
      Flags.Add(new FlagDescription(EmFlags.ShowLotColumns, "Στήλες παρτίδων", 12));
      Flags.Add(new FlagDescription(EmFlags.ShowDimensionsColumns, "Στήλες διαστάσεων", 16));
      Flags.Add(new FlagDescription(EmFlags.None, "-", -1));
      Flags.Add(new FlagDescription(EmFlags.ShowComments, "Εμφάνιση σχολίων", 15));
    }
  }
}
