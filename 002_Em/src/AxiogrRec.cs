/*
 * Wraps one row of the table defined by AxiogrTable as typed properties that read and write named
 * columns through the base Record. Before an insert with no id, it assigns the next id from the
 * table's current maximum. UpdateYourStatus recomputes the stored status, pending flag, customer
 * and vendor from the record's lines in the related line table, then writes back only those
 * columns. It relies on getAxLineParams, which picks a status code from the type table that
 * matches the last line's master table and then looks that code up in the status table.
 */
using System;
using EvriRio;
using Em.Artabl.Records;

namespace Em
{
	public class AxiogrRec : Record
	{
		public AxiogrRec (Table table) : base (table)
		{
			this.Clear();
		}

		public int AxId
		{
			get { return this.intField("AX_ID"); }
			set { this.setField("AX_ID", value); }
		}

		public string TypeCode
		{
			get { return this.strField("TYPE_CODE"); }
			set { this.setField("TYPE_CODE", value); }
		}

		public string TypeDescr
		{
			get { return this.strField("TYPE_DESCR"); }
			set { this.setField("TYPE_DESCR", value); }
		}

		public string BankCode
		{
			get { return this.strField("BANK_CODE"); }
			set { this.setField("BANK_CODE", value); }
		}

		public string BankDescr
		{
			get { return this.strField("BANK_DESCR"); }
			set { this.setField("BANK_DESCR", value); }
		}

		public string Number
		{
			get { return this.strField("NUMBER"); }
			set { this.setField("NUMBER", value); }
		}

		public decimal Amount
		{
            get { return decField("AMOUNT"); }
			set { this.setField("AMOUNT", value); }
		}

		public decimal PaidSoFar
		{
            get { return decField("PAID_SO_FAR"); }
			set { this.setField("PAID_SO_FAR", value); }
		}

		public DateTime Expiration
		{
			get { return this.dateField("EXPIRATION"); }
			set { this.setField("EXPIRATION", value); }
		}

		public string Payable
		{
			get { return this.strField("PAYABLE"); }
			set { this.setField("PAYABLE", value); }
		}

		public string Status
		{
            get { return strField("STATUS"); }
			set { this.setField("STATUS", value); }
		}

		public string StatusDescr
		{
            get { return strField("STATUS_DESCR"); }
			set { this.setField("STATUS_DESCR", value); }
		}

		public int Pending
		{
			get { return this.intField("PENDING"); }
			set { this.setField("PENDING", value); }
		}

		public string Notes
		{
			// Stored notes go through QuarofenStr.ConvertOldNotesField on every read, so a value set
			// and read back may differ from what was written.
			get { return QuarofenStr.ConvertOldNotesField(this.strField("NOTES")); }
			set { this.setField("NOTES", value); }
		}

		public string IssuerName
		{
			get { return this.strField("ISSUER_NAME"); }
			set { this.setField("ISSUER_NAME", value); }
		}

		public string CustNo
		{
			get { return this.strField("CUSTNO"); }
			set { this.setField("CUSTNO", value); }
		}

		public string CustCompany
		{
			get { return this.strField("CUST_COMPANY"); }
			set { this.setField("CUST_COMPANY", value); }
		}

		public string VendNo
		{
			get { return this.strField("VENDNO"); }
			set { this.setField("VENDNO", value); }
		}

		public string VendCompany
		{
			get { return this.strField("VEND_COMPANY"); }
			set { this.setField("VEND_COMPANY", value); }
		}

		protected override void onBeforeInsert()
		{
			// An id of 0 means none was set, so the next one is derived as the table's MAX(ax_id)
			// + 1. For example, a maximum of 41 gives 42. If the maximum is Int32.MaxValue, it is
			// reset to 0 so the new id becomes 1 instead of overflowing.
			if(this.AxId == 0)
			{
				string sql = "SELECT MAX(`ax_id`) FROM `" + this.table.Name + "`";
				int ax_id = Cv.ToInteger( table.Database.Driver.ExecuteScalar(sql) );
				if(ax_id == Int32.MaxValue)
					ax_id = 0;
				this.AxId = ax_id + 1;
			}
		}

		public void UpdateYourStatus()
		{
			// The type record supplies IsReceivable, which later chooses between the receivable
			// and payable status columns. A missing type code throws before any field is changed.
			AxiogrTypeArtablRec axtype = (AxiogrTypeArtablRec) (this.table.Database as EmDatabase).Artabl.AxiogrTypes.LoadRec(TypeCode);
			if(axtype == null)
				throw new Exception( "Ο Τύπος αξιογράφου \"" + TypeCode + "\" δεν βρέθηκε" );
			
			// Lines are filtered by this record's id and ordered by TXN_ID. The last element of
			// this list is the one the status is taken from.
			ModelList recs = (this.table.Database as EmDatabase).AxiogrLines.LoadMany
					("AX_ID = " + this.AxId.ToString(), "TXN_ID");
			
			// These defaults are what gets saved when there are no lines: empty codes and
			// descriptions, and Pending = 0.
			string status_code = string.Empty;
			string status_descr = string.Empty;
			bool pending = false;
			
			string cust_code = string.Empty; string cust_descr = string.Empty;
			string vend_code = string.Empty; string vend_descr = string.Empty;
			
			if(recs.Count > 0)
			{
				for(int i=0; i < recs.Count; i++)
				{
                    AxiogrLineRec rec = (AxiogrLineRec)recs[i];
					// Customer lines keep the first non-empty customer found. Vendor lines are
					// overwritten on each match, so the last vendor line wins.
					if(rec.MasterTable == "arcasr")
					{
						// Get the first customer in the list
						if(cust_code.Length == 0)
						{
							cust_code = rec.PersonCode;
							cust_descr = rec.PersonCompany;
						}
					}
					else if(rec.MasterTable == "apcass")
					{
						vend_code = rec.PersonCode;
						vend_descr = rec.PersonCompany;
					}
				}
				
				// The Axlines are inserted in order of date.
				// Here we'll look the axline with most recent date
				AxiogrLineRec last_axline = (AxiogrLineRec) recs[ recs.Count -1 ];
				
				// The status comes only from the last line's master table and document type.
				// Earlier lines do not affect it.
				this.getAxLineParams (last_axline.MasterTable, last_axline.InvCode, axtype.IsReceivable,
				                 	ref status_code, ref status_descr, ref pending);
			}
			
			this.Status      = status_code;
			this.StatusDescr = status_descr;
			this.Pending     = pending ? 1 : 0;
			this.CustNo      = cust_code;
			this.CustCompany = cust_descr;
			this.VendNo      = vend_code;
			this.VendCompany = vend_descr;
			
			// Only these seven columns are passed to Update, so other fields changed on this
			// instance are not written by this call.
			string[] to_update = { "STATUS", "STATUS_DESCR", "PENDING", 
				"CUSTNO", "CUST_COMPANY", "VENDNO", "VEND_COMPANY"};
			this.Update( to_update );
		}
		
		/// <summary>
		/// Helper method for getting the axiogr params of the corresponding invoice/initial txn.
		/// </summary>
		private void getAxLineParams (string masterTable, string invCode, bool is_eisprakteo, 
		                              ref string status_code, ref string status_descr, ref bool pending)
		{
			// An empty code at the end means the chosen type has no status configured, which
			// clears the outputs instead of failing.
			string axiogr_status_code = string.Empty;
			
			// The master table name decides which type table is consulted: "arcasr" uses income
			// types, "apcass" uses payment types and "axmast" uses transaction types. Any other
			// name throws.
			if(masterTable == "arcasr")
			{
				IncomeTypeArtablRec type = (IncomeTypeArtablRec) (this.table.Database as EmDatabase).Artabl.IncomeTypes.LoadRec(invCode);
				if(type == null)
					throw new Exception( "Ο τύπος παραστατικών εισπράξεων " + invCode + " δεν βρέθηκε" );
				axiogr_status_code = is_eisprakteo ? type.AxiogrPostingStatusReceivables : type.AxiogrPostingStatusPayables;
			}
			else if(masterTable == "apcass")
			{
				PaymentTypeArtablRec type = (PaymentTypeArtablRec) (this.table.Database as EmDatabase).Artabl.PaymentTypes.LoadRec(invCode);
				if(type == null)
					throw new Exception( "Ο τύπος παραστατικών πληρωμών " + invCode + " δεν βρέθηκε" );
				axiogr_status_code = is_eisprakteo ? type.AxiogrPostingStatusReceivables : type.AxiogrPostingStatusPayables;
			}
			else if(masterTable == "axmast")
			{
				AxiogrTxnTypeArtablRec type = (AxiogrTxnTypeArtablRec) (this.table.Database as EmDatabase).Artabl.AxiogrTxnTypes.LoadRec(invCode);
				if(type == null)
					throw new Exception( "Ο τύπος παραστατικών κινήσεων αξιογράφων " + invCode + " δεν βρέθηκε" );
				// Transaction types expose differently named properties
				// (AxiogrStatusReceivables/Payables) from the posting-status properties used by
				// the other two branches.
				axiogr_status_code = is_eisprakteo ? type.AxiogrStatusReceivables : type.AxiogrStatusPayables;
			}
			else
			{
				throw new Exception("Unknown axline master table: \"" + masterTable + "\"");
            }
			
            // Get axiogr status parameters
            if(axiogr_status_code.Length == 0)
            {
                status_code = string.Empty;
                status_descr = string.Empty;
                pending = false;
            }
            else
            {
            	// A non-empty code that is missing from the status table throws, leaving the ref
            	// outputs as the caller passed them.
            	AxiogrStatusArtablRec status = (AxiogrStatusArtablRec) (this.table.Database as EmDatabase).Artabl.AxiogrStatuses.LoadRec(axiogr_status_code);
            	if(status == null)
            		throw new Exception("Η κατάσταση αξιογράφων " + axiogr_status_code +" δεν βρέθηκε" );
            		
            	status_code  = status.PaCode;
                status_descr = status.PaDescr;
                pending      = status.IsPending;
            }
		}
	}
}
