namespace Em.Artabl.Records
{
  using System.Collections.Generic;
  using EvriRio;

	/// <summary>
	/// Εγγραφή στον πίνακα ΑΠΟΘΗΚΕΣ
	/// </summary>
  class WarehouseArtablRec : ArtablRec
  {
    public WarehouseArtablRec(Table table)
      : base(table)
    { }

    /// <summary>
    /// Διεύθυνση Αποθήκης
    /// </summary>
    public string Address1 { get { return strField("PA_PAR01"); } }

    /// <summary>
    /// Διεύθυνση Αποθήκης 2
    /// </summary>
    public string Address2 { get { return strField("PA_PAR02"); } }

    /// <summary>
    /// Περιοχή Αποθήκης
    /// </summary>
    public string Area { get { return strField("PA_PAR03"); } }

    /// <summary>
    /// Πόλη Αποθήκης
    /// </summary>
    public string City { get { return strField("PA_PAR04"); } }

    /// <summary>
    /// Τ.Κ. Αποθήκης
    /// </summary>
    public string Zip { get { return strField("PA_PAR05"); } }

    /// <summary>
    /// Α.Φ.Μ. Αποθήκης
    /// </summary>
    public string Afm { get { return strField("PA_PAR06"); } }

    /// <summary>
    /// Δ.Ο.Υ. Αποθήκης
    /// </summary>
    public string Doy { get { return strField("PA_PAR07"); } }

    /// <summary>
    /// Τηλέφωνο 1 Αποθήκης
    /// </summary>
    public string Phone1 { get { return strField("PA_PAR08"); } }

    /// <summary>
    /// Τηλέφωνο 2 Αποθήκης
    /// </summary>
    public string Phone2 { get { return strField("PA_PAR09"); } }

    /// <summary>
    /// Όνομα Υπεύθυνου
    /// </summary>
    public string Contact { get { return strField("PA_PAR10"); } }

    /// <summary>
    /// Returns false when the database reports that the code cannot change. It then fills msg with
    /// the captions of the tables that block the change.
    /// </summary>
    public bool CanChangeCode(ref string msg)
    {
      List<Table> tables = new List<Table>();
      // CanChangeCode fills the tables list, and that list is used only to build the message.
      if (!table.Database.CanChangeCode(this, PaCode, tables))
      {
        // The message lists blocking tables by caption, joined with ", ".
        List<string> l = tables.ConvertAll<string>(t => t.Caption);
        msg = "Ο κωδικός δεν μπορεί να αλλάξει γιατί ο αποθηκευτικός χώρος έχει κινήσεις"
          + "\r\n\r\n(Πίνακες " + string.Join(", ", l) + ")";
        return false;
      }
      return true;
    }

    /// <summary>
    /// Renames the code in every warehouse row that shares the old code, then in this record, then
    /// in dependent tables.
    /// </summary>
    public void ChangeCode(string newCode)
    {
      // Όλες οι αποθήκες του κωδικού
      string oldCode = PaCode;
      // The filter is limited to warehouse rows, so other reference records with the same PA_CODE
      // are not touched. Both codes go through FormatString before being added to the SQL.
      Table.MassUpdate("PA_CODE = " + table.Database.Driver.FormatString(newCode),
        ((EmDatabase)table.Database).Artabl.Warehouses.GetSqlFilter() +
        " AND PA_CODE = " + table.Database.Driver.FormatString(oldCode));
      // Τρέχουσα αποθήκη
      PaCode = newCode;
      // The old code is captured before PaCode is overwritten, because the cascade needs both
      // codes.
      table.Database.CascadeChangeCode(this, oldCode, newCode);
    }
  }
}
