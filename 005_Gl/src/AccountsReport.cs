/*
 * Lists the chart of accounts as a paged report, one row per account with its degree, status,
 * category and type descriptions. CreateCriteria builds the nested Criteria, whose fields become a
 * SQL filter and order. Prepare must run before onRun, because it keeps that Criteria and
 * normalises its mask. onRun loads the matching account keys, then each record, drops those the
 * mask rejects and hands the rest to printMainRec, which adds a separator whenever the degree
 * changes. onHeaderNeeded prints column titles whose widths match the row cells.
 */
using EvriRio;
using EvriRio.Reports.Criteria;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Gl
{
	internal class AccountsReport : GlReportBase
	{
		/// <summary>
		/// Set by Prepare; onRun and printMainRec read it, so Prepare has to run first.
		/// </summary>
		private Criteria criteria;
		/// <summary>
		/// Degree of the last printed row. Empty means nothing has been printed yet, so the first
		/// row never gets a separator above it.
		/// </summary>
		private string lastDegree = string.Empty;

		public AccountsReport(GlDatabase database) : base(database)
		{
			Caption = "Λογιστικό Σχέδιο";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption, database.Year);
		}

		/// <summary>
		/// Rejects any criteria object not built by CreateCriteria. It then rewrites the mask by
		/// parsing and re-formatting it, so MaskPasses in onRun gets the normalised form of what
		/// the user typed.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;
			this.criteria.Mask = GlLogic.FormatAccountMask(GlLogic.ParseAccountMask(this.criteria.Mask));

			return true;
		}

		/// <summary>
		/// The widths here (15, 1, 35, 10, 4, 30, 1, 30) must stay in step with the cells
		/// printMainRec adds, or the titles and values drift out of line.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδικός", 15, HorizontalAlignment.Left);
			paginator.AddString("Β", 1, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.AddString("Κατάσταση", 10, HorizontalAlignment.Left);
			paginator.AddString("Κατγ", 4, HorizontalAlignment.Left);
			paginator.AddString("Κατηγορία", 30, HorizontalAlignment.Left);
			paginator.AddString("Τ", 1, HorizontalAlignment.Left);
			paginator.AddString("Τύπος", 30, HorizontalAlignment.Left);

			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Filtering and ordering happen in SQL. The mask is applied afterwards in memory, one
			// record at a time.
			List<PrimaryKey> identities = database.Accounts.LoadIdentities(
				criteria.GetSqlFilter(),
				criteria.GetSqlOrder());

			for (int i = 0; i < identities.Count; ++i)
			{
				if (paginator.Canceled)
				{
					return;
				}

				// Integer percentage of keys processed: with 4 keys, i = 1 gives 25. An empty list
				// never enters the loop, so the division never sees a zero count.
				paginator.NotifyProgress((i * 100) / identities.Count);

				AccountRec rec = (AccountRec)database.Accounts.LoadRec(identities[i]);
				// A key whose record no longer loads is skipped without a row.
				if (rec != null)
				{
					if (GlLogic.MaskPasses(criteria.Mask, rec.Account))
					{
						printMainRec(paginator, rec);
					}
				}
			}

			paginator.ReportFinished();
		}

		private void printMainRec(IReportPaginator paginator, AccountRec rec)
		{
			// Example: degrees 1, 1, 2 give one separator, between the second and third rows. A
			// record with an empty degree leaves lastDegree empty, so it neither triggers a
			// separator nor counts as a previous group.
			if (lastDegree != rec.Degree)
			{
				if (lastDegree.Length > 0)
				{
					paginator.SeparatorLine(false);
				}
				lastDegree = rec.Degree;
			}

			string active = rec.Active ? "Ενεργός" : "Αδρανής";
			string degree = rec.Degree;
			string description = rec.Description;
			string category = rec.Category;
			// Category and type codes are printed next to their descriptions, looked up in the
			// general table and the type strategy.
			string catDescr = database.Gltabl.AccountCategories.GetDescription(category);
			string lType = rec.LType;
			string typeEmpl = criteria.TypeStrategy.GetAccountTypeDescription(lType);

			paginator.AddString(rec.Account, 15, HorizontalAlignment.Left);
			paginator.AddString(degree, 1, HorizontalAlignment.Left);
			paginator.AddString(description, 35, HorizontalAlignment.Left);
			paginator.AddString(active, 10, HorizontalAlignment.Left);
			paginator.AddString(category, 4, HorizontalAlignment.Left);
			paginator.AddString(catDescr, 30, HorizontalAlignment.Left);
			paginator.AddString(lType, 1, HorizontalAlignment.Left);
			paginator.AddString(typeEmpl, 30, HorizontalAlignment.Left);

			paginator.LineFinished(rec);
		}

		/// <summary> Περιγραφή δεδομένων εισόδου εντολής </summary>
		public class Criteria : BaseCriteria
		{
			private Year year;
			private AccountTypeStrategy typeStrategy;
			private LookupRangeCriterio acntCrit;
			private LookupRangeCriterio descrCrit;
			private StringCriterio maskCrit;
			private LookupRangeCriterio categoryCrit;
			private SelectCriterio fromTypeCrit;
			private SelectCriterio toTypeCrit;
			private IntegerRangeCriterio degreeCrit;

			/// <summary>
			/// Registers the sort orders and the input fields in display order. The names given to
			/// each criterio ("Mask", "FromType", ...) are the keys the properties below read back.
			/// </summary>
			public Criteria(GlDatabase database, string caption, Year year)
				: base(database, caption, "accountsReport")
			{
				this.year = year;
				// Built from the same year as the report, so the type options offered and the
				// descriptions printed in rows agree.
				this.typeStrategy = new AccountTypeStrategy(year);

				Orders.Add(new Order("Κωδικό", "GLACNT"));
				Orders.Add(new Order("Περιγραφή", "GLDESC, GLACNT"));
				Orders.Add(new Order("Κατηγορία", "GLCATAG, GLACNT"));
				Orders.Add(new Order("Τύπο", "LTYPE, GLACNT"));

				acntCrit = new LookupRangeCriterio(
					"Λογαριασμός", "Account",
					database.Accounts, "GLACNT", 15,
					"GLDESC", 30, null, true);

				descrCrit = new LookupRangeCriterio(
					"Περιγραφή", "Description",
					database.Accounts, "GLDESC", 30,
					null, 0, null, true);

				categoryCrit = new LookupRangeCriterio(
					"Κατηγορία", "Category",
					database.Gltabl, "PA_CODE", 4,
					"PA_DESCR", 30, database.Gltabl.AccountCategories.GetSqlFilter(), true);

				fromTypeCrit = new SelectCriterio(
					"Από τύπο", "FromType", typeStrategy.GetSelectOptions(true), string.Empty);

				toTypeCrit = new SelectCriterio(
					"Εως τύπο", "ToType", typeStrategy.GetSelectOptions(true), string.Empty);

				maskCrit = new StringCriterio(
					"Μάσκα", "Mask", 15, GlLogic.GetDefaultMask());

				// Degree range input from 1 up to the highest degree GlLogic returns, with width
				// 3.
				degreeCrit = new IntegerRangeCriterio(
					"Βαθμός", "Degree", 3, 1, GlLogic.GetHighestDegree());

				criteria.Add(new OrderCriterio("Ταξινόμηση", Orders));
				criteria.Add(new GapCriterio());

				criteria.Add(acntCrit);
				criteria.Add(descrCrit);
				criteria.Add(categoryCrit);
				criteria.Add(fromTypeCrit);
				criteria.Add(toTypeCrit);
				criteria.Add(maskCrit);
				criteria.Add(degreeCrit);

				criteria.Add(new GapCriterio());
			}

			public AccountTypeStrategy TypeStrategy { get { return typeStrategy; } }
			public string Mask { get { return Cv.ToString(this["Mask"]); } set { this["Mask"] = value; } }
			public string FromType { get { return Cv.ToString(this["FromType"]); } }
			public string ToType { get { return Cv.ToString(this["ToType"]); } }
			/// <summary>
			/// Read under the keys "DegreeFrom" and "DegreeTo", not under the "Degree" name the
			/// range criterio was created with.
			/// </summary>
			public int FromDegree { get { return Cv.ToInteger(this["DegreeFrom"]); } }
			public int ToDegree { get { return Cv.ToInteger(this["DegreeTo"]); } }

			/// <summary>
			/// Combines the account, description and category ranges, the optional type bounds and
			/// the degree range into one AND-ed condition.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				List<string> conditions = new List<string>();

				conditions.Add(acntCrit.GetSqlFilter(Database.Driver, this, "GLACNT"));
				conditions.Add(descrCrit.GetSqlFilter(Database.Driver, this, "GLDESC"));
				conditions.Add(categoryCrit.GetSqlFilter(Database.Driver, this, "GLCATAG"));

				// An empty type selection, the initial value, adds no bound. The bounds compare
				// LTYPE as strings.
				if (FromType.Length > 0)
				{
					conditions.Add("LTYPE >= " + Database.Driver.FormatString(FromType));
				}
				if (ToType.Length > 0)
				{
					conditions.Add("LTYPE <= " + Database.Driver.FormatString(ToType));
				}

				conditions.Add(degreeCrit.GetSqlFilter(Database.Driver, this, "GLDEGR"));

				return SqlSyntax.And(conditions);
			}
		}
	}
}
