/*
 * Shows a read-only summary of customer, vendor and stock totals with the business position
 * derived from them. On load, doSays lays out the label grid and the Show fields keyed by names
 * such as CUSTS_YPOL. Quest.Progress is then handed recalc_bg, which fills the shared info object
 * from database sums. After that, loadData turns info into formatted strings under those same keys
 * and binds them. The order matters: loadData reads info right after Quest.Progress, so the
 * figures it shows are whatever recalc_bg has stored by then.
 */
using EvriRio;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Em
{
	public class GeneralImageForm : QuarofenForm
	{
		EmDatabase database;

		/// <summary>
		/// Holds the raw totals. recalc_bg writes them and loadData reads them, and each field
		/// stays zero until it is written.
		/// </summary>
		GeneralImageInfo info = new GeneralImageInfo();

		public GeneralImageForm(EmDatabase database)
		{
			this.database = database;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.Text = "Γενική Εικόνα Επιχείρισης";
			this.CloseOnEscape = true;

			// The Show fields must exist before loadData binds values to their keys.
			this.doSays();
			Quest.Progress("Υπολογισμός συνόλων", new DoWorkEventHandler(this.recalc_bg), null, this);
			this.loadData();
		}

		void doSays()
		{
			this.SetSize(12, 80);

			this.Say(1, 1, 15, "Π ε λ ά τ ε ς", true);
			this.Say(2, 1, "Απογραφή");
			this.Say(3, 1, "Χρεώσεις");
			this.Say(4, 1, "Πιστώσεις");
			this.Say(5, 1, "Υπόλοιπο");
			this.Show(2, 20, 16, "CUSTS_APOGR", -1, HorizontalAlignment.Right);
			this.Show(3, 20, 16, "CUSTS_XRE", -1, HorizontalAlignment.Right);
			this.Show(4, 20, 16, "CUSTS_PIS", -1, HorizontalAlignment.Right);
			this.Show(5, 20, 16, "CUSTS_YPOL", -1, HorizontalAlignment.Right);

			this.Say(1, 43, 15, "Π ρ ο μ η θ ε υ τ έ ς", true);
			this.Say(2, 43, "Απογραφή");
			this.Say(3, 43, "Χρεώσεις");
			this.Say(4, 43, "Πιστώσεις");
			this.Say(5, 43, "Υπόλοιπο");
			this.Show(2, 64, 16, "VENDS_APOGR", -1, HorizontalAlignment.Right);
			this.Show(3, 64, 16, "VENDS_XRE", -1, HorizontalAlignment.Right);
			this.Show(4, 64, 16, "VENDS_PIS", -1, HorizontalAlignment.Right);
			this.Show(5, 64, 16, "VENDS_YPOL", -1, HorizontalAlignment.Right);

			this.Line(6, 1, 80);

			this.Say(7, 1, 15, "Α π ο θ ή κ η", true);
			this.Say(8, 1, "Απογραφή");
			this.Say(9, 1, "Αγορές");
			this.Say(10, 1, "Πωλήσεις");
			this.Say(11, 1, "Αξία υπολοίπου");
			this.Say(12, 1, "Κόστος πωληθέντων");
			this.Show(8, 20, 16, "ITEMS_APOGR", -1, HorizontalAlignment.Right);
			this.Show(9, 20, 16, "ITEMS_PURCH", -1, HorizontalAlignment.Right);
			this.Show(10, 20, 16, "ITEMS_SALES", -1, HorizontalAlignment.Right);
			this.Show(11, 20, 16, "ITEMS_REMAIN_VALUE", -1, HorizontalAlignment.Right);
			this.Show(12, 20, 16, "ITEMS_COGS", -1, HorizontalAlignment.Right);

			this.Say(7, 43, 20, "Θ έ σ η   Ε π ι χ ε ί ρ ι σ η ς", true);
			this.Say(8, 43, "Διαθέσιμα");
			this.Say(9, 43, "Καθαρή θέση");
			this.Say(10, 43, "Μικτό κέρδος");
			this.Show(8, 64, 16, "CMP_AVAIL", -1, HorizontalAlignment.Right);
			this.Show(9, 64, 16, "CMP_CLEAN", -1, HorizontalAlignment.Right);
			this.Show(10, 64, 16, "CMP_PROFI", -1, HorizontalAlignment.Right);
		}

		void loadData()
		{
			// Every figure uses the same formatting arguments, so all the numbers shown look
			// alike.
			int _d = 0;
			string _small = " ";
			string _g = ".";

			ModelBase bindInfo = new ModelBase();

			bindInfo["ITEMS_APOGR"] = Cv.ToString(info.ItemsApogr, _d, _small, _g);
			bindInfo["ITEMS_PURCH"] = Cv.ToString(info.ItemsPurchases, _d, _small, _g);
			bindInfo["ITEMS_SALES"] = Cv.ToString(info.ItemsSales, _d, _small, _g);
			bindInfo["ITEMS_REMAIN_VALUE"] = Cv.ToString(info.ItemsRemainValue, _d, _small, _g);
			bindInfo["ITEMS_COGS"] = Cv.ToString(info.ItemsCostOfSales, _d, _small, _g);

			bindInfo["CUSTS_APOGR"] = Cv.ToString(info.CustsApogr, _d, _small, _g);
			bindInfo["CUSTS_XRE"] = Cv.ToString(info.CustsXre, _d, _small, _g);
			bindInfo["CUSTS_PIS"] = Cv.ToString(info.CustsPis, _d, _small, _g);
			// The balance is derived rather than summed in the database. For example, an opening
			// figure of 100 plus debits of 50 minus credits of 30 gives 120.
			bindInfo["CUSTS_YPOL"] = Cv.ToString(info.CustsApogr + info.CustsXre - info.CustsPis, _d, _small, _g);

			bindInfo["VENDS_APOGR"] = Cv.ToString(info.VendsApogr, _d, _small, _g);
			bindInfo["VENDS_XRE"] = Cv.ToString(info.VendsXre, _d, _small, _g);
			bindInfo["VENDS_PIS"] = Cv.ToString(info.VendsPis, _d, _small, _g);
			bindInfo["VENDS_YPOL"] = Cv.ToString(info.VendsApogr + info.VendsXre - info.VendsPis, _d, _small, _g);

			// Adds the customer and vendor balances. With a customer balance of 120 and a vendor
			// balance of 25, available is 145. If the remaining stock value is 200, clean becomes
			// 345.
			decimal available = info.CustsApogr + info.CustsXre - info.CustsPis + (info.VendsApogr + info.VendsXre - info.VendsPis);
			decimal clean = available + info.ItemsRemainValue;
			// Gross profit is sales value minus cost of sales. Sales of 500 with a cost of 300
			// give 200.
			decimal profit = info.ItemsSales - info.ItemsCostOfSales;

			bindInfo["CMP_AVAIL"] = Cv.ToString(available, _d, _small, _g);
			bindInfo["CMP_CLEAN"] = Cv.ToString(clean, _d, _small, _g);
			bindInfo["CMP_PROFI"] = Cv.ToString(profit, _d, _small, _g);

			this.Bind(bindInfo);
		}

		void recalc_bg(object sender, DoWorkEventArgs e)
		{
			var bgw = (BackgroundWorker)sender;

			// The progress values rise in fixed steps before each query, from 5 to 80.
			bgw.ReportProgress(5);
			info.CustsApogr = this.database.Customers.GetSum("APXREVSH - APPISTVSH", string.Empty);
			bgw.ReportProgress(10);
			info.CustsXre = this.database.Customers.GetSum("YTDXR", string.Empty);
			bgw.ReportProgress(15);
			info.CustsPis = this.database.Customers.GetSum("YTDPI", string.Empty);
			bgw.ReportProgress(20);
			info.VendsApogr = this.database.Vendors.GetSum("APXREVSH - APPISTVSH", string.Empty);
			bgw.ReportProgress(25);
			info.VendsXre = this.database.Vendors.GetSum("YTDXR", string.Empty);
			bgw.ReportProgress(30);
			info.VendsPis = this.database.Vendors.GetSum("YTDPI", string.Empty);

			// Each item sum receives this condition, so it only covers rows whose item_type is
			// empty or NULL.
			string skippedTypes = "(item_type = '' OR item_type IS NULL)";

			bgw.ReportProgress(40);
			info.ItemsApogr = this.database.Items.GetSum("APEISAJ - APEXAJ", skippedTypes);

			bgw.ReportProgress(50);
			info.ItemsSales = this.database.Items.GetSum("CLIANAJ + CXONDRAJ", skippedTypes);

			bgw.ReportProgress(60);
			info.ItemsPurchases = this.database.Items.GetSum("VLIANAJ + VXONDRAJ", skippedTypes);

			bgw.ReportProgress(70);
			// Remaining quantity is opening plus year-to-date inflow minus opening and
			// year-to-date outflow, valued at COST. For example, (10+5-3-2)*4 gives 40.
			info.ItemsRemainValue = this.database.Items.GetSum("(APEISQTY + YTDEISQTY - APEXQTY - YTDEXQTY) * COST", skippedTypes);

			bgw.ReportProgress(80);
			// Sold quantity is multiplied by an average unit value: opening plus purchase values
			// divided by the matching quantities. For example, 10 sold at (600+400)/(30+20) = 20
			// gives 200. The extra condition leaves out rows whose divisor would be zero.
			info.ItemsCostOfSales = this.database.Items.GetSum("(CLIANQTY+CXONDRQTY) * ((APEISAJ+VXONDRAJ+VLIANAJ)/(APEISQTY+VXONDRQTY+VLIANQTY))", skippedTypes + " AND (APEISQTY+VXONDRQTY+VLIANQTY <> 0)");
		}

		/// <summary>
		/// A plain container of decimal totals with no behaviour of its own.
		/// </summary>
		class GeneralImageInfo
		{
			public decimal CustsApogr;
			public decimal CustsXre;
			public decimal CustsPis;
			public decimal VendsApogr;
			public decimal VendsXre;
			public decimal VendsPis;
			public decimal ItemsApogr;
			public decimal ItemsPurchases;
			public decimal ItemsSales;
			public decimal ItemsRemainValue;
			public decimal ItemsCostOfSales;
		}
	}
}
