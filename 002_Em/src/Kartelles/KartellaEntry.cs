/*
 * Base for ledger entries: it keeps the source record plus the invoice identity fields that
 * subclasses fill in their parse methods, and derives a printable id and a behaviour key from
 * them.
 */
using System;
using EvriRio;

namespace Em.Kartelles
{
	public class KartellaEntry
	{
		protected string userFriendlyId;
		protected string companyId;
		protected Year year;
		protected SubTable invCodeSubTable;
		protected string invCode;
		protected int seira;
		protected int invNo;
		protected DateTime invDate;
		protected Record record;

		public KartellaEntry(Record rec)
		{
			this.record = rec;
		}

		public string UserFriendlyId
		{
			get { return this.userFriendlyId; }
		}

		public string CompanyId
		{
			get { return this.companyId; }
		}

		public Year Year
		{
			get { return this.year; }
		}

		public SubTable InvCodeSubTable
		{
			get { return this.invCodeSubTable; }
		}

		public string InvCode
		{
			get { return this.invCode; }
		}

		public int Seira
		{
			get { return this.seira; }
		}

		public int InvNo
		{
			get { return this.invNo; }
		}

		public DateTime InvDate
		{
			get { return this.invDate; }
		}

		public Record Record
		{
			get { return this.record; }
		}

		/// <summary>
		/// Prefers the display id set by parse and falls back to invoice code, series text and
		/// number when that id is null or empty.
		/// </summary>
		public string GetPrintableId()
		{
			if (this.UserFriendlyId != null && this.UserFriendlyId.Length > 0)
			{
				return this.UserFriendlyId;
			}

			return this.InvCode + " " + EmLogic.GetSeiraStr(this.Seira) + "-" + this.InvNo.ToString();
		}

		/// <summary>
		/// Built only from the runtime type, company, year, subtable code and invoice code, so
		/// entries that differ only in series, number or date share the string. A null
		/// InvCodeSubTable throws here.
		/// </summary>
		public virtual string GetBehaviourHashCode()
		{
			return this.GetType().ToString() + "-" + this.CompanyId + "-" + 
				this.Year + "-" + this.InvCodeSubTable.Code + "-" + this.InvCode;
		}

		public override string ToString()
		{
			return this.GetPrintableId();
		}
	}
}
