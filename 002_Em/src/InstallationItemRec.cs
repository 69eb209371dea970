/*
 * Maps one installation-item row onto typed properties, each reading or writing a fixed column
 * name through the Record base class's strField, intField, decField, dateField and setField. It
 * also exposes the parent installation and the item through the relation names "installation" and
 * "itm". The constructor calls Clear right after the base constructor, so a new instance starts
 * from cleared fields.
 */
using Em.Artabl;
using EvriRio;
using System;

namespace Em {
    /// <summary>
    /// Είδος εγκατάστασης
    /// </summary>
    public class InstallationItemRec : Record {

        /// <summary>
        /// Δημιουργεί ένα καινούριο στιγμιότυπο της κλάσης
        /// </summary>
        public InstallationItemRec(Table table) : base(table) {
            Clear();
        }

        /// <summary>
        /// Επιστρέφει τη σχετική εγκατάσταση
        /// </summary>
        public InstallationRec RelatedInstallation {
            // Casts whatever getRelatedModel returns for "installation". A null result passes
            // through the cast as null, while a model of another type throws InvalidCastException.
            get { return (InstallationRec)getRelatedModel("installation"); }
        }

        /// <summary>
        /// Επιστρέφει το σχετικό είδος
        /// </summary>
        public ItemRec RelatedItem {
            // Same pattern as RelatedInstallation, keyed by the relation name "itm" rather than
            // "item".
            get { return (ItemRec)getRelatedModel("itm"); }
        }

        public string InstNo {
            get { return strField("INSTNO"); }
            set { setField("INSTNO", value); }
        }
        public string Descrip {
            get { return strField("DESCRIP"); }
            set { setField("DESCRIP", value); }
        }
        public int LineNo {
            get { return intField("LINENO"); }
            set { setField("LINENO", value); }
        }
        public string CustNo {
            get { return strField("CUSTNO"); }
            set { setField("CUSTNO", value); }
        }
        public string Item {
            get { return strField("ITEM"); }
            set { setField("ITEM", value); }
        }
        public string ItemDescrip {
            get { return strField("ITEM_DESCRIP"); }
            set { setField("ITEM_DESCRIP", value); }
        }
        public decimal Price {
            get { return decField("PRICE"); }
            set { setField("PRICE", value); }
        }
        public decimal Qty {
            get { return decField("QTY"); }
            set { setField("QTY", value); }
        }
        public decimal Disc {
            get { return decField("DISC"); }
            set { setField("DISC", value); }
        }
        /// <summary>
        /// ExtPrice is its own column. Nothing in this class derives it from Price, Qty and Disc,
        /// so it keeps its stored value when those change.
        /// </summary>
        public decimal ExtPrice {
            get { return decField("EXTPRICE"); }
            set { setField("EXTPRICE", value); }
        }
        public DateTime Start {
            get { return dateField("START"); }
            set { setField("START", value); }
        }
        public DateTime End {
            get { return dateField("END"); }
            set { setField("END", value); }
        }
        public string Reference {
            get { return strField("REFERENCE"); }
            set { setField("REFERENCE", value); }
        }
        public string LotId {
            get { return strField("LOT_ID"); }
            set { setField("LOT_ID", value); }
        }
        /// <summary>
        /// All serial numbers sit in one string column rather than in separate rows. This class
        /// neither splits nor checks them.
        /// </summary>
        public string SerialNumsList {
            get { return strField("SERIALNUMS_LIST"); }
            set { setField("SERIALNUMS_LIST", value); }
        }
        public string Notes {
            get { return strField("NOTES"); }
            set { setField("NOTES", value); }
        }
    }
}
