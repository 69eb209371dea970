using EvriRio;

namespace Em {
    /// <summary>
    /// Ingredient line of a recipe, keyed by the recipe code COOKNO and a line number.
    /// </summary>
    public class RecipeLineRec : Record {
        public RecipeLineRec(Table table) : base(table) { Clear(); }

        public string CookNo { get { return strField("COOKNO"); } set { setField("COOKNO", value); } }

        public int LineNo { get { return intField("LINENO"); } set { setField("LINENO", value); } }

        /// <summary>
        /// Κωδικός Είδους
        /// </summary>
        public string Item { get { return strField("ITEM"); } set { setField("ITEM", value); } }

        /// <summary>
        /// Περιγραφή Είδους
        /// </summary>
        public string Descr { get { return strField("DESCR"); } set { setField("DESCR", value); } }

        /// <summary>
        /// Ποσότητα
        /// </summary>
        public decimal Qty { get { return decField("QTY"); } set { setField("QTY", value); } }

        /// <summary>
        /// Ποσοστό Απωλειών
        /// </summary>
        public decimal WastagePercent { get { return decField("WASTAGE_PERCENT"); } set { setField("WASTAGE_PERCENT", value); } }

        /// <summary>
        /// Στάδιο παρακ. συνταγής
        /// </summary>
        public string Phase { get { return strField("PHASE"); } set { setField("PHASE", value); } }

        /// <summary>
        /// Τρόπος παρακ. συνταγής
        /// </summary>
        public string Processing { get { return strField("PROCESSING"); } set { setField("PROCESSING", value); } }

        /// <summary>
        /// Στάθερό
        /// </summary>
        public string Steady { get { return strField("STDY"); } set { setField("STDY", value); } }

        /// <summary>
        /// Παραπεμπτικό
        /// </summary>
        public string Reference { get { return strField("REFERENCE"); } set { setField("REFERENCE", value); } }

        /// <summary>
        /// Both are resolved through the related-model names "item" and "master", which must match
        /// how the relations are registered.
        /// </summary>
        public ItemRec RelatedItem { get { return (ItemRec)getRelatedModel("item"); } }
        public RecipeRec RelatedMaster { get { return (RecipeRec)getRelatedModel("master"); } }
    }

}
