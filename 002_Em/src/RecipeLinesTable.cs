/*
 * Sets up the recipe-line table "cook_lines". Its rows belong to a recipe through COOKNO and name
 * an item with its quantity and wastage percent. Create returns RecipeLineRec rows. A bare
 * PresetCriteriaTable subclass follows; it only forwards its constructor to the base class.
 */
using EvriRio.Reports.Criteria;

namespace Em
{
    public class RecipeLinesTable : EvriRio.Table
    {
        public RecipeLinesTable(EvriRio.DatabaseWithTables database) 
            : base(database)
        {
            name = "cook_lines";
            caption = "Συνταγές ειδών";

            // Relation "master" joins COOKNO to cook, and "item" joins ITEM to arinvt. In the
            // foreign references below, only COOKNO passes true as the first flag.
            relations.Add(new EvriRio.Relation("cook", "master", "Συνταγή", "", "COOKNO"));
            relations.Add(new EvriRio.Relation("arinvt", "item", "Είδος", "", "ITEM"));
            
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(ItemRec), "ITEM", false, true)); 
            foreignReferences.Add(new EvriRio.ForeignReference(this, typeof(RecipeRec), "COOKNO", true, true)); 
            
            fields.Add("COOKNO", "Κωδικός συνταγής", EvriRio.FieldType.String, 32, 0);       
            fields.Add("LINENO", "Αρ.γραμμής", EvriRio.FieldType.Numeric, 3);
            fields.Add("ITEM", "Κωδικός", EvriRio.FieldType.String, 32);
            fields.Add("DESCR", "Περιγραφή", EvriRio.FieldType.String, 250);
            fields.Add("QTY", "Ποσότητα", EvriRio.FieldType.Numeric, 15, 6);
            fields.Add("WASTAGE_PERCENT", "Φύρα %", EvriRio.FieldType.Numeric, 7, 3);
            fields.Add("PHASE", "Φάση", EvriRio.FieldType.String, 4);
            fields.Add("PROCESSING", "Επεξεργασία", EvriRio.FieldType.String, 4);
            fields.Add("STDY", "", EvriRio.FieldType.String, 1);
            fields.Add("REFERENCE", "Αιτιολογία", EvriRio.FieldType.String, 100);
            // Custom columns are appended after the fixed ones. The three numbers are handed to
            // the shared strategy as they stand.
            Em.Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);
            
            // Line numbers are unique within a recipe, and k1 indexes the item column.
            indexes.Add("pk", new string[]{"COOKNO", "LINENO" }, true);
            indexes.Add("k1", "ITEM");

            captionFieldNames = new string[] { "COOKNO, LINENO" };
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("COOKNO", "Κωδικός", 18, - 1, System.Windows.Forms.HorizontalAlignment.Left));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("LINENO", "Γραμμή", 8, 0, System.Windows.Forms.HorizontalAlignment.Right));
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("ITEM", "Κωδικός", 18, -1, System.Windows.Forms.HorizontalAlignment.Left));
            // The fields added above name the description DESCR.
            lookupColumns.Add(new EvriRio.QuarofenGridColumn("DESCR", "Περιγραφή", 35, -1, System.Windows.Forms.HorizontalAlignment.Left));
            // The lookup grid is ordered by item with an empty filter.
            lookupOrder = "ITEM";
            lookupFilter = "";
        }

        public override object Create()
        {
            return new RecipeLineRec(this);
        }
        
    }
    
    /// <summary>
    /// Inside namespace Em, an unqualified PresetCriteriaTable refers to this class, not the base
    /// class it extends.
    /// </summary>
    public class PresetCriteriaTable : EvriRio.Reports.Criteria.PresetCriteriaTable
    {
        public PresetCriteriaTable(EvriRio.DatabaseWithTables database) :
            base(database)
        {
        }
    }
}
