/*
 * Typed row wrapper for the "cortran" correction-line table. Each property reads or writes one
 * named column through the base record's strField, intField, decField, dateField and setField
 * calls. Rows are built by CorrectionLinesTable.Create, and CorrectionRec.onSetLineInheritedFields
 * fills in their key. CorrectionRec.Post then reads values such as Item, LotId, SerialNumsList,
 * Qty, ExtPrice, ApXvros and the three dimension codes from each line.
 */
using System;
using EvriRio;

namespace Em
{
    public class CorrectionLineRec : EvriRio.Record
    {
        #region Constructors..

        public CorrectionLineRec(EvriRio.Table table)
            : base(table)
        {
            // Clear resets the columns right after construction. A line built by
            // CorrectionLinesTable.Create therefore starts empty before the master copies its key
            // into it.
            Clear();
        }
        #endregion Constructors..

        #region Prop..

        /// <summary>
        /// InvCode, Seira, InvNo and LineNo together form the unique pk of cortran. The first three
        /// are also the columns the "mast" relation uses to link the line to its master document.
        /// </summary>
        public string InvCode
        {
            get { return strField("INVCODE"); }
            set { setField("INVCODE", value); }
        }
        public int Seira
        {
            get { return intField("SEIRA"); }
            set { setField("SEIRA", value); }
        }
        public int InvNo
        {
            get { return intField("INVNO"); }
            set { setField("INVNO", value); }
        }
        public int LineNo
        {
            get { return intField("LINENO"); }
            set { setField("LINENO", value); }
        }
        /// <summary>
        /// The property name differs from the column: InvDate maps to INVDTE, and it is copied from
        /// the master when the master sets up a line.
        /// </summary>
        public DateTime InvDate
        {
            get { return dateField("INVDTE"); }
            set { setField("INVDTE", value); }
        }
        public string ApXvros
        {
            get { return strField("APXVROS"); }
            set { setField("APXVROS", value); }
        }

        /// <summary>
        /// Item maps to ITEM. The table's ITEM2 and DESCRIP2 columns have no typed property here.
        /// </summary>
        public string Item
        {
            get { return strField("ITEM"); }
            set { setField("ITEM", value); }
        }
        public string Descrip
        {
            get { return strField("DESCRIP"); }
            set { setField("DESCRIP", value); }
        }
        public decimal Price
        {
            get { return decField("PRICE"); }
            set { setField("PRICE", value); }
        }
        public decimal Qty
        {
            get { return decField("QTY"); }
            set { setField("QTY", value); }
        }
        /// <summary>
        /// QtyConverted is stored in column QTY1. Post reads only Qty, never this value.
        /// </summary>
        public decimal QtyConverted
        {
            get { return decField("QTY1"); }
            set { setField("QTY1", value); }
        }
        public decimal ExtPrice
        {
            get { return decField("EXTPRICE"); }
            set { setField("EXTPRICE", value); }
        }
        public string Reference
        {
            get { return strField("REFERENCE"); }
            set { setField("REFERENCE", value); }
        }
        public string LotId
        {
            get { return strField("LOT_ID"); }
            set { setField("LOT_ID", value); }
        }
        public string SerialNumsList
        {
            get { return strField("SERIALNUMS_LIST"); }
            set { setField("SERIALNUMS_LIST", value); }
        }
        public string Shelf
        {
            get { return strField("SHELF"); }
            set { setField("SHELF", value); }
        }
        public string Notes
        {
            get { return strField("NOTES"); }
            set { setField("NOTES", value); }
        }
        public string DimColor
        {
            get { return strField("DIM_COLOR"); }
            set { setField("DIM_COLOR", value); }
        }
        public string DimSize
        {
            get { return strField("DIM_SIZE"); }
            set { setField("DIM_SIZE", value); }
        }
        public string Dim3D
        {
            get { return strField("DIM_3D"); }
            set { setField("DIM_3D", value); }
        }

        /// <summary>
        /// RelatedItem and RelatedMaster go through the relations named "item" and "mast" declared
        /// in CorrectionLinesTable. Each cast expects the related row to be an ItemRec or a
        /// CorrectionRec respectively.
        /// </summary>
        public ItemRec RelatedItem
        {
            get { return (ItemRec)getRelatedModel("item"); }
        }
        public CorrectionRec RelatedMaster
        {
            get { return (CorrectionRec)getRelatedModel("mast"); }
        }
        #endregion Prop..
    }
}
