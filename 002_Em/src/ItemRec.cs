/*
 * Wraps one item row: properties map columns to typed values through the base record's field
 * helpers, and a few derived values come from those fields. Costs and prices are picked from
 * stored amounts, the movement totals inherited from ItemTotalsBaseRec, a zone code or an order
 * quantity. Class discounts and per-customer or per-vendor prices come from related tables. The
 * table event hooks reject a blank or duplicate code, refuse a delete while other tables still
 * reference the code, and recompute the keyboard-neutral search text on every insert and update.
 * CanChangeCode is the check meant to precede ChangeCode, which does not call it.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.XML;
using Em.Artabl.Records;

namespace Em
{
    /// <summary>
    /// Item record; the movement totals used below (ApEisQty, VXondrAj, YpoloipoQty and the rest)
    /// and the AddTotalsFrom and AreTotalsZero helpers come from ItemTotalsBaseRec, which
    /// ItemStorageRec shares.
    /// </summary>
    public class ItemRec : ItemTotalsBaseRec
    {
        public ItemRec(Table table)
            : base(table)
        {
            // Clears the record in the constructor, so a new instance starts from its cleared
            // state before any property is read or set.
            Clear();
        }

        #region Properties

        /// <summary>
        /// Κωδ Είδους (Φ14)
        /// </summary>
        public string Item
        {
            // Like the other plain properties below, this reads and writes one named column of the
            // current row through the base record's typed field helpers.
            get { return strField("ITEM"); }
            set { setField("ITEM", value); }
        }

        /// <summary>
        /// Επωνυμία/Αλλαγή (Φ40)
        /// </summary>
        public string Descrip
        {
            get { return strField("DESCRIP"); }
            set { setField("DESCRIP", value); }
        }

        /// <summary>
        /// Κωδ.Είδους 2
        /// </summary>
        public string Item2
        {
            get { return strField("ITEM2"); }
            set { setField("ITEM2", value); }
        }

        /// <summary>
        /// Επωνυμία 2
        /// </summary>
        public string Descrip2
        {
            get { return strField("DESCRIP2"); }
            set { setField("DESCRIP2", value); }
        }

        /// <summary>
        /// Barcode
        /// </summary>
        public string BarCode
        {
            get { return strField("BARCODE"); }
            set { setField("BARCODE", value); }
        }

        /// <summary>
        /// Διεύθυνση Web
        /// </summary>
        public string WebUrl
        {
            get { return strField("WEB_URL"); }
            set { setField("WEB_URL", value); }
        }

        /// <summary>
        /// Kοινός Kωδικός
        /// </summary>
        public string CommonCode
        {
            get { return strField("COMMON_CODE"); }
            set { setField("COMMON_CODE", value); }
        }

        /// <summary>
        /// Κωδικός για Blanco
        /// </summary>
        public string BlankCode
        {
            get { return strField("BLANK_CODE"); }
            set { setField("BLANK_CODE", value); }
        }

        /// <summary>
        /// Κωδ Intrastat
        /// </summary>
        public string IntrastatCode
        {
            get { return strField("INTRASTAT_CODE"); }
            set { setField("INTRASTAT_CODE", value); }
        }

        /// <summary>
        /// Αναζήτηση Κωδικού από Πληκτρολόγιο Αγγλικής/Ελληνικής
        /// </summary>
        public string KeyboardNeutralSearch
        {
            get { return strField("KB_NEUTRAL_SEARCH"); }
            set { setField("KB_NEUTRAL_SEARCH", value); }
        }

        /// <summary>
        /// Τύπος Είδους
        /// </summary>
        public ItemType ItemType
        {
            get
            {
                // Parses the stored ITEM_TYPE text, passing Normal as the default. A null result
                // also falls back to Normal, so the getter always yields a defined ItemType.
                System.Enum e = UiInfoManager.StringToEnum(typeof(ItemType), strField("ITEM_TYPE"), ItemType.Normal);
                if (e != null) return (ItemType)e;
                return ItemType.Normal;
            }
            set
            {
                // Stores the value in the text form produced by UiInfoManager.EnumToString, which
                // is the form the getter parses back.
                setField("ITEM_TYPE", UiInfoManager.EnumToString(typeof(ItemType), value));
            }
        }

        /// <summary>
        /// Whether the item keeps stock (normal or guarantee type)
        /// </summary>
        public bool IsStockable
        {
            // True only for Normal and Eggyodosia. The ItemType getter runs once for each
            // comparison, so the field may be parsed twice.
            get { return ItemType == ItemType.Normal || ItemType == ItemType.Eggyodosia; }
        }

        /// <summary>
        /// Ποσοστό Επιβάρυνσης
        /// </summary>
        public decimal EpibarPercentage
        {
            get { return decField("EPIBAR_PERCENTAGE"); }
            set { setField("EPIBAR_PERCENTAGE", value); }
        }

        /// <summary>
        /// Κωδικός Κατηγορίας (Φ4)
        /// </summary>
        public string Class
        {
            get { return strField("CLASS"); }
            set { setField("CLASS", value); }
        }

        /// <summary>
        /// Υποκατηγορία
        /// </summary>
        public string Category
        {
            get { return strField("CATEGORY"); }
            set { setField("CATEGORY", value); }
        }

        /// <summary>
        /// Μονάδα Μέτρησης
        /// </summary>
        public string UnitMeasurement
        {
            get { return strField("UNITMS"); }
            set { setField("UNITMS", value); }
        }

        /// <summary>
        /// Κωδικός Συντελεστή ΦΠΑ Αγορών
        /// </summary>
        public string TaxCode1
        {
            get { return strField("TAXCODE"); }
            set { setField("TAXCODE", value); }
        }

        /// <summary>
        /// Κωδικός Συντελεστή ΦΠΑ Πωλήσεων
        /// </summary>
        public string TaxCode2
        {
            get { return strField("TAXCOD2"); }
            set { setField("TAXCOD2", value); }
        }

        /// <summary>
        /// Τιμή Κόστους (Φ11.2)
        /// </summary>
        public decimal Cost
        {
            get { return decField("COST"); }
            set { setField("COST", value); }
        }

        /// <summary>
        /// Total Cost με FIFO
        /// </summary>
        public decimal TotalCostFifo
        {
            get { return decField("TOTALCOSTFIFO"); }
            set { setField("TOTALCOSTFIFO", value); }
        }

        /// <summary>
        /// Υποδειγμένο Κόστος Προμήθειας (Φ11.2)
        /// </summary>
        public decimal SuggestedCost
        {
            get { return decField("SUGG_COST"); }
            set { setField("SUGG_COST", value); }
        }

        /// <summary>
        /// Τιμή Πώλησης 1 (Φ11.2)
        /// </summary>
        public decimal Price
        {
            get { return decField("PRICE"); }
            set { setField("PRICE", value); }
        }

        /// <summary>
        /// Τιμή Πώλησης 2 (Φ11.2)
        /// </summary>
        public decimal Price2
        {
            get { return decField("PRICE2"); }
            set { setField("PRICE2", value); }
        }

        /// <summary>
        /// Τιμή Πώλησης 3 (Φ11.2)
        /// </summary>
        public decimal Price3
        {
            get { return decField("PRICE3"); }
            set { setField("PRICE3", value); }
        }

        /// <summary>
        /// Τιμή Πώλησης 4 (Φ11.2)
        /// </summary>
        public decimal Price4
        {
            get { return decField("PRICE4"); }
            set { setField("PRICE4", value); }
        }

        /// <summary>
        /// Τιμή Πώλησης 5 (Φ11.2)
        /// </summary>
        public decimal Price5
        {
            get { return decField("PRICE5"); }
            set { setField("PRICE5", value); }
        }

        /// <summary>
        /// Τιμή Λιανικής (Φ11.2)
        /// </summary>
        public decimal RetailPrice
        {
            get { return decField("RETAIL_PRICE"); }
            set { setField("RETAIL_PRICE", value); }
        }

        /// <summary>
        /// Τιμή Internet (Φ11.2)
        /// </summary>
        public decimal InternetPrice
        {
            get { return decField("INTERNET_PRICE"); }
            set { setField("INTERNET_PRICE", value); }
        }

        /// <summary>
        /// Όριο Ποσότητας 2 (Φ10.0)
        /// </summary>
        public decimal Level2
        {
            get { return decField("LEVEL2"); }
            set { setField("LEVEL2", value); }
        }

        /// <summary>
        /// Όριο Ποσότητας 3 (Φ10.0)
        /// </summary>
        public decimal Level3
        {
            get { return decField("LEVEL3"); }
            set { setField("LEVEL3", value); }
        }

        /// <summary>
        /// Όριο Ποσότητας 4 (Φ10.0)
        /// </summary>
        public decimal Level4
        {
            get { return decField("LEVEL4"); }
            set { setField("LEVEL4", value); }
        }

        /// <summary>
        /// Όριο Ποσότητας 5 (Φ10.0)
        /// </summary>
        public decimal Level5
        {
            get { return decField("LEVEL5"); }
            set { setField("LEVEL5", value); }
        }

        /// <summary>
        /// Αρχικό Απόθεμα/Μονάδα
        /// </summary>
        public decimal InitialQty
        {
            get { return decField("INITQTY"); }
            set { setField("INITQTY", value); }
        }

        /// <summary>
        /// Ποσοστό Έκπτωσης (Φ8.3)
        /// </summary>
        public decimal DiscountRate
        {
            get { return decField("DISCRATE"); }
            set { setField("DISCRATE", value); }
        }

        /// <summary>
        /// Ποσοστό Έκπτωσης Δεύτερης Γραμμής
        /// </summary>
        public decimal DiscountRate2
        {
            get { return decField("DISCRATE2"); }
            set { setField("DISCRATE2", value); }
        }

        /// <summary>
        /// Μέγιστο Ποσοστό Έκπτωσης (Φ8.3)
        /// </summary>
        public decimal MaxDiscount
        {
            get { return decField("MAXDISC"); }
            set { setField("MAXDISC", value); }
        }

        /// <summary>
        /// Ποσότητα Προσφορών Πελατών (Φ10.0)
        /// </summary>
        public decimal COfferQty
        {
            get { return decField("COFFERQTY"); }
            set { setField("COFFERQTY", value); }
        }

        /// <summary>
        /// Αξία Προσφορών Πελατών (Φ13.2)
        /// </summary>
        public decimal COfferAj
        {
            get { return decField("COFFERAJ"); }
            set { setField("COFFERAJ", value); }
        }

        /// <summary>
        /// Ποσότητα Παραγ. Πελατών (Φ10.0)
        /// </summary>
        public decimal COrderQty
        {
            get { return decField("CORDERQTY"); }
            set { setField("CORDERQTY", value); }
        }

        /// <summary>
        /// Αξία Παραγ. Πελατών (Φ13.2)
        /// </summary>
        public decimal COrderAj
        {
            get { return decField("CORDERAJ"); }
            set { setField("CORDERAJ", value); }
        }

        /// <summary>
        /// Ποσότητα Δελτίων Αποστ. Πελατών (Φ10.0)
        /// </summary>
        public decimal CDelApQty
        {
            get { return decField("CDELAPQTY"); }
            set { setField("CDELAPQTY", value); }
        }

        /// <summary>
        /// Αξία Δελτίων Αποστ. Πελατών (Φ13.2)
        /// </summary>
        public decimal CDelApAj
        {
            get { return decField("CDELAPAJ"); }
            set { setField("CDELAPAJ", value); }
        }

        /// <summary>
        /// Ποσότητα Προσφορών Προμηθευτ. (Φ10.0)
        /// </summary>
        public decimal VOfferQty
        {
            get { return decField("VOFFERQTY"); }
            set { setField("VOFFERQTY", value); }
        }

        /// <summary>
        /// Αξία Προσφορών Προμηθευτ. (Φ13.2)
        /// </summary>
        public decimal VOfferAj
        {
            get { return decField("VOFFERAJ"); }
            set { setField("VOFFERAJ", value); }
        }

        /// <summary>
        /// Ποσότητα Παραγ. Προμηθευτ. (Φ10.0)
        /// </summary>
        public decimal VOrderQty
        {
            get { return decField("VORDERQTY"); }
            set { setField("VORDERQTY", value); }
        }

        /// <summary>
        /// Αξία Παραγ. Προμηθευτ. (Φ13.2)
        /// </summary>
        public decimal VOrderAj
        {
            get { return decField("VORDERAJ"); }
            set { setField("VORDERAJ", value); }
        }

        /// <summary>
        /// Ποσότητα Δελτίων Αποστ. Προμηθειευτ.(Φ10.0)
        /// </summary>
        public decimal VDelApQty
        {
            get { return decField("VDELAPQTY"); }
            set { setField("VDELAPQTY", value); }
        }

        /// <summary>
        /// Αξία Δελτίων Αποστ. Προμηθευτ. (Φ13.2)
        /// </summary>
        public decimal VDelApAj
        {
            get { return decField("VDELAPAJ"); }
            set { setField("VDELAPAJ", value); }
        }

        /// <summary>
        /// Κωδικός Αποκλεισμού (Φ1)
        /// </summary>
        public string Blocked
        {
            get { return strField("BLOCKED"); }
            set { setField("BLOCKED", value); }
        }

        /// <summary>
        /// Σημ/σεις
        /// </summary>
        public string Notes
        {
            // The getter passes the stored text through QuarofenStr.ConvertOldNotesField. The
            // setter writes the value as given, without that conversion.
            get { return QuarofenStr.ConvertOldNotesField(strField("NOTES")); }
            set { setField("NOTES", value); }
        }

        /// <summary>
        /// Προμήθεια
        /// </summary>
        public decimal Promithia
        {
            get { return decField("PROM"); }
            set { setField("PROM", value); }
        }

        /// <summary>
        /// Ημερομηνία Δημιουργίας Είδους
        /// </summary>
        public DateTime Entered
        {
            // onBeforeInsert fills this with today's date when it is still DateTime.MinValue at
            // insert time.
            get { return dateField("ENTERED"); }
            set { setField("ENTERED", value); }
        }

        /// <summary>
        /// Ημερ. Πρώτης Ενημ. Απαι/Εις (Φ8.0)
        /// </summary>
        public DateTime CFirstDate
        {
            get { return dateField("CFDATE"); }
            set { setField("CFDATE", value); }
        }

        /// <summary>
        /// Ημερ. Πρώτης Ενημ. Υπογρ/Λιαν (Φ8.0)
        /// </summary>
        public DateTime VFirstDate
        {
            get { return dateField("VFDATE"); }
            set { setField("VFDATE", value); }
        }

        /// <summary>
        /// Ημερ. Τελευταίας Ενημ. Απαι/Εις (Φ8.0)
        /// </summary>
        public DateTime CLastDate
        {
            get { return dateField("CLDATE"); }
            set { setField("CLDATE", value); }
        }

        /// <summary>
        /// Ημερ. Τελευταίας Ενημ. Υπογρ/Λιαν (Φ8.0)
        /// </summary>
        public DateTime VLastDate
        {
            get { return dateField("VLDATE"); }
            set { setField("VLDATE", value); }
        }

        /// <summary>
        /// Αριθμός Δεκαδικών Ψηφίων Ποσότητας Είδ (Φ1)
        /// </summary>
        public int Dekadika
        {
            get { return intField("DECNUM"); }
            set { setField("DECNUM", value); }
        }

        /// <summary>
        /// Προμηθευτής (Φ6)
        /// </summary>
        public string Supplier
        {
            get { return strField("SUPPLIER"); }
            set { setField("SUPPLIER", value); }
        }

        /// <summary>
        /// Επίπεδο Παραγγελίας (Φ10.0) [Minimum Απόθεμα]
        /// </summary>
        public decimal OrderPoint
        {
            get { return decField("ORDERPT"); }
            set { setField("ORDERPT", value); }
        }

        /// <summary>
        /// Υψηλότερο Επίπεδο Αποθέματος (Φ12.0) [Ποσ. Παραγγελίας]
        /// </summary>
        public decimal OrderQty
        {
            get { return decField("ORDERQTY"); }
            set { setField("ORDERQTY", value); }
        }

        /// <summary>
        /// Συντελεστής Καθαρού Κέρδους Χονδρικής
        /// </summary>
        public string SyntKathKerdXondr
        {
            get { return strField("SKK_XONDR"); }
            set { setField("SKK_XONDR", value); }
        }

        /// <summary>
        /// Συντελεστής Καθαρού Κέρδους Λιανικής
        /// </summary>
        public string SyntKathKerdLian
        {
            get { return strField("SKK_LIAN"); }
            set { setField("SKK_LIAN", value); }
        }

        /// <summary>
        /// Σύνδ. Αγορ. Φ.Λ.(Φ20.0) [Ανάλυση Aγορών, u.c. field]
        /// </summary>
        public string GlLinkAgores
        {
            get { return strField("GLLINKAG"); }
            set { setField("GLLINKAG", value); }
        }

        /// <summary>
        /// Σύνδ. Πωλ. Φ.Λ.(Φ20.0) [Ανάλυση Πωλήσεων, u.c. field]
        /// </summary>
        public string GlLinkPolhseis
        {
            get { return strField("GLLINKPV"); }
            set { setField("GLLINKPV", value); }
        }

        /// <summary>
        /// Κλάση Δασμών (Φ2)
        /// </summary>
        public string DasmologClass
        {
            get { return strField("DASM_CLASS"); }
            set { setField("DASM_CLASS", value); }
        }

        /// <summary>
        /// Είδος Ράφιου
        /// </summary>
        public string Shelf
        {
            get { return strField("SHELF"); }
            set { setField("SHELF", value); }
        }

        /// <summary>
        /// Θέση Ράφιου
        /// </summary>
        public string PageNo
        {
            get { return strField("PAGENO"); }
            set { setField("PAGENO", value); }
        }

        /// <summary>
        /// Βάρος (Φ9.2)
        /// </summary>
        public decimal Weight
        {
            get { return decField("WEIGHT"); }
            set { setField("WEIGHT", value); }
        }

        /// <summary>
        /// Όγκος (Φ10.2)
        /// </summary>
        public decimal Volume
        {
            get { return decField("VOLUME"); }
            set { setField("VOLUME", value); }
        }

        /// <summary>
        /// Field names of the three dimension templates, for code that reads the field by name.
        /// </summary>
        public const string C_DimColorGroup = "DIM_COLOR_GROUP";
        /// <summary>
        /// These constants hold the same column names that the three dimension-template properties
        /// below use.
        /// </summary>
        public const string C_DimSizeGroup = "DIM_SIZE_GROUP";
        public const string C_Dim3dGroup = "DIM_3D_GROUP";

        /// <summary>
        /// Code of Template for Colors Dimension
        /// </summary>
        public string DimensionsColorGroup
        {
            get { return strField("DIM_COLOR_GROUP"); }
            set { setField("DIM_COLOR_GROUP", value); }
        }

        /// <summary>
        /// Code of Template for Sizes Dimension
        /// </summary>
        public string DimensionsSizeGroup
        {
            get { return strField("DIM_SIZE_GROUP"); }
            set { setField("DIM_SIZE_GROUP", value); }
        }

        /// <summary>
        /// Code of Template for 3D Dimension
        /// </summary>
        public string Dimensions3DGroup
        {
            get { return strField("DIM_3D_GROUP"); }
            set { setField("DIM_3D_GROUP", value); }
        }

        /// <summary>
        /// Πλήθος διαστάσεων του είδους
        /// </summary>
        public int DimensionsCount
        {
            get
            {
                // Adds one for each non-empty value among the colour group, the size group and the
                // third-dimension title. For example, a colour group "C1", an empty size group and
                // the title "Length" give 2. This differs from SupportsDimensions, which tests
                // Dimensions3DGroup rather than the title.
                int count = 0;
                if (DimensionsColorGroup.Length > 0) ++count;
                if (DimensionsSizeGroup.Length > 0) ++count;
                if (Dimensions3DTitle.Length > 0) ++count;
                return count;
            }
        }

        /// <summary>
        /// Πρότυπο παρουσίασης των διαστάσεων του είδους
        /// </summary>
        public string DimensionsPresentation
        {
            get { return strField("DIM_PRESENTATION"); }
            set { setField("DIM_PRESENTATION", value); }
        }

        /// <summary>
        /// Περιγραφή τρίτης διάστασης
        /// </summary>
        public string Dimensions3DTitle
        {
            get { return strField("DIM_3D_TITLE"); }
            set { setField("DIM_3D_TITLE", value); }
        }

        /// <summary>
        /// Φυσικές διαστάσεις του προϊόντος όταν είναι συσκ., π.χ. "40X30X30 CM"
        /// </summary>
        public string PhysicalDimensions
        {
            get { return strField("PHYSICAL_DIMENSIONS"); }
            set { setField("PHYSICAL_DIMENSIONS", value); }
        }

        /// <summary>
        /// Περιγραφή
        /// </summary>
        public string DetailedDescription
        {
            get { return strField("DETAILED_DESCRIPTION"); }
            set { setField("DETAILED_DESCRIPTION", value); }
        }

        public string KaysimoCode
        {
            get { return strField("KAYSIMOCODE"); }
            set { setField("KAYSIMOCODE", value); }
        }
        #endregion

        #region Related Model Accesors

        /// <summary>
        /// Each related accessor asks getRelatedModel for the model under its key and casts it to
        /// the concrete record type. A null passes through the cast, while a model of another type
        /// throws InvalidCastException.
        /// </summary>
        public VendorRec RelatedVendor
        {
            get { return (VendorRec)getRelatedModel("vend"); }
        }

        public ItemClassArtablRec RelatedClass
        {
            get { return (ItemClassArtablRec)getRelatedModel("class"); }
        }

        public ItemCategoryArtablRec RelatedCategory
        {
            get { return (ItemCategoryArtablRec)getRelatedModel("category"); }
        }

        public MeasurementUnitArtablRec RelatedUnitMeasurement
        {
            get { return (MeasurementUnitArtablRec)getRelatedModel("unitms"); }
        }

        public FpaArtablRec RelatedVat1
        {
            get { return (FpaArtablRec)getRelatedModel("vat1"); }
        }

        public FpaArtablRec RelatedVat2
        {
            get { return (FpaArtablRec)getRelatedModel("vat2"); }
        }

        #endregion

        /// <summary>
        /// Check whether item code can be changed, i.e. whether it's not being used
        /// <para>Dialogs meant to edit item code, should not enable code textbox if this returns false</para>
        /// </summary>
        /// <param name="msg"></param>
        /// <returns>Whether the item code can be changed.</returns>
        public bool CanChangeCode(ref string msg)
        {
            // Database.CanChangeCode fills this list with the tables that still reference the
            // code.
            List<Table> ref_tables = new List<Table>();
            if (!table.Database.CanChangeCode(this, Item, ref_tables))
            {
                // Joins the captions of those referencing tables into the message, so the user
                // sees where the item is used. msg is assigned only on the false path.
                List<string> table_names = ref_tables.ConvertAll<string>(delegate(Table t) { return t.Caption; });
                msg = "Ο κωδικός δεν μπορεί να αλλάξει γιατί το είδος έχει κινήσεις" +
                    "\r\n\r\n" + "(Πίνακες " + string.Join(", ", table_names.ToArray()) + ")";
                return false;
            }
            // When the database reports no references, msg is left as the caller passed it.
            return true;
        }

        /// <summary>
        /// Change item code & perform actual cascading change of all the database
        /// </summary>
        /// <param name="newCode"></param>
        public void ChangeCode(string newCode)
        {
            // Keeps the current code, because the rows to update are found by it and the cascade
            // needs both the old and the new value.
            string oldCode = Item;
            // The two expressions set ITEM to the new code on rows whose ITEM equals the old code.
            // Both codes are turned into string literals by the driver's FormatString.
            this.table.MassUpdate("ITEM = " + table.Database.Driver.FormatString(newCode),
                "ITEM = " + table.Database.Driver.FormatString(oldCode));
            // Updates the in-memory field after the stored row has changed, so this record matches
            // the table before the cascade runs.
            this.Item = newCode;
            // Hands the record and both codes to the database so the change is carried into the
            // tables that reference the item.
            table.Database.CascadeChangeCode(this, oldCode, newCode);
        }

        /// <summary>
        /// Selects a unit cost by costing method. Last returns the stored Cost and Price1 returns
        /// Price. Avg divides the summed values by the summed quantities of ApEis, VXondr and
        /// VLian, e.g. quantities 10+5+5=20 and values 100+60+40=200 give 10. Any other method
        /// throws.
        /// </summary>
        public decimal GetUnitCost(ItemCostingMethod method)
        {
            decimal unit_cost = 0;
            if (method == ItemCostingMethod.Last)
            {
                unit_cost = Cost;
            }
            else if (method == ItemCostingMethod.Avg)
            {
                decimal qty = ApEisQty + VXondrQty + VLianQty;
                decimal aj = ApEisAj + VXondrAj + VLianAj;
                // A zero total quantity returns decimal.MinValue instead of dividing by zero, a
                // value no real average can take.
                unit_cost = (qty == 0 ? decimal.MinValue : (aj / qty));
            }
            else if (method == ItemCostingMethod.Fifo)
            {
            }
            else if (method == ItemCostingMethod.Price1)
            {
                unit_cost = Price;
            }
            else
            {
                throw new Exception("GetItemUnitCost(): Unknown method \"" + method + "\"");
            }
            return unit_cost;
        }

        public override void ResetYearToDateAdders()
        {
            // Clears the base class's year-to-date totals first, then the item's own customer (C*)
            // and vendor (V*) offer, order and delivery-note quantities and values.
            base.ResetYearToDateAdders();

            COfferAj = decimal.Zero;
            COfferQty = decimal.Zero;
            COrderAj = decimal.Zero;
            COrderQty = decimal.Zero;
            CDelApAj = decimal.Zero;
            CDelApQty = decimal.Zero;

            VOfferAj = decimal.Zero;
            VOfferQty = decimal.Zero;
            VOrderAj = decimal.Zero;
            VOrderQty = decimal.Zero;
            VDelApAj = decimal.Zero;
            VDelApQty = decimal.Zero;
        }

        public void ResetCost(bool setCostToApografi)
        {
            // Computes net value over net quantity of the ApEis and ApEx totals. For example,
            // quantities 100 in and 40 out with values 1000 and 400 give 600/60 = 10. A net
            // quantity of zero gives zero instead of a division.
            decimal aj1 = ApEisQty - ApExQty == decimal.Zero ?
                decimal.Zero : (ApEisAj - ApExAj) / (ApEisQty - ApExQty);
            // Passing false sets Cost to zero whatever the computed figure is.
            Cost = setCostToApografi ? aj1 : decimal.Zero;
        }

        /// <summary>
        /// Returns the unit price of the item depending its price zone.
        /// Price can be [0-5] or [9] which means that the suitable price
        /// will be determined based on the quantity that is being requested.
        /// </summary>
        /// <param name="str_zone">Character for selecting price</param>
        /// <param name="qty">Quantity of the order</param>
        /// <returns>Final unit price of the item</returns>
        public decimal GetItemPrice(string str_zone, decimal qty)
        {
            // A null or empty zone has no price and returns zero.
            if (str_zone == null || str_zone.Length == 0) return decimal.Zero;

            // Only the first character selects the price, so "12" behaves like "1". Zone '0'
            // returns Cost rather than a selling price.
            switch (str_zone[0])
            {
                case '0':
                    return Cost;
                case '1':
                    return Price;
                case '2':
                    return Price2;
                case '3':
                    return Price3;
                case '4':
                    return Price4;
                case '5':
                    return Price5;
                case '9':
                    // Quantity tiers are checked from the highest down, and a tier with a zero or
                    // negative limit is skipped. With Level2=10, Level3=50 and Level4=Level5=0, a
                    // quantity of 60 returns Price3, 20 returns Price2 and 5 returns Price.
                    if ((Level5 > decimal.Zero) && (qty >= Level5)) return Price5;
                    if ((Level4 > decimal.Zero) && (qty >= Level4)) return Price4;
                    if ((Level3 > decimal.Zero) && (qty >= Level3)) return Price3;
                    if ((Level2 > decimal.Zero) && (qty >= Level2)) return Price2;
                    return Price;
                default:
                    // Any other leading character falls back to Price.
                    return Price;
            }
        }
        public decimal GetClassDiscount(string zonh_pelath)
        {
            // A null, blank or "0" zone gives no discount. Any other value must be exactly one
            // character, so "12" or " 1" throws.
            if ((zonh_pelath == null) || (zonh_pelath.Trim().Length == 0) || (zonh_pelath == "0")) return decimal.Zero;
            else if (zonh_pelath.Length != 1) throw new Exception("GetClassDiscount(): zonh_pelath must have length of 1 char");

            else if (this.Class == null || this.Class.Trim().Length == 0) return decimal.Zero;

            // Loads the item's class row by its code from the Artabl item-class table. A missing
            // row gives zero discount.
            ArtablRec category = (ArtablRec)((EmDatabase)table.Database).Artabl.ItemClasses.LoadRec(Class);
            if (category == null) return decimal.Zero;
            // Builds the column name from the zone, e.g. zone "3" reads column PA_PAR03 of the
            // class row. Cv.ToDecimal converts that value.
            string field_name = "PA_PAR0" + zonh_pelath;
            return Cv.ToDecimal(category[field_name]);
        }
        public bool GetPersonPrice(string personCode, bool isCustomer, out decimal price, out decimal disc, out decimal disc2)
        {
            // All three outputs are zeroed first, so they hold zero whenever the method returns
            // false.
            price = decimal.Zero;
            disc = decimal.Zero;
            disc2 = decimal.Zero;

            if (isCustomer)
            {
                // Loads the item-customer rows for this item and the given customer code, both
                // formatted as string literals by the driver.
                ModelList list = ((EmDatabase)table.Database).ItemCustomers.LoadMany(
                    "ITEM = " + table.Database.Driver.FormatString(Item) +
                    " AND CUSTNO = " + table.Database.Driver.FormatString(personCode));
                if (list.Count > 0)
                {
                    // When several rows match, only the first one in the returned list supplies
                    // the price and the two discounts.
                    price = ((ItemCustomerRec)list[0]).Price;
                    disc = ((ItemCustomerRec)list[0]).Disc;
                    disc2 = ((ItemCustomerRec)list[0]).Disc2;
                    return true;
                }
            }
            else
            {
                // The vendor path mirrors the customer path, using ItemVendors filtered on VENDNO.
                ModelList list = ((EmDatabase)table.Database).ItemVendors.LoadMany(
                    "ITEM = " + table.Database.Driver.FormatString(Item) +
                    " AND VENDNO = " + table.Database.Driver.FormatString(personCode));
                if (list.Count > 0)
                {
                    price = ((ItemVendorRec)list[0]).Price;
                    disc = ((ItemVendorRec)list[0]).Disc;
                    disc2 = ((ItemVendorRec)list[0]).Disc2;
                    return true;
                }
            }
            return false;
        }
        public bool SupportsDimensions
        {
            get
            {
                // True when any of the three template codes is non-empty. IsNullOrEmpty also
                // treats a null field as absent.
                return !string.IsNullOrEmpty(DimensionsColorGroup) || !string.IsNullOrEmpty(DimensionsSizeGroup) || !string.IsNullOrEmpty(Dimensions3DGroup);
            }
        }

        #region Table Events
        protected override void onBeforeInsert()
        {
            // A code that is empty after trimming is rejected before anything is stored.
            if (Item.Trim().Length == 0)
                throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");
            // Casts the owning table to ItemTable to check for an existing row with the same code,
            // so a duplicate insert throws.
            if (((ItemTable)table).RecExists(Item))
                throw new Exception("Ο κωδικός αυτός υπάρχει ήδη");
            // The base hook runs only after both checks pass. The default date and the search text
            // are filled in afterwards.
            base.onBeforeInsert();
            if (Entered == System.DateTime.MinValue) Entered = System.DateTime.Today;
            // Builds the search text from the code, a space and the description via
            // QuarofenStr.KeyboardNeutral.
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(Item + " " + Descrip);
        }
        protected override void onBeforeUpdate()
        {
            base.onBeforeUpdate();
            // Recomputes the search text on every update, so changes to Item or Descrip are
            // reflected in it.
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(Item + " " + Descrip);
        }
        protected override void onBeforeDelete()
        {
            // Database.CanDelete fills this list with the tables that still reference the item.
            List<Table> ref_tables = new List<Table>();
            if (!table.Database.CanDelete(this, Item, ref_tables))
            {
                List<string> table_names = ref_tables.ConvertAll<string>(delegate(Table t) { return t.Caption; });
                // Throws with the captions of the referencing tables, so the base delete hook is
                // reached only when nothing references the code.
                throw new Exception("Το είδος δεν μπορεί να διαγραφεί γιατί έχει κινήσεις" +
                    "\r\n\r\n" + "(Πίνακες " + string.Join(", ", table_names.ToArray()) + ")");
            }
            base.onBeforeDelete();
        }
        protected override void onAfterDelete()
        {
            // Runs after the row itself is deleted, passing the record and its code so the
            // database can remove dependent data, then calls the base hook.
            table.Database.CascadeDelete(this, Item);
            base.onAfterDelete();
        }
        #endregion

        /// <summary>
        /// Builds one element carrying the code, description, tax codes, prices, quantity tiers,
        /// movement totals and notes as attributes. Numeric values go through Cv.ToString. Notes is
        /// written in the converted form its getter returns.
        /// </summary>
        public override Node ToTabletXmlNode(string tagName)
        {
            Node node = new Node(tagName);
            node.SetAttribute("code", Item);
            node.SetAttribute("descrip", Descrip);
            node.SetAttribute("barcode", BarCode);
            node.SetAttribute("taxcode", Cv.ToString(TaxCode1));
            node.SetAttribute("taxcod2", Cv.ToString(TaxCode2));
            node.SetAttribute("unitms", UnitMeasurement);
            node.SetAttribute("decnum", Cv.ToString(Dekadika));
            node.SetAttribute("blocked", Blocked);
            node.SetAttribute("price", Cv.ToString(Price));
            node.SetAttribute("price2", Cv.ToString(Price2));
            node.SetAttribute("price3", Cv.ToString(Price3));
            node.SetAttribute("price4", Cv.ToString(Price4));
            node.SetAttribute("price5", Cv.ToString(Price5));
            node.SetAttribute("level2", Cv.ToString(Level2));
            node.SetAttribute("level3", Cv.ToString(Level3));
            node.SetAttribute("level4", Cv.ToString(Level4));
            node.SetAttribute("level5", Cv.ToString(Level5));
            node.SetAttribute("apeisqty", Cv.ToString(ApEisQty));
            node.SetAttribute("apeisaj", Cv.ToString(ApEisAj));
            node.SetAttribute("apexqty", Cv.ToString(ApExQty));
            node.SetAttribute("apexaj", Cv.ToString(ApExAj));
            node.SetAttribute("vxondrqty", Cv.ToString(VXondrQty));
            node.SetAttribute("vxondraj", Cv.ToString(VXondrAj));
            node.SetAttribute("vlianqty", Cv.ToString(VLianQty));
            node.SetAttribute("vlianaj", Cv.ToString(VLianAj));
            node.SetAttribute("cxondrqty", Cv.ToString(CXondrQty));
            node.SetAttribute("cxondraj", Cv.ToString(CXondrAj));
            node.SetAttribute("clianqty", Cv.ToString(CLianQty));
            node.SetAttribute("clianaj", Cv.ToString(CLianAj));
            node.SetAttribute("ypol_qty", Cv.ToString(YpoloipoQty));
            node.SetAttribute("notes", Notes);
            // Marks the node as an empty element, since everything it carries is in attributes.
            node.EmptyElement = true;
            return node;
        }
        public void FixArapoxYpoloipa(string targetStorageCode)
        {
            ItemStorageTable tbl = ((EmDatabase)table.Database).ItemStorages;
            // Loads every storage row of this item. The column name is backtick-quoted inside the
            // filter text.
            ModelList storages = tbl.LoadMany("`ITEM` = " + table.Database.Driver.FormatString(Item));

            // A scratch record from table.Create is used only to accumulate totals and is never
            // inserted.
            ItemRec total = (ItemRec)table.Create();
            // Adds the item's totals with sign +1, then each storage's totals with sign -1,
            // leaving the part of the item totals not covered by the storages. For example, an
            // item ApEisQty of 100 with storages holding 60 and 30 leaves 10.
            total.AddTotalsFrom(this, +1);
            foreach (ItemStorageRec iapox in storages)
            {
                total.AddTotalsFrom(iapox, -1);
            }

            // When the storages already add up to the item totals, nothing is written.
            if (total.AreTotalsZero()) return;

            ItemStorageRec target_storage = null;
            bool insertarapo = false;

            foreach (ItemStorageRec iapox in storages)
            {
                // Matches storage rows on the exact storage code. The first match is used.
                if (iapox.ApxCode == targetStorageCode)
                {
                    target_storage = iapox;
                    break;
                }
            }

            if (target_storage == null)
            {
                // With no row for the target storage, a new one is created for this item and code
                // and inserted at the end instead of updated.
                target_storage = (ItemStorageRec)tbl.Create();
                target_storage.Item = Item;
                target_storage.ApxCode = targetStorageCode;

                insertarapo = true;
            }

            // Adds the difference to the target storage. In the example above, a target holding 60
            // goes to 70, so the storages again sum to the item's 100.
            target_storage.AddTotalsFrom(total, +1);

            if (insertarapo) target_storage.Insert();
            else target_storage.Update();
        }
    }
}
