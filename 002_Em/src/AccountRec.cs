/*
 * Wraps one row of the accounts table as typed properties that read and write named columns
 * through the EntityRec base. The stored balance Ypoloipo is recomputed as ApXrevsh - ApPistvsh +
 * YtdXr - YtdPi by every reset, by the carry-forward and by the insert and update hooks. Insert
 * rejects blank or duplicate codes through AccountsTable.RecExists. Delete and code changes ask
 * the owning database which related tables block them or must follow along.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Em
{
	public class AccountRec : EntityRec
	{
		public AccountRec(Table table) : base(table)
		{
			Clear ();
		}

		public string AccountNo
		{
			get {return strField("ACNTNO");}
			set {setField("ACNTNO",value);}
		}

		public string Company
		{
			get {return strField("COMPANY");}
			set {setField("COMPANY",value);}
		}

		public string CommonCode
		{
			get {return strField("COMMON_CODE");}
			set {setField("COMMON_CODE",value);}
		}

		public string Afm
		{
			get {return strField("AFM");}
			set {setField("AFM",value);}
		}

		public string AfmCountry
		{
			get {return strField("AFMCNT");}
			set {setField("AFMCNT",value);}
		}

		/// <summary>
		/// Doy is stored in the GLLINK column, not in a column of its own name.
		/// </summary>
		public string Doy
		{
			get {return strField("GLLINK");}
			set {setField("GLLINK",value);}
		}

		public string Phone1
		{
			get {return strField("PHONE1");}
			set {setField("PHONE1",value);}
		}

		public string Phone2
		{
			get {return strField("PHONE2");}
			set {setField("PHONE2",value);}
		}

		public string Fax
		{
			get {return strField("FAX");}
			set {setField("FAX",value);}
		}

		public string Address1
		{
			get {return strField("ADDRESS1");}
			set {setField("ADDRESS1",value);}
		}

		public string Address2
		{
			get {return strField("ADDRESS2");}
			set {setField("ADDRESS2",value);}
		}

		public string City
		{
			get {return strField("CITY");}
			set {setField("CITY",value);}
		}

		public string Zip
		{
			get {return strField("ZIP");}
			set {setField("ZIP",value);}
		}

		public string Contact1
		{
			get {return strField("CONTACT1");}
			set {setField("CONTACT1",value);}
		}

		public string Contact2
		{
			get {return strField("CONTACT2");}
			set {setField("CONTACT2",value);}
		}

		public string Title
		{
			get {return strField("TITLE");}
			set {setField("TITLE",value);}
		}

		public string Notes
		{
			// Every read passes the stored text through QuarofenStr.ConvertOldNotesField, while
			// the setter stores the value as given.
			get {return QuarofenStr.ConvertOldNotesField(strField("NOTES"));}
			set {setField("NOTES",value);}
		}

		public string Blocked
		{
			get {return strField("BLOCKED");}
			set {setField("BLOCKED",value);}
		}

		public string BankCode
		{
			get {return strField("BANKCODE");}
			set {setField("BANKCODE",value);}
		}

		public string IBAN
		{
			get {return strField("IBAN");}
			set {setField("IBAN",value);}
		}

		public decimal ApXrevsh
		{
			get {return decField("APXREVSH");}
			set {setField("APXREVSH",value);}
		}

		public decimal ApPistvsh
		{
			get {return decField("APPISTVSH");}
			set {setField("APPISTVSH",value);}
		}

		public decimal YtdXr
		{
			get {return decField("YTDXR");}
			set {setField("YTDXR",value);}
		}

		public decimal YtdPi
		{
			get {return decField("YTDPI");}
			set {setField("YTDPI",value);}
		}

		public string Ypoloipa
		{
			get {return strField("YPOLOIPA");}
			set {setField("YPOLOIPA",value);}
		}

		public decimal Ypoloipo
		{
			get {return decField("YPOLOIPO");}
			set {setField("YPOLOIPO",value);}
		}

		/// <summary>
		/// After the two zeroes, the recomputed Ypoloipo equals YtdXr - YtdPi alone.
		/// </summary>
		public override void ResetApografiAdders()
		{
			ApPistvsh = 0;
			ApXrevsh = 0;
			Ypoloipo = ApXrevsh-ApPistvsh+YtdXr-YtdPi;
		}

		/// <summary>
		/// Zeroes the year totals and clears Ypoloipa, so Ypoloipo falls back to ApXrevsh -
		/// ApPistvsh.
		/// </summary>
		public override void ResetYearToDateAdders()
		{
			YtdXr = 0;
			YtdPi = 0;
			Ypoloipo = ApXrevsh-ApPistvsh+YtdXr-YtdPi;
			Ypoloipa = string.Empty;
		}

		/// <summary>
		/// Carries the old record's full net balance into this record, split by sign so that at
		/// most one of ApXrevsh or ApPistvsh is non-zero. Example: 100 - 30 + 50 - 200 = -80 gives
		/// ApXrevsh 0 and ApPistvsh 80. A net of +80 gives ApXrevsh 80 and ApPistvsh 0. A net of
		/// zero takes the else branch and leaves both at zero. This record's own YtdXr and YtdPi
		/// still enter the recomputed Ypoloipo.
		/// </summary>
		public void GetApografiFrom(AccountRec oldRec)
		{
			decimal newApo = oldRec.ApXrevsh-oldRec.ApPistvsh+oldRec.YtdXr-oldRec.YtdPi;
			if(newApo < 0)
			{
				ApXrevsh = 0;
				ApPistvsh = Math.Abs(newApo);
			}
			else
			{
				ApXrevsh = newApo;
				ApPistvsh = 0;
			}
			Ypoloipo = ApXrevsh-ApPistvsh+YtdXr-YtdPi;
		}

		protected override void onBeforeInsert()
		{
			// Each check throws and stops the insert: first a code that is empty or only
			// whitespace, then a code already in the table.
			if(AccountNo.Trim().Length==0) throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");
			if(((AccountsTable)table).RecExists(AccountNo)) throw new Exception("Ο κωδικός αυτός υπάρχει ήδη");
			Ypoloipo = ApXrevsh-ApPistvsh+YtdXr-YtdPi;
		}

		protected override void onBeforeUpdate()
		{
			// Keeps the stored balance in step with the four amount fields at save time.
			Ypoloipo = ApXrevsh-ApPistvsh+YtdXr-YtdPi;
		}

		protected override void onBeforeDelete()
		{
			List<Table> cantDeleteDueTo = new List<Table>();
			// The database fills cantDeleteDueTo with the blocking tables, and their captions go
			// into the thrown message. This check runs before base.onBeforeDelete, so a blocked
			// delete never reaches the base hook.
			if(!table.Database.CanDelete(this,AccountNo,cantDeleteDueTo))
			{
				List<string> captions = cantDeleteDueTo.ConvertAll<string>(delegate(Table t) {return t.Caption;});
				throw new Exception("Ο λογαριασμός δεν μπορεί να διαγραφεί γιατί έχει κινήσεις\r\n\r\n" + "(Πίνακες " + string.Join(", ",captions.ToArray()) + ")");
			}
			base.onBeforeDelete ();
		}

		protected override void onAfterDelete()
		{
			base.onAfterDelete ();
			// Runs only after the base hook, and removes rows elsewhere that are keyed by this
			// AccountNo.
			table.Database.CascadeDelete(this,AccountNo);
		}

		/// <summary>
		/// Reports the outcome through msg instead of an exception; msg is left untouched when the
		/// result is true.
		/// </summary>
		public bool CanChangeCode(ref string msg)
		{
			List<Table> conflictTables = new List<Table>();
			if(!table.Database.CanChangeCode(this,AccountNo,conflictTables))
			{
				List<string> captions = conflictTables.ConvertAll<string>(delegate(Table t) {return t.Caption;});
				msg = "Ο κωδικός δεν μπορεί να αλλάξει γιατί ο λογαριασμός έχει κινήσεις\r\n\r\n" + "(Πίνακες " + string.Join(", ",captions.ToArray()) + ")";
				return false;
			}
			else
			{
				return true;
			}
		}
		
		public void ChangeCode(string newCode)
		{
			// The old code is captured first because AccountNo is overwritten below, and the mass
			// update and CascadeChangeCode both need the old and new codes. Both codes are quoted
			// by the driver's FormatString before they go into SQL.
			string oldCode = AccountNo;
			Table.MassUpdate("ACNTNO = " + table.Database.Driver.FormatString(newCode),"ACNTNO = " + table.Database.Driver.FormatString(oldCode));
			AccountNo = newCode;
			table.Database.CascadeChangeCode(this,oldCode, newCode);
		}
	}
}
