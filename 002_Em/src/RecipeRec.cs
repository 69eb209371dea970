using EvriRio;

namespace Em
{
	/// <summary>
	/// Συγκεκριμένη εγγραφή συντάγματος
	/// </summary>
	public class RecipeRec : MasterDetailMasterRec
	{
		/// <summary>
		/// Fields are reset only after the base constructor has finished, so a new record starts
		/// from cleared values.
		/// </summary>
		public RecipeRec(Table table) : base (table) { this.Clear (); }
		
		protected override string onGetLinesTableName() { return "cook_lines"; }
		/// <summary>
		/// Lines are matched on COOKNO alone, so changing CookNo after lines exist leaves them
		/// outside this filter.
		/// </summary>
		protected override string onGetLinesFilter() { return "COOKNO = " + this.table.Database.Driver.FormatString(this.CookNo); }
		
		/// <summary>
		/// Stamps every detail line with this recipe's code and the position it is given, so the
		/// line matches the COOKNO filter used to load lines.
		/// </summary>
		protected override void onSetLineInheritedFields(Record rec, int lineNo)
		{
			RecipeLineRec line = (RecipeLineRec)rec;
			line.CookNo = this.CookNo;
			line.LineNo = lineNo;
		}
		
		/// <summary>
		/// Αναγνωριστικός κωδικός
		/// </summary>		
		public string CookNo { get { return this.strField("COOKNO"); } set { this.setField("COOKNO", value); } }
		
		/// <summary>
		/// Περιγραφή
		/// </summary>		
		public string Descrip { get { return this.strField("DESCRIP"); } set { this.setField("DESCRIP", value); } }
		
		/// <summary>
		/// Keyboard neutral panel data
		/// </summary>		
		public string KeyboardNeutralSearch { get { return this.strField("KB_NEUTRAL_SEARCH"); } set { this.setField("KB_NEUTRAL_SEARCH", value); } }
		
		/// <summary>
		/// Πελάτης στον οποίο αναφέρεται η συγκεκριμένη εγγραφή
		/// </summary>		
		public string CustNo { get { return this.strField("CUSTNO"); } set { this.setField("CUSTNO", value); } }
		
		/// <summary>
		/// Κωδικός είδους
		/// </summary>		
		public string Item { get { return this.strField("ITEM"); } set { this.setField("ITEM", value); } }
		
		/// <summary>
		/// Παραγόμενη ποσότητα
		/// </summary>		
		public decimal Qty { get { return this.decField("QTY"); } set { this.setField("QTY", value); } }
		
		/// <summary>
		/// Φύρα σε %
		/// </summary>		
		public decimal WastagePercent { get { return this.decField("WASTAGE_PERCENT"); } set { this.setField("WASTAGE_PERCENT", value); } }
		
		/// <summary>
		/// Φάση συντάγματος
		/// </summary>		
		public string Phase { get { return this.strField("PHASE"); } set { this.setField("PHASE", value); } }
		
		/// <summary>
		/// Αιτιολογία σε περίπτωση εσόδου ή εξόδου
		/// </summary>		
		public string Reference { get { return this.strField("REFERENCE"); } set { this.setField("REFERENCE", value); } }
		
		/// <summary>
		/// Σχόλια
		/// </summary>		
		public string Notes { get { return this.strField("NOTES"); } set { this.setField("NOTES", value); } }
		
		/// <summary>
		/// Σχετική εγγραφή είδους
		/// </summary>
		public ItemRec RelatedItem { get { return (ItemRec)this.getRelatedModel("item"); } }
		
		/// <summary>
		/// Σχετική εγγραφή πελάτη
		/// </summary>
		public CustomerRec RelatedCust { get { return (CustomerRec)this.getRelatedModel("cust"); } }
		
		protected override void onBeforeInsert()
		{
			base.onBeforeInsert();
			// Search text is built as code, item and description joined by spaces, so any value
			// set before insert is replaced here.
			this.KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(this.CookNo + " " + this.Item + " " + this.Descrip);
		}
		
		protected override void onBeforeUpdate()
		{
			base.onBeforeUpdate();
			// The same text is rebuilt on every update, so editing Item or Descrip refreshes the
			// search data with no extra step.
			this.KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(this.CookNo + " " + this.Item + " " + this.Descrip);
		}
	}
}
