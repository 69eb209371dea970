/*
 * Holds one monthly declaration package for a taxpayer: individual revenue invoices,
 * per-counterparty grouped revenues and expenses, per-register cash totals, a single
 * other-expenses amount, and lists of transaction sources that only the printed report uses.
 * Grouped entries are built in two ways: GroupRevenueInvoices drains the invoice list into grouped
 * revenues, and the Add methods add amounts onto a matching entry or create one. ToGsisXmlNode and
 * FromGsisXmlNode convert the package to and from a 'package' XML node, and the file and zip
 * methods wrap that node in a 'packages' root element. PrintHeader and PrintData write the same
 * content to a report paginator, one section per non-empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;

using Ionic.Zip;

using EvriRio;
using EvriRio.XML;

namespace Kepyo.MYF
{
	/// <summary>
	/// The public list properties return the live lists, so callers fill them directly and every
	/// method below reads and changes the same instances.
	/// </summary>
	public class Package
	{

		#region Fields

		public string ActorAfm;
		public int Month;
		public int Year;
		public string Branch;

        /// <summary>
        /// Passed to TypeFormatter.FormatAction for the 'action' attribute of every list section
        /// that ToGsisXmlNode writes; FromGsisXmlNode never reads it back, so it keeps its value
        /// across a load.
        /// </summary>
        public bool ReplaceAction = true;

        /// <summary>
        /// The three other-expenses fields are written and printed only when one of the two amounts
        /// is non-zero; a date on its own does not produce the section.
        /// </summary>
        public decimal OtherExpensesAmountWithoutVat;
        public decimal OtherExpensesVatAmount;
        public DateTime OtherExpensesDate;

        /// <summary>
        /// GroupRevenueInvoices empties this list, so invoices appear either here or in
        /// groupedRevenues, depending on whether grouping has run.
        /// </summary>
        protected List<RevenueInvoice> revenueInvoices = new List<RevenueInvoice>();
        /// <summary>
        /// Last second of the month, e.g. Month 2 in a leap year gives the 29th at 23:59:59;
        /// DateTime.DaysInMonth throws ArgumentOutOfRangeException when Month is outside 1 to 12 or
        /// Year is outside 1 to 9999.
        /// </summary>
        public DateTime PeriodEnd
        {
            get
            {
                return new DateTime(this.Year, this.Month, DateTime.DaysInMonth(this.Year, this.Month), 23, 59, 59);
            }
        }

        public List<RevenueInvoice> RevenueInvoices
        {
            get
            {
                return revenueInvoices;
            }
        }

        protected List<GroupedRevenue> groupedRevenues = new List<GroupedRevenue>();
        public List<GroupedRevenue> GroupedRevenues
        {
            get
            {
                return groupedRevenues;
            }
        }

        protected List<GroupedExpense> groupedExpenses = new List<GroupedExpense>();
        public List<GroupedExpense> GroupedExpenses
        {
            get
            {
                return groupedExpenses;
            }
        }

        protected List<GroupedCashRegister> groupedCashRegisters = new List<GroupedCashRegister>();
        public List<GroupedCashRegister> GroupedCashRegisters
        {
            get
            {
                return this.groupedCashRegisters;
            }
        }

        /// <summary>
        /// The four source lists are read only by PrintData; neither ToGsisXmlNode nor
        /// FromGsisXmlNode touches them, so they are neither saved nor cleared by a load.
        /// </summary>
        private List<TxnSource> revenuesSources = new List<TxnSource>();
        public List<TxnSource> RevenuesSources
        {
            get
            {
                return revenuesSources;
            }
        }

        private List<TxnSource> expensesSources = new List<TxnSource>();
        public List<TxnSource> ExpensesSources
        {
            get
            {
                return expensesSources;
            }
        }

        private List<TxnSource> cashRegSources = new List<TxnSource>();
        public List<TxnSource> CashRegSources
        {
            get
            {
                return cashRegSources;
            }
        }

        private List<TxnSource> otherExpensesSources = new List<TxnSource>();
        public List<TxnSource> OtherExpensesSources
        {
            get
            {
                return otherExpensesSources;
            }
        }

		#endregion

		#region Methods

        /// <summary>
        /// Takes invoices from the front until the list is empty and adds each one into the grouped
        /// revenue with the same Afm and IsCredit flag. Groups that already exist, added earlier or
        /// loaded from XML, are matched too, so invoice totals merge into them. Afterwards
        /// RevenueInvoices is empty and ToGsisXmlNode writes only the grouped form.
        /// </summary>
        public void GroupRevenueInvoices()
        {
            while (this.revenueInvoices.Count > 0)
            {
                RevenueInvoice invoice = this.revenueInvoices[0];

                GroupedRevenue grp = null;
                foreach (GroupedRevenue grouped in this.groupedRevenues)
                {
                    // Lookup matches on the invoice's own IsCredit, and a new group stores the
                    // same flag, so a void invoice lands in the group of the invoices it cancels.
                    if (grouped.Afm == invoice.Afm && grouped.IsCredit == invoice.IsCredit)
                    {
                        grp = grouped;
                        break;
                    }
                }

                if (grp == null) // not found above
                {
                    grp = new GroupedRevenue();
                    grp.Afm = invoice.Afm;
                    grp.Company = invoice.Company;
                    grp.IsCredit = invoice.IsCredit;    // void invoices share the group of their originals
                    grp.InvoicesCount = 0;
                    grp.AmountWithoutVat = 0m;
                    grp.VatAmount = 0m;
                    grp.Date = DateTime.MinValue;

                    this.GroupedRevenues.Add(grp);
                }

                // A void invoice subtracts from the group. Example: a regular invoice of 100 plus
                // 24 VAT followed by its void copy leaves count 0 and both amounts 0, and the
                // cleanup loop below removes that group.
                int sign = invoice.IsVoid ? -1 : 1;
                grp.InvoicesCount += sign;
                grp.AmountWithoutVat += invoice.AmountWithoutVat * sign;
                grp.VatAmount += invoice.VatAmount * sign;
                // The group date comes from whichever matching invoice was processed last in list
                // order, not the latest date among them.
                grp.Date = invoice.Date;    // keep the last invoice's date

                // Removing index 0 after processing is what moves the while loop forward; without
                // it the loop would add the same invoice forever.
                this.RevenueInvoices.RemoveAt(0);
            }

            // remove zero-total grouped revenues
            for (int i = 0; i < this.groupedRevenues.Count; ++i)
            {
                GroupedRevenue grouped = this.groupedRevenues[i];
                // All three values must be zero. A group whose count cancels out but whose amounts
                // do not, or the reverse, is kept.
                if (grouped.InvoicesCount == 0 && grouped.AmountWithoutVat == 0m && grouped.VatAmount == 0m)
                {
                    this.groupedRevenues.RemoveAt(i);
                    // Steps back so the element that shifts into slot i after the removal is
                    // checked next.
                    --i;
                }
            }
        }

        /// <summary>
        /// Adds the given amounts and count onto the group keyed by afm and credit flag, and
        /// creates that group if it is missing. An existing group keeps its first Company, while
        /// Date is overwritten by each call.
        /// </summary>
        public void AddGroupedRevenue(string afm, string company, bool isCredit, decimal amountWithoutVat, decimal vatAmount, DateTime date, int invoicesCount)
        {
            GroupedRevenue grp = null;
            foreach (GroupedRevenue grouped in this.groupedRevenues)
            {
                if (grouped.Afm == afm && grouped.IsCredit == isCredit)
                {
                    grp = grouped;
                    break;
                }
            }

            if (grp == null) // not found above
            {
                grp = new GroupedRevenue();
                grp.Afm = afm;
                grp.Company = company;
                grp.IsCredit = isCredit;
                this.GroupedRevenues.Add(grp);
            }

            grp.AmountWithoutVat += amountWithoutVat;
            grp.VatAmount += vatAmount;
            grp.InvoicesCount += invoicesCount;
            grp.Date = date;
        }

        /// <summary>
        /// Works like AddGroupedRevenue, keyed by afm and credit flag. NonObliged and Date are
        /// overwritten on every call, so the last call for a key sets them.
        /// </summary>
        public void AddGroupedExpense(string afm, string company, bool isCredit, decimal amountWithoutVat, decimal vatAmount, bool nonObliged, DateTime date, int invoicesCount)
        {
            GroupedExpense grp = null;
            foreach (GroupedExpense grouped in this.groupedExpenses)
            {
                if (grouped.Afm == afm && grouped.IsCredit == isCredit)
                {
                    grp = grouped;
                    break;
                }
            }

            if (grp == null) // not found above
            {
                grp = new GroupedExpense();
                grp.Afm = afm;
                grp.Company = company;
                grp.IsCredit = isCredit;
                this.GroupedExpenses.Add(grp);
            }

            grp.AmountWithoutVat += amountWithoutVat;
            grp.VatAmount += vatAmount;
            grp.NonObliged = nonObliged;
            grp.InvoicesCount += invoicesCount;
            grp.Date = date;
        }

        /// <summary>
        /// Groups by register id alone. When reverse is true the amounts are subtracted. Example:
        /// adding 50 and 12, then 20 and 4.80 with reverse, leaves 30 and 7.20. No invoice count is
        /// kept for registers.
        /// </summary>
        public void AddGroupedCashRegister(string cashRegisterId, decimal amountWithoutVat, decimal vatAmount, DateTime date, bool reverse)
        {
            GroupedCashRegister grp = null;
            foreach (GroupedCashRegister grouped in this.groupedCashRegisters)
            {
                if (grouped.CashRegisterId == cashRegisterId)
                {
                    grp = grouped;
                    break;
                }
            }

            if (grp == null) // not found above
            {
                grp = new GroupedCashRegister();
                grp.CashRegisterId = cashRegisterId;
                this.GroupedCashRegisters.Add(grp);
            }

            if (reverse)
            {
                grp.AmountWithoutVat -= amountWithoutVat;
                grp.VatAmount -= vatAmount;
            }
            else
            {
                grp.AmountWithoutVat += amountWithoutVat;
                grp.VatAmount += vatAmount;
            }
            grp.Date = date;
        }

		/// <summary>
		/// Builds the 'package' element with its attributes and then up to five child sections in a
		/// fixed order: invoices, grouped revenues, grouped expenses, cash registers, other
		/// expenses. An empty list adds no section at all, and the branch attribute is written only
		/// when Branch is non-empty.
		/// </summary>
		public Node ToGsisXmlNode()
		{
			Node node = new Node("package");

			node.SetAttribute("actor_afm", TypeFormatter.FormatAfm(this.ActorAfm));
			node.SetAttribute("month", TypeFormatter.FormatMonth(this.Month));
			node.SetAttribute("year", TypeFormatter.FormatYear(this.Year));
			if (Branch != null && Branch.Length > 0)
				node.SetAttribute("branch", Branch);

			if (this.RevenueInvoices.Count > 0)
			{
				Node invoices = new Node("revenueInvoices");
				invoices.SetAttribute("action", TypeFormatter.FormatAction(ReplaceAction));

				foreach (RevenueInvoice escape in this.RevenueInvoices)
					invoices.Children.Add(escape.ToGsisXmlNode());
				node.Children.Add(invoices);
			}

			if (this.GroupedRevenues.Count > 0)
			{
				Node revenues = new Node("groupedRevenues");
				revenues.SetAttribute("action", TypeFormatter.FormatAction(ReplaceAction));
				foreach (GroupedRevenue grouped in this.GroupedRevenues)
					revenues.Children.Add(grouped.ToGsisXmlNode());
				node.Children.Add(revenues);
			}

			if (this.GroupedExpenses.Count > 0)
			{
				Node expenses = new Node("groupedExpenses");
				expenses.SetAttribute("action", TypeFormatter.FormatAction(ReplaceAction));
				foreach (GroupedExpense grouped in this.GroupedExpenses)
					expenses.Children.Add(grouped.ToGsisXmlNode());
				node.Children.Add(expenses);
			}

			if (this.GroupedCashRegisters.Count > 0)
			{
				Node registers = new Node("groupedCashRegisters");
				registers.SetAttribute("action", TypeFormatter.FormatAction(ReplaceAction));
				foreach (GroupedCashRegister grouped in this.GroupedCashRegisters)
					registers.Children.Add(grouped.ToGsisXmlNode());
				node.Children.Add(registers);
			}

			// Same test that PrintData uses, so the XML and the report both show other expenses
			// when either amount is non-zero.
			if (this.OtherExpensesAmountWithoutVat != 0m || this.OtherExpensesVatAmount != 0m)
				{
					Node expenses = new Node("otherExpenses");
					expenses.Children.Add(new Node("amount", TypeFormatter.FormatDecimal(OtherExpensesAmountWithoutVat)));
					expenses.Children.Add(new Node("tax", TypeFormatter.FormatDecimal(OtherExpensesVatAmount)));
					expenses.Children.Add(new Node("date", TypeFormatter.FormatDate(OtherExpensesDate)));
					node.Children.Add(expenses);
				}
			
			return node;
		}

		/// <summary>
		/// Replaces the package content from a 'package' node and throws if the node has another
		/// name. The four lists and the other-expenses fields are reset before reading, so a load
		/// replaces data instead of merging it, and any section that is absent leaves its list
		/// empty. Each child element is handed to the matching type's FromGsisXmlNode.
		/// </summary>
		public void FromGsisXmlNode(Node packageNode)
		{
			if (packageNode.Name != "package")
				throw new Exception("Package: expecting an XML node named 'package', not '" + packageNode.Name + "'");

			this.ActorAfm = packageNode.GetAttribute("actor_afm", string.Empty);
            // Missing month or year attributes fall back to the default strings given here rather
            // than raising an error.
            this.Month = Cv.ToInteger(packageNode.GetAttribute("month", "0"));
            this.Year = Cv.ToInteger(packageNode.GetAttribute("year", "0000"));
			Branch = packageNode.GetAttribute("branch", string.Empty);

			this.revenueInvoices.Clear();
			this.groupedRevenues.Clear();
			this.groupedExpenses.Clear();
			this.groupedCashRegisters.Clear();
			
            this.OtherExpensesAmountWithoutVat = 0m;
            this.OtherExpensesVatAmount = 0m;
            this.OtherExpensesDate = DateTime.MinValue;

			Node nRevenueInvoices = packageNode.Children.FindByName("revenueInvoices");
			if (nRevenueInvoices != null)
			{
				foreach (Node nInvoice in nRevenueInvoices.Children)
				{
					RevenueInvoice revenueInvoice = new RevenueInvoice();
					revenueInvoice.FromGsisXmlNode(nInvoice);
					this.revenueInvoices.Add(revenueInvoice);
				}
			}

			Node nGroupedRevenues = packageNode.Children.FindByName("groupedRevenues");
			if (nGroupedRevenues != null)
			{
				foreach (Node nGrouped in nGroupedRevenues.Children)
				{
					GroupedRevenue revenue = new GroupedRevenue();
					revenue.FromGsisXmlNode(nGrouped);
					this.groupedRevenues.Add(revenue);
				}
			}

            Node nGroupedExpenses = packageNode.Children.FindByName("groupedExpenses");
            if (nGroupedExpenses != null)
            {
                foreach (Node nGrouped in nGroupedExpenses.Children)
                {
                    GroupedExpense expense = new GroupedExpense();
                    expense.FromGsisXmlNode(nGrouped);
                    this.groupedExpenses.Add(expense);
                }
            }

            Node nGroupedRegisters = packageNode.Children.FindByName("groupedCashRegisters");
            if (nGroupedRegisters != null)
            {
                foreach (Node nGrouped in nGroupedRegisters.Children)
                {
                    GroupedCashRegister register = new GroupedCashRegister();
                    register.FromGsisXmlNode(nGrouped);
                    this.groupedCashRegisters.Add(register);
                }
            }

            Node nOtherExpenses = packageNode.Children.FindByName("otherExpenses");
            if (nOtherExpenses != null)
            {
                Node n;
                if ((n = nOtherExpenses.Children.FindByName("amount")) != null)
                    this.OtherExpensesAmountWithoutVat = TypeFormatter.ParseDecimal(n.Text);
                if ((n = nOtherExpenses.Children.FindByName("tax")) != null)
                    this.OtherExpensesVatAmount = TypeFormatter.ParseDecimal(n.Text);
                if ((n = nOtherExpenses.Children.FindByName("date")) != null)
                    this.OtherExpensesDate = TypeFormatter.ParseDate(n.Text);
            }
		}

        /// <summary>
        /// Prints one left-aligned line with the taxpayer number, month and year, plus the branch
        /// when one is set, followed by a separator line.
        /// </summary>
        public void PrintHeader(IReportPaginator paginator)
        {
            string text = "Πακέτο ΜΥΦ, ΑΦΜ " + this.ActorAfm + ", Μήνας " + this.Month + ", Ετος " + this.Year;
            if (Branch != null && Branch.Length > 0)
                text += ", Υποκατ. " + Branch;

            paginator.AddString(text, 136, HorizontalAlignment.Left);
            paginator.LineFinished(null);
            paginator.SeparatorLine(false);
        }

        /// <summary>
        /// Prints each non-empty section in turn. A section has a title, a column header, one row
        /// per item and a totals row, and the header and totals layout come from the section's
        /// first item. Totals are summed through each item's UpdateTotals, so credit handling
        /// follows each type's own rules. Each source list is printed right after the data it
        /// relates to.
        /// </summary>
        public void PrintData(IReportPaginator paginator)
        {
            decimal totalWithoutVat, vatTotal;
            int invoicesCount;

            if (this.RevenueInvoices.Count > 0)
            {
                paginator.LineFinished(null);
                paginator.JustifiedLine("", "Παραστατικά Εσόδων", "");
                paginator.LineFinished(null);

                // The first invoice is used only for the header and totals layout; its own row is
                // printed in the loop like every other row.
                RevenueInvoice firstInvoice = this.RevenueInvoices[0];
                firstInvoice.PrintHeader(paginator);
                paginator.SeparatorLine(false);

                // The total variables are shared between sections, so each section sets them back
                // to zero before it starts summing.
                totalWithoutVat = 0m;
                vatTotal = 0m;
                foreach (RevenueInvoice revenueInvoice in this.RevenueInvoices)
                {
                    revenueInvoice.PrintData(paginator);
                    revenueInvoice.UpdateTotals(ref totalWithoutVat, ref vatTotal);
                }
                paginator.SeparatorLine(false);
                firstInvoice.PrintTotals(paginator, totalWithoutVat, vatTotal);
                paginator.SeparatorLine(true);
            }

            if (this.GroupedRevenues.Count > 0)
            {
                paginator.LineFinished(null);
                paginator.JustifiedLine("", "Ομαδοποιημένα Έσοδα", "");
                paginator.LineFinished(null);

                GroupedRevenue firstGroupedRevenue = this.GroupedRevenues[0];
                firstGroupedRevenue.PrintHeader(paginator);
                paginator.SeparatorLine(false);

                totalWithoutVat = 0m;
                vatTotal = 0m;
                invoicesCount = 0;
                foreach (GroupedRevenue grouped in this.GroupedRevenues)
                {
                    grouped.PrintData(paginator);
                    grouped.UpdateTotals(ref totalWithoutVat, ref vatTotal, ref invoicesCount);
                }
                paginator.SeparatorLine(false);
                firstGroupedRevenue.PrintTotals(paginator, totalWithoutVat, vatTotal, invoicesCount);
                paginator.SeparatorLine(true);
            }

            // Source sections use the static TxnSource.PrintHeader, so they print even when the
            // related data list is empty.
            if (this.RevenuesSources.Count > 0)
            {
                paginator.AddString("Προέλευση χονδρικών εσόδων", 100, HorizontalAlignment.Left);
                paginator.LineFinished(null);
                TxnSource.PrintHeader(paginator);
                paginator.SeparatorLine(false);
                foreach (TxnSource txnSrc in this.RevenuesSources)
                    txnSrc.PrintLine(paginator);
                paginator.SeparatorLine(false);
            }

            if (this.GroupedExpenses.Count > 0)
            {
                paginator.LineFinished(null);
                paginator.JustifiedLine("", "Ομαδοποιημένα Έξοδα", "");
                paginator.LineFinished(null);

                GroupedExpense firstGroupedExpense = this.GroupedExpenses[0];
                firstGroupedExpense.PrintHeader(paginator);
                paginator.SeparatorLine(false);

                totalWithoutVat = 0m;
                vatTotal = 0m;
                invoicesCount = 0;
                foreach (GroupedExpense grouped in this.GroupedExpenses)
                {
                    grouped.PrintData(paginator);
                    grouped.UpdateTotals(ref totalWithoutVat, ref vatTotal, ref invoicesCount);
                }
                paginator.SeparatorLine(false);
                firstGroupedExpense.PrintTotals(paginator, totalWithoutVat, vatTotal, invoicesCount);
                paginator.SeparatorLine(true);
            }

            if (this.ExpensesSources.Count > 0)
            {
                paginator.AddString("Προέλευση εξόδων", 100, HorizontalAlignment.Left);
                paginator.LineFinished(null);
                TxnSource.PrintHeader(paginator);
                paginator.SeparatorLine(false);
                foreach (TxnSource txnSrc in this.ExpensesSources)
                    txnSrc.PrintLine(paginator);
                paginator.SeparatorLine(false);
            }

            if (this.GroupedCashRegisters.Count > 0)
            {
                paginator.LineFinished(null);
                paginator.JustifiedLine("", "Ταμειακές μηχανές", "");
                paginator.LineFinished(null);

                GroupedCashRegister firstRegister = GroupedCashRegisters[0];
                firstRegister.PrintHeader(paginator);
                paginator.SeparatorLine(false);

                totalWithoutVat = 0m;
                vatTotal = 0m;
                foreach (GroupedCashRegister register in GroupedCashRegisters)
                {
                    register.PrintData(paginator);
                    register.UpdateTotals(ref totalWithoutVat, ref vatTotal);
                }

                paginator.SeparatorLine(false);
                firstRegister.PrintTotals(paginator, totalWithoutVat, vatTotal);
                paginator.SeparatorLine(true);
            }

            if (this.CashRegSources.Count > 0)
            {
                paginator.AddString("Προέλευση λιανικών εσόδων", 100, HorizontalAlignment.Left);
                paginator.LineFinished(null);
                TxnSource.PrintHeader(paginator);
                paginator.SeparatorLine(false);
                foreach (TxnSource txnSrc in this.CashRegSources)
                    txnSrc.PrintLine(paginator);
                paginator.SeparatorLine(false);
            }

            if (this.OtherExpensesAmountWithoutVat != 0m || this.OtherExpensesVatAmount != 0m)
            {
                paginator.LineFinished(null);
                paginator.JustifiedLine("", "Λοιπά έξοδα", "");
                paginator.LineFinished(null);

                // Column widths 19, 19 and 10 here must match the AddDecimal and AddDate widths
                // below so values sit under their headings.
                paginator.AddString("Καθ.αξία", 19, HorizontalAlignment.Right);
                paginator.AddString("Αξία ΦΠΑ", 19, HorizontalAlignment.Right);
                paginator.AddString("Ημ/νία", 10, HorizontalAlignment.Left);
                paginator.LineFinished(null);
                paginator.SeparatorLine(false);
                paginator.AddDecimal(this.OtherExpensesAmountWithoutVat, 19, 2);
                paginator.AddDecimal(this.OtherExpensesVatAmount, 19, 2);
                paginator.AddDate(this.OtherExpensesDate, 10);
                paginator.LineFinished(null);
                paginator.SeparatorLine(true);
            }

            if (this.OtherExpensesSources.Count > 0)
            {
                paginator.AddString("Προέλευση λοιπών εξόδων", 100, HorizontalAlignment.Left);
                paginator.LineFinished(null);
                TxnSource.PrintHeader(paginator);
                paginator.SeparatorLine(false);
                foreach (TxnSource txnSrc in this.OtherExpensesSources)
                    txnSrc.PrintLine(paginator);
                paginator.SeparatorLine(false);
            }
        }

        /// <summary>
        /// The month is not zero-padded. Example: Month 3 with extension "zip" gives "Myf,
        /// 3-&lt;year&gt;.zip".
        /// </summary>
        public string GetProposedFileName(string extension)
        {
            return "Myf, " + this.Month + "-" + this.Year + "." + extension;
        }

		/// <summary>
		/// Creates or overwrites the file as UTF-8 and writes the 'packages' start tag, the package
		/// node indented with one tab, and the end tag. The finally block closes the stream even
		/// when formatting or writing fails.
		/// </summary>
		public void SaveToXmlFile(string filename)
		{
			StreamWriter stream = new StreamWriter(filename, false, Encoding.UTF8);
			try
			{
				Node packages = new Node("packages");

				stream.WriteLine(XmlFormatter.FormatStartTag(packages, string.Empty));
				stream.WriteLine(XmlFormatter.Format(this.ToGsisXmlNode(), "\t"));
				stream.WriteLine(XmlFormatter.FormatEndTag(packages, string.Empty));
			}
            catch (Exception ex)
            {
                throw ex;
            }
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Parses the whole file, closes the stream, and loads the first child of the root element.
		/// Any further 'package' elements after the first are ignored.
		/// </summary>
		public void LoadFromXmlFile(string filename)
		{
			StreamReader stream = new StreamReader(filename, Encoding.UTF8);
			NodesList sourceNodes = new XmlParser(stream.BaseStream, Encoding.UTF8).ParseFullDocument();
			stream.Close();
			
			if (sourceNodes.Count != 1 && sourceNodes[0].Name != "packages")
				throw new Exception("Package: was expecting a 'packages' XML node");

			Node packagesNode = sourceNodes[0];
			// The root must have at least one child, and the first child must be named 'package'.
			if (packagesNode.Children.Count == 0 || packagesNode.Children[0].Name != "package")
				throw new Exception("Package: was expecting a 'package' XML node under 'packages'");
			
			Node packageNode = packagesNode.Children[0];
			
			this.FromGsisXmlNode(packageNode);
		}

		/// <summary>
		/// Writes the XML to a temporary file, zips it with no folder path inside the archive under
		/// the target's base name, and always deletes the temporary file afterwards.
		/// </summary>
		public void SaveToZipFile(string filename)
		{
			string tempXmlFile = Path.GetTempFileName();
			
			try
			{
				this.SaveToXmlFile(tempXmlFile);
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    ZipEntry xmlEntry = zip.AddFile(tempXmlFile, string.Empty);
                    // The archive entry is named after the target's base name, e.g. target
                    // "out.zip" gives entry "out.xml", whatever the temporary file was called.
                    xmlEntry.FileName = Path.GetFileNameWithoutExtension(filename) + ".xml";
                    zip.Save(filename);
                }
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				File.Delete(tempXmlFile);
			}
		}

		/// <summary>
		/// Accepts only a zip that holds exactly one entry with a ".xml" extension in any letter
		/// case. That entry is extracted into a "tmp" folder beside the zip, overwriting any file
		/// already there, and then loaded with LoadFromXmlFile. The extracted file and the folder
		/// are deleted afterwards.
		/// </summary>
		public void LoadFromZipFile(string filename)
		{
			string tempDirectory = null;
			string tempXmlFile = null;

			try
			{
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(filename))
                {
                    if (zip.Entries.Count != 1)
                        throw new Exception("Το αρχείο zip πρέπει να περιέχει μόνο ένα αρχείο");

                    ZipEntry entry = zip[0];
                    if (Path.GetExtension(entry.FileName).ToLower() != ".xml")
                        throw new Exception("Το αρχείο zip πρέπει να περιέχει ένα αρχείο xml");

                    tempDirectory = Path.GetDirectoryName(filename) + @"\tmp";
                    tempXmlFile = tempDirectory + @"\" + entry.FileName;

                    // Both paths are made absolute, and the folder gets a trailing backslash, so
                    // an entry name with ".." segments that resolves outside tmp fails the prefix
                    // test. The trailing backslash also keeps a sibling folder such as "tmp2" from
                    // matching.
                    string fullTempDirectory = Path.GetFullPath(tempDirectory + @"\");
                    string fullTempXmlFile = Path.GetFullPath(tempXmlFile);
                    if (!fullTempXmlFile.StartsWith(fullTempDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        tempXmlFile = null;
                        throw new Exception("Μη έγκυρο όνομα αρχείου μέσα στο zip");
                    }

                    // Extraction happens only after the checks above pass, so a rejected entry is
                    // never written to disk.
                    entry.Extract(tempDirectory, ExtractExistingFileAction.OverwriteSilently);
                }
			}
			catch (Exception ex)
			{
				throw ex;
			}

			try
			{
				this.LoadFromXmlFile(tempXmlFile);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Directory.Delete without the recursive flag removes the tmp folder only once it
				// is empty, which is why the extracted file is deleted first.
				File.Delete(tempXmlFile);
				Directory.Delete(tempDirectory);
			}
		}

		/// <summary>
		/// Sorts grouped revenues and grouped expenses in place by company with the
		/// culture-sensitive string.Compare. Invoices and cash registers keep their order, and
		/// List.Sort does not keep the relative order of equal names.
		/// </summary>
		public void SortByCompany()
		{
			this.GroupedRevenues.Sort(
				delegate(GroupedRevenue a, GroupedRevenue b)
				{
					return string.Compare(a.Company, b.Company);
				});

			this.GroupedExpenses.Sort(
				delegate(GroupedExpense a, GroupedExpense b)
				{
					return string.Compare(a.Company, b.Company);
				});
		}

		/// <summary>
		/// Same as SortByCompany but keyed on Afm. For digit strings of equal length this gives
		/// numeric order.
		/// </summary>
		public void SortByAfm()
		{
			this.GroupedRevenues.Sort(
				delegate(GroupedRevenue a, GroupedRevenue b)
				{
					return string.Compare(a.Afm, b.Afm);
				});

			this.GroupedExpenses.Sort(
				delegate(GroupedExpense a, GroupedExpense b)
				{
					return string.Compare(a.Afm, b.Afm);
				});
		}

		#endregion
	}
}
