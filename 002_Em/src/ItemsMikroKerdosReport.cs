/*
 * Prints each item's yearly sales quantity, its unit profit, that profit as a percentage, and
 * profit times sales quantity, followed by a totals line. onRun creates fresh totals and loads
 * item keys through the criteria filter and order. Unless the option is set, it skips items with
 * no sales, then prints each row and adds to the totals. The value -1 marks a figure that cannot
 * be computed. It prints as an empty cell and counts as zero in the totals.
 */
using EvriRio;
using System;
using System.Windows.Forms;

namespace Em {
   class ItemsMikroKerdosReport : EmReportBase {
      public ItemsMikroKerdosReport(EmDatabase database) : base(database) {
         Caption = "Μικτό Κέρδος";
      }


      public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria() {
         return new Criteria(database, this.Caption);
      }


      #region Specific

      Criteria criteria;
      public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, ReportOutputInfo output, Form ownerForm) {
         if (criteria is Criteria == false)
            throw new ArgumentException("Criteria is wrong type");
         this.criteria = (Criteria)criteria;
         return true;
      }

      protected override void onHeaderNeeded(IReportPaginator paginator) {
         this.standardPageHeader(paginator);
         paginator.AddString("Κωδικός", 18);
         paginator.AddString("Περιγραφή", 35);
         paginator.AddString("Πωλ. έτους", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("M.K.", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("%M.K.", 7, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("Κέρδος έτους", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.LineFinished(null);
         paginator.SeparatorLine(false);
      }

      /// <summary>
      /// Created anew at the start of each onRun, so figures never carry over between runs.
      /// </summary>
      Totals totals;
      protected override void onRun(IReportPaginator paginator) {
         totals = new Totals();
         var itemPks = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
         for (int i = 0; i < itemPks.Count; i++) {
            if (paginator.Canceled)
               return;
            paginator.NotifyProgress(i * 100 / itemPks.Count);
            ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemPks[i]);
            if (itemRec != null) {
               // Unless ItemsWithoutTxns is set, items whose two sales quantities sum to zero are
               // left out of both the rows and the totals.
               if (!criteria.ItemsWithoutTxns && (itemRec.CLianQty + itemRec.CXondrQty == decimal.Zero))
                  continue;
               printMainRec(paginator, itemRec);
            }
         }
         // Totals print even when no rows were printed. A cancel returns earlier and skips both
         // the totals and ReportFinished.
         totals.Print(paginator, database.CompanySettings.ValueDecimalDigits);
         paginator.ReportFinished();
      }

      private void printMainRec(IReportPaginator paginator, ItemRec itemRec) {
         decimal stockQty = itemRec.ApExQty + itemRec.CXondrQty + itemRec.CLianQty;
         decimal stockVal = itemRec.ApExAj + itemRec.CXondrAj + itemRec.CLianAj;
         decimal salesQty = itemRec.CLianQty + itemRec.CXondrQty;
         // Average value per unit across the three quantity and value pairs, for example 10 units
         // worth 50 gives 5. A zero quantity gives -1.
         decimal avgCost = stockQty == decimal.Zero ? -1.0M : stockVal / stockQty;
         // The check below treats a returned -1 as no cost being available.
         decimal cost = itemRec.GetUnitCost(criteria.CostingMethod);
         decimal profit = -1.0M;
         decimal profitPerc = -1.0M;
         decimal mikroKerdos = -1.0M;
         // Example: avgCost 5 and cost 4 give profit 1. With Last and a price of 8 the percentage
         // is 1 / 8 * 100 = 12.5. With Avg or Fifo it is 1 / 5 * 100 = 20. A sales quantity of 3
         // gives 3.
         if (cost != -1.0M && avgCost != -1.0M) {
            profit = avgCost - cost;
            decimal denom = 0.0M;
            if (criteria.CostingMethod == ItemCostingMethod.Last)
               denom = itemRec.Price;
            else if (criteria.CostingMethod == ItemCostingMethod.Avg || criteria.CostingMethod == ItemCostingMethod.Fifo)
               denom = avgCost;
            // A zero denominator, or a costing method other than the three listed, leaves the
            // percentage at -1 and its cell empty.
            if (denom != decimal.Zero)
               profitPerc = profit / denom * 100M;
            mikroKerdos = salesQty * profit;
         }
         paginator.AddString(itemRec.Item, 18);
         paginator.AddString(itemRec.Descrip, 35);
         paginator.AddDecimal(salesQty, 15, itemRec.Dekadika);

         if (profit == -1.0M) paginator.AddEmptyCell(15);
         else paginator.AddDecimal(profit, 15, database.CompanySettings.ValueDecimalDigits);

         if (profitPerc == -1.0M) paginator.AddEmptyCell(7);
         else paginator.AddDecimal(profitPerc, 7, 2);

         if (mikroKerdos == -1.0M) paginator.AddEmptyCell(15);
         else paginator.AddDecimal(mikroKerdos, 15, database.CompanySettings.ValueDecimalDigits);

         paginator.LineFinished(itemRec);
         // The sales quantity is always added. The profit is added only when it was computed.
         totals.Update(salesQty, mikroKerdos == -1.0M ? 0 : mikroKerdos);
      }

      #endregion Specific

      #region Classes

      public class Criteria : BaseCriteriaItems {
         public Criteria(EmDatabase database, string caption)
            : base(database, caption, "itemsMiktoKerdos") {
            var valueTypes = new QuarofenDropDownListOptions();
            valueTypes.Add(ItemCostingMethod.Last.ToString(), "Τελευταία");
            valueTypes.Add(ItemCostingMethod.Avg.ToString(), "Μέση τιμή");
            valueTypes.Add(ItemCostingMethod.Fifo.ToString(), "FIFO");

            this.criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Είδη χωρίς κίνηση", "ItemsWithoutTxns", false));
            this.criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
            this.criteria.Add(new EvriRio.Reports.Criteria.SelectCriterio("Αποτίμηση με", "CostingMethod", valueTypes, ItemCostingMethod.Last.ToString()));
         }

         public bool ItemsWithoutTxns { get { return Cv.ToBool(this["ItemsWithoutTxns"]); } }

         public ItemCostingMethod CostingMethod {
            // A stored string that names no ItemCostingMethod value falls back to Last.
            get { return Cv.ToString(this["CostingMethod"]).GetEnumValue<ItemCostingMethod>(ItemCostingMethod.Last); }
            set { this["CostingMethod"] = value.ToString(); }
         }
      }

      /// <summary>
      /// Running sums for the closing line. The cell widths in Print, 18, 35, 15, 15, 7 and 15,
      /// line up with the header columns.
      /// </summary>
      class Totals {
         decimal units;
         decimal profit;

         public void Reset() {
            units = default(decimal);
            profit = default(decimal);
         }

         public void Update(decimal units, decimal profit) {
            this.units += units;
            this.profit += profit;
         }

         public void Print(IReportPaginator paginator, int valueDecimals) {
            paginator.SeparatorLine(false);
            paginator.AddString("Σύνολα", 18);
            paginator.AddEmptyCell(35);
            // Units are printed with the company's value decimal digits, not with the item's own
            // decimals.
            paginator.AddDecimal(units, 15, valueDecimals);
            paginator.AddEmptyCell(15);
            paginator.AddEmptyCell(7);
            paginator.AddDecimal(profit, 15, valueDecimals);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
         }
      }
      #endregion Classes
   }
}
