/*
 * Suggests purchase quantities for items whose stock has fallen to or below their order point, and
 * totals the value of those purchases. onRun creates fresh totals, loads item keys through the
 * criteria filter and order, and hands each loaded record to printMainRec. printMainRec decides
 * whether the item qualifies, prints its row and adds its value to the totals. One option makes
 * pending supplier orders count toward the stock balance and reduce the suggested quantity.
 */
using EvriRio;
using EvriRio.Reports.Criteria;
using System;
using System.Windows.Forms;

namespace Em {
   class ItemsProteinomenesReport : EmReportBase {
      public ItemsProteinomenesReport(EmDatabase database)
         : base(database) {
         Caption = "Προτεινόμενες Αγορές";
      }


      public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria() {
         return new Criteria(database, Caption);
      }


      #region Specific

      Criteria criteria;
      /// <summary>
      /// Must run before the header or the run, because both use the stored criteria. A wrong
      /// criteria type throws ArgumentException.
      /// </summary>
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
         paginator.AddString("Υπόλοιπο", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("Ποσότ.Παραγγ.", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("Κόστος", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("Αξία αγορών", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.LineFinished(null);
         paginator.SeparatorLine(false);
      }

      Totals totals;
      protected override void onRun(IReportPaginator paginator) {
         totals = new Totals();
         var itemPks = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
         for (int i = 0; i < itemPks.Count; i++) {
            if (paginator.Canceled)
               return;
            // Integer percentage of items processed, for example i = 5 of 20 gives 25.
            paginator.NotifyProgress(i * 100 / itemPks.Count);
            ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemPks[i]);
            if (itemRec != null)
               printMainRec(paginator, itemRec);
         }
         totals.Print(paginator, database.CompanySettings.ValueDecimalDigits);
         paginator.ReportFinished();
      }

      private void printMainRec(IReportPaginator paginator, ItemRec itemRec) {
         decimal ypolBal = itemRec.YpoloipoQty;
         // Example with order point 5, balance 4 and 3 units on order: with the option on, 7 > 5
         // and the item is skipped. With it off, 4 <= 5 and the item is printed.
         if (criteria.ConsiderPurchOrders) ypolBal += itemRec.VOrderQty;
         if (ypolBal > itemRec.OrderPoint)
            return;
         decimal qty = itemRec.OrderQty;
         // For example, an order quantity of 10 less 3 units on order suggests 7. If more units
         // are on order than the order quantity, the result is negative.
         if (criteria.ConsiderPurchOrders) qty -= itemRec.VOrderQty;
         // Without this check, every item with neither an order point nor an order quantity would
         // be listed whenever its balance was zero or less.
         if (itemRec.OrderPoint == decimal.Zero && itemRec.OrderQty == decimal.Zero)
            return;
         // Purchase value is the suggested quantity times the item cost, for example 7 * 2.50 =
         // 17.50.
         decimal val = qty * itemRec.Cost;
         paginator.AddString(itemRec.Item, 18);
         paginator.AddString(itemRec.Descrip, 35);
         // This column shows the plain balance, without pending orders, even when the option is
         // on.
         paginator.AddDecimal(itemRec.YpoloipoQty, 15, itemRec.Dekadika);
         paginator.AddDecimal(qty, 15, itemRec.Dekadika);
         paginator.AddDecimal(itemRec.Cost, 15, database.CompanySettings.ValueDecimalDigits);
         paginator.AddDecimal(val, 15, database.CompanySettings.ValueDecimalDigits);
         paginator.LineFinished(itemRec);
         totals.Update(val);
      }

      #endregion Specific

      #region Classes

      public class Criteria : BaseCriteriaItems {
         public Criteria(EmDatabase database, string caption)
            : base(database, caption, "itemsProteinomenes") {
            this.criteria.Add(new BooleanCriterio("Να ληφθούν υπ' όψιν οι παραγγελίες σε προμηθευτές;", "ConsiderPurchOrders", false));
         }

         public bool ConsiderPurchOrders { get { return Cv.ToBool(this["ConsiderPurchOrders"]); } }
      }

      /// <summary>
      /// Sums the row values. Print leaves the first five columns empty so the sum sits under the
      /// purchase value column.
      /// </summary>
      class Totals {
         decimal value;

         public void Reset() {
            value = default(decimal);
         }

         public void Update(decimal val) {
            value += val;
         }

         public void Print(IReportPaginator paginator, int valueDecimals) {
            paginator.SeparatorLine(false);
            paginator.AddString("Σύνολα", 18);
            paginator.AddEmptyCell(35);
            paginator.AddEmptyCell(15);
            paginator.AddEmptyCell(15);
            paginator.AddEmptyCell(15);
            paginator.AddDecimal(value, 15, valueDecimals);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
         }
      }
      #endregion Classes
   }
}
