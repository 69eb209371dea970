/*
 * Typed wrapper for one serial-number row of an item, exposing the item code, description, serial
 * number and reference columns plus the related item.
 */
using System;
using EvriRio;

namespace Em
{
    public class ItemSerialNumRec : ItemTotalsBaseRec
    {
        public ItemSerialNumRec(Table table) : base(table)
        {
            Clear();
        }

        public String Item
        {
            get { return strField("ITEM"); }
            set { setField("ITEM", value); }
        }

        public String Descrip
        {
            get { return strField("DESCRIP"); }
            set { setField("DESCRIP", value); }
        }

        public String SerialNum
        {
            get { return strField("SN"); }
            set { setField("SN", value); }
        }

        public string Reference
        {
            get { return strField("REFERENCE"); }
            set { setField("REFERENCE", value); }
        }

        /// <summary>
        /// Follows the "item" relation that ItemSerialNumsTable declares on ITEM.
        /// </summary>
        public ItemRec RelatedItem
        {
            get { return (ItemRec)getRelatedModel("item"); }
        }
    }
}
