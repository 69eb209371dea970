/*
 * Wraps one transaction line record as a model, copying its date, codes, number, description,
 * quantity, price, line discount and extended price into named fields. It also derives a TXN label
 * and a final unit price. It reads the matching invoice header from armast for sales or apmast
 * otherwise, and takes PERSON_DISC from it. The constructor runs parse once. GetPrimaryKey later
 * rebuilds the line's key from the stored record's table.
 */
using System;
using EvriRio;

namespace Em
{
  // helper class for the FindLastTxn query
  internal class FindLastTxnEntry : ModelBase
  {
    /// <summary>
    /// Kept so GetPrimaryKey can read the table's id field names after parsing.
    /// </summary>
    protected Record record;

    public FindLastTxnEntry(Record record, bool isSales)
    {
      this.parse(record, isSales);
    }

    /// <summary>
    /// Key names come from the record's table, but the values are read from this entry's own
    /// fields, not directly from the record.
    /// </summary>
    public PrimaryKey GetPrimaryKey()
    {
      PrimaryKey pk = new PrimaryKey();
      foreach (string fieldName in record.Table.IdFieldNames)
        pk[fieldName] = this[fieldName];
      return pk;
    }

    private void parse(Record record,  bool isSales)
    {
      this.record = record;

      this.setField("INVDTE", Cv.ToDateTime(record["INVDTE"]) );
      this.setField("INVCODE", Cv.ToString(record["INVCODE"]) );
      this.setField("SEIRA", Cv.ToInteger(record["SEIRA"]) );
      this.setField("INVNO", Cv.ToInteger(record["INVNO"]) );
      // Must follow the INVCODE, SEIRA and INVNO assignments, because it reads them back through
      // the properties. The result is code, series text and number joined by single spaces.
      this.setField("TXN", InvCode + " " + EmLogic.GetSeiraStr(Seira) + " " + InvNo.ToString());
      this.setField("DESCRIP", Cv.ToString(record["DESCRIP"]) );
      this.setField("QTY", Cv.ToDecimal(record["QTY"]) );
      this.setField("PRICE", Cv.ToDecimal(record["PRICE"]) );
      this.setField("LINE_DISC", Cv.ToDecimal(record["DISC"]) );
      // Starts at zero so the field holds a value even when no invoice header is found below.
      this.setField("PERSON_DISC", 0.0M);
      this.setField("EXTPRICE", Cv.ToDecimal(record["EXTPRICE"]));
      // Uses QTY and EXTPRICE already set above. For example, EXTPRICE 50 and QTY 4 give 12.5, and
      // a zero quantity gives 0 instead of dividing.
      this.setField("FINAL_UNIT_PRICE", (Qty == 0.0M) ? 0.0M : (ExtPrice / Qty) );

      // The header key is built from the line's raw INVCODE, SEIRA and INVNO values.
      string tableName = (isSales) ? "armast" : "apmast";
      Table invTable = record.Table.Database.GetTable(tableName);
      PrimaryKey invPk = new PrimaryKey();
      invPk["INVCODE"] = record["INVCODE"];
      invPk["SEIRA"] = record["SEIRA"];
      invPk["INVNO"] = record["INVNO"];
      Record invMast = invTable.LoadRec(invPk);
      if (invMast != null)
        this.setField("PERSON_DISC", Cv.ToDecimal(invMast["DISC"]));
    }

    public Record Record { get { return this.record; } }
    public string InvCode { get { return this.strField("INVCODE"); } }
    public int Seira { get { return this.intField("SEIRA"); } }
    public int InvNo { get { return this.intField("INVNO"); } }

    public string Txn { get { return this.strField("TXN"); } }
    public DateTime InvDate { get { return this.dateField("INVDTE"); } }
    public string Description { get { return this.strField("DESCRIP"); } }
    public decimal Qty { get { return this.decField("QTY"); } }
    public decimal Price { get { return this.decField("PRICE"); } }
    public decimal LineDisc { get { return this.decField("LINE_DISC"); } }
    public decimal PersonDisc { get { return this.decField("PERSON_DISC"); } }
    public decimal ExtPrice { get { return this.decField("EXTPRICE"); } }
    public decimal FinalUnitPrice { get { return this.decField("FINAL_UNIT_PRICE"); } }
  }
}
