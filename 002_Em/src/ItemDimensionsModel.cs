/*
 * Holds item totals per combination of item, color, size and third dimension in the
 * "arinvtDimensions" table. The quantity and value properties come from ItemTotalsBaseRec.
 * GetUnitCost turns those totals, or values passed in by the caller, into a unit cost according to
 * the chosen costing method. The table class declares the schema with its four-part key, links the
 * dimension columns to their lookup tables, and loads or deletes all rows of one item.
 */
using System;
using EvriRio;

namespace Em
{
    public class ItemDimensionsRec : ItemTotalsBaseRec
    {
        public ItemDimensionsRec(Table table) : base(table)
        {
            this.Clear();
        }
		
        public string Item
        {
            get { return this.strField("ITEM"); }
            set { this.setField("ITEM", value); }
        }
        
        public string DimColor
        {
            get { return this.strField("DIM_COLOR"); }
            set { this.setField("DIM_COLOR", value); }
        }
        
        public string DimSize
        {
            get { return this.strField("DIM_SIZE"); }
            set { this.setField("DIM_SIZE", value); }
        }
        
        public string Dim3D
        {
            get { return this.strField("DIM_3D"); }
            set { this.setField("DIM_3D", value); }
        }

        /// <summary>
        /// Resolved through the "item" relation declared in the table constructor on ITEM.
        /// </summary>
        public ItemRec RelatedItem
        {
            get { return (ItemRec) this.getRelatedModel ("item"); }
        }
        
        /// <summary>
        /// Last and Price1 return the caller's arguments unchanged, while Avg and Fifo are computed
        /// from this record's totals. If the divisor is zero, the result is decimal.MinValue rather
        /// than a division error, so callers must treat that value as "no cost available".
        /// </summary>
        public decimal GetUnitCost (ItemCostingMethod method, decimal itemUnitCost, decimal itemPrice)
        {
            decimal ret = 0;
            
            if(method == ItemCostingMethod.Last)
            {
                ret = itemUnitCost;
            }
            else if(method == ItemCostingMethod.Avg)
            {
                // Average cost divides total value by total quantity over APEIS, VXONDR and VLIAN.
                // For example, quantities 10 + 5 + 5 = 20 and values 100 + 60 + 40 = 200 give 200
                // / 20 = 10.
                decimal qty_bais = this.ApEisQty + this.VXondrQty + this.VLianQty;
                decimal qty_value = this.ApEisAj + this.VXondrAj + this.VLianAj;

                ret = qty_bais == 0 ? decimal.MinValue : qty_value / qty_bais;
            }
            else if(method == ItemCostingMethod.Fifo)
            {
                // Fifo uses incoming minus outgoing inventory value over the remaining quantity.
                // For example, (300 - 100) / (30 - 10) = 10. A negative remainder still divides
                // and can give a negative cost.
                decimal qty_bais = this.ApEisQty - this.ApExQty;
                decimal qty_value = this.ApEisAj - this.ApExAj;
                
                ret = qty_bais == 0 ? decimal.MinValue : qty_value / qty_bais;
            }
            else if(method == ItemCostingMethod.Price1)
            {
                ret = itemPrice;
            }
            else throw new Exception("GetItemStorageUnitCost(): Unknown method \"" + method + "\"");
            
            return ret;
        }
    }
    
    public class ItemDimensionsTable : Table
    {
        public ItemDimensionsTable(DatabaseWithTables database) : base(database)
        {
            name = "arinvtDimensions";
            caption = "Υπόλοιπα ανά διαστάσεις";
            
            relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));
            
            // Each dimension column is tied to its own lookup table for color, size and third
            // dimension.
            subTableRelations.Add(new SubTableRelation("DIM_COLOR", Artabl.Pin.ItemColors));
            subTableRelations.Add(new SubTableRelation("DIM_SIZE", Artabl.Pin.ItemSizes));
            subTableRelations.Add(new SubTableRelation("DIM_3D", Artabl.Pin.Item3dDim));

            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true, true, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Artabl.Records.ItemDimensionColorArtablRec), "DIM_COLOR", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Artabl.Records.ItemDimensionSizeArtablRec), "DIM_SIZE", false, false, null));
            foreignReferences.Add(new ForeignReference(this, typeof(Artabl.Records.ItemDimension3dArtablRec), "DIM_3D", false, false, null));
            
            fields.Add("ITEM",      "Κωδικός", FieldType.String,  32, 0);
            fields.Add("DIM_COLOR", "Χρώμα",   FieldType.String,   4, 0);
            fields.Add("DIM_SIZE",  "Μέγεθος", FieldType.String,   4, 0);
            fields.Add("DIM_3D",    "Διαστ.3", FieldType.String,   4, 0);
            
            fields.Add("CLIANAJ",   "Αξ.λιαν πωλ.",   FieldType.Numeric, 15, 3);
            fields.Add("CLIANQTY",  "Ποσ.λιαν.πωλ",  FieldType.Numeric, 15, 3);
            fields.Add("CXONDRAJ",  "Αξ.χονδρ.πωλ",   FieldType.Numeric, 15, 3);
            fields.Add("CXONDRQTY", "Ποσ.χονδρ.πωλ",  FieldType.Numeric, 15, 3);
            fields.Add("VLIANAJ",   "Αξ.λιαν.αγορ.",  FieldType.Numeric, 15, 3);
            fields.Add("VLIANQTY",  "Ποσ.λιαν.αγορ.", FieldType.Numeric, 15, 3);
            fields.Add("VXONDRAJ",  "Αξ.χονδρ.αγορ.", FieldType.Numeric, 15, 3);
            fields.Add("VXONDRQTY", "Ποσ.χονδρ.αγορ.",FieldType.Numeric, 15, 3);

            fields.Add("YTDEISQTY", "Ποσότ. εισαγ. έτους", FieldType.Numeric, 15, 3);
            fields.Add("YTDEISAJ",  "Αξία εισαγ. έτους",   FieldType.Numeric, 15, 2);
            fields.Add("YTDEXQTY",  "Ποσότ. εξαγ. έτους",  FieldType.Numeric, 15, 3);
            fields.Add("YTDEXAJ",   "Αξία εξαγ. έτους",    FieldType.Numeric, 15, 2);

            fields.Add("APAUTOQTY", "Ποσότητες μεταφερμένης απογραφής", FieldType.Numeric, 15, 3);
            fields.Add("APAUTOAJ",  "Αξίες μεταφερμένης απογραφής",     FieldType.Numeric, 15, 2);
            fields.Add("APEISQTY",  "Ποσότ. εισαγ. απογρ.", FieldType.Numeric, 15, 3);
            fields.Add("APEISAJ",   "Αξία εισαγ. απογρ.",   FieldType.Numeric, 15, 2);
            fields.Add("APEXQTY",   "Ποσότ. εξαγ. απογρ.",  FieldType.Numeric, 15, 3);
            fields.Add("APEXAJ",    "Αξία εξαγ. απογρ.",    FieldType.Numeric, 15, 2);
            
            fields.Add("YPOL_QTY",  "Υπόλοιπο ποσότητας",   FieldType.Numeric, 15, 3);
            fields.Add("YPOL_MEAN_VALUE",  "Μέση αξία υπολοίπου",   FieldType.Numeric, 15, 2);
            
            fields.Add("YPOLQTY",   "Υπόλοιπα (ποσ)",       FieldType.String, 360, 0);
            fields.Add("YPOLAJ",    "Υπόλοιπα (αξ)",        FieldType.String, 360, 0);
            fields.Add("ISTQTY",    "Ιστορικό (ποσ)",       FieldType.String, 360, 0);
            fields.Add("ISTAJ",     "Ιστορικό (αξ)",        FieldType.String, 360, 0);
            
            // All four columns form the unique key, so each item has one row per distinct
            // color/size/third-dimension combination, including combinations with empty dimension
            // codes.
            indexes.Add("pk", new string[] { "ITEM", "DIM_COLOR", "DIM_SIZE", "DIM_3D" }, true);// primary key
            
            lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 30, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("DIM_COLOR", "Χρώμα", 10, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("DIM_SIZE", "Μέγεθος", 10, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("DIM_3D", "Διαστ.3", 10, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("YPOL_QTY", "Υπόλοιπο", 10, -1, System.Windows.Forms.HorizontalAlignment.Right, null));
            
            // Lookups and LoadRecordsOfItem both sort by dimension within an item.
            this.lookupOrder = "ITEM,DIM_COLOR,DIM_SIZE,DIM_3D";
        }
        
        public override object Create()
        {
            return new ItemDimensionsRec(this);
        }
		
		/// <summary>
		/// Χρησιμοποιείται όταν κάποιος θέλει να φορτώσει προκαταρκτικά 
		/// τα records ενός item.
		/// 
		/// Αυτό μπορεί να χρησιμοποιηθεί οποτεδήποτε είναι απαραίτητο να εμφανιστούν τα
		/// ItemDimensionRecords. π.χ. κατά το click στο row των items στην 
		/// arinvtGridForm (και στο lookup) ob ItemDimensionsAPUpdater.OnItemEnter
		/// </summary>
		public EvriRio.ModelList LoadRecordsOfItem (string item)
		{
			// A null or empty item returns an empty list without querying.
			if(item == null || item.Length == 0)
				return new ModelList();

            string filt = "ITEM = " + this.database.Driver.FormatString(item);
            return base.LoadMany (filt, "DIM_COLOR, DIM_SIZE, DIM_3D");
		}
		
		/// <summary>
		/// Διαγράφει manySql τα records του item.
		/// </summary>
		public void DeleteRecordsOfItem (string item)
		{
			// Only an empty item is guarded, so item must not be null here.
			if(item.Length == 0)
				return;
				
            string filt = "ITEM = " + this.database.Driver.FormatString(item);
            string sql = "DELETE FROM `" + this.Name + "` WHERE " + filt;

			database.Driver.ExecuteNonQuery(sql);
		}
		
		/// <summary>
		/// Every key part must be supplied, since the primary key spans all four columns. The cast
		/// holds because Create returns ItemDimensionsRec for this table.
		/// </summary>
		public ItemDimensionsRec LoadRec (string itemCode, string colorId, string sizeId, string thirdId)
        {
			PrimaryKey key = new PrimaryKey();
            key["ITEM"] = itemCode;
            key["DIM_COLOR"] = colorId;
            key["DIM_SIZE"] = sizeId;
            key["DIM_3D"] = thirdId;
			
			return (ItemDimensionsRec) this.LoadRec (key);
		}
	}
}
