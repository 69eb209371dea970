/*
 * Wraps a stored person row as typed properties, each reading and writing one named column through
 * the base record's field accessors. The row keeps opening amounts, year-to-date totals and a
 * two-part Istoriko text. The balance Ypoloipo is computed from four of those amounts and is not
 * stored. The reset methods and GetApografiFrom move values between periods: GetApografiFrom turns
 * an older record's net balance into this record's opening amounts and appends that record's
 * history, while each reset clears one group of counters.
 */
using System;
using EvriRio;
using System.Windows.Forms;

namespace Sx {
	public class SxPersonRec : Record {

		/// <summary>
		/// Clear runs in the constructor, so a new record starts with cleared fields before any
		/// property is read.
		/// </summary>
		public SxPersonRec(Table table) : base(table) {
			Clear();
		}

		#region Fields

		/// <summary>
		/// Returns an empty code and ignores assignments at this level; being virtual, it can be
		/// overridden by derived records.
		/// </summary>
		public virtual string PersonCode { get { return string.Empty; } set { } }

		// Information
		public string Company {
			get { return strField("COMPANY"); }
			set { setField("COMPANY", value); }
		}

		public string Afm {
			get { return strField("AFM"); }
			set { setField("AFM", value); }
		}

		public string AfmCountry {
			get { return strField("AFMCNT"); }
			set { setField("AFMCNT", value); }
		}

		public string Doy {
			// Doy is stored in the GLLINK column.
			get { return strField("GLLINK"); }
			set { setField("GLLINK", value); }
		}

		public string Phone1 {
			get { return strField("PHONE1"); }
			set { setField("PHONE1", value); }
		}

		public string Phone2 {
			get { return strField("PHONE2"); }
			set { setField("PHONE2", value); }
		}

		public string Fax {
			get { return strField("FAX"); }
			set { setField("FAX", value); }
		}

		public string Address1 {
			get { return strField("ADDRESS1"); }
			set { setField("ADDRESS1", value); }
		}

		public string Address2 {
			get { return strField("ADDRESS2"); }
			set { setField("ADDRESS2", value); }
		}

		public string City {
			get { return strField("CITY"); }
			set { setField("CITY", value); }
		}

		public string Zip {
			get { return strField("ZIP"); }
			set { setField("ZIP", value); }
		}

		public string Blocked {
			get { return strField("BLOCKED"); }
			set { setField("BLOCKED", value); }
		}

		public string Tax {
			get { return strField("TAX"); }
			set { setField("TAX", value); }
		}

		public string Contact1 {
			get { return strField("CONTACT1"); }
			set { setField("CONTACT1", value); }
		}

		public string Contact2 {
			get { return strField("CONTACT2"); }
			set { setField("CONTACT2", value); }
		}

		public string Title {
			get { return strField("TITLE"); }
			set { setField("TITLE", value); }
		}

		public string KepyoStatus {
			get { return strField("KEPYO"); }
			set { setField("KEPYO", value); }
		}

		public string Job {
			get { return strField("JOB"); }
			set { setField("JOB", value); }
		}

		public string PaymentTerms {
			get { return strField("PTERMS"); }
			set { setField("PTERMS", value); }
		}

		public string Dromologio {
			get { return strField("DROM"); }
			set { setField("DROM", value); }
		}

		public string Territory {
			get { return strField("TERR"); }
			set { setField("TERR", value); }
		}

		public string Feature {
			get { return strField("FEATURE"); }
			set { setField("FEATURE", value); }
		}

		// End Of Period
		public decimal ApXrevsh {
			get { return decField("APXREVSH"); }
			set { setField("APXREVSH", value); }
		}

		public decimal ApPistvsh {
			get { return decField("APPISTVSH"); }
			set { setField("APPISTVSH", value); }
		}

		public decimal YtdXr {
			get { return decField("YTDXR"); }
			set { setField("YTDXR", value); }
		}

		public decimal YtdPi {
			get { return decField("YTDPI"); }
			set { setField("YTDPI", value); }
		}

		public decimal Ypoloipo {
			// Computed on every read, for example ApXrevsh 100, ApPistvsh 20, YtdXr 50 and YtdPi
			// 30 give 100 − 20 + 50 − 30 = 100.
			get { return this.ApXrevsh - this.ApPistvsh + this.YtdXr - this.YtdPi; }
		}

		public decimal OnOffer {
			get { return decField("ONOFFER"); }
			set { setField("ONOFFER", value); }
		}

		public decimal OnOrder {
			get { return decField("ONORDER"); }
			set { setField("ONORDER", value); }
		}

		public decimal OnDelAp {
			get { return decField("ONDELAP"); }
			set { setField("ONDELAP", value); }
		}

		public decimal YtdXondr {
			get { return decField("YTDXONDR"); }
			set { setField("YTDXONDR", value); }
		}

		public decimal YtdLian {
			get { return decField("YTDLIAN"); }
			set { setField("YTDLIAN", value); }
		}

		public string Istoriko {
			get { return strField("ISTORIKO"); }
			set { setField("ISTORIKO", value); }
		}

		public string Ypoloipa {
			get { return strField("YPOLOIPA"); }
			set { setField("YPOLOIPA", value); }
		}

		public decimal YtdSalesXr {
			get { return decField("YTDSLSXR"); }
			set { setField("YTDSLSXR", value); }
		}

		public decimal YtdSalesPi {
			get { return decField("YTDSLSPI"); }
			set { setField("YTDSLSPI", value); }
		}

		public int YtdArTimol {
			get { return intField("YTDARTIM"); }
			set { setField("YTDARTIM", value); }
		}

		public int YtdArPistot {
			get { return intField("YTDARPIS"); }
			set { setField("YTDARPIS", value); }
		}

		public decimal Discount {
			get { return decField("DISC"); }
			set { setField("DISC", value); }
		}

		public decimal Limit {
			get { return decField("LIMIT"); }
			set { setField("LIMIT", value); }
		}

		public string Notes {
			// Reads pass the stored text through ConvertOldNotesField, while writes store the
			// value unchanged.
			get { return strField("NOTES").ConvertOldNotesField(); }
			set { setField("NOTES", value); }
		}

		public string ZonhOmadas {
			get { return strField("ZONH_OMD"); }
			set { setField("ZONH_OMD", value); }
		}

		public DateTime LastDate {
			get { return dateField("LDATE"); }
			set { setField("LDATE", value); }
		}

		public DateTime LastPay {
			get { return dateField("LASTPAY"); }
			set { setField("LASTPAY", value); }
		}
		#endregion

		#region Actions
		public bool IncludeInKepyo {
			// A KepyoStatus of "1" counts both as included and as non-obliged; any other value is
			// included only when Yes() accepts it.
			get { return this.KepyoStatus.Yes() || this.KepyoStatus == "1"; }
		}
		public bool NonObligedForKepyo {
			get { return this.KepyoStatus == "1"; }
		}

		public void ResetApografiAdders() {
			// Istoriko is laid out as two 180-character halves; along with the opening amounts,
			// this keeps only the first half and drops the second.
			ApPistvsh = 0;
			ApXrevsh = 0;
			Istoriko = Istoriko.SubStr(0, 180);
		}

		public void ResetYearToDateAdders() {
			YtdXr = 0;
			YtdPi = 0;
			LastDate = DateTime.MinValue;
			LastPay = DateTime.MinValue;
			YtdSalesXr = 0;
			YtdSalesPi = 0;
			YtdArTimol = 0;
			YtdArPistot = 0;
			YtdLian = 0;
			YtdXondr = 0;
			OnOffer = 0;
			OnOrder = 0;
			OnDelAp = 0;
			// The first 180 characters are replaced with spaces and the second half is kept after
			// them, so only the first half is cleared.
			string blank = new string(' ', 180);
			Istoriko = blank + Istoriko.SubStr(180, 180);
			Ypoloipa = string.Empty;
		}

		public void GetApografiFrom(SxPersonRec oldRec) {
			var lastApXrevsh = Cv.ToDecimal(oldRec.ApXrevsh);
			var lastApPistvsh = Cv.ToDecimal(oldRec.ApPistvsh);
			var lastYtdXr = Cv.ToDecimal(oldRec.YtdXr);
			var lastYtdPi = Cv.ToDecimal(oldRec.YtdPi);
			// Uses the same formula as Ypoloipo on oldRec. A negative net balance goes to
			// ApPistvsh as its absolute value, and anything else, zero included, goes to ApXrevsh.
			// For example, YtdXr 100 and YtdPi 250 with no opening amounts give −150, so ApPistvsh
			// becomes 150 and ApXrevsh becomes 0.
			var lastYpoloipo = oldRec.ApXrevsh - oldRec.ApPistvsh + oldRec.YtdXr - oldRec.YtdPi;
			if (lastYpoloipo < 0) {
				ApXrevsh = 0;
				ApPistvsh = Math.Abs(lastYpoloipo);
			} else {
				ApXrevsh = lastYpoloipo;
				ApPistvsh = 0;
			}
			// Each part is padded to at least 180 characters so that oldRec's first half begins at
			// offset 180, the second half that the reset methods read and keep.
			string ist1 = Istoriko.SubStr(0, 180);
			string ist2 = oldRec.Istoriko.SubStr(0, 180);
			Istoriko = ist1.PadRight(180) + ist2.PadRight(180);
		}
		#endregion
	}
}
