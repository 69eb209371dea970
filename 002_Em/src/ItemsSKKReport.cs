/*
 * Lists items that have a wholesale or retail net-profit coefficient, or all items when blank
 * coefficients are included, and sums the wholesale and retail values per coefficient code. onRun
 * loads item identities through the criteria filter and passes each item that qualifies to
 * handleItemRec, which prints a detail line unless only totals are requested and adds its values
 * to the shared totals dictionary. printTotals then prints one line per coefficient code and a
 * grand total.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Em
{
	class ItemsSKKReport : EmReportBase
	{
		#region Criteria class

		/// <summary>
		/// Adds two flags to the base item criteria; the key strings must match those read by the
		/// properties.
		/// </summary>
		public class Criteria : BaseCriteriaItems
		{
			public Criteria(EmDatabase database, string caption)
				: base (database, caption, "itemsSyntelestesKK")
			{
				criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Είδη με κενούς συντελεστές", "ItemsWithoutSKK", false));
				criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", true));
			}

			public bool ItemsWithoutSKK { get { return EvriRio.Cv.ToBool(this["ItemsWithoutSKK"]); } }
			public bool ShowTotalsOnly { get { return EvriRio.Cv.ToBool(this["ShowTotalsOnly"]); } }
		}

		/// <summary>
		/// Accumulated wholesale and retail values for one coefficient code, with the description
		/// looked up for that code.
		/// </summary>
		private class CategoryTotal
		{
			public string Title = string.Empty;
			public decimal Retail = 0M;
			public decimal Wholesales = 0M;

			public CategoryTotal()
			{
			}
		}

		#endregion

		#region Reporting

		/// <summary>
		/// Keyed by coefficient code and rebuilt at the start of each run; an empty code is a key
		/// of its own.
		/// </summary>
		private Dictionary<string, CategoryTotal> totals;
		private Criteria criteria;

		public ItemsSKKReport(EmDatabase database)
			: base(database)
		{
			Caption = "Συντελεστές Καθαρού Κέρδους";
		}

		public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, EvriRio.ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;
			return true;
		}

		protected override void onHeaderNeeded(EvriRio.IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.AddString("ΣΚΚΧ", 4, HorizontalAlignment.Left);
			paginator.AddString("Χονδρικές", 15, HorizontalAlignment.Right);
			paginator.AddString("ΣΚΚΛ", 4, HorizontalAlignment.Left);
			paginator.AddString("Λιανικές", 15, HorizontalAlignment.Right);
			paginator.LineFinished();
			paginator.SeparatorLine();
		}

		protected override void onRun(EvriRio.IReportPaginator paginator)
		{
			totals = new Dictionary<string, CategoryTotal>();
			// Prepare must already have stored the criteria, because their filter and order choose
			// the items loaded.
			List<EvriRio.PrimaryKey> identities = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < identities.Count; i++)
			{
				if (paginator.Canceled) return;
				// Progress is a whole percentage, e.g. item 3 of 12 gives 25.
				paginator.NotifyProgress(i * 100 / identities.Count);
				ItemRec rec = (ItemRec)database.Items.LoadRec(identities[i]);
				if (rec == null) continue;
				// Without the blank-coefficients flag, an item is kept only when at least one of
				// its two coefficients is non-empty.
				if (criteria.ItemsWithoutSKK || rec.SyntKathKerdLian.Length > 0 || rec.SyntKathKerdXondr.Length > 0)
					handleItemRec(paginator, rec);
			}

			printTotals(paginator);

			paginator.ReportFinished();
		}

		private void handleItemRec(EvriRio.IReportPaginator paginator, ItemRec itemRec)
		{
			// The displayed value is zero when the matching coefficient is empty, so a line never
			// shows an amount under a blank code.
			decimal cXondrAj = itemRec.SyntKathKerdXondr.Length > 0 ? itemRec.CXondrAj : 0M;
			decimal cLianAj = itemRec.SyntKathKerdLian.Length > 0 ? itemRec.CLianAj : 0M;

			if (!criteria.ShowTotalsOnly)
			{
				paginator.AddString(itemRec.Item, 18, HorizontalAlignment.Left);
				paginator.AddString(itemRec.Descrip, 35, HorizontalAlignment.Left);
				paginator.AddString(itemRec.SyntKathKerdXondr, 4, HorizontalAlignment.Left);
				paginator.AddDecimal(cXondrAj, 15, 2);
				paginator.AddString(itemRec.SyntKathKerdLian, 4, HorizontalAlignment.Left);
				paginator.AddDecimal(cLianAj, 15, 2);
				paginator.LineFinished(itemRec);
			}

			//update totals
			updateTotals(itemRec.SyntKathKerdXondr, itemRec.CXondrAj, 0M);
			// Wholesale and retail values go into separate buckets: with wholesale code A1 and an
			// empty retail code, CXondrAj is added to A1's Wholesales and CLianAj to the empty
			// code's Retail.
			updateTotals(itemRec.SyntKathKerdLian, 0M, itemRec.CLianAj);
		}

		private void printTotals(EvriRio.IReportPaginator paginator)
		{
			paginator.SeparatorLine();
			decimal totalRetail = 0M;
			decimal totalWholesales = 0M;

			// The empty code is printed as (χωρίς συντελεστή) instead of code and description; the
			// grand totals are the sums of the per-code lines.
			foreach (string category in totals.Keys)
			{
				string categoryTitle = category.Length == 0 ? "(χωρίς συντελεστή)" : (category + " " + totals[category].Title);
				paginator.AddString("Σύνολο", 18, HorizontalAlignment.Left);
				paginator.AddString(categoryTitle, 35, HorizontalAlignment.Left);
				paginator.AddEmptyCell(4);
				paginator.AddDecimal(totals[category].Wholesales, 15, 2);
				paginator.AddEmptyCell(4);
				paginator.AddDecimal(totals[category].Retail, 15, 2);
				paginator.LineFinished();

				totalWholesales += totals[category].Wholesales;
				totalRetail += totals[category].Retail;
			}

			paginator.SeparatorLine();
			paginator.AddString("Γενικό σύνολο", 18, HorizontalAlignment.Left);
			paginator.AddEmptyCell(35);
			paginator.AddEmptyCell(4);
			paginator.AddDecimal(totalWholesales, 15, 2);
			paginator.AddEmptyCell(4);
			paginator.AddDecimal(totalRetail, 15, 2);
			paginator.LineFinished();
			paginator.SeparatorLine();
		}

		/// <summary>
		/// Adds one wholesale and one retail amount to a code's bucket; each call passes zero for
		/// one of the two.
		/// </summary>
		private void updateTotals(string category, decimal xondr, decimal lian)
		{
			if (!totals.ContainsKey(category))
			{
				//first time encountered, retrieve description and initialize
				CategoryTotal newTotal = new CategoryTotal();
				// The description is looked up only once per code, when its bucket is created.
				newTotal.Title = database.Artabl.SyntelestesKatharouKerdous.GetDescription(category);
				totals[category] = newTotal;
			}
			totals[category].Retail += lian;
			totals[category].Wholesales += xondr;
		}

		#endregion
	}
}
