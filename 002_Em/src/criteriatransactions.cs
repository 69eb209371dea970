/*
 * Builds the report criteria and SQL filter for transaction listings in one of several domains.
 * setupDomain picks the document-type subtable for the domain. It also sets flags for customer,
 * vendor and account, and for whether the cash column names (CASHCODE, NUMBER, CASHDATE) are used.
 * initialize reads those flags to build the sort orders and the visible criteria. onGetSqlFilter
 * reads the same flags so that it filters only on the criteria that were shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em {
	internal class BaseCriteriaTransactions : BaseCriteria {
		/// <summary>
		/// This default is always overwritten by setupDomain during construction.
		/// </summary>
		protected TransactionDomain domain = TransactionDomain.Sales;
		protected SubTable invCodeSubtable;
		protected bool useCustomer = false;
		protected bool useVendor = false;
		protected bool useAccount = false;
		protected bool useCashFieldnames = false;

		protected SingleLookupCriterio invCodeCrit;
		protected IntegerCriterio seiraCrit;
		protected IntegerCriterio fromInvNoCrit;
		protected IntegerCriterio toInvNoCrit;
		protected LookupRangeCriterio customerCrit;
		protected LookupRangeCriterio vendorCrit;
		protected LookupRangeCriterio accountCrit;
		protected DateRangeCriterio dateCrit;

		/// <summary>
		/// setupDomain must run before initialize, because initialize reads the flags and the
		/// subtable it sets.
		/// </summary>
		public BaseCriteriaTransactions(EmDatabase database, TransactionDomain domain, string caption, string presetsDomain): base(database, caption, presetsDomain) {
			setupDomain(domain);
			initialize();
		}

		private void setupDomain(TransactionDomain domain) {
			this.domain = domain;

			if (domain == TransactionDomain.Sales) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.SaleTypes;
				useCustomer = true;
			} else if(domain == TransactionDomain.Purchases) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.PurchTypes;
				useVendor = true;
			} else if (domain == TransactionDomain.Incomes) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.IncomeTypes;
				useCustomer = true;
				useAccount = true;
				useCashFieldnames = true;
			} else if (domain == TransactionDomain.Payments) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.PaymentTypes;
				useVendor = true;
				useAccount = true;
				useCashFieldnames = true;
			} else if (domain == TransactionDomain.Imports) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.PurchTypes;
			} else if (domain == TransactionDomain.Exports) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.SaleTypes;
			} else if (domain == TransactionDomain.Corrections) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.CorrectionTypes;
			} else if (domain == TransactionDomain.Diakinisi) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.DiakinisiTypes;
			} else if (domain == TransactionDomain.Paragogi) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.ParagogiTypes;
			} else if (domain == TransactionDomain.AxiogrTransactions) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.AxiogrTxnTypes;
			} else if (domain == TransactionDomain.EconomicTransactions) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.EcoTxnTypes;
				useAccount = true;
				useCashFieldnames = true;
			} else if(domain == TransactionDomain.WorkNotes) {
				invCodeSubtable = ((EmDatabase)Database).Artabl.WorkNoteTypes;
				useCustomer = true;
			} else {
				throw new Exception("Unknown domain " + domain.ToString());
			}
		}

		private void initialize() {
			// The cash domains (Incomes, Payments, EconomicTransactions) sort by CASHCODE, SEIRA,
			// NUMBER. Every other domain uses INVCODE, SEIRA, INVNO.
			string codefieldname = (useCashFieldnames) ? "CASHCODE,SEIRA,NUMBER" : "INVCODE,SEIRA,INVNO";
			string datefieldname = (useCashFieldnames) ? "CASHDATE" : "INVDTE";
			Orders.Add(new Order("Παραστατικό", codefieldname));
			Orders.Add(new Order("Ημερομηνία", datefieldname + "," + codefieldname));
			if (useCustomer) {
				Orders.Add(new Order("Κωδικό πελάτη", "CUSTNO," + datefieldname + "," + codefieldname));
				Orders.Add(new Order("Επωνυμία", "COMPANY," + datefieldname + "," + codefieldname));
			}
			if (useVendor) {
				Orders.Add(new Order("Κωδικό προμηθευτή", "VENDNO," + datefieldname + "," + codefieldname));
				Orders.Add(new Order("Επωνυμία", "COMPANY," + datefieldname + "," + codefieldname));
			}
			if (useAccount) {
				Orders.Add(new Order("Κωδικό λογαριασμού", "ACNTNO," + datefieldname + "," + codefieldname));
				Orders.Add(new Order("Επωνυμία", "COMPANY," + datefieldname + "," + codefieldname));
			}

			dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", DateTime.MinValue, DateTime.MinValue);
			// All three party criteria are always created, but each is added to the form and the
			// filter only when its flag is set.
			customerCrit = new LookupRangeCriterio("Πελάτης", "Customer", ((EmDatabase)Database).Customers, "CUSTNO", 10, "COMPANY", 20, null, true);
			vendorCrit = new LookupRangeCriterio("Προμηθευτής", "Vendor", ((EmDatabase)Database).Vendors, "VENDNO", 10, "COMPANY", 20, null, true);
			accountCrit = new LookupRangeCriterio("Λογαριασμός", "Account", ((EmDatabase)Database).Accounts, "ACNTNO", 10, "COMPANY", 20, null, true);
			// The document-code lookup is limited to entries that match the domain subtable's own
			// filter.
			invCodeCrit = new SingleLookupCriterio("Παραστατικό", "InvCode", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 20, invCodeSubtable.GetSqlFilter());
			seiraCrit = new IntegerCriterio("Σειρά", "Seira", 3, 0);
			fromInvNoCrit = new IntegerCriterio("Από αριθμό", "FromInvNo", 8, 0);
			toInvNoCrit = new IntegerCriterio("Εως αριθμό", "ToInvNo", 8, 0);

			Criteria.Add(new OrderCriterio("Ταξινόμηση", Orders));
			Criteria.Add(new GapCriterio());
			Criteria.Add(dateCrit);
			if(useCustomer)
				Criteria.Add(customerCrit);
			if(useVendor)
				Criteria.Add(vendorCrit);
			if (useAccount)
				Criteria.Add(accountCrit);
			Criteria.Add(new GapCriterio());
			Criteria.Add(invCodeCrit);
			Criteria.Add(seiraCrit);
			Criteria.Add(fromInvNoCrit);
			Criteria.Add(toInvNoCrit);
		}

		/// <summary>
		/// These properties read the values of the integer criteria by their key names.
		/// </summary>
		public int Seira { get { return Cv.ToInteger(this["Seira"]); } }
		public int FromInvNo { get { return Cv.ToInteger(this["FromInvNo"]); } }
		public int ToInvNo { get { return Cv.ToInteger(this["ToInvNo"]); } }

		/// <summary>
		/// A zero Seira, FromInvNo or ToInvNo means no limit. For example, Seira 2, FromInvNo 100
		/// and ToInvNo 0 in the sales domain add "SEIRA = 2" and "INVNO &gt;= 100". The lookup and
		/// date criteria render their own pieces. All the pieces are then joined with AND.
		/// </summary>
		protected override string onGetSqlFilter() {
			string invcode_fname = (useCashFieldnames) ? "CASHCODE" : "INVCODE";
			string invno_fname = (useCashFieldnames) ? "NUMBER" : "INVNO";
			string invdate_fname = (useCashFieldnames) ? "CASHDATE" : "INVDTE";

			List<string> l = new List<string>();

			l.Add(invCodeCrit.GetSqlFilter(Database.Driver, this, invcode_fname));
			if (Seira != 0)
				l.Add("SEIRA = " + Seira.ToString());
			if (FromInvNo != 0)
				l.Add(invno_fname + " >= " + FromInvNo.ToString());
			if (ToInvNo != 0)
				l.Add(invno_fname + " <= " + ToInvNo.ToString());
			l.Add(dateCrit.GetSqlFilter(Database.Driver, this, invdate_fname));
			if(useCustomer)
				l.Add(customerCrit.GetSqlFilter(Database.Driver, this, "CUSTNO"));
			if (useVendor)
				l.Add(vendorCrit.GetSqlFilter(Database.Driver, this, "VENDNO"));
			if (useAccount)
				l.Add(accountCrit.GetSqlFilter(Database.Driver, this, "ACNTNO"));

			return SqlSyntax.And(l);
		}
	}
}
