/*
 * Lists items whose last sales or purchase date falls before a chosen cutoff date. Prepare stores
 * the typed criteria, and both the page header and each row read them. onRun loads item keys with
 * the criteria's SQL filter and order, then loads each record and prints it unless its date is on
 * or after the cutoff. The movement choice switches the date, price and quantity columns between
 * the sales fields and the purchase fields.
 */
using EvriRio;
using EvriRio.Reports.Criteria;
using System;
using System.Windows.Forms;

namespace Em {
   class ItemsInactivatedReport : EmReportBase {
      public ItemsInactivatedReport(EmDatabase database)
         : base(database) {
         Caption = "Μη ενεργά είδη";
      }


      public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria() {
         return new Criteria(database, Caption);
      }


      #region Specific

      Criteria criteria;
      /// <summary>
      /// Prepare must run before onHeaderNeeded and onRun, because both read the criteria field. A
      /// criteria object of any other type throws ArgumentException.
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
         paginator.AddString("Τιμή", 15);
         // The fourth column's label follows UseSales so that it matches the quantity that
         // printMainRec picks.
         paginator.AddString(criteria.UseSales ? "Πωλήσεις έτους" : "Αγορές έτους", 15);
         paginator.AddString("Τελ. ημ/νία", 12);
         paginator.LineFinished(null);
         paginator.SeparatorLine(false);
      }

      protected override void onRun(IReportPaginator paginator) {
         // The date cutoff is not part of this SQL filter. It is applied per record in
         // printMainRec, so every item that passes the base filter is loaded.
         var itemPks = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
         for (int i = 0; i < itemPks.Count; i++) {
            if (paginator.Canceled)
               return;
            // Integer percentage, for example i = 3 of 8 items gives 300 / 8 = 37. An empty list
            // never enters the loop, so there is no division by zero.
            paginator.NotifyProgress(i * 100 / itemPks.Count);
            var itemRec = (ItemRec)database.Items.LoadRec(itemPks[i]);
            if (itemRec != null)
               printMainRec(paginator, itemRec);
         }
         paginator.ReportFinished();
      }

      private void printMainRec(IReportPaginator paginator, ItemRec itemRec) {
         DateTime lastCustDate;
         decimal price;
         decimal qty;
         if (criteria.UseSales) {
            lastCustDate = itemRec.CLastDate;
            price = itemRec.Price;
            qty = itemRec.YtdExQty;
         } else {
            lastCustDate = itemRec.VLastDate;
            price = itemRec.Cost;
            qty = itemRec.YtdEisQty;
         }
         // The comparison is strict, so an item whose last date equals the cutoff is skipped along
         // with later ones.
         if (lastCustDate >= criteria.LastDate)
            return;
         paginator.AddString(itemRec.Item, 18);
         paginator.AddString(itemRec.Descrip, 35);
         paginator.AddDecimal(price, 15, database.CompanySettings.ValueDecimalDigits);
         paginator.AddDecimal(qty, 15, itemRec.Dekadika);
         paginator.AddDate(lastCustDate, 12);
         paginator.LineFinished(itemRec);
      }

      #endregion Specific

      #region Classes

      public class Criteria : BaseCriteriaItems {
         public Criteria(EmDatabase database, string caption)
            : base(database, caption, "itemsInactivated") {
            this.Orders.Add(new Order("Ημ/νία τελευταίας πώλησης", "CLDATE DESC, ITEM"));
            this.Orders.Add(new Order("Ημ/νία τελευταίας αγοράς", "VLDATE DESC, ITEM"));
            // Count - 2 selects the first of the two orders just appended, ordering by last sale
            // date, whatever orders the base class added before them.
            this.OrderIndex = this.Orders.Count - 2;

            // The default cutoff is three months before today.
            this.criteria.Add(new SingleDateCriterio("Ημ/νία τελευταίας κίνησης", "LastDate", System.DateTime.Today.AddMonths(-3)));

            var options = new QuarofenDropDownListOptions();
            options.Add("s", "Πωλήσεις");
            options.Add("p", "Αγορές");
            this.criteria.Add(new SelectCriterio("Επιλογή κίνησης", "TxnColumn", options, "s"));
         }

         public DateTime LastDate { get { return Cv.ToDateTime(this["LastDate"]); } }
         /// <summary>
         /// Any stored value other than "s" is treated as purchases.
         /// </summary>
         public bool UseSales { get { return Cv.ToString(this["TxnColumn"]) == "s"; } }
      }

      #endregion Classes
   }
}
