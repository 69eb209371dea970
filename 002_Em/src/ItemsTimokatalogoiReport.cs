/*
 * Prints a price list of items, with one or two lines per item depending on the chosen price list.
 * Prepare stores the Criteria that both the header and the row methods read, so it must run before
 * onHeaderNeeded or onRun. onRun loads the matching item keys and passes each loaded record to
 * printMainRec. printMainRec takes a discount percentage and a VAT rate from the item's related
 * records. Every printed price goes through withoutVat and withVat, which apply the discount first
 * and then convert according to whether the stored prices include VAT.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	/// <summary>
	/// Το report 'Τιμοκαταλογοι' υποστηρίζει κριτήρια τα οποία κληρονομούν από τον BaseCriteriaItems.
	/// </summary>
	internal class ItemsTimokatalogoiReport : EmReportBase
	{
		public ItemsTimokatalogoiReport(EmDatabase database) : base(database)
		{
            Caption = "Τιμοκατάλογοι Αποθήκης";
        }

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, System.Windows.Forms.Form ownerForm)
		{
            // Any criteria object other than this report's own Criteria is rejected before the
            // field is set.
            if (!(criteria is Criteria))
                throw new ArgumentException("Criteria is wrong type");
            this.criteria = (Criteria)criteria;
            return true;
		}

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            // PriceList 9 gets two heading lines, one for the five prices and one for their
            // VAT-inclusive forms. These match the two data lines that printMainRec writes per
            // item.
            if (criteria.PriceList == 9)
            {
                paginator.AddString("Κωδικός", 18, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Περιγραφή", 35, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("ΦΠΑ", 5, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Τιμή 1", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τιμή 2", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τιμή 3", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τιμή 4", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τιμή 5", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.LineFinished(null);

                // Empty cells of widths 18, 35 and 5 place the second heading line under the five
                // price columns.
                paginator.AddEmptyCell(18);
                paginator.AddEmptyCell(35);
                paginator.AddEmptyCell(5);
                paginator.AddString("Τ.1 με ΦΠΑ", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τ.2 με ΦΠΑ", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τ.3 με ΦΠΑ", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τ.4 με ΦΠΑ", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Τ.5 με ΦΠΑ", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.LineFinished(null);
            }
            else
            {
                // Every other list has a single base-price column and a single VAT-inclusive
                // column. The widths must match the row written in printMainRec's else branch.
                paginator.AddString("Κωδικός", 18, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Περιγραφή", 35, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("ΦΠΑ", 5, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Βασική τιμή", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.AddString("Με ΦΠΑ", 14, System.Windows.Forms.HorizontalAlignment.Right);
                paginator.LineFinished(null);
            }
            // The separator closes the heading block on every page.
            paginator.SeparatorLine(false);
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Keys are loaded first, filtered and ordered by the criteria's SQL, and then each
            // record is loaded by key. A key whose record loads as null is skipped.
            List<PrimaryKey> ids = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

            for (int i = 0; i < ids.Count; i++)
            {
                // A cancelled run returns without calling ReportFinished.
                if (paginator.Canceled)
                    return;
                // This is an integer percentage of the keys already processed. With 4 keys the
                // passes report 0, 25, 50 and 75.
                paginator.NotifyProgress(i * 100 / ids.Count);
                ItemRec itemRec = (ItemRec)database.Items.LoadRec(ids[i]);
                if (itemRec != null)
                    printMainRec(paginator, itemRec);
            }

            paginator.ReportFinished();
        }

        private void printMainRec(IReportPaginator paginator, ItemRec itemRec)
        {
            decimal disc = 0;
            // A discount applies only when a zone other than 0 is chosen and the item has a
            // related class. Otherwise disc stays 0.
            if (criteria.DiscZone > 0 && itemRec.RelatedClass != null)
                disc = itemRec.RelatedClass.DiscountPercentage(criteria.DiscZone);

            decimal vatType = 0;
            // An item without a related VAT record is priced with a rate of 0.
            if (itemRec.RelatedVat1 != null)
                vatType = itemRec.RelatedVat1.Percentage;

            // The first line holds the five prices without VAT and the second holds the same
            // prices with VAT. Both lines pass itemRec to LineFinished.
            if (criteria.PriceList == 9)
            {
                paginator.AddString(itemRec.Item, 18, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(itemRec.Descrip, 35, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddDecimal(vatType, 5, 2);
                paginator.AddDecimal(withoutVat(itemRec.Price, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withoutVat(itemRec.Price2, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withoutVat(itemRec.Price3, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withoutVat(itemRec.Price4, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withoutVat(itemRec.Price5, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.LineFinished(itemRec);

                paginator.AddEmptyCell(18);
                paginator.AddEmptyCell(35);
                paginator.AddEmptyCell(5);
                paginator.AddDecimal(withVat(itemRec.Price, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withVat(itemRec.Price2, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withVat(itemRec.Price3, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withVat(itemRec.Price4, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withVat(itemRec.Price5, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.LineFinished(itemRec);
            }
            else
            {
                decimal price = 0;
                // 0 selects the cost and 1 to 5 select the matching price. Any other value that is
                // not 9 leaves the price at 0.
                if (criteria.PriceList == 0)
                    price = itemRec.Cost;
                else if (criteria.PriceList == 1)
                    price = itemRec.Price;
                else if (criteria.PriceList == 2)
                    price = itemRec.Price2;
                else if (criteria.PriceList == 3)
                    price = itemRec.Price3;
                else if (criteria.PriceList == 4)
                    price = itemRec.Price4;
                else if (criteria.PriceList == 5)
                    price = itemRec.Price5;

                paginator.AddString(itemRec.Item, 18, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(itemRec.Descrip, 35, System.Windows.Forms.HorizontalAlignment.Left);
                // The VAT rate always prints with 2 decimals, whatever the company's price
                // decimals are.
                paginator.AddDecimal(vatType, 5, 2);
                paginator.AddDecimal(withoutVat(price, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.AddDecimal(withVat(price, disc, vatType), 14, database.CompanySettings.PriceDecimalDigits);
                paginator.LineFinished(itemRec);
            }
        }

        /// <summary>
        /// The discount is applied first. VAT is removed only when the criteria say the stored
        /// prices include it; otherwise the discounted price is already without VAT.
        /// </summary>
        private decimal withoutVat(decimal price, decimal discPercent, decimal vatPercent)
        {
            price = QuarofenMath.ApplyDiscount(price, discPercent);
            if (criteria.PricesIncludeVat)
                return QuarofenMath.RemoveVat(price, vatPercent);
            return price;
        }

        /// <summary>
        /// This is the mirror of withoutVat: discount first, then VAT is added only when the stored
        /// prices exclude it. For any price, only one of the two printed columns is converted.
        /// </summary>
        private decimal withVat(decimal price, decimal discPercent, decimal vatPercent)
        {
            price = QuarofenMath.ApplyDiscount(price, discPercent);
            if (!criteria.PricesIncludeVat)
                return QuarofenMath.AddVat(price, vatPercent);
            return price;
        }

        private ItemsTimokatalogoiReport.Criteria criteria;

        /// <summary>
        /// Adds the price-list, discount-zone and VAT-inclusion choices to the item filters. The
        /// properties read them back by the same key strings.
        /// </summary>
        public class Criteria : BaseCriteriaItems
		{
			public Criteria(EmDatabase database, string caption) : base(database, caption, "itemsTimokatalogoi")
			{
                // Option keys are digit strings that PriceList parses with Cv.ToInteger. Key 9 is
                // tested for by value in onHeaderNeeded and printMainRec.
                QuarofenDropDownListOptions priceStuffOption = new QuarofenDropDownListOptions();
                priceStuffOption.Add("0", "Τιμή κόστους");
                priceStuffOption.Add("1", "Τιμή 1");
                priceStuffOption.Add("2", "Τιμή 2");
				priceStuffOption.Add("3", "Τιμή 3");
                priceStuffOption.Add("4", "Τιμή 4");
                priceStuffOption.Add("5", "Τιμή 5");
                priceStuffOption.Add("9", "Ολες οι τιμές");

                // Key 0 leaves disc at 0. Keys 1 to 9 are passed as the zone to
                // DiscountPercentage.
                QuarofenDropDownListOptions priceStuffOptionDisc = new QuarofenDropDownListOptions();
                priceStuffOptionDisc.Add("0", "Καμμία");
				priceStuffOptionDisc.Add("1", "Εκπτωση 1");
                priceStuffOptionDisc.Add("2", "Εκπτωση 2");
                priceStuffOptionDisc.Add("3", "Εκπτωση 3");
                priceStuffOptionDisc.Add("4", "Εκπτωση 4");
                priceStuffOptionDisc.Add("5", "Εκπτωση 5");
				priceStuffOptionDisc.Add("6", "Εκπτωση 6");
                priceStuffOptionDisc.Add("7", "Εκπτωση 7");
                priceStuffOptionDisc.Add("8", "Εκπτωση 8");
                priceStuffOptionDisc.Add("9", "Εκπτωση 9");

                criteria.Add(new GapCriterio());
				criteria.Add(new SelectCriterio("Τιμοκατάλογος", "PriceList", priceStuffOption, "1"));
                criteria.Add(new SelectCriterio("Έκπτωση ομάδας", "DiscZone", priceStuffOptionDisc, "0"));
                // This flag decides which of withoutVat or withVat converts the price and which
                // prints it only discounted.
                criteria.Add(new BooleanCriterio("Οι τιμές περιέχουν ΦΠΑ", "PricesIncludeVat", false));
            }

			public int PriceList
			{
				get
				{
					return Cv.ToInteger(this["PriceList"]);
				}
			}
			
			public int DiscZone
			{
				get
				{
                    return Cv.ToInteger(this["DiscZone"]);
				}
			}
			
			public bool PricesIncludeVat
			{
				get
				{
					return Cv.ToBool(this["PricesIncludeVat"]);
				}
			}
		}
	}
}
