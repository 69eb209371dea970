/*
 * Prints per-item ratios: yearly sales quantity, two percentages built from price and cost, the
 * gain of yearly sales value over purchase value, and a stock turnover rate. Each ratio whose
 * denominator is zero is set to -1 and printed as an empty cell. onRun loads item keys through the
 * criteria filter and order and prints one row for each record that loads. The Criteria subclass
 * adds no options to its base.
 */
using EvriRio;
using System;

namespace Em {
   class ItemsSyntelestesReport : EmReportBase {
      public ItemsSyntelestesReport(EmDatabase database) : base(database) {
         Caption = "Συντελεστές ειδών αποθήκης";
      }


      public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria() {
         return new Criteria(database, this.Caption);
      }


      #region Specific

      Criteria criteria;
      /// <summary>
      /// Stores the criteria for onRun and throws ArgumentException for any other criteria type.
      /// </summary>
      public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, ReportOutputInfo output, System.Windows.Forms.Form ownerForm) {
         if (criteria is Criteria == false)
            throw new ArgumentException("Criteria is wrong type");
         this.criteria = (Criteria)criteria;
         return true;
      }

      protected override void onHeaderNeeded(IReportPaginator paginator) {
         this.standardPageHeader(paginator);
         paginator.AddString("Κωδικός", 18);
         paginator.AddString("Περιγραφή", 35);
         paginator.AddString("Πωλήσεις έτους", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("%M.Κέρδους", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("%Markup", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("Συντ.αποσβ.", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.AddString("Κυκλ.ταχύτητα", 15, System.Windows.Forms.HorizontalAlignment.Right);
         paginator.LineFinished(null);
         paginator.SeparatorLine(false);
      }

      protected override void onRun(IReportPaginator paginator) {
         var itemPks = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
         for (int i = 0; i < itemPks.Count; i++) {
            if (paginator.Canceled)
               return;
            // Integer progress percentage, for example i = 2 of 8 gives 25.
            paginator.NotifyProgress(i * 100 / itemPks.Count);
            ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemPks[i]);
            if (itemRec != null)
               printMainRec(paginator, itemRec);
         }
         paginator.ReportFinished();
      }

      private void printMainRec(IReportPaginator paginator, ItemRec itemRec) {
         decimal salesQty = itemRec.CLianQty + itemRec.CXondrQty;
         // Example with price 10 and cost 8: markupPerc is 2 / 10 * 100 = 20 and profitPerc is 2 /
         // 8 * 100 = 25.
         decimal markupPerc = itemRec.Price == 0 ? -1.0M : (itemRec.Price - itemRec.Cost) / itemRec.Price * 100M;
         decimal profitPerc = itemRec.Cost == 0 ? -1.0M : (itemRec.Price - itemRec.Cost) / itemRec.Cost * 100M;
         decimal ytdSalesVal = itemRec.CLianAj + itemRec.CXondrAj;
         decimal ytdPurchVal = itemRec.VLianAj + itemRec.VXondrAj;
         // Gain of year-to-date sales value over purchase value, for example sales 1200 and
         // purchases 1000 give 20.
         decimal invest = ytdPurchVal == 0 ? -1.0M : (ytdSalesVal - ytdPurchVal) / ytdPurchVal * 100M;
         decimal turnRate = -1M;
         // υπολογίζουμε το μ.ο. του υπολοίπου στην αποθήκη
         decimal ypAvg = itemRec.ApEisQty;
         // ypCta counts the periods that had movement. The opening quantities count as one period
         // when their sum is not zero.
         decimal ypExer = itemRec.ApExQty;
         decimal ypCta = itemRec.ApEisQty + itemRec.ApExQty == decimal.Zero ? 0 : 1;
         for (int m = 0; m < 12; m++) {
            // For each of the 12 months the code reads index m + 12 as the in-quantity and index m
            // as the out-quantity. A month counts only if the two together are not zero.
            decimal monthYpEis = itemRec.YpoloipaQtys.GetMonthlySum(m + 12);
            decimal monthYpEx = itemRec.YpoloipaQtys.GetMonthlySum(m);
            ypAvg += monthYpEis;
            ypExer += monthYpEx;
            if (monthYpEis + monthYpEx != decimal.Zero)
               ypCta++;
         }
         // το μ.ο.του υπολοίπου στην αποθήκη (ποσότητα)
         if (ypCta != decimal.Zero && ypAvg - ypExer != decimal.Zero) {
            // το μ.ο.του υπολοίπου στην αποθήκη (αξία)
            decimal ypAvgVal = (ypAvg - ypExer) / ypCta;
            // The average quantity is turned into a value at the item's current cost.
            ypAvgVal *= itemRec.Cost;
            if (ypAvgVal != decimal.Zero) {
               // Example: totals of 130 in and 70 out over 6 periods give an average of 10 units.
               // At cost 8 that is 80, so a sales value of 400 gives a turnover of 5.
               turnRate = (itemRec.CLianAj + itemRec.CXondrAj) / ypAvgVal;
            }
         }
         paginator.AddString(itemRec.Item, 18);
         paginator.AddString(itemRec.Descrip, 35);
         paginator.AddDecimal(salesQty, 15, itemRec.Dekadika);

         if (markupPerc == -1.0M) paginator.AddEmptyCell(15);
         else paginator.AddDecimal(markupPerc, 15, 2);

         if (profitPerc == -1.0M) paginator.AddEmptyCell(15);
         else paginator.AddDecimal(profitPerc, 15, 2);

         if (invest == -1.0M) paginator.AddEmptyCell(15);
         else paginator.AddDecimal(invest, 15, database.CompanySettings.ValueDecimalDigits);

         if (turnRate == -1.0M) paginator.AddEmptyCell(15);
         else paginator.AddDecimal(turnRate, 15, 2);

         paginator.LineFinished(itemRec);
      }

      #endregion Specific

      #region Classes

      /// <summary>
      /// Uses only the filters and orders of BaseCriteriaItems.
      /// </summary>
      public class Criteria : BaseCriteriaItems {
         public Criteria(EmDatabase database, string caption)
            : base(database, caption, "itemsSyntelestes") {
         }
      }

      #endregion Classes
   }
}
