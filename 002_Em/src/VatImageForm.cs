/*
 * Shows a VAT summary for eight categories, read from the FpaCategories records with codes 01 to
 * 08, plus a totals line, in a read-only grid bound to formModel's Lines list. F9 zeroes the
 * stored year-to-date totals. F10 asks for a date range and rebuilds the stored values in a
 * background task from document sums. Both keys then reload the grid from the stored records.
 * Ctrl+P prints through VatImageReport, which reads the same Lines list, so the printout matches
 * what the grid last showed.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.ComponentModel;
using System.Windows.Forms;
using Em.Artabl.Records;

namespace Em
{
	public class VatImageForm : QuarofenForm
	{
		private IModel formModel;
		private EmDatabase database;
		private QuarofenGrid grid;
		/// <summary>
		/// The default period runs from the first day of the current month to today. Each recalc
		/// lets the user change both dates and keeps them for the next run.
		/// </summary>
		private DateTime toDate = DateTime.Today;
		private DateTime fromDate = new DateTime(DateTime.Today.Year,DateTime.Today.Month,1);

		public VatImageForm(EmDatabase database)
		{
			Text = "Εικόνα Φ.Π.Α.";
			SetSize(13,100);
			this.database = database;
		}

		protected override void OnShown(EventArgs e)
		{
			CloseOnEscape = true;
			doSays();
			// formModel and its Lines list must exist before Bind and loadData, because the grid
			// binds to Lines by name and loadData fills it.
			formModel = new ModelBase();
			formModel["Lines"] = new ModelList();
			Bind(formModel);
			loadData();
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			// Returning true marks the key as handled, so the base form does not process it as
			// well.
			if(keyData==System.Windows.Forms.Keys.F9)
			{
				zeroData();
				loadData();
				return true;
			}

			if(keyData==System.Windows.Forms.Keys.F10)
			{
				recalc();
				loadData();
				return true;
			}

			if(keyData==(System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control))
			{
				print();
				return true;
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		private void doSays()
		{
			QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
			columns.Add(new QuarofenGridColumn("CAPTION","Κατηγορία",10));
			columns.Add(new QuarofenGridColumn("KAP","Καθαρή αξία\r\nΠωλήσεων",15,2,System.Windows.Forms.HorizontalAlignment.Right));
			columns.Add(new QuarofenGridColumn("AFP","Αξία ΦΠΑ\r\nΠωλήσεων",15,2,System.Windows.Forms.HorizontalAlignment.Right));
			columns.Add(new QuarofenGridColumn("KAA","Καθαρή αξία\r\nΑγορών",15,2,System.Windows.Forms.HorizontalAlignment.Right));
			columns.Add(new QuarofenGridColumn("AFA","Αξία ΦΠΑ\r\nΑγορών",15,2,System.Windows.Forms.HorizontalAlignment.Right));
			columns.Add(new QuarofenGridColumn("GIVE","Προς απόδοση",13,2,System.Windows.Forms.HorizontalAlignment.Right));

			grid = Grid(1,1,11,100,"Lines",columns,ModelBase.DefaultFactory);
			grid.ReadOnly = true;
			Say(13,1,"F9: Μηδενισμός,  F10: Υπολογισμός,  Ctrl+P: Εκτύπωση");
		}

		private void loadData()
		{
			decimal totalKap = 0;
			decimal totalAfp = 0;
			decimal totalKaa = 0;
			decimal totalAfa = 0;
			decimal totalGive = 0;

			ModelList lines = formModel.RelatedModelList("Lines");
			// Lines is cleared first so each load replaces the rows instead of appending to them.
			lines.Clear();

			for(int i=1;i<=8;++i)
			{
				// Building the code as "0" plus the index gives 01 through 08.
				string code = "0" + i.ToString();
				FpaArtablRec rec = (FpaArtablRec)database.Artabl.FpaCategories.LoadRec(code);

				// A missing category record yields an all-zero row, so the grid still shows eight
				// category rows plus the totals row.
				decimal percentage = rec==null ? 0 : rec.Percentage;
				decimal kap = rec==null ? 0 : rec.SalesCleanValue;
				decimal afp = rec==null ? 0 : rec.SalesFpaValue;
				decimal kaa = rec==null ? 0 : rec.PurchasesCleanValue;
				decimal afa = rec==null ? 0 : rec.PurchasesFpaValue;

				IModel newLine = new ModelBase();
				newLine["CAPTION"] = string.Format("{0}: {1}%",i,Cv.ToString(percentage));
				newLine["KAP"] = kap;
				newLine["AFP"] = afp;
				newLine["KAA"] = kaa;
				newLine["AFA"] = afa;
				// GIVE is sales VAT minus purchases VAT. For example, 240 and 100 give 140, and a
				// negative result means purchases carry more VAT.
				newLine["GIVE"] = afp-afa;
				lines.Add(newLine);

				totalKap += kap;
				totalAfp += afp;
				totalKaa += kaa;
				totalAfa += afa;
				totalGive += (afp-afa);
			}

			{
				// The totals row is added last, and VatImageReport relies on that order when it
				// draws a separator before the final row.
				IModel totalsLine = new ModelBase();
				totalsLine["CAPTION"]  = "Σύνολα";
				totalsLine["KAP"] = totalKap;
				totalsLine["AFP"] = totalAfp;
				totalsLine["KAA"] = totalKaa;
				totalsLine["AFA"] = totalAfa;
				totalsLine["GIVE"] = totalGive;
				lines.Add(totalsLine);
			}
		}

		private void zeroData()
		{
			ArtablTable table = database.Artabl;
			for(int i=1;i<=8;++i)
			{
				string code = "0" + i.ToString();
				FpaArtablRec rec = (FpaArtablRec)table.FpaCategories.LoadRec(code);

				// Categories without a record are skipped; only existing ones are reset and saved.
				if(rec!=null)
				{
					rec.ResetYearToDateAdders();
					rec.Update();
				}
			}
		}

		private void recalc()
		{
			// Cancelling the date dialog leaves the stored values unchanged; otherwise recalc_bg
			// runs under a progress dialog.
			if(!Quest.GetDates("Περίοδος υπολογισμού ΦΠΑ",ref fromDate,ref toDate,this)) return;
			Quest.Progress("Υπολογισμός...",recalc_bg,null,this);
		}

		/// <summary>
		/// Describes one document type to sum. sign is +1 or -1 as QuarofenStr.Sign returns it from
		/// PaPar08.
		/// </summary>
		private struct gatherInfo
		{
			public bool isSales;
			public string invCode;
			public int sign;

			public gatherInfo(bool isSales,string invCode,int sign)
			{
				this.isSales = isSales;
				this.invCode = invCode;
				this.sign = sign;
			}

			public string getCaption()
			{
				return (isSales ? "Πωλήσεις" : "Αγορές") + " " + invCode;
			}

		}

		private void recalc_bg(object sender, DoWorkEventArgs args)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			worker.ReportProgress(1,"Ευρεση παραστατικών");

			ArtablTable artabl = database.Artabl;
			List<gatherInfo> invoices = new List<gatherInfo>();

			// sales
			foreach(ArtablRec rec in artabl.LoadMany("PIN_CODE = 'PVL'"))
			{
				// Only document types whose PaPar08 passes QuarofenStr.Yes with 2 take part in the
				// VAT totals.
				if(QuarofenStr.Yes(rec.PaPar08,2))
				{
					invoices.Add(new gatherInfo(true,rec.PaCode,QuarofenStr.Sign(rec.PaPar08)));
				}
			}

			// purchases
			foreach(ArtablRec rec in artabl.LoadMany("PIN_CODE = 'AGR'"))
			{
				if(QuarofenStr.Yes(rec.PaPar08,2))
				{
					invoices.Add(new gatherInfo(false,rec.PaCode,QuarofenStr.Sign(rec.PaPar08)));
				}
			}

			// These are running totals per category, indexed by category minus 1, so category 1 is
			// element 0.
			decimal[] salesSub = new decimal[8];
			decimal[] salesTax = new decimal[8];
			decimal[] purchasesSub = new decimal[8];
			decimal[] purchasesTax = new decimal[8];

			for(int i=0;i<invoices.Count;++i)
			{
				gatherInfo current = invoices[i];
			
				// Integer division over Count + 2 keeps the value below 100 while documents are
				// summed. With 10 document types, i = 5 reports 500 / 12 = 41.
				worker.ReportProgress(i*100/(invoices.Count+2),current.getCaption());

				List<string> conds = new List<string>();
				// A bound equal to DateTime.MinValue is left out, which leaves that side of the
				// period open. The document code condition is always included.
				if(fromDate!=DateTime.MinValue) conds.Add("INVDTE >= " + database.Driver.FormatDate(fromDate));
				if(toDate!=DateTime.MinValue)   conds.Add("INVDTE <= " + database.Driver.FormatDate(toDate));
				conds.Add("INVCODE = " + database.Driver.FormatString(current.invCode));
				string cond = SqlSyntax.And(conds);

				// Sales document types are summed from armast and purchase types from apmast.
				string tableName = current.isSales ? "armast" : "apmast";
				Table docTable = database.GetTable(tableName);

				for(int category=1;category<=8;++category)
				{
					// The regular and EP-prefixed net and tax columns are summed under the same
					// filter and then combined for each category.
					decimal sub     = docTable.GetSum("SUB" + category,cond);
					decimal tax     = docTable.GetSum("TAX" + category,cond);
					decimal epsub   = docTable.GetSum("EPSUB" + category,cond);
					decimal eptax   = docTable.GetSum("EPTAX" + category,cond);

					if(current.isSales)
					{
						// With SUB 100, EPSUB 20 and sign -1, the category's sales net falls by
						// 120.
						salesSub[category-1] += (sub+epsub) * current.sign;
						salesTax[category-1] += (tax+eptax) * current.sign;
					}
					else
					{
						purchasesSub[category-1] += (sub+epsub) * current.sign;
						purchasesTax[category-1] += (tax+eptax) * current.sign;
					}
				}
			}

			worker.ReportProgress(99,"Αποθήκεση...");
			// Stored values are overwritten, not added to, so each recalculation replaces the
			// earlier figures. Categories without a record are not saved.
			for(int i=1;i<=8;++i)
			{
				string code = "0" + i.ToString();
				FpaArtablRec rec = (FpaArtablRec)artabl.FpaCategories.LoadRec(code);

				if(rec!=null)
				{
					rec.SalesCleanValue     = salesSub[i-1];
					rec.SalesFpaValue       = salesTax[i-1];
					rec.PurchasesCleanValue = purchasesSub[i-1];
					rec.PurchasesFpaValue   = purchasesTax[i-1];
					rec.Update();
				}
			}
		}

		private void print()
		{
			// The report is built from formModel, so it prints the rows now in the grid instead of
			// reading the database again.
			EvriRio.Reports.Executor.Executor executor = new EvriRio.Reports.Executor.Executor(new VatImageReport(database,formModel),database.Environment,database.PresetCriteria,this);

			EvriRio.Reports.Criteria.BaseCriteria crit = executor.LetUserSelectCriteria();
			// A null criteria or output ends printing without executing the report.
			if(crit == null) return;

			EvriRio.ReportOutputInfo outpInfo = executor.SelectOutput(true,null,null);
			if(outpInfo == null) return;
			executor.Execute(crit,outpInfo);
		}

		public class VatImageReport : ReportBase
		{
			private IModel formModel;
			
			public VatImageReport(EmDatabase database, IModel formModel) : base()
			{
				Caption = "Εικόνα Φ.Π.Α.";
				// When CompanySettings is null, a fixed one-line header is used instead of the
				// company's report headers.
				CompanyHeaders = (database.CompanySettings==null) ? new string[]{"ΦΟΙΝΙΞ Windows"} : database.CompanySettings.ReportsHeaders;
				this.formModel = formModel;
			}
			
			protected override void onHeaderNeeded(IReportPaginator paginator)
			{
				base.onHeaderNeeded (paginator);
				standardPageHeader(paginator);

				// The first header row leaves the 20-wide category column and the 15-wide last
				// column blank, so the two-line captions line up with the widths onRun uses for
				// data.
				paginator.AddEmptyCell(20);
				paginator.AddString("Καθαρή αξία",15,HorizontalAlignment.Right);
				paginator.AddString("Αξία ΦΠΑ",15,HorizontalAlignment.Right);
				paginator.AddString("Καθαρή αξία",15,HorizontalAlignment.Right);
				paginator.AddString("Αξία ΦΠΑ",15,HorizontalAlignment.Right);
				paginator.AddEmptyCell(15);
				paginator.LineFinished();

				paginator.AddString("Κατηγορία",20,HorizontalAlignment.Left);
				paginator.AddString("Πωλήσεων",15,HorizontalAlignment.Right);
				paginator.AddString("Πωλήσεων",15,HorizontalAlignment.Right);
				paginator.AddString("Αγορών",15,HorizontalAlignment.Right);
				paginator.AddString("Αγορών",15,HorizontalAlignment.Right);
				paginator.AddString("Προς απόδοση",15,HorizontalAlignment.Right);
				paginator.LineFinished();

				paginator.SeparatorLine(false);
			}
			
			protected override void onRun(IReportPaginator paginator)
			{
				base.onRun (paginator);

				ModelList lines = formModel.RelatedModelList("Lines");
				for(int i=0;i<lines.Count;++i)
				{
					// The separator goes before the last row, which loadData always adds as the
					// totals row.
					if(i==lines.Count-1) paginator.SeparatorLine(false);

					IModel line = lines[i];
					paginator.AddString(Cv.ToString(line["CAPTION"]),20);
					paginator.AddDecimal(Cv.ToDecimal(line["KAP"]),15,2);
					paginator.AddDecimal(Cv.ToDecimal(line["AFP"]),15,2);
					paginator.AddDecimal(Cv.ToDecimal(line["KAA"]),15,2);
					paginator.AddDecimal(Cv.ToDecimal(line["AFA"]),15,2);
					paginator.AddDecimal(Cv.ToDecimal(line["GIVE"]),15,2);
					paginator.LineFinished();
				}

				paginator.ReportFinished();
			}
		}

	}
}
