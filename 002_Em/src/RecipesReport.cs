/*
 * Prints each selected recipe as a header row followed by its ingredient lines, showing
 * quantities, unit costs by the chosen costing method, line costs and recipe totals. The nested
 * Criteria class turns four ranges (code, description, item and customer) into an SQL filter and
 * exposes the page-break flag and the costing method. Prepare stores the criteria and must precede
 * onRun. onRun loads the matching recipe keys in the chosen order and calls printMainRec for each
 * one, optionally starting a new page before every recipe after the first.
 */
namespace Em
{
    using EvriRio;
    using EvriRio.Reports;
    using EvriRio.Reports.Criteria;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class RecipesReport : EmReportBase
    {
        private RecipesReport.Criteria criteria;

        /// <summary>
        /// Options for the recipe report. Each range criterion adds a condition on its own column,
        /// and the costing method is stored as the enum's name.
        /// </summary>
        public class Criteria : BaseCriteria
        {
            protected LookupRangeCriterio codeCrit;
            protected LookupRangeCriterio descripCrit;
            protected LookupRangeCriterio itemCrit;
            protected LookupRangeCriterio custCrit;

            public Criteria(EmDatabase database, string caption) : base(database, caption, "recipes")
            {
                base.Orders.Add(new Order("Κωδικό", "COOKNO"));
                base.Orders.Add(new Order("Περιγραφή", "DESCRIP, COOKNO"));
                base.Orders.Add(new Order("Είδος", "ITEM, COOKNO"));
                base.Orders.Add(new Order("Πελάτη", "CUSTNO, COOKNO"));

                // Widths 0x12 (18) and 0x23 (35) equal the code and description column widths
                // printMainRec uses for its data.
                this.codeCrit = new LookupRangeCriterio("Κωδικός", "Code", database.Recipes, "COOKNO", 0x12, "DESCRIP", 0x23, null, true);
                this.descripCrit = new LookupRangeCriterio("Περιγραφή", "Descrip", database.Recipes, "DESCRIP", 0x23, null, 0, null, true);
                this.itemCrit = new LookupRangeCriterio("Είδος", "Item", database.Items, "ITEM", 0x12, "DESCRIP", 0x23, null, true);
                this.custCrit = new LookupRangeCriterio("Πελάτης", "Customer", database.Customers, "CUSTNO", 10, "COMPANY", 30, null, true);

                // The option keys are the ItemCostingMethod names, so CostingMethod can parse the
                // stored string back into the enum.
                QuarofenDropDownListOptions costingMethods = new QuarofenDropDownListOptions();
                costingMethods.Add(ItemCostingMethod.Last.ToString(), "Τελευταία");
                costingMethods.Add(ItemCostingMethod.Avg.ToString(), "Μέση τιμή");
                costingMethods.Add(ItemCostingMethod.Fifo.ToString(), "FIFO");

                criteria.Add(this.codeCrit);
                criteria.Add(this.descripCrit);
                criteria.Add(this.itemCrit);
                criteria.Add(this.custCrit);

                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Αλλαγή σελίδας ανά συνταγή", "NewPagePerRecipe", false));
                // Costing defaults to Last, and the page-break option defaults to off.
                criteria.Add(new SelectCriterio("Αποτίμηση με", "CostingMethod", costingMethods, ItemCostingMethod.Last.ToString()));
            }

            protected override string onGetSqlFilter()
            {
                // SqlSyntax.And joins the four range conditions into one clause.
                List<string> filters = new List<string>() { 
                    codeCrit.GetSqlFilter(base.Database.Driver, this, "COOKNO"),
                    descripCrit.GetSqlFilter(base.Database.Driver, this, "DESCRIP"),
                    itemCrit.GetSqlFilter(base.Database.Driver, this, "ITEM"),
                    custCrit.GetSqlFilter(base.Database.Driver, this, "CUSTNO")
                };

                return SqlSyntax.And(filters);
            }

            public bool NewPagePerRecipe
            {
                get { return Cv.ToBool(base["NewPagePerRecipe"]); }
            }

            public ItemCostingMethod CostingMethod
            {
                // Parses the stored name back into the enum, falling back to Last when it cannot
                // be read. The setter stores value.ToString(), so both sides use the same names.
                get { return QuarofenStr.GetEnumValue<ItemCostingMethod>(Cv.ToString(base["CostingMethod"]), ItemCostingMethod.Last); }
                set { base["CostingMethod"] = value.ToString(); }
            }
        }

        public RecipesReport(EmDatabase database) : base(database)
        {
            this.Caption = "Συνταγές ειδών αποθήκης";
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(this.database, this.Caption);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
            {
                throw new ArgumentException("Criteria is wrong type");
            }
            this.criteria = (Criteria)criteria;
            return true;
        }

        /// <summary>
        /// Prints the recipe row, then one row per ingredient, then a total row. The sums are local
        /// variables, so each recipe's totals start from zero.
        /// </summary>
        private void printMainRec(IReportPaginator paginator, RecipeRec recipeRec)
        {
            paginator.AddString(recipeRec.CookNo, 0x12, HorizontalAlignment.Left);
            paginator.AddString(recipeRec.Descrip, 0x23, HorizontalAlignment.Left);
            paginator.AddString(recipeRec.Item, 0x12, HorizontalAlignment.Left);
            // A missing related item or customer prints as an empty description instead of
            // failing.
            paginator.AddString(recipeRec.RelatedItem == null ? string.Empty : recipeRec.RelatedItem.Descrip, 0x23, HorizontalAlignment.Left);
            paginator.AddString(recipeRec.CustNo, 0x12, HorizontalAlignment.Left);
            paginator.AddString(recipeRec.RelatedCust == null ? string.Empty : recipeRec.RelatedCust.Company, 0x23, HorizontalAlignment.Left);
            paginator.LineFinished(recipeRec);
            paginator.SeparatorLine(false);
            decimal sumqty = 0M;
            decimal sumcst = 0M;
            recipeRec.LoadLines();

            foreach (RecipeLineRec line in recipeRec.RelatedModelList("Lines"))
            {
                // Quantity decimals come from the item's Dekadika. A line with no related item
                // shows its quantity with 0 decimals and a unit cost of 0.
                int qtyDecimals = line.RelatedItem == null ? 0 : line.RelatedItem.Dekadika;
                decimal unitCost = 0M;
                if (line.RelatedItem != null)
                {
                    unitCost = line.RelatedItem.GetUnitCost(criteria.CostingMethod);
                }

                paginator.AddString(line.Item, 0x12, HorizontalAlignment.Left);
                paginator.AddString(line.RelatedItem == null ? string.Empty : line.RelatedItem.Descrip, 0x23, HorizontalAlignment.Left);
                paginator.AddDecimal(line.Qty, 0xf, qtyDecimals);
                paginator.AddDecimal(unitCost, 0xf, 4);
                // Line cost is unit cost times quantity. For example, Qty 2.5 at a unit cost of
                // 4.2 prints 10.5000, with four decimals.
                paginator.AddDecimal(unitCost * line.Qty, 0xf, 4);
                paginator.LineFinished(line.RelatedItem);
                // sumqty adds raw quantities across all lines whatever their item. sumcst adds the
                // same products printed in the cost column.
                sumqty += line.Qty;
                sumcst += unitCost * line.Qty;
            }

            paginator.SeparatorLine(false);
            // The total row mirrors the line layout: 18 and 35 for item and description, then
            // quantity, an empty unit-cost cell and the summed cost, each 15 wide.
            paginator.AddString("Σύνολο", 18, HorizontalAlignment.Left);
            paginator.AddEmptyCell(35);
            paginator.AddDecimal(sumqty, 15, 4);
            paginator.AddEmptyCell(15);
            paginator.AddDecimal(sumcst, 15, 4);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
            paginator.LineFinished(null);
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            this.standardPageHeader(paginator);
            // Two header rows: the first for recipe rows and the second for ingredient rows.
            paginator.AddString("Συνταγή", 0x12, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 0x23, HorizontalAlignment.Left);
            paginator.AddString("Είδος", 0x12, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 30, HorizontalAlignment.Left);
            paginator.AddString("Πελάτης", 10, HorizontalAlignment.Left);
            paginator.AddString("Επωνυμία", 20, HorizontalAlignment.Left);
            paginator.LineFinished(null);
            paginator.AddString("Είδος", 0x12, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 0x23, HorizontalAlignment.Left);
            paginator.AddString("Ποσότητα", 15, HorizontalAlignment.Right);
            paginator.AddString("Κόστος μον.", 15, HorizontalAlignment.Right);
            paginator.AddString("Κόστος", 15, HorizontalAlignment.Right);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Keys come back in the order chosen in the criteria, and each record is then loaded
            // one at a time.
            List<PrimaryKey> ids = this.database.Recipes.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());
            for (int i = 0; i < ids.Count; i++)
            {
                if (paginator.Canceled)
                {
                    return;
                }
                // Progress is the share of keys handled so far. For example, i = 3 of 12 gives 25.
                paginator.NotifyProgress((i * 100) / ids.Count);
                RecipeRec recipeRec = (RecipeRec)this.database.Recipes.LoadRec(ids[i]);
                if (recipeRec != null)
                {
                    // Breaks the page before every index except 0. For example, with three
                    // recipes, new pages start before the second and the third.
                    if (this.criteria.NewPagePerRecipe && (i > 0))
                    {
                        paginator.PageFinished();
                    }
                    this.printMainRec(paginator, recipeRec);
                }
            }
            paginator.ReportFinished();
        }
    }
}
