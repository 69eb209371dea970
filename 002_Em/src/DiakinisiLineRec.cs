/*
 * Gives typed access to one line row. Each property reads or writes one named column through the
 * base Record accessors, as a string, int, decimal or date. Two further properties fetch the
 * related item and master models by relation name.
 */
using System;
using EvriRio;

namespace Em
{
    /// <summary>
    /// One line row. Most property names follow their columns, with a few exceptions noted below.
    /// </summary>
    public class DiakinisiLineRec : EvriRio.Record
    {
        public DiakinisiLineRec(EvriRio.Table table)
            : base(table)
        {
            // Records start from the cleared state when built.
            this.Clear();
        }

        /// <summary>
        /// INVCODE, SEIRA, INVNO and LINENO together carry the document code, series, number and
        /// line number as strings and ints.
        /// </summary>
        public string InvCode { get { return base.strField("INVCODE"); } set { base.setField("INVCODE", value); } }
        public int Seira { get { return base.intField("SEIRA"); } set { base.setField("SEIRA", value); } }
        public int InvNo { get { return base.intField("INVNO"); } set { base.setField("INVNO", value); } }
        public int LineNo { get { return base.intField("LINENO"); } set { base.setField("LINENO", value); } }
        /// <summary>
        /// The property InvDate is stored in the column INVDTE.
        /// </summary>
        public DateTime InvDate { get { return base.dateField("INVDTE"); } set { base.setField("INVDTE", value); } }
        public string ApXvros { get { return base.strField("APXVROS"); } set { base.setField("APXVROS", value); } }
        /// <summary>
        /// DiakApXvros is stored in the column DIAKAPX.
        /// </summary>
        public string DiakApXvros { get { return base.strField("DIAKAPX"); } set { base.setField("DIAKAPX", value); } }
        public string SalesMan { get { return base.strField("SALESMN"); } set { base.setField("SALESMN", value); } }
        public string Territory { get { return base.strField("TERR"); } set { base.setField("TERR", value); } }
        public string Dromologio { get { return base.strField("DROM"); } set { base.setField("DROM", value); } }

        public string Item { get { return base.strField("ITEM"); } set { base.setField("ITEM", value); } }
        public string Descrip { get { return base.strField("DESCRIP"); } set { base.setField("DESCRIP", value); } }
        public decimal Price { get { return base.decField("PRICE"); } set { base.setField("PRICE", value); } }
        public decimal Qty { get { return base.decField("QTY"); } set { base.setField("QTY", value); } }
        /// <summary>
        /// QtyConverted is stored in QTY1, a separate decimal column from QTY.
        /// </summary>
        public decimal QtyConverted { get { return base.decField("QTY1"); } set { base.setField("QTY1", value); } }
        public decimal ExtPrice { get { return base.decField("EXTPRICE"); } set { base.setField("EXTPRICE", value); } }
        public string Reference { get { return base.strField("REFERENCE"); } set { base.setField("REFERENCE", value); } }
        public string LotId { get { return base.strField("LOT_ID"); } set { base.setField("LOT_ID", value); } }
        /// <summary>
        /// All the serial numbers are kept in one string column.
        /// </summary>
        public string SerialNumsList { get { return base.strField("SERIALNUMS_LIST"); } set { base.setField("SERIALNUMS_LIST", value); } }
        public string Shelf { get { return base.strField("SHELF"); } set { base.setField("SHELF", value); } }
        public decimal Weight { get { return base.decField("WEIGHT"); } set { base.setField("WEIGHT", value); } }
        public decimal Volume { get { return base.decField("VOLUME"); } set { base.setField("VOLUME", value); } }
        public string Notes { get { return base.strField("NOTES"); } set { base.setField("NOTES", value); } }
        public string DimColor { get { return base.strField("DIM_COLOR"); } set { base.setField("DIM_COLOR", value); } }
        public string DimSize { get { return base.strField("DIM_SIZE"); } set { base.setField("DIM_SIZE", value); } }
        public string Dim3D { get { return base.strField("DIM_3D"); } set { base.setField("DIM_3D", value); } }

        /// <summary>
        /// Fetches the model related by the name "item" and casts it to ItemRec. A model of another
        /// type throws InvalidCastException, while a null passes through as null.
        /// </summary>
        public ItemRec RelatedItem { get { return (ItemRec)base.getRelatedModel("item"); } }
        /// <summary>
        /// Same pattern with the relation name "mast", cast to DiakinisiRec.
        /// </summary>
        public DiakinisiRec RelatedMaster { get { return (DiakinisiRec)base.getRelatedModel("mast"); } }
    }
}
